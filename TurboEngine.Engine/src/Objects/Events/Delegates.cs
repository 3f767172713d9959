#region Using directives


#endregion

namespace TurboEngine.Engine.Objects.Events
{
    /// <summary>
    /// The event handler for a object base event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The arguments.</param>
    public delegate void ObjectBaseEventHandler(object sender, ObjectBaseEventArgs e);
}
