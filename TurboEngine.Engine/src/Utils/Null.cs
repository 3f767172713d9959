/*
 * Helpers that treat both null and DBNull.Value as missing and return an empty string in those
 * cases instead of text.
 */
using System;

namespace TurboEngine.Engine.Utils
{
    public sealed class Null
    {
        public static bool IsNull(object val)
        {
            if (val == null) return true;
            if (val == DBNull.Value) return true;
            return false;
        }

        public static string StringFromDBNull(object val)
        {
            string outVal = "";
            if (!IsNull(val))
            {
                outVal = val.ToString();
            }
            return outVal;
        }

        /// <summary>
        /// The XML text is read only from an XmlNode; any other non-null value also gives an empty
        /// string.
        /// </summary>
        public static string XmlElementTextFromNull(object xmlEl)
        {
            if (IsNull(xmlEl)) return "";
            if (xmlEl is System.Xml.XmlNode)
            {
                return ((System.Xml.XmlNode)xmlEl).InnerText;
            }
            return "";
        }
    }
}
