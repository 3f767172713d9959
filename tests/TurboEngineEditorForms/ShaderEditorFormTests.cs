/*
 * Checks that the shader editor colours HLSL text: a type keyword blue, a semantic green, comments
 * only themselves.
 */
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
                edit.Text = "\nfloat4 pos : POSITION;\n// light\n/* a */ float4 b; /* c */";
                RichTextBox box = (RichTextBox)edit.Controls[0].Controls[1];
                // Each newline counts as one character: offset 2 falls inside float4 and offset 27
                // inside the "// light" comment.
                box.Select(2, 1);
                Assert.Equal(Color.Blue.ToArgb(), box.SelectionColor.ToArgb());
                box.Select(27, 1);
                Assert.Equal(Color.FromArgb(0, 192, 0).ToArgb(), box.SelectionColor.ToArgb());
                // A comment colours itself only: not the next line, nor what lies between two comments.
                box.Select(41, 1);
                Assert.Equal(Color.Blue.ToArgb(), box.SelectionColor.ToArgb());
                box.Select(48, 1);
                Assert.Equal(Color.Black.ToArgb(), box.SelectionColor.ToArgb());
            }
        }
    }
}
