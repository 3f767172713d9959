/*
 * Converts colors between an HSV struct, the byte-based Win32.COLOR_RGBA struct,
 * System.Drawing.Color and packed ints. In the HSV struct, hue is in degrees and saturation and
 * brightness run from 0 to 1; the packed ints hold red in the low byte. HsvToRgb and ColorFromHSV
 * both split the hue circle into six sectors. ColorToHSV and RGBToHSV take the hue from
 * Color.GetHue and derive the rest from the largest and smallest channel. The methods keep no
 * state.
 */
using System;
using System.Drawing;

namespace Cyvalio.Script.Utils
{
	/// <summary>
	/// Summary description for ColorTrans.
	/// </summary>
	public sealed class ColorTrans
	{
		/// <summary>
		/// Works on 0–1 values and scales to bytes only at the end by truncation; e.g. h=90, s=1,
		/// v=1 gives i=1, f=0.5, pv=0, qv=0.5, so the bytes are 127, 255, 0. Alpha is always 255.
		/// </summary>
		public static Win32.COLOR_RGBA HsvToRgb(Win32.COLOR_HSV hsvCol)
		{
			double h=hsvCol.h;
			double s=hsvCol.s;
			double v=hsvCol.b;

			//wrap h into 0<=h<360
			while(h<0)h += 360.0;
			while(h>=360)h -= 360.0;

			double r;
			double g;
			double b;

			// Zero brightness gives black for any hue, and zero saturation gives a grey of level
			// v, so the sector math runs only for colored input.
			if(v<=0.0)
				r=b=g=0.0;
			else if(s<=0.0)r=g=b=v;
			else
			{
				// i picks the 60-degree sector and f is the position within it; pv, qv and tv are
				// the floor, falling and rising levels the switch assigns to channels.
				double hf=h/60.0;
				int i=(int)System.Math.Floor(hf);
				double f=hf-i;
				double pv=v * (1 - s);
				double qv=v * (1 - s * f);
				double tv=v * (1 - s * (1 - f));
				switch(i)
				{
					case 0:
						r=v;
						g=tv;
						b=pv;
						break;
					case 1:
						r=qv;
						g=v;
						b=pv;
						break;
					case 2:
						r=pv;
						g=v;
						b=tv;
						break;
					case 3:
						r=pv;
						g=qv;
						b=v;
						break;
					case 4:
						r=tv;
						g=pv;
						b=v;
						break;
					case 5:r=v;
						g=pv;
						b=qv;
						break;
					case 6:r=v;
						g=tv;
						b=pv;
						break;
					case -1:
						r=v;
						g=pv;
						b=qv;
						break;
					default:
						r=g=b=v;
						break;
				}
			}

			Win32.COLOR_RGBA rgbCol=new Win32.COLOR_RGBA();

			// Clamp255 keeps an out-of-range product from making Convert.ToByte throw.
			rgbCol.r=Convert.ToByte(Clamp255((int)(r*255.0)));
			rgbCol.g=Convert.ToByte(Clamp255((int)(g*255.0)));
			rgbCol.b=Convert.ToByte(Clamp255((int)(b*255.0)));
			rgbCol.a=255;

			return rgbCol;

		}

		public static int Clamp255(int i)
		{
			if (i<0) return 0;
			else if (i>255) return 255; 
			else return i;
		}

		public static float Clamp1(float val)
		{
			if(val<0)
				return 0;
			else if(val>1)
				return 1;
			else
				return val;
		}

		/// <summary>
		/// r goes in the low byte and a in the high byte; with a=255 bit 31 is set, so the int is
		/// negative.
		/// </summary>
		public static int RGBAToInt(Win32.COLOR_RGBA col)
		{
			return col.r | (col.g << 8) | (col.b <<16) | (col.a<<24);
		}

		public static int ColorToRGB(System.Drawing.Color col)
		{
			int argb=col.ToArgb();
			// ToArgb holds red in bits 16–23 and blue in bits 0–7; this swaps them and drops
			// alpha, e.g. pure red 0xFFFF0000 becomes 0x0000FF (255).
			int rgb=(argb& 0xFF0000) >>16 | (argb & 0xFF00) | ((argb & 0xFF)<<16);

			return rgb;
		}

		/// <summary>
		/// Same byte order as ColorToRGB: red low, blue in bits 16–23.
		/// </summary>
		public static int ColorFromRGB(byte r, byte g, byte b)
		{
			return r | (g<<8) | (b<<16);
		}

		public static Color ColorFromColorRGB(Win32.COLOR_RGBA rgbc)
		{
			return System.Drawing.Color.FromArgb(rgbc.a, rgbc.r, rgbc.g, rgbc.b);
		}

		/// <summary>
		/// Works on a 0–255 scale and rounds with Convert.ToInt32 instead of truncating, so
		/// channels can differ by one from HsvToRgb; a hue of 360 reaches sector 0 through the % 6.
		/// </summary>
		public static Color ColorFromHSV(Win32.COLOR_HSV hsvc)
		{
			int hi=Convert.ToInt32(Math.Floor(hsvc.h/60.0) % 6); 
			double f=hsvc.h/60.0 - Math.Floor(hsvc.h/60.0);

			double v=hsvc.b*255.0;

			int iv=Convert.ToInt32(v);
			int pv=Convert.ToInt32(v*(1.0-hsvc.s));
			int qv=Convert.ToInt32(v*(1.0 - f*hsvc.s));
			int tv=Convert.ToInt32(v*(1.0 - (1.0 - f) * hsvc.s));

			if(hi==0)
				return Color.FromArgb(255,iv,tv,pv);
			else if(hi==1)
				return Color.FromArgb(255,qv,iv,pv);
			else if(hi==2)
				return Color.FromArgb(255,pv,iv,tv);
			else if(hi==3)
				return Color.FromArgb(255,pv,qv,iv);
			else if(hi==4)
				return Color.FromArgb(255,tv,pv,iv);
			else 
				return Color.FromArgb(255,iv,pv,qv);
		}

		/// <summary>
		/// Saturation is 1 - min/max and brightness max/255, e.g. (200,100,100) gives s=0.5,
		/// b≈0.784; black gives s=0 instead of dividing by zero.
		/// </summary>
		public static Win32.COLOR_HSV ColorToHSV(Color color)
		{
			 int max = Math.Max(color.R, Math.Max(color.G, color.B));
			 int min = Math.Min(color.R, Math.Min(color.G, color.B));

			Win32.COLOR_HSV hsvc=new Win32.COLOR_HSV();
			hsvc.h=color.GetHue();


			hsvc.s=Convert.ToSingle(max == 0 ? 0 : 1d - (1d * min / max));
			hsvc.b = Convert.ToSingle(max / 255d);
			 
			return hsvc;
		}

		public static Win32.COLOR_HSV RGBToHSV(Win32.COLOR_RGBA col)
		{
			// The three-argument FromArgb makes the color opaque, so the struct's alpha is
			// ignored.
			Color color=Color.FromArgb(col.r, col.g, col.b);
			int max = Math.Max(color.R, Math.Max(color.G, color.B));
			int min = Math.Min(color.R, Math.Min(color.G, color.B));

			Win32.COLOR_HSV hsvc=new Win32.COLOR_HSV();
			hsvc.h=color.GetHue();

			hsvc.s=Convert.ToSingle(max == 0 ? 0 : 1d - (1d * min / max));
			hsvc.b = Convert.ToSingle(max / 255d);
			 
			return hsvc;
		}
	}
}
