/*
 * Reads the PDF text the converter writes, turned into a string one character per byte, and builds
 * test inputs. PageCount and PageTexts work by regular expressions over that string.
 * AssertXrefPointsAtObjects takes the offset after startxref, reads the cross-reference table
 * there and checks that each numbered entry lands on its own "n 0 obj" header. PngHex and TempDir
 * build inputs: picture data for RTF, and a fresh folder on each call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Reads the plain (uncompressed) PDFs this library writes: page count, shown text, and a check
    /// that every cross-reference offset points at its object.
    /// </summary>
    static class Pdf
    {
        /// <summary>
        /// Code page 28591 maps each byte to the character of the same value, so string indexes
        /// equal file offsets, which the cross-reference check depends on.
        /// </summary>
        public static string Latin1(byte[] b) { return Encoding.GetEncoding(28591).GetString(b); }

        public static int PageCount(string pdf)
        {
            // The negative lookahead leaves out "/Type /Pages" tree nodes, so only leaf page
            // dictionaries are counted.
            return Regex.Matches(pdf, @"/Type\s*/Page(?!s)").Count;
        }

        /// <summary>The strings shown by Tj, joined with spaces, per content stream.</summary>
        public static List<string> PageTexts(string pdf)
        {
            var pages = new List<string>();
            // Singleline lets the lazy group cross line ends and stop at the first endstream. The
            // \b keeps "endstream" itself from matching as a start, because "d" comes before its
            // "stream".
            foreach (Match m in Regex.Matches(pdf, @"\bstream\s(.*?)endstream", RegexOptions.Singleline))
            {
                var sb = new StringBuilder();
                foreach (Match t in Regex.Matches(m.Groups[1].Value, @"\((.*?)\) ?Tj"))
                    sb.Append(t.Groups[1].Value).Append(' ');
                // Streams without Tj, such as image data, add no entry. Each kept entry has its
                // whitespace collapsed and ends with one space, so "One" comes back as "One ".
                if (m.Groups[1].Value.Contains("Tj")) pages.Add(Regex.Replace(sb.ToString(), @"\s+", " "));
            }
            return pages;
        }

        public static string Text(string pdf) { return string.Join(" | ", PageTexts(pdf)); }

        public static void AssertXrefPointsAtObjects(string pdf)
        {
            Match start = Regex.Match(pdf, @"startxref[\r\n]+(\d+)[\r\n]+%%EOF[\r\n]*$");
            Assert.True(start.Success, "no startxref at the end");
            int x = int.Parse(start.Groups[1].Value);
            // The offset is used directly as a character index, which holds only for strings made
            // by Latin1.
            Assert.True(pdf.Substring(x).StartsWith("xref"), "startxref does not point at xref");
            // Each entry is 20 bytes: its end of line is two characters.
            var entries = Regex.Matches(pdf.Substring(x, pdf.IndexOf("trailer", x) - x), @"(\d{10}) (\d{5}) ([nf])(\r\n| \r| \n)");
            // The count includes free entry 0. For example, 14 table lines must match "/Size 14"
            // after the xref keyword.
            Assert.Contains("/Size " + entries.Count, pdf.Substring(x));
            // Starts at 1 because entry 0 is the free list head with offset zero. The loop index
            // is taken as the object number, so the table must be one subsection starting at
            // object 0.
            for (int i = 1; i < entries.Count; i++)
            {
                int ofs = int.Parse(entries[i].Groups[1].Value);
                Assert.True(pdf.Substring(ofs).StartsWith(i + " 0 obj"), "object " + i + " is not at " + ofs);
            }
        }

        /// <summary>A small two-colour PNG as RTF picture hex.</summary>
        public static string PngHex()
        {
            // 40 by 20 pixels, left half red and right half blue, matching the \picw40\pich20 that
            // the RTF sample gives.
            using (var bmp = new Bitmap(40, 20))
            using (var ms = new MemoryStream())
            {
                for (int x = 0; x < 40; x++)
                    for (int y = 0; y < 20; y++)
                        bmp.SetPixel(x, y, x < 20 ? Color.Red : Color.Blue);
                bmp.Save(ms, ImageFormat.Png);
                // BitConverter writes "AB-CD"; dropping the dashes and lowercasing gives the
                // unbroken hex that RTF \pict data holds.
                return BitConverter.ToString(ms.ToArray()).Replace("-", "").ToLower();
            }
        }

        public static string TempDir()
        {
            // A GUID in "N" format is 32 hex digits, so each call gets its own folder and tests
            // share no files.
            string d = Path.Combine(Path.GetTempPath(), "pdftests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }
    }
}
