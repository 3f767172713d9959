/*
 * ScriptPattern holds a pattern text with fore and back colors, an Over flag and an IgnoreCase
 * flag; the collection keeps an ordered list of them. A pattern can be written as a four-line
 * display text that ParseString reads back. It can also be written as a script_pattern element
 * that FromXmlNode reads back, and ScriptPatternCollection groups those elements under a
 * script_patterns root. IgnoreCase is in neither form, so a pattern read back has it true.
 */
namespace Cyvalio.Script.Utils
{
	using System.Collections;
	using System.Drawing;
	using System.ComponentModel;
	using System.Text;
	using System.Xml;
	
	/// <summary>
	/// ExpandableObjectConverter lets a property grid show the members as sub-properties.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ScriptPattern
	{
		/// <summary>
		/// CRLF shared by ToString and ParseString, which splits on it; set once by the static
		/// constructor.
		/// </summary>
		public static string	newLine;

		static ScriptPattern()
		{
			StringBuilder lineBreak = new StringBuilder( 2 );
			lineBreak.Append( '\r' );
			lineBreak.Append( '\n' );
			newLine = lineBreak.ToString();
		}

		string		pPatt;
		bool		pOver		= false;
		Color		pForeColor	= Color.Black;
		/// <summary>
		/// Color.Empty means no back color; ToHtml writes it as an empty string and FromHtml reads
		/// that back as Empty.
		/// </summary>
		Color		pBackColor	= Color.Empty;
		bool		pIgnoreCase	= true;


		public ScriptPattern ()
		{
			this.pPatt = "";
		}
		public ScriptPattern( string pattern, Color foreColor )
		{
			this.pPatt = pattern;
			this.pForeColor = foreColor;
		}
		public ScriptPattern( string pattern, Color foreColor, Color backColor )
		{
			this.pPatt = pattern;
			this.pForeColor = foreColor;
			this.pBackColor = backColor;
		}
		public ScriptPattern( string pattern, Color foreColor, Color backColor, bool over )
		{
			this.pPatt = pattern;
			this.pForeColor = foreColor;
			this.pBackColor = backColor;
			this.pOver = over;
		}
		[
			DefaultValue(true)
		]
		public bool IgnoreCase
		{
			get { return this.pIgnoreCase; }
			set { this.pIgnoreCase = value; }
		}
		[
			DefaultValue("")
		]
		public string Pattern
		{
			get { return this.pPatt; }
			set { this.pPatt = value; }
		}
		[
			DefaultValue(false)
		]
		public bool Over
		{
			get { return this.pOver; }
			set { this.pOver = value; }
		}
		[
			DefaultValue( typeof( Color ), "Black" )
		]
		public Color ForeColor
		{
			get { return this.pForeColor; }
			set { this.pForeColor = value; }
		}
		[
			DefaultValue( typeof( Color ), "" )
		]
		public Color BackColor
		{
			get { return this.pBackColor; }
			set { this.pBackColor = value; }
		}
		public override string ToString()
		{
			// The prefixes must stay as written, since ParseString cuts each line at their
			// lengths.
			return "" +
				"Pattern: " + this.pPatt + newLine +
				"Over: " + this.pOver.ToString() + newLine +
				"Fore Color: " + System.Drawing.ColorTranslator.ToHtml( this.pForeColor ) + newLine +
				"Back Color: " + System.Drawing.ColorTranslator.ToHtml( this.pBackColor );
		}

		public static ScriptPattern ParseString( string spStr )
		{
			string[] spl = MSMisc.StringSplitByString( spStr, ScriptPattern.newLine );
			// Fewer than three lines gives null, and a missing fourth line gives Color.Empty; a
			// pattern holding CRLF would split into extra lines.
			if( spl.Length < 3 )
				return null;
			// Offsets 9, 6 and 12 are the lengths of "Pattern: ", "Over: " and "Fore Color:
			// "/"Back Color: ".
			string pat = spl[ 0 ].Substring( 9 );
			bool ov = MSConv.BoolFromString( spl[ 1 ].Substring( 6 ) );
			Color foreCol = ColorTranslator.FromHtml( spl[ 2 ].Substring( 12 ) );
			Color backCol;
			if( spl.Length > 3 )
				backCol = ColorTranslator.FromHtml( spl[ 3 ].Substring( 12 ) );
			else
				backCol = Color.Empty;

			return new ScriptPattern( pat, foreCol, backCol, ov );
		}
		/// <summary>
		/// xDoc only creates the nodes; the caller must append the returned element.
		/// </summary>
		public XmlNode GetXmlNode( ref XmlDocument xDoc )
		{
			XmlNode sPatt = xDoc.CreateElement( "script_pattern" );
			XmlElement pat = xDoc.CreateElement( "pattern" );
			// The pattern goes in a CDATA section so characters like < and & stay literal; a "]]>"
			// in it is split over two sections. FromXmlNode reads it back through InnerText, which
			// returns the unwrapped text.
			pat.InnerXml = "<![CDATA[" + this.pPatt.Replace( "]]>", "]]]]><![CDATA[>" ) + "]]>";
			sPatt.AppendChild( pat );
			XmlElement foreCol = xDoc.CreateElement( "fore_color" );
			foreCol.InnerXml = System.Drawing.ColorTranslator.ToHtml( this.pForeColor );
			sPatt.AppendChild( foreCol );
			XmlElement backCol = xDoc.CreateElement( "back_color" );
			backCol.InnerXml = System.Drawing.ColorTranslator.ToHtml( this.pBackColor );
			sPatt.AppendChild( backCol );
			XmlElement over = xDoc.CreateElement( "over" );
			// Written lower-case; FromXmlNode lower-cases before comparing to "true".
			over.InnerXml = this.pOver.ToString().ToLower();
			sPatt.AppendChild( over );

			return sPatt;
		}
		public static ScriptPattern FromXmlNode( XmlNode xNode )
		{
			// All four child elements must exist, or the indexer returns null and the read throws.
			string pat = xNode[ "pattern" ].InnerText;
			Color foreCol = System.Drawing.ColorTranslator.FromHtml( xNode[ "fore_color" ].InnerXml );
			Color backCol = System.Drawing.ColorTranslator.FromHtml( xNode[ "back_color" ].InnerXml );
			string overStr = xNode[ "over" ].InnerXml.ToLower();
			bool over = false;
			if( overStr == "true" )
				over = true;

			return new ScriptPattern( pat, foreCol, backCol, over );
		}
	}
	public class ScriptPatternCollection : CollectionBase
	{
		public ScriptPattern this[ int index ]
		{
			get { return ( ScriptPattern ) this.List[ index ]; }
			set { this.List[ index ] = value; }
		}
		public int Add( ScriptPattern value )
		{
			return this.List.Add( value );
		}
		public int IndexOf( ScriptPattern value )
		{
			return this.List.IndexOf( value );
		}
		public void Insert( int index, ScriptPattern value )
		{
			this.List.Insert( index, value );
		}
		public void Remove( ScriptPattern value )
		{
			this.List.Remove( value );
		}
		public bool Contains( ScriptPattern value )
		{
			return this.List.Contains( value );
		}
		public void SetXmlDocData( XmlDocument xDoc )
		{
			// Clears first, so the collection ends up holding only the document's patterns.
			this.Clear();

			XmlElement sPatts		= xDoc[ "script_patterns" ];
			// The root must be script_patterns and every child must be an element, since the loop
			// casts each one to XmlElement.
			foreach( XmlElement sPatt in sPatts.ChildNodes )
			{
				ScriptPattern pt = ScriptPattern.FromXmlNode( sPatt );
				this.Add( pt );
			}
		}
		public XmlDocument GetXmlDoc()
		{
			XmlDocument xDoc		= new XmlDocument();
			// The declaration goes in before the root so it stays the first node; patterns follow
			// in list order.
			XmlDeclaration decl		= xDoc.CreateXmlDeclaration( "1.0", "utf-8", "yes" );
			xDoc.AppendChild( decl );

			XmlElement sPatts		= xDoc.CreateElement( "script_patterns" );
			xDoc.AppendChild( sPatts );

			foreach( ScriptPattern pt in this )
			{
				sPatts.AppendChild( pt.GetXmlNode( ref xDoc ) );
			}

			return xDoc;
		}
		public string GetXmlString()
		{
			// MSMisc turns the document into text using UTF-8.
			return MSMisc.GetXmlDocumentString( GetXmlDoc(), System.Text.Encoding.UTF8 );
		}
	}
}
