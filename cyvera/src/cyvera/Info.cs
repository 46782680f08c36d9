namespace cyvera
{
    /// <summary>
    /// The document information dictionary that the trailer names under /Info.
    /// </summary>
    public class Info : CustomObject
    {
        public Info(XRef xref)
            : base(xref)
        {
            type = ObjectType.Info;
            s.Add("/Producer (PrivovanSoft.RtfToHtml)\r");
        }
    }
}
