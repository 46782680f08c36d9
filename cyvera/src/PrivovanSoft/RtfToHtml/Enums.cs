namespace PrivovanSoft.RtfToHtml
{
	/// <summary>
	/// Formats that eImageStyle can save pictures in.
	/// </summary>
	public enum eImageFormat
	{
		jpg, gif, png
	}

	/// <summary>
	/// Tags that eTagStylet can wrap text in.
	/// </summary>
	public enum eTags
	{
		div
	}
}
