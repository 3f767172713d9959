/*
 * Parses a statement of the form name = expression into an assignment whose target must already be
 * declared in the enclosing function. At run time it evaluates the expression, stores the result
 * in the variable and returns it.
 */
using System.Text.RegularExpressions;
using System.CodeDom;
using System.Windows.Forms;


namespace Cyvalio.Script.Scripting {
	/// <summary>
	/// The name group may be empty and the value may not contain another '='. Example: "x = y + 1"
	/// gives var "x" and value "y + 1", while "a = b == c" does not match.
	/// </summary>
	[ScriptElementParseRegEx(@"^(?<var>[\w]*)\s*=[\s]*(?<value>[^=]*)$")]
	public class AssignElement : ScriptElement {

		public VariableElement variable;
		public ScriptElement value;

		public AssignElement(FunctionElement parentFunction) : base(parentFunction) {}

		public override string GetElementType() {
			return "assign";
		}

		public override bool Parse(string scriptText, Match m) {

			string varName = m.Groups["var"].ToString();
			string valueCode = m.Groups["value"].ToString();

			if (!function.variables.ContainsKey(varName)) {
				function.script.OnCompileError(this, "Variable [" + varName + "] not declared!");
				return false;
			}

			variable = (VariableElement)function.variables[varName];
			value = ScriptElement.Parse(function, valueCode);
			if (value == null) {
				return false;
			}

			return true;
		}

		public override object Execute() {
			variable.value = value.Execute();
			return variable.value;
		}

	}
}
