/*
 * Splits PDFs into one file per page and merges several PDFs into one, using files made by the
 * converter and a hand-built PDF laid out the way another writer might produce it. Each output is
 * read back through Read, which checks the cross-reference offsets before the text is inspected.
 * Split and merge return 0 on success. In the cases here, an unreadable source gives 1 with
 * ErrorTrace set, and an output folder that cannot be created gives 2.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PrivovanSoft;
using Xunit;

namespace Tests
{
    public class SplitMergeTests
    {
        /// <summary>
        /// Joins the page texts with \page, converts them through the file entry point and returns
        /// the PDF path, asserting that the conversion succeeded.
        /// </summary>
        static string MakePdf(string dir, string name, params string[] pages)
        {
            string rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 " + string.Join(@"\page ", pages) + "}";
            string rtfFile = Path.Combine(dir, name + ".rtf"), pdf = Path.Combine(dir, name + ".pdf");
            File.WriteAllText(rtfFile, rtf);
            Assert.Equal(0, new PdfMetamorphosis().RtfToPdfConvertFile(rtfFile, pdf));
            return pdf;
        }

        static string Read(string file)
        {
            string pdf = Pdf.Latin1(File.ReadAllBytes(file));
            Pdf.AssertXrefPointsAtObjects(pdf);
            return pdf;
        }

        /// <summary>
        /// A PDF as another tool writes it: \n line ends, objects out of number order, a page tree
        /// whose Kids are not in number order and have a middle node, /Resources and /MediaBox
        /// only on the root node, and a content stream with an indirect /Length.
        /// </summary>
        static byte[] OtherToolPdf(bool xrefStream = false)
        {
            // Reversing the sorted keys writes objects from 13 down to 3 after streams 10 to 12,
            // so the order in the file differs from the object number order.
            var objects = new SortedDictionary<int, string>
            {
                { 9, "<< /Type /Catalog /Pages 3 0 R >>" },
                { 3, "<< /Type /Pages /Kids [ 7 0 R 4 0 R ] /Count 3 /MediaBox [ 0 0 300 400 ] /Resources << /Font << /F1 8 0 R >> >> >>" },
                { 4, "<< /Type /Pages /Parent 3 0 R /Kids [ 5 0 R 6 0 R ] /Count 2 >>" },
                { 5, "<< /Type /Page /Parent 4 0 R /Contents 12 0 R >>" },
                { 6, "<< /Type /Page /Parent 4 0 R /Contents 11 0 R >>" },
                { 7, "<< /Type /Page /Parent 3 0 R /Contents 10 0 R /MediaBox [ 0 0 500 200 ] >>" },
                { 8, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" },
                { 13, "38" },
            };
            var sb = new StringBuilder("%PDF-1.4\n% comment\n");
            var offsets = new Dictionary<int, int>();
            // Streams 10, 11 and 12 hold One, Two and Three. Page 7 uses 10, page 5 uses 12 and
            // page 6 uses 11, so tree order 7, then 4 (5, 6), reads One, Three, Two.
            int n = 10;
            foreach (string text in new[] { "One", "Two", "Three" })
            {
                string content = "BT /F1 12 Tf 10 10 Td (" + text + ") Tj ET\n";
                offsets[n] = sb.Length;
                // The longest content is 36 characters, and padding each to 38 makes object 13's
                // value the exact length of every stream. The line end before endstream is not
                // counted.
                sb.Append(n + " 0 obj\n<< /Length 13 0 R >>\nstream\n" + content.PadRight(38) + "\nendstream\nendobj\n");
                n++;
            }
            foreach (var o in objects.Reverse())
            {
                offsets[o.Key] = sb.Length;
                sb.Append(o.Key + " 0 obj\n" + o.Value + "\nendobj\n");
            }
            int xref = sb.Length;
            if (xrefStream)
                sb.Append("20 0 obj\n<< /Type /XRef /Size 21 /Root 9 0 R /Length 0 >>\nstream\n\nendstream\nendobj\n");
            else
            {
                // One subsection covers objects 0 to 13. Numbers with no object, 1 and 2, are
                // written as free entries, and each entry ends with a space and \n, 20 bytes in
                // all.
                sb.Append("xref\n0 14\n0000000000 65535 f \n");
                for (int i = 1; i < 14; i++)
                    sb.Append(offsets.ContainsKey(i) ? offsets[i].ToString("0000000000") + " 00000 n \n" : "0000000000 00000 f \n");
                sb.Append("trailer\n<< /Size 14 /Root 9 0 R >>\n");
            }
            sb.Append("startxref\n" + xref + "\n%%EOF\n");
            return Encoding.ASCII.GetBytes(sb.ToString());
        }

        [Fact]
        public void SplitWritesOneFilePerPageNamedByItsNumber()
        {
            string dir = Pdf.TempDir();
            string source = MakePdf(dir, "report", "First page", "Second page", "Third page");
            var conv = new PdfMetamorphosis();
            Directory.CreateDirectory(Path.Combine(dir, "out"));
            // A 100000-byte file of zeros under page 2's output name must be overwritten, leaving
            // exactly three files that each pass the cross-reference check.
            File.WriteAllBytes(Path.Combine(dir, "out", "report-00002.pdf"), new byte[100000]);

            Assert.Equal(0, conv.PdfSplit(source, Path.Combine(dir, "out")));

            string[] words = { "First page", "Second page", "Third page" };
            for (int i = 0; i < 3; i++)
            {
                // Output names are the source's base name, a dash and the page number in five
                // digits. "0000" plus one digit matches only up to page 9.
                string pdf = Read(Path.Combine(dir, "out", "report-0000" + (i + 1) + ".pdf"));
                Assert.Equal(1, Pdf.PageCount(pdf));
                Assert.Contains(words[i], Pdf.Text(pdf));
                foreach (string other in words.Where(w => w != words[i])) Assert.DoesNotContain(other, Pdf.Text(pdf));
            }
            Assert.Equal(3, Directory.GetFiles(Path.Combine(dir, "out")).Length);
        }

        [Fact]
        public void MergeWritesAllPagesOfTheFilesInOrder()
        {
            string dir = Pdf.TempDir();
            string a = MakePdf(dir, "a", "Alpha one", "Alpha two");
            string b = MakePdf(dir, "b", "Beta one", "Beta two", "Beta three");
            string dest = Path.Combine(dir, "merged.pdf");

            Assert.Equal(0, new PdfMetamorphosis().PdfMerge(new[] { a, b }, dest));

            string pdf = Read(dest);
            Assert.Equal(5, Pdf.PageCount(pdf));
            var pages = Pdf.PageTexts(pdf);
            string[] expected = { "Alpha one", "Alpha two", "Beta one", "Beta two", "Beta three" };
            for (int i = 0; i < 5; i++) Assert.Contains(expected[i], pages[i]);
        }

        [Fact]
        public void ReaderFollowsPageTreeInheritanceIndirectLengthsAndRenumbers()
        {
            string dir = Pdf.TempDir();
            string other = Path.Combine(dir, "other.pdf");
            File.WriteAllBytes(other, OtherToolPdf());
            var conv = new PdfMetamorphosis();

            // The "out" folder is not made beforehand here, so split has to create it.
            Assert.Equal(0, conv.PdfSplit(other, Path.Combine(dir, "out")));

            // Page order is the page tree's, not the object numbers'.
            string[] texts = { "One", "Three", "Two" };
            // Page 7 keeps its own MediaBox, while pages 5 and 6 inherit the root node's. The
            // inherited font resources must appear inline in each page.
            string[] boxes = { "[0 0 500 200 ]", "[0 0 300 400 ]", "[0 0 300 400 ]" };
            for (int i = 0; i < 3; i++)
            {
                string page = Read(Path.Combine(dir, "out", "other-0000" + (i + 1) + ".pdf"));
                Assert.Equal(texts[i] + " ", Pdf.Text(page));
                Assert.Contains("/MediaBox " + boxes[i], page);
                Assert.Contains("/Resources <</Font <</F1 ", page);
                Assert.Contains("/BaseFont /Helvetica", page);
            }

            string dest = Path.Combine(dir, "merged.pdf");
            Assert.Equal(0, conv.PdfMerge(new[] { other, MakePdf(dir, "mine", "Mine") }, dest));
            string pdf = Read(dest);
            Assert.Equal(4, Pdf.PageCount(pdf));
            Assert.Contains("Mine", Pdf.Text(pdf));
            // The merged file must write the stream length directly instead of keeping the
            // indirect reference.
            Assert.DoesNotContain("/Length 13 0 R", pdf);
        }

        [Fact]
        public void UnreadableSourcesAndFoldersAreReported()
        {
            string dir = Pdf.TempDir();
            string text = Path.Combine(dir, "notes.pdf");
            File.WriteAllText(text, "just text");
            string xrefStream = Path.Combine(dir, "xs.pdf");
            File.WriteAllBytes(xrefStream, OtherToolPdf(xrefStream: true));
            string good = MakePdf(dir, "good", "Good");
            var conv = new PdfMetamorphosis();

            // Plain text named .pdf cannot be split: it returns 1 and leaves an exception in
            // ErrorTrace.
            Assert.Equal(1, conv.PdfSplit(text, Path.Combine(dir, "out")));
            Assert.NotNull(conv.ErrorTrace);
            // One source with a cross-reference stream fails the whole merge with 1.
            Assert.Equal(1, conv.PdfMerge(new[] { good, xrefStream }, Path.Combine(dir, "m.pdf")));
            Assert.IsType<System.NotSupportedException>(conv.ErrorTrace);
            // An output folder beneath a file cannot be created, which split reports as 2 rather
            // than 1.
            Assert.Equal(2, conv.PdfSplit(good, Path.Combine(text, "sub")));
        }
    }
}
