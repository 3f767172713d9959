/*
 * Subclasses JSExternalBase with a method that shows a string in a Windows Forms message box.
 */
using PixelJS;
using System.Dynamic;
using System.Windows.Forms;
using PixelJS.Externals;

namespace ExternalPxLib
{
    public class ExternalPxLib : JSExternalBase
    {
        public ExternalPxLib(PixelJS.PixelJS pxJS) : base(pxJS) 
        {
        }

        public void MessageBox(string msg)
        {
            // Blocks the calling thread until the user closes the box.
            System.Windows.Forms.MessageBox.Show(msg);
        }
    }
}
