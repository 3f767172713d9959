using System.ComponentModel;
using System.Windows.Forms;

namespace TurboEngine.Editor.Forms
{
	public partial class ShaderEditorForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Builds the code box with its comment, type, semantic and function colour patterns.
		/// </summary>
		public ShaderEditorForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
	}
}
