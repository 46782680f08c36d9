/*
 * Builds a PDF link annotation dictionary: the constructor emits /Type /Annot and /Subtype /Link,
 * and callers then add the clickable rectangle with WriteRect and the URI action with WriteURI.
 */
using System;
using System.Globalization;

namespace cyvera
{
    public class Annots : CustomObject
    {
        public Annots(XRef xref, TextFormat tf)
            : base(xref)
        {
            WriteType();
        }

        private void WriteType()
        {
            s.Add("/Type /Annot\r");
            s.Add("/Subtype /Link\r");
        }

        public void WriteRect(float x1, float y1, float x2, float y2)
        {
            s.Add("/Rect [ ");
            // Each corner is formatted with the invariant culture, so the decimal mark is always a
            // dot; "#.00" turns 72 into "72.00" and 0.5 into ".50".
            s.Add(x1.ToString("#.00", new CultureInfo("")));
            s.Add(" ");
            s.Add(y1.ToString("#.00", new CultureInfo("")));	  
            s.Add(" ");
            s.Add(x2.ToString("#.00", new CultureInfo("")));
            s.Add(" ");
            s.Add(y2.ToString("#.00", new CultureInfo("")));
            s.Add(" ] \r");
            s.Add("/C [ 0 0 0 ]\r");
            // A border width of zero leaves the link box undrawn.
            s.Add("/Border [ 0 0 0 ]\r");

        }
  


        public void	WriteURI(ByteClass urlname)
        {
            s.Add("/A << /URI (");
            s.Add(urlname);
            s.Add(") /S /URI >>\r");
            s.Add("/H /I\r");
        }
    }
}
