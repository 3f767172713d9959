/*
 * Gives a Mesh a PhysX rigid body shaped like the convex hull of the vertices of its first model
 * mesh. Update reads those vertex positions from the vertex buffer, cooks a convex mesh into
 * memory, wraps it in a shape description and calls ResetActor. ResetActor replaces the actor in
 * the mesh's PhysX scene and places it at the mesh's transform. Each change of the mesh's
 * transform rebuilds the actor at the new pose, and setting Mass or Fixed cooks the hull again.
 * Update must have run before any transform change, since ResetActor uses the shape description it
 * creates.
 */
using System;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Input;
using GalreNia.PhysX;
using TurboEngine.Engine.Objects;

namespace TurboEngine.Engine.PhysX
{
    public class ConvexMesh : IDisposable
    {
        internal GalreNia.PhysX.Actor phActor;

        internal ConvexShapeDescription convexShapeDesc;

        private bool pFixed = false;
        private float pMass = 10f;

        private Mesh mesh;

        public ConvexMesh(Mesh m)
        {
            mesh = m;
            mesh.pTransform.Changed += new EventHandler(pTransform_Changed);
        }

        public void Dispose()
        {
            if (phActor != null)
            {
                phActor.Dispose();
                phActor = null;
            }
            if (convexShapeDesc != null)
            {
                convexShapeDesc.Dispose();
                convexShapeDesc = null;
            }
        }

        private void pTransform_Changed(object sender, EventArgs e)
        {
            ResetActor();

        }

        public void ResetActor()
        {
            if (phActor != null)
            {
                phActor.Dispose();
                phActor = null;
            }

            ActorDescription actorDescription = new ActorDescription();
            actorDescription.BodyDescription = new BodyDescription(pMass);
            ActorDescription aDesc = actorDescription;
            if (pFixed)
            {
                // Fixed freezes all six translation and rotation axes on a body that still has its
                // mass, rather than building an actor with no body.
                aDesc.BodyDescription.BodyFlags = BodyFlag.FrozenPositionX | BodyFlag.FrozenPositionY | BodyFlag.FrozenPositionZ
                | BodyFlag.FrozenRotationX | BodyFlag.FrozenRotationY | BodyFlag.FrozenRotationZ;
            }
            aDesc.Shapes.Add(convexShapeDesc);

            phActor = mesh.pScene.phScene.CreateActor(aDesc);
            
            // The pose is set after creation, from the mesh's transform matrix.
            phActor.GlobalPose = mesh.pTransform.pTransformMatrix;

        }

        public void Update()
        {

            int numVertices = 0;
            int numIndices = 0;

            // The first pass only sizes the arrays: a part with 200 vertices and 100 triangles
            // adds 200 to numVertices and 300 to numIndices.
            foreach (ModelMeshPart meshPart in mesh.mesh.Meshes[0].MeshParts)
            {
                numVertices += meshPart.NumVertices;
                numIndices += meshPart.PrimitiveCount * 3;
            }

            Microsoft.Xna.Framework.Vector3[] verts = new Microsoft.Xna.Framework.Vector3[numVertices];
            short[] indices = new short[numIndices];



            int vCount = 0;
            int iCount = 0;

            foreach (ModelMeshPart meshPart in mesh.mesh.Meshes[0].MeshParts)
            {
                Microsoft.Xna.Framework.Vector3[] allParts = new Microsoft.Xna.Framework.Vector3[meshPart.NumVertices];
                // Reads the Vector3 at the start of each vertex, stepping by VertexStride. The
                // start byte is StreamOffset plus BaseVertex times the stride, e.g. 0 + 50 × 32 =
                // 1600.
                mesh.mesh.Meshes[0].VertexBuffer.GetData<Microsoft.Xna.Framework.Vector3>(meshPart.StreamOffset + (meshPart.BaseVertex * meshPart.VertexStride), allParts, 0, allParts.Length, meshPart.VertexStride);

                for (int i = 0; i < allParts.Length; i++)
                {
                    Microsoft.Xna.Framework.Vector3 partVert = allParts[i];
                    verts[vCount] = new Microsoft.Xna.Framework.Vector3(partVert.X, partVert.Y, partVert.Z);

                    vCount++;
                }


                short[] _indices = new short[meshPart.PrimitiveCount * 3];
                // Indices are 16-bit, so StartIndex is doubled to give a byte offset: StartIndex
                // 120 starts at byte 240.
                mesh.mesh.Meshes[0].IndexBuffer.GetData<short>((meshPart.StartIndex) * 2, _indices, 0,_indices.Length);

                for (int i = 0; i < _indices.Length; i++)
                {
                    indices[iCount] = _indices[i];
                    
                    iCount++;
                }

            }

            ConvexMeshDescription meshDesc = new ConvexMeshDescription();
            meshDesc.PointCount = verts.Length;
            
            ConvexMeshDescription meshDescription = meshDesc;
            // The cooker is asked to compute the hull from the raw points.
            meshDescription.Flags |= ConvexFlag.ComputeConvex;
            meshDescription.AllocatePoints<Microsoft.Xna.Framework.Vector3>(verts.Length);

            foreach (Microsoft.Xna.Framework.Vector3 v in verts)
            {
                meshDescription.PointsStream.Write(v);
            }

            System.IO.MemoryStream convexStream = new System.IO.MemoryStream(); ;

            Cooking.InitializeCooking(new ConsoleOutputStream());
     
             Cooking.CookConvexMesh(meshDescription, convexStream);
             Cooking.CloseCooking(); 


            // Cooking leaves the stream at its end, so it is rewound for CreateConvexMesh to read
            // from the start.
            convexStream.Position = 0;

            GalreNia.PhysX.ConvexMesh convexMesh = mesh.pEngine.phCore.CreateConvexMesh(convexStream);
            convexShapeDesc = new ConvexShapeDescription(convexMesh);

             ResetActor();

        }


        public bool Fixed
        {
            get
            {
                return pFixed;
            }
            set
            {
                pFixed = value;
                // Changing Fixed re-reads the vertices and cooks the hull again, as well as
                // rebuilding the actor.
                Update();
            }

        }

        public float Mass
        {
            get
            {
                return pMass;
            }
            set
            {
                pMass = value;
                // A new mass also re-cooks the hull and rebuilds the actor with it.
                Update();
            }

        }

    }
}
