/*
 * Holds the settings for images taken from the document: folder, subfolder, base file name, first
 * number, output format, a PreserveImages flag and an internal DestFile, defaulting to c:, images,
 * image, 1, jpg, true and empty. Converter.DestFile copies into DestFile. Rtf2Html reads these
 * settings and writes back: it switches to the cid: folder when given images, adds one to
 * ImageNumStart on each conversion, and fills an empty DestFile.
 */
using System.Runtime.InteropServices; 
using PrivovanSoft.RtfToHtml;

	#pragma warning disable 01591

	/// <summary>
	/// Summary description for eImageStyle.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public class eImageStyle
	{
		#region Declaration
		private string _imageFolder;
		private string _imageSubFolder;
		private string _imageFileName;
		private string _DestFile;
		private int _imageNumStart;
		private bool _preserveImages;
		private eImageFormat _ImagesFormat;
		#endregion Declaration

		#region Constructors
		public eImageStyle()
		{
			_imageNumStart=1;
			_imageFolder="c:";
			_imageSubFolder="images";
			_imageFileName="image";
			_preserveImages=true;
			_ImagesFormat=eImageFormat.jpg;
			_DestFile="";
		}
		#endregion Constructors

		#region Properties
		public string ImageFolder
		{
			get
			{
				return _imageFolder;
			}

			set
			{
				_imageFolder=value;
			}
		}

		public string ImageSubFolder
		{
			get
			{
				return _imageSubFolder;
			}

			set
			{
				_imageSubFolder=value;
			}
		}

		public string ImageFileName
		{
			get
			{
				return _imageFileName;
			}

			set
			{
				_imageFileName=value;
			}
		}
		/// <summary>
		/// Internal, so outside callers set it through Converter.DestFile.
		/// </summary>
		internal string DestFile
		{
			get
			{
				return _DestFile;
			}

			set
			{
				_DestFile=value;
			}
		}

		public int ImageNumStart
		{
			get
			{
				return _imageNumStart;
			}

			set
			{
				_imageNumStart=value;
			}
		}

		public bool PreserveImages
		{
			get
			{
				return _preserveImages;
			}

			set
			{
				_preserveImages=value;
			}
		}

		public eImageFormat ImagesFormat
		{
			get
			{
				return _ImagesFormat;
			}

			set
			{
				_ImagesFormat=value;
			}
		}

		#endregion Properties
	}
