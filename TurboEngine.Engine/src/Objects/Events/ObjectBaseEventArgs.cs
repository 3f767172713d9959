/*
 * Carries the ObjectBase an event concerns, set once and exposed read-only.
 */
using System;


namespace TurboEngine.Engine.Objects.Events
{
    public class ObjectBaseEventArgs
    {
        private ObjectBase pObject;
        public ObjectBaseEventArgs(ObjectBase obj) { pObject = obj; }
        public ObjectBase Object { get { return pObject; } }
    }
}
