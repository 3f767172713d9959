/*
 * Holds a literal script value. The parse attribute accepts an optionally signed decimal number or
 * text wrapped in single or double quotes. Parse strips the quotes or reads the number as a float,
 * and Execute returns the stored value unchanged.
 */
using System;
using System.CodeDom;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.ComponentModel.Design;
using Cyvalio;

namespace Cyvalio.Script.Scripting
{
	[ScriptElementParseRegEx("^\\-?\\d*\\.?\\d*$", 
		"^[\\'|\\\"](.*)[\\'|\\\"]$")]
	public class ValueElement : ScriptElement
	{
		public object value = null;

		public ValueElement(FunctionElement parentFunction) : base (parentFunction)
		{
		}

		public override object Execute()
		{
			return value;
		}

		public override string GetElementType()
		{
			if (value is float)
				return "number";
			else if (value is string)
				return "string";
			else if (value is bool)
				return "boolean";
			else return "null";
		}

		public override bool Parse(string scriptText, Match m)
		{
			string tmp = scriptText.Trim();
			// Empty or whitespace-only text leaves value null, so GetElementType reports "null".
			if (tmp.Length > 0)
			{
				if (tmp[0] == '\'' && tmp[tmp.Length - 1] == '\'')
					value = tmp.Substring(1, tmp.Length - 2);
				else if (tmp[0] == '"' && tmp[tmp.Length - 1] == '"')
					value = tmp.Substring(1, tmp.Length - 2);
				else 
				{
					double num = 0;
					// The number is read with the script's culture number format and stored as a
					// float, which GetElementType reports as "number".
					if (!Double.TryParse(tmp, System.Globalization.NumberStyles.Any, 
						function.script.cultureInfo.NumberFormat, out num))
						function.script.OnCompileError(this, "Error parsing variable value!\nCode: " + scriptText);

					value = Convert.ToSingle(num);
				}
			}
			return true;
		}
	}
}
