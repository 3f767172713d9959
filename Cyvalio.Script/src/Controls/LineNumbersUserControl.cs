/*
 * Paints 1-based line numbers beside a RichTextBoxEx, each at the vertical position of its line's
 * first character in that box. The box's text-change and scroll events only set a scrolling flag
 * and invalidate the control. OnPaint does all the drawing: it works out the first visible line
 * again on each paint and draws nothing while the flag is set. Numbers therefore disappear between
 * an OnScrollStart and the next OnScroll or text change.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Cyvalio.Script.Controls
{
    public class LineNumbersUserControl : UserControl
    {
        /// <remarks>
        /// Required designer variable.
        /// </remarks>
        private System.ComponentModel.IContainer components = null;
        private int pStartLine = 0;
        /// <summary>
        /// While true, OnPaint draws no numbers; OnScrollStart sets it, and OnScroll and
        /// TextChanged clear it.
        /// </summary>
        private bool pScrolling = false;

        public LineNumbersUserControl(RichTextBoxEx richtb)
        {
            InitializeComponent();
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            UpdateStyles();
            rtb = richtb;
            // Each of these handlers only updates pScrolling and invalidates, so every number on
            // screen comes from the next OnPaint.
            rtb.TextChanged += rtb_TextChanged;
            rtb.OnScroll += rtb_OnScroll;
            rtb.OnScrollStart += rtb_OnScrollStart;
        }

        void rtb_OnScrollStart(object sender, EventArgs e)
        {
            pScrolling = true;
            this.Invalidate();
        }

        void rtb_OnScroll(object sender, EventArgs e)
        {
            pScrolling = false;
            this.Invalidate();
        }

        void rtb_TextChanged(object sender, EventArgs e)
        {
            pScrolling = false;
            this.Invalidate();
        }

        public int StartLine
        {
            get { return pStartLine; }
            // The stored value lasts only until the next paint outside scrolling, which recomputes
            // pStartLine from the text box.
            set { pStartLine = value;
            this.Invalidate();
            }
        }

        public override Font Font
        {
            get { return base.Font; }
            set { base.Font = value;
            this.Invalidate();
            }
        }

        /// <summary>
        /// Draws the line numbers of the visible lines
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!pScrolling)
            {
                pStartLine = rtb.GetLineFromCharIndex(rtb.GetCharIndexFromPosition(new Point(0, 0)));
                // Draws every line from there to the end of the text; lines past the bottom get Y
                // values beyond the control and fall outside its paint area.
                for (int i = pStartLine; i < rtb.Lines.Count(); i++)
                {
                    // Y is in the box's client coordinates and is used unchanged here, so the
                    // numbers line up only when this control's top matches the box's top.
                    Point p = rtb.GetPositionFromCharIndex(rtb.GetFirstCharIndexFromLine(i));
                    e.Graphics.DrawString((i + 1).ToString(), Font, Brushes.Black, new PointF(0, p.Y));
                }
            }
        }

        RichTextBoxEx rtb;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // LineNumbersUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightGray;
            Font = new Font("Courier New", 11, FontStyle.Regular, GraphicsUnit.Pixel);
            this.Name = "LineNumbersUserControl";
            this.Size = new System.Drawing.Size(44, 380);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
