/*
 * Stores the ScriptEdit passed to its constructor and does nothing else with it.
 */
using System.Windows.Forms;

namespace Cyvalio.Script.Utils
{
	public class ScriptPatternsEditor
	{
		private Cyvalio.Script.Controls.ScriptEdit scEd;

		public ScriptPatternsEditor(Cyvalio.Script.Controls.ScriptEdit scrEd)
		{
			scEd = scrEd;
		}
	}
}
