/*
 * Contract for objects whose texture mapping can be moved, rotated and scaled, each given as a
 * readable and writable Vector3.
 */
#region Using directives

using Microsoft.Xna.Framework;

#endregion

namespace TurboEngine.Engine.Objects
{
    /// <summary>
    /// Defines an interface for a texture transformable
    /// </summary>
    public interface ITextureTransformable
    {
        #region Properties

        Vector3 TextureTranslation
        {
            get;
            set;
        }

        Vector3 TextureRotation
        {
            get;
            set;
        }

        Vector3 TextureScale
        {
            get;
            set;
        }

        #endregion
    }
}
