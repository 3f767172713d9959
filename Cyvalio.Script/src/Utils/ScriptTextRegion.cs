/*
 * Tracks coloured spans of script text in an editor's rich text box. ScriptTextRegions runs each
 * pattern's regex over the text and turns every matched group not already covered into a region,
 * colouring it as it goes. ScriptTextRegionCollection holds each region twice, in insertion order
 * in its List and by start position in a SortedList, and the two must change together. After an
 * edit, UpdateRegions removes the regions around the editor's prevSelStart and prevSelLen, shifts
 * later ones by the change in length and rescans only that stretch, so those two values must still
 * describe the selection before the edit.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace Cyvalio.Script.Utils
{
	/// <summary>
	/// Start positions are unique keys: every region is in both lists, pIndex is its place in
	/// insertion order, and pSortedIndex is set whenever it is read through the sorted indexer.
	/// </summary>
	public class ScriptTextRegionCollection : System.Collections.CollectionBase
	{
		
		private ScriptTextIndexComparer scrTextIndComp;
		internal SortedList indsSortedList;
		internal ScriptTextRegions scrTextRegs;

		public ScriptTextRegionCollection(ScriptTextRegions strs) 
		{ 
			scrTextRegs = strs;
			scrTextIndComp = new ScriptTextIndexComparer();
			indsSortedList = new SortedList(scrTextIndComp);
		}

		/// <summary>
		/// With sorted true the index counts in start-position order and the region's pSortedIndex
		/// is updated; the setter always writes only the insertion-order list and leaves the sorted
		/// list as it was.
		/// </summary>
		public ScriptTextRegion this[int index, bool sorted]
		{
			get 
			{ 
				if (sorted)
				{
					ScriptTextRegion str = (ScriptTextRegion)indsSortedList.GetByIndex(index);
					str.pSortedIndex = index;
					return str;
				}
				return (ScriptTextRegion) List[index];
			}
			set { List[index] = value; }
		}


		public ScriptTextRegion this[int index]
		{
			get { return (ScriptTextRegion) List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Returns -1 and adds nothing when a region already starts at the same position; otherwise
		/// returns its insertion-order index.
		/// </summary>
		public int Add(ScriptTextRegion value)
		{
			if (indsSortedList.ContainsKey(value.pStartPos))
				return -1;

			int index = List.Add(value);
			indsSortedList.Add(value.pStartPos, value);
			value.pIndex = index;
			value.pColl = this;      
			return (index);
		}

		public int IndexOf(ScriptTextRegion value)
		{
			return(List.IndexOf(value));
		}
    
		public void RemoveAt(int index) { RemoveAt(index, 0); }
		/// <summary>
		/// ndc is the change in text length from the edit, which replaced the selection saved
		/// before it: positions before the selection stay, those after it move by ndc, those inside
		/// it go to its start.
		/// </summary>
		public void RemoveAt(int index, int ndc)
		{
			ScriptTextRegion str = this[index, true];
			indsSortedList.Remove(str.pStartPos);

			/* update start pos */
			int selStart = scrTextRegs.pScrEd.prevSelStart, selEnd = selStart + scrTextRegs.pScrEd.prevSelLen;
			// For example, with a previous selection at 10 of length 5 and ndc 3, a region 20..25
			// becomes 23..28, and one 12..18 becomes 10..21.
			Func<int, int> moved = pos => pos < selStart ? pos : (pos >= selEnd ? pos + ndc : selStart);
			int end = moved(str.pStartPos + str.pLength);
			str.pStartPos = moved(str.pStartPos);
			str.pLength = end - str.pStartPos;

			List.Remove(str);

			str.pColl = null;
			if (str.pLength > 0)
				str.SetColorOnRtf(scrTextRegs.pScrEd.rtb, scrTextRegs.pScrEd.ForeColor, false, true, false);

			// The regions after it in insertion order move down one place.
			for (int i = str.pIndex; i < List.Count; i++)
			{
				ScriptTextRegion str2 = this[i];
				str2.pIndex--;
			}
		}

		public bool Contains(ScriptTextRegion value)
		{
			return(List.Contains(value));
		}

		protected override void OnClear()
		{
			base.OnClear ();
			indsSortedList.Clear ();
		}

		public void SetRegionStartPos(ScriptTextRegion str, int nsp)
		{
			indsSortedList.Remove(str.pStartPos);
			str.pStartPos = nsp;
			indsSortedList.Add(str.pStartPos, str);
			System.Diagnostics.Debug.WriteLine(str.ToString());
		}

		public void RemoveRegion(ScriptTextRegion str) { RemoveRegion(str, true); }
		public void RemoveRegion(ScriptTextRegion str, bool fillSpace)
		{
			// The sorted position must be read before RemoveAt, because the later neighbour
			// lookups use it; RemoveAt takes the region out of both lists.
			int pind = indsSortedList.IndexOfValue(str);

			RemoveAt(pind);

			// The freed span joins the neighbour before it if that one's pEmpty is set, else the
			// one after it if its pEmpty is set (rekeying it to the freed start), else it becomes
			// a new region with no pattern.
			if (fillSpace)
			{
				bool flag = true;
				if (pind > 0)
				{
					ScriptTextRegion prev = this[pind - 1, true];
					if (prev.pEmpty)
					{
						prev.pLength += str.pLength;
						flag = false;
					}
				}

				if (flag)
				{
					if (pind < Count)
					{
						ScriptTextRegion next = this[pind, true];
						if (next.pEmpty)
						{
							indsSortedList.Remove(next.pStartPos);
							next.pStartPos = str.pStartPos;
							next.pLength += str.pLength;
							indsSortedList.Add(next.pStartPos, next);
							flag = false;
						}
					}
				}

				if (flag)
				{
					ScriptTextRegion nstr = new ScriptTextRegion(null, str.pStartPos, str.pLength);
					Add(nstr);
				}
			}
		}

		public void UpdateSortedList()
		{
			indsSortedList.Clear();
			int ind = 0;
			foreach (ScriptTextRegion str in this)
			{
				indsSortedList.Add(str.pStartPos, str);
				ind++;
			}
		}

		/// <summary>
		/// Returns the last region by start position that ends at or before pos, so for pos 8 a
		/// region 2..6 qualifies but 5..9 does not; the sorted indexer also sets its pSortedIndex,
		/// which UpdateRegions reads.
		/// </summary>
		public ScriptTextRegion FintRegionBefore(int pos)
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				ScriptTextRegion str = this[i, true];
				if (str.pStartPos + str.pLength <= pos)
					return str;
			}
			return null;
		}

		public ScriptTextRegion FintRegionAfter(int pos)
		{
			for (int i = 0; i < Count; i++)
			{
				ScriptTextRegion str = this[i, true];
				if (str.pStartPos >= pos)
					return str;
			}
			return null;
		}
		
		/// <summary>
		/// Collects, in position order, the regions for which ContaionsSelection is true and stops
		/// at the first miss after a hit, so only the first unbroken run is returned; the array is
		/// empty when none match.
		/// </summary>
		public ScriptTextRegion[] GetRegionsBySelection(int selStart, int selLen)
		{
			ArrayList arr = new ArrayList();
			int i = 0;
			for (; i < Count; i++)
			{
				ScriptTextRegion str = this[i, true];
				if (str.ContaionsSelection(selStart, selLen))
					arr.Add(str);
				else 
				{
					if (arr.Count > 0)
						break;
					continue;
				}
			}
		
			ScriptTextRegion[] rets = new ScriptTextRegion[arr.Count];
			for (i = 0; i < rets.Length; i++)
				rets[i] = (ScriptTextRegion) arr[i];

			arr.Clear();
			arr = null;
			return rets;
		} // GetRegionsBySelection

		public void CreateEmptyRegions(int scriptLength)
		{ CreateEmptyRegions(scriptLength, 0, Count); }

		/// <summary>
		/// count is the sorted index to stop before, not a number of regions. The gaps between
		/// consecutive regions and after the last one are filled, but the text before the region at
		/// startIndex is not. For example, regions 0..4 and 10..13 with scriptLength 20 give new
		/// regions 4..10 and 13..20.
		/// </summary>
		public void CreateEmptyRegions(int scriptLength, int startIndex, int count)
		{
			if (count - startIndex == 0 && scriptLength == 0)
				return;

			int cind = 0;
			ArrayList arr = new ArrayList();
			if (Count > 0)
			{
				cind = this[startIndex, true].pStartPos;
				for (int i = startIndex; i < count; i++)
				{
					ScriptTextRegion str = this[i, true];
					if (str.pStartPos > cind)
					{
						// A gap in front of a region whose pEmpty is set is closed by moving that
						// region's start back; its length stays as it was.
						if (str.pEmpty)
						{
							indsSortedList.Remove(str.pStartPos);
							str.pStartPos = cind;
							indsSortedList.Add(str.pStartPos, str);
						}
						else 
						{
							/* create empty region */
							ScriptTextRegion nstr = new ScriptTextRegion(null, cind, str.pStartPos - cind);
							arr.Add(nstr);
						}
					}
					cind = str.pStartPos + str.pLength;
				}
			}
			if (cind < scriptLength - 1)
			{
				ScriptTextRegion nstr = new ScriptTextRegion(null, cind, scriptLength - cind);
				arr.Add(nstr);
			}

			// New regions are added only after the walk, because adding them during it would shift
			// the sorted indices being read.
			while (arr.Count > 0)
			{
				Add((ScriptTextRegion)arr[0]);
				arr.RemoveAt(0);
			}
		}
	} // ScriptTextRegionCollection

	
	
	public class ScriptTextRegions
	{
		internal Cyvalio.Script.Controls.ScriptEdit pScrEd;
		private string pScrText;
		private ScriptPatternCollection pScrPatts;
		private ScriptTextRegionCollection pTextRegs;

		
		public ScriptTextRegions(Cyvalio.Script.Controls.ScriptEdit scrEd)
		{
			pTextRegs = new ScriptTextRegionCollection(this);
			pScrEd = scrEd;
			pScrText = scrEd.Text;
			pScrPatts = new ScriptPatternCollection();
		}

		public ScriptTextRegions(string scriptText, ScriptPatternCollection scrPatts)
		{
			pScrText = scriptText;
			pScrPatts = scrPatts;
		}

		public string ScriptText
		{
			get { return(pScrText); }
			set { pScrText = value; }
		}

		public ScriptPatternCollection ScriptPatterns
		{
			get { return(pScrPatts); }
			set { pScrPatts = value; }
		}

		public ScriptTextRegionCollection TextRegions
		{
			get { return(pTextRegs); }
		}

		public void UpdateRegions(Cyvalio.Script.Controls.ScriptEdit scEd, string newText)
		{
			if (newText.Trim().Length == 0)
			{
				pTextRegs.Clear();
				pScrEd.rtb.SetSelectionColor(pScrEd.ForeColor, false, true);
			}
			else
			{
				pScrEd.rtb.DisableTextRedraw();

				int ndc = newText.Length - pScrText.Length;
				ScriptTextRegion strb = pTextRegs.FintRegionBefore(scEd.prevSelStart);
				ScriptTextRegion stra = pTextRegs.FintRegionAfter(scEd.prevSelStart + scEd.prevSelLen);

				// The regions from strb through stra, by sorted index, are replaced. With no strb
				// the rescan starts at 0, and with no stra it runs to the end.
				int bind = 0, aind = pTextRegs.Count;
				int ssp = 0, ssl = newText.Length;
				if (strb != null)
				{
					bind = strb.pSortedIndex;
					ssp = strb.pStartPos;
				}
				if (stra != null)
				{
					aind = stra.pSortedIndex + 1;
					// For example, strb at 2 and stra at 9 with length 3 and ndc 3 give ssl =
					// 9+3-2+3+1 = 14, one past stra's shifted end.
					ssl = stra.pStartPos + stra.pLength - ssp + ndc + 1;
				}
				else 
					ssl -= ssp;

				// The text from the region before the edit to the one after it goes back to the fore
				// colour, as the edited text takes the colour beside it; the rescan colours its matches.
				new ScriptTextRegion(null, ssp, stra == null ? ssl : ssl - 1).SetColorOnRtf(pScrEd.rtb, pScrEd.ForeColor, false);

				// The start moves back by up to 4 while the length grows by 4, so the end stays
				// where it was unless one of the clamps applies.
				ssp -= 4;
				if (ssp < 0)
					ssp = 0;

				ssl += 4;
				if (ssl + ssp > newText.Length)
					ssl = newText.Length - ssp;

				int cnt = aind - bind;
				if (bind + cnt > pTextRegs.Count)
					cnt = pTextRegs.Count - bind;

				// Each removal moves the next region down to sorted index bind, so the same index
				// is removed cnt times.
				for (int i = 0; i < cnt; i++)
					pTextRegs.RemoveAt(bind, ndc);

				for (int j = bind; j < pTextRegs.Count; j++)
				{
					// After an insertion the last region moves first, so none lands on one not yet moved.
					int i = ndc > 0 ? pTextRegs.Count - 1 + bind - j : j;
					ScriptTextRegion str = pTextRegs[i, true];
					pTextRegs.indsSortedList.Remove(str.pStartPos);

					str.pStartPos = str.pStartPos + ndc;
					if (pTextRegs.indsSortedList.ContainsKey(str.pStartPos))
					{
						// It goes back under its old start for RemoveAt to take it, and the one
						// that takes its place is moved next.
						str.pStartPos -= ndc;
						pTextRegs.indsSortedList.Add(str.pStartPos, str);
						pTextRegs.RemoveAt(i, ndc);
						j--;
					}
					else
						pTextRegs.indsSortedList.Add(str.pStartPos, str);
				}

				// The text must be stored before CreateRegions, which matches against pScrText.
				pScrText = newText;
				System.Diagnostics.Debug.WriteLine("SSP: " + ssp + ", SSL: " + ssl);

				CreateRegions(ssp, ssl);
				pScrEd.rtb.EnableTextRedraw();
			}
		}

		public string GetInfo(bool sorted)
		{
			string ret = "";
			for (int i = 0; i < pTextRegs.Count; i++)
			{
				ScriptTextRegion str = pTextRegs[i, sorted];

				ret += "I: " + str.pIndex.ToString();
				ret += ",\tE: " + str.pEmpty.ToString().Substring(0, 1);
				ret += ",\tS: " + str.pStartPos.ToString();
				ret += ",\tL: " + str.pLength.ToString();
				ret += ",\tT: [" + pScrText.Substring(str.pStartPos, str.pLength) + "]";
				if (!str.pEmpty) ret += ",\tP: «" + str.pScrPatt.Pattern + "»";
				ret += ScriptPattern.newLine;
			}
			return ret;
		}

		public void CreateRegions() { CreateRegions(-1, -1); }
		/// <summary>
		/// Passing -1 for both arguments clears all regions and rescans the whole text; otherwise
		/// only the given stretch is scanned, and match indices are offset by its start.
		/// </summary>
		public void CreateRegions(int spos, int slen)
		{
			int ssp = spos, ssl = slen;
			if (ssp == -1 && ssl == -1)
			{
				ssp = 0;
				ssl = pScrText.Length;

				pTextRegs.Clear();
			}

			if (ssl < 0)
				ssl = 0;

			string tmpScText = pScrText.Substring(ssp, ssl);

			int cind = spos;
			foreach (ScriptPattern scrPatt in pScrPatts)
			{
				RegexOptions options = RegexOptions.Singleline;
				if (scrPatt.IgnoreCase) 
					options |= RegexOptions.IgnoreCase;

				Regex regx = new Regex(scrPatt.Pattern, options);
				MatchCollection mc = regx.Matches(tmpScText);

				if (mc.Count > 0)
				{
					foreach (Match m in mc)
					{
						int frompos = 0;
						// When the regex has capture groups, only groups 1 and up become regions;
						// otherwise the whole match does.
						if (m.Groups.Count > 1)
							frompos = 1;

						for (int i = frompos; i < m.Groups.Count; i++)
						{
							Group g = m.Groups[i];
							ScriptTextRegion[] strgs = pTextRegs.GetRegionsBySelection(g.Index + ssp, g.Length);
							// A group for which GetRegionsBySelection finds any region is skipped,
							// so regions from earlier patterns and earlier matches take
							// precedence.
							if (strgs.Length == 0)
							{
								ScriptTextRegion str = new ScriptTextRegion(scrPatt, g.Index + ssp, g.Length);
								str.SetColorOnRtf(pScrEd.rtb, pScrEd.ForeColor, false, false, false);

								cind = str.pStartPos + str.pLength;
								pTextRegs.Add(str);
							}
						}
					}
				}
			}
		} // CreateRegions

		/// <summary>
		/// Returns a diagnostic listing of each pattern's matches and groups over the whole text.
		/// It ignores the per-pattern IgnoreCase option and leaves the regions untouched.
		/// </summary>
		public string Update()
		{
			string ret = "";
			foreach (ScriptPattern scrPatt in pScrPatts)
			{
				Regex regx = new Regex(scrPatt.Pattern, RegexOptions.Singleline);
				MatchCollection mc = regx.Matches(pScrText);
				ret += "Pat: [" + scrPatt.Pattern + "] - " + mc.Count + ScriptPattern.newLine;
				foreach (Match m in mc)
				{
					string tret = "\tI: " + m.Index + ", L: " + m.Length + "," + ScriptPattern.newLine;
					foreach (Group g in m.Groups)
					{
						tret += "\tG > (I: " + g.Index + ", L: " + g.Length + ", [" + g.Value +"])" + ScriptPattern.newLine;
					}
					tret += "----------" + ScriptPattern.newLine;
					ret += tret;
				}

			}
			return ret;
		}
	} // class ScriptTextRegions
}
