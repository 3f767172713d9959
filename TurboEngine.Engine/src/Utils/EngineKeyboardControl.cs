#region Using directives


#endregion

namespace TurboEngine.Engine.Utils
{
    /// <summary>
    /// Defines keyboard control type
    /// </summary>
    public enum EngineKeyboardControl
    {
        /// <summary>
        /// Chooses whether keyboard input drives the camera or the vehicle.
        /// </summary>
        Camera,
        Vehicle
    }
}
