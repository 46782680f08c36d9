/*
 * Builds a PDF image XObject for one JPEG picture. The constructor makes the inherited stream
 * contents the picture buffer, so bytes added to picture become the stream data, and each Write
 * method appends one dictionary entry to s: type, subtype, size, RGB colour space, 8 bits per
 * component and the DCT filter.
 */
namespace cyvera
{
    /// <summary>
    /// An image XObject holding one JPEG picture, as Parser.SetFormatForJpg encodes every picture.
    /// </summary>
    public class ImageOne : Stream
    {
        public ByteClass picture;

        public ImageOne(XRef xref)
            : base(xref)
        {
            type = ObjectType.Image;
            picture = new ByteClass();
            contents = picture;
        }

        public void WriteType()
        {
            s.Add("/Type /XObject\r");
        }

        public void WriteSubType()
        {
            s.Add("/Subtype /Image\r");
        }

        public void WriteWH(int w, int h)
        {
            s.Add("/Width " + w + "\r/Height " + h + "\r");
        }

        public void WriteColorSpace()
        {
            s.Add("/ColorSpace /DeviceRGB\r");
        }

        public void WriteBitsPerComponent()
        {
            s.Add("/BitsPerComponent 8\r");
        }

        public void WriteFilter()
        {
            s.Add("/Filter /DCTDecode\r");
        }
    }
}
