/*
 * Turns RTF text into HTML or XHTML markup, or into body-only output for the Text format. The byte
 * overload of Rtf2HtmlConvert sets up image naming from the caller's image list and eImageStyle,
 * runs Pages.FirstView and then Parser.ParseLineCorrect to build the body, and wraps that body
 * with a format-specific header, the first header/footer entry of its TextFormat and a closing
 * block. The string overload narrows chars to bytes, calls the byte overload, and rebuilds a
 * string from the Html field that call leaves behind. The Create helpers each build one header or
 * end block in a ByteClass and add page-level markup only for FullPage.
 */
using System;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices; 
using PrivovanSoft.RtfToHtml;
using System.Windows.Forms;

namespace cyvera
{
	/// <summary>
	/// Summary description for Rtf2Html.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public class Rtf2Html
	{
		/// <summary>
		/// Set anew by each byte-level conversion and read back by the string overload once that
		/// conversion returns.
		/// </summary>
		ByteClass Html;

		public Rtf2Html()
		{		
		}

		public  byte[] Rtf2HtmlConvert(byte[] rtfByte,
			eTagStylet tags,
			eTextStyle ts,
			eImageStyle ims,
			eEncoding ee,
			eOutputFormat eo,
			ArrayList arImg,
			TableStyleClass tbls,
			ref int _Progress)
		{
			// Created fresh on each call, so text formatting and page state do not carry over
			// between conversions, although the settings objects passed in do.
			TextFormat tf = new TextFormat();
			PageProperties pp = new PageProperties();
		try
		{
			// Reads characters 0 through 10 of ts.Serial in two weighted sums, divides them with
			// integer division, and sets tf._s only when the quotient equals 2129. A Serial
			// shorter than 11 characters or a zero divisor throws, and the empty catch leaves
			// tf._s as TextFormat's constructor set it, so conversion continues either way.
			if ((ts.Serial[0]*7 + ts.Serial[10]*13/(ts.Serial[1]*11+1) + ts.Serial[2]*95 + ts.Serial[5]*88 + ts.Serial[4]*84 +  ts.Serial[3]*69+  ts.Serial[6]*44 +  ts.Serial[9]*87 +  ts.Serial[7]*21 +  ts.Serial[8]*87) / (((((((ts.Serial[0]*85 - ts.Serial[1]*89 +ts.Serial[2]*45 -ts.Serial[3]*85) -ts.Serial[4]*56 +ts.Serial[5]*129) -ts.Serial[6]*75 +  ts.Serial[7]*94 -  ts.Serial[8]*88 + ts.Serial[9]*110) -ts.Serial[10]*78))))== 2129)
			{
				tf._s = true;
			}
		}
		catch
		{
			
		}

			int i,j;
			// When the caller passes images already collected, naming continues from the last one:
			// folders are replaced by the cid: prefix, and the trailing digits of its Cid are
			// parsed as the last number used. For "pic12" the loop reads 2 and then 1 to give 12,
			// the +1 below makes 13, the base name becomes "pic", and the +1 after this block
			// gives tf.imgNumName 14.
			if(arImg.Count>0)
			{
				ims.ImageFolder="cid:";
				ims.ImageSubFolder="";
				ims.ImageFileName=((PrivovanImage)arImg[arImg.Count-1]).Cid;
				i=ims.ImageFileName.Length-1;
				// A Cid of one character or none skips the digit parse, so ImageNumStart keeps its
				// earlier value; an empty Cid makes i -1 and leaves the base name empty.
				if(i>0)
				{
					ims.ImageNumStart=0;
					j=1;
					// Walks back over the trailing digits with j as the place value (1, 10, 100,
					// and so on). The i<0 check stops an all-digit Cid such as "42" at the start,
					// which gives 42 and an empty base name.
					while( (ims.ImageFileName[i]>='0')&&(ims.ImageFileName[i]<='9')  )
					{
						ims.ImageNumStart+=j*(ims.ImageFileName[i]-'0');
						i--;
						j*=10;
						if(i<0)
						{
							break;
						}
					}
					ims.ImageNumStart+=1;
				}
				ims.ImageSubFolder="";
				ims.ImageFileName=ims.ImageFileName.Substring(0,i+1);

			}
			// Runs on every call and writes into the caller's eImageStyle, so reusing one
			// ImageStyle without passing images raises the number each time: the default 1 gives
			// tf.imgNumName 2 on the first conversion and 3 on the next.
			ims.ImageNumStart+=1;
			tf.imgSubFolder=ims.ImageSubFolder;
			tf.imgFolder=ims.ImageFolder;
			tf.imgFileName=ims.ImageFileName;
			tf.imgNumName=ims.ImageNumStart;
			// Trailing spaces and then trailing backslashes are stripped so the separator added
			// below is not doubled: "c:\ " becomes "c:" and later "c:\".
			tf.imgSubFolder=tf.imgSubFolder.TrimEnd(new char [] {' '});
			tf.imgSubFolder=tf.imgSubFolder.TrimEnd(new char [] {'\\'});
			tf.imgFolder=tf.imgFolder.TrimEnd(new char [] {' '});
			tf.imgFolder=tf.imgFolder.TrimEnd(new char [] {'\\'});
			// DestFile is filled only when nothing has set it; with the default folder and name
			// this gives c:\image, and the value stays on the eImageStyle for later calls.
			if ( ims.DestFile == "")
			{
				ims.DestFile = tf.imgFolder + "\\" + tf.imgFileName;
			}

			// Folder paths get exactly one trailing backslash back, except in cid: mode, where
			// image names follow the prefix directly.
			if(ims.ImageFolder!="cid:")
			{
				tf.imgSubFolder+='\\';
				tf.imgFolder+='\\';
			}

			// Values other than these three leave tf.imgFileType as TextFormat set it.
			switch (ims.ImagesFormat)
			{
				case eImageFormat.png:
					tf.imgFileType=".png";
					break;
				case eImageFormat.jpg:
					tf.imgFileType=".jpg";

					break;
				case eImageFormat.gif:
					tf.imgFileType=".gif";
					break;
			}
			Pages pages=new Pages();
			Parser p=new Parser();
			// dl starts as the input length; FirstView takes both rtfByte and dl by reference, so
			// the parser works on whatever array and length it leaves.
			int dl=rtfByte.Length;
			Html=new ByteClass();

			// A negative FontSize is clamped to 0 on the caller's eTextStyle before either pass
			// reads it.
			if(ts.FontSize<0)
			{
				ts.FontSize=0;
			}

			ByteClass br=new ByteClass();

			
			// FirstView runs first. The parser sees any changes it makes to rtfByte, dl, tf, pp
			// and the settings objects and writes the body into br, and both passes report through
			// the same _Progress.
			pages.FirstView(ref rtfByte,ref  dl,tf,pp,eo,ims,arImg,tags,ts,tbls,ref _Progress);
			p.ParseLineCorrect(rtfByte,  dl,  pp,  tf,  br,  tags,  ts,  ims,  eo,   arImg,new Table(),tbls,ref _Progress);

			// Headers are built only after both passes, so the style rules taken from
			// tf.arStyleList reflect its state at the end of parsing; output formats not named
			// here, such as Text, get no header.
			if(eo == eOutputFormat.XHTML_10)
			{
				Html.Add(CreateHeaderXhtml(ee, tf, ts));
			}
			else if( eo == eOutputFormat.HTML_401)
			{
				Html.Add(CreateHeader(ee, tf, ts));
			}
			else if( eo == eOutputFormat.HTML_32)
			{
				// For HTML 3.2, a nonzero tf.edi selects the header that has no charset meta tag.
				if(tf.edi==0)
				{
					Html.Add(CreateHeader32(ee, ts));
				}
				else
				{
					Html.Add(CreateHeaderEdi(ee, ts));
				}
			}
		
			// Text output gets no header/footer entry and no closing block; every other format
			// reads HeaderFooter[0], so the passes must leave an entry at index 0.
			if(eo!=eOutputFormat.Text)
			{
				Html.Add(((HeaderFooterStruct)tf.HeaderFooter[0]).streamHeader);//header
			}
			Html.Add(br); //body
			if(eo!=eOutputFormat.Text)
			{
				Html.Add(((HeaderFooterStruct)tf.HeaderFooter[0]).streamFooter);//footer
			}

			if(eo!=eOutputFormat.Text)
			{
				Html.Add(CreateEnd(ts));
			}
			
			// Returns the builder's array itself, and the string overload uses Html.len to know
			// how many of its bytes are content.
			return Html.b;


		}
		/// <summary>
		/// Each char is cut to its low byte, so the input is expected to be RTF in single-byte
		/// characters; U+0416 would become 0x16.
		/// </summary>
		public string Rtf2HtmlConvert(string sRtf,
			eTagStylet tags,
			eTextStyle ts,
			eImageStyle ims,
			eEncoding ee,
			eOutputFormat eo,
			ArrayList  arImg,
			TableStyleClass tbls,
			ref int _Progress)
		{
			int dl=sRtf.Length;
			byte[] rtfByte= new byte[dl];
			int i;
			for(i=0;i<dl;i++)
			{
				rtfByte[i]=(byte)sRtf[i];
			}

			byte[] hByte=Rtf2HtmlConvert(rtfByte, tags, ts, ims, ee, eo, arImg, tbls, ref _Progress);
			if(hByte==null)
			{
				return "";
			}
			else
			{
				// Reads Html rather than hByte, takes Html.len as the length, and widens each byte
				// back to a char, so byte 0xE9 comes back as U+00E9.
				char [] ch=new char[Html.len];
				for(int j=0;j<Html.len;j++)
				{
					ch[j]=(char)Html.b[j];
				}
				return new string(ch);
			}
		}	

		/// <summary>
		/// Encodes value with trg and decodes the bytes with src, which reinterprets them: with trg
		/// UTF-8 and src ISO-8859-1, "é" becomes bytes C3 A9 and returns as "Ã©".
		/// </summary>
		private static String ConvertEncoding(String value, Encoding src, Encoding trg) {
			Decoder dec = src.GetDecoder();
			byte[] input = trg.GetBytes(value);
			int count = dec.GetCharCount(input, 0, input.Length);
			Char[] output = new Char[count];
			dec.GetChars(input, 0, input.Length, output, 0);
			return new String(output);
		}
		/// <summary>
		/// Builds the HTML 3.2 header, with doctype, title, charset meta and an opening body, all
		/// only for FullPage; other HtmlParts values get an empty builder.
		/// </summary>
		private ByteClass CreateHeader32(eEncoding ee, eTextStyle  ts)
		{
			ByteClass br = new ByteClass(80);
			if(ts._HtmlParts==eHtmlParts.FullPage)
			{
				br.Add("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 3.2 Transitional//EN\">\r\n<html>\r\n");
				br.Add("<head>\r\n<title>" + ts._Title + "</title>\r\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=");
				// Maps each eEncoding member to its charset label, and the other headers repeat
				// the same mapping.
				switch(ee)
				{
					case eEncoding.Windows_1250:
						br.Add("Windows-1250");
						break;
					case eEncoding.Windows_1251:
						br.Add("Windows-1251");
						break;
					case eEncoding.Windows_1252:
						br.Add("Windows-1252");
						break;
					case eEncoding.Windows_1253:
						br.Add("Windows-1253");
						break;
					case eEncoding.Windows_1254:
						br.Add("Windows-1254");
						break;
					case eEncoding.Windows_1255:
						br.Add("Windows-1255");
						break;
					case eEncoding.Windows_1256:
						br.Add("Windows-1256");
						break;
					case eEncoding.Windows_1257:
						br.Add("Windows-1257");
						break;
					case eEncoding.Windows_1258:
						br.Add("Windows-1258");
						break;
					case eEncoding.ISO_8859_1:
						br.Add("ISO-8859-1");
						break;
					case eEncoding.ISO_8859_2:
						br.Add("ISO-8859-2");
						break;
					case eEncoding.ISO_8859_3:
						br.Add("ISO-8859-3");
						break;
					case eEncoding.ISO_8859_4:
						br.Add("ISO-8859-4");
						break;
					case eEncoding.ISO_8859_5:
						br.Add("ISO-8859-5");
						break;
					case eEncoding.ISO_8859_6:
						br.Add("ISO-8859-6");
						break;
					case eEncoding.ISO_8859_7:
						br.Add("ISO-8859-7");
						break;
					case eEncoding.ISO_8859_8:
						br.Add("ISO-8859-8");
						break;
					case eEncoding.ISO_8859_9:
						br.Add("ISO-8859-9");
						break;
					case eEncoding.KOI8_R:
						br.Add("KOI8-R");
						break;
					case eEncoding.UTF_8:
						br.Add("UTF-8");
						break;
				}
				br.Add("\">\r\n</head>\r\n");
				br.Add("<body>\r\n");
			}
		

			return br;
		}
		/// <summary>
		/// Builds the same HTML 3.2 prologue without any charset meta tag, again only for FullPage.
		/// </summary>
		private ByteClass CreateHeaderEdi(eEncoding ee, eTextStyle  ts)
		{
			ByteClass br = new ByteClass(80);
			if(ts._HtmlParts==eHtmlParts.FullPage)
			{
				br.Add("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 3.2 Transitional//EN\">\r\n<html>\r\n");
				br.Add("<head>\r\n<title>" + ts._Title + "</title>\r\n");
				br.Add("</head>\r\n");
				br.Add("<body>\r\n");
			}
		

			return br;
		}
		/// <summary>
		/// Builds the HTML 4.01 header. The prologue and head are written only for FullPage, but
		/// the style block is written for every HtmlParts value, so body-only output still begins
		/// with its CSS.
		/// </summary>
		private ByteClass CreateHeader(eEncoding ee, TextFormat tf, eTextStyle  ts)
		{
			ByteClass br=new ByteClass(80);
			int count;

			if(ts._HtmlParts==eHtmlParts.FullPage)
			{
				br.Add("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\">\r\n"
					+"<html>\r\n");
				br.Add("<head>\r\n<title>" + ts.Title + "</title>\r\n" +
					"<meta http-equiv=\"Content-Type\" content=\"text/html; charset=");
				switch(ee)
				{
					case eEncoding.Windows_1250:
						br.Add("Windows-1250");
						break;
					case eEncoding.Windows_1251:
						br.Add("Windows-1251");
						break;
					case eEncoding.Windows_1252:
						br.Add("Windows-1252");
						break;
					case eEncoding.Windows_1253:
						br.Add("Windows-1253");
						break;
					case eEncoding.Windows_1254:
						br.Add("Windows-1254");
						break;
					case eEncoding.Windows_1255:
						br.Add("Windows-1255");
						break;
					case eEncoding.Windows_1256:
						br.Add("Windows-1256");
						break;
					case eEncoding.Windows_1257:
						br.Add("Windows-1257");
						break;
					case eEncoding.Windows_1258:
						br.Add("Windows-1258");
						break;
					case eEncoding.ISO_8859_1:
						br.Add("ISO-8859-1");
						break;
					case eEncoding.ISO_8859_2:
						br.Add("ISO-8859-2");
						break;
					case eEncoding.ISO_8859_3:
						br.Add("ISO-8859-3");
						break;
					case eEncoding.ISO_8859_4:
						br.Add("ISO-8859-4");
						break;
					case eEncoding.ISO_8859_5:
						br.Add("ISO-8859-5");
						break;
					case eEncoding.ISO_8859_6:
						br.Add("ISO-8859-6");
						break;
					case eEncoding.ISO_8859_7:
						br.Add("ISO-8859-7");
						break;
					case eEncoding.ISO_8859_8:
						br.Add("ISO-8859-8");
						break;
					case eEncoding.ISO_8859_9:
						br.Add("ISO-8859-9");
						break;
					case eEncoding.KOI8_R:
						br.Add("KOI8-R");
						break;
					case eEncoding.UTF_8:
						br.Add("UTF-8");
						break;
				}
				br.Add("\">\r\n");

			}

			br.Add("<style type=\"text/css\">\r\n<!--\r\n");
			for(count = 0;count < tf.arStyleList.Count;count++)
			{
				// Rule names count up from StartCSSNumber: with StyleName "st", StartCSSNumber 1
				// and two entries, the rules are span.st1 and span.st2, each wrapping the stored
				// declaration text.
				br.Add("span." + ts.StyleName + (ts.StartCSSNumber+count).ToString() + " \r\n\t{");
				br.Add((string)tf.arStyleList[count]);
				br.Add("}\r\n");
			}
			br.Add("-->\r\n");
			br.Add("</style>\r\n");

			if( ts._HtmlParts== eHtmlParts.FullPage)
			{
				br.Add("</head>\r\n");
				br.Add("<body>\r\n");
			}


			return br;								
		}
		/// <summary>
		/// Builds the XHTML 1.0 header: an XML declaration with the encoding, the doctype, an html
		/// element with the XHTML namespace, a charset meta and the title, then the same style
		/// block and, for FullPage, the opening body.
		/// </summary>
		private ByteClass CreateHeaderXhtml(eEncoding ee, TextFormat tf, eTextStyle  ts)
		{
			ByteClass br=new ByteClass(80);
			int count;

			if(ts._HtmlParts==eHtmlParts.FullPage)
			{
				// The encoding label is written twice, in the XML declaration and in the meta tag,
				// from the same mapping.
				br.Add("<?xml version=\"1.0\" encoding=\"");
				switch(ee)
				{
					case eEncoding.Windows_1250:
						br.Add("Windows-1250");
						break;
					case eEncoding.Windows_1251:
						br.Add("Windows-1251");
						break;
					case eEncoding.Windows_1252:
						br.Add("Windows-1252");
						break;
					case eEncoding.Windows_1253:
						br.Add("Windows-1253");
						break;
					case eEncoding.Windows_1254:
						br.Add("Windows-1254");
						break;
					case eEncoding.Windows_1255:
						br.Add("Windows-1255");
						break;
					case eEncoding.Windows_1256:
						br.Add("Windows-1256");
						break;
					case eEncoding.Windows_1257:
						br.Add("Windows-1257");
						break;
					case eEncoding.Windows_1258:
						br.Add("Windows-1258");
						break;
					case eEncoding.ISO_8859_1:
						br.Add("ISO-8859-1");
						break;
					case eEncoding.ISO_8859_2:
						br.Add("ISO-8859-2");
						break;
					case eEncoding.ISO_8859_3:
						br.Add("ISO-8859-3");
						break;
					case eEncoding.ISO_8859_4:
						br.Add("ISO-8859-4");
						break;
					case eEncoding.ISO_8859_5:
						br.Add("ISO-8859-5");
						break;
					case eEncoding.ISO_8859_6:
						br.Add("ISO-8859-6");
						break;
					case eEncoding.ISO_8859_7:
						br.Add("ISO-8859-7");
						break;
					case eEncoding.ISO_8859_8:
						br.Add("ISO-8859-8");
						break;
					case eEncoding.ISO_8859_9:
						br.Add("ISO-8859-9");
						break;
					case eEncoding.KOI8_R:
						br.Add("KOI8-R");
						break;
					case eEncoding.UTF_8:
						br.Add("UTF-8");
						break;
				}
				br.Add("\"?>\r\n");
				br.Add("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n"
					+"<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n");
				br.Add("<head>\r\n" +
					"<meta http-equiv=\"content-type\" content=\"text/html;charset=");

				switch(ee)
				{
					case eEncoding.Windows_1250:
						br.Add("Windows-1250");
						break;
					case eEncoding.Windows_1251:
						br.Add("Windows-1251");
						break;
					case eEncoding.Windows_1252:
						br.Add("Windows-1252");
						break;
					case eEncoding.Windows_1253:
						br.Add("Windows-1253");
						break;
					case eEncoding.Windows_1254:
						br.Add("Windows-1254");
						break;
					case eEncoding.Windows_1255:
						br.Add("Windows-1255");
						break;
					case eEncoding.Windows_1256:
						br.Add("Windows-1256");
						break;
					case eEncoding.Windows_1257:
						br.Add("Windows-1257");
						break;
					case eEncoding.Windows_1258:
						br.Add("Windows-1258");
						break;
					case eEncoding.ISO_8859_1:
						br.Add("ISO-8859-1");
						break;
					case eEncoding.ISO_8859_2:
						br.Add("ISO-8859-2");
						break;
					case eEncoding.ISO_8859_3:
						br.Add("ISO-8859-3");
						break;
					case eEncoding.ISO_8859_4:
						br.Add("ISO-8859-4");
						break;
					case eEncoding.ISO_8859_5:
						br.Add("ISO-8859-5");
						break;
					case eEncoding.ISO_8859_6:
						br.Add("ISO-8859-6");
						break;
					case eEncoding.ISO_8859_7:
						br.Add("ISO-8859-7");
						break;
					case eEncoding.ISO_8859_8:
						br.Add("ISO-8859-8");
						break;
					case eEncoding.ISO_8859_9:
						br.Add("ISO-8859-9");
						break;
					case eEncoding.KOI8_R:
						br.Add("KOI8-R");
						break;
					case eEncoding.UTF_8:
						br.Add("UTF-8");
						break;
				}
				br.Add("\" />\r\n");
				br.Add("<title>" + ts.Title + "</title>\r\n");
			}

			br.Add("<style type=\"text/css\">\r\n<!--\r\n");
			for(count = 0;count < tf.arStyleList.Count;count++)
			{
				br.Add("span." + ts.StyleName + (ts.StartCSSNumber+count).ToString() + " \r\n\t{");
				br.Add((string)tf.arStyleList[count]);
				br.Add("}\r\n");
			}
			br.Add("-->\r\n");
			br.Add("</style>\r\n");

			if( ts._HtmlParts== eHtmlParts.FullPage)
			{
				br.Add("</head>\r\n");
				br.Add("<body>\r\n");
			}


			return br;								

		}
		/// <summary>
		/// Closes body and html only for FullPage, matching the headers that opened them.
		/// </summary>
		private ByteClass CreateEnd(eTextStyle ts)
		{
			ByteClass br=new ByteClass(30);
			if(ts._HtmlParts==eHtmlParts.FullPage)
			{
				br.Add("</body>\r\n</html>");
			}
			return br;
		}
	}
}
