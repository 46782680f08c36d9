/*
 * Wraps one eTags value, starting at eTags.div; Converter passes it to Rtf2Html as the tags
 * setting.
 */
using System.Runtime.InteropServices; 
using PrivovanSoft.RtfToHtml;

	/// <summary>
	/// Summary description for eTagStylet.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public class eTagStylet
	{
		private eTags _Tags;
		public eTags Tags
		{
			get
			{
				return _Tags;
			}

			set
			{
				_Tags=value;
			}
		}

		#region Constructor
		public eTagStylet()
		{
			_Tags = eTags.div;
		}
		#endregion Constructor
	}
