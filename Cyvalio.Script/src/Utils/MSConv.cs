/*
 * Static conversion helpers: colors to and from packed RGB ints, strings to and from bool,
 * numbers, dates and DBNull-aware objects, and byte, char and hex-string round trips. The hex
 * methods are layered. The array forms call the single-byte forms, which call GetHexByte or
 * GetHexChar for each nibble. Char and byte conversions map each char to one byte and back, so
 * text round-trips only within codes 0–255.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Drawing;


namespace Cyvalio.Script.Utils
{
	/// <summary>
	/// Summary description for MSConv.
	/// </summary>
	public sealed class MSConv
	{

		public static int ColorToSysRGB(System.Drawing.Color col)
		{
			int argb=col.ToArgb();
			// Alpha is dropped; the bytes go into the int in r, g, b order, so on a little-endian
			// machine red lands in the low byte, as ColorFromSysRGB reads it.
			byte b=System.Convert.ToByte((argb & 0xFF));
			byte g=System.Convert.ToByte((argb & 0xFF00)>>8);
			byte r=System.Convert.ToByte((argb & 0xFF0000)>>16);

			byte[] scb={r,g,b,0};

			return BitConverter.ToInt32(scb,0);
		}

		public static System.Drawing.Color ColorFromSysRGB(int sc)
		{
			int r=sc & 0xFF;
			int g=(sc & 0xFF00)>>8;
			int b=(sc & 0xFF0000)>>16;

			// The three-argument FromArgb yields an opaque color.
			return System.Drawing.Color.FromArgb(r,g,b);
		}


		public static bool BoolFromString(string bs)
		{
			// Only "true" after trimming, in any case, gives true; every other text gives false.
			if(bs.Trim().ToLower()=="true")
				return true;
			else
				return false;
		}

		public static float StringToSigle(string val)
		{
			//Converts number even if it has more than one decimal
			//separators

			float result=0.0f;
			
			// Only the first char of the culture's decimal separator is sought. The text is cut at
			// the second separator: with '.', "1.2.3" becomes "1.2" and parses as 1.2. With no
			// separator both searches return -1 and the text is kept.
			string s=System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
			char ds=s[0];
			string curCult=MSMisc.GetCurCultureNumberString(val);

			int dsp=curCult.IndexOf(ds);
			int dsp2=curCult.IndexOf(ds,dsp+1);
			if(dsp2>0)
				curCult=curCult.Substring(0,dsp2);
			result=Convert.ToSingle(curCult);

			return result;
		}

		public static String JS_PointFromSize(System.Drawing.Size val)
		{
			// Size(10, 20) gives "new PXPoint(10, 20)".
			return "new PXPoint("+val.Width.ToString().Replace(',','.') +", "+val.Height.ToString().Replace(',','.')+")";
		}

		public static String JS_PointFromPoint(System.Drawing.Point val)
		{
			return "new PXPoint("+val.X.ToString().Replace(',','.') +", "+val.Y.ToString().Replace(',','.')+")";
		}

		public static string StringArrayToCommSep(string[] vals)
		{
			string result="";

			// Every value, the last included, gets a trailing comma: {"a","b"} gives "a,b,"; an
			// empty array gives "".
			foreach(string s in vals)
				result+=s+",";

			return result;
		}

		public static string NullStringToString(object val)
		{
			return NullStringToString(val,"NULL");
		}

		public static string NullStringToString(object val, string nullText)
		{
			// Both null and DBNull.Value map to nullText.
			if(val==null)
				return nullText;
			else if(val==System.DBNull.Value)
				return nullText;
			else
				return val.ToString();
		}

		//Does the null termination at the end
		public static byte[] StringEToByteArray(string val)
		{
			// One extra slot holds the 0x00 terminator, and each char keeps only its low 8 bits,
			// e.g. "AB" gives 41 42 00.
			byte[] result=new byte[val.Length+1];
			char[] sep=val.ToCharArray();

			for(int i=0;i<sep.Length;i++)
				result[i]=(byte)sep[i];
			result[result.Length-1]=0x00;

			sep=null;

			return result;
		}

		public static string DateTimeDBNullToPXPDateString(object val)
		{
			if(MSNull.IsDBNull(val))
				return "";
			else
				return Convert.ToDateTime(val).ToString("yyyy-MM-dd");
		}

		public static string IntDBNullToString(object val)
		{
			if(MSNull.IsDBNull(val))
				return "";
			else
				return MSNull.IntFromDBNull(val).ToString();
		}

		public static string[] ArrayListToStringArray(ArrayList sData)
		{
			string[] result=new string[sData.Count];

			int i=0;
			foreach(string s in sData)
			{
				result[i]=s;
				i++;
			}
			return result;
		}

		public static int TryStringToInt(string sval)
		{
			return TryStringToInt(sval,0);
		}

		public static int TryStringToInt(string sval, int defVal)
		{
			double rr;
			// NumberStyles.Integer allows only whitespace and a sign around the digits, so "4.2"
			// fails and yields defVal; a parsed value outside int range makes Convert.ToInt32
			// throw.
			if(Double.TryParse(sval,NumberStyles.Integer,CultureInfo.CurrentCulture.DateTimeFormat,out rr))
			{
				return Convert.ToInt32(rr);
				
			}
			else
				return defVal;
		}

		public static System.Object StringToStringDBNull(string val)
		{
			// Only the empty string becomes DBNull; whitespace is kept as text.
			if(val.Length==0)
				return System.DBNull.Value; 
			else
			{
				return val;
			}
		}

		public static string SingleDBNullToString(object val)
		{
			return SingleDBNullToString(val,-1);
		}

		public static string SingleDBNullToString(object val, int roundDec)
		{
			if(MSNull.IsDBNull(val))
				return "";
			else
			{
				float fv=Convert.ToSingle(val);
				// -1 means no rounding; 3.14159 with 2 gives "3.14" in the current culture's
				// format.
				if(roundDec==-1)
					return fv.ToString();
				else
					return Math.Round(fv,roundDec).ToString();
			}
		}

		public static object StringToIntNull(string strVal)
		{
			// Blank input becomes DBNull; non-numeric text makes Convert.ToInt32 throw.
			strVal=strVal.Trim();
			if(strVal.Length==0)
				return System.DBNull.Value;
			else
				return Convert.ToInt32(strVal);
		}

		public static object StringToFloatNull(string strVal)
		{
			strVal=strVal.Trim();
			if(strVal.Length==0)
				return System.DBNull.Value;
			else
			{
				char cs=System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
				// Both ',' and '.' become the culture's separator, so "1,5" and "1.5" parse alike.
				strVal=strVal.Replace(',',cs);
				strVal=strVal.Replace('.',cs);

				return Convert.ToSingle(strVal);
			}
		}

		//I.e. 2004-08-20
		public static object PXPDateStrToDateTimeNull(string dateStr)
		{
			
			// Only a three-part dash-separated string goes on; the DateTime? result is boxed, so
			// callers get a DateTime or null.
			string[] sep=dateStr.Split( new char[]{'-'});

			if(sep.Length==3)
			{
				return PXPDateStrToDateTime(dateStr);
			}
			else
				return null;
		}

		//I.e. 2004-08-20
		public static DateTime? PXPDateStrToDateTime(string dateStr)
		{
			
			string[] sep=dateStr.Split( new char[]{'-'});

			if(sep.Length==3)
			{
				// "2004-08-20" gives year 2004, month 8, day 20; non-numeric parts or an
				// impossible date throw.
				int y=Convert.ToInt32(sep[0]);
				int m=Convert.ToInt32(sep[1]);
				int d=Convert.ToInt32(sep[2]);
				return new DateTime(y,m,d);
			}
			else
				return null;
		}

		public static bool BoolFromInt(int val)
		{
			// Only 1 is true; 2 or -1 gives false.
			if(val==1)
				return true;
			else
				return false;
		}

		public static int IntFromBool(bool val)
		{
			if(val)
				return 1;
			else
				return 0;
		}

		public static string DBNullString(Object val)
		{
			string result="";
			// Both null and DBNull give "".
			if(val!=null)
			{
				if(!(val is System.DBNull))
					result=val.ToString();
			}
			return result;		
		}

		public static char[] CharArrayFromByteArray(byte[] data)
		{
			char[] buffer=new char[data.Length];

			// Each byte becomes the char with the same code, 0–255.
			for(int i=0;i<data.Length;i++)
				buffer[i]=(char)data[i];
			
			return buffer;
		}

		public static string StringFromByteArray(byte[] data)
		{
			char[] Buffer=CharArrayFromByteArray(data);
			string str=new string(Buffer);
			Buffer=null;

			return str;
		}

		public static byte[] ByteArrayFromCharArray(char[] data)
		{
			byte[] buffer=new byte[data.Length];

			// Each char keeps only its low byte, so U+20AC becomes 0xAC.
			for(int i=0;i<data.Length;i++)
				buffer[i]=(byte)data[i];
			
			return buffer;
		}

		public static byte[] ByteArrayFromString(string val)
		{
			char[] Buffer=val.ToCharArray();
			byte[] bArr=ByteArrayFromCharArray(Buffer);
			Buffer=null;
			return bArr;
		}

		public static byte GetHexByte(char val)
		{
			// Upper-casing lets 'a'–'f' match; any non-hex char gives 0.
			val=Char.ToUpper(val);
			switch(val)
			{
				case '0':
					return 0x00;
				case '1':
					return 0x01;
				case '2':
					return 0x02;
				case '3':
					return 0x03;
				case '4':
					return 0x04;
				case '5':
					return 0x05;
				case '6':
					return 0x06;
				case '7':
					return 0x07;
				case '8':
					return 0x08;
				case '9':
					return 0x09;
				case 'A':
					return 0x0A;
				case 'B':
					return 0x0B;
				case 'C':
					return 0x0C;
				case 'D':
					return 0x0D;
				case 'E':
					return 0x0E;
				case 'F':
					return 0x0F;
				default:
					return 0x00;

			}
			
		}

		public static char GetHexChar(byte val)
		{
			// Only 0x00–0x0F have digits; larger values give a space.
			switch(val)
			{
				case 0x00:
					return '0';
				case 0x01:
					return '1';
				case 0x02:
					return '2';
				case 0x03:
					return '3';
				case 0x04:
					return '4';
				case 0x05:
					return '5';
				case 0x06:
					return '6';
				case 0x07:
					return '7';
				case 0x08:
					return '8';
				case 0x09:
					return '9';
				case 0x0A:
					return 'A';
				case 0x0B:
					return 'B';
				case 0x0C:
					return 'C';
				case 0x0D:
					return 'D';
				case 0x0E:
					return 'E';
				case 0x0F:
					return 'F';
				default:
					return ' ';

			}
			
		}

		public static byte[] HexStringToByteArray(string val)
		{
			// Two chars make each byte and an odd trailing char is ignored, e.g. "0AFF" gives
			// 0x0A, 0xFF.
			byte[] res=new byte[val.Length/2];

			for(int i=0;i<res.Length;i++)
			{
				byte b=HexStringToByte(val.Substring(i*2,2));
				res[i]=b;
			}

			return res;
		}

		public static byte HexStringToByte(string val)
		{
			if(val.Length==0)
				return 0x00;
			// A single char is read as the low nibble, so "A" gives 10. Only the first two chars
			// are read, so "1F" gives 0x10 | 0x0F = 31.
			if(val.Length==1)
				val="0"+val;

			byte val2=GetHexByte(val[1]);
			byte val1=Convert.ToByte(GetHexByte(val[0])<<4);

			return Convert.ToByte(val1|val2);
		}

		public static string ByteToHexString(byte val)
		{
			// The high nibble comes first: 0xA5 gives "A5".
			byte val2=Convert.ToByte(val&0x0F);
			byte val1=Convert.ToByte((val&0xF0)>>4);
			char[] cArr=new char[2];
			cArr[0]=GetHexChar(val1);
			cArr[1]=GetHexChar(val2);
			return new string(cArr);
		}

		public static string ByteArrayToHexString(byte[] data)
		{
			string res="";
			for(int i=0;i<data.Length;i++)
				res+=ByteToHexString(data[i]);
			return res;
		}
	}
}
