using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Cyvalio.Script.Utils
{
	/// <summary>
	/// Win32 messages, structures and calls used by the controls. On Windows the real user32 and
	/// gdi32 calls are made; elsewhere the messages sent to a RichTextBox are carried out on the
	/// control itself.
	/// </summary>
	public static class Win32
	{
		public enum WindowsMessage
		{
			SETREDRAW = 0x000B, KEYDOWN = 0x0100, KEYUP = 0x0101, CHAR = 0x0102,
			CUT = 0x0300, COPY = 0x0301, PASTE = 0x0302,
			EXGETSEL = 0x0434, EXSETSEL = 0x0437, SETCHARFORMAT = 0x0444,
			GETSCROLLPOS = 0x04DD, SETSCROLLPOS = 0x04DE
		}

		public enum EventMask { GETEVENTMASK = 0x043B, SETEVENTMASK = 0x0445 }

		public enum RtfCharSelectionFormat { DEFAULT = 0, SELECTION = 1, ALL = 4 }

		public enum CharFormatMasks : uint { COLOR = 0x40000000, BACKCOLOR = 0x04000000 }

		public enum RedrawWindowCommand { INVALIDATE = 0x1 }

		public enum VKKeys
		{
			BACK = 0x08, TAB = 0x09, ENTER = 0x0D, SHIFT = 0x10, CTRL = 0x11, ALT = 0x12,
			SPACE = 0x20, DELETE = 0x2E, C = 0x43, V = 0x56, X = 0x58
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct POINTAPI { public int x; public int y; }

		[StructLayout(LayoutKind.Sequential)]
		public struct CHARRANGE { public int min; public int max; }

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct CHARFORMAT
		{
			public int cbSize;
			public uint dwMask;
			public uint dwEffects;
			public int yHeight;
			public int yOffset;
			public int crTextColor;
			public byte bCharSet;
			public byte bPitchAndFamily;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string szFaceName;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct CHARFORMAT2
		{
			public int cbSize;
			public uint dwMask;
			public uint dwEffects;
			public int yHeight;
			public int yOffset;
			public int crTextColor;
			public byte bCharSet;
			public byte bPitchAndFamily;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string szFaceName;
			public short wWeight;
			public short sSpacing;
			public int crBackColor;
			public int lcid;
			public int dwReserved;
			public short sStyle;
			public short wKerning;
			public byte bUnderlineType;
			public byte bAnimation;
			public byte bRevAuthor;
			public byte bReserved1;
		}

		public struct COLOR_RGBA { public byte r; public byte g; public byte b; public byte a; }

		/// <summary>
		/// Hue in degrees, saturation and brightness (value) from 0 to 1.
		/// </summary>
		public struct COLOR_HSV { public float h; public float s; public float b; }

		internal static readonly bool isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

		[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SendMessage")]
		static extern IntPtr NativeSendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint = "RedrawWindow")]
		static extern bool NativeRedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, RedrawWindowCommand flags);

		[DllImport("user32.dll", EntryPoint = "SetCursorPos")]
		static extern bool NativeSetCursorPos(int x, int y);

		[DllImport("gdi32.dll", EntryPoint = "SetPixel")]
		static extern int NativeSetPixel(IntPtr hdc, int x, int y, int color);

		public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
		{
			return SendMessage(hWnd, msg, wParam, new IntPtr(lParam)).ToInt32();
		}

		public static IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam)
		{
			if (isWindows)
				return NativeSendMessage(hWnd, msg, wParam, lParam);

			RichTextBox rtb = Control.FromHandle(hWnd) as RichTextBox;
			if (rtb == null)
				return IntPtr.Zero;
			switch (msg)
			{
				case 0x000E: // WM_GETTEXTLENGTH
					return new IntPtr(rtb.TextLength);
				case (int)WindowsMessage.EXGETSEL:
					CHARRANGE sel = new CHARRANGE();
					sel.min = rtb.SelectionStart;
					sel.max = rtb.SelectionStart + rtb.SelectionLength;
					Marshal.StructureToPtr(sel, lParam, false);
					break;
				case (int)WindowsMessage.EXSETSEL:
					CHARRANGE range = (CHARRANGE)Marshal.PtrToStructure(lParam, typeof(CHARRANGE));
					rtb.Select(range.min, range.max - range.min);
					break;
				case (int)WindowsMessage.GETSCROLLPOS:
					Marshal.StructureToPtr(new POINTAPI(), lParam, false);
					break;
				case (int)WindowsMessage.SETCHARFORMAT:
					int start = rtb.SelectionStart, len = rtb.SelectionLength;
					string text = rtb.Text;
					int from = wParam == (int)RtfCharSelectionFormat.ALL ? 0 : start;
					int to = wParam == (int)RtfCharSelectionFormat.ALL ? text.Length : start + len;
					uint mask = (uint)Marshal.ReadInt32(lParam, 4);
					// Mono leaves an empty colour span past a line break that one call colours over, and takes a
					// click past that line's end to it; each line's part is coloured on its own.
					for (int part = from, end; part <= to; part = end + 1)
					{
						end = text.IndexOf('\n', part, to - part);
						if (end < 0)
							end = to;
						if (end == part && from != to)
							continue;
						rtb.Select(part, end - part);
						if ((mask & (uint)CharFormatMasks.COLOR) != 0)
							rtb.SelectionColor = ColorTranslator.FromWin32(Marshal.ReadInt32(lParam,
								(int)Marshal.OffsetOf(typeof(CHARFORMAT), "crTextColor")));
						if ((mask & (uint)CharFormatMasks.BACKCOLOR) != 0)
							rtb.SelectionBackColor = ColorTranslator.FromWin32(Marshal.ReadInt32(lParam,
								(int)Marshal.OffsetOf(typeof(CHARFORMAT2), "crBackColor")));
					}
					// Each part leaves an empty span at its end; at the text's end a line break typed there pushes it
					// past that line's end too, so the last line is tidied as Mono tidies a line after a deletion.
					System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
					object doc = typeof(TextBoxBase).GetField("document", flags).GetValue(rtb);
					int lines = (int)doc.GetType().GetProperty("Lines", flags).GetValue(doc, null);
					object last = doc.GetType().GetMethod("GetLine", flags).Invoke(doc, new object[] { lines });
					last.GetType().GetMethod("Streamline", flags).Invoke(last, new object[] { lines });
					rtb.Select(start, len);
					break;
				case (int)WindowsMessage.CUT:
				case (int)WindowsMessage.COPY:
				case (int)WindowsMessage.PASTE:
					// Sent to the control's own handling; Mono's text box leaves the paste itself to Paste.
					object[] message = { Message.Create(hWnd, msg, new IntPtr(wParam), lParam) };
					typeof(Control).GetMethod("WndProc", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(rtb, message);
					if (msg == (int)WindowsMessage.PASTE)
						rtb.Paste();
					break;
			}
			return IntPtr.Zero;
		}

		public static bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, RedrawWindowCommand flags)
		{
			if (isWindows)
				return NativeRedrawWindow(hWnd, lprcUpdate, hrgnUpdate, flags);
			Control c = Control.FromHandle(hWnd);
			if (c != null)
				c.Invalidate();
			return c != null;
		}

		public static bool SetCursorPos(int x, int y)
		{
			if (isWindows)
				return NativeSetCursorPos(x, y);
			// Mono reports every warp as a mouse move, even to the point where the pointer already is.
			if (Cursor.Position != new Point(x, y))
				Cursor.Position = new Point(x, y);
			return true;
		}

		public static int SetPixel(IntPtr hdc, int x, int y, int color)
		{
			if (isWindows)
				return NativeSetPixel(hdc, x, y, color);
			using (Graphics g = Graphics.FromHdc(hdc))
			using (SolidBrush br = new SolidBrush(ColorTranslator.FromWin32(color)))
				g.FillRectangle(br, x, y, 1, 1);
			return color;
		}
	}
}
