/*
 * Names the charsets a converter can declare; Rtf2Html writes each member's label, such as
 * Windows-1250 or KOI8-R, into page headers.
 */
namespace PrivovanSoft.RtfToHtml
{
	#pragma warning disable 01591

	/// <summary>
	/// Summary description for eEncoding.
	/// </summary>
	public enum eEncoding
	{	
		Windows_1250,
		Windows_1251,
		Windows_1252,
		Windows_1253,
		Windows_1254,
		Windows_1255,
		Windows_1256,
		Windows_1257,
		Windows_1258,
		ISO_8859_1,
		ISO_8859_2,
		ISO_8859_3,
		ISO_8859_4,
		ISO_8859_5,
		ISO_8859_6,
		ISO_8859_7,
		ISO_8859_8,
		ISO_8859_9,
		KOI8_R,
		UTF_8
		
	}
}
