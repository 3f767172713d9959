/*
 * Converts XNA vectors and colours to and from XML elements that hold their values as attributes,
 * and also reads plain text elements and converts colours between XNA and System.Drawing. Floats
 * are written and read with the invariant culture, so a value saved as "1.5" reads back the same
 * under any locale. Most readers return a default when the node is null.
 */
using System.Globalization;
using System.Xml;
using Microsoft.Xna.Framework;
using Color = Microsoft.Xna.Framework.Graphics.Color;

namespace TurboEngine.Engine.Utils
{
    /// <summary>
    /// Conversions between XNA values, XML elements (numbers with a dot decimal) and System.Drawing colours.
    /// </summary>
    public sealed class Conv
    {
        static string Text(float value)
        {
            // Invariant formatting keeps the dot decimal that Single parses back.
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Casts the node to an element; a missing attribute reads as an empty string, which
        /// float.Parse rejects with a FormatException.
        /// </summary>
        static float Single(XmlNode node, string attribute)
        {
            return float.Parse(((XmlElement)node).GetAttribute(attribute), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// &lt;name x=".." y=".." z=".."/&gt;
        /// </summary>
        public static XmlElement Vector3ToXmlVectorElement(XmlDocument doc, string name, Vector3 vector)
        {
            XmlElement element = doc.CreateElement(name);
            element.SetAttribute("x", Text(vector.X));
            element.SetAttribute("y", Text(vector.Y));
            element.SetAttribute("z", Text(vector.Z));
            return element;
        }

        /// <summary>
        /// The vector of an element's x, y and z; a missing element gives the zero vector.
        /// </summary>
        public static Vector3 XmlVectorElementToVector(XmlNode node)
        {
            if (node == null) return Vector3.Zero;
            return new Vector3(Single(node, "x"), Single(node, "y"), Single(node, "z"));
        }

        /// <summary>
        /// Unlike the three-component reader, there is no null check here, so the node must exist.
        /// </summary>
        public static Vector2 XmlVector2ElementToVector2(XmlNode node)
        {
            return new Vector2(Single(node, "x"), Single(node, "y"));
        }

        /// <summary>
        /// &lt;name r=".." g=".." b=".." a=".."/&gt; with bytes.
        /// </summary>
        public static XmlElement ColorToXmlColorElement(XmlDocument doc, string name, Color color)
        {
            XmlElement element = doc.CreateElement(name);
            element.SetAttribute("r", color.R.ToString());
            element.SetAttribute("g", color.G.ToString());
            element.SetAttribute("b", color.B.ToString());
            element.SetAttribute("a", color.A.ToString());
            return element;
        }

        /// <summary>
        /// Each attribute must hold an integer from 0 to 255 for byte.Parse; "256" throws an
        /// OverflowException.
        /// </summary>
        public static Color XmlColorElementToColor(XmlNode node)
        {
            XmlElement e = (XmlElement)node;
            return new Color(byte.Parse(e.GetAttribute("r")), byte.Parse(e.GetAttribute("g")), byte.Parse(e.GetAttribute("b")), byte.Parse(e.GetAttribute("a")));
        }

        /// <summary>
        /// Whether the element's text is "true"; a missing element gives false.
        /// </summary>
        public static bool XmlBoolElementToBool(XmlNode node)
        {
            // The comparison is exact and case-sensitive, so "True" or " true" give false.
            return node != null && node.InnerText == "true";
        }

        public static bool XmlElementBoolToBool(XmlNode node, bool defaultValue)
        {
            return node == null ? defaultValue : node.InnerText == "true";
        }

        public static float XmlElementSingleToSingle(XmlNode node, float defaultValue)
        {
            // A null node gives the default, but an element that exists with empty text is still
            // parsed and throws.
            return node == null ? defaultValue : float.Parse(node.InnerText, CultureInfo.InvariantCulture);
        }

        public static string XmlElementToString(XmlNode node)
        {
            return node == null ? "" : node.InnerText;
        }

        public static Color ColorToXnaColor(System.Drawing.Color color)
        {
            return new Color(color.R, color.G, color.B, color.A);
        }

        public static System.Drawing.Color XnaColorToColor(Color color)
        {
            // FromArgb takes alpha first, so its argument order differs from the XNA constructor
            // above.
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static Vector4 ColorToVector4(Color color)
        {
            // XNA scales each byte to the 0 to 1 range, so a red of 51 becomes 0.2.
            return color.ToVector4();
        }
    }
}
