/*
 * Parses a binary arithmetic statement into an operator and two operands, then evaluates it as
 * float arithmetic. Parse reads the regex groups, resolves each operand through
 * ScriptElement.Parse and reports a compile error for anything else. Execute converts both operand
 * results to float.
 */
using System.CodeDom;
using System.Windows.Forms;


namespace Cyvalio.Script.Scripting {
	/// <summary>
	/// Matches a binary expression "a op b" with one of + - * /.
	/// </summary>
	[ScriptElementParseRegEx(@"^([\w]*)\s*([\+\-\*\/])\s*([\w]*)")]
	public class OperatorElement : ScriptElement {

		string oper;

		VariableElement result;

		ScriptElement val1;
		ScriptElement val2;

		public OperatorElement(FunctionElement parentFunction) : base(parentFunction) {

		}

		public override string GetElementType() {
			return "operator";
		}

		public override bool Parse(string scriptText, System.Text.RegularExpressions.Match m) {

			oper = m.Groups[2].ToString();
			val1 = ParseOperand(m.Groups[1].ToString());
			// Both operands are parsed before the check, so an error is reported for each bad
			// side.
			val2 = ParseOperand(m.Groups[3].ToString());
			return val1 != null && val2 != null;
		}

		// An operand is a declared variable or a number literal.
		private ScriptElement ParseOperand(string code) {

			ScriptElement el = ScriptElement.Parse(function, code);
			if (el is VariableElement || (el is ValueElement && ((ValueElement)el).value is float)) {
				return el;
			}
			function.script.OnCompileError(this, "Operand [" + code + "] is not a declared variable or a number!");
			return null;
		}

		public override object Execute() {

			float a = System.Convert.ToSingle(val1.Execute());
			float b = System.Convert.ToSingle(val2.Execute());
			switch (oper) {
				case "+": return a + b;
				case "-": return a - b;
				case "*": return a * b;
				// The pattern admits only + - * /, so this branch is "/"; float division by zero
				// yields infinity or NaN rather than throwing.
				default: return a / b;
			}
		}

	}
}
