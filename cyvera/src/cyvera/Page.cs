using System.Globalization;

namespace cyvera
{
    /// <summary>
    /// One /Page object. LaunchParser lays out the page's text; the Write methods then fill the
    /// page dictionary, and WriteContents hands the parser's output on as the content stream.
    /// </summary>
    public class Page : CustomObject
    {
        public Stream stream;
        private byte[] rtfByte;
        private PageProperties pp;
        private TextFormat tf;
        private Fonts f;
        private Colors c;
        private Pictures img;
        private Parser parser;

        public Page(XRef xref, byte[] rtfByte, PageProperties pp, TextFormat tf, Fonts f, Colors c, Pictures img)
            : base(xref)
        {
            type = ObjectType.Page;
            this.rtfByte = rtfByte;
            this.pp = pp;
            this.tf = tf;
            this.f = f;
            this.c = c;
            this.img = img;
            s.Add("/Type /Page\r");
            s.Add("/Parent ");
            s.Add(xref.FindObject(ObjectType.Pages).GetRef());
            s.Add("\r");
        }

        /// <summary>
        /// Returns Parse's result: 1 when another page must follow, 2 at the end of the text.
        /// </summary>
        public int LaunchParser(XRef xref, Parser parser, int posEnd, eTextStyle ts, ePageStyle ps, Table tblp)
        {
            this.parser = parser;
            return parser.Parse(xref, rtfByte, f, c, img, pp, tf, posEnd, ts, ps, tblp);
        }

        public void WriteMediaBox(float w, float h)
        {
            s.Add("/MediaBox [0 0 ");
            s.Add(w.ToString("0.###", CultureInfo.InvariantCulture));
            s.Add(" ");
            s.Add(h.ToString("0.###", CultureInfo.InvariantCulture));
            s.Add("]\r");
        }

        public void WriteResources(XRef xref)
        {
            s.Add("/Resources ");
            s.Add(xref.FindObject(ObjectType.Resources).GetRef());
            s.Add("\r");
        }

        /// <summary>
        /// The stream shares the parser's buffer, so what is added to it later still lands in
        /// the page; its /Length is written in ToBytes, once the content is final.
        /// </summary>
        public void WriteContents(XRef xref)
        {
            stream = new Stream(xref);
            stream.contents = parser.toStream;
            s.Add("/Contents ");
            s.Add(stream.GetRef());
            s.Add("\r");
        }

        /// <summary>
        /// Writes an annotation for each finished link of this page and drops it from the list,
        /// so that no later page writes it again. The first entry is the empty one that
        /// Pages.FirstView puts at the bottom of the list, and stays.
        /// </summary>
        public void WriteLinks(XRef xref)
        {
            ByteClass refs = new ByteClass();
            for (int i = tf.arUrlAddres.Count - 1; i > 0; i--)
            {
                UrlStruct u = (UrlStruct)tf.arUrlAddres[i];
                if (u.UrlAddres.len == 0 || u.eposx == 0) continue;
                Annots a = new Annots(xref, tf);
                a.WriteRect(u.bposx, u.bposy - u.eposy - u.yImg, u.eposx, u.bposy);
                a.WriteURI(u.UrlAddres);
                refs.Add(" ");
                refs.Add(a.GetRef());
                tf.arUrlAddres.RemoveAt(i);
            }
            if (refs.len == 0) return;
            s.Add("/Annots [");
            s.Add(refs);
            s.Add(" ]\r");
        }

        public override ByteClass ToBytes()
        {
            stream.WriteLength();
            return base.ToBytes();
        }
    }
}
