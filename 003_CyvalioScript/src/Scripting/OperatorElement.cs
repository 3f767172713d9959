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

	}
}
