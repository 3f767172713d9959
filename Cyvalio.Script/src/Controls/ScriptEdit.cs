/*
 * Hosts a script editor: a rich text box in a bordered panel, with a line-number strip in the
 * panel's left padding and a cut, copy, paste and select-all menu. Every text change in the box
 * goes to a ScriptTextRegions object, which rebuilds the coloured regions from its pattern list,
 * and then raises Changed. The user's selection is kept in prevSelStart and prevSelLen, recorded
 * before and after edits but not during colouring or a pending edit. One error line can be marked
 * with colours and a tooltip, and text and patterns can be saved and loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Xml;
using Cyvalio.Script.Properties;
using Cyvalio.Script.Utils;
using Cyvalio.Script.Controls;

namespace Cyvalio.Script.Controls
{
	/// <summary>
	/// The designer for this control adds verbs that save and load the pattern list as XML.
	/// </summary>
	[Designer(typeof(ScriptEditDesigner))]
	public class ScriptEdit : Control
	{
		/// <summary>
		/// Holds the line-number strip and the text box; its left padding keeps the text clear of
		/// the strip.
		/// </summary>
		private Panel rtbPanel;
		internal RichTextBoxEx rtb;
		/// <summary>
		/// Owns the pattern list and the regions built from the text; ScriptPatterns, the
		/// object-name methods and every text change go through it.
		/// </summary>
		private ScriptTextRegions scrTextRegs;
		private ContextMenuStrip contextMenuStrip;
		private ToolStripMenuItem cutToolStripMenuItem;
		private ToolStripMenuItem copyToolStripMenuItem;
		private ToolStripMenuItem pasteToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator;
		private ToolStripMenuItem selectAllToolStripMenuItem;
		private LineNumbersUserControl lnCont;
		private Padding pPadding = new Padding(2);
		/// <summary>
		/// Backing delegate of the Changed event, invoked after each text change of the box.
		/// </summary>
		private EventHandler f;

		private ScriptTextRegion[] selScrTextRegs =
            new ScriptTextRegion[0];
		/// <summary>
		/// The selection saved before the latest edit or after the latest user move; the Text
		/// setter zeroes both.
		/// </summary>
		internal int prevSelStart = 0;
		internal int prevSelLen = 0;
		/// <summary>
		/// True from BeforeTextChange until the matching TextChanged, or until the posted reset
		/// runs if no text change follows.
		/// </summary>
		private bool pEditPending = false;
		private string pLastErrMsg = "";
		/// <summary>
		/// Index of the marked error line, or -1 when none is marked.
		/// </summary>
		private int pErrorLine = -1;
		private string pErrorText = "";
		private ToolTip errorToolTip = new ToolTip();
		private bool pShowSizeGrip = true;
        /// <summary>
        /// One entry per registered object name, each with the highlight pattern made for it.
        /// </summary>
        private IList<ObjNameStruct> pObjectNames = new List<ObjNameStruct>();
        /// <summary>
        /// A value type, so FindObject hands out copies. Its default, with a null ScrPatt, stands
        /// for no match.
        /// </summary>
        private struct ObjNameStruct
        {
            public string Name;
            public ScriptPattern ScrPatt;
        }
		public ScriptEdit()
		{
			Width = 350;
			Height = 200;
			this.Padding = new System.Windows.Forms.Padding(20, 1, 1, 1);

			// Width of the line-number strip; the panel's left padding is this plus a 2-pixel gap.
			int lnContW = 30;
			rtbPanel = new Panel();
			rtbPanel.Dock = DockStyle.Fill;
			rtbPanel.Padding = new System.Windows.Forms.Padding(lnContW + 2, 1, 1, 1);
			rtbPanel.BorderStyle = BorderStyle.FixedSingle;
			rtbPanel.BackColor = Color.LightGray;
			this.Controls.Add(rtbPanel);

			rtb = new RichTextBoxEx(this);
			lnCont = new LineNumbersUserControl(rtb);
			// Set after rtb and lnCont exist, because the Font override writes to both.
			this.Font = new Font("Courier New", 11, GraphicsUnit.Pixel);

			rtbPanel.Controls.Add(lnCont);

			lnCont.Width = lnContW;
			// The text starts right of the strip, also when scaling widens it.
			lnCont.SizeChanged += delegate { rtbPanel.Padding = new Padding(lnCont.Width + 2, 1, 1, 1); };
			lnCont.Top = 1;
			lnCont.Left = 1;
			// Anchored top and bottom, the strip then follows the panel's height, 4 pixels short
			// of it.
			lnCont.Height = rtbPanel.Height - 4;
			lnCont.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;

			rtb.BorderStyle = BorderStyle.None;
			rtb.ScrollBars = RichTextBoxScrollBars.ForcedBoth;
			rtb.Dock = DockStyle.Fill;
			// With wrapping off, each text line is shown as a single screen line.
			rtb.WordWrap = false;
			rtb.AcceptsTab = true;
			rtb.ForeColor = this.ForeColor;
			rtb.SelectionChanged += new EventHandler(OnRtfSelectionChanged);
			rtb.TextChanged += new EventHandler(OnRtfTextChanged);
			// BeforeTextChange fires before the edit and records the selection as it was;
			// TextChanged then rebuilds the regions.
			rtb.BeforeTextChange += new EventHandler(OnRtfBeforeTextChange);
			rtb.DetectUrls = false;
			// Keeps the selection shown when focus leaves the box.
			rtb.HideSelection = false;
			rtb.ShortcutsEnabled = true;

			rtbPanel.Controls.Add(rtb);

			// 
			// contextMenuStrip
			//
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
			this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.toolStripSeparator,
            this.selectAllToolStripMenuItem});
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.contextMenuStrip.Size = new System.Drawing.Size(153, 120);
			// 
			// cutToolStripMenuItem
			// 
			this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
			this.cutToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.cutToolStripMenuItem.Text = "Cut";
			this.cutToolStripMenuItem.Image = Resources.cut_16;
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			this.copyToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.copyToolStripMenuItem.Text = "Copy";
			this.copyToolStripMenuItem.Image = Resources.copy_16;
			// 
			// pasteToolStripMenuItem
			// 
			this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			this.pasteToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.pasteToolStripMenuItem.Text = "Paste";
			this.pasteToolStripMenuItem.Image = Resources.paste_16;
			// 
			// selectAllToolStripMenuItem
			// 
			this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
			this.selectAllToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.selectAllToolStripMenuItem.Text = "Select All";
			// 
			// toolStripSeparator
			// 
			this.toolStripSeparator.Name = "toolStripSeparator";
			this.toolStripSeparator.Size = new System.Drawing.Size(149, 6);

			this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
			this.cutToolStripMenuItem.Click += new System.EventHandler(this.cutToolStripMenuItem_Click);
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
			this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
			this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);

			// The menu belongs to the text box, since it fills the panel and right clicks land on
			// it rather than on this control.
			rtb.ContextMenuStrip = this.contextMenuStrip;

			// Created last, once rtb exists, with this control passed in.
			scrTextRegs = new ScriptTextRegions(this);
		}

		private void RTBHScroll(object sender, EventArgs e)
		{
			System.Drawing.Point p = rtb.GetScrollPos();

			this.Parent.Text = p.ToString();
		}

        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            rtb.SetSelection(0, rtb.TextLength);
        }

        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Sends the standard paste message to the box's window, so the box itself pastes the
            // clipboard text over its selection.
            Win32.SendMessage(rtb.Handle, (int)Win32.WindowsMessage.PASTE, 0, 0);
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Win32.SendMessage(rtb.Handle, (int)Win32.WindowsMessage.COPY, 0, 0);
        }

        private void cutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Win32.SendMessage(rtb.Handle, (int)Win32.WindowsMessage.CUT, 0, 0);
        }

        private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Paste is enabled only when the clipboard holds plain text. Copy and cut are enabled
            // only when the selection is at least one character long, sel[1] being its length.
            this.pasteToolStripMenuItem.Enabled = Clipboard.ContainsText(TextDataFormat.Text);

            int[] sel = rtb.GetSelection();
            this.copyToolStripMenuItem.Enabled = (sel[1] > 0);

            this.cutToolStripMenuItem.Enabled = this.copyToolStripMenuItem.Enabled;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Events
        public event EventHandler Changed
        {
            // Lock-free add: combines the handler with the delegate read from f and stores the
            // result only if f still holds that delegate. If another thread changed f meanwhile,
            // the loop retries from the new value, so no subscription is lost.
            add
            {
                EventHandler handler = f;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref f, newHandler, comparand);
                }
                while (handler != comparand);
            }
            // Same loop as add, removing the handler instead; removing one that is not subscribed
            // leaves f as it was.
            remove
            {
                EventHandler handler = f;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref f, newHandler, comparand);
                }
                while (handler != comparand);
            }
        }
        #endregion Events

        /// <summary>
        /// Linear, case-sensitive search by exact name. When nothing matches, it returns the
        /// default entry, whose ScrPatt is null, which is what callers test.
        /// </summary>
        private ObjNameStruct FindObject(string objName)
        {
            foreach (ObjNameStruct objn in pObjectNames)
            {
                if (objn.Name == objName) return objn;
            }
            return new ObjNameStruct { };
        }
        /// <summary>
        /// A new name gets a green, case-sensitive pattern. A name already registered adds nothing,
        /// yet the text is still reapplied and the regions rebuilt.
        /// </summary>
        public void AddObjectName(string objName)
        {
            ObjNameStruct objN = FindObject(objName);

            if (objN.ScrPatt == null)
            {
                objN.Name = objName;
                // The name matches only with a non-word character before it and a dot, newline or
                // whitespace after it. In "x obj.y" it matches; in "myobj.y" and at the very start
                // of the text it does not.
                objN.ScrPatt = new ScriptPattern("[^\\w](" + objName + ")[\\.\\n\\s]", Color.Green);
                objN.ScrPatt.IgnoreCase = false;

                scrTextRegs.ScriptPatterns.Add(objN.ScrPatt);
                pObjectNames.Add(objN);
            }

            // Clearing and then restoring the box's own text replaces its whole content even
            // though the string is unchanged. This drops the colours already applied and passes
            // through the text-change handler twice.
            string bk = rtb.Text;
            rtb.Text = "";
            rtb.Text = bk;

            // The regions are then rebuilt against the changed pattern list.
            scrTextRegs.Update();
            scrTextRegs.UpdateRegions(this, rtb.Text);
        }
        public void RemoveObjectName(string objName)
        {
            ObjNameStruct objN = FindObject(objName);
            if (objN.ScrPatt != null)
            {
                scrTextRegs.ScriptPatterns.Remove(objN.ScrPatt);
                // Struct equality compares Name and the ScrPatt reference, so the copy from
                // FindObject removes the stored entry.
                pObjectNames.Remove(objN);
            }

            string bk = rtb.Text;
            rtb.Text = "";
            rtb.Text = bk;

            scrTextRegs.Update();
            scrTextRegs.UpdateRegions(this, rtb.Text);
        }

        public void ResetErrorLine()
        {
            // With nothing marked, or with the text now holding fewer lines than the marked index,
            // the method returns early and pErrorLine keeps its value.
            if (pErrorLine == -1) return;
            if (pErrorLine >= rtb.Lines.Length) return;

            int firstCharIndex = rtb.GetFirstCharIndexFromLine(pErrorLine);
            string text = rtb.Lines[pErrorLine];

            // Redraw stays off while the line is selected, uncoloured and the user's selection put
            // back, so none of it flickers on screen.
            rtb.DisableTextRedraw();

            int bkSelectionStart = rtb.SelectionStart;
            int bkSelectionLength = rtb.SelectionLength;

            rtb.SetSelection(firstCharIndex, text.Length);
            rtb.SetSelectionBackColor(Color.Transparent);
            rtb.SetSelectionColor(this.ForeColor);
            rtb.SetSelection(bkSelectionStart, bkSelectionLength);

            rtb.EnableTextRedraw();

            // Region update runs over the whole text after the line has been reset to plain
            // colours.
            scrTextRegs.UpdateRegions(this, rtb.Text);

            pErrorLine = -1;
        }

        /// <summary>
        /// Marks the line with an empty tooltip text.
        /// </summary>
        public void SetErrorLine(int lind)
        {
            SetErrorLine(lind, "");
        }
        /// <summary>
        /// Marks one line with a maroon background and stores the tooltip text. An earlier marked
        /// line is not cleared here and pErrorLine is overwritten, so call ResetErrorLine first to
        /// keep only one line marked.
        /// </summary>
        public void SetErrorLine(int lind, string text)
        {
            // A line that the text does not hold is not marked.
            if (lind < 0 || lind >= rtb.Lines.Length) return;
            pErrorText = text;
            int firstCharIndex = rtb.GetFirstCharIndexFromLine(lind);
            string l = rtb.Lines[lind];

            rtb.DisableTextRedraw();

            int bkSelectionStart = rtb.SelectionStart;
            int bkSelectionLength = rtb.SelectionLength;

            rtb.SetSelection(firstCharIndex, l.Length);
            rtb.SetSelectionBackColor(Color.Maroon);
            // Mono draws no selection background, so there the line's text itself turns maroon.
            rtb.SetSelectionColor(Win32.isWindows ? Color.White : Color.Maroon);
            rtb.SetSelection(bkSelectionStart, bkSelectionLength);

            rtb.EnableTextRedraw();

            pErrorLine = lind;
        }

        /// <summary>
        /// Writes the box's text in chunks of up to 2048 characters, each UTF-8 encoded with no
        /// length prefix and no byte order mark; e.g. 5000 characters go out as 2048, 2048 and 904.
        /// FileMode.Create replaces an existing file. Only I/O and access errors are caught: their
        /// message goes to pLastErrMsg and the result is false.
        /// </summary>
        public bool SaveToFile(string fileName)
        {
            pLastErrMsg = "";
            FileStream fileStream;
            BinaryWriter writer;
            try
            {
                int buffSize = 2048;
                fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                writer = new BinaryWriter(fileStream, System.Text.Encoding.UTF8);

                byte[] bufferData = new byte[buffSize];
                int readPos = 0;
                int maxLen = rtb.TextLength;

                while (readPos < maxLen)
                {
                    int writeCnt = buffSize;
                    if ((maxLen - readPos) < buffSize)
                    {
                        writeCnt = maxLen - readPos;
                    }

                    char[] rdBuff = rtb.Text.ToCharArray(readPos, writeCnt);
                    writer.Write(rdBuff);
                    writer.Flush();

                    readPos = readPos + writeCnt;
                }

                writer.Close();
                fileStream.Close();
                fileStream.Dispose();

            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                pLastErrMsg = e.Message;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads the whole file through a UTF-8 reader in chunks and assigns the result to Text, so
        /// the Text setter rebuilds the regions and resets the selection; e.g. a 3000-byte ASCII
        /// file is read as 2048 then 952 characters. On an I/O or access error, the stream is
        /// disposed, the message is kept in pLastErrMsg, the text is left as it was and the method
        /// returns false.
        /// </summary>
        public bool LoadFromFile(string fileName)
        {
            this.pLastErrMsg = "";
            FileStream fileStream = null;
            BinaryReader reader;

            try
            {
                StringBuilder sb = new StringBuilder();
                int buffSize = 2048;
                fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                reader = new BinaryReader(fileStream, System.Text.Encoding.UTF8);

                byte[] bufferData = new byte[buffSize];
                int readPos = 0;
                int maxLen = (int)fileStream.Length;

                while (readPos < maxLen)
                {
                    int bufLen = buffSize;
                    if ((maxLen - readPos) < buffSize)
                    {
                        bufLen = maxLen - readPos;
                    }

                    char[] rdBuff = reader.ReadChars(bufLen);
                    sb.Append(rdBuff);

                    readPos = readPos + bufLen;
                }

                reader.Close();
                fileStream.Close();
                fileStream.Dispose();

                this.Text = sb.ToString();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                pLastErrMsg = e.Message;
                if (fileStream != null) fileStream.Dispose();
                return false;
            }

            return true;
        }
        /// <summary>
        /// Paints every region for inspection. The whole text first goes black on white; then each
        /// region's first and last characters get one back colour and its inner text another, with
        /// red and green text alternating from region to region.
        /// </summary>
        public void Test()
        {
            rtb.SetSelectionColor(Color.Black, false, true);
            rtb.SetSelectionBackColor(Color.White, false, true);

            bool col = true;
            
            Color brushCl = Color.Red;
            Color penCl = Color.Gray;
            Color backCl;

            foreach (ScriptTextRegion rgf in this.scrTextRegs.TextRegions)
            {
                if (col)
                {
                    brushCl = Color.Red;
                    penCl = Color.LightGray;
                    backCl = Color.Orange;
                }
                else
                {
                    brushCl = Color.Green;
                    penCl = Color.LightYellow;
                    backCl = Color.BlueViolet;
                }

                //first bracket
                rtb.SetSelection(rgf.pStartPos, 1);
                rtb.SetSelectionColor(brushCl);
                rtb.SetSelectionBackColor(backCl);

                //inner text
                rtb.SetSelection(rgf.pStartPos + 1, rgf.pLength - 2);
                rtb.SetSelectionColor(brushCl);
                rtb.SetSelectionBackColor(penCl);

                //second bracket
                rtb.SetSelection(rgf.pStartPos + rgf.pLength - 1, 1);
                rtb.SetSelectionColor(brushCl);
                rtb.SetSelectionBackColor(backCl);

                col = !col;
            }
        }
        /// <summary>
        /// Writes the pattern list, not the text, as XML; any failure is shown in a message box
        /// instead of being thrown.
        /// </summary>
        public void SaveToXml(string fileName)
        {
            try
            {
                XmlDocument xDoc = scrTextRegs.ScriptPatterns.GetXmlDoc();
                xDoc.Save(fileName);
                xDoc = null;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Save to XML...", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Hands the loaded XML document to the pattern list; any failure is shown in a message box
        /// instead of being thrown.
        /// </summary>
        public void LoadFromXml(string fileName)
        {
            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(fileName);
                scrTextRegs.ScriptPatterns.SetXmlDocData(xDoc);
                xDoc = null;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Save to XML...", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Maps the pointer to a text line. The tooltip shows for 3 seconds only over the
            // marked error line, and pErrorLine -1 never matches a line index.
            int charInd = rtb.GetCharIndexFromPosition(e.Location);
            int line = rtb.GetLineFromCharIndex(charInd);

            if (line == pErrorLine)
            {
                errorToolTip.Show(pErrorText, this, e.Location, 3000);
            }
        }

        private void OnRtfBeforeTextChange(object sender, EventArgs e)
        {
            // Records the selection as it was just before the edit.
            int[] sel = this.rtb.GetSelection();
            this.prevSelStart = sel[0];
            this.prevSelLen = sel[1];
            // Until its text change, or the end of the message when the edit changed nothing.
            pEditPending = true;
            // BeginInvoke posts the reset to the box's message queue, so it runs only after the
            // current message has been handled.
            rtb.BeginInvoke((MethodInvoker)delegate { pEditPending = false; });
        }
        private void OnRtfSelectionChanged(object sender, EventArgs e)
        {
            // Skipped while the text box changes the selection for colouring, or moves the caret
            // in an edit whose text change is still to come, so the saved user selection is not
            // overwritten.
            if (rtb.pDisableUpdate || pEditPending || rtb.TextLength != scrTextRegs.ScriptText.Length)
            {
                return;
            }

            // Reached only when the box and the stored script text have the same length, so the
            // saved selection fits the text the regions know.
            int[] sel = rtb.GetSelection();

            this.prevSelStart = sel[0];
            this.prevSelLen = sel[1];
        }
        private void OnRtfTextChanged(object sender, EventArgs e)
        {
            // Cleared first so the selection call below is not skipped as an edit still in
            // progress.
            pEditPending = false;
            scrTextRegs.UpdateRegions(this, rtb.Text);
            // The caret after this edit is where the next one starts.
            OnRtfSelectionChanged(sender, e);

            // Changed is raised once per text change of the box, after the regions are updated.
            if (f != null) f(this, EventArgs.Empty);
        }

        [DefaultValue("")]
        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public override string Text
        {
            get
            {
                return rtb.Text;
            }

            set
            {
                // Loading a whole text builds the regions in one pass from the copied text, with
                // the box's pDisableTextChange flag set and redraw off for the duration. The caret
                // then goes to the start and the saved selection is zeroed.
                rtb.pDisableTextChange = true;

                rtb.DisableTextRedraw();
                rtb.Text = value;
                scrTextRegs.ScriptText = rtb.Text;
                scrTextRegs.CreateRegions(-1, -1);
                this.prevSelStart = 0;
                this.prevSelLen = 0;

                rtb.SetSelection(0, 0);
                rtb.EnableTextRedraw();

                rtb.pDisableTextChange = false;
            }
        }

        public override Font Font
        {
            get { return base.Font; }
            // Forwarded to the text box and the line-number strip so both use the same font.
            set
            {
                base.Font = value;
                this.rtb.Font = this.Font;
                this.lnCont.Font = this.Font;
            }
        }

        [Category("Appearance"), DefaultValue(true)]
        public bool ShowSizeGrip
        {
            get
            {
                return pShowSizeGrip;
            }

            set
            {
                pShowSizeGrip = value;
                this.Invalidate();
            }
        }

        [Category("Layout"), DefaultValue(typeof(Padding), "")]
        public Padding TextPadding
        {
            get
            {
                return pPadding;
            }

            set
            {
                pPadding = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Content serialization makes the designer write the collection's items into the form code
        /// instead of replacing the collection object.
        /// </summary>
        [Category("Behavior"), Editor(typeof(CollectionEditor), typeof(UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ScriptPatternCollection ScriptPatterns
        {
            get
            {
                return this.scrTextRegs.ScriptPatterns;
            }

            set
            {
                this.scrTextRegs.ScriptPatterns = value;
            }
        }
    }
}
