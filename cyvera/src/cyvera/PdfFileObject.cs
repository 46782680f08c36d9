/*
 * Reads indirect objects out of a PDF held in memory, parsing each only when asked for. The
 * constructor checks the header, finds the last startxref and follows the chain of cross-reference
 * sections through /Prev, recording the byte offset of every object in use and keeping the first
 * trailer read. GetObject parses an object at its offset and caches it, Resolve turns a PdfRef
 * into the referenced value, and GetPages walks the page tree from the trailer's /Root. Every
 * reader moves the shared cursor pos, so each method sets pos itself before reading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace cyvera
{
    /// <summary>
    /// An indirect object read from a PDF file. Its value is a PdfDict, a List&lt;object&gt; for an
    /// array, a PdfRef, or a string holding any other token (a number, a /Name, a (string) or
    /// &lt;hex&gt; string, true, false or null) as it stands in the file; a stream object also has
    /// its raw data.
    /// </summary>
    public class PdfFileObject
    {
        public int number;
        public object value;
        /// <summary>
        /// The stream data exactly as stored in the file: /Length bytes, with no filter undone.
        /// </summary>
        public byte[] stream;
    }

    public class PdfRef
    {
        public int num;
        public int gen;
        public PdfRef(int n, int g) { num = n; gen = g; }
    }

    /// <summary>
    /// A dictionary that keeps its entries in file order.
    /// </summary>
    public class PdfDict : List<KeyValuePair<string, object>>
    {
        /// <summary>
        /// get returns the first entry with that key, or null; set removes every entry with the key
        /// and appends the new one at the end, so null just removes it.
        /// </summary>
        public object this[string key]
        {
            get
            {
                foreach (KeyValuePair<string, object> e in this) if (e.Key == key) return e.Value;
                return null;
            }
            set
            {
                RemoveAll(e => e.Key == key);
                if (value != null) Add(new KeyValuePair<string, object>(key, value));
            }
        }
    }

    /// <summary>
    /// Reads a PDF file with a classic cross-reference table (PDF 1.4 and earlier, any line
    /// ends). Cross-reference streams and object streams are not read: Load throws on them.
    /// </summary>
    public class PdfFile
    {
        private byte[] d;
        private int pos;
        /// <summary>
        /// Object number to byte offset of its "n gen obj" header, and the objects parsed so far.
        /// </summary>
        private Dictionary<int, int> offsets = new Dictionary<int, int>();
        private Dictionary<int, PdfFileObject> objects = new Dictionary<int, PdfFileObject>();
        public PdfDict trailer;

        public PdfFile(byte[] data)
        {
            d = data;
            // Every PDF file starts with "%PDF-".
            if (Text(0, Math.Min(5, d.Length)) != "%PDF-") throw new FormatException("not a PDF file");
            // The last startxref points to the newest cross-reference section; 9 is the length of
            // the keyword, skipped before reading the offset.
            int sx = LastIndexOf("startxref");
            if (sx < 0) throw new FormatException("no startxref");
            pos = sx + 9;
            int xref = (int)Number(NextToken());
            // Sections are read newest first, and ReadXref keeps the first offset seen for each
            // number, so later updates win over older ones.
            while (true)
            {
                PdfDict t = ReadXref(xref);
                if (trailer == null) trailer = t;
                object prev = t["/Prev"];
                if (prev == null) break;
                xref = (int)Number(prev);
            }
        }

        private PdfDict ReadXref(int at)
        {
            pos = at;
            if (NextToken() != "xref") throw new NotSupportedException("cross-reference streams are not supported");
            string tok;
            while ((tok = NextToken()) != "trailer")
            {
                // Each subsection starts with "first count", then count entries of offset,
                // generation and "n" or "f". Example: "0 3" covers objects 0, 1 and 2; free "f"
                // entries and the generation are discarded.
                int first = int.Parse(tok), count = int.Parse(NextToken());
                for (int i = 0; i < count; i++)
                {
                    int ofs = int.Parse(NextToken());
                    NextToken();
                    if (NextToken() == "n" && !offsets.ContainsKey(first + i)) offsets[first + i] = ofs;
                }
            }
            // The trailer dictionary follows the "trailer" keyword.
            return (PdfDict)ReadValue();
        }

        /// <summary>
        /// The page dictionaries in page order, walking the page tree from /Root /Pages.
        /// </summary>
        public List<PdfFileObject> GetPages()
        {
            List<PdfFileObject> pages = new List<PdfFileObject>();
            PdfDict root = (PdfDict)Resolve(trailer["/Root"]);
            AddKids((PdfRef)root["/Pages"], pages, new HashSet<int>());
            return pages;
        }

        private void AddKids(PdfRef node, List<PdfFileObject> pages, HashSet<int> seen)
        {
            // A node already visited is skipped, so a node reached twice is walked once.
            if (!seen.Add(node.num)) return;
            PdfFileObject o = GetObject(node.num);
            PdfDict dict = (PdfDict)o.value;
            // Tokens keep their slash, so /Type is compared with "/Page"; any other node is read
            // as an inner node with /Kids.
            if ((string)dict["/Type"] == "/Page") { pages.Add(o); return; }
            foreach (object kid in (List<object>)Resolve(dict["/Kids"])) AddKids((PdfRef)kid, pages, seen);
        }

        public object Resolve(object v)
        {
            PdfRef r = v as PdfRef;
            // A value that isn't a reference is returned as is; a reference to an object with no
            // recorded offset gives null.
            if (r == null) return v;
            PdfFileObject o = GetObject(r.num);
            return o == null ? null : o.value;
        }

        public PdfFileObject GetObject(int num)
        {
            PdfFileObject o;
            if (objects.TryGetValue(num, out o)) return o;
            int ofs;
            if (!offsets.TryGetValue(num, out ofs)) return null;
            pos = ofs;
            o = new PdfFileObject();
            o.number = int.Parse(NextToken());
            NextToken();
            if (o.number != num || NextToken() != "obj") throw new FormatException("object " + num + " is not at offset " + ofs);
            // The object is cached as soon as its header checks out.
            objects[num] = o;
            o.value = ReadValue();
            // Resolving /Length can call GetObject for another object, which moves pos, so the
            // start of the data and the position after the value are held in locals.
            int afterValue = pos;
            if (NextToken() == "stream")
            {
                // The "stream" keyword ends with CR LF, LF or CR, which are skipped before the
                // data.
                if (d[pos] == '\r') pos++;
                if (d[pos] == '\n') pos++;
                int start = pos;
                int length = (int)Number(Resolve(((PdfDict)o.value)["/Length"]));
                o.stream = new byte[length];
                Array.Copy(d, start, o.stream, 0, length);
            }
            // The cursor returns to just after the value, so the stream data itself is never
            // tokenized.
            pos = afterValue;
            return o;
        }

        private object ReadValue()
        {
            string tok = NextToken();
            if (tok == "<<")
            {
                PdfDict dict = new PdfDict();
                while ((tok = NextToken()) != ">>") dict.Add(new KeyValuePair<string, object>(tok, ReadValue()));
                return dict;
            }
            if (tok == "[")
            {
                List<object> list = new List<object>();
                while (true)
                {
                    // The next token is peeked and pos rewound unless it is "]", so the element is
                    // read whole by ReadValue.
                    int at = pos;
                    if (NextToken() == "]") return list;
                    pos = at;
                    list.Add(ReadValue());
                }
            }
            // An integer followed by another integer and "R" is a reference; otherwise pos is
            // rewound, so "[5 0 R 7]" gives PdfRef(5, 0) and "7", while "[1 2 3]" gives three
            // numbers.
            if (IsInteger(tok))
            {
                int at = pos;
                string gen = NextToken();
                if (IsInteger(gen) && NextToken() == "R") return new PdfRef(int.Parse(tok), int.Parse(gen));
                pos = at;
            }
            return tok;
        }

        private static bool IsInteger(string tok)
        {
            int n;
            // NumberStyles.None takes digits only, so "-1" or "2.0" can never start a reference.
            return int.TryParse(tok, NumberStyles.None, CultureInfo.InvariantCulture, out n);
        }

        public static double Number(object tok)
        {
            // Values are kept as token strings, so numbers are parsed here with the invariant
            // culture; a non-string value throws.
            return double.Parse((string)tok, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The next token: a delimiter pair or character, a /Name, a whole (string) or &lt;hex&gt;
        /// string, or a run of regular characters. Comments and white space are skipped.
        /// </summary>
        private string NextToken()
        {
            while (pos < d.Length && (IsSpace(d[pos]) || d[pos] == '%'))
            {
                if (d[pos] == '%') while (pos < d.Length && d[pos] != '\r' && d[pos] != '\n') pos++;
                else pos++;
            }
            if (pos >= d.Length) throw new FormatException("unexpected end of file");
            int start = pos;
            byte c = d[pos++];
            // "<<" and ">>" are single tokens; a lone '<' reads a hex string through its '>'.
            if ((c == '<' || c == '>') && pos < d.Length && d[pos] == c) { pos++; }
            else if (c == '<') { while (d[pos++] != '>') { } }
            else if (c == '(')
            {
                // A literal string runs to the ')' that balances its '(', counting nested pairs; a
                // backslash skips the character after it, so "\)" does not end the string.
                for (int depth = 1; depth > 0; pos++)
                {
                    if (d[pos] == '\\') pos++;
                    else if (d[pos] == '(') depth++;
                    else if (d[pos] == ')') depth--;
                }
            }
            else if (c == '/' || !IsDelimiter(c))
            {
                while (pos < d.Length && !IsSpace(d[pos]) && !IsDelimiter(d[pos])) pos++;
            }
            return Text(start, pos - start);
        }

        private static bool IsSpace(byte c)
        {
            // PDF white space, NUL included.
            return c == ' ' || c == '\r' || c == '\n' || c == '\t' || c == '\f' || c == 0;
        }

        private static bool IsDelimiter(byte c)
        {
            return "()<>[]{}/%".IndexOf((char)c) >= 0;
        }

        private string Text(int start, int length)
        {
            // ISO-8859-1 maps each byte to the character of the same value, so token lengths equal
            // byte counts.
            return Encoding.GetEncoding(28591).GetString(d, start, length);
        }

        private int LastIndexOf(string s)
        {
            // The scan goes backwards, so the last occurrence, the newest startxref, is found
            // first.
            for (int i = d.Length - s.Length; i >= 0; i--)
            {
                int j = 0;
                while (j < s.Length && d[i + j] == s[j]) j++;
                if (j == s.Length) return i;
            }
            return -1;
        }
    }
}
