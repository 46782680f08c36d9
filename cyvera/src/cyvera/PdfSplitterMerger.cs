using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace cyvera
{
    /// <summary>
    /// Writes a new PDF from pages of other PDFs. Add copies pages, with every object they reach,
    /// renumbered; Finish writes the page tree, catalog, cross-reference table and trailer. Object
    /// 1 is the catalog and object 2 the page tree.
    /// </summary>
    public class PdfSplitterMerger
    {
        private System.IO.Stream output;
        private long written;
        private List<long> offsets = new List<long>();
        private List<int> kids = new List<int>();

        public PdfSplitterMerger(System.IO.Stream output)
        {
            this.output = output;
            // Entry 0 is the free-list head; 1 and 2 are kept for the catalog and the page tree.
            offsets.AddRange(new long[] { 0, 0, 0 });
            Write("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
        }

        /// <summary>
        /// Copies the given 0-based pages of the PDF in input, then closes input. A page gets the
        /// /Resources, /MediaBox, /CropBox and /Rotate it inherits from the page tree. A reference
        /// to another page or to the old page tree becomes null, so that no other page is copied.
        /// </summary>
        public void Add(System.IO.Stream input, int[] pages)
        {
            MemoryStream ms = new MemoryStream();
            input.CopyTo(ms);
            input.Close();
            PdfFile pdf = new PdfFile(ms.ToArray());
            List<PdfFileObject> all = pdf.GetPages();
            Dictionary<int, int> renumber = new Dictionary<int, int>();
            List<PdfFileObject> queue = new List<PdfFileObject>();
            foreach (int i in pages)
            {
                PdfFileObject page = all[i];
                PdfDict dict = new PdfDict();
                dict.AddRange((PdfDict)page.value);
                foreach (string key in new[] { "/Resources", "/MediaBox", "/CropBox", "/Rotate" })
                {
                    for (PdfDict node = dict; dict[key] == null && node != null; node = (PdfDict)pdf.Resolve(node["/Parent"]))
                        dict[key] = node[key];
                }
                dict["/Parent"] = "2 0 R";
                renumber[page.number] = NewNumber();
                kids.Add(renumber[page.number]);
                queue.Add(new PdfFileObject { number = page.number, value = dict });
            }
            for (int i = 0; i < queue.Count; i++)
            {
                PdfFileObject o = queue[i];
                StringBuilder sb = new StringBuilder();
                Serialize(o.value, sb, pdf, renumber, queue);
                offsets[renumber[o.number]] = written;
                Write(renumber[o.number] + " 0 obj\n" + sb);
                if (o.stream != null)
                {
                    Write("\nstream\n");
                    output.Write(o.stream, 0, o.stream.Length);
                    written += o.stream.Length;
                    Write("\nendstream");
                }
                Write("\nendobj\n");
            }
        }

        private int NewNumber()
        {
            offsets.Add(0);
            return offsets.Count - 1;
        }

        /// <summary>
        /// Writes a value back as PDF text, giving each object it refers to a new number the first
        /// time and queueing it to be copied.
        /// </summary>
        private void Serialize(object v, StringBuilder sb, PdfFile pdf, Dictionary<int, int> renumber, List<PdfFileObject> queue)
        {
            PdfDict dict = v as PdfDict;
            List<object> list = v as List<object>;
            PdfRef r = v as PdfRef;
            if (dict != null)
            {
                sb.Append("<<");
                foreach (KeyValuePair<string, object> e in dict)
                {
                    sb.Append(e.Key).Append(' ');
                    Serialize(e.Value, sb, pdf, renumber, queue);
                    sb.Append('\n');
                }
                sb.Append(">>");
            }
            else if (list != null)
            {
                sb.Append('[');
                foreach (object item in list)
                {
                    Serialize(item, sb, pdf, renumber, queue);
                    sb.Append(' ');
                }
                sb.Append(']');
            }
            else if (r != null)
            {
                int n;
                if (!renumber.TryGetValue(r.num, out n))
                {
                    PdfFileObject o = pdf.GetObject(r.num);
                    PdfDict target = o == null ? null : o.value as PdfDict;
                    string type = target == null ? null : target["/Type"] as string;
                    if (o == null || type == "/Page" || type == "/Pages")
                    {
                        sb.Append("null");
                        return;
                    }
                    n = renumber[r.num] = NewNumber();
                    queue.Add(o);
                }
                sb.Append(n).Append(" 0 R");
            }
            else
            {
                sb.Append((string)v);
            }
        }

        public void Finish()
        {
            offsets[2] = written;
            StringBuilder sb = new StringBuilder("2 0 obj\n<</Type /Pages\n/Kids [");
            foreach (int k in kids) sb.Append(k).Append(" 0 R ");
            sb.Append("]\n/Count ").Append(kids.Count).Append("\n>>\nendobj\n");
            Write(sb.ToString());
            offsets[1] = written;
            Write("1 0 obj\n<</Type /Catalog\n/Pages 2 0 R\n>>\nendobj\n");
            long xref = written;
            sb = new StringBuilder("xref\n0 " + offsets.Count + "\n0000000000 65535 f\r\n");
            for (int i = 1; i < offsets.Count; i++) sb.Append(offsets[i].ToString("0000000000", CultureInfo.InvariantCulture)).Append(" 00000 n\r\n");
            sb.Append("trailer\n<</Size " + offsets.Count + "\n/Root 1 0 R\n>>\nstartxref\n" + xref + "\n%%EOF\n");
            Write(sb.ToString());
            output.Close();
        }

        private void Write(string s)
        {
            byte[] b = Encoding.GetEncoding(28591).GetBytes(s);
            output.Write(b, 0, b.Length);
            written += b.Length;
        }
    }
}
