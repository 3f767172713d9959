/*
 * Static helpers that turn possibly missing values from database results and XML into plain or
 * nullable values. IsDBNull is the shared test and treats both DBNull.Value and any MSNull
 * instance as missing. The ...FromDBNull methods map a missing value to a type default and convert
 * everything else with Convert. The XML helpers read InnerText, giving "" for a null element, and
 * the Null... variants return null for absent, empty or unparsable text.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Globalization;

namespace Cyvalio.Script.Utils
{
    public sealed class MSNull
    {
        public static Point PointFromEmpty(Point val)
        {
            if (val == Point.Empty)
            {
                return new Point(0, 0);
            }
            else
            {
                return val;
            }
        }

        public static DateTime NullDateTime(object val)
        {
            // DateTime.Now is read on each call, so the fallback is the moment of the call.
            return NullDateTime(val, DateTime.Now);
        }
        public static DateTime NullDateTime(object val, DateTime def)
        {
            if (IsDBNull(val))
            {
                return def;
            }
            else if (val is DateTime)
            {
                return (DateTime)val;
            }
            else
            {
                // Only these two exception types fall back to def; any other exception the
                // conversion throws reaches the caller.
                try
                {
                    return Convert.ToDateTime(val);
                }
                catch (ArgumentException)
                {
                    return def;
                }
                catch (FormatException)
                {
                    return def;
                }
            }
        }

        public static bool? NullBoolFromXmlElement(XmlElement el)
        {
            if (el != null)
            {
                bool b;
                // bool.TryParse accepts "true" or "false" in any letter case, with surrounding
                // whitespace; "1" or "yes" gives null, as does a missing element.
                if (bool.TryParse(el.InnerText, out b))
                {
                    return b;
                }
            }
            return null;
        }


        public static string NullStringFromXmlElement(XmlElement el)
        {
            if (el == null) return null;
            string str = StringFromNullXmlElement(el);
            // Empty InnerText is reported as null, so an empty element and a missing one give the
            // same result.
            if (str.Length > 0)
                return str;
            else
                return null;
        }

        public static int? NullIntFromXmlElement(XmlElement el)
        {
            if (el == null) return null;
            string str = StringFromNullXmlElement(el);
            // Replaces the other separator with the current culture's one, e.g. "3.5" becomes
            // "3,5" under a comma culture; the result decides the emptiness check below.
            if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
            {
                str = str.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            }
            else
            {
                str = str.Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            }

            if (str.Length == 0)
                return null;
            else
            {
                double d;
                // NumberStyles.Integer permits only a sign and surrounding whitespace, so "12"
                // gives 12 while "12.5" fails and returns null; a value outside the int range
                // makes Convert.ToInt32 throw OverflowException.
                if (double.TryParse(el.InnerText, NumberStyles.Integer, CultureInfo.CurrentCulture, out d))
                {
                    return Convert.ToInt32(d);
                }
                else
                    return null;
            }
        }
        public static int IntFromNullXmlElement(XmlElement el)
        {
            // A null element yields "" here, so the method returns 0 before el.InnerText is read
            // below.
            string str = StringFromNullXmlElement(el);
            if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
            {
                str = str.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            }
            else
            {
                str = str.Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            }

            if (str.Length == 0)
                return 0;
            else
            {
                double d;
                // Same parsing as NullIntFromXmlElement, with 0 in place of null for unparsable
                // text.
                if (double.TryParse(el.InnerText, NumberStyles.Integer, CultureInfo.CurrentCulture, out d))
                {
                    return Convert.ToInt32(d);
                }
                else
                    return 0;
            }
        }
        public static string StringFromNullXmlAttribute(XmlAttribute at)
        {
            // A missing attribute reads as "".
            if (at == null) return "";
            return at.Value;
        }
        public static string StringFromNullXmlElement(XmlElement el)
        {
            if (el == null) return "";
            return el.InnerText;
        }
        public static string StringFromDBNull(object val)
        {
            if (IsDBNull(val)) return "";
            return Convert.ToString(val);
        }

        public static bool BoolFromDBNull(object val)
        {
            if (IsDBNull(val)) return false;
            return Convert.ToBoolean(val);
        }
        public static int IntFromDBNull(object val)
        {
            // Missing values become 0; Convert.ToInt32 rounds a fractional double to the nearest
            // even integer, e.g. 2.5 becomes 2.
            if (IsDBNull(val)) return 0;
            return Convert.ToInt32(val);
        }
        public static float SingleFromDBNull(object val)
        {
            if (IsDBNull(val)) return 0.0f;
            return Convert.ToSingle(val);
        }

        /// <summary>
        /// Plain null is not counted as missing; only MSNull instances and DBNull.Value are.
        /// </summary>
        public static bool IsDBNull(object val)
        {
            if (val is MSNull)
            {
                return true;
            }
            else if (val == System.DBNull.Value)
            {
                return true;
            }
            else
                return false;
        }
        public static bool IsDBNullEmpty(object val)
        {
            if (IsDBNull(val)) return true;

            // Whitespace-only strings count as empty, e.g. "  \t" gives true; a plain null gets
            // this far and gives false.
            if (val is string)
            {
                if (((string)val).Trim().Length == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks plain null and DBNull.Value but not MSNull; any other value, an MSNull instance
        /// included, goes to Convert.ToBoolean.
        /// </summary>
        public static bool DBNullBool(object val)
        {
            if (val == null) return false;
            if (val == DBNull.Value) return false;
            return Convert.ToBoolean(val);
        }

    }
}
