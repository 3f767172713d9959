/*
 * Contract for objects with a writable translation, rotation and scale, each a Vector3, plus a
 * read-only ObjectTransform exposed alongside those values.
 */
#region Using directives

using Microsoft.Xna.Framework;
using TurboEngine.Engine.Objects.Transform;

#endregion

namespace TurboEngine.Engine.Objects
{
    /// <summary>
    /// Defines an interface for a transformable object
    /// </summary>
    public interface ITransformable
    {
        #region Properties

        Vector3 Translation
        {
            get;
            set;
        }

        Vector3 Rotation
        {
            get;
            set;
        }

        Vector3 Scale
        {
            get;
            set;
        }

        ObjectTransform Transform
        {
            get;
        }


        #endregion
    }
}
