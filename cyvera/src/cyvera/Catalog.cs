/*
 * Creates the PDF document catalog, which owns the Pages object and points to it through /Pages;
 * CreatePageTree then fills that page tree from the RTF bytes.
 */
using System;

namespace cyvera
{
    public class Catalog:CustomObject
    {
        private Pages pages;

        public Catalog(XRef xref, ePageStyle ps)
            : base(xref)
        {
            type = ObjectType.Catalog;
            WriteType();

            // Pages must exist before WritePages runs, because WritePages writes its reference.
            pages = new Pages(xref, ps);
            WritePages();
        }

        private void WriteType()
        {
            s.Add("/Type /Catalog\r");
        }

        public void WritePages()
        {
            s.Add("/Pages ");
            s.Add(pages.GetRef());
            s.Add("\r");
        }

        public void CreatePageTree(XRef xref, ref byte[] rtfByte, eTextStyle ts, ePageStyle ps, string note)
        {
            //create first page of Pages
            pages.PageManager(xref, ref rtfByte, ts, ps, note);
            //create Kids
            pages.WriteKids(ps);
            //create Count
            pages.WriteCount();
        }
    }
}
