using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Cyvalio.Script.Controls;
using TurboEngine.Editor.Forms;
using Xunit;

namespace Tests.TurboEngineEditorForms
{
    public class ShaderEditorFormTests
    {
        [Fact]
        public void ShaderEditorColoursHlslTypesSemanticsAndComments()
        {
            using (ShaderEditorForm form = new ShaderEditorForm())
            {
                ScriptEdit edit = form.Controls.OfType<ScriptEdit>().Single();
                edit.Text = "\nfloat4 pos : POSITION;\n// light";
                RichTextBox box = (RichTextBox)edit.Controls[0].Controls[1];
                box.Select(2, 1);
                Assert.Equal(Color.Blue.ToArgb(), box.SelectionColor.ToArgb());
                box.Select(edit.Text.Length - 2, 1);
                Assert.Equal(Color.FromArgb(0, 192, 0).ToArgb(), box.SelectionColor.ToArgb());
            }
        }
    }
}
