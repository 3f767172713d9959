/*
 * Shows a square color picker: a gradient is rendered into a 256×256 bitmap, fading from white on
 * the left to BaseColor on the right and darkening toward the bottom, and a pointer image marks
 * the chosen Saturation (x) and Brightness (y). Changing BaseColor re-renders the gradient. When
 * the control sits visibly on a form this happens on a background thread into colBmTemp; when that
 * thread finishes it marshals onto the UI thread, copies colBmTemp into colBm and repaints. Mouse
 * presses and drags map the cursor inside the padded client rectangle onto Brightness and
 * Saturation and raise ValueChanged.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Diagnostics;

using Cyvalio.Script.Utils;

using Cyvalio.Script.Properties;

namespace Cyvalio.Script.Controls {
	#region Gradient Colorr Control

	public class ColorGradientControl : UserControl {

		#region Events & Delegates

		/// <summary>
		/// Event that is raised whenever a control property changes.
		/// It is an aggregate of the control's property change events.
		/// </summary>
		public event EventHandler ValueChanged;

		/// <summary>
		/// Raises the ValueChanged event. Sender is the control, no arguments.
		/// </summary>
		private void RaiseValueChanged() {
			if (disableChangedEvent) { return; }
			// With no subscribers the delegate is null, so the check avoids a
			// NullReferenceException.
			if (ValueChanged != null) {
				ValueChanged(this, EventArgs.Empty);
			}
		}

		#endregion

		#region Members

		/// <summary>
		/// Displayed gradient that OnPaint stretches into clRect; the worker thread never writes it
		/// and draws into colBmTemp instead.
		/// </summary>
		private Bitmap colBm = new Bitmap(256, 256, PixelFormat.Format32bppArgb);
		/// <summary>
		/// Back buffer the worker thread renders into; PresentBitmap copies it byte for byte into
		/// colBm, so both must keep the same size and pixel format.
		/// </summary>
		private Bitmap colBmTemp = new Bitmap(256, 256, PixelFormat.Format32bppArgb);
		/// <summary>
		/// Rectangle used to lock both bitmaps and as the source rectangle in OnPaint's DrawImage.
		/// </summary>
		private Rectangle bmRect = new Rectangle(0, 0, 256, 256);

		private int pPadding = 0;
		private BorderStyle pBorderStyle = BorderStyle.None;
		private Border3DStyle pBorder3DStyle = Border3DStyle.Flat;

		private Color pBaseColor = Color.Black;

		/// <summary>
		/// Area inside BorderPadding where the gradient, pointer and border are drawn and where
		/// mouse positions are mapped; UpdateGeom keeps it current.
		/// </summary>
		private Rectangle clRect = new Rectangle();

		private Thread drawThred = null;
		/// <summary>
		/// Set when BaseColor changes while a render is running, so BitmapThreadEnded starts one
		/// more pass; several changes during one pass collapse into a single redraw.
		/// </summary>
		private bool needsUpdate = false;

		/// <summary>
		/// Both are fractions of clRect read by OnPaint: Saturation runs along x from the left,
		/// Brightness along y measured up from the bottom.
		/// </summary>
		private float pBright = 0.0f;
		private float pSaturation = 0.0f;

		private Bitmap ptrBm = Resources.pointer_3;

		/// <summary>
		/// True from the start of a background render until BitmapThreadEnded has presented it.
		/// </summary>
		private bool bmDrawing = false;

		private Point mouseDownPos = new Point();
		/// <summary>
		/// Tracks a left-button drag so OnMouseLeave can apply the last position once; OnMouseUp
		/// clears it.
		/// </summary>
		private bool mouseDown = false;

		private bool disableChangedEvent = false;

		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Constructor & destructor

		public ColorGradientControl() {
			// Required for Windows Form Designer support
			InitializeComponent();

			// Enable optimized drawing.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			UpdateStyles();

			// initialize values
			UpdateGeom();
			// Renders the initial gradient for the black BaseColor synchronously, straight into
			// the display bitmap, so the first paint has content.
			DrawBitmap(colBm);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Each bitmap is nulled after disposal, so a repeated Dispose skips it.
				if (colBm != null) {
					colBm.Dispose();
					colBm = null;
				}
				if (colBmTemp != null) {
					colBmTemp.Dispose();
					colBmTemp = null;
				}
				if (ptrBm != null) {
					ptrBm.Dispose();
					ptrBm = null;
				}
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Draw Bitmap

		/// <summary>
		/// Runs on the UI thread through DrawBitmapThread's Invoke. It presents the finished back
		/// buffer and clears bmDrawing before checking needsUpdate, because while bmDrawing is set
		/// DrawBitmapAsync would only set needsUpdate again instead of starting the next pass.
		/// </summary>
		private void BitmapThreadEnded(object sender, EventArgs e) {
			PresentBitmap();
			bmDrawing = false;

			if (needsUpdate) {
				DrawBitmapAsync();
			}
		}

		/// <summary>
		/// load temporary bitmap into actual display bitmap
		/// </summary>
		private unsafe void PresentBitmap() {
			try {

				BitmapData bmdTemp = colBmTemp.LockBits(
					bmRect,
					ImageLockMode.ReadOnly,
					PixelFormat.Format32bppArgb);

				BitmapData bmd = colBm.LockBits(
					 bmRect,
					 ImageLockMode.WriteOnly,
					 PixelFormat.Format32bppArgb);

				// Both bitmaps are locked over the same rectangle in the same 32-bit format, so
				// their strides match and one length covers both. Example: 256 rows with a stride
				// of 1024 give 262144 bytes.
				int dataLen = bmdTemp.Stride * bmdTemp.Height;

				byte* src = (byte*)(void*)bmdTemp.Scan0;
				byte* dest = (byte*)(void*)bmd.Scan0;

				for (int i = 0; i < dataLen; i++) {
					dest[i] = src[i];
				}

				colBmTemp.UnlockBits(bmdTemp);
				colBm.UnlockBits(bmd);

			}
			catch (InvalidOperationException) {
			}
			finally {
				// Requests a repaint even when the copy was skipped by the caught exception.
				Invalidate();
			}
		}

		private void ChangeBitmapSize(Size bmSize) {
			// create bitmap
			bmRect = new Rectangle(0, 0, bmSize.Width, bmSize.Height);
			if (colBm != null) {
				colBm.Dispose();
				colBm = null;
			}
			colBm = new Bitmap(bmRect.Width, bmRect.Height, PixelFormat.Format32bppArgb);
		}

		/// <summary>
		/// Insets the client area by BorderPadding on every side. Example: a 256×256 control with
		/// padding 4 gives clRect (4, 4, 248, 248).
		/// </summary>
		private void UpdateGeom() {
			clRect.X = pPadding;
			clRect.Y = pPadding;
			clRect.Width = ClientRectangle.Width - pPadding * 2;
			clRect.Height = ClientRectangle.Height - pPadding * 2;
		}

		#region Bitmap drawings

		/// <summary>
		/// Worker-thread body: renders into colBmTemp through the parameterless DrawBitmap, then
		/// blocks on Invoke so that BitmapThreadEnded runs on the UI thread that owns colBm and the
		/// control. The call goes through ParentForm when there is one, otherwise through the
		/// control itself.
		/// </summary>
		private void DrawBitmapThread() {
			DrawBitmap();
			try {
				EventHandler bitmapEnd = new EventHandler(BitmapThreadEnded);
				if (ParentForm != null) {
					ParentForm.Invoke(bitmapEnd, new object[] { this, EventArgs.Empty });
				}
				else {
					Invoke(bitmapEnd, new object[] { this, EventArgs.Empty });
				}
			}
			catch (ThreadAbortException thex) {
				// ResetAbort cancels the automatic rethrow of the abort at the end of the catch
				// block, so the thread ends normally.
				Thread.ResetAbort();
				Debug.WriteLine("Thread Abort Exception: " + thex.Message);
			}
		}

		/// <summary>
		/// Starts a render for the current BaseColor. Without a visible control on a parent form it
		/// draws straight into colBm on the calling thread; otherwise it starts a worker, or only
		/// flags needsUpdate while a worker is running.
		/// </summary>
		private void DrawBitmapAsync() {

			if (!Visible) {
				DrawBitmap(colBm);
				return;
			}

			if (ParentForm == null) {
				DrawBitmap(colBm);
				return;
			}

			// If bmDrawing is set but there is no thread object, no worker exists to finish the
			// pass, so the flag is reset and a new thread is started.
			if (bmDrawing) {

				if (drawThred != null) {
					needsUpdate = true;
					return;
				}
				else {
					bmDrawing = false;
				}
			}

			bmDrawing = true;
			needsUpdate = false;

			// create background drawing thread
			drawThred = new Thread(new ThreadStart(DrawBitmapThread));
			drawThred.Name = "DrawThread: " + pBaseColor.ToString();
			// As a background thread it does not keep the process alive on exit, and the
			// below-normal priority lets the UI thread take precedence.
			drawThred.Priority = ThreadPriority.BelowNormal;
			drawThred.IsBackground = true;

			// start drawing thread
			drawThred.Start();
		}

		private void DrawBitmap() {
			DrawBitmap(null);
		}

		/// <summary>
		/// Fills destBm, or colBmTemp when null, with the gradient. Each row blends linearly from
		/// white at x=0 toward BaseColor at the right edge, and is then scaled by fy = (Height − y)
		/// / Height, which is 1 at the top and falls to 1/Height at the bottom. Example: on a
		/// 256-pixel square with a BaseColor red channel of 0, x=128 gives (byte)(255 − 0.996×128)
		/// = 127, and on row 128 fy = 0.5 turns that into 63.
		/// </summary>
		private unsafe void DrawBitmap(Bitmap destBm) {

			try {

				if (destBm == null) destBm = colBmTemp;

				BitmapData bmd = destBm.LockBits(
					 bmRect,
					 ImageLockMode.ReadWrite,
					 PixelFormat.Format32bppArgb);

				float perx = 1.0f / bmd.Width;
				float pery = 1.0f / bmd.Height;

				byte rstart = 0xff;
				byte gstart = 0xff;
				byte bstart = 0xff;

				byte rstop = pBaseColor.R;
				byte gstop = pBaseColor.G;
				byte bstop = pBaseColor.B;

				// Per-column step from 255 toward the BaseColor channel; it is negative when the
				// channel is below 255, and the float arithmetic handles that before the cast back
				// to byte.
				float rper = (rstop - rstart) / (float)bmd.Width;
				float gper = (gstop - gstart) / (float)bmd.Width;
				float bper = (bstop - bstart) / (float)bmd.Width;

				byte r = 0;
				byte g = 0;
				byte b = 0;

				byte[] rgb = new byte[3];

				Random rnd = new Random();

				for (int y = 0; y < bmd.Height; y++) {
					// Rows start Stride bytes apart and each pixel takes 4 bytes.
					byte* line = (byte*)(void*)bmd.Scan0 + y * bmd.Stride;
					for (int x = 0; x < bmd.Width; x++) {
						int colorOffset = x * 4;

						float fy = pery * (bmd.Height - y);

						r = (byte)(rstart + (rper * x));
						g = (byte)(gstart + (gper * x));
						b = (byte)(bstart + (bper * x));

						r = (byte)(r * fy);
						g = (byte)(g * fy);
						b = (byte)(b * fy);

						// set bitmap pixel color
						line[colorOffset + 0] = b;
						line[colorOffset + 1] = g;
						line[colorOffset + 2] = r;
						// Alpha 255 makes every pixel fully opaque; the three bytes before it are
						// written blue, green, red, which is the memory order of Format32bppArgb.
						line[colorOffset + 3] = 255;
					}
				}

				destBm.UnlockBits(bmd);

			}
			catch (InvalidOperationException) {
			}
			finally {
			}
		}

		#endregion

		#endregion

		#region Get/Set

		/// <summary>
		/// Gets or sets the Brightness property value.
		/// </summary>
		[Category("Data")]
		[DefaultValue(0)]
		public float Brightness {
			get {
				return pBright;
			}
			set {
				// Stores the ColorTrans.Clamp1 result; an equal value changes nothing and raises
				// no event. Only the pointer moves, so the gradient bitmap is not redrawn.
				float val = ColorTrans.Clamp1(value);
				if (pBright != val) {
					pBright = val;
					this.Invalidate();
					RaiseValueChanged();
				}
			}
		}

		[Category("Data")]
		[DefaultValue(0)]
		public float Saturation {
			get {
				return pSaturation;
			}
			set {
				float val = ColorTrans.Clamp1(value);
				if (pSaturation != val) {
					pSaturation = val;
					this.Invalidate();
					RaiseValueChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the BaseColor property value.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("")]
		public Color BaseColor {
			get {
				return pBaseColor;
			}
			set {
				// A new color re-renders the gradient without raising ValueChanged; on the
				// background path the repaint comes from PresentBitmap once the new bitmap is
				// copied in.
				if (pBaseColor != value) {
					pBaseColor = value;
					DrawBitmapAsync();
				}
			}
		}

		/// <summary>
		/// Gets or sets the amount of space, in pixels, that the control should leave between an item and its borders.
		/// </summary>
		/// <value>The amount of space, in pixels, that the control leaves between an item and its borders. </value>
		[Category("Appearance")]
		[DefaultValue(0)]
		public int BorderPadding {
			get {
				return this.pPadding;
			}
			set {
				// Values outside 0 ≤ value < half the width and half the height are ignored
				// without error. Example: on a 100×60 control, 0 to 29 are accepted.
				if (value >= 0 && value < Width * 0.5 && value < Height * 0.5) {
					pPadding = value;
					UpdateGeom();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets the border style for the control.
		/// </summary>
		/// <value>One of the <see cref="T:System.Windows.Forms.BorderStyle"></see> values. The default is <see cref="F:System.Windows.Forms.BorderStyle.None"></see>. </value>
		[Category("Appearance")]
		[DefaultValue(BorderStyle.None)]
		public BorderStyle BorderStyle {
			get {
				return this.pBorderStyle;
			}
			set {
				pBorderStyle = value;
				Invalidate();
			}
		}

		[Category("Appearance")]
		[DefaultValue(Border3DStyle.Flat)]
		public Border3DStyle Border3DStyle {
			get {
				return this.pBorder3DStyle;
			}
			set {
				pBorder3DStyle = value;
				Invalidate();
			}
		}

		#endregion

		#region Overriden Events

		/// <summary>
		/// Paints in layers: the gradient stretched into clRect, then the pointer centred on the
		/// selected point, then the border on top.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {

			// draw gradient
			e.Graphics.DrawImage(colBm, clRect, bmRect, GraphicsUnit.Pixel);

			// Example: clRect (0, 0, 200, 100) with Saturation 0.5 and Brightness 0.25 puts the
			// pointer centre at (100, 75).
			PointF gPos = new PointF(
				(clRect.Width * pSaturation) + clRect.X,
				(clRect.Height * (1.0f - pBright)) + clRect.Y);

			// Shifting by half the pointer image's size centres it on the point; the halves are
			// truncated to whole pixels.
			gPos.X -= (int)(ptrBm.Width * 0.5f);
			gPos.Y -= (int)(ptrBm.Height * 0.5f);

			e.Graphics.DrawImage(ptrBm, gPos);

			if (this.pBorderStyle == BorderStyle.Fixed3D) {
				ControlPaint.DrawBorder3D(e.Graphics, clRect, this.pBorder3DStyle);
			}
			else if (this.pBorderStyle == BorderStyle.FixedSingle) {
				e.Graphics.DrawRectangle(Pens.Gray, clRect);
			}

		}

		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			UpdateGeom();
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			// Only the left button selects. The cursor is clamped into clRect, so a click on the
			// padding selects the nearest edge.
			if (e.Button == MouseButtons.Left) {
				mouseDown = true;
				mouseDownPos = Cursor.Position;

				Point mPos = PointToClient(Cursor.Position);

				if (mPos.X < clRect.X) {
					mPos.X = clRect.X;
				}
				else if (mPos.X > clRect.Right) {
					mPos.X = clRect.Right;
				}

				if (mPos.Y < clRect.Y) {
					mPos.Y = clRect.Y;
				}
				else if (mPos.Y > clRect.Bottom) {
					mPos.Y = clRect.Bottom;
				}

				// Brightness grows upward from clRect's bottom and Saturation from its left edge.
				// Example: clRect (10, 10, 100, 100) and a click at (60, 35) give Brightness
				// 75/100 = 0.75 and Saturation 1 − 50/100 = 0.5.
				float bright = ColorTrans.Clamp1((float)(clRect.Bottom - mPos.Y) / clRect.Height);
				float saturation = 1.0f - ColorTrans.Clamp1((float)(clRect.Right - mPos.X) / clRect.Width);

				// The fields are written directly rather than through the properties, so
				// ValueChanged fires on every press even when the values are unchanged.
				this.pBright = bright;
				this.pSaturation = saturation;

				this.Invalidate();
				this.RaiseValueChanged();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);

			// Dragging with the left button held repeats the press mapping on each move.
			if (e.Button == MouseButtons.Left) {

				Point mPos = PointToClient(Cursor.Position);

				if (mPos.X < clRect.X) {
					mPos.X = clRect.X;
				}
				else if (mPos.X > clRect.Right) {
					mPos.X = clRect.Right;
				}

				if (mPos.Y < clRect.Y) {
					mPos.Y = clRect.Y;
				}
				else if (mPos.Y > clRect.Bottom) {
					mPos.Y = clRect.Bottom;
				}

				float bright = ColorTrans.Clamp1((float)(clRect.Bottom - mPos.Y) / clRect.Height);
				float saturation = 1.0f - ColorTrans.Clamp1((float)(clRect.Right - mPos.X) / clRect.Width);

				this.pBright = bright;
				this.pSaturation = saturation;

				this.Invalidate();
				this.RaiseValueChanged();

			}
		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);

			// A drag that leaves the control ends here, after applying the pointer's position one
			// more time.
			if (mouseDown) {

                // get mouse position
				mouseDown = false;
                Point mPos = PointToClient(Cursor.Position);

                float bright = ColorTrans.Clamp1((float)(clRect.Bottom - mPos.Y) / clRect.Height);
                float saturation = 1.0f - ColorTrans.Clamp1((float)(clRect.Right - mPos.X) / clRect.Width);

                this.pBright = bright;
                this.pSaturation = saturation;

                this.Invalidate();
                this.RaiseValueChanged();

			}

		}
		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);
			// Clearing the flag here keeps a later OnMouseLeave from changing the values.
			mouseDown = false;
		}

		#endregion Overriden Events

		#region InitializeComponent

        /// <summary>
        /// The 256×256 default size matches the gradient bitmap, so with no padding the gradient is
        /// drawn at one-to-one scale.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ColorGradientControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ColorGradientControl";
            this.Size = new System.Drawing.Size(256, 256);
            this.ResumeLayout(false);

		}

		#endregion InitializeComponent

	}

	#endregion
}
