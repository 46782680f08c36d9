namespace cyvera
{
    /// <summary>
    /// HTML-to-RTF converter for PdfMetamorphosis. Declaration only until issue #3 fills it.
    /// </summary>
    public class Converter
    {
        public string PageHeader;
        public string PageFooter;
        public ePageOrientation PageOrientation;
        public ePageSize PageSize;
        public string HtmlPath;
        public string Serial;

        public string ConvertString(string html)
        {
            throw new System.NotImplementedException("issue #3");
        }
    }
}
