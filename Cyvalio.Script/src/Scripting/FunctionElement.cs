/*
 * Holds one script function. Parse splits its source at semicolons and turns each piece into a
 * script element, keeping variable declarations in a name-sorted table and every other element in
 * source order; Execute then runs those elements in that order. A failed Parse reports through the
 * owning script and leaves the collections filled only up to the failure.
 */
using System;
using System.Text.RegularExpressions;
using System.CodeDom;
using System.Windows.Forms;

using System.Collections;

using Cyvalio.Script.Scripting.Extern;

namespace Cyvalio.Script.Scripting {
	public class FunctionElement : IDisposable {

		public Script script;
		public SortedList variables;
		public ArrayList elements;
		public string name = "";

		public FunctionElement(Script parentScript) {
			this.script = parentScript;
			this.variables = new SortedList();
			this.elements = new ArrayList();
		}

		/// <summary>
		/// After Dispose both collections are null, so Parse and Execute can no longer be used.
		/// </summary>
		public void Dispose() {

			variables.Clear();
			elements.Clear();

			this.variables = null;
			this.elements = null;
			GC.Collect();
		}

		#region Compiling

		/// <summary>
		/// The parameter shadows the field, so the owning script is reached as this.script.
		/// </summary>
		public virtual bool Parse(string script) {

			variables.Clear();
			elements.Clear();

			// [^;]* also yields empty matches at each semicolon and at the end, and the length
			// check skips them. Example: "int a;a=1" gives the pieces "int a" and "a=1".
			Regex rx = new Regex(@"[^;]*");

			MatchCollection mc = rx.Matches(script);

			object result = null;

			foreach (Match m in mc) {

				if (m.Length > 0) {

					result = ScriptElement.Parse(this, m.Value);
					if (result != null) {

						if (result is VariableElement) {

							VariableElement var = (VariableElement)result;

							if (this.variables.ContainsKey(var.name)) {
								this.script.OnCompileError(var, "Variable with same name already exists!\nCode: " + m.Value);
								return false;
							}

							this.variables.Add(var.name, var);
						}
						else {
							this.elements.Add(result);
						}

					}
					else {

						this.script.OnCompileError("None", "Error parsing syntax!\nCode: " + m.Value);
						return false;

					}
				}
			}
			return true;
		}

		#endregion

		#region Execute

		/// <summary>
		/// Declarations are not run; only entries in elements execute, and the result is always
		/// null.
		/// </summary>
		public virtual object Execute() {

			for (int i = 0; i < elements.Count; i++) {

				// get element from array
				ScriptElement elem = (ScriptElement)this.elements[i];

				// execute part
				elem.Execute();
			}

			return null;
		}

		#endregion

	}

}
