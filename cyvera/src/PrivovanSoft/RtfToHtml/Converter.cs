/*
 * Exposes RTF-to-HTML conversion through a COM-visible Converter that holds the style, encoding,
 * output-format and image settings and passes them, with the input, to a new cyvera.Rtf2Html on
 * each call. The string methods return HTML, while ConvertStringToFile and ConvertFile also write
 * it to disk and return status codes. The one-argument ConvertString is the common path: it
 * converts, then saves the collected images to the paths in their Cid values and releases them.
 * Serial, DestFile and HtmlParts forward into the TextStyle and ImageStyle objects, so those
 * objects carry state from one call to the next.
 */
using System;
using System.Collections;
using System.IO;
using  System.Runtime.InteropServices; 



namespace PrivovanSoft.RtfToHtml 
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ GuidAttribute("CE6D09FB-2194-4e5a-ABAD-5923B66EEED2")]


	public class Converter
	{
		

		#region Declaration

		private string _Serial;
		private int _Progress =0;
		private string _DestFile;
		private eTagStylet _TagStyle;
		private eTextStyle _TextStyle;
		private eEncoding _Encoding;
		private eOutputFormat _OutputFormat;
		private eImageStyle _ImageStyle;
		private TableStyleClass _TableStyle;
		#endregion Declaration

		#region Constructors

		public Converter()
		{
			_TagStyle = new eTagStylet();
			_TextStyle=new eTextStyle();
			_OutputFormat = eOutputFormat.HTML_32;
			// The second assignment overrides the first, so a new converter defaults to XHTML 1.0
			// output with Windows-1250 as the declared charset.
			_OutputFormat = eOutputFormat.XHTML_10;
			_Encoding=eEncoding.Windows_1250;
			_ImageStyle=new eImageStyle();
			_TableStyle=new TableStyleClass();
			_Serial = "000000000000000";

			_DestFile = "";
		}

		#endregion Constructors

		#region Properties

		public TableStyleClass TableStyle
		{
			get
			{
				return _TableStyle;
			}

			set
			{
				_TableStyle=value;
			}
		}

		public eTextStyle TextStyle
		{
			get
			{
				return _TextStyle;
			}

			set
			{
				_TextStyle=value;
			}
		}

		public eTagStylet TagStyle
		{
			get
			{
				return _TagStyle;
			}

			set
			{
				_TagStyle=value;
			}
		}

		public eOutputFormat OutputFormat
		{
			get
			{
				return _OutputFormat;
			}

			set
			{
				_OutputFormat=value;
			}
		}

		public eImageStyle ImageStyle
		{
			get
			{
				return _ImageStyle;
			}

			set
			{
				_ImageStyle=value;
			}
		}

		public eEncoding Encoding
		{
			get
			{
				return _Encoding;
			}

			set
			{
				_Encoding=value;
			}
		}

		public string Serial
		{
			get
			{
				return _Serial;
			}

			set
			{
				// Also pushed into TextStyle, where Rtf2Html reads it; assigning a new TextStyle
				// afterwards drops it unless Serial is set again.
				_Serial=value;
				TextStyle.Serial=value;
			}
		}

		private int ProgressConvert
		{
			get
			{
				return _Progress;
			}
		}

		public string DestFile
		{
			get
			{
				return _DestFile;
			}

			set
			{
				// Copied into ImageStyle, and a non-empty value stops Rtf2Html from deriving its
				// own DestFile; replacing ImageStyle later needs DestFile set again.
				ImageStyle.DestFile=value;
				_DestFile=value;
			}
		}
		public eHtmlParts HtmlParts
		{
			get
			{
				return TextStyle._HtmlParts;
			}

			set
			{
				// Stored on TextStyle, where the header builders read it to decide whether to emit
				// full-page markup.
				TextStyle._HtmlParts=value;
			}
		}

		#endregion Properties

		

		#region Other realization
		/// <summary>
		/// Keeps only the low byte of each char: 'é' (U+00E9) stays 0xE9, but U+0416 becomes 0x16.
		/// </summary>
		private byte[] StringToByte(string inputString)
		{
			int len = inputString.Length;
			byte[] arReturn = new byte[len];
			for (int i=0; i<len; i++)
			{
				arReturn[i] = (byte)inputString[i];
			}
			return arReturn;
		}

		/// <summary>
		/// Returns 0 on success, 1 for null data, 3 for fewer than 2 bytes and 2 for any I/O
		/// failure.
		/// </summary>
		private int WriteToFile(string fileName, byte[] arByte)
		{
			try
			{
				if (arByte == null)
					return 1;
				if (arByte.Length < 2) 
					return 3;


				// Deleting first matters because OpenWrite does not truncate, so a longer old file
				// would keep its tail after the new bytes.
				File.Delete(fileName);
				System.IO.FileStream Fs=System.IO.File.OpenWrite(fileName);

				Fs.Write( arByte,0,arByte.Length);
				Fs.Close();

			}
			catch
			{
				return 2;
			}
			return 0;
		}

		/// <summary>
		/// Uses the same codes as the byte overload, with 3 meaning an empty string; the text is
		/// narrowed to bytes by StringToByte.
		/// </summary>
		private int WriteToFile(string fileName, string str)
		{
			try
			{
				if (str == null)
					return 1;
				if (str == "") 
					return 3;


				byte[] arByte = StringToByte(str);

				File.Delete(fileName);
				using (FileStream Fs=File.OpenWrite(fileName))
					Fs.Write( arByte,0,arByte.Length);

			}
			catch
			{
				return 2;
			}
			return 0;
		}
		/// <summary>
		/// Convert Rtf string to Html string
		/// </summary>
		/// <param name="inputString">Rtf string</param>
		/// <param name="arImages">Receives the images found in the document.</param>
		public string ConvertString(string inputString, ArrayList arImages)
		{
			try
			{
				// A new Rtf2Html is created for each call. It fills arImages and advances
				// _Progress, and any exception during conversion yields an empty string instead of
				// propagating.
				cyvera.Rtf2Html rtfh = new cyvera.Rtf2Html();
				return rtfh.Rtf2HtmlConvert(inputString, TagStyle, TextStyle, ImageStyle, Encoding, OutputFormat, arImages, TableStyle, ref _Progress);
			}
			catch
			{
				return "";
			}
		}
		public string ConvertString(string inputString)
		{
			ArrayList arImages = new ArrayList();

			string HtmlStr = ConvertString(inputString,arImages);

			// Each image is saved to its Cid as a file path, creating the folder first, in the
			// format set by ImageStyle.ImagesFormat; values other than jpg, gif and png skip the
			// save. Img is then disposed and its backing stream closed. Errors in this loop are
			// not caught here and reach the caller.
			for (int i=0;i<arImages.Count;i++)
			{
				string path = ((PrivovanImage)arImages[i]).Cid;
				if (!Directory.Exists(Path.GetDirectoryName(path))) {
					Directory.CreateDirectory(Path.GetDirectoryName(path));
				}

				switch (ImageStyle.ImagesFormat)
				{
					case eImageFormat.jpg:

						((PrivovanImage)arImages[i]).Img.Save(
							path,
							System.Drawing.Imaging.ImageFormat.Jpeg);
						break;

					case eImageFormat.gif:
						((PrivovanImage)arImages[i]).Img.Save(
							path,
							System.Drawing.Imaging.ImageFormat.Gif);
						break;
					case eImageFormat.png:

						((PrivovanImage)arImages[i]).Img.Save(
							path,
							System.Drawing.Imaging.ImageFormat.Png);
						break;
						
					

				}
				((PrivovanImage)arImages[i]).Img.Dispose();
				((PrivovanImage)arImages[i]).ClearImage();
			}	
			return HtmlStr;
		}
		/// <summary>
		/// Convert Rtf string to Html file
		/// </summary>
		/// <param name="inputString">Rtf string</param>
		/// <param name="outputFileName">Path to Html file, that will be created</param>
		public int ConvertStringToFile(string inputString, string outputFileName)
		{
			// Returns WriteToFile's code, or 3 if anything throws; an empty conversion result also
			// gives 3 through WriteToFile.
			try
			{
				// Set before converting so the output path reaches ImageStyle before Rtf2Html
				// checks DestFile.
				this.DestFile=outputFileName;
				string strHtml = ConvertString(inputString);
				return WriteToFile(outputFileName, strHtml);
			}
			catch
			{
				return 3;
			}
		}

		/// <summary>
		/// Convert Rtf file to Html string 
		/// </summary>
		/// <param name="inputFileName">Path to Rtf file</param>
		public string ConvertFileToString(string inputFileName)
		{
			string inputString = "";
			try
			{
				// OpenText decodes the file as UTF-8, and the converter later narrows each char
				// back to one byte. A read failure returns an empty string, the same as a failed
				// conversion.
				FileInfo fInfo = new FileInfo(inputFileName);
				using (StreamReader sr = fInfo.OpenText())
					inputString = sr.ReadToEnd();

			}
			catch
			{
				return "";
			}

			try
			{
				return ConvertString(inputString);
			}
			catch
			{
				return "";
			}

		}
		/// <summary>
		/// Convert Rtf file to Html file 
		/// </summary>
		/// <param name="inputFileName">Path to Rtf file</param>
		/// <param name="outputFileName">Path to Html file, that will be created</param>
		public int ConvertFile(string inputFileName, string outputFileName)
		{
			string inputString = "";
			try
			{
				FileInfo fInfo = new FileInfo(inputFileName);
				using (StreamReader sr = fInfo.OpenText())
					inputString = sr.ReadToEnd();

			}
			catch
			{
				// 1 means the input file could not be read; later results follow the same codes as
				// ConvertStringToFile.
				return 1;
			}

			try
			{
				this.DestFile=outputFileName;
				string strHtml = ConvertString(inputString);
				return WriteToFile(outputFileName, strHtml);
			}
			catch
			{
				return 3;
			}
		}
		#endregion Other

	}
}
