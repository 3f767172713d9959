/*
 * Copies one model part's vertex positions and 16-bit indices out of the XNA buffers and widens
 * the indices to ints. It cooks them into a memory stream through the native SDK and creates the
 * triangle mesh from that stream. The shape description it builds is stored in meshShapeDesc, a
 * field of the partial class, and its meshData points at the new mesh, which is also returned.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TurboEngine_PhysX
{
    public unsafe partial class PhysXModel
    {
        /// <summary>
        /// Cooks the part's vertices and triangles (16-bit indices) into a triangle mesh of the SDK, and makes the
        /// shape description that holds it.
        /// </summary>
        internal NxTriangleMesh* CreateTriangleMesh(ModelMesh mesh, ModelMeshPart part)
        {
            Vector3[] points = new Vector3[part.NumVertices];
            // The byte offset is StreamOffset + BaseVertex × VertexStride, for example 0 + 10 × 32
            // = 320; with VertexStride as the step, only the first 12 bytes of each vertex are
            // read as a Vector3, so positions must come first.
            mesh.VertexBuffer.GetData(part.StreamOffset + part.BaseVertex * part.VertexStride, points, 0, points.Length, part.VertexStride);
            short[] indices = new short[part.PrimitiveCount * 3];
            // Each index is 2 bytes, so StartIndex 30 starts at byte 60.
            mesh.IndexBuffer.GetData(part.StartIndex * 2, indices, 0, indices.Length);
            int[] triangles = Array.ConvertAll(indices, i => (int)i);
            MemoryStream stream = new MemoryStream();
            NxTriangleMeshDesc* desc = NativeMethods.NxTriangleMeshDesc_New();
            // The arrays are pinned so that the pointers in desc stay valid for the whole cooking
            // call.
            fixed (Vector3* p = points)
            fixed (int* t = triangles)
            {
                desc->mesh.numVertices = points.Length;
                desc->mesh.numTriangles = part.PrimitiveCount;
                desc->mesh.points = p;
                desc->mesh.triangles = t;
                NativeMethods.NxInitCooking(null);
                NativeMethods.NxCookTriangleMesh(desc, stream);
                NativeMethods.NxCloseCooking();
            }
            NativeMethods.delete(desc);
            // The stream is rewound so the SDK reads the cooked data from its start.
            stream.Position = 0;
            NxTriangleMesh* triangleMesh = NativeMethods.NxPhysicsSDK_createTriangleMesh(EnginePhysX.gPhysicsSDK, stream);
            meshShapeDesc = NativeMethods.NxTriangleMeshShapeDesc_New();
            meshShapeDesc->shape.meshData = triangleMesh;
            return triangleMesh;
        }
    }
}
