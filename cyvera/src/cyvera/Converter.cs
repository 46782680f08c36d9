/*
 * Converts an HTML string into a complete RTF document in one pass over the markup. ConvertString
 * resets the parse state, then alternates between Text, which collapses white space and decodes
 * entities, and Tag, which parses a tag and hands it to Open or Close. Open writes the RTF that
 * starts a construct and pushes the tag name on a stack; Close pops back to the matching name and
 * writes what ends each popped construct. Output goes to cur, which is the body except inside a
 * table cell, where it is that cell's own buffer until EndRow writes the row. Font and colour
 * tables grow as tags are met, so the RTF header is built last.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;

namespace cyvera
{
    /// <summary>
    /// Turns an HTML page into RTF that this engine reads. It knows text with entities and
    /// collapsed white space; p, div, br, h1 to h6, b, strong, i, em, u, font (color, size, face),
    /// ul, ol, li, table, tr, td, th, img and a href. The contents of head, title, script and style
    /// are skipped, and any other tag passes its text through.
    /// </summary>
    public class Converter
    {
        /// <summary>
        /// Plain text for the page header and footer; each is escaped and written centred, and a
        /// null or empty value writes none.
        /// </summary>
        public string PageHeader = "";
        public string PageFooter = "";
        /// <summary>
        /// Together these pick the paper width and height written as \paperw and \paperh.
        /// </summary>
        public ePageOrientation PageOrientation = ePageOrientation.Portrait;
        public ePageSize PageSize = ePageSize.Letter;
        /// <summary>
        /// The folder that relative image paths resolve against.
        /// </summary>
        public string HtmlPath = "";
        public string Serial = "";

        /// <summary>
        /// The HTML being read and the index of its next unread character; Text and Tag each move
        /// pos past what they consume.
        /// </summary>
        private string html;
        private int pos;
        /// <summary>
        /// body holds the whole document body; cur is where output goes now, either body itself or,
        /// inside a table cell, that cell's buffer.
        /// </summary>
        private StringBuilder body;
        private StringBuilder cur;
        /// <summary>
        /// Font and colour tables in table order; Font and Color append new entries and return
        /// their index, so both lists can grow while the body is written.
        /// </summary>
        private List<string> fonts;
        private List<string> colors;
        /// <summary>
        /// Names of the open tags, innermost last, which Close unwinds.
        /// </summary>
        private List<string> open;
        /// <summary>
        /// One entry per open ul or ol, innermost last: -1 for ul, or for ol the number of the last
        /// item written, 0 before the first.
        /// </summary>
        private List<int> lists;
        /// <summary>
        /// Buffers of the open row's cells, or null when no tr is open; td and th are ignored while
        /// it is null.
        /// </summary>
        private List<StringBuilder> cells;
        /// <summary>
        /// space is true once white space has been written or dropped, so a run of white space
        /// yields at most one space; lineStart is true at the start of a line, where white space is
        /// dropped altogether.
        /// </summary>
        private bool space;
        private bool lineStart;
        /// <summary>
        /// Width in twips between the margins, used to size table cells; Letter portrait gives
        /// 12240 - 3600 = 8640.
        /// </summary>
        private int textWidth;

        private static readonly string[] Skipped = { "head", "title", "script", "style" };
        /// <summary>
        /// RTF \fs values are half-points, so h1 gets 48, that is 24 pt; FontSizes maps the HTML
        /// font sizes 1 to 7 onto the same unit.
        /// </summary>
        private static readonly int[] HeadingSizes = { 48, 36, 28, 24, 20, 16 };
        private static readonly int[] FontSizes = { 16, 20, 24, 28, 36, 48, 72 };

        /// <summary>
        /// Every call resets all parse state, so one Converter can convert several pages one after
        /// another.
        /// </summary>
        public string ConvertString(string html)
        {
            this.html = html;
            pos = 0;
            fonts = new List<string> { "Arial", "Times New Roman", "Courier New" };
            colors = new List<string> { "\\red0\\green0\\blue255;" };
            open = new List<string>();
            lists = new List<int>();
            cells = null;
            body = cur = new StringBuilder();
            // Paper size in twips, Letter unless PageSize says otherwise; Legal keeps Letter's
            // width, and Landscape swaps width and height.
            int w = 12240, h = 15840;
            if (PageSize == ePageSize.A3) { w = 16838; h = 23811; }
            if (PageSize == ePageSize.A4) { w = 11906; h = 16838; }
            if (PageSize == ePageSize.A5) { w = 8391; h = 11906; }
            if (PageSize == ePageSize.Legal) { h = 20160; }
            if (PageSize == ePageSize.Executive) { w = 10440; h = 15120; }
            if (PageOrientation == ePageOrientation.Landscape) { int t = w; w = h; h = t; }
            // The engine's default left and right margins are 1800 twips each.
            textWidth = w - 3600;
            // The body opens a plain paragraph in font 0, and both flags start true so white space
            // at the start of the page is dropped.
            cur.Append("\\pard\\f0 ");
            space = lineStart = true;

            // A '<' starts a tag and anything else a text run up to the next '<'; tags still open
            // at the end are then closed innermost first, so every RTF group is closed.
            while (pos < html.Length)
            {
                if (html[pos] == '<') Tag();
                else Text();
            }
            while (open.Count > 0) Close(open[open.Count - 1]);
            cur.Append("\\par\r\n");

            // The header is built only now because Font and Color may have added entries while the
            // body was written; font i is written as \fi, matching the indices Font returns.
            StringBuilder rtf = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl");
            for (int i = 0; i < fonts.Count; i++) rtf.Append("{\\f" + i + " " + fonts[i] + ";}");
            // The colour table starts with an empty entry, index 0, the default colour, so the
            // colors list begins at table index 1; this is why Color adds one.
            rtf.Append("}\r\n{\\colortbl;");
            foreach (string c in colors) rtf.Append(c);
            rtf.Append("}\r\n\\paperw" + w + "\\paperh" + h + "\r\n");
            if (PageHeader != null && PageHeader != "") rtf.Append("{\\header \\pard\\qc " + Escape(PageHeader) + "\\par}\r\n");
            if (PageFooter != null && PageFooter != "") rtf.Append("{\\footer \\pard\\qc " + Escape(PageFooter) + "\\par}\r\n");
            return rtf.Append(body).Append("}").ToString();
        }

        private void Text()
        {
            // The flags carry over between calls, so white space at the end of one run and the
            // start of the next, split by a tag, still yields one space. Example: with lineStart
            // true, "  a \n b" becomes "a b".
            int end = html.IndexOf('<', pos);
            if (end < 0) end = html.Length;
            string text = html.Substring(pos, end - pos);
            pos = end;
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                if (char.IsWhiteSpace(c))
                {
                    if (!space && !lineStart) sb.Append(' ');
                    space = true;
                }
                else
                {
                    sb.Append(c);
                    space = lineStart = false;
                }
            }
            // White space is collapsed before entities are decoded, so &nbsp; is never collapsed
            // and reaches Escape, which writes it as a plain space.
            cur.Append(Escape(Decode(sb.ToString())));
        }

        /// <summary>
        /// &amp;amp; &amp;lt; &amp;gt; &amp;quot; &amp;nbsp; and numeric references; others stay.
        /// </summary>
        private static string Decode(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                // An entity runs from '&' to the next ';' anywhere later; when the text between is
                // no known name or number, only the '&' is copied and the scan goes on at the next
                // character. Example: "&#65;" and "&#x41;" both give "A".
                int semi = s[i] == '&' ? s.IndexOf(';', i) : -1;
                string name = semi > i ? s.Substring(i + 1, semi - i - 1) : "";
                int code;
                string value = null;
                if (name == "amp") value = "&";
                else if (name == "lt") value = "<";
                else if (name == "gt") value = ">";
                else if (name == "quot") value = "\"";
                else if (name == "nbsp") value = "\u00a0";
                else if (name.StartsWith("#x") && int.TryParse(name.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code)) value = ((char)code).ToString();
                else if (name.StartsWith("#") && int.TryParse(name.Substring(1), out code)) value = ((char)code).ToString();
                if (value == null) { sb.Append(s[i]); continue; }
                sb.Append(value);
                // Jumping to the semicolon lets the loop's i++ resume just after it.
                i = semi;
            }
            return sb.ToString();
        }

        /// <summary>
        /// RTF text: braces and backslashes escaped, a no-break space as a plain space, and other
        /// characters outside ASCII as their Windows-1252 byte in \'hh form ('?' when there is none).
        /// </summary>
        private static string Escape(string s)
        {
            StringBuilder sb = new StringBuilder();
            Encoding cp1252 = Encoding.GetEncoding(1252, EncoderFallback.ReplacementFallback, DecoderFallback.ReplacementFallback);
            foreach (char c in s.Replace('\u00a0', ' '))
            {
                // Backslash and braces are RTF syntax, so they are escaped to appear as text.
                if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                else if (c < 128) sb.Append(c);
                else sb.Append("\\'" + cp1252.GetBytes(c.ToString())[0].ToString("x2"));
            }
            return sb.ToString();
        }

        private void Tag()
        {
            // A comment is skipped whole, through its "-->", or to the end of the input when
            // unclosed.
            if (string.CompareOrdinal(html, pos, "<!--", 0, 4) == 0)
            {
                int e = html.IndexOf("-->", pos);
                pos = e < 0 ? html.Length : e + 3;
                return;
            }
            int end = html.IndexOf('>', pos);
            // Without a '>' the rest of the input is taken as the tag and the parse ends there.
            if (end < 0) end = html.Length - 1;
            string tag = html.Substring(pos + 1, end - pos - 1).Trim();
            pos = end + 1;
            bool closing = tag.StartsWith("/");
            if (closing) tag = tag.Substring(1);
            // The name is the leading run of letters, digits and '!', lowercased: "<!DOCTYPE
            // html>" gives "!doctype", which Open ignores, and "<br/>" gives "br" with "/" left
            // for Attributes, which skips it.
            int n = 0;
            while (n < tag.Length && (char.IsLetterOrDigit(tag[n]) || tag[n] == '!')) n++;
            string name = tag.Substring(0, n).ToLowerInvariant();
            Dictionary<string, string> attr = Attributes(tag.Substring(n));

            // Opening head, title, script or style jumps past the next closing tag of that name,
            // whatever lies between; a closing tag of these names alone goes on to Close.
            if (Array.IndexOf(Skipped, name) >= 0 && !closing)
            {
                int e = html.IndexOf("</" + name, pos, StringComparison.OrdinalIgnoreCase);
                pos = e < 0 ? html.Length : html.IndexOf('>', e) + 1;
                // When the closing tag has no '>', IndexOf returns -1 and pos becomes 0; this
                // resets it to the end so parsing does not restart from the top.
                if (pos == 0) pos = html.Length;
                return;
            }
            if (closing) Close(name);
            else Open(name, attr);
        }

        /// <summary>
        /// Parses name=value pairs, quoted with either quote or bare up to white space; names are
        /// lowercased, a name without '=' gets "", a repeated name keeps its last value, and values
        /// are entity-decoded. Example: " align=center src='a b.png'" gives align "center" and src
        /// "a b.png".
        /// </summary>
        private static Dictionary<string, string> Attributes(string s)
        {
            Dictionary<string, string> attr = new Dictionary<string, string>();
            int i = 0;
            while (i < s.Length)
            {
                while (i < s.Length && (char.IsWhiteSpace(s[i]) || s[i] == '/')) i++;
                int start = i;
                while (i < s.Length && s[i] != '=' && !char.IsWhiteSpace(s[i])) i++;
                string key = s.Substring(start, i - start).ToLowerInvariant();
                while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                string value = "";
                if (i < s.Length && s[i] == '=')
                {
                    i++;
                    while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                    char q = i < s.Length ? s[i] : ' ';
                    if (q == '"' || q == '\'')
                    {
                        int e = s.IndexOf(q, i + 1);
                        // An unclosed quote takes the rest of the string.
                        if (e < 0) e = s.Length;
                        value = s.Substring(i + 1, e - i - 1);
                        i = e + 1;
                    }
                    else
                    {
                        start = i;
                        while (i < s.Length && !char.IsWhiteSpace(s[i])) i++;
                        value = s.Substring(start, i - start);
                    }
                }
                if (key != "") attr[key] = Decode(value);
            }
            return attr;
        }

        /// <summary>
        /// Tags not handled here, and cases that push nothing (br, img, ul-less td, a without
        /// href), leave the stack unchanged, so Close later passes over their closing tags.
        /// </summary>
        private void Open(string name, Dictionary<string, string> attr)
        {
            string v;
            switch (name)
            {
                case "br":
                    cur.Append("\\line ");
                    space = lineStart = true;
                    return;
                case "p":
                case "div":
                    StartParagraph(attr.TryGetValue("align", out v) ? v : "");
                    Push(name, "{");
                    return;
                case "h1": case "h2": case "h3": case "h4": case "h5": case "h6":
                    StartParagraph(attr.TryGetValue("align", out v) ? v : "");
                    // name[1] - '1' maps h1 to index 0; h3 gives 28 half-points, 14 pt.
                    Push(name, "{\\b\\fs" + HeadingSizes[name[1] - '1'] + " ");
                    return;
                case "b":
                case "strong":
                    Push(name, "{\\b ");
                    return;
                case "i":
                case "em":
                    Push(name, "{\\i ");
                    return;
                case "u":
                    Push(name, "{\\ul ");
                    return;
                case "font":
                    StringBuilder f = new StringBuilder("{");
                    int size;
                    if (attr.TryGetValue("face", out v)) f.Append("\\f" + Font(v.Split(',')[0].Trim()));
                    // size is clamped to 1..7: "3" picks 24 (12 pt), and "9" picks 72.
                    if (attr.TryGetValue("size", out v) && int.TryParse(v, out size)) f.Append("\\fs" + FontSizes[Math.Max(1, Math.Min(7, size)) - 1]);
                    // The second Color call finds the entry the first one added and returns the
                    // same index.
                    if (attr.TryGetValue("color", out v) && Color(v) > 0) f.Append("\\cf" + Color(v));
                    Push(name, f.Append(' ').ToString());
                    return;
                case "ul":
                case "ol":
                    // Lists write no RTF themselves; they only keep the counter that li reads.
                    lists.Add(name == "ol" ? 0 : -1);
                    Push(name, "");
                    return;
                case "li":
                    StartParagraph("");
                    // Each nesting level indents 360 twips more; an ol item increments its list's
                    // counter and writes "1. ", "2. " and so on, while a ul item, or an li outside
                    // any list, writes \'95 instead.
                    Push(name, "{\\li" + 360 * lists.Count + " ");
                    if (lists.Count > 0 && lists[lists.Count - 1] >= 0) cur.Append(++lists[lists.Count - 1] + ". ");
                    else cur.Append("\\'95 ");
                    return;
                case "table":
                    StartParagraph("");
                    Push(name, "");
                    return;
                case "tr":
                    // Closing any row still open first means a missing </tr> still gets the
                    // previous row written.
                    Close("tr");
                    cells = new List<StringBuilder>();
                    Push(name, "");
                    return;
                case "td":
                case "th":
                    if (cells == null) return;
                    // Likewise a new cell ends the previous cell of either kind; output then goes
                    // into a fresh buffer that EndRow writes out later.
                    Close("td");
                    Close("th");
                    cur = new StringBuilder();
                    cells.Add(cur);
                    space = lineStart = true;
                    Push(name, name == "th" ? "{\\b " : "{");
                    return;
                case "img":
                    if (attr.TryGetValue("src", out v)) Image(v, attr);
                    return;
                case "a":
                    if (!attr.TryGetValue("href", out v)) return;
                    // Quotes become %22 and backslashes are doubled so the URL stays inside the
                    // quoted HYPERLINK argument.
                    Push(name, "{\\field{\\*\\fldinst HYPERLINK \"" + v.Replace("\"", "%22").Replace("\\", "\\\\") + "\"}{\\fldrslt ");
                    return;
            }
        }

        /// <summary>
        /// Close decides from the name alone what to write when it pops the entry.
        /// </summary>
        private void Push(string name, string rtf)
        {
            open.Add(name);
            cur.Append(rtf);
        }

        /// <summary>
        /// Closes the innermost open tag of this name and every tag opened inside it; a closing
        /// tag with no open one is passed over.
        /// </summary>
        private void Close(string name)
        {
            // Example: with open = [p, b, i], Close("b") writes "}" for i and "}" for b and leaves
            // [p].
            int at = open.LastIndexOf(name);
            if (at < 0) return;
            while (open.Count > at)
            {
                string top = open[open.Count - 1];
                open.RemoveAt(open.Count - 1);
                switch (top)
                {
                    case "p": case "div":
                    case "h1": case "h2": case "h3": case "h4": case "h5": case "h6":
                    case "li":
                        // Block tags close their group and end the paragraph.
                        cur.Append("}\\par\r\n");
                        space = lineStart = true;
                        break;
                    case "ul":
                    case "ol":
                        lists.RemoveAt(lists.Count - 1);
                        break;
                    case "td":
                    case "th":
                        cur.Append("}");
                        // After a cell ends, output returns to the body until the next cell opens.
                        cur = body;
                        break;
                    case "tr":
                        EndRow();
                        break;
                    case "a":
                        // One brace ends \fldrslt, the other the whole field.
                        cur.Append("}}");
                        break;
                    // table, like ul and ol, pushed no brace, so nothing is written for it.
                    case "table":
                        break;
                    default:
                        cur.Append("}");
                        break;
                }
            }
        }

        /// <summary>
        /// A row is written once its cells are known: \trowd with equal cell widths across the
        /// text width, then each cell's text.
        /// </summary>
        private void EndRow()
        {
            List<StringBuilder> row = cells;
            cells = null;
            cur = body;
            // A row with no cells writes nothing.
            if (row == null || row.Count == 0) return;
            cur.Append("\\trowd");
            // \cellx values are cumulative right edges: a textWidth of 8640 with 3 cells gives
            // 2880, 5760 and 8640; multiplying before dividing makes the last edge exactly
            // textWidth.
            for (int i = 1; i <= row.Count; i++) cur.Append("\\cellx" + textWidth * i / row.Count);
            cur.Append("\r\n");
            foreach (StringBuilder cell in row) cur.Append("\\pard\\intbl ").Append(cell).Append("\\cell ");
            cur.Append("\\row\r\n\\pard ");
            space = lineStart = true;
        }

        private void StartParagraph(string align)
        {
            // While a row is open no paragraph is started, so cell text gets no \pard of its own.
            if (cells != null) return;
            // A \par is written only if text followed the last line start, so consecutive blocks
            // add no empty paragraphs.
            if (!lineStart) cur.Append("\\par\r\n");
            align = align.ToLowerInvariant();
            // Any other or empty align gives \ql.
            cur.Append("\\pard" + (align == "center" ? "\\qc" : align == "right" ? "\\qr" : align == "justify" ? "\\qj" : "\\ql") + " ");
            space = lineStart = true;
        }

        /// <summary>
        /// Common faces and generic family names map onto the three starting entries; any other
        /// face is added once and then reused, so "Verdana" gets index 3 the first time and again
        /// later.
        /// </summary>
        private int Font(string face)
        {
            string f = face.ToLowerInvariant();
            if (f.Contains("courier") || f == "monospace") return 2;
            if (f.Contains("times") || f == "serif") return 1;
            if (f.Contains("arial") || f.Contains("helvetica") || f == "sans-serif") return 0;
            int i = fonts.IndexOf(face);
            if (i < 0) { fonts.Add(face); i = fonts.Count - 1; }
            return i;
        }

        /// <summary>
        /// The colour table index of #rrggbb, #rgb or a basic colour name; 0 (the default colour)
        /// for anything else.
        /// </summary>
        private int Color(string value)
        {
            System.Drawing.Color c;
            try
            {
                // Anything FromHtml rejects throws and yields 0. Example: "#ff0000" adds
                // \red255\green0\blue0; at list index 1, and 2 is returned for \cf2.
                c = ColorTranslator.FromHtml(value.Trim());
            }
            catch (Exception)
            {
                return 0;
            }
            if (c.IsEmpty) return 0;
            string entry = "\\red" + c.R + "\\green" + c.G + "\\blue" + c.B + ";";
            int i = colors.IndexOf(entry);
            if (i < 0) { colors.Add(entry); i = colors.Count - 1; }
            return i + 1;
        }

        /// <summary>
        /// Embeds a picture file as PNG or JPEG (other formats are turned into PNG), at the size
        /// the width and height attributes give in pixels, else at its own. A file that isn't
        /// there is skipped.
        /// </summary>
        private void Image(string src, Dictionary<string, string> attr)
        {
            // Forward slashes become the platform separator, and a relative path is resolved
            // against HtmlPath.
            string file = src.Replace('/', Path.DirectorySeparatorChar);
            if (!Path.IsPathRooted(file)) file = Path.Combine(HtmlPath ?? "", file);
            if (!File.Exists(file)) return;
            byte[] data = File.ReadAllBytes(file);
            int w, h;
            // JPEG is recognised by its FF D8 start and PNG by "PNG" in bytes 1 to 3; both are
            // embedded as read, and anything else System.Drawing can load is re-encoded as PNG.
            bool jpeg = data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;
            using (System.Drawing.Image img = System.Drawing.Image.FromStream(new MemoryStream(data)))
            {
                w = img.Width;
                h = img.Height;
                if (!jpeg && !(data.Length > 4 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G'))
                {
                    MemoryStream png = new MemoryStream();
                    img.Save(png, ImageFormat.Png);
                    data = png.ToArray();
                }
            }
            string v;
            // A value that isn't a plain integer, such as "50%", falls back to the picture's own
            // size.
            int shownW = attr.TryGetValue("width", out v) && int.TryParse(v, out shownW) ? shownW : w;
            int shownH = attr.TryGetValue("height", out v) && int.TryParse(v, out shownH) ? shownH : h;
            // \picw and \pich give the pixel size; the goal sizes are twips at 15 per pixel, so
            // width="200" shows 3000 twips wide.
            cur.Append("{\\pict" + (jpeg ? "\\jpegblip" : "\\pngblip") + "\\picw" + w + "\\pich" + h +
                "\\picwgoal" + shownW * 15 + "\\pichgoal" + shownH * 15 + "\r\n");
            // The data goes out as hex digits, 64 bytes (128 digits) a line.
            for (int i = 0; i < data.Length; i++)
            {
                cur.Append(data[i].ToString("x2"));
                if (i % 64 == 63) cur.Append("\r\n");
            }
            cur.Append("}");
            // A picture counts as content, so white space after it is kept and a following block
            // starts a new paragraph.
            space = lineStart = false;
        }
    }
}
