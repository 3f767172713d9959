using System;
using System.Collections;
using TurboEngine.Engine.Objects.Events;

namespace TurboEngine.Engine.Objects
{
    /// <summary>
    /// The children of an object, or the engine's scenes when it has no owner. Adding a child makes it the owner's
    /// child in the owner's scene and initializes it; additions, removals and property changes are told to the
    /// collection's listeners and to those of every collection above it, unless the engine is loading.
    /// </summary>
    public class ObjectBaseCollection : CollectionBase, IDisposable
    {
        private readonly ObjectBase pOwner;
        private readonly TEngine pEngine;
        internal Scene pScene;
        internal bool eventsEnabled = true;

        public ObjectBaseCollection(ObjectBase owner, TEngine engine)
        {
            pOwner = owner;
            pEngine = engine;
        }

        public event ObjectBaseEventHandler ChildAdded;
        public event ObjectBaseEventHandler ChildRemoved;
        public event ObjectBaseEventHandler ChildPropertyChanged;

        public ObjectBase this[int index]
        {
            get { return (ObjectBase)List[index]; }
        }

        /// <summary>
        /// The child of that name; null when there is none.
        /// </summary>
        public ObjectBase this[string name]
        {
            get
            {
                foreach (ObjectBase child in List)
                    if (child.pName == name) return child;
                return null;
            }
        }

        public int Add(ObjectBase child)
        {
            int index = List.Add(child);
            SetUp(child);
            if (!child.pIsInit) child.Initialize();
            Raise(child, c => c.ChildAdded);
            return index;
        }

        /// <summary>
        /// Puts the child back at index, as reordering does; nobody is told.
        /// </summary>
        public void Insert(int index, ObjectBase child)
        {
            List.Insert(index, child);
            SetUp(child);
        }

        public void Remove(ObjectBase child)
        {
            List.Remove(child);
            Raise(child, c => c.ChildRemoved);
        }

        public int IndexOf(ObjectBase child)
        {
            return List.IndexOf(child);
        }

        public bool Contains(ObjectBase child)
        {
            return List.Contains(child);
        }

        /// <summary>
        /// Keeps a light of the scene in its list of lights, leaving the light where it is in the tree.
        /// </summary>
        internal void AddLight(Light light)
        {
            if (!List.Contains(light)) InnerList.Add(light);
        }

        internal void InnerRemove(ObjectBase child)
        {
            InnerList.Remove(child);
        }

        internal void OnChildPropertyChanged(ObjectBase child)
        {
            Raise(child, c => c.ChildPropertyChanged);
        }

        private void SetUp(ObjectBase child)
        {
            child.pParent = pOwner;
            if (pScene != null)
            {
                child.pScene = pScene;
                child.pChildren.pScene = pScene;
            }
            if (pOwner is ITransformable)
                ((ITransformable)pOwner).Transform.Update();
            else if (pOwner != null)
                child.pParentTransform = pOwner.pParentTransform;
        }

        /// <summary>
        /// Tells the listeners of this collection and of each one above it, up to the engine's scenes.
        /// </summary>
        private void Raise(ObjectBase child, Func<ObjectBaseCollection, ObjectBaseEventHandler> handler)
        {
            if (!eventsEnabled || pEngine.pLoading) return;
            for (ObjectBaseCollection c = this; c != null; c = c.Above())
            {
                ObjectBaseEventHandler h = handler(c);
                if (h != null) h(c, new ObjectBaseEventArgs(child));
            }
        }

        private ObjectBaseCollection Above()
        {
            if (pOwner == null) return null;
            if (pOwner.pParent != null) return pOwner.pParent.pChildren;
            return pEngine.pScenes != null && pEngine.pScenes.Contains(pOwner) ? pEngine.pScenes : null;
        }

        public void Dispose()
        {
            foreach (ObjectBase child in InnerList.ToArray())
                child.Dispose();
            InnerList.Clear();
        }
    }
}
