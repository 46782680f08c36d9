/*
 * Holds a charset, an item number and a font name, defaulting to 0, 0 and Helvetica; the second
 * constructor copies another instance.
 */
using  System.Runtime.InteropServices; 
namespace cyvera
{
	[ClassInterface(ClassInterfaceType.None)]
	public class structName
	{
		public int charset, item;
		public string fontName;
		public structName ()
		{
			charset = 0;
			item = 0;
			fontName = "Helvetica";
		}

		public structName (structName psf)
		{
			charset = psf.charset;
			item = psf.item;
			fontName = psf.fontName;
		}
	}

}
