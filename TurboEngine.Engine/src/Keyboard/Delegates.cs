#region Using directives


#endregion

namespace TurboEngine.Engine.Keyboard
{
    /// <summary>
    /// The event handler for a key type events.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The arguments.</param>
    public delegate void TKeybKeyEventHandler(object sender, TKeybKeyEventArgs e);
}
