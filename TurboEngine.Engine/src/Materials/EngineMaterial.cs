/*
 * Holds a material's name, effect name and diffuse, ambient and specular colours. Init loads the
 * named effect from the engine, and UpdateEffectProps passes the three colours to that effect as
 * parameters, so Init must come first. Each property setter calls Changed. Changed reloads the
 * effect once the material is initialised, raises the engine's material collection event, and asks
 * the engine to render again. Save writes a material element with one child element per field, and
 * Load reads them back into the fields.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using TurboEngine.Engine.Effects;
using TurboEngine.Engine.Objects;
using TurboEngine.Engine.Utils;
using TurboEngine.Engine.Utils.PropertyEditors;
using Color = Microsoft.Xna.Framework.Graphics.Color;

namespace TurboEngine.Engine.Materials
{
    /// <summary>
    /// A named look for meshes and flat planes: the effect that draws them and the colours it is given.
    /// </summary>
    public class EngineMaterial
    {
        internal TEngine eng;
        /// <summary>
        /// Stays null until Init, so calling UpdateEffectProps earlier throws.
        /// </summary>
        internal EngineEffect pEffect;
        internal bool pIsInit = false;
        /// <summary>
        /// In this class it is only read by ContainsObject.
        /// </summary>
        internal List<ObjectBase> matObjects = new List<ObjectBase>();
        private string pName = "Material";
        private string pEffectName = "BasicEffect";
        /// <summary>
        /// By default diffuse and ambient are white and specular is black, with BasicEffect as the
        /// effect.
        /// </summary>
        private Color pDiffuse = new Color(255, 255, 255);
        private Color pAmbient = new Color(255, 255, 255);
        private Color pSpecular = new Color(0, 0, 0);

        public EngineMaterial(TEngine engine)
        {
            eng = engine;
        }

        /// <summary>
        /// Takes the effect of its name from the engine.
        /// </summary>
        public void Init()
        {
            // Loads the effect again on every call, so after Effect changes, Changed swaps in the
            // new effect.
            pEffect = eng.LoadEffect(pEffectName);
            pIsInit = true;
        }

        public bool ContainsObject(ObjectBase obj)
        {
            return matObjects.Contains(obj);
        }

        /// <summary>
        /// Gives the effect the material's colours.
        /// </summary>
        public void UpdateEffectProps()
        {
            pEffect.SetParameter("DiffuseColor", pDiffuse);
            pEffect.SetParameter("AmbientColor", pAmbient);
            pEffect.SetParameter("SpecularColor", pSpecular);
        }

        private void Changed()
        {
            // Only an initialised material reloads its effect, so edits made before Init load
            // nothing.
            if (pIsInit) Init();
            // Skipped when the engine has no material collection.
            if (eng.pMaterials != null) eng.pMaterials.OnChanged();
            eng.OnChangeRender();
        }

        internal void Save(XmlDocument doc, XmlNode parent)
        {
            XmlElement node = doc.CreateElement("material");
            parent.AppendChild(node);
            XmlElement name = doc.CreateElement("name");
            name.InnerText = pName;
            node.AppendChild(name);
            XmlElement effect = doc.CreateElement("effect");
            effect.InnerText = pEffectName;
            node.AppendChild(effect);
            // Load looks these children up by element name, so their order does not matter when
            // reading.
            node.AppendChild(Conv.ColorToXmlColorElement(doc, "diffuse", pDiffuse));
            node.AppendChild(Conv.ColorToXmlColorElement(doc, "ambient", pAmbient));
            node.AppendChild(Conv.ColorToXmlColorElement(doc, "specular", pSpecular));
        }

        internal void Load(XmlNode node)
        {
            // Writes the fields directly, so loading raises no Changed and does not reload the
            // effect of an initialised material.
            pName = Conv.XmlElementToString(node["name"]);
            pEffectName = Conv.XmlElementToString(node["effect"]);
            pDiffuse = Conv.XmlColorElementToColor(node["diffuse"]);
            pAmbient = Conv.XmlColorElementToColor(node["ambient"]);
            pSpecular = Conv.XmlColorElementToColor(node["specular"]);
        }

        public string Name
        {
            get { return pName; }
            // Every assignment triggers Changed, even one with the same value.
            set { pName = value; Changed(); }
        }

        /// <summary>
        /// The property grid opens EffectNamePropertyEditor to choose the name.
        /// </summary>
        [Editor(typeof(EffectNamePropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Effect
        {
            get { return pEffectName; }
            set { pEffectName = value; Changed(); }
        }

        /// <summary>
        /// Groups the three colours under "Colors" in the property grid.
        /// </summary>
        [Category("Colors")]
        [Editor(typeof(ColorPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Color Diffuse
        {
            get { return pDiffuse; }
            set { pDiffuse = value; Changed(); }
        }

        [Category("Colors")]
        [Editor(typeof(ColorPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Color Ambient
        {
            get { return pAmbient; }
            set { pAmbient = value; Changed(); }
        }

        [Category("Colors")]
        [Editor(typeof(ColorPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Color Specular
        {
            get { return pSpecular; }
            set { pSpecular = value; Changed(); }
        }
    }
}
