/*
 * Static helpers with no shared state beyond one flag and a chunk size. They cover string
 * splitting, backslash-path and file-name parsing, DataSet and XmlDocument serialisation to
 * strings, clamping of points and sizes, SQL Server-style connection strings, float minimum and
 * maximum, punctuation cleanup, HTML tag stripping, MD5 hashing, raw Deflate compression and
 * chunked stream reading. Each method stands alone; the string forms of hashing and compression
 * pass through MSConv conversions.
 */
using System;
using System.Text;

namespace Cyvalio.Script.Utils {
    public sealed class MSMisc {

		public static bool designMode = false;
		/// <summary>
		/// Number of bytes ReadAllBytesFromStream requests on each Read.
		/// </summary>
		private const int buffer_size = 100;

		#region StringSplit
		/// <summary>
		/// Splits val at each occurrence of the whole string sep. Example: "a,,b" with "," gives
		/// "a", "", "b"; a trailing separator, as in "a,", adds no empty last piece, and an empty
		/// val adds no pieces.
		/// </summary>
		public static string[] StringSplitByString(string val, string sep) {
			System.Collections.ArrayList list = new System.Collections.ArrayList();

            // begin searching
            int startIndex = 0;
            int sepFoundPos = 0;

            string subVal;

            do {

                // The loop continues while the separator is found; a separator at the very start
                // gives an empty first piece.
                sepFoundPos = val.IndexOf(sep, startIndex);

                if (sepFoundPos >= 0) {

                    subVal = val.Substring(startIndex, sepFoundPos - startIndex);
                    list.Add(subVal);
                    // Resuming past the whole separator lets separators longer than one character
                    // work.
                    startIndex = sepFoundPos + sep.Length;
                }
                else if (val.Length > startIndex) {

                    // else end found, get the rest
                    subVal = val.Substring(startIndex);
                    list.Add(subVal);
                }

                // next
            } while (sepFoundPos >= 0);

            string[] array = MSConv.ArrayListToStringArray(list);
            list.Clear(); list = null;
            return array;
		}

		#endregion

		#region Path Extract

		/// <summary>
		/// Get Filename only without Path information
		/// </summary>
		/// <param name="fne">File Name and Ext</param>
		/// <returns>String</returns>
		public static string GetFileNameNoExt(string fne) {
			// Cuts at the last '.', but a dot at index 0, as in ".profile", leaves the name whole.
			// Example: "a.b.txt" gives "a.b".
			string retval = fne;
			int exti = fne.LastIndexOf('.');
			if (exti > 0) {
				retval = fne.Substring(0, exti);
			}
			return retval;
		}

		/// <summary>
		/// Extract Path from FilePath string
		/// can also be used to Resolve Directory
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static string GetPathFromFilePath(string filePath) {
			// Cuts before the last backslash: "C:\a\b.txt" gives "C:\a". With no backslash, or
			// only one at index 0, the input comes back unchanged.
			string retval = filePath;
			int pathParentIndex = retval.LastIndexOf('\\');
			if (pathParentIndex > 0) {
				retval = filePath.Substring(0, pathParentIndex);
			}
			return retval;
		}

		/// <summary>
		/// Get File name with extension from file path
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static string GetFileNameFromPath(string filePath) {
			// Keeps what follows the last backslash: "C:\a\b.txt" gives "b.txt". Input with no
			// backslash after index 0 comes back unchanged.
			string retval = filePath;
			int exti = retval.LastIndexOf('\\');
			if (exti > 0) {
				retval = filePath.Substring(exti + 1);
			}
			return retval;
		}

		#endregion

		#region DataSet Handling

		/// <summary>
		/// Writes only the rows, without the XML schema, through a StringWriter.
		/// </summary>
		public static string GetDataSetXmlString(System.Data.DataSet dSet) {
			string retVal = "";
			System.Text.StringBuilder stb = new System.Text.StringBuilder();
			System.IO.StringWriter stw = new System.IO.StringWriter(stb);
			dSet.WriteXml(stw, System.Data.XmlWriteMode.IgnoreSchema);
			stw.Close();
			retVal = stb.ToString();
			stb = null;
			GC.Collect();
			return retVal;
		}

		#endregion

		#region Geometry

		/// <summary>
		/// Negative coordinates are clamped to zero rather than made absolute: (-3, 5) gives (0,
		/// 5).
		/// </summary>
		public static System.Drawing.Point AbsPoint(System.Drawing.Point cpnt) {
			System.Drawing.Point retVal = new System.Drawing.Point(cpnt.X, cpnt.Y);
			if (retVal.X < 0) {
				retVal.X = 0;
			}
			if (retVal.Y < 0) {
				retVal.Y = 0;
			}
			return retVal;
		}

		/// <summary>
		/// Negative width or height becomes zero, not its absolute value.
		/// </summary>
		public static System.Drawing.Size AbsSize(System.Drawing.Size csz) {
			System.Drawing.Size retVal = new System.Drawing.Size(csz.Width, csz.Height);
			if (retVal.Width < 0) {
				retVal.Width = 0;
			}
			if (retVal.Height < 0) {
				retVal.Height = 0;
			}
			return retVal;
		}

		#endregion

		#region Connection String Handling

		public static string BuildConnectionString(string host, string user, string pass, string dbname) {
			string retVal = "Data Source=" + host;
			// An empty dbname leaves out Initial Catalog; user and password are inserted as given.
			if (dbname.Length > 0) {
				retVal += ";Initial Catalog=" + dbname;
			}
			retVal += ";Persist Security Info=True;User ID=" + user + ";Password=" + pass;
			return retVal;
		}

		/// <summary>
		/// Uses integrated Windows authentication instead of a user and password, and always
		/// includes Initial Catalog.
		/// </summary>
		public static string BuildConnectionString(string host, string dbname) {
			return "Data Source=" + host + ";Initial Catalog=" + dbname + ";Integrated Security=True";
		}

		#endregion

		#region Math

		/// <summary>
		/// Starts from the first element; an empty array returns float.MinValue.
		/// </summary>
		public static float GetMinFloatValue(float[] vals) {
			float retval = float.MinValue;
			if (vals.Length > 0) retval = vals[0];
			foreach (float val in vals) {
				if (val < retval) retval = val;
			}
			return retval;
		}

		/// <summary>
		/// Mirror of GetMinFloatValue; an empty array returns float.MaxValue.
		/// </summary>
		public static float GetMaxFloatValue(float[] vals) {
			float retval = float.MaxValue;
			if (vals.Length > 0) retval = vals[0];
			foreach (float val in vals) {
				if (val > retval) retval = val;
			}
			return retval;
		}

		#endregion

		#region String Cleanup

		/// <summary>
		/// Both '.' and ',' become the current culture's decimal separator. Example: "3,5" under a
		/// culture using '.' gives "3.5".
		/// </summary>
		public static string GetCurCultureNumberString(string nstr) {
			string npunc = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

			return nstr.Replace(".", npunc).Replace(",", npunc);
		}

		/// <summary>
		/// Deletes a fixed set of punctuation and turns spaces into underscores. Example: "A b!.c"
		/// gives "A_bc".
		/// </summary>
		public static string StripStringForUrl(string val) {
			string retVal = val;
			retVal = retVal.Replace(".", "");
			retVal = retVal.Replace("!", "");
			retVal = retVal.Replace("\"", "");
			retVal = retVal.Replace("#", "");
			retVal = retVal.Replace("$", "");
			retVal = retVal.Replace("%", "");
			retVal = retVal.Replace("&", "");
			retVal = retVal.Replace("/", "");
			retVal = retVal.Replace("(", "");
			retVal = retVal.Replace(")", "");
			retVal = retVal.Replace("=", "");
			retVal = retVal.Replace("?", "");
			retVal = retVal.Replace("*", "");
			retVal = retVal.Replace("+", "");
			retVal = retVal.Replace("\\", "");
			retVal = retVal.Replace("|", "");
			retVal = retVal.Replace(" ", "_");
			retVal = retVal.Replace("*", "");
			retVal = retVal.Replace("¨", "");
			retVal = retVal.Replace("~", "");

			return retVal;
		}

		/// <summary>
		/// Replaces rather than deletes: spaces, slashes, backslashes and colons become '_', and
		/// '*', '&lt;', '&gt;' become '-'. Example: "a b/c*" gives "a_b_c-".
		/// </summary>
		public static string CleanForUrl(string cval) {
			string retval = cval;

			retval = retval.Replace(' ', '_');
			retval = retval.Replace('\\', '_');
			retval = retval.Replace('/', '_');
			retval = retval.Replace(':', '_');
			retval = retval.Replace('*', '-');
			retval = retval.Replace('<', '-');
			retval = retval.Replace('>', '-');

			return retval;
		}

		#endregion

		#region XML Handling

		public static string GetXmlDocumentString(System.Xml.XmlDocument xDoc) {
			// Defaults to UTF-8.
			return MSMisc.GetXmlDocumentString(xDoc, System.Text.Encoding.UTF8);
		}

		public static string GetXmlDocumentString(System.Xml.XmlDocument xDoc, System.Text.Encoding enc) {

			// fix: set right encoding information:
			if (xDoc.FirstChild != null) {
				if (xDoc.FirstChild is System.Xml.XmlDeclaration) {
					System.Xml.XmlDeclaration xDecl = (System.Xml.XmlDeclaration)xDoc.FirstChild;
					xDecl.Encoding = enc.WebName;
				}
			}

			// Output uses two-space indentation and "\n" line breaks; the writer wraps an
			// XmlTextWriter over a StringWriter, and the text is read back from the StringBuilder.
			System.Xml.XmlWriterSettings xSettings = new System.Xml.XmlWriterSettings();
			xSettings.CloseOutput = true;
			xSettings.NewLineChars = "\n";
			xSettings.NewLineOnAttributes = false;
			xSettings.NewLineHandling = System.Xml.NewLineHandling.Entitize;
			xSettings.Indent = true;
			xSettings.IndentChars = "  ";
			xSettings.Encoding = enc;

			System.Text.StringBuilder stb = new System.Text.StringBuilder();
			System.IO.StringWriter stw = new System.IO.StringWriter(stb);
			System.Xml.XmlTextWriter ttx = new System.Xml.XmlTextWriter(stw);
			System.Xml.XmlWriter xwr = System.Xml.XmlWriter.Create(ttx, xSettings);

			xDoc.WriteTo(xwr);

			// Whatever xwr still buffers is flushed before the text is taken.
			xwr.Flush();
			string retVal = stb.ToString();
			ttx.Close();
			stw.Close();
			stb = null;

			return retVal;
		}

		#endregion

		#region Get Data

		/// <summary>
		/// Returns null for null input, true only when the value's text is exactly "on", and false
		/// otherwise.
		/// </summary>
		public static Nullable<bool> CheckPostToBool(object cval) {
			if (cval == null) return null;
			Nullable<bool> ret = null;

			if (cval.ToString() == "on")
				ret = true;
			else
				ret = false;

			return ret;
		}

		#endregion

		#region post and data table functions

		/// <summary>
		/// Builds "{Caption: 'value', ...}" from the row's columns, then drops the trailing ", ".
		/// Example: columns Id = 1 and Name = x give "{Id: '1', Name: 'x'}".
		/// </summary>
		public static string GetRowDataScript(System.Data.DataRow dRow) {
			string str = "{";

			foreach (System.Data.DataColumn col in dRow.Table.Columns) {
				str += col.Caption + ": '" + dRow[col].ToString() + "', ";
			}

			str = str.Substring(0, str.Length - 2);
			str += "}";

			return str;
		}

		#endregion

		#region Strip Html

		public static string StripHTML(string htmlString) {

			// The lazy match removes each tag up to its first '>', including tags that span lines.
			// Example: "<b>hi</b>" gives "hi".
			string pattern = @"<(.|\n)*?>";
			return System.Text.RegularExpressions.Regex.Replace(htmlString, pattern, string.Empty);
		}

		#endregion

		#region MD5

		public static string EncMD5(string val) {
			string cryptval = "";

			// Hashes the bytes MSConv derives from the characters, and turns the 16-byte digest
			// back into a string through MSConv.
			byte[] buffer = MSConv.ByteArrayFromCharArray(val.ToCharArray());
			System.Security.Cryptography.MD5 md5Hasher =
				System.Security.Cryptography.MD5.Create();

			// Convert the input string to a byte array and compute the hash.
			byte[] outData = md5Hasher.ComputeHash(buffer);
			cryptval = new string(MSConv.CharArrayFromByteArray(outData));

			return cryptval;
		}

		public static string EncHexMD5(string val) {
			string cryptval = "";

			byte[] buffer = MSConv.ByteArrayFromCharArray(val.ToCharArray());
			System.Security.Cryptography.MD5 md5Hasher =
				System.Security.Cryptography.MD5.Create();

			// Convert the input string to a byte array and compute the hash.
			byte[] outData = md5Hasher.ComputeHash(buffer);
			// MD5 gives 16 bytes, so hLeng is 4 and the loop runs 16 / 4 = 4 times, each pass
			// reading 4 bytes as an Int32 in the machine's byte order.
			int dLen = outData.Length;
			int fact = 4;
			int hLeng = dLen / fact;

			for (int i = 0, iL = dLen / hLeng; i < iL; i++) {

				int val4 = BitConverter.ToInt32(outData, i * fact);
				// Lowercase hex without a fixed width; only a one-digit group gets a leading zero.
				string str = val4.ToString("x");

				if (str.Length == 1) {
					str = "0" + str;
				}
				cryptval += str;  
			}

			return cryptval;
		}

		#endregion

		#region ZIP compression

		public static byte[] DataComp(byte[] data) {
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			// leaveOpen true keeps ms usable after Close, which writes the final Deflate block
			// into it. The output is raw Deflate with no zlib or gzip header.
			System.IO.Compression.DeflateStream dfs =
				new System.IO.Compression.DeflateStream(
					ms, System.IO.Compression.CompressionMode.Compress, true);

			dfs.Write(data, 0, data.Length);
			dfs.Close();

			// Rewinds before the compressed bytes are read back.
			ms.Position = 0;
			byte[] retBytes = new byte[ms.Length];
			ms.Read(retBytes, 0, (int)ms.Length);

			ms.Close();
			dfs.Dispose();
			ms.Dispose();
			
			return retBytes;
		}

		public static byte[] DataDecomp(byte[] data) {
			System.IO.MemoryStream ms = new System.IO.MemoryStream(data);
			ms.Position = 0;

			System.IO.Compression.DeflateStream dfs =
				new System.IO.Compression.DeflateStream(
					ms, System.IO.Compression.CompressionMode.Decompress);

			// The output grows with the decompressed data, whatever its size.
			System.IO.MemoryStream outMs = new System.IO.MemoryStream();
			dfs.CopyTo(outMs);
			byte[] retBytes = outMs.ToArray();
			int cp = retBytes.Length;
	
			byte[] resb = new byte[cp];
			Array.Copy(retBytes, resb, cp);

			retBytes = null;

			return resb;
		}

		public static string StringComp(string data) {
			// Compresses the bytes MSConv derives from data, then converts the result back to a
			// string through MSConv.
			return MSConv.StringFromByteArray(DataComp(MSConv.ByteArrayFromString(data)));
		}

		public static string StringDecomp(string data) {
			return MSConv.StringFromByteArray(DataDecomp(MSConv.ByteArrayFromString(data)));
		}

		/// <summary>
		/// Reads until Read returns 0, asking for buffer_size bytes at the current offset each
		/// time, and returns the total. The buffer needs room for the whole stream plus one full
		/// request.
		/// </summary>
		public static int ReadAllBytesFromStream(System.IO.Stream stream, byte[] buffer) {
			int offset = 0;
			int totalCount = 0;
			while (true) {
				int bytesRead = stream.Read(buffer, offset, buffer_size);
				if (bytesRead == 0) {
					break;
				}
				offset += bytesRead;
				totalCount += bytesRead;
			}
			return totalCount;
		}

		#endregion

    }

}
