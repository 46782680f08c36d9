using System.Collections;

namespace cyvera
{
    /// <summary>
    /// Page geometry in points and the pen position while a page is laid out. The ar lists keep
    /// one value a section, read from the document by Pages.FirstView.
    /// </summary>
    public class PageProperties
    {
        public float pageWidth;
        public float pageHeight;
        public float pageMarginLeft;
        public float pageMarginRight;
        public float pageMarginTop;
        public float pageMarginBottom;
        public float textWidth;
        public float textHeight;
        public float curx;
        public float cury;
        public int curPage;
        public ArrayList arPageWidth;
        public ArrayList arPageHeight;
        public ArrayList arPageMarginLeft;
        public ArrayList arPageMarginRight;
        public ArrayList arPageMarginTop;
        public ArrayList arPageMarginBottom;

        /// <summary>
        /// Starts from the RTF defaults: a Letter page (12240 by 15840 twips), 1.25 inch left and
        /// right margins and 1 inch top and bottom margins. Pages.FirstView applies the document's
        /// and ps's values over these.
        /// </summary>
        public PageProperties(ePageStyle ps)
        {
            pageWidth = 612;
            pageHeight = 792;
            pageMarginLeft = 90;
            pageMarginRight = 90;
            pageMarginTop = 72;
            pageMarginBottom = 72;
            textWidth = pageWidth - pageMarginLeft - pageMarginRight;
            textHeight = pageHeight - pageMarginTop - pageMarginBottom;
            curx = pageMarginLeft;
            cury = pageHeight - pageMarginTop;
            curPage = 0;
            arPageWidth = new ArrayList();
            arPageHeight = new ArrayList();
            arPageMarginLeft = new ArrayList();
            arPageMarginRight = new ArrayList();
            arPageMarginTop = new ArrayList();
            arPageMarginBottom = new ArrayList();
        }

        public PageProperties(PageProperties pp)
            : this((ePageStyle)null)
        {
            PagePropertiesCopy(pp);
        }

        /// <summary>
        /// Copies every value of pp into this object; the lists get their own copies.
        /// </summary>
        public void PagePropertiesCopy(PageProperties pp)
        {
            pageWidth = pp.pageWidth;
            pageHeight = pp.pageHeight;
            pageMarginLeft = pp.pageMarginLeft;
            pageMarginRight = pp.pageMarginRight;
            pageMarginTop = pp.pageMarginTop;
            pageMarginBottom = pp.pageMarginBottom;
            textWidth = pp.textWidth;
            textHeight = pp.textHeight;
            curx = pp.curx;
            cury = pp.cury;
            curPage = pp.curPage;
            arPageWidth = new ArrayList(pp.arPageWidth);
            arPageHeight = new ArrayList(pp.arPageHeight);
            arPageMarginLeft = new ArrayList(pp.arPageMarginLeft);
            arPageMarginRight = new ArrayList(pp.arPageMarginRight);
            arPageMarginTop = new ArrayList(pp.arPageMarginTop);
            arPageMarginBottom = new ArrayList(pp.arPageMarginBottom);
        }
    }
}
