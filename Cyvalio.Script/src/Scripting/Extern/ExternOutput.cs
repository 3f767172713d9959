/*
 * Exposes two script-callable output routines: one appends text to a RichTextBox, the other shows
 * a message box. The constructor stores the script and text box, then Init looks up both public
 * methods by reflection and registers each with the script, wrapped with the tag "out".
 */
using System;
using System.Windows.Forms;
using Cyvalio.Script.Utils;

namespace Cyvalio.Script.Scripting.Extern
{
    public class ExternOutput
    {
        
        private Script pScript;
        private RichTextBox outTB;

        private ExternFunctionHandler printExFuncHand;
        private ExternFunctionHandler msgboxExFuncHand;

        public ExternOutput(Script scr, RichTextBox outputTextBox)
        {
            pScript = scr;
            outTB = outputTextBox;
            Init();
        }

        public void Init()
        {
            System.Type msg_type = this.GetType();
                        

            // Print function
            System.Reflection.MethodInfo mi_print = msg_type.GetMethod("print");
            // GetMethod matches the exact method name, so renaming print or msgbox leaves the
            // MethodInfo null.
            printExFuncHand = new ExternFunctionHandler(mi_print, this, "out");
            pScript.AddExternFunctionHandler(printExFuncHand);

            System.Reflection.MethodInfo mi_msgbox = msg_type.GetMethod("msgbox");
            msgboxExFuncHand = new ExternFunctionHandler(mi_msgbox, this, "out");
            pScript.AddExternFunctionHandler(msgboxExFuncHand);
            
        }

        public void print(string text)
        {
            // Each \n is swapped for ScriptPattern.newLine before appending; a null text throws
            // here.
            outTB.AppendText(text.Replace("\n", ScriptPattern.newLine));
        }

        public void msgbox(string msg, string title)
        {
            MessageBox.Show(msg, title); 
        }


    }
}
