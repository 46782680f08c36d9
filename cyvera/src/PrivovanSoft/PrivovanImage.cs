/*
 * Pairs an identifier with a copy of an image, made by saving the given image as PNG into a memory
 * stream this object keeps and decoding it back.
 */
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace PrivovanSoft
{
    public class PrivovanImage
    {
        /// <summary>
        /// Stays open after construction because an Image loaded with Image.FromStream needs its
        /// stream for the image's lifetime; ClearImage closes it.
        /// </summary>
        MemoryStream MS;

        private string cid = string.Empty;
        public string Cid
        {
            get
            {
                return cid;
            }
        }
        private Image img = null;
        public System.Drawing.Image Img
        {
            get
            {
                return img;
            }
        }

        public PrivovanImage(string Cid_, System.Drawing.Image Img_)
        {
            MS = new MemoryStream();
            Img_.Save(MS, System.Drawing.Imaging.ImageFormat.Png);
            img = System.Drawing.Image.FromStream(MS, true);
            cid = Cid_;
        }

        public void ClearImage()
        {
            MS.Close();
        }
    }

}
