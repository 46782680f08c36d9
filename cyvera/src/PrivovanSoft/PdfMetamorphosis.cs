/*
 * Converts RTF or plain text to PDF, converts HTML to PDF through a shared Converter, and splits
 * or merges existing PDFs page by page. Public methods take input from a string, a byte array, a
 * file or an http URL. HTML goes through the converter first, and its output then goes to a new
 * PDFMeta, which writes the header, page tree, objects, cross-reference table, trailer and end
 * marker. The eTextStyle, ePageStyle and eHtmlOptions objects live on the facade and are passed
 * into every conversion; ePageSize also writes its size choice into the same Converter the HTML
 * methods use. Most failures are caught, stored for ErrorTrace, and reported as a numeric code or
 * an empty string.
 */
using cyvera;
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
namespace PrivovanSoft
{
	/// <summary>
	/// Facade whose settings persist across calls, because the style objects and the Converter are
	/// fields reused by every conversion.
	/// </summary>
	public class PdfMetamorphosis	
	{
		public PdfMetamorphosis()
		{
			// The Converter must exist before ePageStyle, since ePageStyle's page size keeps it
			// and writes each size choice into it.
			h = new Converter();
			_HtmlOptions = new eHtmlOptions();
			_TextStyle = new eTextStyle();
			_PageStyle = new ePageStyle(h);
			// Default value passed as the note argument to every RTF conversion until SetSerial or
			// the Serial setter replaces it.
			Serial = "000000000000";
		}
		/// <summary>
		/// Last caught exception. It is only ever assigned and never cleared, so after a successful
		/// call ErrorTrace can still show an earlier failure.
		/// </summary>
		private System.Exception Except;
		private Converter h;
		//PageStyle..............................................
		private ePageStyle _PageStyle;
		public ePageStyle PageStyle
		{
			set
			{
				_PageStyle = value;
			}
			get
			{
				return _PageStyle;
			}
		}
		//TextStyle.............................................
		private eTextStyle _TextStyle;
		public eTextStyle TextStyle
		{
			set
			{
				_TextStyle = value;
			}
			get
			{
				return _TextStyle;
			}
		}

		//HtmlOptions.............................................
		private eHtmlOptions _HtmlOptions;
		public eHtmlOptions HtmlOptions
		{
			set
			{
				_HtmlOptions = value;
			}
			get
			{
				return _HtmlOptions;
			}
		}
		//Serial...........................................

		private string _Serial;
		/// <summary>
		/// Same effect as the Serial setter; the value has no public getter and is read only by the
		/// RTF conversion calls.
		/// </summary>
		public void SetSerial(string s)
		{
			Serial = s;
		}
		public string Serial
		{
			set
			{
				_Serial = value;
			}
		}
		//......................................................
		public Exception ErrorTrace
		{get{return Except;}	}

		/// <summary>
		/// Keeps only the low 8 bits of each char: 'é' (233) stays 233, but a char of 256 or more
		/// loses its high byte.
		/// </summary>
		private byte[] StringToByte(string inputString)
		{
			int len = inputString.Length;
			byte[] b = new byte[len];
			int i;

			for (i=0 ; i < len ; i++) 
			{
				b[i] = (byte)inputString[i];
			}
			return b;
		}

		// returns 0 - if all is correct, 1 - if you want to write null array, 2- exception.
		private int WriteToFile(string fileName, byte[] arByte)
		{	
			try	
			{
				if(arByte == null)
				{return 1;}

				// OpenWrite does not truncate, so without the delete a shorter new output would
				// leave trailing bytes of the old file.
				File.Delete(fileName);

				using (FileStream fs = File.OpenWrite(fileName))
					fs.Write(arByte, 0, arByte.Length);
			}
			catch (Exception e) 
			{
				Except = e;
				return 2;
			}

			return 0;
		}

		// returns 0 - if all is correct, 1 - if you want to write null array, 2- exception, 3 - if a empty_line
		private int WriteToFile(string fileName, string str)
		{	
			try	
			{
				if(str == null)
				{return 1;}
				// Code 3 returns before the delete, so an empty result leaves any existing file
				// untouched.
				if(str == "")
				{return 3;}
				byte[] b = StringToByte(str);
				File.Delete(fileName);
				using (FileStream fs = File.OpenWrite(fileName))
					fs.Write(b, 0, b.Length);
			}
			catch (Exception e) 
			{
				Except = e;
				return 2;
			}
			return 0;
		}

		public byte[] RtfToPdfConvertString(byte[] inputArrayByte)
		{
			// Each call builds a new PDFMeta, so cross-reference and catalog state never carries
			// over from an earlier conversion.
			PDFMeta Pdf = new PDFMeta(PageStyle);

			return Pdf.RTFtoPDF(inputArrayByte, TextStyle, PageStyle,  _Serial);
		}
		
		public string RtfToPdfConvertString(string inputString)
		{
			PDFMeta Pdf = new PDFMeta(PageStyle);
			return Pdf.RTFtoPDF(inputString, TextStyle, PageStyle,  _Serial);
		}

		/// <summary>
		/// Returns WriteToFile's 0, 1 or 2, or 3 when conversion throws.
		/// </summary>
		public int RtfToPdfConvertStringToFile(string inputString, string outputFileName)
		{
			try
			{
				PDFMeta Pdf = new PDFMeta(PageStyle);
				byte[] b = Pdf.RTFtoPDF(StringToByte(inputString), TextStyle, PageStyle, _Serial);
				return WriteToFile(outputFileName, b);
			}
			catch(Exception e)
			{
				Except = e;
				return 3;
			}
		}

		/// <summary>
		/// Returns "" both when the file can't be read and when conversion fails; ErrorTrace tells
		/// the two apart.
		/// </summary>
		public string RtfToPdfConvertFileToString(string inputFileName)
		{
			string s = "";
			try
			{
				FileInfo fi = new System.IO.FileInfo(inputFileName);
				// Latin-1 gives each byte the char of the same value, so raw bytes above 127 reach
				// the converter unchanged.
				using (StreamReader sr = new StreamReader(fi.FullName, System.Text.Encoding.GetEncoding(28591)))
					s = sr.ReadToEnd();
			}
			catch (Exception e) 
			{
				Except = e;
				return "";
			}
			try
			{
				PDFMeta Pdf = new PDFMeta(PageStyle);
				return Pdf.RTFtoPDF(s, TextStyle,PageStyle,  _Serial);
			}
			catch (Exception e) 
			{
				Except = e;
				return "";
			}

		}

		/// <summary>
		/// Returns 1 on a read failure, 3 if conversion throws, otherwise WriteToFile's 0, 1 or 2,
		/// so 1 can mean either an unreadable input or a null result.
		/// </summary>
		public int RtfToPdfConvertFile(string inputFileName, string outputFileName)
		{
			string s = "";
			try
			{
				FileInfo fi = new FileInfo(inputFileName);
				// Latin-1 gives each byte the char of the same value, so raw bytes above 127 reach
				// the converter unchanged.
				using (StreamReader sr = new StreamReader(fi.FullName, System.Text.Encoding.GetEncoding(28591)))
					s = sr.ReadToEnd();
			}
			catch (Exception e) 
			{
				Except = e;
				return 1;
			}
			try
			{
				PDFMeta Pdf = new PDFMeta(PageStyle);
				return WriteToFile(outputFileName, Pdf.RTFtoPDF(StringToByte(s), TextStyle,PageStyle,  _Serial));
			}
			catch (Exception e)
			{
				Except = e;
				return 3;
			}
		}

		/// <summary>
		/// Returns 2 if the output folder can't be created and 1 if the source won't load;
		/// exceptions inside the page loop are not caught.
		/// </summary>
		public int PdfSplit(string SourceFile, string OutputPath)
		{
			DirectoryInfo di = new DirectoryInfo(OutputPath);
			if(!di.Exists)
			{
				try
				{
					di.Create();
				}
				catch(Exception e)
				{
					Except = e;
					return 2;
				}
			}
			ProjectPart project = new ProjectPart();
			try
			{
				project.Load(SourceFile);
			}
			catch(Exception e)
			{
				Except = e;
				return 1;
			}
			// Writes one output file per entry of project.Pages, each holding that single page.
			int[] pages = project.Pages;
			foreach(int i in pages)
			{
				string FileName = Path.GetFileName(project.path);
				// Page index 0 of "report.pdf" becomes "report-00001.pdf". Names are one-based and
				// padded to five digits, and take the place of the extension, whatever it is.
				FileName = Path.GetFileNameWithoutExtension(FileName) + "-" + (i+1).ToString("00000") + ".pdf";
				// The folder and file name are joined with a backslash. An existing file is
				// overwritten from its start and cut to the new length.
				PdfSplitterMerger pdfWrt = new PdfSplitterMerger(File.Create(OutputPath + @"\"  + FileName));
				// Each page reopens the source and gets its own writer and output file.
				pdfWrt.Add(File.OpenRead(project.path), new int[]{i});
				pdfWrt.Finish();
			}
			return 0;
		}

		/// <summary>
		/// Returns 1 on the first source that fails to load and 0 otherwise; sources are appended
		/// in array order with all their pages.
		/// </summary>
		public int PdfMerge(string[] Files, string DestFile)
		{
			// DestFile is created, or cut to zero length, before any source is loaded; on a failed
			// load the stream is closed and 1 is returned.
			System.IO.Stream myOutputStream = new FileStream(DestFile, FileMode.Create, FileAccess.Write);
			PdfSplitterMerger pdfMerge = new PdfSplitterMerger(myOutputStream);
			foreach(string f in Files)
			{
				ProjectPart source = new ProjectPart();
				try
				{
					source.Load(f);
				}
				catch(Exception e)
				{
					Except = e;
					myOutputStream.Close();
					return 1;
				}
				pdfMerge.Add(File.OpenRead(source.path), source.Pages);
			}
			pdfMerge.Finish();
			return 0;
		}
		/// <summary>
		/// Any failure in the request or the read is swallowed and gives "", which the caller then
		/// converts as empty HTML.
		/// </summary>
		private string DownloadFile(string url)
		{
			string HTML = "";
			System.IO.Stream stream = null;
			WebResponse objResponse = null;
			HttpWebRequest lObjRequest = null;

			try
			{
				//Get our response stream
				lObjRequest  = (HttpWebRequest) WebRequest.Create(url);
				objResponse = lObjRequest.GetResponse();

				stream = objResponse.GetResponseStream();
				StreamReader sr = new StreamReader(stream);
				HTML = sr.ReadToEnd();
				sr.Close();
				objResponse.Close();

			}	
			catch
			{ }
			return HTML;
		}

		public int HtmlToPdfConvertFile(string inputFileName, string outputFileName)
		{
			string s = "";
			try
			{
				bool downloaded = false;
				if(inputFileName[0]=='h' || inputFileName[0]=='H')
					if(inputFileName[1]=='t' || inputFileName[1]=='T')
						if(inputFileName[2]=='t' || inputFileName[2]=='T')
							if(inputFileName[3]=='p' || inputFileName[3]=='P')
								if(inputFileName[4]==':' && inputFileName[5]=='/' && inputFileName[6]=='/')
								{
									s = DownloadFile(inputFileName);
									downloaded = true;
								}
				if(!downloaded)
				{
					FileInfo fi = new FileInfo(inputFileName);
					using (StreamReader sr = fi.OpenText())
						s = sr.ReadToEnd();
				}
			}
			catch (Exception e) 
			{
				Except = e;
				return 1;
			}
			try
			{
				// These settings are written into the shared Converter on every call, so they
				// override what an earlier call left there.
				h.PageHeader = HtmlOptions.Header;
				h.PageFooter = HtmlOptions.Footer;
				// Orientation is copied only for Landscape or Portrait; on any other value the
				// Converter keeps its previous orientation.
				if(PageStyle.PageOrientation.PageOrientation == (int)ePageOrientation.Landscape)
				{
					h.PageOrientation = ePageOrientation.Landscape;
				}
				if(PageStyle.PageOrientation.PageOrientation == (int)ePageOrientation.Portrait)
				{
					h.PageOrientation = ePageOrientation.Portrait;
				}
				// With no ImageFolder set, the input file's own folder is used as the base path;
				// for a URL input this is the directory part of the URL text.
				if(HtmlOptions.ImageFolder == "")
					h.HtmlPath = Path.GetDirectoryName(inputFileName);
				else
					h.HtmlPath = HtmlOptions.ImageFolder;
				// The Converter gets this fixed serial on each call, independent of the Serial
				// property.
				h.Serial = "10000788869";

				// The converter's output is passed on as RTF or text input, and RTFtoPDF then
				// picks the format by checking for a "{\rtf" prefix.
				s = h.ConvertString(s);
				return WriteToFile(outputFileName, RtfToPdfConvertString(s));
			}
			catch (Exception e)
			{
				Except = e;
				return 3;
			}
		}

		/// <summary>
		/// Same steps as HtmlToPdfConvertFile, but returns the PDF as a string, with "" for any
		/// failure.
		/// </summary>
		public string HtmlToPdfConvertFileToString(string inputFileName)
		{
			string s = "";
			try
			{
				bool downloaded = false;
				if(inputFileName[0]=='h' || inputFileName[0]=='H')
					if(inputFileName[1]=='t' || inputFileName[1]=='T')
						if(inputFileName[2]=='t' || inputFileName[2]=='T')
							if(inputFileName[3]=='p' || inputFileName[3]=='P')
								if(inputFileName[4]==':' && inputFileName[5]=='/' && inputFileName[6]=='/')
								{
									s = DownloadFile(inputFileName);
									downloaded = true;
								}

				if(!downloaded)
				{
					FileInfo fi = new FileInfo(inputFileName);
					using (StreamReader sr = fi.OpenText())
						s = sr.ReadToEnd();
				}
			}
			catch (Exception e) 
			{
				Except = e;
				return "";
			}
			try
			{
				h.PageHeader = HtmlOptions.Header;
				h.PageFooter = HtmlOptions.Footer;
				if(PageStyle.PageOrientation.PageOrientation == (int)ePageOrientation.Landscape)
				{
					h.PageOrientation = ePageOrientation.Landscape;
				}
				if(PageStyle.PageOrientation.PageOrientation == (int)ePageOrientation.Portrait)
				{
					h.PageOrientation = ePageOrientation.Portrait;
				}
				if(HtmlOptions.ImageFolder == "")
					h.HtmlPath = Path.GetDirectoryName(inputFileName);
				else
					h.HtmlPath = HtmlOptions.ImageFolder;
				h.Serial = "10000788869";
				s = h.ConvertString(s);
				return RtfToPdfConvertString(s);
			}
			catch (Exception e)
			{
				Except = e;
				return "";
			}
		}

		/// <summary>
		/// Unlike the file-based methods, this one takes HtmlPath straight from ImageFolder, which
		/// is "" unless set.
		/// </summary>
		public string HtmlToPdfConvertString(string inputString)
		{
			try
			{
				h.PageHeader = HtmlOptions.Header;
				h.PageFooter = HtmlOptions.Footer;
				if(PageStyle.PageOrientation.PageOrientation == (int)ePageOrientation.Landscape)
				{
					h.PageOrientation = ePageOrientation.Landscape;
				}
				if(PageStyle.PageOrientation.PageOrientation == (int)ePageOrientation.Portrait)
				{
					h.PageOrientation = ePageOrientation.Portrait;
				}
				h.HtmlPath = HtmlOptions.ImageFolder;
				h.Serial = "10000788869";
				inputString = h.ConvertString(inputString);

				return RtfToPdfConvertString(inputString);
			}
			catch (Exception e)
			{
				Except = e;
				return "";
			}		
		}

		/// <summary>
		/// Returns 3 when conversion throws; otherwise WriteToFile's codes, with 3 also for an
		/// empty PDF string.
		/// </summary>
		public int HtmlToPdfConvertStringToFile(string inputString, string outputFileName)
		{
			try
			{
				h.PageHeader = HtmlOptions.Header;
				h.PageFooter = HtmlOptions.Footer;
				if(PageStyle.PageOrientation.PageOrientation == (int)ePageOrientation.Landscape)
				{
					h.PageOrientation = ePageOrientation.Landscape;
				}
				if(PageStyle.PageOrientation.PageOrientation == (int)ePageOrientation.Portrait)
				{
					h.PageOrientation = ePageOrientation.Portrait;
				}
				h.HtmlPath = HtmlOptions.ImageFolder;
				h.Serial = "10000788869";
				inputString = h.ConvertString(inputString);
				return WriteToFile(outputFileName, RtfToPdfConvertString(inputString));
			}
			catch (Exception e)
			{
				Except = e;
				return 3;
			}		

		}

	}
}


/// <summary>
/// Text settings passed into each RTF conversion. RTFtoPDF overwrites InputFormat and clamps
/// FontSize, so calling a conversion changes this object.
/// </summary>
public class eTextStyle
{
	public eTextStyle()
	{
		_InputFormat = new eInputFormat();
		_TextAligment = new eTextAlignment();
		// 0 is the default size; RTFtoPDF raises negative sizes to 0.
		_FontSize = 0;
		_FontColor = new eFontColor();
		_FontFace = new eFontFace();
	}

	private eTextAlignment _TextAligment;
	public eTextAlignment TextAligment
	{
		set
		{
			_TextAligment = value;
		}
		get
		{
			return _TextAligment;
		}
	}

	private string _Header = "";
	public string Header
	{
		set
		{
			_Header = value;
		}
		get
		{
			return _Header;
		}
	}

	private string _Footer = "";
	public string Footer
	{
		set
		{
			_Footer = value;
		}
		get
		{
			return _Footer;
		}
	}

	private int _FontSize;
	public int FontSize
	{
		set
		{
			_FontSize = value;
		}
		get
		{
			return _FontSize;
		}
	}
      
	private eInputFormat _InputFormat;
	public eInputFormat InputFormat
	{
		set
		{
			_InputFormat = value;
		}
		get
		{
			return _InputFormat;
		}
	}

	private eFontColor _FontColor;
	public eFontColor FontColor
	{
		set
		{
			_FontColor = value;
		}
		get
		{
			return _FontColor;
		}
	}

	private eFontFace _FontFace;
	public eFontFace FontFace
	{
		set
		{
			_FontFace = value;
		}
		get
		{
			return _FontFace;
		}
	}
	//Color........................................................................................

	public class eFontColor
	{
		internal int r;
		internal int g;
		internal int b;
		/// <summary>
		/// -1 in all three channels marks automatic colour; SetRGB stores values as given, with no
		/// range check.
		/// </summary>
		public eFontColor(){r = -1;g = -1;b = -1;}
		public void SetRGB(int R, int G, int B){r = R;g = G;b = B;}
		public void GetRGB(ref int R, ref int G, ref int B){R = r;G = g;B = b;}
		public void Auto(){r = -1; g = -1; b = -1;}
	}
	
	//InputFormat...............................................................................
	public class eInputFormat
	{
		/// <summary>
		/// 0 auto, 1 RTF, 2 text. RTFtoPDF always sets 1 or 2 from the input's first bytes, so a
		/// caller's choice does not survive a conversion.
		/// </summary>
		internal int InputFormat;
		public eInputFormat(){InputFormat = 0;}
		public int GetFormatNum(){return InputFormat;}
		public void Auto(){InputFormat = 0;}
		public void Rtf(){InputFormat = 1;}
		public void Text(){InputFormat = 2;}
	}
	
	//FontFace................................................................
	public class eFontFace
	{
		/// <summary>
		/// -1 is automatic. Base faces are 1, 2 and 3; the digit repeated twice is bold, three
		/// times oblique or italic, four times both (Helvetica bold is 22, Times bold italic is
		/// 3333).
		/// </summary>
		internal int FontFace;
		public eFontFace(){FontFace = -1;}
		public int GetFontNum(){return FontFace;}
		public void Auto(){FontFace = -1;}
		public void Courier(){FontFace = 1;}
		public void Helvetica(){FontFace = 2;}
		public void TimesNewRoman(){FontFace = 3;}
		public void CourierBoldOblique(){FontFace = 1111;}
		public void CourierBold(){FontFace = 11;}
		public void CourierOblique(){FontFace = 111;}
		public void HelveticaBoldOblique(){FontFace = 2222;}
		public void HelveticaBold(){FontFace = 22;}
		public void HelveticaOblique(){FontFace = 222;}
		public void TimesBoldItalic(){FontFace = 3333;}
		public void TimesBold(){FontFace = 33;}
		public void TimesItalic(){FontFace = 333;}
		public void Symbol(){FontFace = 9;}
		public void ZapfDingbats(){FontFace = 99;}
	}
	
	//Alignment..........................................................
	public class eTextAlignment
	{
		/// <summary>
		/// -1 automatic; 1 left, 2 center, 3 right, 4 justify.
		/// </summary>
		internal int TextAlignment;
		public eTextAlignment(){TextAlignment = -1;}
		public int GetAlignmentNum(){return TextAlignment;}
		public void Auto(){TextAlignment = -1;}
		public void Left(){TextAlignment = 1;}
		public void Center(){TextAlignment = 2;}
		public void Rigth(){TextAlignment = 3;}
		public void Justify(){TextAlignment = 4;}
	}
}

//PageStyle................................................................................................
public class ePageStyle
{
	/// <summary>
	/// The Converter passed in is shared with ePageSize, so page size choices reach the HTML
	/// converter at once.
	/// </summary>
	public ePageStyle(Converter h)
	{
		_PageNum = "";
		_PageOrientation = new ePageOrientation();
		_PageSize = new ePageSize(h);
		_PageMarginLeft = new ePageMargin();
		_PageMarginRigth = new ePageMargin();
		_PageMarginTop = new ePageMargin();
		_PageMarginBottom = new ePageMargin();
	}


	private ePageSize _PageSize;
	public ePageSize PageSize
	{
		set
		{
			_PageSize = value;
		}
		get
		{
			return _PageSize;
		}
	}

	private ePageOrientation _PageOrientation;
	public ePageOrientation PageOrientation
	{
		set
		{
			_PageOrientation = value;
		}
		get
		{
			return _PageOrientation;
		}
	}
	private ePageMargin _PageMarginLeft;
	public ePageMargin PageMarginLeft
	{
		set
		{
			_PageMarginLeft = value;
		}
		get
		{
			return _PageMarginLeft;
		}
	}

	private ePageMargin _PageMarginRigth;
	public ePageMargin PageMarginRigth
	{
		set
		{
			_PageMarginRigth = value;
		}
		get
		{
			return _PageMarginRigth;
		}
	}

	private ePageMargin _PageMarginTop;
	public ePageMargin PageMarginTop
	{
		set
		{
			_PageMarginTop = value;
		}
		get
		{
			return _PageMarginTop;
		}
	}

	private ePageMargin _PageMarginBottom;
	public ePageMargin PageMarginBottom
	{
		set
		{
			_PageMarginBottom = value;
		}
		get
		{
			return _PageMarginBottom;
		}
	}

	private string _PageNum;
	public string PageNumFormat
	{
		set
		{
			_PageNum = value;
		}
		get
		{
			return _PageNum;
		}
	}

	/// <summary>
	/// Width and height are -1 until a size is chosen; each setter multiplies by piInMm, and inch
	/// setters also by mmInInch.
	/// </summary>
	public class ePageSize
	{
		private Converter _h;
		public ePageSize(Converter h)
		{
			_h = h;
			PageWidth = -1;
			PageHeight = -1;
			piInMm = 2.835f;
			mmInInch = 25.4f;
		}
		private float piInMm;
		private float mmInInch;
		internal float PageWidth;
		internal float PageHeight;

		public void GetSize(ref float W, ref float H)
		{
			W = PageWidth;
			H = PageHeight;
		}

		public void Widthmm(float valuePageWidth)
		{
			// 100 mm gives 100 × 2.835 = 283.5.
			PageWidth = (valuePageWidth * piInMm);
		}

		public void WidthInch(float valuePageWidth)
		{
			// 1 inch gives 1 × 2.835 × 25.4 ≈ 72.01.
			PageWidth = (valuePageWidth * piInMm * mmInInch);
		}

		public void Heightmm(float valuePageHeigth)
		{
			PageHeight = (valuePageHeigth * piInMm);
		}

		public void HeightInch(float valuePageHeigth)
		{
			PageHeight = (valuePageHeigth * piInMm * mmInInch);
		}

		/// <summary>
		/// Resets both dimensions to -1 and sets the Converter to Letter.
		/// </summary>
		public void Auto()
		{
			PageWidth = -1;
			PageHeight = -1;
			_h.PageSize = cyvera.ePageSize.Letter;
		}

		public void A3()
		{
			// A3 gives 297 × 2.835 ≈ 842.0 by 420 × 2.835 = 1190.7.
			PageWidth = (297 * piInMm);
			PageHeight = (420 * piInMm);
			_h.PageSize = cyvera.ePageSize.A3;
		}

		public void A4()
		{
			PageWidth = (210 * piInMm);
			PageHeight = (297 * piInMm);
			_h.PageSize = cyvera.ePageSize.A4;
		}

		public void A5()
		{
			PageWidth = (148 * piInMm);
			PageHeight = (210 * piInMm);
			_h.PageSize = cyvera.ePageSize.A5;
		}

		/// <summary>
		/// Only A3, A4, A5, Letter, Legal and Executive set a matching Converter size; A6 and the
		/// remaining named sizes set the Converter to Letter.
		/// </summary>
		public void A6()
		{
			PageWidth = (105 * piInMm);
			PageHeight = (148 * piInMm);
			_h.PageSize = cyvera.ePageSize.Letter;
		}

		public void B5Jis()
		{
			PageWidth = (182 * piInMm);
			PageHeight = (257 * piInMm);
			_h.PageSize = cyvera.ePageSize.Letter;
		}

		public void B5Iso()
		{
			PageWidth = (176 * piInMm);
			PageHeight = (250 * piInMm);
			_h.PageSize = cyvera.ePageSize.Letter;
		}

		public void B6()
		{
			PageWidth = (128 * piInMm);
			PageHeight = (182 * piInMm);
			_h.PageSize = cyvera.ePageSize.Letter;
		}

		public void Folio()
		{
			PageWidth = (210 * piInMm);
			PageHeight = (330 * piInMm);
			_h.PageSize = cyvera.ePageSize.Letter;
		}

		public void Letter()
		{
			// 8.5 × 2.835 × 25.4 ≈ 612.08 wide and 11 × 2.835 × 25.4 ≈ 792.10 high.
			PageWidth = (8.5f * piInMm * mmInInch);
			PageHeight = (11 * piInMm * mmInInch);
			_h.PageSize = cyvera.ePageSize.Letter;
		}

		public void Legal()
		{
			PageWidth = (8.5f * piInMm * mmInInch);
			PageHeight = (14 * piInMm * mmInInch);
			_h.PageSize = cyvera.ePageSize.Legal;
		}

		public void Statement()
		{
			PageWidth = (5.5f * piInMm * mmInInch);
			PageHeight = (8.5f * piInMm * mmInInch);
			_h.PageSize = cyvera.ePageSize.Letter;
		}

		public void Executive()
		{
			PageWidth = (7.25f * piInMm * mmInInch);
			PageHeight = (10.5f * piInMm * mmInInch);
			_h.PageSize = cyvera.ePageSize.Executive;
		}

		public void Oficio2()
		{
			PageWidth = (8.5f * piInMm * mmInInch);
			PageHeight = (13 * piInMm * mmInInch);
			_h.PageSize = cyvera.ePageSize.Letter;
		}
	}
	
	/// <summary>
	/// Margin in the same scaled units as ePageSize, with -1 meaning automatic.
	/// </summary>
	public class ePageMargin
	{
		public ePageMargin(){PageMargin = -1; piInMm = 2.835f; mmInInch = 25.4f;} 
		private float piInMm;
		private float mmInInch;
		internal float PageMargin;
		public float GetMarginNum()
		{
			return PageMargin;
		}
		public void Inch(float valueInchMargin)
		{
			// Inch(0.5) gives 0.5 × 2.835 × 25.4 ≈ 36.0.
			PageMargin = (valueInchMargin * piInMm * mmInInch);
		}

		public void mm(float valueMmMarning)
		{
			PageMargin = (valueMmMarning * piInMm);
		}

		public void Auto(){PageMargin = -1;}
		/// <summary>
		/// Only an exact -1 counts as automatic; mm(0) stores 0 and is a real zero margin.
		/// </summary>
		internal bool GetAuto()
		{
			if(PageMargin == -1)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
	
	/// <summary>
	/// 0 auto, 1 portrait, -1 landscape, read by the HTML methods when setting Converter
	/// orientation.
	/// </summary>
	public class ePageOrientation
	{
		internal int PageOrientation;
		public int GetOrientationNum()
		{
			return PageOrientation;
		}
		public ePageOrientation() {PageOrientation = 0;}
		public void Portrait() {PageOrientation = 1;}
		public void Landscape() {PageOrientation = -1;}
		public void Auto() {PageOrientation = 0;}
	}
}

/// <summary>
/// All three default to "", so an unset ImageFolder sends file-based HTML methods to the input
/// file's folder.
/// </summary>
public class eHtmlOptions
{
	private string header = "";
	public string Header
	{
		set
		{
			header = value;
		}
		get
		{
			return header;
		}
	}
	private string footer = "";
	public string Footer
	{
		set
		{
			footer = value;
		}
		get
		{
			return footer;
		}
	}
	private string imageFolder = "";
	public string ImageFolder
	{
		set
		{
			imageFolder = value;
		}
		get
		{
			return imageFolder;
		}
	}
}

namespace cyvera
{
	/// <summary>
	/// Builds one PDF per call to RTFtoPDF; objects register with the shared XRef, which numbers
	/// them and writes the table.
	/// </summary>
	public class PDFMeta
	{
		private ByteClass PDF;
		private XRef xref;
		private Info info;
		private Catalog catalog;
		private Trailer trailer;

		/// <summary>
		/// Info, Catalog and Trailer all register with the same XRef, so their object numbers come
		/// from one sequence.
		/// </summary>
		public PDFMeta(ePageStyle ps)
		{
			xref    =new XRef();
			info    =new Info(xref); 
			catalog =new Catalog(xref, ps);
			trailer =new Trailer(xref);
		}

		/// <summary>
		/// Modifies ts in place and returns the whole PDF as bytes.
		/// </summary>
		public byte[] RTFtoPDF(byte[] rtfByte, eTextStyle ts, ePageStyle ps, string note)
		{
			if(ts.FontSize < 0)
			{
				ts.FontSize = 0;
			}
			
			// Short-circuit evaluation stops at the first mismatch, so input not starting with '{'
			// can be of any length; an empty array, or one starting with '{' and shorter than five
			// bytes, throws.
			if(rtfByte[0] != '{' || rtfByte[1] != '\\' || rtfByte[2] != 'r' || rtfByte[3] != 't' || rtfByte[4] != 'f')
			{
				ts.InputFormat.Text();
			}
			else
			{
				ts.InputFormat.Rtf();
			}

			PDF = new ByteClass();
			PDF.Add(CreateHeader());
	
			// The page tree must be built before WriteAllObj and WriteXref, since it creates the
			// page, font and image objects they write.
			catalog.CreatePageTree(xref, ref rtfByte, ts, ps, note);
			PDF.Add(xref.WriteAllObj());
			PDF.Add(xref.WriteXref(0));
			
			// Root and Info references go into the trailer only after the table is written, after
			// all objects are registered.
			trailer.WriteRoot(xref);
			trailer.WriteInfo(xref);
			PDF.Add(trailer.ToBytes());
			
			PDF.Add("startxref\r");
			// PDF readers take the number after startxref as the byte offset of the
			// cross-reference section, so xref.ofs must hold that offset at this point.
			PDF.Add(xref.ofs.ToString());
			PDF.Add("\r");
			PDF.Add(CreateEnd());
			return PDF.byteEndClear(PDF);
		}
 
		/// <summary>
		/// Widens each char to a byte by its low 8 bits, as StringToByte does, then narrows the PDF
		/// back to chars.
		/// </summary>
		public string RTFtoPDF(string sRtf, eTextStyle ts, ePageStyle ps, string note)
		{
			int len = sRtf.Length;
			byte[] b = new byte[len];
			int i;

			for (i=0 ; i < len ; i++) 
			{
				b[i] = (byte)sRtf[i];
			}

			byte[] p = RTFtoPDF(b, ts, ps, note);

			if(p == null)
			{return "";}

			// Each byte becomes the char of the same value, so running StringToByte on the result
			// gives back the PDF bytes.
			char[] c = new char[PDF.len];

			for(int j=0; j<p.Length; j++)
			{
				c[j] = (char)p[j];
			}
			return new string(c);
		}
		
		/// <summary>
		/// Version line followed by a comment line of chars above 127; by PDF convention such a
		/// line tells readers the file holds binary data.
		/// </summary>
		private ByteClass CreateHeader()
		{
			ByteClass m = new ByteClass(20);
			m.Add("%PDF");
			m.Add("-");
			m.Add("1.4\r");
			m.Add("%");
			m.Add("â");
			m.Add("ã");
			m.Add("Ï");
			m.Add("Ó");
			m.Add("\r");
			return m;
		}

		private ByteClass CreateEnd()
		{
			ByteClass m = new ByteClass(10);
			m.Add("%%EOF");
			return m;
		}
		
	}

	/// <summary>
	/// Resource dictionary for pages: the ProcSet goes in at construction, and fonts and images are
	/// added by the write calls.
	/// </summary>
	public class Resources : CustomObject
	{
		public Resources(XRef xref):base(xref)
		{
			type = ObjectType.Resources;
			WriteProcSet();
		}

		private void WriteProcSet()
		{
			s.Add("/ProcSet [/PDF/Text/ImageC]\r");
		}

		public void WriteFont(Fonts fDrv)
		{
			s.Add("/Font <<");
			for(int i=0; i < fDrv.FontTable.Count; i++)
			{
				s.Add(" /F");
				// Each font appears as /F plus its npdf number followed by its object reference;
				// table entries must be both FontOne and CustomObject or the casts throw.
				s.Add(((FontOne)fDrv.FontTable[i]).npdf.ToString());
				s.Add(" ");
				s.Add(((CustomObject)fDrv.FontTable[i]).GetRef());
			}
			s.Add(">>\r");
		}

		public void WritePics(Pictures pDrv)
		{
			s.Add("/XObject <<");
			for(int i=0; i<pDrv.ImgTable.Count; i++)
			{
				s.Add(" /I");
				// Image names come from position in ImgTable: the third picture added is /I2, so
				// page content must use the same index.
				s.Add(i.ToString());
				s.Add(" ");
				s.Add(((CustomObject)pDrv.ImgTable[i]).GetRef());
			}
			s.Add(">>\r");
		}
		

	}

	public class Pictures
	{
		public ArrayList ImgTable;
		public Pictures(XRef xref)
		{
			ImgTable = new ArrayList();
		}
		/// <summary>
		/// pbuf goes into the image before the dictionary entries are written, and the image is
		/// appended last, which fixes its /I index.
		/// </summary>
		public void AddPicture(XRef xref, ByteClass pbuf, int w, int h) 
		{
			ImageOne img = new ImageOne(xref);
			img.picture.Add(pbuf);
			img.WriteType();
			img.WriteSubType();		
			img.WriteWH(w,h);
			img.WriteColorSpace();
			img.WriteBitsPerComponent();
			img.WriteLength();
			img.WriteFilter();
			ImgTable.Add(img);
		}
	}
}
