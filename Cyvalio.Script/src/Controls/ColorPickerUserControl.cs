/*
 * Draws a horizontal colour gradient over a padded rectangle of the control. Each row runs from
 * BaseColor at the left edge toward white at the right, and every row is the same. UpdateGeom
 * computes that rectangle from the client size at construction and on every resize. Each resize or
 * BaseColor change invalidates the control, so OnPaint redraws the gradient pixel by pixel through
 * a device context.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Cyvalio.Script.Utils;

namespace Cyvalio.Script.Controls
{
	public class ColorPickerUserControl : UserControl
	{
		private Rectangle clRect;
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
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ColorPickerUserControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "ColorPickerUserControl";
			this.Size = new System.Drawing.Size(369, 356);
			this.ResumeLayout(false);

		}
		#endregion Component Designer generated code
		private Color pBaseColor = Color.Red;
		private int pPadding = 4;
		Bitmap colBm = new Bitmap(256, 256, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

		public ColorPickerUserControl()
		{
			InitializeComponent();

			UpdateGeom();
		}
		private void UpdateGeom()
		{
			// Insets the client area by pPadding on every side; at the designer size of 369 by 356
			// this gives a 361 by 348 rectangle at (4, 4). A client narrower than twice the
			// padding yields a negative size, and the paint loops then run no iterations.
			clRect = new Rectangle(
				this.pPadding, this.pPadding,
				this.ClientRectangle.Width - (2 * pPadding),
				this.ClientRectangle.Height - (2 * pPadding)
				);
		}

		[Category("Appearance")]
		public Color BaseColor
		{
			get
			{
				return pBaseColor;
			}

			set
			{
				pBaseColor = value;
				this.Invalidate();
			}
		}

		private void UpdateBitmap()
		{
			System.Drawing.Imaging.BitmapData lckDat = new System.Drawing.Imaging.BitmapData();
			lckDat.PixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppArgb;
			lckDat.Width = 256;
			lckDat.Height = 256;

		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Clearing comes before GetHdc because the Graphics object cannot be drawn with until
			// ReleaseHdc below gives the device context back.
			e.Graphics.Clear(this.BackColor);
			IntPtr hDC = e.Graphics.GetHdc();

			Color cl = Color.Blue;

			float rStep = 1f / clRect.Width;
			float gStep = 1f / clRect.Height;
			byte lowR = 255;
			byte highR = pBaseColor.R;

			byte lowG = 255;
			byte highG = pBaseColor.G;

			byte lowB = 255;
			byte highB = pBaseColor.B;

			// Per-column step from high (the base colour) to low (white): for the default red,
			// green and blue run 0 up to 255 across the width, for example about +0.706 per column
			// at width 361; red stays at 255.
			float dstR = (float)(lowR - highR) / clRect.Width;
			float dstG = (float)(lowG - highG) / clRect.Width;
			float dstB = (float)(lowB - highB) / clRect.Width;

			byte tmpR = 0;
			byte tmpG = 0;
			byte tmpB = 0;
			for (int line = 0; line < clRect.Height; line++)
			{
				for (int col = 0; col < clRect.Width; col++)
				{
					// The colour depends only on the column, so every row is identical. The cast
					// truncates, so at width 361 green reaches 0 + (int)(0.706 × 360) = 254 in the
					// last column rather than 255.
					tmpR = (byte)(highR + (int)(dstR * col));
					tmpG = (byte)(highG + (int)(dstG * col));
					tmpB = (byte)(highB + (int)(dstB * col));
					Win32.SetPixel(hDC, clRect.X + col, clRect.Y + line,
					ColorTrans.ColorFromRGB(tmpR, tmpG, tmpB));
				}
			}

			e.Graphics.ReleaseHdc(hDC);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			UpdateGeom();
			this.Invalidate();
		}
	}
}
