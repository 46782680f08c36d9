namespace cyvera
{
    /// <summary>
    /// A PDF file read for splitting and merging. Declaration only until issue #4 fills it.
    /// </summary>
    public class ProjectPart
    {
        public string path;
        public int[] Pages;
        public int MaxPage;

        public void Load(string path)
        {
            throw new System.NotImplementedException("issue #4");
        }
    }

    /// <summary>
    /// Declaration only until issue #4 fills it.
    /// </summary>
    public class PdfSplitterMerger
    {
        public PdfSplitterMerger(System.IO.Stream output) { }
        public void Add(System.IO.Stream input, int[] pages) { throw new System.NotImplementedException("issue #4"); }
        public void Finish() { }
    }

    /// <summary>
    /// Declaration only until issue #4 fills it.
    /// </summary>
    public class PdfFileObject
    {
        public int number;
    }
}
