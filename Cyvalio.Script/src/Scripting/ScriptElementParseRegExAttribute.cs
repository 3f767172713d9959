/*
 * Attribute carrying one or two regular expressions that recognise a script element's source text.
 * ParseTest tries the first pattern, then the second when one was given, and keeps the Regex and
 * Match it used in fields.
 */
using System;
using System.Text.RegularExpressions;
using System.CodeDom;
using System.Windows.Forms;

namespace Cyvalio.Script.Scripting {
	public class ScriptElementParseRegExAttribute : System.Attribute {

		internal string pattern;
		internal string secondPattern;
		internal Regex rx;
		internal Match m;

		public ScriptElementParseRegExAttribute(string patt) {
			this.pattern = patt;
			this.secondPattern = "";
		}

		public ScriptElementParseRegExAttribute(string patt, string secondPatt) {
			this.pattern = patt;
			this.secondPattern = secondPatt;

		}

		/// <summary>
		/// The last Match tried stays in m, even a failed one, and is replaced on every call.
		/// </summary>
		public bool ParseTest(string scriptText) {

			// parse first regular expression
			rx = new Regex(this.pattern);
			m = rx.Match(scriptText);
			if (m.Success) {
				return true;
			}

			//check second
			if (this.secondPattern.Length > 0) {

				// parse second regular expression
				rx = new Regex(this.secondPattern);
				m = rx.Match(scriptText);
				if (m.Success) {
					return true;
				}
			}
			return false;
		}		

	}

}
