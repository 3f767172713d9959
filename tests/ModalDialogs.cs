using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Runs an action that opens modal dialogs (message boxes) and closes each as it appears, keeping its text; given
    /// an answer, each dialog is closed with it as a click on that button would.
    /// </summary>
    static class ModalDialogs
    {
        public static List<string> CloseWhile(Action action, DialogResult answer = DialogResult.None)
        {
            List<string> texts = new List<string>();
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    texts.Add(text != null ? (string)text.GetValue(form) : form.Text);
                    if (answer == DialogResult.None) form.Close();
                    else form.DialogResult = answer;
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
            return texts;
        }
    }
}
