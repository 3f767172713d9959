/*
 * Builds a fixed-size modal dialog that edits one colour in HSV terms. A vertical hue slider
 * passes its colour to a saturation/brightness square as the square's base colour, and a preview
 * panel shows the combined result. The constructor splits the given colour into HSV, sets the
 * slider to hue/360, and gives saturation and brightness to the square. SelectedColor rebuilds the
 * colour from the three controls each time it is read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Cyvalio.Script.Controls;
using Cyvalio.Script.Utils;

namespace Cyvalio.Script.Forms
{
	/// <summary>
	/// Modal colour dialog: the hue slider beside the saturation/brightness square.
	/// </summary>
	public class ColorEditForm : Form
	{
		internal ColorSliderUserControl hueSlider;
		internal ColorGradientControl sbGradient;
		private Panel previewPanel;

		public ColorEditForm(Color color)
		{
			hueSlider = new ColorSliderUserControl();
			hueSlider.SetBounds(216, 8, 32, 200);
			sbGradient = new ColorGradientControl();
			sbGradient.SetBounds(8, 8, 200, 200);
			previewPanel = new Panel();
			previewPanel.SetBounds(256, 8, 64, 64);
			previewPanel.BorderStyle = BorderStyle.FixedSingle;

			Button okButton = new Button();
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.SetBounds(256, 152, 64, 24);
			Button cancelButton = new Button();
			cancelButton.Text = "Cancel";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.SetBounds(256, 184, 64, 24);

			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(328, 216);
			this.Controls.AddRange(new Control[] { sbGradient, hueSlider, previewPanel, okButton, cancelButton });

			// The handlers are attached before the starting values are set below, so those
			// assignments may already raise these events. The closing UpdatePreview call covers
			// the case where they do not.
			hueSlider.ColorChanged += delegate { sbGradient.BaseColor = hueSlider.SelectedColor; UpdatePreview(); };
			sbGradient.ValueChanged += delegate { UpdatePreview(); };

			Win32.COLOR_HSV hsv = ColorTrans.ColorToHSV(color);
			// The slider runs from 0 to 1, so a hue in degrees is scaled down; for example, hue 90
			// gives position 0.25.
			hueSlider.SliderPosition = hsv.h / 360f;
			// Read after the slider has moved, so the square shows the colour at the starting hue.
			sbGradient.BaseColor = hueSlider.SelectedColor;
			sbGradient.Saturation = hsv.s;
			sbGradient.Brightness = hsv.b;
			UpdatePreview();
		}

		/// <summary>
		/// The colour at the slider's hue and the square's saturation and brightness.
		/// </summary>
		public Color SelectedColor
		{
			get
			{
				Win32.COLOR_HSV hsv = new Win32.COLOR_HSV();
				// Scales the slider position back to degrees; for example, position 0.5 gives hue
				// 180.
				hsv.h = hueSlider.SliderPosition * 360f;
				hsv.s = sbGradient.Saturation;
				hsv.b = sbGradient.Brightness;
				return ColorTrans.ColorFromHSV(hsv);
			}
		}

		private void UpdatePreview()
		{
			previewPanel.BackColor = SelectedColor;
		}
	}
}
