/*
 * Builds the PDF trailer: WriteRoot and WriteInfo append entries pointing at objects found in the
 * XRef, and ToBytes wraps everything appended so far between "trailer <<" and ">>", so call the
 * writers first.
 */
namespace cyvera
{
    public class Trailer
    {
        protected ByteClass s;
        protected Errors err;

        public Trailer(XRef xref)
        {
            err = new Errors();
            s = new ByteClass();
        }

        public void WriteRoot(XRef xref)
        {
            // /Size, which a trailer must have: the xref entries, the free head entry included.
            s.Add("/Size " + (xref.Items.Count + 1) + "\r");
            s.Add("/Root ");
            s.Add(xref.FindObject(ObjectType.Catalog).GetRef());
            s.Add("\r");
        }

        public void WriteInfo(XRef xref)
        {
            s.Add("/Info ");
            s.Add(xref.FindObject(ObjectType.Info).GetRef());
            s.Add("\r");
        }

        public ByteClass ToBytes()
        {
            // A fresh buffer on each call leaves s unchanged, so ToBytes can be repeated.
            ByteClass trailerout = new ByteClass();
            trailerout.Add("trailer\r<<\r");
            trailerout.Add(s);
            trailerout.Add(">>\r");
            return trailerout;
        }
    }
}
