/*
 * Declares the string-returning handler type for extern function events and a plain name-and-type
 * pair for one script function parameter.
 */
using System;

using System.CodeDom;
using System.Windows.Forms;


namespace Cyvalio.Script.Scripting.Events {
	public delegate string ExternFunctionEventHandler(object sender, ExternFunctionEventArgs e);

}

namespace Cyvalio.Script.Scripting.Extern {

	public struct ScriptFunctionParameterInfo {
		public string name;
		public Type type;
	}

}
