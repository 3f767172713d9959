/*
 * Turns a 'var name = value' declaration into a name and a literal value, which Execute later
 * returns. Quoted text becomes a string, other text must parse as a number and is stored as float,
 * and a missing value stays null; parse failures report a compile error to the script.
 */
using System;
using System.Text.RegularExpressions;
using Cyvalio.Script.Scripting;
using Cyvalio.Script.Utils;
using System.Globalization;

namespace Cyvalio.Script.Scripting
{
    /// <summary>
    /// For "var x = 3" the first pattern gives name x and value "3"; the value stops short of any
    /// '=', '^' or ';'. The second pattern matches a bare "var x", leaving the value group empty.
    /// </summary>
    [ScriptElementParseRegEx("^var\\s+(?<name>[\\w]*)\\s*=\\s*(?<value>[^=^;]*)$",
"^var\\s+(?<name>[\\w]*).*$")]
    public class VariableElement : ScriptElement
    {
        
        public string name = "";
        public object value = null;
        public VariableElement(FunctionElement parentFunction) : base(parentFunction) { }

        public override string GetElementType()
        {

            if (value is float) return "number";
            else if (value is string) return "string";
            else if (value is bool) return "boolean";
            else return "variable";
        }

        public override bool Parse(string scriptText, Match m)
        {
            string stringName = m.Groups["name"].ToString();
            string stringValue = m.Groups["value"].ToString();
            name = stringName;

            if (stringValue.Length > 0)
            {
                // A value wrapped in matching quotes becomes a string with the quotes stripped; a
                // lone quote character is no string and fails as a number below.
                if ((stringValue.Length > 1) && (stringValue[0] == '\'') && (stringValue[stringValue.Length - 1] == '\''))
                {
                    //String
                    value = stringValue.Substring(1, stringValue.Length - 2);
                }
                else if ((stringValue.Length > 1) && (stringValue[0] == '"') && (stringValue[stringValue.Length - 1] == '"'))
                {
                    value = stringValue.Substring(1, stringValue.Length - 2);
                    //String
                }
                else
                {
                    double v;
                    // NumberStyles.Any with the script's culture accepts signs, exponents,
                    // currency and group separators, so "1,5" parses as 1.5 where the comma is the
                    // decimal mark.
                    if ( !Double.TryParse(stringValue, NumberStyles.Any, base.function.script.cultureInfo.NumberFormat, out v))
                    {
                        function.script.OnCompileError(this, "Error parsing variable value!\nCode: " + scriptText);
                        return false;
                    }
                   
                    // Narrowing to float is what makes GetElementType report "number"; "0.1" is
                    // kept as the nearest float.
                    value = Convert.ToSingle(v);
                    
                }
            }
            else
            {
                value = null;
                return true;
            }

            return true;
        }

        public override object Execute()
        {
            return value;
        }

        public string Name { get { return name; } }

        public string Value
        {
            get 
            {
                if (value == null) return "Null";
                else return value.ToString();
            }
        }

        
        
    }
}
