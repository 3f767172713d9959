/*
 * A rich-edit text box for a script editor that works through Win32 rich-edit messages: it reads
 * and sets the scroll offset, the selection range and character colours, and it can suspend and
 * resume redrawing. Its WndProc intercepts scroll, clipboard and key messages. Scrolling raises
 * OnScrollStart at once and OnScroll only after a 100 ms pause. Cut, copy and paste always move
 * plain text, Tab types two spaces, and BeforeTextChange is raised ahead of edits. The shared flag
 * pDisableTextChange hides TextChanged while colours are set, and DisableTextRedraw must be paired
 * with EnableTextRedraw, which restores the state the first call saved.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using Cyvalio.Script.Utils;

namespace Cyvalio.Script.Controls
{
    /// <summary>
    /// Erweiterte RichTextBox
    /// </summary>
    [ToolboxItem(false)]
    public class RichTextBoxEx : RichTextBox
    {
        /// <summary>
        /// Event tritt beim Scrollen ein
        /// </summary>
        public event EventHandler OnScroll;
        /// <summary>
        /// Event tritt zu Beginn vom Scrollen ein
        /// </summary>
        public event EventHandler OnScrollStart;
        /// <summary>
        /// Konstante
        /// </summary>
        public const int WM_VSCROLL = 0x0115;
        /// <summary>
        /// Konstante
        /// </summary>
        public const int WM_MOUSEWHEEL = 0x020A;
        /// <summary>
        /// Konstant
        /// </summary>
        public const int WM_PASTE = 0x0302;

        
        // vars
        private ScriptEdit pScrEd = null;
        /// <summary>
        /// Holds the value that DisableTextRedraw obtains from GETEVENTMASK; EnableTextRedraw
        /// passes it back with SETEVENTMASK.
        /// </summary>
        private IntPtr rtbEventMask = IntPtr.Zero;

        /// <summary>
        /// True between DisableTextRedraw and EnableTextRedraw, so a nested disable does not
        /// overwrite the saved state and an unmatched enable does nothing.
        /// </summary>
        internal bool pDisableUpdate = false;
        internal bool pDisableSelection = false;
        internal bool pDisablePaint = false;
        /// <summary>
        /// While true, OnTextChanged drops the event, and WndProc drops a key after
        /// BeforeTextChange if a handler in this assembly has set it.
        /// </summary>
        internal bool pDisableTextChange = false;
        /// <summary>
        /// Selection and scroll offset captured by DisableTextRedraw and put back by
        /// EnableTextRedraw; -1 means nothing has been captured yet.
        /// </summary>
        private int prevSelStart = -1;
        private int prevSelLen = -1;
        private Point prevScrPos = new Point();
        
        private bool pCtrlDown = false;
        private bool pAltDown = false;
        private bool pShiftDown = false;
        /// <summary>
        /// Debounce timer for scrolling: every scroll message restarts it, so OnScroll fires once,
        /// 100 ms after the last message.
        /// </summary>
        private Timer scTimer = new Timer();
        /// <summary>
        /// Modifier state, set on KEYDOWN and cleared on KEYUP; the Ctrl+C, Ctrl+X and Ctrl+V
        /// handling reads it to require Ctrl alone.
        /// </summary>
        private bool ctrlDown = false;
        private bool altDown = false;
        private bool shiftDown = false;
        
        /// <summary>
        /// Konstruktor
        /// </summary>
        public RichTextBoxEx()
        {
            // This constructor applies no colours and leaves no ScriptEdit attached.
            pScrEd = null;
            scTimer.Interval = 100;
            scTimer.Tick += new EventHandler(scTimer_Tick);
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public RichTextBoxEx(ScriptEdit sEd)
        {
            pScrEd = sEd;
            // Sets the text colour of the whole content to black (all = true), then the background
            // of the current selection only to white.
            this.SetSelectionColor(Color.Black,
                 false, true);
            this.SetSelectionBackColor(Color.White);
            scTimer.Interval = 100;
            scTimer.Tick += new EventHandler(scTimer_Tick);
        }

        /// <summary>
        /// Runs 100 ms after the last scroll message and stops itself, so each burst of scrolling
        /// gives one OnScroll. For example, wheel messages at 0, 40 and 80 ms give a single
        /// OnScroll at about 180 ms.
        /// </summary>
        void scTimer_Tick(object sender, EventArgs e)
        {
            if (OnScroll != null)
            {
                OnScroll(this, EventArgs.Empty);
            }
            scTimer.Stop();
            scTimer.Enabled = false;
        }

        /// <summary>
        /// Set the RTB's scroll position in pixels
        /// </summary>
        /// <param name="scPos"></param>
        public void SetScrollPos(Point scPos)
        {
            Win32.POINTAPI p = new Win32.POINTAPI();
            p.x = scPos.X;
            p.y = scPos.Y;

            // The point is copied into unmanaged memory because SETSCROLLPOS takes a pointer in
            // lParam; the block is freed after the synchronous SendMessage returns.
            IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(
                typeof(Win32.POINTAPI)));
            Marshal.StructureToPtr(p, lParam, true);
            Win32.SendMessage(this.Handle, (int)Win32.WindowsMessage.SETSCROLLPOS, 0, lParam);
            Marshal.FreeHGlobal(lParam);
        }

        /// <summary>
        /// Get the current scroll offset in the RTB
        /// </summary>
        /// <returns></returns>
        public Point GetScrollPos()
        {
            IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(
                typeof(Win32.POINTAPI)));
            // GETSCROLLPOS writes the offset into the buffer, which is read back before it is
            // freed.
            Win32.SendMessage(this.Handle, (int)Win32.WindowsMessage.GETSCROLLPOS, 0, lParam);
            Win32.POINTAPI p = (Win32.POINTAPI)Marshal.PtrToStructure(
                lParam, typeof(Win32.POINTAPI));
            Marshal.FreeHGlobal(lParam);
            return new Point(p.x, p.y);
        }
        /// <summary>
        /// set selected text back color
        /// </summary>
        /// <param name="col">color</param>
        public void SetSelectionBackColor(Color col)
        {
            this.SetSelectionBackColor(col, false, false);
        }

        /// <summary>
        /// set selected text back color
        /// </summary>
        /// <param name="col">color</param>
        public void SetSelectionBackColor(Color col, bool def, bool all)
        {
            // Hides the TextChanged that a format change can raise; the flag is cleared again at
            // the end.
            pDisableTextChange = true;
            // CHARFORMAT2 is used because the background colour field exists only in that
            // structure; cbSize tells the control which layout it receives.
            Win32.CHARFORMAT2 cf = new Win32.CHARFORMAT2();
            cf.dwMask = (uint)(
                Win32.CharFormatMasks.BACKCOLOR);
            cf.crBackColor = MSConv.ColorToSysRGB(col);
            cf.cbSize = Marshal.SizeOf(cf);
            IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(cf));
            Marshal.StructureToPtr(cf, lParam, true);
            // def takes precedence over all, and with neither set only the current selection is
            // formatted.
            if (def)
            {
                Win32.SendMessage(this.Handle, (int)Win32.WindowsMessage.SETCHARFORMAT, Convert.ToInt32(Win32.RtfCharSelectionFormat.DEFAULT), lParam);
            }
            else if (all)
            {
                Win32.SendMessage(this.Handle, (int)Win32.WindowsMessage.SETCHARFORMAT, Convert.ToInt32(Win32.RtfCharSelectionFormat.ALL), lParam);
            }
            else
            {
                Win32.SendMessage(this.Handle, (int)Win32.WindowsMessage.SETCHARFORMAT, Convert.ToInt32(Win32.RtfCharSelectionFormat.SELECTION), lParam);
            }
            Marshal.FreeHGlobal(lParam);
            pDisableTextChange = false;
        }
        /// <summary>
        /// Set the text selection color
        /// </summary>
        /// <param name="col">color</param>
        public void SetSelectionColor(Color col)
        {
            this.SetSelectionColor(col, false, false);
        }
        /// <summary>
        /// Set the text selection color
        /// </summary>
        /// <param name="col">text selection color</param>
        public void SetSelectionColor(Color col, bool def, bool all)
        {
            // Same pattern as SetSelectionBackColor, but the smaller CHARFORMAT is enough for the
            // text colour.
            pDisableTextChange = true;
            Win32.CHARFORMAT cf = new Win32.CHARFORMAT();
            cf.dwMask = (uint)(Win32.CharFormatMasks.COLOR);
            cf.crTextColor = MSConv.ColorToSysRGB(col);
            cf.cbSize = Marshal.SizeOf(cf);
            IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(cf));
            Marshal.StructureToPtr(cf, lParam, true);
            if (def)
            {
                Win32.SendMessage(this.Handle, (int)Win32.WindowsMessage.SETCHARFORMAT, Convert.ToInt32(Win32.RtfCharSelectionFormat.DEFAULT), lParam);
            }
            else if (all)
            {
                Win32.SendMessage(this.Handle, (int)Win32.WindowsMessage.SETCHARFORMAT, Convert.ToInt32(Win32.RtfCharSelectionFormat.ALL), lParam);
            }
            else
            {
                Win32.SendMessage(this.Handle, (int)Win32.WindowsMessage.SETCHARFORMAT, Convert.ToInt32(Win32.RtfCharSelectionFormat.SELECTION), lParam);
            }
            Marshal.FreeHGlobal(lParam);
            pDisableTextChange = false;
        }

        /// <summary>
        /// Stop redrawing
        /// </summary>
        public void DisableTextRedraw()
        {
            // Returns early on a nested call, so the state saved by the first call is kept.
            if (pDisableUpdate)
                return;
            prevScrPos = GetScrollPos();
            pDisableUpdate = true;
            int[] sel = GetSelection();
            prevSelStart = sel[0];
            prevSelLen = sel[1];
            // SETREDRAW 0 stops painting until EnableTextRedraw sends SETREDRAW 1.
            Win32.SendMessage(this.Handle, Convert.ToInt32(
                Win32.WindowsMessage.SETREDRAW), 0, IntPtr.Zero);
            rtbEventMask = Win32.SendMessage(this.Handle, Convert.ToInt32(
                Win32.EventMask.GETEVENTMASK), 0, IntPtr.Zero);
        }

        /// <summary>
        /// Continue redrawing
        /// </summary>
        public void EnableTextRedraw()
        {
            if (!pDisableUpdate)
                return;
            // The selection is restored before the scroll offset because setting the selection can
            // move the view; restoring the offset afterwards puts the view back where it was.
            SetSelection(prevSelStart, prevSelLen);
            SetScrollPos(prevScrPos);

            Win32.SendMessage(this.Handle, Convert.ToInt32(
                Win32.EventMask.SETEVENTMASK), 0, rtbEventMask);

            Win32.SendMessage(this.Handle, Convert.ToInt32(
                Win32.WindowsMessage.SETREDRAW), 1, IntPtr.Zero);
            pDisableUpdate = false;

            // The window is invalidated so changes made while redrawing was off are painted.
            Win32.RedrawWindow(this.Handle, IntPtr.Zero, IntPtr.Zero,
                Win32.RedrawWindowCommand.INVALIDATE);
        }

        /// <summary>
        /// Determine the length of the Script
        /// </summary>
        /// <returns>length of script</returns>
        public int GetScriptLength()
        {
            return Win32.SendMessage(this.Handle, 0x000E, 0, 0);
        }

        /// <summary>
        /// Get selected text
        /// </summary>
        /// <returns>pos and length</returns>
        public int[] GetSelection()
        {
            // Returns {start, length}. The 8-byte buffer holds the two ints of CHARRANGE; for
            // example, min 5 and max 12 gives {5, 7}.
            int[] sel = new int[2];
            IntPtr lParam = Marshal.AllocHGlobal(8);
            Win32.SendMessage(this.Handle, Convert.ToInt32(
                Win32.WindowsMessage.EXGETSEL), 0, lParam);
            Win32.CHARRANGE range = (Win32.CHARRANGE)Marshal.PtrToStructure(
                lParam, typeof(Win32.CHARRANGE));
            Marshal.FreeHGlobal(lParam);
            sel[0] = range.min;
            sel[1] = range.max - range.min;
            return sel;
        }

        /// <summary>
        /// set selection
        /// </summary>
        /// <param name="pos">start</param>
        /// <param name="len">length</param>
        public void SetSelection(int pos, int len)
        {
            // Converts start and length to the min/max pair of CHARRANGE; pos 5 with len 7 gives
            // 5..12, and len 0 leaves only a caret at pos.
            Win32.CHARRANGE range = new Win32.CHARRANGE();
            range.min = pos;
            range.max = pos + len;
            IntPtr lParam = Marshal.AllocHGlobal(8);
            Marshal.StructureToPtr(range, lParam, true);
            Win32.SendMessage(this.Handle, Convert.ToInt32(
                Win32.WindowsMessage.EXSETSEL), 0, lParam);
            Marshal.FreeHGlobal(lParam);
        }

        /// <summary>
        /// Selection length in characters of Text; Mono's own count takes each line break in the
        /// selection as two.
        /// </summary>
        public override int SelectionLength
        {
            // The clipboard code in WndProc uses this value with SelectionStart to cut a Substring
            // out of Text.
            get { return Win32.isWindows ? base.SelectionLength : this.SelectedText.Length; }
            set { base.SelectionLength = value; }
        }

        /// <summary>
        /// Event is raised when the Text property value changes.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnTextChanged(EventArgs e)
        {
            // Drops TextChanged while colours are set or Tab inserts spaces.
            if (pDisableTextChange)
                return;
            base.OnTextChanged(e);
        }

        /// <summary>
        /// WndProc
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // Set by the edit keys below; when true, BeforeTextChange is raised before the key
            // reaches the base control.
            bool beforeTextChange = false;
            // Scroll bar and wheel messages both raise OnScrollStart and restart the debounce
            // timer, then still go on to the base control.
            if (m.Msg == WM_VSCROLL)
            {
                if (OnScrollStart != null)
                    OnScrollStart(this, EventArgs.Empty);
                scTimer.Stop();
                scTimer.Start();
            }
            else if (m.Msg == WM_MOUSEWHEEL)
            {
                if (OnScrollStart != null)
                    OnScrollStart(this, EventArgs.Empty);
                scTimer.Stop();
                scTimer.Start();
            }
            

            switch (m.Msg)
            {
                
                // Cut is done here and not by the base control. The selected text is put on the
                // clipboard as plain text, BeforeTextChange is raised, and the selection is then
                // cleared. With an empty selection, only the event and the clearing happen.
                case (int)Win32.WindowsMessage.CUT:
                    if (this.SelectionLength > 0)
                        Clipboard.SetText(
                            this.Text.Substring(
                            this.SelectionStart, this.SelectionLength),
                            TextDataFormat.Text);
                    OnBeforeTextChange();
                    this.SelectedText = "";
                    return;
                // Copy puts only plain text on the clipboard and never reaches the base control.
                case (int)Win32.WindowsMessage.COPY:
                    if (this.SelectionLength > 0)
                        Clipboard.SetText(
                            this.Text.Substring(
                            this.SelectionStart, this.SelectionLength),
                            TextDataFormat.Text);
                    return;
                // When the clipboard holds RTF, it is replaced with its text alone, so the base
                // control's paste that follows inserts no formatting.
                case (int)Win32.WindowsMessage.PASTE:
                    OnBeforeTextChange();
                    if (Clipboard.ContainsText(TextDataFormat.Rtf))
                    {
                        string ctext = Clipboard.GetText();
                        Clipboard.SetText(ctext, TextDataFormat.Text);
                    }
                    break;
                case (int)Win32.WindowsMessage.KEYDOWN:
                    {
                        int key = m.WParam.ToInt32();
                        // Tab is replaced by two spaces with TextChanged hidden, and the key is
                        // consumed; the matching CHAR message is dropped further down.
                        if (key == (int)Win32.VKKeys.TAB)
                        {
                            pDisableTextChange = true;
                            this.SelectedText = "  ";
                            pDisableTextChange = false;
                            return;
                        }
                        else if (key == (int)Win32.VKKeys.CTRL)
                            ctrlDown = true;
                        else if (key == (int)Win32.VKKeys.ALT)
                            altDown = true;
                        else if (key == (int)Win32.VKKeys.SHIFT)
                            shiftDown = true;
                        else if (key == (int)Win32.VKKeys.C)
                        {
                            // Ctrl+C with no other modifier copies plain text and consumes the
                            // key.
                            if (ctrlDown && !altDown && !shiftDown)
                            {
                                if (this.SelectionLength > 0)
                                    Clipboard.SetText(
                                        this.Text.Substring(
                                        this.SelectionStart, this.SelectionLength),
                                        TextDataFormat.Text);
                                return;
                            }
                        }
                        else if ((key == (int)Win32.VKKeys.X || key == (int)Win32.VKKeys.V) && ctrlDown && !altDown && !shiftDown && !Win32.isWindows && !ReadOnly)
                        {
                            // Mono cuts and pastes these keys itself, as RTF; they take the menu's
                            // plain-text path.
                            Win32.SendMessage(Handle, key == (int)Win32.VKKeys.X ? (int)Win32.WindowsMessage.CUT : (int)Win32.WindowsMessage.PASTE, 0, 0);
                            return;
                        }
                        // Delete, Space, Enter, Backspace and keys whose code is a symbol
                        // character count as edits and raise BeforeTextChange first.
                        if (key == (int)Win32.VKKeys.DELETE)
                            beforeTextChange = true;
                        else if (key == (int)Win32.VKKeys.SPACE)
                            beforeTextChange = true;
                        else if (key == (int)Win32.VKKeys.ENTER)
                        {
                            beforeTextChange = true;
                        }
                        else if (key == (int)Win32.VKKeys.BACK)
                            beforeTextChange = true;
                        else if (Char.IsSymbol((char)key))
                            beforeTextChange = true;

                        if (beforeTextChange)
                        {
                            OnBeforeTextChange();
                            // A handler can set pDisableTextChange during BeforeTextChange, and
                            // the key is then swallowed before the control edits the text.
                            if (pDisableTextChange)
                            {
                                return;
                            }
                        }
                    }
                    break;
                case (int)Win32.WindowsMessage.KEYUP:
                    {
                        // Clears the modifier flags on release so later shortcuts are checked
                        // against the current state.
                        int key = m.WParam.ToInt32();
                        if (key == (int)Win32.VKKeys.CTRL)
                            ctrlDown = false;
                        else if (key == (int)Win32.VKKeys.ALT)
                            altDown = false;
                        else if (key == (int)Win32.VKKeys.SHIFT)
                            shiftDown = false;
                        if (key == (int)Win32.VKKeys.CTRL)
                            pCtrlDown = true;
                    }
                    break;
                
                case (int)Win32.WindowsMessage.CHAR:
                    {
                        int key = m.WParam.ToInt32();

                        // Tab characters are swallowed, because the KEYDOWN branch has already
                        // inserted two spaces.
                        if (key == (int)Win32.VKKeys.TAB)
                        {
                            return;
                        }
                        else if (key == (int)Win32.VKKeys.SPACE)
                            beforeTextChange = true;

                        // Space typed as a character also raises BeforeTextChange and can be
                        // blocked the same way.
                        if (beforeTextChange)
                        {
                            OnBeforeTextChange();
                            if (pDisableTextChange)
                            {
                                return;
                            }
                        }
                    }
                    break;
            }
            // Any message not consumed above, pastes included, goes on to the standard rich-edit
            // handling.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Event kurz vor Textaenderung
        /// </summary>
        public event EventHandler BeforeTextChange;
        /// <summary>
        /// Raises BeforeTextChange; it is called for cut, paste and the edit keys in WndProc.
        /// </summary>
        private void OnBeforeTextChange()
        {
            if (BeforeTextChange != null)
            {
                BeforeTextChange(this, EventArgs.Empty);
            }
        }
    }
}
