/*
 * Draws a single textured, coloured quad for a TEngine through an effect the engine registers
 * under the name BasicEffect. Initialize looks up the effect, builds the vertex declaration and
 * fills the four vertices from pos and size. Draw then sets the declaration and renders the
 * vertices as a two-triangle strip in every pass of the effect's current technique. Initialize has
 * to run before Draw, and UpdateVB has to run again after pos or size change for the quad to
 * follow them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using TurboEngine.Engine.Effects;

namespace TurboEngine.Engine.Objects.Components
{
    /// <summary>
    /// This GameComponent makes it possible to draw a flat plane.
    /// </summary>
    public class FlatPlaneGameComponent : Microsoft.Xna.Framework.DrawableGameComponent
    {
        TEngine eng;
        private VertexDeclaration vertDec;
        VertexPositionColorTexture[] verts;
        private EngineEffect eff;

        public FlatPlaneGameComponent(TEngine engine) : base(engine) {
            eng = engine;
            verts = new VertexPositionColorTexture[4];

        }
        internal Vector3 pos = new Vector3();
        /// <summary>
        /// Only X and Y of size are used: X is the width of the quad and Y its height.
        /// </summary>
        internal Vector3 size = new Vector3(1, 1, 0);

        /// <summary>
        /// Fills the four corners in strip order. With pos (0,0,0) and size (1,1,0) they are (0,0),
        /// (0,1), (1,0) and (1,1).
        /// </summary>
        public void UpdateVB() {
            verts[0].Position = pos;
            verts[0].Color = new Color(1,0,0,1);
            verts[0].TextureCoordinate = new Vector2(0, 0);
            // Texture coordinates put (0,0) at pos and (1,1) at the opposite corner, pos plus
            // size.
            verts[1].Position = new Vector3(pos.X, pos.Y + size.Y, 0);
            verts[1].Color = new Color(1, 0, 0, 1);
            verts[1].TextureCoordinate = new Vector2(0, 1);
            verts[2].Position = new Vector3(pos.X + size.X, pos.Y, 0);
            verts[2].Color = new Color(1, 0, 0, 1);
            verts[2].TextureCoordinate = new Vector2(1,0);
            verts[3].Position = new Vector3(pos.X + size.X, pos.Y + size.Y, 0);
            verts[3].Color = new Color(1, 0, 0, 1);
            verts[3].TextureCoordinate = new Vector2(1, 1);
            
        }
        public override void Initialize()
        {
            base.Initialize();
            eff = eng.pEffects.FindByName("BasicEffect");
            // Built once per initialization and reused on every Draw.
            vertDec = new VertexDeclaration(Game.GraphicsDevice, VertexPositionColorTexture.VertexElements);
            UpdateVB();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            Game.GraphicsDevice.VertexDeclaration = vertDec;
            eff.eff.Begin();
            foreach (EffectPass pass in eff.eff.CurrentTechnique.Passes)
            {
                pass.Begin();
                // Four vertices drawn as a triangle strip give two triangles that cover the quad.
                Game.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleStrip, verts, 0, 2);
                pass.End();
            }
            eff.eff.End();
        }
    }
}
