using System;
using System.Collections;
using System.Linq;
using System.Xml;

namespace TurboEngine.Engine.Materials
{
    /// <summary>
    /// The engine's materials, saved inside &lt;materials&gt; as one &lt;material&gt; each; Changed tells of every
    /// edit of a material.
    /// </summary>
    public class EngineMaterialCollection : CollectionBase
    {
        private readonly TEngine eng;

        public EngineMaterialCollection(TEngine engine)
        {
            eng = engine;
        }

        public event EventHandler Changed;

        internal void OnChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// The material of that name; null when there is none.
        /// </summary>
        public EngineMaterial FindByName(string name)
        {
            return InnerList.Cast<EngineMaterial>().FirstOrDefault(m => m.Name == name);
        }

        public string[] GetSortedNames()
        {
            return InnerList.Cast<EngineMaterial>().Select(m => m.Name).OrderBy(n => n).ToArray();
        }

        public void Save(XmlDocument doc, XmlNode materialsNode)
        {
            foreach (EngineMaterial material in InnerList)
                material.Save(doc, materialsNode);
        }

        public void Load(XmlNode materialsNode)
        {
            foreach (XmlNode node in materialsNode.ChildNodes)
            {
                EngineMaterial material = new EngineMaterial(eng);
                material.Load(node);
                InnerList.Add(material);
            }
        }
    }
}
