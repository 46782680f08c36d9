/*
 * Turns an RTF or plain-text byte buffer into a PDF page-tree node whose kids are Page objects.
 * PageManager drives the run in a fixed order. CutBracketsWrite first maps every brace group.
 * FirstView then pre-scans the document for styles, fonts, colours, per-section page geometry and
 * header/footer content, and AddPage is called repeatedly until the page parser reports the end of
 * the text. The fields tf and pp carry state across every step, and the bracket map must be
 * rebuilt whenever bytes are inserted into the buffer. WriteKids and WriteCount emit the /Kids and
 * /Count entries from the pages collected, so they belong after PageManager.
 */
using System;
using System.Collections;
using System.Globalization;

namespace cyvera
{
    /// <summary>
    /// Récapitulatif de Pages.
    /// </summary>
    public class Pages : CustomObject
    {
	    /// <summary>
	    /// Page objects in the order AddPage created them; WriteKids numbers pages by their index
	    /// here and WriteCount reports its size.
	    /// </summary>
	    ArrayList kids;
	    /// <summary>
	    /// Geometry shared by FirstView, SetMargin, every Page and the page-number writers: its
	    /// plain fields hold the values in force now, while its ar* lists hold the values read from
	    /// the document for each section.
	    /// </summary>
	    PageProperties pp;
	    /// <summary>
	    /// Formatting state and brace map shared across all pages; header and footer parses work on
	    /// copies made with TextFormatCopy, so only fields copied back by hand (posNumPages, pgn
	    /// values) reach this object from them.
	    /// </summary>
	    TextFormat tf;
	    /// <summary>
	    /// Font, colour and picture tables shared by the body pages and by every header/footer
	    /// parse, so all content streams refer to entries of the same tables.
	    /// </summary>
	    Fonts fontDriver;
	    Colors colDriver;
	    Pictures imgDriver;
	    /// <summary>
	    /// Receives the font and picture tables only after the last page has been built, in
	    /// PageManager.
	    /// </summary>
	    Resources resources;
		/// <summary>
		/// One Table object passed to every LaunchParser call, whereas each header/footer parse
		/// gets a new Table of its own.
		/// </summary>
		Table tblp;
		
        /// <summary>
        /// Starts with no pages, page geometry taken from ps and fresh format, font, colour and
        /// picture state; the dictionary text begins with /Type /Pages and later gets /Kids and
        /// /Count from WriteKids and WriteCount.
        /// </summary>
        public Pages(XRef xref, ePageStyle ps)
            : base(xref)
        {
            kids = new ArrayList();

            pp = new PageProperties(ps);
            tf = new TextFormat();
            fontDriver = new Fonts(xref);
            colDriver = new Colors();
            imgDriver = new Pictures(xref);
            resources = new Resources(xref);
			
			tblp = new Table();

            s.Add("/Type /Pages\r");
            this.type = ObjectType.Pages;
        }

        /// <summary>
        /// Builds the brace map in tf: entry k of arPosOpenBrackets is the offset of the k-th
        /// opening brace, and the same entry of arPosCloseBrackets is its matching close, 0 while
        /// still open. Entry 0 stands for the outermost group, taken to open at byte 0, so the scan
        /// starts at byte 1. For "{a{b}c}" the result is opens [0,2] and closes [6,4], and the
        /// return value is 6, the index where scanning stopped.
        /// </summary>
        private int CutBracketsWrite(byte[] rtfByte, TextFormat tf)
        {
            tf.arPosOpenBrackets.Clear();
            tf.arPosCloseBrackets.Clear();
            tf.arPosOpenBrackets.Add(0);
            tf.arPosCloseBrackets.Add(0);
            int numBrackets = 1;
            int close = 0;
            int i = 0;

            // Stops once every group opened so far has closed, i.e. the outermost group has ended;
            // bytes after it are never mapped.
            while (numBrackets != close && i < rtfByte.Length)
            {
                i++;
				if (i >= rtfByte.Length)
				{
					break;
				}
				
				// The byte after a backslash is skipped, so an escaped brace is not counted as a
				// group boundary.
				if (rtfByte[i] == 92)
				{
					i++;
					continue;
				}
				
                if (rtfByte[i] == 125)
                {
                    close++;
                    // numBrackets - close is one less than the number of groups still open, so
                    // posBracketArray returns the entry of the innermost open group. In "{a{b}c}"
                    // the brace at 4 gives pos 1 and so entry 1; the brace at 6 gives pos 0 and so
                    // entry 0.
                    tf.arPosCloseBrackets[posBracketArray(numBrackets - close)] = i;
                }

                if (rtfByte[i] == 123)
                {
                    tf.arPosOpenBrackets.Add(i);
                    tf.arPosCloseBrackets.Add(0);
                    numBrackets++;
                }
            }
            // When the outermost group never closes, entry 0 gets the stop index (the buffer
            // length), so CutBrackets still has an end to return for it.
            if ((int)tf.arPosCloseBrackets[0] == 0)
            {
                tf.arPosCloseBrackets[0] = i;
            }
            return i;
        }

        /// <summary>
        /// Returns the offset of the closing brace of the innermost group that encloses posStart.
        /// It takes the last opening brace before posStart and then walks outward past groups that
        /// had already closed. With opens [0,2] and closes [6,4], posStart 3 gives 4, and posStart
        /// 5 gives 6 because group 1 closed at 4.
        /// </summary>
        private int CutBrackets(TextFormat tf, int posStart)
        {
            int i = 0;
            for (i = tf.arPosOpenBrackets.Count - 1; i >= 0; i--)
            {
                if ((int) tf.arPosOpenBrackets[i] < posStart)
                {
                    // From the latest open before posStart, walks to earlier entries until one
                    // whose close lies after posStart, meaning its group contains posStart.
                    for (; i>=0; i--) {if ((int) tf.arPosCloseBrackets[i] > posStart){return (int) tf.arPosCloseBrackets[i];}}
                    break;
                }
            }

            return (int)tf.arPosCloseBrackets[i];
        }

        /// <summary>
        /// Counts entries in arPosCloseBrackets that are still 0 (groups not yet closed) in opening
        /// order, and returns the index of the (pos+1)-th one, or 0 if there are fewer. It reads
        /// the field tf, which is the object every CutBracketsWrite call in this class passes.
        /// </summary>
        private int posBracketArray(int pos)
        {
            for (int i = 0; i < tf.arPosCloseBrackets.Count; i++)
            {
                if ((int)tf.arPosCloseBrackets[i] == 0)
                {
                    pos--;
                }
                if (pos == -1)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Copies one control word, starting at the backslash at pos, into a new ByteClass and
        /// moves pos onto the last byte it consumed. A word ends before a brace, backslash, CR or
        /// LF once at least two bytes are read, after a trailing space (the space is kept), at 24
        /// bytes, or after four bytes when the second byte is 39. A backslash followed directly by
        /// a brace or backslash yields a two-byte word.
        /// </summary>
        private ByteClass RtfControlWordRead(byte[] rtfByte, ref int pos)
        {
            int maxControlSizeWord = 25;
            ByteClass ss = new ByteClass();
            bool stop = false;
            int i2 = 0;

            while (pos < rtfByte.Length)
            {
                // Delimiters only count from the third byte on, so the backslash itself and the
                // first letter are always taken.
                if (i2 > 1 && (rtfByte[pos] == 123 || rtfByte[pos] == 125 || rtfByte[pos] == 92 || rtfByte[pos] == 10 || rtfByte[pos] == 13 || i2 >= maxControlSizeWord - 1) || stop == true || (ss.b[1] == 39 && i2 == 4))
                {
                    break;
                }
                ss.Add(rtfByte[pos]);
                // The space is added to the word first and the loop stops on the next pass, so a
                // separating space is consumed with the word.
                if (rtfByte[pos] == 32 && i2 > 1)
                {
                    stop = true;
                }
                // Two-byte escapes end here without advancing pos, so after the decrement below
                // pos points at the backslash again.
                if ((i2 == 1 && rtfByte[pos] == 123) || (i2 == 1 && rtfByte[pos] == 125) || (i2 == 1 && rtfByte[pos] == 92))
                {
                    break;
                }

                i2++;
                pos++;
            }
            // Leaves pos on the last consumed byte, so a caller's following i++ lands on the first
            // unread byte.
            pos--;

            return ss;
        }

        /// <summary>
        /// Runs the whole conversion: brace map, pre-scan in FirstView, then AddPage in a loop,
        /// then resources. rtfByte is passed by ref because both Newstr and the style-sheet
        /// expansion in FirstView replace the array with a longer one.
        /// </summary>
        public void PageManager(XRef xref, ref byte[] rtfByte, eTextStyle ts, ePageStyle ps, string note)
        {
            // Plain text ends in a zero byte, which the parser takes as its last line break.
            if (ts.InputFormat.InputFormat == (int)eInputFormat.Text) { Newstr(ref rtfByte, 1); }
            // The brace map has to exist before CutBrackets is called below and before FirstView
            // looks up group ends.
            CutBracketsWrite(rtfByte, this.tf);
            // Close of the outermost group: only entry 0 opens before offset 1 unless byte 1 is
            // itself an opening brace. For text with no braces, entry 0 holds the buffer length,
            // so the whole buffer is parsed.
            int posEndRtf = CutBrackets(this.tf, 1);

            // FirstView may insert style bytes, so it lengthens posEndRtf and replaces rtfByte
            // through the ref parameters.
            FirstView(xref, ref rtfByte, this.fontDriver, this.colDriver, ref posEndRtf, ts, ps);
            int ret = 0;
            // AddPage returns 1 after a page when more text remains and 2 at the end of the text;
            // 1 is turned back into 0 to continue, and any value other than 0 or 1 ends the loop.
            while (ret == 0)
            {
                ret = AddPage(xref, rtfByte, posEndRtf, ts, ps, note);
                switch (ret)
                {
                    case 1: //if a new page has been added
                        ret = 0;
                        break;
                    case 2: //if this is the end of the text
                        break;
                }

            }
            // Written only after the last page, so every font and image registered by any page or
            // header/footer is included.
            resources.WriteFont(this.fontDriver);
            resources.WritePics(this.imgDriver);
        }

        // 0 - number of page, if 0-begin page insert before header and after footer, if 1 - insert header before footer
        private ByteClass GetStreamHeaderFooterForPage(int numPage, int sect, TextFormat tf, eTextStyle ts)
        {
            // Builds the extra content drawn on one page: header, footer and, if set, a page
            // number. A caller-supplied header or footer text always wins and is taken from the
            // last HeaderFooter entry, where FirstView stores it. Otherwise, a section's first
            // page prefers its f stream, then the plain one, then the r one; later pages use only
            // plain then r. A stream of 10 bytes or fewer counts as absent.
            ByteClass returnStr = new ByteClass(8);

            if (numPage == 0)
            {   //This is first page!
                //Assigning Headers!
                if (ts.Header.Length > 0)
                {
                    // The last entry rather than the section's own entry holds the caller header,
                    // so that header is the same in every section.
                    returnStr.Add(((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamHeader);
                }
                else
                {
                    // First page of the section: the f variant, if it holds more than 10 bytes,
                    // takes precedence over the other two.
                    if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeaderf.len > 10)
                    {
                        returnStr.Add(((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeaderf);
                    }
                    else
                    {
                        if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeader.len > 10)
                        {
                            returnStr.Add(((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeader);
                        }
                        else
                        {
                            if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeaderr.len > 10)
                            {
                                returnStr.Add(((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeaderr);
                            }
                        }
                    }
                }

                // Footer choice follows the same order as the header: caller footer, then f, plain
                // and r variants for a section's first page.
                if (ts.Footer.Length > 0)
                {
                    returnStr.Add(((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamFooter);
                }
                else
                {
                    if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamFooterf.len > 10)
                    {
                        returnStr.Add(((HeaderFooterStruct)tf.HeaderFooter[sect]).streamFooterf);
                    }
                    else
                    {
                        if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamFooter.len > 10)
                        {
                            returnStr.Add(((HeaderFooterStruct)tf.HeaderFooter[sect]).streamFooter);
                        }
                        else
                        {
                            if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamFooterr.len > 10)
                            {
                                returnStr.Add(((HeaderFooterStruct)tf.HeaderFooter[sect]).streamFooterr);
                            }
                        }
                    }
                }
            }
            else
            {
                //Assigning Headers!
                if (ts.Header.Length > 0)
                {
                    returnStr.Add(((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamHeader);
                }
                else
                {
                    // Later pages in a section skip the f variants and fall back from the plain
                    // stream to the r stream.
                    if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeader.len > 10)
                    {
                        returnStr.Add(((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeader);
                    }
                    else
                    {
                        if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeaderr.len > 10)
                        {
                            returnStr.Add(((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeaderr);
                        }
                    }
                }
                //Assigning Footers!
                if (ts.Footer.Length > 0)
                {
                    returnStr.Add(((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamFooter);
                }
                else
                {
                    if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamFooter.len > 10)
                    {
                        returnStr.Add(((HeaderFooterStruct)tf.HeaderFooter[sect]).streamFooter);
                    }
                    else
                    {
                        if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamFooterr.len > 10)
                        {
                            returnStr.Add(((HeaderFooterStruct)tf.HeaderFooter[sect]).streamFooterr);
                        }
                    }
                }


            }
            // A page number is drawn only when a header/footer parse recorded a non-zero pgnSize
            // for this section.
            if (((HeaderFooterStruct)tf.HeaderFooter[sect]).pgnSize != 0)
            {
                // With pgnTitle set, the number is left off page 0 of the whole document
                // (pp.curPage), not off the first page of each section.
                if (!(tf.pgnTitle == 1 && pp.curPage == 0))
                {
                    returnStr.Add("BT\r");
                    returnStr.Add("/F");
                    returnStr.Add(tf.pgnFont.ToString());
                    returnStr.Add(" ");
                    // CultureInfo("") is the invariant culture, so the decimal separator is a dot
                    // whatever the machine locale; "#.00" gives "10.00" for 10 and ".50" for 0.5.
                    returnStr.Add(((HeaderFooterStruct)tf.HeaderFooter[sect]).pgnSize.ToString("#.00", new CultureInfo("")));

                    returnStr.Add(" Tf");
                    returnStr.Add("\r");
                    returnStr.Add("1 0 0 1 ");
                    returnStr.Add(((HeaderFooterStruct)tf.HeaderFooter[sect]).pgnCurX.ToString("#.000", new CultureInfo("")));
                    returnStr.Add(" ");
                    returnStr.Add(((HeaderFooterStruct)tf.HeaderFooter[sect]).pgnCurY.ToString("#.000", new CultureInfo("")));
                    returnStr.Add(" Tm");
                    returnStr.Add("\r");
                    returnStr.Add("(");
                    // The printed number is the zero-based document page plus the start value read
                    // in FirstView; curPage 2 with pgnStart 1 prints "3".
                    returnStr.Add((pp.curPage + tf.pgnStart).ToString());
                    returnStr.Add(")Tj");
                    returnStr.Add("\r");
                    returnStr.Add("ET");
                    returnStr.Add("\r");
                }
            }

            return returnStr;
        }

        /// <summary>
        /// Returns how far below the top margin the body must start to clear this page's header,
        /// using the same stream choice as GetStreamHeaderFooterForPage. On a section's first page
        /// an f header gives addHeaderfMargin; a plain or r header gives addHeaderMargin, which
        /// both share. With no header stream over 10 bytes the result is 0.
        /// </summary>
        private float GetHeaderMargin(int numPage, int sect, TextFormat tf)
        {
            float ret = 0;
            if (numPage == 0)
            {   //This is first page!
                //Assigning Headers!
                if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeaderf.len > 10)
                {
                    ret = ((HeaderFooterStruct)tf.HeaderFooter[sect]).addHeaderfMargin;
                }
                else
                {
                    if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeader.len > 10)
                    {
                        ret = ((HeaderFooterStruct)tf.HeaderFooter[sect]).addHeaderMargin;
                    }
                    else
                    {
                        if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeaderr.len > 10)
                        {
                            ret = ((HeaderFooterStruct)tf.HeaderFooter[sect]).addHeaderMargin;
                        }
                    }
                }
            }
            else
            {
                if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeader.len > 10 || ((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeaderr.len > 10)
                {
                    ret = ((HeaderFooterStruct)tf.HeaderFooter[sect]).addHeaderMargin;
                }
            }
            return ret;
        }

        /// <summary>
        /// Margins and page size marked auto (or given as -1) take the values read from the
        /// document for this section. Explicit caller values are left in place. On every page the
        /// size is then turned to the requested orientation.
        /// </summary>
        private void SetMargin(int numSect, PageProperties pp, ePageStyle ps)
        {
            if (ps.PageMarginBottom.GetAuto() == true) { pp.pageMarginBottom = (float)pp.arPageMarginBottom[numSect]; }
            if (ps.PageMarginTop.GetAuto() == true) { pp.pageMarginTop = (float)pp.arPageMarginTop[numSect]; }
            if (ps.PageMarginRigth.GetAuto() == true) { pp.pageMarginRight = (float)pp.arPageMarginRight[numSect]; }
            if (ps.PageMarginLeft.GetAuto() == true) { pp.pageMarginLeft = (float)pp.arPageMarginLeft[numSect]; }
            // -1 for width or height means the document's value for this section is used; the
            // per-section lists were filled by the first scan in FirstView.
            if (ps.PageSize.PageWidth == -1) { pp.pageWidth = (float)pp.arPageWidth[numSect]; }
            if (ps.PageSize.PageHeight == -1) { pp.pageHeight = (float)pp.arPageHeight[numSect]; }
            SetOrientation(pp, ps);
        }

        /// <summary>
        /// Swaps width and height to match the requested orientation and leaves them as they are
        /// for eDefault. A setting other than landscape turns a wider-than-tall page upright, and a
        /// setting other than portrait turns a taller-than-wide page on its side. For example, 612
        /// x 792 with landscape becomes 792 x 612.
        /// </summary>
        private void SetOrientation(PageProperties pp, ePageStyle ps)
        {
            if (ps.PageOrientation.PageOrientation != (int)ePageOrientation.eDefault)
            {
                if (ps.PageOrientation.PageOrientation != (int)ePageOrientation.eLandscape && pp.pageWidth > pp.pageHeight)
                {
                    float tw = pp.pageWidth;
                    pp.pageWidth = pp.pageHeight;
                    pp.pageHeight = tw;
                }
                if (ps.PageOrientation.PageOrientation != (int)ePageOrientation.ePortrait && pp.pageWidth < pp.pageHeight)
                {
                    float tw = pp.pageWidth;
                    pp.pageWidth = pp.pageHeight;
                    pp.pageHeight = tw;
                }
            }
        }

        /// <summary>
        /// Lays out one page from where the shared tf position stands, attaches its header, footer
        /// and fixed text, stores the Page in kids and advances pp.curPage. It returns the parser's
        /// result: 1 when more text remains, 2 at the end; it also returns 2 once the page limit
        /// below is reached.
        /// </summary>
        private int AddPage(XRef xref, byte[] rtfByte, int posEndRtf, eTextStyle ts, ePageStyle ps, string note)
        {
            int stopPage = 0;

            Parser parser = new Parser();
            // Margins and size are reapplied on every page, because the previous page may have
            // crossed into a section with other settings.
            SetMargin(this.tf.sectNumber, this.pp, ps);
            // Body starts below the top margin and any header drop; for example, 792 - 72 - 20
            // puts the first line at y 700.
            this.pp.cury = this.pp.pageHeight - this.pp.pageMarginTop - GetHeaderMargin(this.tf.numPageInSect, this.tf.sectNumber, this.tf);

            Page page = new Page(xref, rtfByte, this.pp, this.tf,
                this.fontDriver, this.colDriver, this.imgDriver);
            
            // Every page adds one more link entry, with fixed rectangle offsets and a fixed
            // address, to the shared tf.arUrlAddres list.
            UrlStruct urls = new UrlStruct();
            urls.posClose = 5;
            urls.bposx = 15;
            urls.bposy = 10;
            urls.eposx = 213;
            urls.eposy = -9;
            urls.UrlAddres.Add("www.vendor.example/products/pdf-metamorphosis/order.php");
            tf.arUrlAddres.Add(urls);
            
            // Captured before parsing because LaunchParser may move tf into the next section; the
            // header, footer and page-in-section count must follow the section in which this page
            // began.
            int oldSectN = tf.sectNumber;
            int oldNumPageInSect = this.tf.numPageInSect;
            stopPage = page.LaunchParser(xref, parser,
                posEndRtf, ts, ps, tblp);
            
            //Page Numbering
            if ((this.tf.posNumPages > 0) && (this.pp.curPage != -1))
            {
                // Records where in this page's stream the total page count belongs, as the
                // header's stored offset plus the length of the body stream.
                this.tf.arPosNumPages.Add(this.tf.posNumPages + parser.toStream.len);
            }
            
            // Header, footer and page number go after the body content, so in PDF painting order
            // they are drawn after it.
            parser.toStream.Add(this.GetStreamHeaderFooterForPage(oldNumPageInSect, oldSectN, this.tf, ts));
            page.WriteMediaBox(this.pp.pageWidth, this.pp.pageHeight);
            page.WriteResources(xref);
            page.WriteContents(xref);

            // Page counter within the section restarts at 0 when this page ended in a new section,
            // so the next page is treated as that section's first.
            if (oldSectN == this.tf.sectNumber)  //if section not change
            {
                this.tf.numPageInSect++;
            }
            else
            {
                this.tf.numPageInSect = 0;
            }

            //Trial version!
            if (this.pp.curPage >= 10)
            {
                // pp.curPage is the zero-based index of this page, so the page with index 10 is
                // the last one added and a document yields at most 11 pages.
                stopPage = 2;
            }

            //Trial watermark!
            if (stopPage == 2)
            {
                // On the final page three lines of fixed text at y 46, 28 and 10 are added to the
                // parser stream at size 14.70; on every other page one smaller line goes at y 10.
                // They are added after WriteContents has been called for the page.
                parser.toStream.Add(" BT .50 .50 .50 rg\r /F0 14.70 Tf\r 1 0 0 1 15.00 46.00 Tm\r");
                parser.toStream.Add("(Converted by trial version of the Pdf Metamorphosis .NET) Tj\rET\r");
                parser.toStream.Add(" BT .50 .50 .50 rg\r /F0 14.70 Tf\r 1 0 0 1 15.00 28.00 Tm\r");
                parser.toStream.Add("(Trial version converts only first 10 pages!) Tj\rET\r");
                parser.toStream.Add(" BT .50 .50 .90 rg\r /F0 14.70 Tf\r 1 0 0 1 15.00 10.00 Tm\r");
                parser.toStream.Add("(Get the full featured version now!) Tj\rET\r");
            }
            else
            {
                parser.toStream.Add(" BT .50 .50 .90 rg\r /F0 8.21 Tf\r 1 0 0 1 15.00 10.00 Tm\r");
                parser.toStream.Add("(unregistered version, please register on www.vendor.example) Tj\rET\r");
            }

            page.WriteLinks(xref);
            // Page order in kids is creation order, which WriteKids uses for page numbers.
            kids.Add(page);
            this.pp.curPage++;
            return stopPage;
        }

        /// <summary>
        /// Writes the /Kids array of page references and, when PageNumFormat asks for it, appends a
        /// page-number text block to each page's content stream. Placeholders are replaced only in
        /// the two casings shown, so "{Page}" stays as typed. Position uses the final values in pp,
        /// the same for every page.
        /// </summary>
        public void WriteKids(ePageStyle ps)
        {
            this.s.Add("/Kids [");
            for (int i = 0; i < kids.Count; i++)
            {
                this.s.Add(" ");
                this.s.Add(((Page)this.kids[i]).GetRef());

                // An empty format, or one containing "{none}" in any case, leaves pages without a
                // number.
                if (ps.PageNumFormat != "" && ps.PageNumFormat.ToLower().IndexOf("{none}") == -1)
                {
                    ((Page)this.kids[i]).stream.contents.Add("BT\r");
                    string pnum = ps.PageNumFormat;
                    pnum = pnum.Replace("{NUMPAGES}", kids.Count.ToString());
                    pnum = pnum.Replace("{numpages}", kids.Count.ToString());
                    
                    // Page numbers are one-based from the position in kids; the second of three
                    // pages with "Page {PAGE} of {NUMPAGES}" reads "Page 2 of 3".
                    pnum = pnum.Replace("{PAGE}", (i + 1).ToString());
                    pnum = pnum.Replace("{page}", (i + 1).ToString());
                    
                    ((Page)this.kids[i]).stream.contents.Add("0 g\r");
                    ((Page)this.kids[i]).stream.contents.Add("/F0 10 Tf\r");
                    ((Page)this.kids[i]).stream.contents.Add("1 0 0 1 ");
                    ((Page)this.kids[i]).stream.contents.Add((this.pp.pageWidth - this.pp.pageMarginRight - (pnum.Length * 5)).ToString("#.000", new System.Globalization.CultureInfo("")));
                    ((Page)this.kids[i]).stream.contents.Add(" 15.00 Tm");
                    ((Page)this.kids[i]).stream.contents.Add("\r");
                    ((Page)this.kids[i]).stream.contents.Add("(" + pnum + ") Tj");
                    ((Page)this.kids[i]).stream.contents.Add("\r");
                    ((Page)this.kids[i]).stream.contents.Add("ET\r");
                }
            }
            this.s.Add("]\r");
        }

        /// <summary>
        /// Count of direct kids, which matches the number of pages AddPage created.
        /// </summary>
        public void WriteCount()
        {
            this.s.Add("/Count ");
            this.s.Add(kids.Count.ToString());
            this.s.Add("\r");
        }

        /// <summary>
        /// Reads a run of decimal digit bytes at PosStringRtf as a non-negative integer and leaves
        /// PosStringRtf on the last digit. It returns -1 without moving when the position is out of
        /// range or does not start with a digit. For "305x" starting at the 3, it returns 305 and
        /// moves the position on by 2.
        /// </summary>
        private int ReadInt(byte[] rtfByte, ref int PosStringRtf) //convert the text into an integer
        {
            int i = 0;
            int value = 0;
            if (PosStringRtf < 0 || PosStringRtf >= rtfByte.Length) { return -1; }
            if (rtfByte[PosStringRtf + i] < 48 || rtfByte[PosStringRtf + i] > 57) { return -1; }
            while (PosStringRtf + i < rtfByte.Length)
            {
                if (rtfByte[PosStringRtf + i] < 48 || rtfByte[PosStringRtf + i] > 57)
                {
                    break;
                }
                value *= 10;
                value = value + rtfByte[PosStringRtf + i] - 48;
                i++;
            }
            // Position stops on the last digit, not after it, so a caller's i++ moves to the first
            // byte after the number.
            PosStringRtf = PosStringRtf + i - 1;
            return value;
        }

        /// <summary>
        /// True for the bytes that may end a control word's letters: space, either brace,
        /// backslash, CR, LF, zero and any digit. A digit counts so that control words carrying a
        /// number still match.
        /// </summary>
        private bool TestCloseWord(byte simvol)
        {
            switch (simvol)
            {
                case 32: return true;
                case 123: return true;
                case 125: return true;
                case 92: return true;
                case 13: return true;
                case 10: return true;
                case 0: return true;
                default:
                    if (simvol >= 48 && simvol <= 57) { return true; }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Replaces b with a copy that is sizeAdd bytes longer; the added bytes are zero. Callers
        /// holding the old array keep the old, shorter one.
        /// </summary>
        private void Newstr(ref byte[] b, int sizeAdd)
        {
            byte[] a = new byte[b.Length + sizeAdd];

            for (int i = 0; i < b.Length; i++)
            {
                a[i] = b[i];
            }
            b = a;
        }

        /// <summary>
        /// Linear search of the style numbers; returns the index of the first match, which is also
        /// the index of that style's bytes in arStyleByte, or -1 when the style was never defined.
        /// </summary>
        private int GetNumInArrayStyle(int numInStyle, ArrayList arStyleNum)
        {
            for (int i = 0; i < arStyleNum.Count; i++)
            {
                if ((int)arStyleNum[i] == numInStyle)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Inserts newb's bytes after the byte at pos, growing b with Newstr. For b "abc", newb
        /// "XY" and pos 1, the tail is shifted up by 2 and the result is "abXYc". An empty newb
        /// leaves b untouched.
        /// </summary>
        private void InsertByte(ref byte[] b, ByteClass newb, int pos)
        {
            int baseLength = b.Length;
            int addLength = newb.len;
            if (addLength == 0) return;

            Newstr(ref b, newb.len);

            int i = 0;
            for (i = baseLength - 1; i >= pos; i--)
            {
                b[addLength + i] = b[i];
            }
            for (; addLength > 0; addLength--)
            {
                b[i + (addLength) + 1] = newb.b[(addLength) - 1];
            }
            baseLength = baseLength + addLength;
        }

        /// <summary>
        /// Prepares all document-wide state before the first page. An RTF-only scan expands style
        /// references, registers fonts and colours, and records per-section margins and sizes.
        /// Defaults are then set for fonts, colours and formatting ranges, and caller overrides are
        /// applied. A second scan renders every header and footer to content streams per section.
        /// Finally, positions and counters are reset for AddPage.
        /// </summary>
        private void FirstView(XRef xref, ref byte[] rtfByte, Fonts f, Colors c, ref int posEndRtf, eTextStyle ts, ePageStyle ps) //Define the basic parameters of the document
        {
            // Section 0 of every per-section list starts from the values the constructor took from
            // ps; page-size and margin control words later overwrite the current section's entry.
            this.pp.arPageMarginLeft.Add(this.pp.pageMarginLeft);
            this.pp.arPageMarginRight.Add(this.pp.pageMarginRight);
            this.pp.arPageMarginTop.Add(this.pp.pageMarginTop);
            this.pp.arPageMarginBottom.Add(this.pp.pageMarginBottom);
            this.pp.arPageWidth.Add(this.pp.pageWidth);
            this.pp.arPageHeight.Add(this.pp.pageHeight);
            // Each section starts with sectSbk 3; a section-break control word found later sets
            // the current entry to 1.
            this.tf.sectSbk.Add(3);
            int i = 0;
            // Kept at -1 while header and footer content is parsed, and set to 0 at the end just
            // before the first AddPage.
            this.pp.curPage = -1;
            
            int rtfEnd = posEndRtf;
            ByteClass fontName = new ByteClass(20);
            fontName.Add("Times");
            // This is the first font registered, so it sits at index 0 of the font table; the
            // default-font choice below counts on that.
            f.AddFont(xref, -2007, fontName);
            fontName.Clear();


            if (ts.InputFormat.InputFormat == (int)eInputFormat.RTF)
            {
                // The bound leaves eight bytes of look-ahead for the byte-by-byte control-word
                // matches; the longer matches also check the buffer length themselves.
                while (i < rtfEnd - 8)
                {
                    #region stylesheet
                    if (rtfByte[i] == 92)
                    {
                        if (i + 11 < rtfByte.Length && rtfByte[i + 1] == 115 && rtfByte[i + 2] == 116 && rtfByte[i + 3] == 121 && rtfByte[i + 4] == 108 && rtfByte[i + 5] == 101 && rtfByte[i + 6] == 115 && rtfByte[i + 7] == 104 && rtfByte[i + 8] == 101 && rtfByte[i + 9] == 101 && rtfByte[i + 10] == 116 && TestCloseWord(rtfByte[i + 11]))
                        {
                            // The whole style sheet is the group around this control word; its
                            // closing brace bounds the loop below.
                            int end = CutBrackets(this.tf, i);

                            i = i + 11;

                            // arStyleNum gets a style number when a style starts, while
                            // arStyleByte gets that style's collected control words when the next
                            // one starts (or after the loop), so the same index in both lists
                            // refers to the same style.
                            bool firstControlWord = true;
                            ArrayList arStyleByte = new ArrayList();
                            ArrayList arStyleNum = new ArrayList();

                            ByteClass styleBytes = new ByteClass();
                            ByteClass keyWord = new ByteClass();

                            while (i < end)
                            {
                                if (rtfByte[i] == 92)
                                {
                                    keyWord.Clear();
                                    keyWord.Add(RtfControlWordRead(rtfByte, ref i));

                                    if (firstControlWord == true)
                                    {
                                        // The first keyword of the sheet opens style one: "\s"
                                        // with a digit supplies its number and is not kept as
                                        // formatting, while anything else makes it style 0 and is
                                        // kept.
                                        if (keyWord.b[1] == 115 && keyWord.b[2] >= 48 && keyWord.b[2] <= 57)
                                        {
                                            int posNum = 2;
                                            arStyleNum.Add(ReadInt(keyWord.b, ref posNum));
                                            keyWord.Clear();
                                        }
                                        else
                                        { arStyleNum.Add(0); }
                                        styleBytes.Add(keyWord);
                                        firstControlWord = false;
                                        continue;
                                    }
                                    else
                                    {
                                        // A later "\s" with a digit closes the style being
                                        // collected and starts a new one; text such as style names
                                        // is never collected, only control words.
                                        if (keyWord.b[1] == 115 && keyWord.b[2] >= 48 && keyWord.b[2] <= 57)
                                        {
                                            int posNum = 2;
                                            ByteClass style = new ByteClass(styleBytes.len + 1);
                                            style.Add(styleBytes);
                                            arStyleByte.Add(style);
                                            styleBytes.Clear();
                                            arStyleNum.Add(ReadInt(keyWord.b, ref posNum));
                                            continue;
                                        }
                                        else
                                        {
                                            styleBytes.Add(keyWord);
                                            // A keyword whose second byte is 42 makes the scan
                                            // jump to the end of its enclosing group, so that
                                            // group's contents are not collected.
                                            if (keyWord.b[1] == 42)
                                            {
                                                i = CutBrackets(this.tf, i);
                                                i--;
                                            }
                                        }
                                    }
                                }
                                i++;
                            }

                            // The last style's bytes are stored here, since no following "\s"
                            // closed it inside the loop.
                            ByteClass b = new ByteClass(styleBytes.len + 1);
                            b.Add(styleBytes);
                            arStyleByte.Add(b);
                            styleBytes.Clear();

                            // After the style sheet, each "\s" reference up to the end of the text
                            // is expanded in place by inserting that style's formatting before it.
                            // This way the page parser sees the formatting directly. The scan then
                            // goes on from the style sheet's end over the expanded text.
                            int afterStyleSheet = i;
                            for (; i < posEndRtf - 2; i++)
                            {
                                if (rtfByte[i] == 92 && rtfByte[i + 1] == 115 && rtfByte[i + 2] >= 48 && rtfByte[i + 2] <= 57)
                                {
                                    int posNum = i + 2;
                                    int numInStyle = ReadInt(rtfByte, ref posNum);
                                    int numInArrayStyle = GetNumInArrayStyle(numInStyle, arStyleNum);

                                    if (numInArrayStyle != -1)
                                    {
                                        // Inserting after byte i - 1 places the style's bytes just
                                        // before the backslash of the reference, which itself
                                        // stays in the text.
                                        InsertByte(ref rtfByte, (ByteClass)arStyleByte[numInArrayStyle], i - 1);
                                    }

                                    this.tf.posRtf = posNum;
                                    // i and posEndRtf move by the inserted length; for a 12-byte
                                    // style, i lands back on the reference's backslash and the
                                    // text end grows by 12.
                                    int add = numInArrayStyle != -1 ? ((ByteClass)arStyleByte[numInArrayStyle]).len : 0;
                                    i = i + add;
                                    posEndRtf = posEndRtf + add;
                                }
                            }

                            // Every brace offset after an insertion has shifted, so the map is
                            // rebuilt; without this CutBrackets would return stale positions for
                            // the rest of FirstView.
                            CutBracketsWrite(rtfByte, this.tf);
                            // The scan resumes right after the style sheet, now reading the
                            // expanded text, and rtfEnd takes the new end.
                            i = afterStyleSheet;
                            rtfEnd = posEndRtf;
                        }
                        #endregion

                        //embed fonts...
                        if (ts.FontFace.FontFace == -1 && i + 8 < rtfByte.Length && rtfByte[i + 1] == 102 && rtfByte[i + 2] == 111 && rtfByte[i + 3] == 110 && rtfByte[i + 4] == 116 && rtfByte[i + 5] == 116 && rtfByte[i + 6] == 98 && rtfByte[i + 7] == 108 && TestCloseWord(rtfByte[i + 8]) && f.FontTable.Count < 2)
                        {
                            // Reads the font table only when the caller chose no font and only
                            // while the table holds fewer than 2 entries, which in practice means
                            // only the first time. Each entry's number and name are registered
                            // with AddFont, so later font numbers in the text map to table
                            // entries.
                            int end = CutBrackets(this.tf, i);
                            i = i + 8;
                            for (; i < end; i++)
                            {
                                // Each "\f" with a closing byte starts one font entry; its number
                                // is read and the entry's name runs to the end of that entry's
                                // group.
                                if (i + 3 < rtfByte.Length && rtfByte[i + 1] == 92 && rtfByte[i + 2] == 102 && TestCloseWord(rtfByte[i + 3]))
                                {
                                    i = i + 3;
                                    int fontNum = ReadInt(rtfByte, ref i);
                                    i++;
                                    int end1 = CutBrackets(this.tf, i);
                                    ByteClass str = new ByteClass(200);
                                    for (; i < end1; i++)
                                    {
                                        // A starred group inside an entry is skipped by jumping to
                                        // its closing brace; the i-- offsets the loop's i++.
                                        if (rtfByte[i] == 123 && rtfByte[i + 1] == 92 && rtfByte[i + 2] == 42)
                                        {
                                            i = CutBrackets(this.tf, i + 1);
                                            i--;
                                        }
                                        else
                                        {
                                            // A nine-byte control word matched here is stepped
                                            // over together with its number, so the number does
                                            // not go into the name.
                                            if (i + 8 < rtfByte.Length && rtfByte[i] == 92 && rtfByte[i + 1] == 102 && rtfByte[i + 2] == 99 && rtfByte[i + 3] == 104 && rtfByte[i + 4] == 97 && rtfByte[i + 5] == 114 && rtfByte[i + 6] == 115 && rtfByte[i + 7] == 101 && rtfByte[i + 8] == 114)
                                            {
                                                i = i + 8;
                                                ReadInt(rtfByte, ref i);
                                            }
                                            if (rtfByte[i] == 92)
                                            {
                                                // Any other control word is skipped along with its
                                                // digits and a following ';'; only bytes outside
                                                // control words become the font name.
                                                for (; i + 1 < rtfByte.Length && (!TestCloseWord(rtfByte[i + 1]) || (rtfByte[i + 1] >= 48 && rtfByte[i + 1] <= 57) || rtfByte[i + 1] == 59); i++) ;
                                            }
                                            else
                                            {
                                                str.Add(rtfByte[i]);
                                            }
                                        }

                                    }
                                    f.AddFont(xref, fontNum, str);
                                }
                            }
                            continue;
                        }

                        //Make color table to contain all colors needed
                        if (i + 8 < rtfByte.Length && rtfByte[i + 1] == 99 && rtfByte[i + 2] == 111 && rtfByte[i + 3] == 108 && rtfByte[i + 4] == 111 && rtfByte[i + 5] == 114 && rtfByte[i + 6] == 116 && rtfByte[i + 7] == 98 && rtfByte[i + 8] == 108)
                        {
                            // Builds colour entries from the colour table group in the order they
                            // appear, so colour numbers used in the text index into colDriver.
                            i = i + 9;
                            int end = CutBrackets(this.tf, i);
                            int red = 0;
                            int green = 0;
                            int blue = 0;
                            for (; i <= end; i++)
                            {
                                if (i + 4 < rtfByte.Length && rtfByte[i] == 92 && rtfByte[i + 1] == 114 && rtfByte[i + 2] == 101 && rtfByte[i + 3] == 100 && TestCloseWord(rtfByte[i + 4]))
                                {
                                    i = i + 4;
                                    red = ReadInt(rtfByte, ref i);
                                    // Fixed offsets expect the three components written back to
                                    // back with no spaces: after red's last digit, +7 reaches
                                    // green's first digit and then +6 reaches blue's. For
                                    // "\red255\green0\blue0;" this gives (255,0,0); any other
                                    // layout makes ReadInt return -1.
                                    i = i + 7;
                                    green = ReadInt(rtfByte, ref i);
                                    i = i + 6;
                                    blue = ReadInt(rtfByte, ref i);
                                }
                                // Each ';' closes one entry, so the leading ';' of a table (before
                                // any "\red") adds black (0,0,0) as the first colour.
                                if (i < rtfByte.Length && rtfByte[i] == 59)
                                {
                                    c.AddColor(red, green, blue);
                                    green = blue = red = 0;
                                }
                            }
                        }

                        #region sectionRegionWork
                        if (i + 5 < rtfByte.Length && rtfByte[i + 1] == 115 && rtfByte[i + 2] == 101 && rtfByte[i + 3] == 99 && rtfByte[i + 4] == 116 && TestCloseWord(rtfByte[i + 5]))
                        {
                            // A new section inherits the previous section's margins and page size;
                            // page-size and margin control words found later change only the new
                            // entry.
                            this.tf.sectSbk.Add(3);
                            this.tf.sectNumber++;

                            float fl;
                            fl = (float)(this.pp.arPageMarginLeft[this.pp.arPageMarginLeft.Count - 1]);
                            this.pp.arPageMarginLeft.Add(fl);
                            fl = (float)(this.pp.arPageMarginRight[this.pp.arPageMarginRight.Count - 1]);
                            this.pp.arPageMarginRight.Add(fl);
                            fl = (float)(this.pp.arPageMarginTop[this.pp.arPageMarginTop.Count - 1]);
                            this.pp.arPageMarginTop.Add(fl);
                            fl = (float)(this.pp.arPageMarginBottom[this.pp.arPageMarginBottom.Count - 1]);
                            this.pp.arPageMarginBottom.Add(fl);
                            fl = (float)(this.pp.arPageWidth[this.pp.arPageWidth.Count - 1]);
                            this.pp.arPageWidth.Add(fl);
                            fl = (float)(this.pp.arPageHeight[this.pp.arPageHeight.Count - 1]);
                            this.pp.arPageHeight.Add(fl);
                        }


                        if (i + 8 < rtfByte.Length && rtfByte[i + 1] == 115 && rtfByte[i + 2] == 98 && rtfByte[i + 3] == 107 && rtfByte[i + 4] == 110 && rtfByte[i + 5] == 111 && rtfByte[i + 6] == 110 && rtfByte[i + 7] == 101 && TestCloseWord(rtfByte[i + 8]))
                        {
                            i = i + 8;
                            // This control word changes only the break setting of the current,
                            // most recently added section.
                            tf.sectSbk[tf.sectSbk.Count - 1] = 1;
                            continue;
                        }
                        #endregion

                        #region pageHeight
                        if (i + 7 < rtfByte.Length && rtfByte[i + 1] == 112 && rtfByte[i + 2] == 97 && rtfByte[i + 3] == 112 && rtfByte[i + 4] == 101 && rtfByte[i + 5] == 114 && rtfByte[i + 6] == 104 && TestCloseWord(rtfByte[i + 7]))
                        {
                            i = i + 7;
                            // The number is divided by 20 in integer arithmetic before becoming a
                            // float: 15840 gives 792 and 12250 gives 612, not 612.5. A missing
                            // number gives -1 / 20, which is 0.
                            pp.pageHeight = ReadInt(rtfByte, ref i) / 20;
                            pp.arPageHeight[tf.sectNumber] = pp.pageHeight;
                            continue;
                        }
                        #endregion

                        #region pageWidth
                        if (i + 7 < rtfByte.Length && rtfByte[i + 1] == 112 && rtfByte[i + 2] == 97 && rtfByte[i + 3] == 112 && rtfByte[i + 4] == 101 && rtfByte[i + 5] == 114 && rtfByte[i + 6] == 119 && TestCloseWord(rtfByte[i + 7]))
                        {
                            i = i + 7;
                            pp.pageWidth = ReadInt(rtfByte, ref i) / 20;
                            pp.arPageWidth[tf.sectNumber] = pp.pageWidth;
                            continue;
                        }
                        #endregion

                        #region margleft
                        if (i + 6 < rtfByte.Length && rtfByte[i + 1] == 109 && rtfByte[i + 2] == 97 && rtfByte[i + 3] == 114 && rtfByte[i + 4] == 103 && rtfByte[i + 5] == 108 && TestCloseWord(rtfByte[i + 6]))
                        {
                            i = i + 6;
                            // Margins follow the same rule as page size: value / 20 goes to both
                            // the current value and the current section's entry.
                            pp.pageMarginLeft = ReadInt(rtfByte, ref i) / 20;
                            pp.arPageMarginLeft[tf.sectNumber] = pp.pageMarginLeft;
                            continue;
                        }
                        #endregion

                        #region margright
                        if (i + 6 < rtfByte.Length && rtfByte[i + 1] == 109 && rtfByte[i + 2] == 97 && rtfByte[i + 3] == 114 && rtfByte[i + 4] == 103 && rtfByte[i + 5] == 114 && TestCloseWord(rtfByte[i + 6]))
                        {
                            i = i + 6;
                            pp.pageMarginRight = ReadInt(rtfByte, ref i) / 20;
                            pp.arPageMarginRight[tf.sectNumber] = pp.pageMarginRight;
                            continue;
                        }
                        #endregion

                        #region margbottom
                        if (i + 6 < rtfByte.Length && rtfByte[i + 1] == 109 && rtfByte[i + 2] == 97 && rtfByte[i + 3] == 114 && rtfByte[i + 4] == 103 && rtfByte[i + 5] == 98 && TestCloseWord(rtfByte[i + 6]))
                        {
                            i = i + 6;
                            pp.pageMarginBottom = ReadInt(rtfByte, ref i) / 20;
                            pp.arPageMarginBottom[tf.sectNumber] = pp.pageMarginBottom;
                            continue;
                        }
                        #endregion

                        #region margtop
                        if (i + 6 < rtfByte.Length && rtfByte[i + 1] == 109 && rtfByte[i + 2] == 97 && rtfByte[i + 3] == 114 && rtfByte[i + 4] == 103 && rtfByte[i + 5] == 116 && TestCloseWord(rtfByte[i + 6]))
                        {
                            i = i + 6;
                            pp.pageMarginTop = ReadInt(rtfByte, ref i) / 20;
                            pp.arPageMarginTop[tf.sectNumber] = pp.pageMarginTop;
                            continue;
                        }
                        #endregion

                    }
                    i++;
                }
            }

            // Registered after the document's fonts, so with no document fonts the table is Times
            // then ZapfDingbats.
            fontName.Add("ZapfDingbats");
            f.AddFont(xref, -1, fontName);
            fontName.Clear();

            if (ts.FontFace.FontFace != -1)
            {
                // Caller font choices map to the standard PDF font names; with no match the name
                // stays empty and an unnamed font is still registered.
                if (ts.FontFace.FontFace == (int)eFontFace.Courier) { fontName.Add("Courier"); }
                if (ts.FontFace.FontFace == (int)eFontFace.Arial) { fontName.Add("Helvetica"); }
                if (ts.FontFace.FontFace == (int)eFontFace.TimesNewRoman) { fontName.Add("Times-Roman"); }
                if (ts.FontFace.FontFace == (int)eFontFace.CourierB) { fontName.Add("Courier-Bold"); }
                if (ts.FontFace.FontFace == (int)eFontFace.CourierI) { fontName.Add("Courier-Oblique"); }
                if (ts.FontFace.FontFace == (int)eFontFace.CourierBI) { fontName.Add("Courier-BoldOblique"); }
                if (ts.FontFace.FontFace == (int)eFontFace.ArialB) { fontName.Add("Helvetica-Bold"); }
                if (ts.FontFace.FontFace == (int)eFontFace.ArialI) { fontName.Add("Helvetica-Oblique"); }
                if (ts.FontFace.FontFace == (int)eFontFace.ArialBI) { fontName.Add("Helvetica-BoldOblique"); }
                if (ts.FontFace.FontFace == (int)eFontFace.TimesNewRomanB) { fontName.Add("Times-Bold"); }
                if (ts.FontFace.FontFace == (int)eFontFace.TimesNewRomanI) { fontName.Add("Times-Italic"); }
                if (ts.FontFace.FontFace == (int)eFontFace.TimesNewRomanBI) { fontName.Add("Times-BoldItalic"); }
                if (ts.FontFace.FontFace == (int)eFontFace.Symbol) { fontName.Add("Symbol"); }
                if (ts.FontFace.FontFace == (int)eFontFace.ZapfDingbats) { fontName.Add("ZapfDingbats"); }
                f.AddFont(xref, 0, fontName);
                // A single font range over the whole buffer makes the chosen font apply to all
                // text.
                this.tf.arFont.Add(new PosStruct(0, rtfByte.Length, ((FontOne)f.FontTable[f.FontTable.Count - 1]).nrtf));
            }
            else
            {
                fontName.Add("Helvetica");
                // Slot 0 gets Helvetica only when the document declared no fonts. Otherwise the
                // document's first font, after the trial notice's Times, is the default.
                int first = f.FontTable.Count < 3 ? 2 : 1;
                if (f.FontTable.Count < 3)
                {
                    f.AddFont(xref, 0, fontName);
                }
                // With only Times and ZapfDingbats in the table (Count 2), Helvetica is added at
                // index 2 and used; otherwise index 1 is the first font read from the document.
                this.tf.arFont.Add(new PosStruct(0, rtfByte.Length, ((FontOne)f.FontTable[first]).nrtf));
            }

            // At least one colour must exist, because the default colour range below points at
            // colour 0.
            if (c.ColorTable.Count < 1)
            {
                c.AddColor(0, 0, 0);
            }

            // Default colour range covers the whole buffer, whose length already includes any
            // inserted style bytes.
            tf.arColor.Add(new PosStruct(0, rtfByte.Length, 0));


            // A caller colour is added after the document's colours and every text run uses it;
            // cell backgrounds and highlights keep the document's colour numbers.
            if (ts.FontColor.r != -1 && ts.FontColor.g != -1 && ts.FontColor.b != -1)
            {
                c.AddColor(ts.FontColor.r, ts.FontColor.g, ts.FontColor.b);
                tf.arColor.Clear();
                tf.arColor.Add(new PosStruct(0, rtfByte.Length, c.ColorTable.Count - 1));
            }
            // Each default range covers byte 0 to the buffer length: no bold, italic or caps, arV
            // 1 and arFi 0.
            this.tf.arBold.Add(new PosStruct(0, rtfByte.Length, 0));
            this.tf.arItalic.Add(new PosStruct(0, rtfByte.Length, 0));
            this.tf.arCaps.Add(new PosStruct(0, rtfByte.Length, 0));
            this.tf.arV.Add(new PosStruct(0, rtfByte.Length, 1));
            this.tf.arFi.Add(new PosStruct(0, rtfByte.Length, 0));
            // A caller font size of 0 means use 12.
            if (ts.FontSize == 0)
            {
                tf.arFs.Add(new PosStruct(0, rtfByte.Length, 12));
            }
            else
            {
                tf.arFs.Add(new PosStruct(0, rtfByte.Length, ts.FontSize));
            }

            // Vertical offset and super/subscript ranges start at position 1 rather than 0.
            tf.arUpDn.Add(new PosStruct(1, rtfByte.Length, 0));
            tf.arSuperSub.Add(new PosStruct(1, rtfByte.Length, 1));
            ByteClass hyperbyte = new ByteClass();
            this.tf.arUrlAddres.Add(new UrlStruct(hyperbyte, 1, 1, 1, 1, 0.0f, 1));

            // Default background colour entries span the whole buffer.
            this.tf.arColorBk.Add(new ColorBkStruct(0, 10000, 1, 1, 1, 1, rtfByte.Length));
            this.tf.arColorBk2.Add(new ColorBkStruct(0, 10000, 1, 1, 1, 1, rtfByte.Length));

            if (ts.TextAligment.TextAlignment != -1)
            {
                this.tf.alignmentText = ts.TextAligment.TextAlignment;
            }

            // Caller margins and page size are applied after the scan, so they win over document
            // values in pp's current fields; the per-section lists keep the document values for
            // SetMargin to use when a setting is auto.
            if (ps.PageMarginLeft.GetAuto() != true) { pp.pageMarginLeft = ps.PageMarginLeft.PageMargin; }
            if (ps.PageMarginRigth.GetAuto() != true) { pp.pageMarginRight = ps.PageMarginRigth.PageMargin; }
            if (ps.PageMarginTop.GetAuto() != true) { pp.pageMarginTop = ps.PageMarginTop.PageMargin; }
            if (ps.PageMarginBottom.GetAuto() != true) { pp.pageMarginBottom = ps.PageMarginBottom.PageMargin; }
            if (ps.PageSize.PageHeight != -1) { pp.pageHeight = ps.PageSize.PageHeight; }
            if (ps.PageSize.PageWidth != -1) { pp.pageWidth = ps.PageSize.PageWidth; }

            SetOrientation(pp, ps);

            // Text area is page minus margins; 612 wide with margins of 72 on each side leaves
            // 468.
            pp.textWidth = pp.pageWidth - pp.pageMarginRight - pp.pageMarginLeft;
            pp.textHeight = pp.pageHeight - pp.pageMarginTop - pp.pageMarginBottom;
            pp.curx = pp.pageMarginLeft;
            pp.cury = pp.pageHeight - pp.pageMarginTop;

            // Section 0's header/footer entry; the second scan counts sections again from 0 so
            // that entry k belongs to section k.
            tf.HeaderFooter.Add(new HeaderFooterStruct());
            this.tf.sectNumber = 0;

            #region header/footer
            #region OwnFormatWorkingHeaderFooter

            // Second scan over the expanded text: finds headers and footers and renders each into
            // the current section's HeaderFooterStruct.
            i = 0;
            for (; i < rtfEnd - 8; i++)
            {
                if (rtfByte[i] == 92)
                {
                    // A new section starts with a copy of the previous section's headers and
                    // footers, so a section that defines none keeps the earlier ones.
                    if (rtfByte[i + 1] == 115 && rtfByte[i + 2] == 101 && rtfByte[i + 3] == 99 && rtfByte[i + 4] == 116 && TestCloseWord(rtfByte[i + 5]))
                    {
                        this.tf.sectNumber++;
                        tf.HeaderFooter.Add(new HeaderFooterStruct((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]));
                    }


                    if (rtfByte[i + 1] == 116 && rtfByte[i + 2] == 105 && rtfByte[i + 3] == 116 && rtfByte[i + 4] == 108 && rtfByte[i + 5] == 101 && rtfByte[i + 6] == 112 && rtfByte[i + 7] == 103 && TestCloseWord(rtfByte[i + 8]))
                    {
                        // Turns on the page-number suppression for document page 0 used in
                        // GetStreamHeaderFooterForPage.
                        tf.pgnTitle = 1;
                    }

                    if (rtfByte[i + 1] == 112 && rtfByte[i + 2] == 103 && rtfByte[i + 3] == 110 && rtfByte[i + 4] == 115 && rtfByte[i + 5] == 116 && rtfByte[i + 6] == 97 && rtfByte[i + 7] == 114 && rtfByte[i + 8] == 116 && TestCloseWord(rtfByte[i + 9]))
                    {
                        int posNum = i + 9;
                        // Start value added to the zero-based page index when page numbers are
                        // printed.
                        tf.pgnStart = ReadInt(rtfByte, ref posNum);
                    }


                    // header
                    if (rtfByte[i + 1] == 104 && rtfByte[i + 2] == 101 && rtfByte[i + 3] == 97 && rtfByte[i + 4] == 100 && rtfByte[i + 5] == 101 && rtfByte[i + 6] == 114 && rtfByte[i + 7] == 121 && TestCloseWord(rtfByte[i + 8]))
                    {
                        // Header distance from the page top, value / 20 like the page sizes; the
                        // header parse below starts at pageHeight minus this.
                        i = i + 8;
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posHeaderY = ReadInt(rtfByte, ref i) / 20;
                    }

                    //footer 
                    if (rtfByte[i + 1] == 102 && rtfByte[i + 2] == 111 && rtfByte[i + 3] == 111 && rtfByte[i + 4] == 116 && rtfByte[i + 5] == 101 && rtfByte[i + 6] == 114 && rtfByte[i + 7] == 121 && TestCloseWord(rtfByte[i + 8]))
                    {
                        // Footer distance from the page bottom; the footer parses use it to set
                        // where the footer's last line lands.
                        i = i + 8;
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posFooterY = ReadInt(rtfByte, ref i) / 20;
                    }

                    // header
                    if (rtfByte[i + 1] == 104 && rtfByte[i + 2] == 101 && rtfByte[i + 3] == 97 && rtfByte[i + 4] == 100 && rtfByte[i + 5] == 101 && rtfByte[i + 6] == 114 && TestCloseWord(rtfByte[i + 7]) && ts.Header.Length <= 0)
                    {
                        // Header content is parsed on copies of tf and pp, so the body's position
                        // and formatting stay as they were. The result is stored as this section's
                        // plain header stream.
                        TextFormat tf2 = new TextFormat();
                        PageProperties pp2 = new PageProperties(pp);
                        pp2.cury = pp.pageHeight - ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posHeaderY;
                        tf2.TextFormatCopy(this.tf);
                        tf2.posRtf = i + 6;
                        // A delimiter right after the control word is skipped so it is not parsed
                        // as header text.
                        if (TestCloseWord(rtfByte[tf2.posRtf + 1])) { tf2.posRtf++; }

                        Parser headerFooterParser = new Parser();

                        tf2.getParamParagraph = true;
                        // A bottom margin of -1000 keeps the header parse from reaching the bottom
                        // limit and breaking the page.
                        pp2.pageMarginBottom = -1000;
                        // Parsing stops at the closing brace of the header's group.
                        headerFooterParser.Parse(xref, rtfByte, f, c, this.imgDriver, pp2, tf2, CutBrackets(this.tf, i), ts, ps, new Table());
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamHeader.Clear();
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamHeader.Add(headerFooterParser.toStream);

                        // If the header ran below the top margin, the overshoot becomes
                        // addHeaderMargin: top margin line at 792 - 72 = 720 and header ending at
                        // y 700 gives 20; otherwise 0.
                        if (pp2.cury < pp.pageHeight - pp.pageMarginTop) { ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addHeaderMargin = pp.pageHeight - pp.pageMarginTop - pp2.cury; }
                        else { ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addHeaderMargin = 0; }

                        // A shape placed lower than the header's text pushes the body down to the
                        // shape's lowest point instead.
                        if (tf2.shpPosMinPos != 100000 && tf2.shpPosMinPos < pp2.cury) { ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addHeaderMargin = pp.pageHeight - pp.pageMarginTop - tf2.shpPosMinPos; }

                        // Page-number position and size found inside the header are kept for this
                        // section, along with the page-count offset.
                        this.tf.posNumPages = tf2.posNumPages;
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnCurX = tf2.pgnCurX;
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnCurY = tf2.pgnCurY;
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnSize = tf2.pgnSize;
                    }

                    // hboxfr
                    if (rtfByte[i + 1] == 104 && rtfByte[i + 2] == 101 && rtfByte[i + 3] == 97 && rtfByte[i + 4] == 100 && rtfByte[i + 5] == 101 && rtfByte[i + 6] == 114 && rtfByte[i + 7] == 114 && TestCloseWord(rtfByte[i + 8]) && ts.Header.Length <= 0)
                    {
                        // Same parse as the plain header, stored as the r stream; it also sets
                        // addHeaderMargin, which GetHeaderMargin shares between plain and r
                        // headers.
                        TextFormat tf2 = new TextFormat();
                        PageProperties pp2 = new PageProperties(pp);
                        pp2.cury = pp.pageHeight - ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posHeaderY;
                        tf2.TextFormatCopy(this.tf);
                        tf2.posRtf = i + 7;
                        if (TestCloseWord(rtfByte[tf2.posRtf + 1])) { tf2.posRtf++; }

                        Parser headerFooterParser = new Parser();

                        tf2.getParamParagraph = true;
                        pp2.pageMarginBottom = -1000;
                        headerFooterParser.Parse(xref, rtfByte, f, c, this.imgDriver, pp2, tf2, CutBrackets(this.tf, i), ts, ps, new Table());
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamHeaderr.Clear();
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamHeaderr.Add(headerFooterParser.toStream);

                        if (pp2.cury < pp.pageHeight - pp.pageMarginTop) { ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addHeaderMargin = pp.pageHeight - pp.pageMarginTop - pp2.cury; }
                        else { ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addHeaderMargin = 0; }
                        this.tf.posNumPages = tf2.posNumPages;
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnCurX = tf2.pgnCurX;
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnCurY = tf2.pgnCurY;
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnSize = tf2.pgnSize;
                    }

                    // hboxfl 
                    if (rtfByte[i + 1] == 104 && rtfByte[i + 2] == 101 && rtfByte[i + 3] == 97 && rtfByte[i + 4] == 100 && rtfByte[i + 5] == 101 && rtfByte[i + 6] == 114 && rtfByte[i + 7] == 102 && TestCloseWord(rtfByte[i + 8]) && ts.Header.Length <= 0)
                    {
                        // Same parse again, stored as the f stream, with its own addHeaderfMargin
                        // used only on a section's first page.
                        TextFormat tf2 = new TextFormat();
                        PageProperties pp2 = new PageProperties(pp);
                        pp2.cury = pp.pageHeight - ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posHeaderY;
                        tf2.TextFormatCopy(this.tf);
                        tf2.posRtf = i + 7;
                        if (TestCloseWord(rtfByte[tf2.posRtf + 1])) { tf2.posRtf++; }

                        Parser headerFooterParser = new Parser();

                        tf2.getParamParagraph = true;
                        pp2.pageMarginBottom = -1000;
                        headerFooterParser.Parse(xref, rtfByte, f, c, this.imgDriver, pp2, tf2, CutBrackets(this.tf, i), ts, ps, new Table());
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamHeaderf.Clear();
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamHeaderf.Add(headerFooterParser.toStream);
                        if (pp2.cury < pp.pageHeight - pp.pageMarginTop) { ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addHeaderfMargin = pp.pageHeight - pp.pageMarginTop - pp2.cury; }
                        else { ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addHeaderfMargin = 0; }

                        this.tf.posNumPages = tf2.posNumPages;
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnCurX = tf2.pgnCurX;
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnCurY = tf2.pgnCurY;
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnSize = tf2.pgnSize;
                    }

                    // footer
                    if (rtfByte[i + 1] == 102 && rtfByte[i + 2] == 111 && rtfByte[i + 3] == 111 && rtfByte[i + 4] == 116 && rtfByte[i + 5] == 101 && rtfByte[i + 6] == 114 && TestCloseWord(rtfByte[i + 7]) && ts.Footer.Length <= 0)
                    {

                        // Footer takes two parses of the same group. The first measures its height
                        // from the top of the text area; the second, on fresh copies, draws it so
                        // its last line ends at posFooterY above the page bottom.
                        int end = CutBrackets(this.tf, i);
                        TextFormat tf2 = new TextFormat();
                        PageProperties pp2 = new PageProperties(pp);
                        pp2.cury = pp.pageHeight - pp.pageMarginTop;
                        tf2.TextFormatCopy(this.tf);
                        tf2.posRtf = i + 6;
                        if (TestCloseWord(rtfByte[tf2.posRtf + 1])) { tf2.posRtf++; }
                        Parser headerFooterParser = new Parser();

                        tf2.getParamParagraph = true;
                        headerFooterParser.Parse(xref, rtfByte, f, c, this.imgDriver, pp2, tf2, end, ts, ps, new Table());
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnCurX = tf2.pgnCurX;
                        this.tf.posNumPages = tf2.posNumPages;
                        // Height used by the footer, from the start y down to where the first
                        // parse stopped.
                        float ch = pp.pageHeight - pp.pageMarginTop - pp2.cury;
                        headerFooterParser.toStream.Clear();
                        tf2.TextFormatCopy(this.tf);
                        tf2.headerFooterWrite = -1;
                        pp2.PagePropertiesCopy(this.pp);
                        tf2.posRtf = i + 6;
                        if (TestCloseWord(rtfByte[tf2.posRtf + 1])) { tf2.posRtf++; }
                        // Any part of the footer that exceeds the space between posFooterY and the
                        // bottom margin becomes addFooterMargin. With bottom margin 72 and
                        // posFooterY 36 there are 36 units; a 50-unit footer gives 14 and a
                        // 30-unit one gives 0.
                        if (ch > (pp.pageMarginBottom - ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posFooterY))
                        {
                            ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addFooterMargin = ch - (pp.pageMarginBottom - ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posFooterY);
                        }
                        else { ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addFooterMargin = 0; }
                        // Starting at height + posFooterY makes the footer end about posFooterY
                        // above the page bottom: 30 + 36 starts it at y 66.
                        pp2.cury = ch + ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posFooterY;
                        pp2.pageMarginBottom = -1000;

                        headerFooterParser.Parse(xref, rtfByte, f, c, this.imgDriver, pp2, tf2, end, ts, ps, new Table());
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamFooter.Clear();
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamFooter.Add(headerFooterParser.toStream);
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnCurY = tf2.pgnCurY;
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnSize = tf2.pgnSize;
                    }

                    // footerr
                    if (rtfByte[i + 1] == 102 && rtfByte[i + 2] == 111 && rtfByte[i + 3] == 111 && rtfByte[i + 4] == 116 && rtfByte[i + 5] == 101 && rtfByte[i + 6] == 114 && rtfByte[i + 7] == 114 && TestCloseWord(rtfByte[i + 8]) && ts.Footer.Length <= 0)
                    {
                        // Same two-pass footer handling, stored as the r stream and sharing
                        // addFooterMargin with the plain footer.
                        int end = CutBrackets(this.tf, i);
                        TextFormat tf2 = new TextFormat();
                        PageProperties pp2 = new PageProperties(pp);
                        pp2.cury = pp.pageHeight - pp.pageMarginTop;
                        tf2.TextFormatCopy(this.tf);
                        tf2.posRtf = i + 7;
                        Parser headerFooterParser = new Parser();

                        tf2.getParamParagraph = true;
                        if (TestCloseWord(rtfByte[tf2.posRtf + 1])) { tf2.posRtf++; }
                        headerFooterParser.Parse(xref, rtfByte, f, c, this.imgDriver, pp2, tf2, end, ts, ps, new Table());
                        this.tf.posNumPages = tf2.posNumPages;
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnCurX = tf2.pgnCurX;
                        float ch = pp.pageHeight - pp.pageMarginTop - pp2.cury;
                        headerFooterParser.toStream.Clear();
                        tf2.TextFormatCopy(this.tf);
                        tf2.headerFooterWrite = -1;
                        pp2.PagePropertiesCopy(this.pp);
                        tf2.posRtf = i + 7;
                        if (ch > (pp.pageMarginBottom - ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posFooterY))
                        {
                            ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addFooterMargin = ch - (pp.pageMarginBottom - ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posFooterY);
                        }
                        else { ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addFooterMargin = 0; }
                        pp2.cury = ch + ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posFooterY;
                        pp2.pageMarginBottom = -1000;
                        if (TestCloseWord(rtfByte[tf2.posRtf + 1])) { tf2.posRtf++; }
                        headerFooterParser.Parse(xref, rtfByte, f, c, this.imgDriver, pp2, tf2, end, ts, ps, new Table());
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamFooterr.Clear();
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamFooterr.Add(headerFooterParser.toStream);
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnCurY = tf2.pgnCurY;
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnSize = tf2.pgnSize;
                    }

                    // footerf
                    if (rtfByte[i + 1] == 102 && rtfByte[i + 2] == 111 && rtfByte[i + 3] == 111 && rtfByte[i + 4] == 116 && rtfByte[i + 5] == 101 && rtfByte[i + 6] == 114 && rtfByte[i + 7] == 102 && TestCloseWord(rtfByte[i + 8]) && ts.Footer.Length <= 0)
                    {
                        // Two-pass f footer measured from the very top of the page instead of the
                        // top margin, with its own addFooterfMargin.
                        int end = CutBrackets(this.tf, i);
                        TextFormat tf2 = new TextFormat();
                        PageProperties pp2 = new PageProperties(pp);
                        pp2.cury = pp.pageHeight;
                        tf2.TextFormatCopy(this.tf);
                        tf2.posRtf = i + 7;
                        Parser headerFooterParser = new Parser();

                        tf2.getParamParagraph = true;
                        if (TestCloseWord(rtfByte[tf2.posRtf + 1])) { tf2.posRtf++; }

                        headerFooterParser.Parse(xref, rtfByte, f, c, this.imgDriver, pp2, tf2, end, ts, ps, new Table());
                        this.tf.posNumPages = tf2.posNumPages;
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnCurX = tf2.pgnCurX;
                        // Height here is measured from the page top, to match where this first
                        // parse started.
                        float ch = pp.pageHeight - pp2.cury;
                        headerFooterParser.toStream.Clear();
                        tf2.TextFormatCopy(this.tf);
                        tf2.headerFooterWrite = -1;
                        pp2.PagePropertiesCopy(this.pp);
                        tf2.posRtf = i + 7;

                        if (ch > (pp.pageMarginBottom - ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posFooterY))
                        {
                            ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addFooterfMargin = ch - (pp.pageMarginBottom - ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posFooterY);
                        }
                        else { ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addFooterfMargin = 0; }
                        pp2.cury = ch + ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posFooterY;
                        pp2.pageMarginBottom = -1000;
                        if (TestCloseWord(rtfByte[tf2.posRtf + 1])) { tf2.posRtf++; }
                        headerFooterParser.Parse(xref, rtfByte, f, c, this.imgDriver, pp2, tf2, end, ts, ps, new Table());
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamFooterf.Clear();
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamFooterf.Add(headerFooterParser.toStream);
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnCurY = tf2.pgnCurY;
                        ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnSize = tf2.pgnSize;
                    }

                }
            }
            #endregion
            #region ts.Header
            // A caller header text replaces document headers: it is parsed from its own buffer and
            // stored in the last HeaderFooter entry, which GetStreamHeaderFooterForPage reads for
            // every page.
            if (ts.Header.Length > 0)
            {
                TextFormat tf2 = new TextFormat();
                PageProperties pp2 = new PageProperties(pp);
                pp2.cury = pp.pageHeight - ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posHeaderY;
                tf2.TextFormatCopy(this.tf);
                tf2.posRtf = i + 6;
                if (tf2.posRtf + 1 < rtfByte.Length && TestCloseWord(rtfByte[tf2.posRtf + 1])) { tf2.posRtf++; }

                Parser headerFooterParser = new Parser();

                tf2.getParamParagraph = true;

                pp2.pageMarginBottom = -1000;

                if (ts.Header.Length > 0)
                {
                    // The text is padded with a space on each side, and parsing runs from byte 0
                    // to its length + 2.
                    ByteClass headx = new ByteClass(ts.Header.Length + 2);
                    headx.Add(" ");
                    headx.Add(ts.Header);
                    headx.Add(" ");
                    tf2.posRtf = 0;
                    headerFooterParser.Parse(xref, headx.b, f, c, this.imgDriver, pp2, tf2, ts.Header.Length + 2, ts, ps, new Table());
                }
                else
                {
                    headerFooterParser.Parse(xref, rtfByte, f, c, this.imgDriver, pp2, tf2, CutBrackets(this.tf, i), ts, ps, new Table());
                }
                ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamHeader.Clear();
                ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamHeader.Add(headerFooterParser.toStream);

                if (pp2.cury < pp.pageHeight - pp.pageMarginTop) { ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addHeaderMargin = pp.pageHeight - pp.pageMarginTop - pp2.cury; }
                else { ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addHeaderMargin = 0; }

                // As with document headers, a shape lower than the header's text sets
                // addHeaderMargin from the shape's lowest point.
                if (tf2.shpPosMinPos != 100000 && tf2.shpPosMinPos < pp2.cury) { ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addHeaderMargin = pp.pageHeight - pp.pageMarginTop - tf2.shpPosMinPos; }

                this.tf.posNumPages = tf2.posNumPages;
                ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnCurX = tf2.pgnCurX;
                ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnCurY = tf2.pgnCurY;
                ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnSize = tf2.pgnSize;
            }
            #endregion
            #region ts.Footer
            // A caller footer text is handled like a document footer: one parse measures its
            // height, and a second, after addFooterMargin and the start y are set, renders it into
            // the last entry.
            if (ts.Footer.Length > 0)
            {
                int end = CutBrackets(this.tf, i);
                TextFormat tf2 = new TextFormat();
                PageProperties pp2 = new PageProperties(pp);
                pp2.cury = pp.pageHeight - pp.pageMarginTop;
                tf2.TextFormatCopy(this.tf);
                tf2.posRtf = i + 6;
                if (tf2.posRtf + 1 < rtfByte.Length && TestCloseWord(rtfByte[tf2.posRtf + 1])) { tf2.posRtf++; }
                Parser headerFooterParser = new Parser();

                tf2.getParamParagraph = true;

                if (ts.Footer.Length > 0)
                {
                    ByteClass footx = new ByteClass(ts.Footer.Length + 2);
                    footx.Add(" ");
                    footx.Add(ts.Footer);
                    footx.Add(" ");
                    tf2.posRtf = 0;

                    headerFooterParser.Parse(xref, footx.b, f, c, this.imgDriver, pp2, tf2, ts.Footer.Length + 2, ts, ps, new Table());
                }
                ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnCurX = tf2.pgnCurX;
                this.tf.posNumPages = tf2.posNumPages;
                // Height of the caller footer, measured from the top of the text area as for
                // document footers.
                float ch = pp.pageHeight - pp.pageMarginTop - pp2.cury;
                headerFooterParser.toStream.Clear();
                tf2.TextFormatCopy(this.tf);
                tf2.headerFooterWrite = -1;
                pp2.PagePropertiesCopy(this.pp);
                tf2.posRtf = i + 6;
                if (tf2.posRtf + 1 < rtfByte.Length && TestCloseWord(rtfByte[tf2.posRtf + 1])) { tf2.posRtf++; }
                if (ch > (pp.pageMarginBottom - ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posFooterY))
                {
                    ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addFooterMargin = ch - (pp.pageMarginBottom - ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posFooterY);
                }
                else { ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).addFooterMargin = 0; }
                pp2.cury = ch + ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).posFooterY;
                pp2.pageMarginBottom = -1000;

                if (ts.Footer.Length > 0)
                {
                    ByteClass footx = new ByteClass(ts.Footer.Length + 2);
                    footx.Add(" ");
                    footx.Add(ts.Footer);
                    footx.Add(" ");
                    tf2.posRtf = 0;
                    // Second parse of the same padded text, now starting at height + posFooterY so
                    // it ends near the footer position.
                    headerFooterParser.Parse(xref, footx.b, f, c, this.imgDriver, pp2, tf2, ts.Footer.Length + 2, ts, ps, new Table());
                }

                ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamFooter.Clear();
                ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).streamFooter.Add(headerFooterParser.toStream);
                ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnCurY = tf2.pgnCurY;
                ((HeaderFooterStruct)tf.HeaderFooter[tf.HeaderFooter.Count - 1]).pgnSize = tf2.pgnSize;
            }
            #endregion
            #endregion

            // Position, section and counters are reset so the first AddPage starts at the
            // beginning of the text, in section 0, on that section's first page.
            tf.posRtf = 0;
            this.tf.sectNumber = 0;
            this.tf.numPageInSect = 0;
            pp.curPage = 0;
        }
    }

}
