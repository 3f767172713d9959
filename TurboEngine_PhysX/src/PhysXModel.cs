/*
 * Turns an XNA Model into physics triangle meshes by walking every mesh and each of its parts and
 * calling CreateTriangleMesh once for each part.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;


namespace TurboEngine_PhysX
{
    public unsafe partial class PhysXModel
    {
        public Model Model;

        public NxTriangleMeshShapeDesc* meshShapeDesc;

        /// <summary>
        /// Needs Model set first; a model with two meshes of three parts each leads to six
        /// CreateTriangleMesh calls.
        /// </summary>
        internal void ProcessModel()
        {
            int i;

            ModelMesh mm = null;
            ModelMeshPart mmp = null;

            for (int a = 0; a < Model.Meshes.Count; a++)
            {
                mm = Model.Meshes[a];

                for (i = 0; i < mm.MeshParts.Count; i++)
                {
                    mmp = mm.MeshParts[i];
         
                    CreateTriangleMesh(mm, mmp);
                }
            }
        }
    }
}
