/*
 * Tests conversion of HTML to PDF through each PdfMetamorphosis entry point, and of HTML to RTF
 * through Converter. PDF output is read as Latin-1 text, so checks can look both for raw PDF
 * operators and for the text the Pdf helpers extract. RTF checks match exact control-word
 * sequences. Folder writes the shared page beside the picture it names, so its relative src
 * resolves.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using cyvera;
using PrivovanSoft;
using Xunit;

namespace Tests
{
    public class HtmlToPdfTests
    {
        /// <summary>
        /// The title and style sit in head and must not reach the text. The picture's own size is
        /// 40 by 20.
        /// </summary>
        const string Page =
            "<html><head><title>Hidden title</title><style>p { color: red }</style></head><body>\n" +
            "<h1>Main heading</h1>\n" +
            "<p>Some <b>bold</b>, <i>italic</i> and <font color=\"#ff0000\">red</font> words.</p>\n" +
            "<ul><li>First item</li><li>Second item</li></ul>\n" +
            "<table><tr><td>A1</td><td>B1</td></tr><tr><td>A2</td><td>B2</td></tr></table>\n" +
            "<p>Picture <img src=\"pic.png\" width=\"40\" height=\"20\"> and <a href=\"http://example.com/x\">a link</a>.</p>\n" +
            "</body></html>";

        static string Folder()
        {
            string dir = Pdf.TempDir();
            File.WriteAllBytes(Path.Combine(dir, "pic.png"), HexBytes(Pdf.PngHex()));
            File.WriteAllText(Path.Combine(dir, "page.html"), Page);
            return dir;
        }

        /// <summary>
        /// Each pair of hex digits becomes one byte, so "0aff" gives 10 and 255. An odd last digit
        /// is dropped.
        /// </summary>
        static byte[] HexBytes(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        static void AssertPage(string pdf)
        {
            Pdf.AssertXrefPointsAtObjects(pdf);
            // Spaces are removed so the checks don't depend on how extracted words are spaced.
            string text = Pdf.Text(pdf).Replace(" ", "");
            foreach (string part in new[] { "Mainheading", "Somebold,italicandredwords.", "Firstitem", "Seconditem", "A1", "B1", "A2", "B2", "alink" })
                Assert.Contains(part, text);
            Assert.DoesNotContain("Hiddentitle", text);
            // The red font, #ff0000, shows up as a fill colour of 1, 0, 0 written with three
            // decimals.
            Assert.Contains("1.000 .000 .000 rg", pdf);
            Assert.Contains("/Subtype /Image", pdf);
            Assert.Contains("/URI (http://example.com/x)", pdf);
        }

        [Fact]
        public void HtmlFileBecomesPdfWithTextTablePictureAndLink()
        {
            string dir = Folder();
            var conv = new PdfMetamorphosis();

            Assert.Equal(0, conv.HtmlToPdfConvertFile(Path.Combine(dir, "page.html"), Path.Combine(dir, "page.pdf")));

            AssertPage(Pdf.Latin1(File.ReadAllBytes(Path.Combine(dir, "page.pdf"))));
        }

        [Fact]
        public void TheOtherEntryPointsAndAServedPageConvertTheSame()
        {
            string dir = Folder();
            var conv = new PdfMetamorphosis();
            AssertPage(conv.HtmlToPdfConvertFileToString(Path.Combine(dir, "page.html")));

            // Set before the string conversions, whose HTML has no file path from which pic.png
            // could be found.
            conv.HtmlOptions.ImageFolder = dir;
            AssertPage(conv.HtmlToPdfConvertString(Page));
            Assert.Equal(0, conv.HtmlToPdfConvertStringToFile(Page, Path.Combine(dir, "s.pdf")));
            AssertPage(Pdf.Latin1(File.ReadAllBytes(Path.Combine(dir, "s.pdf"))));

            // Port 0 has the system choose a free port. The listener is stopped at once so that
            // HttpListener can bind that port.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            using (var server = new HttpListener())
            {
                server.Prefixes.Add(url);
                server.Start();
                // Answers one request, whatever its path, with the shared page.
                Task serve = Task.Run(() =>
                {
                    HttpListenerContext ctx = server.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes(Page);
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                });
                Assert.Equal(0, conv.HtmlToPdfConvertFile(url + "page.html", Path.Combine(dir, "served.pdf")));
                // Fails if the request did not complete within five seconds.
                Assert.True(serve.Wait(5000));
            }
            AssertPage(Pdf.Latin1(File.ReadAllBytes(Path.Combine(dir, "served.pdf"))));
        }

        [Fact]
        public void HeaderFooterAndLandscapeA4Show()
        {
            var conv = new PdfMetamorphosis();
            conv.HtmlOptions.Header = "Header words";
            conv.HtmlOptions.Footer = "Footer words";
            conv.PageStyle.PageSize.A4();
            conv.PageStyle.PageOrientation.Landscape();

            string pdf = conv.HtmlToPdfConvertString("<p>Body</p>");

            // A4 landscape in points, with width and height swapped from portrait.
            Assert.Contains("/MediaBox [0 0 841.995 595.35]", pdf);
            Assert.Contains("Header words", Pdf.Text(pdf));
            Assert.Contains("Footer words", Pdf.Text(pdf));
        }

        [Fact]
        public void MissingFilesAndUnreachableAddressesAreReported()
        {
            var conv = new PdfMetamorphosis();
            string dir = Pdf.TempDir();
            string missing = Path.Combine(dir, "none.html");

            // A missing file returns 1 and keeps the exception in ErrorTrace. The string form
            // returns an empty string instead.
            Assert.Equal(1, conv.HtmlToPdfConvertFile(missing, Path.Combine(dir, "out.pdf")));
            Assert.IsType<FileNotFoundException>(conv.ErrorTrace);
            Assert.Equal("", conv.HtmlToPdfConvertFileToString(missing));

            // An address that can't be fetched converts as an empty page.
            string pdf = conv.HtmlToPdfConvertFileToString("http://127.0.0.1:1/page.html");
            // The address never appears as page text.
            Assert.Equal(1, Pdf.PageCount(pdf));
            Assert.DoesNotContain("page.html", Pdf.Text(pdf));
        }

        /// <summary>
        /// setup may change Converter options before the conversion.
        /// </summary>
        static string Rtf(string html, Action<Converter> setup = null)
        {
            var c = new Converter();
            if (setup != null) setup(c);
            return c.ConvertString(html);
        }

        [Fact]
        public void ConverterDecodesEntitiesAndCollapsesWhiteSpace()
        {
            string rtf = Rtf("<p>  a&amp;b &lt;c&gt; &quot;d&quot;\n\n  e&nbsp;&nbsp;f &#65;&#x42; caf\u00e9 {x}\\ &copy;</p>");

            // Entities are decoded, and runs of spaces and newlines collapse to one space. The two
            // &nbsp; stay as two spaces, é becomes an \'e9 escape, braces and backslash are
            // escaped, and the unknown &copy; stays literal.
            Assert.Contains("{a&b <c> \"d\" e  f AB caf\\'e9 \\{x\\}\\\\ &copy;}", rtf);
        }

        [Fact]
        public void ConverterNestsFormattingAndSkipsHiddenParts()
        {
            // The title, script and style must be dropped. The misnested b and i and the stray
            // </u> must not break the output.
            string rtf = Rtf("<head><title>T</title></head><script>var s='<p>x</p>';</script><style>p{}</style>" +
                "<p><b>bold <i>both</b> plain</i></p></u><div>end <span>s</span>", c => { });

            Assert.DoesNotContain("T}", rtf);
            Assert.DoesNotContain("var s", rtf);
            // Closing b also closes the open i, so "plain" ends up outside both, and the later
            // </i> has no effect.
            Assert.Contains("{{\\b bold {\\i both}} plain}\\par", rtf);
            Assert.Contains("{end s}\\par", rtf);
            // Braces stay balanced despite the misnesting.
            Assert.Equal(rtf.Count(ch => ch == '{'), rtf.Count(ch => ch == '}'));
            Assert.EndsWith("}", rtf);
        }

        [Fact]
        public void ConverterWritesTablesWithEqualCellsAcrossTheTextWidth()
        {
            string rtf = Rtf("<table><tr><th>H1</th><th>H2</th><th>H3</th></tr><tr><td>a</td><td><b>b</b></td><td>c</td></tr></table>");

            // Three cells share 8640 twips of text width, 2880 each, so their right edges are at
            // 2880, 5760 and 8640. Each of the two rows gets its own row definition.
            Assert.Equal(2, Regex.Matches(rtf, @"\\trowd\\cellx2880\\cellx5760\\cellx8640").Count);
            Assert.Contains("\\pard\\intbl {\\b H1}\\cell \\pard\\intbl {\\b H2}\\cell \\pard\\intbl {\\b H3}\\cell \\row", rtf);
            Assert.Contains("\\pard\\intbl {a}\\cell \\pard\\intbl {{\\b b}}\\cell \\pard\\intbl {c}\\cell \\row", rtf);
        }

        [Fact]
        public void ConverterEmbedsPicturesFoundUnderHtmlPathAndSkipsMissingOnes()
        {
            string dir = Folder();
            string rtf = Rtf("<img src=\"pic.png\"><img src=\"pic.png\" width=\"80\" height=\"10\"><img src=\"gone.png\">", c => c.HtmlPath = dir);

            // Both pictures keep their natural 40 by 20 pixel size. The missing gone.png is left
            // out, giving two matches.
            Assert.Equal(2, Regex.Matches(rtf, @"\\pict\\pngblip\\picw40\\pich20").Count);
            // At 15 twips per pixel, 40 by 20 gives 600 by 300. The stated 80 by 10 gives 1200 by
            // 150.
            Assert.Contains("\\picwgoal600\\pichgoal300", rtf);
            Assert.Contains("\\picwgoal1200\\pichgoal150", rtf);
            // The picture's bytes are embedded as hex.
            Assert.Contains("89504e47", rtf);
        }

        [Theory]
        [InlineData(ePageSize.Letter, ePageOrientation.Portrait, "\\paperw12240\\paperh15840")]
        [InlineData(ePageSize.A4, ePageOrientation.Landscape, "\\paperw16838\\paperh11906")]
        [InlineData(ePageSize.Legal, ePageOrientation.Portrait, "\\paperw12240\\paperh20160")]
        public void ConverterWritesPaperSizeForSizeAndOrientation(ePageSize size, ePageOrientation orientation, string paper)
        {
            // Letter is 12240 by 15840 twips and Legal 12240 by 20160. A4 landscape swaps A4's
            // sides to 16838 by 11906.
            Assert.Contains(paper, Rtf("x", c => { c.PageSize = size; c.PageOrientation = orientation; }));
        }

        [Fact]
        public void ConverterWritesFontsColoursAndLinks()
        {
            string rtf = Rtf("<font face=\"Verdana\" size=\"5\" color=\"#00ff00\">f</font><a href=\"http://h/p\">l</a>");

            // Verdana is entry 3 of the font table and #00ff00 entry 2 of the colour table.
            Assert.Contains("{\\f3 Verdana;}", rtf);
            Assert.Contains("\\red0\\green255\\blue0;", rtf);
            // Font size 5 is written as \fs36, that is 36 half-points.
            Assert.Contains("{\\f3\\fs36\\cf2 f}", rtf);
            // The link becomes a HYPERLINK field whose result is the link text.
            Assert.Contains("{\\field{\\*\\fldinst HYPERLINK \"http://h/p\"}{\\fldrslt l}}", rtf);
        }
    }
}
