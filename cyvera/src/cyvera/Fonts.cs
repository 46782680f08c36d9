/*
 * Maps font entries from the RTF font table to standard PDF Type1 fonts and keeps a table of them.
 * Each FontOne works out its PDF base font name in CorrectFont from the font name and its bold and
 * italic flags. It then writes /Name, /BaseFont and, for non-symbolic faces, /Encoding. AddFont
 * registers fonts up front, while GetFontByNum looks up the font for the current font number, bold
 * and italic, and appends a new styled entry when none matches. PDF numbers come from table
 * position, so /F0, /F1 and so on follow the order of insertion.
 */
using System;
using System.Text;

namespace cyvera
{
    public class FontOne : CustomObject
    {
        public int nrtf;
        public int npdf;
        public ByteClass fnameRtf;
        public ByteClass fnamePdf;
        public int fsBold;
        public int fsItalic;

        /// <summary>
        /// The name is mapped in CorrectFont before the Type1 entries are written, so fnamePdf is
        /// already set when WriteBaseFont runs.
        /// </summary>
        public FontOne(XRef xref, int n, ByteClass name, int b, int i)
            : base(xref)
        {
            type = ObjectType.Font;
            fsBold = b;
            fsItalic = i;
            nrtf = n;
            fnameRtf = name;
            fnamePdf = new ByteClass(200);
            CorrectFont();

            s.Add("/Type/Font\r");
            s.Add("/Subtype /Type1\r");

        }

        public void CorrectFont()
        {
            //correct font name from Rtf to Pdf
            fnamePdf.Clear();
            // Times is the fallback family for any name that none of the checks below match.
            fnamePdf.Add("Times");

            // A caller's face comes as a PDF name such as "Times-Bold" or "Helvetica-Oblique"; its
            // style counts as bold or italic too.
            int bold = fnameRtf.IndexOf("-Bold") >= 0 ? 1 : fsBold;
            int italic = fnameRtf.IndexOf("-") >= 0 && (fnameRtf.IndexOf("Italic") >= 0 || fnameRtf.IndexOf("Oblique") >= 0) ? 1 : fsItalic;

            // The switch key is bold*10 + italic, so only 0/1 flags produce a suffix; fsBold 2,
            // for example, leaves plain "Times".
            switch (bold * 10 + italic)
            {
                case 0://Roman
                    fnamePdf.Add("-Roman");
                    break;
                case 10://Bold
                    fnamePdf.Add("-Bold");
                    break;
                case 1://Italic
                    fnamePdf.Add("-Italic");
                    break;
                case 11://BoldItalic
                    fnamePdf.Add("-BoldItalic");
                    break;
            }

            // Helvetica and Arial take priority over the later checks, and the plain style adds no
            // suffix, so bold Arial gives "Helvetica-Bold" and regular Arial gives "Helvetica".
            if (fnameRtf.IndexOf("Helvetica") >= 0 || fnameRtf.IndexOf("Arial") >= 0)
            {
                fnamePdf.Clear();
                fnamePdf.Add("Helvetica");

                switch (bold * 10 + italic)
                {
                    case 10://Bold
                        fnamePdf.Add("-Bold");
                        break;
                    case 1://Italic
                        fnamePdf.Add("-Oblique");
                        break;
                    case 11://BoldItalic
                        fnamePdf.Add("-BoldOblique");
                        break;
                }
            }

            else if (fnameRtf.IndexOf("Courier") >= 0)
            {
                fnamePdf.Clear();
                fnamePdf.Add("Courier");

                switch (bold * 10 + italic) 
                {
                    case 10://Bold
                        fnamePdf.Add("-Bold");
                        break;
                    case 1://Italic
                        fnamePdf.Add("-Oblique");
                        break;
                    case 11://BoldItalic
                        fnamePdf.Add("-BoldOblique");
                        break;
                }
            }

           
            else if (fnameRtf.IndexOf("Symbol") >= 0)
            {
                fnamePdf.Clear();
                fnamePdf.Add("Symbol");
            }
            else if (fnameRtf.IndexOf("Wingdings") >= 0 || fnameRtf.IndexOf("ZapfDingbats") >= 0)
            {
                fnamePdf.Clear();
                fnamePdf.Add("ZapfDingbats");
            }

            // This check is outside the chain above, so it replaces any earlier result for a name
            // that contains Webdings.
            if (fnameRtf.IndexOf("Webdings") >= 0)
            {
                fnamePdf.Clear();
                fnamePdf.Add("ZapfDingbats");
            }
        }

        public void SetPdfFontNum(int n)
        {
            npdf = n;
        }

        public void WriteFontName()
        {
            // With npdf 3 this writes "/Name /F3".
            s.Add("/Name /F");
            s.Add(npdf.ToString());
            s.Add("\r");
        }

        public void WriteBaseFont()
        {
            s.Add("/BaseFont /");
            s.Add(fnamePdf);
            s.Add("\r");
        }

        public void WriteEncoding()
        {
	        //use WinAnsi encoding for ISO Latin-1 character set
            s.Add("/Encoding /WinAnsiEncoding\r");
        }

    }

    public class Fonts
    {
        public System.Collections.ArrayList FontTable;

        public Fonts(XRef xref)
        {
            FontTable = new System.Collections.ArrayList();
        }

        public void AddFont(XRef xref, int nrtf, ByteClass fnameRtf)
        {
            // Fonts registered here store bold and italic as 0, even when the name itself implies
            // a style, so GetFontByNum matches them only for requests with bold 0 and italic 0.
            FontOne FO = new FontOne(xref, nrtf, fnameRtf, 0, 0);
            FO.SetPdfFontNum(FontTable.Count);
            FO.WriteFontName();
            FO.WriteBaseFont();
            //B&I set Nonsymbolic
            if (FO.fnamePdf.IndexOf("Symbol") == -1 && FO.fnamePdf.IndexOf("ZapfDingbats") == -1)
            {
                FO.WriteEncoding();

            }
            FontTable.Add(FO);
        }

    public object GetFontByNum(XRef xref, TextFormat tf)
    {
        int i;
        bool find;

        find = false;
        i = FontTable.Count;

        // The search runs from the end, so among equal entries the one added most recently is
        // returned. The keys are the last items of tf.arFont, arBold and arItalic, which must all
        // be non-empty.
        while (!find && (i > 0))
        {
            i--;
            if (((FontOne)FontTable[i]).nrtf == ((PosStruct)tf.arFont[tf.arFont.Count - 1]).item &&
                ((FontOne)FontTable[i]).fsBold == ((PosStruct)tf.arBold[tf.arBold.Count - 1]).item &&
                ((FontOne)FontTable[i]).fsItalic == ((PosStruct)tf.arItalic[tf.arItalic.Count - 1]).item)
            {
                find = true;
            }
        }

        if (find)
        {
            tf.fontNamePdf = ((FontOne)FontTable[i]).fnamePdf;
            return FontTable[i];
        }
        else
        {
            // With no exact match, the new entry reuses the name of the first font with the same
            // RTF number, or Helvetica when there is none.
            ByteClass name = new ByteClass(200);
            name.Add("Helvetica");

            i = 0;
            while (i < FontTable.Count)
            {
                if (((PosStruct)tf.arFont[tf.arFont.Count - 1]).item == ((FontOne)FontTable[i]).nrtf)
                {
                    name = ((FontOne)FontTable[i]).fnameRtf;
                    break;
                }
                i++;
            }

            //if not found
            FontOne FO = new FontOne(xref, ((PosStruct)tf.arFont[tf.arFont.Count - 1]).item,name,
                ((PosStruct)tf.arBold[tf.arBold.Count-1]).item, ((PosStruct)tf.arItalic[tf.arItalic.Count-1]).item );

            FO.SetPdfFontNum(FontTable.Count);

            FO.WriteFontName();
            FO.WriteBaseFont();
            //B&I set Nonsymbolic
            if (FO.fnamePdf.IndexOf("Symbol") == -1 && FO.fnamePdf.IndexOf("ZapfDingbats") == -1)
            {
                FO.WriteEncoding();
            }

            FontTable.Add(FO);
            tf.fontNamePdf = FO.fnamePdf;
            
            return FO;
        }    
    }
    }
}
