/*
 * Describes a stretch of script text by its start, its length and the pattern that matched it,
 * with a null pattern marking a plain stretch. SetColorOnRtf selects that stretch in a
 * RichTextBoxEx and colours it from the pattern or from a given colour. ContaionsSelection tells
 * whether a selection touches the stretch. ScriptTextIndexComparer orders boxed integers
 * ascending.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Xml.Serialization;
using Cyvalio.Script.Properties;
using Cyvalio.Script.Utils;
using Cyvalio.Script.Controls;

namespace Cyvalio.Script.Utils
{
	public class ScriptTextRegion
	{
		#region Fields

		internal object Tag;
		internal ScriptTextRegionCollection pColl;
		internal bool pEmpty = false;
		internal int pIndex = -1;
		internal int pLength;
		internal ScriptPattern pScrPatt;
		internal int pSortedIndex = -1;
		internal int pStartPos;

		#endregion Fields

		#region Constructors

		public ScriptTextRegion(ScriptPattern scrPatt, int startPos, int len)
		{
			this.pScrPatt = scrPatt;
			this.pStartPos = startPos;
			this.pLength = len;

			if (this.pScrPatt == null)
			{
				this.pEmpty = true;
			}
		}

		#endregion Constructors

		#region Methods

        /// <summary>
        /// Defaults to yellow text on white, with redraw disabled during the step.
        /// </summary>
        public void SetColorOnRtf(RichTextBoxEx rtfTx)
        {
            SetColorOnRtf(rtfTx, Color.Yellow, true, false, false);
        }
		public void SetColorOnRtf(RichTextBoxEx rtfTx, Color defCol)
		{
			SetColorOnRtf(rtfTx, defCol, true, false, false);
		}
		public void SetColorOnRtf(RichTextBoxEx rtfTx, Color defCol, bool disRd)
		{
			SetColorOnRtf(rtfTx, defCol, disRd, false, false);
		}
		/// <summary>
		/// Plain regions and forceCol use defCol: as background only when setAsBack, leaving the
		/// text colour, otherwise as text colour on white. Pattern regions take the pattern's text
		/// colour and, unless it is Color.Empty, its background. With disRd, redraw is off for the
		/// whole step.
		/// </summary>
		public void SetColorOnRtf(RichTextBoxEx rtfTx, Color defCol, bool disRd, bool forceCol, bool setAsBack)
		{
            if (disRd)
            {
                rtfTx.DisableTextRedraw();
            }

			int[] sel = rtfTx.GetSelection();
			rtfTx.SetSelection(this.pStartPos, this.pLength);
			if (this.pEmpty || forceCol)
			{
				if (setAsBack)
				{
					rtfTx.SetSelectionBackColor(defCol);
				}
				else
				{
					rtfTx.SetSelectionColor(defCol);
					rtfTx.SetSelectionBackColor(Color.White);
				}
			}
			else
			{
				rtfTx.SetSelectionColor(this.pScrPatt.ForeColor);
				if (this.pScrPatt.BackColor != Color.Empty)
				{
					rtfTx.SetSelectionBackColor(this.pScrPatt.BackColor);
				}
			}

            if (disRd)
            {
                rtfTx.EnableTextRedraw();
            }
		}

		/// <summary>
		/// Overlap test against the range from pStartPos up to pStartPos + pLength. For region 10,
		/// 5, a selection at 8 of length 2 ends at 10 and counts, while one starting at 15 of any
		/// length does not; a caret at 10 counts, one at 15 does not.
		/// </summary>
		public bool ContaionsSelection(int start, int len)
		{
			int selLen = start + len;
			int thisLen = this.pStartPos + this.pLength;
			if (start >= this.pStartPos)
			{
				if (start < thisLen)
				{
					return true;
				}
			}
			if (selLen >= this.pStartPos)
			{
				if (selLen < thisLen)
				{
					return true;
				}
			}
			if (start < this.pStartPos)
			{
				if (selLen >= thisLen)
				{
					return true;
				}
			}
			if (this.pStartPos < start)
			{
				if (thisLen >= selLen)
				{
					return true;
				}
			}
			return false;
		}

		public override string ToString()
		{
			string str = "{E: " + this.pEmpty.ToString() +
				", S: " + this.pStartPos.ToString() +
				", L: " + this.pLength.ToString();
			// Empty regions have no pattern, so P is written only for the others.
			if (!this.pEmpty)
			{
				str = str + ", P: " + this.pScrPatt.Pattern;
			}
			str += "}";

			return str;
		}

		#endregion Methods
	}

	public class ScriptTextIndexComparer : IComparer
	{
		#region IComparer Members

		/// <summary>
		/// Casts both arguments to int, so anything but boxed integers throws.
		/// </summary>
		public int Compare(object x, object y)
		{
			int i1 = (int)x;
			int i2 = (int)y;
			if (i1 == i2)
			{
				return 0;
			}
			else if (i1 < i2)
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}

		#endregion
	}
}
