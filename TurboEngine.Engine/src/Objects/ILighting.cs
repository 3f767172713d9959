#region Using directives


#endregion

namespace TurboEngine.Engine.Objects
{
    /// <summary>
    /// Defines an interface for a lighting source
    /// </summary>
    public interface ILighting
    {        
        #region Properties

        /// <summary>
        /// Array of distances; its length and units are up to each implementation.
        /// </summary>
        float[] LightDistance
        {
            get;
        }

        #endregion
    }
}
