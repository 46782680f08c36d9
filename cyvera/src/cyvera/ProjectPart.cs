using System.IO;

namespace cyvera
{
    /// <summary>
    /// A PDF file to split or merge: its path and its pages.
    /// </summary>
    public class ProjectPart
    {
        public string path;
        /// <summary>
        /// The 0-based indexes of the file's pages, in page order.
        /// </summary>
        public int[] Pages;
        public int MaxPage;

        /// <summary>
        /// Throws on a file that can't be read as a PDF with a classic cross-reference table.
        /// </summary>
        public void Load(string path)
        {
            this.path = path;
            MaxPage = new PdfFile(File.ReadAllBytes(path)).GetPages().Count;
            Pages = new int[MaxPage];
            for (int i = 0; i < MaxPage; i++) Pages[i] = i;
        }
    }
}
