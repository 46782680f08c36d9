/*
 * Drives the RTF-to-PDF converter through its public entry points and its page and text style
 * settings, then reads the resulting PDF text with the Pdf helpers and three local ones. File
 * entry points return 0 on success and 1 on a failed input. String entry points return the PDF as
 * a string. Several tests reuse one converter across calls to show that its settings carry over to
 * the next conversion.
 */
using System.IO;
using System.Text;
using PrivovanSoft;
using Xunit;

namespace Tests
{
    public class RtfToPdfTests
    {
        /// <summary>
        /// One document covers a font table of three faces, a colour table whose entry 1 is red,
        /// bold, italic and coloured runs, a two-row two-cell table, and a PNG shown at
        /// \picwgoal1200\pichgoal600 twips (60 by 30 points). Its single \page gives exactly two
        /// pages.
        /// </summary>
        static readonly string Rich =
            @"{\rtf1\ansi\deff0{\fonttbl{\f0\fmodern Courier New;}{\f1\fswiss Arial;}{\f2\froman Times New Roman;}}" + "\r\n" +
            @"{\colortbl;\red255\green0\blue0;}" + "\r\n" +
            @"\pard\f1\fs24 Hello {\b bold} and {\i italic} and {\cf1 red} here.\par" + "\r\n" +
            @"\f0 Courier line.\par \f2 Times line.\par" + "\r\n" +
            @"\trowd\cellx3000\cellx6000\intbl A1\cell B1\cell\row" + "\r\n" +
            @"\trowd\cellx3000\cellx6000\intbl A2\cell B2\cell\row" + "\r\n" +
            @"\pard Picture {\pict\pngblip\picw40\pich20\picwgoal1200\pichgoal600 " + Pdf.PngHex() + @"} shown.\page" + "\r\n" +
            @"Page two text.\par}";

        /// <summary>
        /// No \page follows the last run, so n runs give n pages. For example, Pages(2) ends "Page
        /// number 1\page Page number 2}".
        /// </summary>
        static string Pages(int n)
        {
            var sb = new StringBuilder(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 ");
            for (int i = 1; i <= n; i++) sb.Append("Page number " + i + (i < n ? @"\page " : ""));
            return sb.Append("}").ToString();
        }

        [Fact]
        public void RtfFileBecomesPdfWithPagesFontsColourTableAndPicture()
        {
            string dir = Pdf.TempDir();
            File.WriteAllText(Path.Combine(dir, "in.rtf"), Rich);
            var conv = new PdfMetamorphosis();

            Assert.Equal(0, conv.RtfToPdfConvertFile(Path.Combine(dir, "in.rtf"), Path.Combine(dir, "out.pdf")));

            string pdf = Pdf.Latin1(File.ReadAllBytes(Path.Combine(dir, "out.pdf")));
            Assert.StartsWith("%PDF-1.4", pdf);
            Pdf.AssertXrefPointsAtObjects(pdf);
            Assert.Equal(2, Pdf.PageCount(pdf));
            var pages = Pdf.PageTexts(pdf);
            // The styled runs are shown as separate Tj strings; PageTexts joins them with spaces
            // and collapses the doubles, so they still read as one sentence.
            Assert.Contains("Hello bold and italic and red here.", pages[0]);
            foreach (string cell in new[] { "A1", "B1", "A2", "B2", "Courier line.", "Times line." })
                Assert.Contains(cell, pages[0]);
            Assert.Contains("Page two text.", pages[1]);
            // Bold and italic Arial (\fswiss) must come out as Helvetica-Bold and
            // Helvetica-Oblique. The trailing \r pins the exact name, so plain "Helvetica" is not
            // satisfied by "Helvetica-Bold".
            foreach (string font in new[] { "Courier", "Helvetica", "Helvetica-Bold", "Helvetica-Oblique", "Times-Roman", "ZapfDingbats" })
                Assert.Contains("/BaseFont /" + font + "\r", pdf);
            // Colour table entry 1 (255, 0, 0) becomes a fill colour with three decimals per
            // channel.
            Assert.Contains("1.000 .000 .000 rg", pdf);
            Assert.Contains("/Subtype /Image", pdf);
            // DCTDecode is the PDF filter for JPEG data, so the PNG picture is written as JPEG.
            // "/I0 Do" paints the first image on the page.
            Assert.Contains("/Filter /DCTDecode", pdf);
            Assert.Contains("/I0 Do", pdf);
        }

        [Fact]
        public void TheFiveEntryPointsGiveTheSameDocument()
        {
            string dir = Pdf.TempDir();
            string input = Path.Combine(dir, "in.rtf");
            File.WriteAllText(input, Rich);
            var conv = new PdfMetamorphosis();
            // Copies each character into one byte by its code. Rich is all ASCII, so the byte
            // array holds the same text.
            byte[] bytes = new byte[Rich.Length];
            for (int i = 0; i < Rich.Length; i++) bytes[i] = (byte)Rich[i];

            string viaFile, viaStringToFile;
            Assert.Equal(0, conv.RtfToPdfConvertFile(input, Path.Combine(dir, "a.pdf")));
            viaFile = Pdf.Latin1(File.ReadAllBytes(Path.Combine(dir, "a.pdf")));
            Assert.Equal(0, conv.RtfToPdfConvertStringToFile(Rich, Path.Combine(dir, "b.pdf")));
            viaStringToFile = Pdf.Latin1(File.ReadAllBytes(Path.Combine(dir, "b.pdf")));
            string viaBytes = Pdf.Latin1(conv.RtfToPdfConvertString(bytes));
            string viaString = conv.RtfToPdfConvertString(Rich);
            string viaFileToString = conv.RtfToPdfConvertFileToString(input);

            foreach (string pdf in new[] { viaFile, viaStringToFile, viaBytes, viaString, viaFileToString })
            {
                Pdf.AssertXrefPointsAtObjects(pdf);
                // The outputs are compared by length and shown text rather than byte for byte.
                Assert.Equal(viaFile.Length, pdf.Length);
                Assert.Equal(Pdf.Text(viaFile), Pdf.Text(pdf));
            }
        }

        [Theory]
        [InlineData("First line.\nLast line\n")]
        [InlineData("First line.\r\nLast line\r\n")]
        [InlineData("First line.\nLast line")]
        public void PlainTextKeepsEveryCharacterOnOnePage(string text)
        {
            // Text that is not RTF is accepted as well. Each line is shown as its own run, and a
            // trailing line end, \n or \r\n, or none at all, gives the same text.
            string pdf = new PdfMetamorphosis().RtfToPdfConvertString(text);

            Assert.Equal(1, Pdf.PageCount(pdf));
            Assert.Contains("First line. Last line ", Pdf.Text(pdf));
            Pdf.AssertXrefPointsAtObjects(pdf);
        }

        [Fact]
        public void PageStyleSizeOrientationMarginsAndNumbersShow()
        {
            var conv = new PdfMetamorphosis();
            conv.PageStyle.PageSize.A4();
            conv.PageStyle.PageOrientation.Landscape();
            conv.PageStyle.PageMarginLeft.mm(50);
            conv.PageStyle.PageNumFormat = "Page {PAGE} of {NUMPAGES}";

            string pdf = conv.RtfToPdfConvertString(Pages(2));

            // All three A4 figures follow from 2.835 points per millimetre: 297 mm is 841.995, 210
            // mm is 595.35, and the 50 mm margin is 141.750. Landscape puts the longer side first
            // on both pages.
            Assert.Equal(2, Regex("/MediaBox \\[0 0 841.995 595.35\\]", pdf));
            Assert.Contains("1 0 0 1 141.750 ", pdf);
            // {PAGE} and {NUMPAGES} are replaced with the page number and the page total.
            Assert.Contains("(Page 1 of 2) Tj", pdf);
            Assert.Contains("(Page 2 of 2) Tj", pdf);

            // The same converter keeps its A4 size when only the orientation is switched back.
            conv.PageStyle.PageOrientation.Portrait();
            Assert.Contains("/MediaBox [0 0 595.35 841.995]", conv.RtfToPdfConvertString(Pages(1)));
        }

        [Fact]
        public void OrientationWithAutomaticSizeHoldsOnEveryPage()
        {
            var conv = new PdfMetamorphosis();
            conv.PageStyle.PageOrientation.Landscape();

            string pdf = conv.RtfToPdfConvertString(Pages(3));

            // With no size set, 612 by 792 is swapped to 792 by 612, and the swap must hold on all
            // three pages, not only the first.
            Assert.Equal(3, Regex(@"/MediaBox \[0 0 792 612\]", pdf));
            Assert.Contains("Page number 3", Pdf.PageTexts(pdf)[2]);

            conv.PageStyle.PageOrientation.Portrait();
            // \paperw15840\paperh12240 is 792 by 612 points with \landscape, yet the caller's
            // portrait setting gives 612 by 792 on both pages.
            pdf = conv.RtfToPdfConvertString(@"{\rtf1\ansi\paperw15840\paperh12240\landscape{\fonttbl{\f0 Arial;}}\f0 Wide one\page Wide two}");
            Assert.Equal(2, Regex(@"/MediaBox \[0 0 612 792\]", pdf));
        }

        [Fact]
        public void FaceStyleAndDefaultFontPickEachRunsFont()
        {
            var conv = new PdfMetamorphosis();
            // A face set on TextStyle is used for plain text and also for an RTF run that names
            // its own font, as the Courier case shows.
            conv.TextStyle.FontFace.TimesBold();
            Assert.Equal("Times-Bold", FontOf(conv.RtfToPdfConvertString("Plain words"), "Plain words"));
            conv.TextStyle.FontFace.HelveticaOblique();
            Assert.Equal("Helvetica-Oblique", FontOf(conv.RtfToPdfConvertString("Plain words"), "Plain words"));
            conv.TextStyle.FontFace.CourierBoldOblique();
            Assert.Equal("Courier-BoldOblique", FontOf(conv.RtfToPdfConvertString(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 Plain run}"), "Plain run"));

            conv = new PdfMetamorphosis();
            Assert.Equal("Helvetica", FontOf(conv.RtfToPdfConvertString(@"{\rtf1\ansi\deff0{\fonttbl{\f0\fswiss Arial;}}\pard Text\par}"), "Text"));
            Assert.Equal("Helvetica", FontOf(conv.RtfToPdfConvertString("Plain words"), "Plain words"));
            // Run texts keep the space before the next control word, so "Roman run " is searched
            // with its trailing space. \b on the Times face gives Times-Bold.
            string doc = conv.RtfToPdfConvertString(@"{\rtf1\ansi{\fonttbl{\f0 Times New Roman;}{\f1 Courier New;}}\f0 Roman run \f1 Courier run \f0\b Bold run}");
            Assert.Equal("Times-Roman", FontOf(doc, "Roman run "));
            Assert.Equal("Courier", FontOf(doc, "Courier run "));
            Assert.Equal("Times-Bold", FontOf(doc, "Bold run"));
        }

        [Fact]
        public void TextStyleFaceSizeColourAlignmentHeaderAndFooterShow()
        {
            var conv = new PdfMetamorphosis();
            conv.TextStyle.FontFace.Courier();
            conv.TextStyle.FontSize = 20;
            // Each channel is divided by 255 and written with three decimals, so 0, 0, 255 gives
            // ".000 .000 1.000".
            conv.TextStyle.FontColor.SetRGB(0, 0, 255);
            conv.TextStyle.TextAligment.Rigth();
            conv.TextStyle.Header = "Top words";
            conv.TextStyle.Footer = "Bottom words";

            string pdf = conv.RtfToPdfConvertString(Pages(2));

            Assert.Contains("/BaseFont /Courier\r", pdf);
            Assert.Contains("20.00 Tf", pdf);
            Assert.Contains(".000 .000 1.000 rg", pdf);
            // Right alignment: 13 Courier characters at 20 pt, 12 points each, end at the right margin, 612 - 90.
            Assert.Contains("1 0 0 1 366.000 ", pdf);
            // The caller's header and footer text must appear on every page, not only the first.
            foreach (string page in Pdf.PageTexts(pdf))
            {
                Assert.Contains("Top words", page);
                Assert.Contains("Bottom words", page);
            }
        }

        [Fact]
        public void CallerFontColourLeavesCellBackgroundsTheirDocumentColour()
        {
            string input = Path.Combine(Pdf.TempDir(), "shade.rtf");
            // Colour table entry 2 (200, 200, 255) shades the first cell, while the red run and
            // the \plain run test whether the document's own text colours survive.
            File.WriteAllText(input, @"{\rtf1\ansi\deff0{\fonttbl{\f0\froman Times New Roman;}}" + "\r\n" +
                @"{\colortbl;\red255\green0\blue0;\red200\green200\blue255;}" + "\r\n" +
                @"\pard Before the table, {\cf1 red run}.\par" + "\r\n" +
                @"\trowd\clcbpat2\cellx3000\cellx6000" + "\r\n" +
                @"\pard\intbl Shaded cell\cell Plain cell\cell\row" + "\r\n" +
                @"\pard After the table, {\plain plain run}.\par" + "\r\n" + "}");
            var conv = new PdfMetamorphosis();
            // 128 / 255 is 0.50196, written as .502, so every run should be filled ".000 .502
            // .000".
            conv.TextStyle.FontColor.SetRGB(0, 128, 0);

            Assert.Equal(0, conv.RtfToPdfConvertFile(input, input + ".pdf"));

            string pdf = Pdf.Latin1(File.ReadAllBytes(input + ".pdf"));
            // The shaded cell keeps its document colour, 200 / 255 = .784, because the caller
            // colour is applied to text only.
            Assert.Contains(".784 .784 1.000 rg", pdf);
            // Captures the fill colour set just before each font selection, position and shown
            // string. A run is counted only when rg is directly followed by \r and then Tf.
            var runs = System.Text.RegularExpressions.Regex.Matches(pdf, @"([\d.]+ [\d.]+ [\d.]+) rg\r/F\d+ [\d.]+ Tf\s*1 0 0 1 [\d.]+ [\d.]+ Tm\s*\((.*?)\) ?Tj");
            // Every matched run, the red run and the \plain run included, must carry the caller's
            // green.
            Assert.Equal(8, runs.Count);
            foreach (System.Text.RegularExpressions.Match run in runs)
                Assert.True(run.Groups[1].Value == ".000 .502 .000", run.Groups[2].Value + " is in " + run.Groups[1].Value);
        }

        [Fact]
        public void DocumentHeadersAndFootersHoldOnLaterPages()
        {
            var conv = new PdfMetamorphosis();
            conv.TextStyle.Footer = "Own foot";
            // The document header appears on both pages, and the caller's footer, shown with a
            // trailing space, also appears on both.
            string pdf = conv.RtfToPdfConvertString(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}{\header \pard Doc head\par}{\footer \pard Doc foot\par}\f0 One\page Two}");
            Assert.Equal(2, Regex(@"\(Doc head\) ?Tj", pdf));
            Assert.Equal(2, Regex(@"\(Own foot \) ?Tj", pdf));

            // A right-page header three lines deep reaches below the 18 pt top margin: the body
            // starts below its last line on every page.
            pdf = new PdfMetamorphosis().RtfToPdfConvertString(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\margt360\headery360{\headerr \pard H1\par H2\par H3\par}\f0 One\page Two}");
            // PDF y grows upward, so the body text lying below the header's last line means a
            // smaller y.
            Assert.True(Y(pdf, "Two") < Y(pdf, "H3"), "the body overlaps the header");
        }

        [Fact]
        public void StyleSheetFormattingReachesEachStyledParagraph()
        {
            // \s1 adds bold and \fs40 (40 half-points, 20 points) to "Big title".
            // \paperw16838\paperh11906 twips divided by 20 is 841.9 by 595.3, written as 841 by
            // 595.
            string pdf = new PdfMetamorphosis().RtfToPdfConvertString(
                @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}{\stylesheet{\s0 Normal;}{\s1\b\fs40 Heading 1;}}\paperw16838\paperh11906\pard\plain\s1 Big title\par\pard\plain\s0 Body\par}");

            Assert.Equal("Helvetica-Bold", FontOf(pdf, "Big title"));
            Assert.Contains("20.00 Tf", pdf);
            Assert.Equal("Helvetica", FontOf(pdf, "Body"));
            Assert.Contains("/MediaBox [0 0 841 595]", pdf);
        }

        [Fact]
        public void RawAnsiBytesInAFileKeepTheirCodes()
        {
            string input = Path.Combine(Pdf.TempDir(), "caf.rtf");
            // Writing in code page 28591 stores é as one raw byte rather than an RTF escape, and
            // both file entry points must show it unchanged.
            File.WriteAllBytes(input, Encoding.GetEncoding(28591).GetBytes("{\\rtf1 caf\u00e9}"));
            var conv = new PdfMetamorphosis();

            Assert.Equal(0, conv.RtfToPdfConvertFile(input, input + ".pdf"));
            Assert.Contains("(caf\u00e9) Tj", Pdf.Latin1(File.ReadAllBytes(input + ".pdf")));
            Assert.Contains("(caf\u00e9) Tj", conv.RtfToPdfConvertFileToString(input));
        }

        [Fact]
        public void TrialStopsAfterTheCapWithItsNoticeOnTheLastPage()
        {
            // 15 pages in gives 11 out: the first page carries the unregistered mark, the 11th
            // carries the cap notice, and nothing from page 12 on is written. The last assert
            // expects one "order.php" match per page.
            string pdf = new PdfMetamorphosis().RtfToPdfConvertString(Pages(15));

            Assert.Equal(11, Pdf.PageCount(pdf));
            var pages = Pdf.PageTexts(pdf);
            Assert.Contains("unregistered version", pages[0]);
            Assert.Contains("Trial version converts only first 10 pages!", pages[10]);
            Assert.DoesNotContain("Page number 12", Pdf.Text(pdf));
            Assert.Equal(11, Regex("order.php", pdf));
        }

        [Fact]
        public void MissingInputFileIsReportedNotThrown()
        {
            var conv = new PdfMetamorphosis();
            string missing = Path.Combine(Pdf.TempDir(), "none.rtf");

            // A missing input returns 1, leaves the exception in ErrorTrace, gives an empty string
            // from the string entry point and creates no output file.
            Assert.Equal(1, conv.RtfToPdfConvertFile(missing, missing + ".pdf"));
            Assert.IsType<FileNotFoundException>(conv.ErrorTrace);
            Assert.Equal("", conv.RtfToPdfConvertFileToString(missing));
            Assert.False(File.Exists(missing + ".pdf"));
        }

        /// <summary>The base font of the last Tf set before the run is shown.</summary>
        static string FontOf(string pdf, string run)
        {
            // Only the first place where the run is shown is used. The last /Fn Tf before it names
            // the font resource, which is then looked up as "/Name /Fn /BaseFont /X" to return X.
            int at = pdf.IndexOf("(" + run + ") Tj");
            Assert.True(at >= 0, run + " is not shown");
            var set = System.Text.RegularExpressions.Regex.Matches(pdf.Substring(0, at), @"/(F\d+) [\d.]+ Tf");
            string name = set[set.Count - 1].Groups[1].Value;
            return System.Text.RegularExpressions.Regex.Match(pdf, "/Name /" + name + @"\s*/BaseFont /([\w-]+)").Groups[1].Value;
        }

        /// <summary>The y of the text position set before the run is shown.</summary>
        static double Y(string pdf, string run)
        {
            // The run is inserted into the pattern unescaped, so callers pass plain words without
            // regex metacharacters.
            var m = System.Text.RegularExpressions.Regex.Match(pdf, @"1 0 0 1 [\d.]+ ([\d.]+) Tm\s*\(" + run + @"\) ?Tj");
            Assert.True(m.Success, run + " is not shown");
            return double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Because this helper is named Regex, the rest of this class spells the library class with
        /// its full namespace.
        /// </summary>
        static int Regex(string pattern, string s)
        {
            return System.Text.RegularExpressions.Regex.Matches(s, pattern).Count;
        }
    }
}
