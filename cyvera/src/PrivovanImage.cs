/*
 * Pairs a Cid string, which Converter uses as the save path, with a copy of an image. Each
 * constructor re-encodes the given image into a MemoryStream, as GIF unless a format is given, and
 * loads Img from that stream. The stream is kept because an image from Image.FromStream reads from
 * it, and ClearImage closes it.
 */
using System.Drawing;
using  System.Runtime.InteropServices; 
using System.IO;
using  System.Drawing.Imaging; 

	/// <summary>
	/// Summary description for PrivovanImage.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public class PrivovanImage
	{
		private string cid="";  
		private Image img=null;
		private MemoryStream MS;
		public string Cid 
		{
			get 
			{
				return cid;
			}
		}
		public Image Img 
		{
			get 
			{
				return img;
			}
		}
		public PrivovanImage(string Cid_,Image Img_) 
		{
			if (Img_ != null)
			{
				MemoryStream ms = new MemoryStream();
				MS = ms;
				Img_.Save(ms,ImageFormat.Gif);
				img = Image.FromStream(ms);
			}
			cid = Cid_;
		}
		public PrivovanImage(string Cid_,Image Img_,ImageFormat imgFormat) 
		{
			if (Img_ != null)
			{
				MemoryStream ms = new MemoryStream();
				MS = ms;
				Img_.Save(ms,imgFormat);
				img = Image.FromStream(ms);
			}
			cid = Cid_;
		}
		public void ClearImage() 
		{
			if (MS != null)
				MS.Close();
		}
	}
