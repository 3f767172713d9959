/*
 * Base node of a scene graph: each object owns a collection of child objects, and rendering,
 * animation reset, type search, XML save and XML load all recurse through that tree, parent before
 * children. Save writes an <object> element holding a <properties> block, optional transform data
 * and a <children> block. Load reads the same shape back and picks a concrete subclass for each
 * child from its saved type text. Property and child add/remove notifications go through private
 * delegate fields and are dropped while the engine reports that it is loading. Dispose tears the
 * children down before calling Destroy.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel; // ObjectInspector
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using System.Xml;
using TurboEngine.Engine.Effects;
using TurboEngine.Engine.Objects.Events;

namespace TurboEngine.Engine.Objects
{
    public class ObjectBase : IDisposable
    {
        public ObjectBase(TEngine engine)
        {
            pEngine = engine;
            // The collection is created here and stays non-null until Dispose; Scene's constructor
            // relies on it already existing when it hands the collection its scene.
            pChildren = new ObjectBaseCollection(this, engine);
        }

        #region Internal Protected Members

        internal ObjectBaseCollection pChildren;
        protected internal string pName = "Object";

        /// <summary>
        /// Set by Initialize and cleared by Destroy.
        /// </summary>
        protected internal bool pIsInit = false;
        protected internal ObjectBase pParent = null;
        /// <summary>
        /// Scene this object belongs to; Load copies it onto each child and its collection, and
        /// GetScene returns it.
        /// </summary>
        internal Scene pScene;

        /// <summary>
        /// Shared engine: its pLoading flag silences the notification methods below, and Visible
        /// asks it for a new render.
        /// </summary>
        protected internal TEngine pEngine = null;
        protected internal bool pChildrenBrowsable = false;
        protected internal bool pVisible = true;
        protected internal Matrix pParentTransform = Matrix.Identity;


        #endregion

        #region IDisposable Members


        public virtual void Dispose()
        {
            // The guard makes a second Dispose skip the children, because the collection is nulled
            // after the first; Destroy still runs every time.
            if (pChildren != null)
            {
                pChildren.Dispose();
                pChildren = null;
            }

            Destroy();
        }

        #endregion
        #region Properties

        public string Name
        {
            get { return pName; }
            set
            {
                pName = value;
                OnPropertyChanged();
              
            }

        }

        [Browsable(false)]
        public ObjectBase Parent
        {
            get
            {
                return pParent;
            }
        }

        [Browsable(false)]
        public ObjectBaseCollection Children
        {
            get { return pChildren; }
        }

        public bool Visible
        {
            get
            {
                return pVisible;
            }
            set
            {
                pVisible = value;
                OnPropertyChanged();
                // Visibility changes what is drawn, so unlike Name it also asks the engine to
                // render again.
                pEngine.OnChangeRender();
            }

        }


        #endregion


        #region Public Methods


        /// <summary>
        /// Collects this node and every descendant whose runtime type equals objType exactly, each
        /// parent before its descendants. A subclass of objType does not match, because GetType is
        /// compared with ==. Example: a Container holding a Mesh, searched with typeof(Mesh),
        /// returns only the Mesh.
        /// </summary>
        public IList<ObjectBase> FindObjectsOfType(Type objType)
        {
            IList<ObjectBase> retVal = new List<ObjectBase>();

            if (this.GetType() == objType)
            {
                retVal.Add(this);
            }

            foreach (ObjectBase ch in pChildren)
            {
                IList<ObjectBase> chObjects = ch.FindObjectsOfType(objType);
                foreach (ObjectBase chObj in chObjects)
                {
                    retVal.Add(chObj);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Exchanges the positions of two children; nothing happens unless both are found in this
        /// collection.
        /// </summary>
        public void SwapChildren(ObjectBase ch1, ObjectBase ch2)
        {
            int index1 = pChildren.IndexOf(ch1);
            int index2 = pChildren.IndexOf(ch2);

            if ((index1 >= 0) && (index2 >= 0))
            {
                // A swap is no removal: nobody is told of the children leaving.
                pChildren.eventsEnabled = false;
                pChildren.Remove(ch1);
                pChildren.Remove(ch2);
                // Both children are already removed, so the lower index is filled first to keep
                // the higher one valid. Example: [A,B,C], swapping A (0) and C (2): removal leaves
                // [B], Insert(0,C) gives [C,B], Insert(2,A) gives [C,B,A].
                if (index1 < index2)
                {
                    pChildren.Insert(index1, ch2);
                    pChildren.Insert(index2, ch1);
                }
                else
                {
                    // Same order with the roles reversed: ch1 goes into the lower slot index2
                    // first, then ch2 into index1.
                    pChildren.Insert(index2, ch1);
                    pChildren.Insert(index1, ch2);
                }
                pChildren.eventsEnabled = true;
            }

        }

        /// <summary>
        /// Only recurses into the children; an override that skips base stops the reset from
        /// reaching them.
        /// </summary>
        public virtual void AnimationReset()
        {
            foreach (ObjectBase ch in pChildren)
            {
                ch.AnimationReset();
            }
        }

        /// <summary>
        /// Called by Render for each frame while the engine's animation flag is set; the base does
        /// nothing.
        /// </summary>
        public virtual void AnimationUpdate(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // no default animation
        }

        /// <summary>
        /// Returns the stored scene, or this object if it is itself a Scene, else null. A Scene
        /// made by its constructor has no pScene of its own, so the type check is what finds it.
        /// </summary>
        public Scene GetScene()
        {
            if (pScene != null) return pScene;

            if (this is Scene)
            {
                return (Scene)this;
            }

            return null;
        }

        #endregion

        #region Render Methods

        /// <summary>
        /// Render Object
        /// </summary>
        /// <param name="gameTime">Game Time</param>
        public virtual void Render(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // A hidden object skips its whole subtree, whatever its children's own Visible values
            // are.
            if (pVisible == false) return;

            // Animation is stepped before the children draw, so they render this frame's updated
            // state.
            if (pEngine.pAnimationRunning == true)
            {
                AnimationUpdate(gameTime);
            }

            foreach (ObjectBase ch in pChildren)
            {
                ch.Render(gameTime);
            }
        }


        /// <summary>
        /// Used with a caller-supplied effect and camera matrices; it only forwards them down the
        /// tree and never steps animation.
        /// </summary>
        public virtual void Render(Microsoft.Xna.Framework.GameTime gameTime, EngineEffect customEffect, Matrix view, Matrix proj)
        {
            if (pVisible == false) return;

            foreach (ObjectBase ch in pChildren)
            {
                ch.Render(gameTime, customEffect, view, proj);
            }
        }

        #endregion

        #region Serialization Methods

        /// <summary>
        /// Save Object
        /// </summary>
        /// <param name="xmlDocument">Xml Document</param>
        /// <param name="parentNode">Parent Node</param>
        public virtual XmlNode Save(XmlDocument xmlDocument, XmlNode parentNode)
        {
            // The element is appended to parentNode before it is filled, so the returned element
            // is already in the document. Subclasses take it and edit or extend its <properties>,
            // as Scene does.
            XmlElement objNode = xmlDocument.CreateElement("object");
            parentNode.AppendChild(objNode);

            // properties
            XmlElement objPropNode = xmlDocument.CreateElement("properties");
            objNode.AppendChild(objPropNode);

            XmlElement objTypeNode = xmlDocument.CreateElement("type");
            // Subclasses overwrite this type text; Load's switch uses it to choose which class to
            // build.
            objTypeNode.InnerText = "base";
            objPropNode.AppendChild(objTypeNode);

            XmlElement objNameNode = xmlDocument.CreateElement("name");
            objNameNode.InnerText = pName;
            objPropNode.AppendChild(objNameNode);

            XmlElement objVisibleNode = xmlDocument.CreateElement("visible");
            objVisibleNode.InnerText = (pVisible == true ? "true" : "false");
            objPropNode.AppendChild(objVisibleNode);



            // Transform data goes straight into the <object> element, between <properties> and
            // <children>.
            if (this is ITransformable)
            {
                Transform.ObjectTransform _trans = ((ITransformable)this).Transform;
                _trans.Save(xmlDocument, objNode);
            }

            XmlElement objChNode = xmlDocument.CreateElement("children");
            objNode.AppendChild(objChNode);

            // Each child appends its own <object> under <children>, so the XML nesting mirrors the
            // object tree.
            foreach (ObjectBase ch in pChildren)
            {
                ch.Save(xmlDocument, objChNode);
            }


            return objNode;
        }

        /// <summary>
        /// Load Object
        /// </summary>
        /// <param name="xdoc">Xml Document</param>
        /// <param name="objNode">Loading Object Node</param>
        public virtual void Load(XmlDocument xdoc, XmlNode objNode)
        {
            XmlElement objPropNode;
            XmlElement objChNode;

            // Accepts either the <object> element itself or a node that contains it. Children are
            // always handed their own <object> element, while Scene.Load passes its containing
            // node through.
            if (objNode.Name == "object")
            {
                objPropNode = objNode["properties"];
                objChNode = objNode["children"];
            }
            else
            {
                objPropNode = objNode["object"]["properties"];
                objChNode = objNode["object"]["children"];
            }

            // Name and Visible are written to the fields directly, so no change events fire while
            // loading.
            this.pName = objPropNode["name"].InnerText;
            this.pVisible = Utils.Conv.XmlBoolElementToBool(objPropNode["visible"]);

            if (this is ITransformable)
            {
                Transform.ObjectTransform _trans = ((ITransformable)this).Transform;
                // The transform receives objNode as given, in whichever of the two shapes it
                // arrived.
                _trans.Load(xdoc, objNode);
            }

            // A scene records itself as the scene before its children are built, so the loop below
            // can hand it down.
            if (this is Scene)
            {
                pScene = (Scene)this;
            }

            foreach (XmlElement obj in objChNode.ChildNodes)
            {
                // Each entry under <children> is read as an element, and its <properties><type>
                // text decides the class.
                string _type = obj["properties"]["type"].InnerText;
                ObjectBase _object = null;

                // Types not listed here, such as "base" or "scene", produce no object, and that
                // entry is skipped along with its whole subtree.
                switch (_type)
                {
                    case "container":
                        _object = new Objects.Container(this.pEngine);
                        break;
                    case "flatplane":
                        _object = new Objects.FlatPlane(this.pEngine);
                        break;
                    case "mesh":
                        _object = new Objects.Mesh(this.pEngine);
                        break;
                    case "light":
                        _object = new Objects.Light(this.pEngine);
                        break;
                    case "vehicle":
                        _object = new Objects.Vehicle(this.pEngine);
                        break;

                }

                if (_object != null)
                {
                    // The scene is set on the child and on its collection before the child's Load
                    // runs, because that Load builds the grandchildren from it.
                    _object.pScene = pScene;
                    _object.pChildren.pScene = pScene;

                    _object.Load(xdoc, obj);

                    // The child is added only after it has finished loading.
                    pChildren.Add(_object);

                }
            }
        }

        /// <summary>
        /// Initialize Object
        /// </summary>
        public virtual bool Initialize()
        {
            // The return value reports whether setup succeeded; overrides call base first and stop
            // on false, as Scene does.
            pIsInit = true;
            return true;
            // Call before Render !
        }

        /// <summary>
        /// Destroy Object
        /// </summary>
        public virtual void Destroy()
        {
            // Also reached from Dispose, after the children are gone.
            pIsInit = false;
            // Call before unload
        }
        #endregion

        #region Events Handlers

        #region Property Changed
        event EventHandler PropertyChangedEvent;

        /// <summary>
        /// Object Property Changed
        /// </summary>
        public event EventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEvent += value;
            }
            remove
            {
                PropertyChangedEvent -= value;
            }

        }

        protected internal void OnPropertyChanged()
        {
            // Nothing is raised while the engine is loading, not even the collection notice below.
            if (pEngine.pLoading == true) return;

            if (PropertyChangedEvent != null)
            {
                PropertyChangedEvent(this, EventArgs.Empty);
            }

            // After the object's own listeners, its child collection is told, with this object as
            // the argument.
            pChildren.OnChildPropertyChanged(this);

        }
        #endregion

        #region Child Added
        event ObjectBaseEventHandler ChildAddedEvent;

        /// <summary>
        /// Child Added Event
        /// </summary>
        public event ObjectBaseEventHandler ChildAdded
        {
            add
            {
                ChildAddedEvent += value;
            }
            remove
            {
                ChildAddedEvent -= value;
            }

        }

        protected internal void OnChildAdded(ObjectBase child)
        {
            // Same loading guard as OnPropertyChanged; the added child travels in the event args.
            if (pEngine.pLoading == true) return;

            if (ChildAddedEvent != null)
            {
                ChildAddedEvent(this, new ObjectBaseEventArgs(child));
            }

        }
        #endregion

        #region Child Removed
        event ObjectBaseEventHandler ChildRemovedEvent;

        /// <summary>
        /// Child Removed Event
        /// </summary>
        public event ObjectBaseEventHandler ChildRemoved
        {
            add
            {
                ChildRemovedEvent += value;
            }
            remove
            {
                ChildRemovedEvent -= value;
            }

        }

        protected internal void OnChildRemoved(ObjectBase child)
        {
            // Same loading guard; the removed child is passed in the event args.
            if (pEngine.pLoading == true) return;

            if (ChildRemovedEvent != null)
            {
                ChildRemovedEvent(this, new ObjectBaseEventArgs(child));
            }

        }
        #endregion

        #endregion
    }
}
