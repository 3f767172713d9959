/*
 * Groups child objects under one ObjectTransform. Translation, Rotation and Scale pass straight
 * through to that transform and appear in the property grid under "Transform". Save reuses the
 * element that the base class writes and changes only its type text to "container".
 */
using System.ComponentModel;
using System.Xml;
using Microsoft.Xna.Framework;
using TurboEngine.Engine.Objects.Transform;
using TurboEngine.Engine.Utils.PropertyEditors;

namespace TurboEngine.Engine.Objects
{
    /// <summary>
    /// Groups objects under one transform.
    /// </summary>
    public class Container : ObjectBase, ITransformable
    {
        internal ObjectTransform pTransform;

        public Container(TEngine engine)
            : base(engine)
        {
            pName = "Container";
            pChildrenBrowsable = true;
            // The three transform properties below depend on this object being set up.
            pTransform = new ObjectTransform(this);
        }

        public override XmlNode Save(XmlDocument xmlDocument, XmlNode parentNode)
        {
            XmlNode node = base.Save(xmlDocument, parentNode);
            // This needs base.Save to have written a properties element with a type child, or the
            // indexer returns null and this line throws.
            node["properties"]["type"].InnerText = "container";
            return node;
        }

        [Category("Transform")]
        [Editor(typeof(Vector3PropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Vector3 Translation
        {
            get { return pTransform.Translation; }
            set { pTransform.Translation = value; }
        }

        [Category("Transform")]
        [Editor(typeof(Vector3PropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Vector3 Rotation
        {
            get { return pTransform.Rotation; }
            set { pTransform.Rotation = value; }
        }

        [Category("Transform")]
        [Editor(typeof(Vector3PropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Vector3 Scale
        {
            get { return pTransform.Scale; }
            set { pTransform.Scale = value; }
        }

        /// <summary>
        /// The raw transform stays out of the property grid, which shows the three vectors instead.
        /// </summary>
        [Browsable(false)]
        public ObjectTransform Transform
        {
            get { return pTransform; }
        }
    }
}
