/*
 * Converts RTF or plain-text bytes into PDF page content, laying the text out line by line and
 * collecting text, font, colour and drawing operators in toStream. For each line Parse first calls
 * ParseLineCorrect on scratch copies of TextFormat and PageProperties with no output stream, to
 * find where the line breaks and how wide and tall it is, then calls it again on the real state to
 * write that line. RtfControlWordDispatch applies each control word to lists in TextFormat; each
 * entry carries the closing brace of its group, found by CutBrackets, and the '}' handling in
 * ParseLineCorrect pops entries whose group has ended. Tables use two passes selected by tbl.pass:
 * the measuring call runs with pass 1, which builds rows and cells, and the writing call with pass
 * 2, which paints fills, borders and cell text. Cell text goes through PaintTextTbl, which runs a
 * fresh Parser over each cell's byte range. Parse returns 1 when the page filled before posEnd and
 * 2 when posEnd was reached.
 */
using System;
using System.IO;
using System.Collections;
using System.Globalization;
using System.Drawing;
using System.Drawing.Imaging;


namespace cyvera
{
	/// <summary>
	/// Class providing allocation text Rtf in a stream of symbols.
	/// </summary>
	public class Parser
	{
		/// <summary>
		/// The kinds RtfControlWordDispatch returns. ParseLineCorrect acts on them: RtfComments
		/// jumps to the end of the current group, RtfSymbol and RtfHexSymbol make the next written
		/// character come from the keyword, RtfControlWord closes any open text run so the next
		/// character opens one with the new settings, and RtfUnknownControlWord changes nothing.
		/// </summary>
		private enum  eRtfKeyWordType
		{
			RtfComments, RtfSymbol, RtfHexSymbol, RtfUnicodeSymbol, RtfControlWord, RtfUnknownControlWord
		};
		
		/// <summary>
		/// PDF content built by Parse for the range it was given, cleared at the start of every
		/// Parse call. PaintTextTbl takes a nested parser's toStream as its result after that
		/// parser's Parse returns.
		/// </summary>
		public ByteClass toStream;				// Index content received Text
		/// <summary>
		/// State of the table being laid out, replaced by a new Table at the start of each Parse
		/// call. tbl.pass is 1 during the measuring call of ParseLineCorrect and 2 during the
		/// writing call, and most table keywords act in only one of them.
		/// </summary>
		public Table tbl;                       // Dimension table
		/// <summary>
		/// Receives a copy of tbl after each measuring call, but only when tbl has at least as many
		/// rows as the copy it already holds.
		/// </summary>
		private Table tblSecondView;			// Dimensions table in second time view
		/// <summary>
		/// Snapshot of tbl. Parse copies it back into tbl before every measuring call, so pass 1
		/// always starts from the same table state, and copies tbl into it again afterwards.
		/// </summary>
		public Table tbls;                      // Dimensions table the previous line    
		public Table tblp;                      // Dimensions table the first cell        

		/// <summary>
		/// The constructor without parameters.
		/// </summary>
		public Parser()
		{
			// Created once; Parse clears it rather than replacing it.
			toStream = new ByteClass();			
		}


		/// <summary>
		/// Find display symbol after the comments "{\stuff ... " or "{*". 
		/// </summary>
		/// <param name="rtfByte">Text Rtf</param>
		/// <param name="pos">The position in the text from which the search starts.</param>
		/// <returns></returns>
		public ArrayList ScanForward(Byte[] rtfByte, int pos)
		{
			// Builds one byte per cell of the next table row. Counting begins at the first \trowd;
			// each \cellx adds 1 if a \clvmrg came before it in that row and 0 otherwise; a second
			// \trowd or any \intbl ends the scan. For example "\trowd\clvmrg\cellx100\cellx200"
			// gives [1, 0]. The \row handling uses the list to decide which vertically merged
			// cells of the finished row continue downward.
			ArrayList al = new ArrayList();
			int tr = 0;
			byte Prop = 0;

			// The loop stops five bytes short of the end so the pos+1 to pos+5 lookahead reads
			// stay inside the buffer.
			for (; pos < rtfByte.Length - 5; pos++)
			{
				if (rtfByte[pos] == 0x5c)
				{
					if (rtfByte[pos + 1] == 't' && rtfByte[pos + 2] == 'r' && rtfByte[pos + 3] == 'o' && rtfByte[pos + 4] == 'w' &&
						rtfByte[pos + 5] == 'd' && TestCloseWord(rtfByte[pos + 6]))
					{
						// tr is 1 once a \trowd has been seen, so a second one starts the row
						// after the scanned one and ends the scan.
						if (tr == 1)
						{
							return al;
						}
						if (tr == 0)
						{
							tr = 1;
						}
						// Jumps over the matched letters; the loop's own pos++ then moves past the
						// last one.
						pos += 5;
					}

					if (rtfByte[pos + 1] == 'i' && rtfByte[pos + 2] == 'n' && rtfByte[pos + 3] == 't' && rtfByte[pos + 4] == 'b' &&
						rtfByte[pos + 5] == 'l' && TestCloseWord(rtfByte[pos + 6]))
					{
						// tr is set to 1 just before the check below, so any \intbl ends the scan
						// with whatever cells were collected.
						if (tr == 0)
						{
							tr = 1;
						}
						if (tr == 1)
						{
							return al;
						}
						pos += 5;
					}

					// A \clvmrg marks the cell whose \cellx comes next; one seen before the first
					// \trowd is ignored.
					if (rtfByte[pos + 1] == 'c' && rtfByte[pos + 2] == 'l' && rtfByte[pos + 3] == 'v' && rtfByte[pos + 4] == 'm' &&
						rtfByte[pos + 5] == 'r' && rtfByte[pos + 6] == 'g' && TestCloseWord(rtfByte[pos + 7]))
					{
						if (tr == 1)
						{
							Prop = 1;
						}
						pos += 6;
					}

					if (rtfByte[pos + 1] == 'c' && rtfByte[pos + 2] == 'e' && rtfByte[pos + 3] == 'l' && rtfByte[pos + 4] == 'l' &&
						rtfByte[pos + 5] == 'x' && TestCloseWord(rtfByte[pos + 6]))
					{
						if (tr == 1)
						{
							// Prop goes back to 0 after each cell, so a flag applies to one \cellx
							// only.
							al.Add(Prop);
							Prop = 0;
						}
						pos += 5;
					}

					// A \par before any \cellx has been collected ends the scan with an empty
					// list, which the \row handling reads as no cell continuing.
					if (rtfByte[pos + 1] == 'p' && rtfByte[pos + 2] == 'a' && rtfByte[pos + 3] == 'r' && TestCloseWord(rtfByte[pos + 4]))
					{
						if (al.Count == 0)
						{
							return al;
						}
						pos += 3;
					}
				}
			}
			return al;
		}


		/// <summary>
		/// To check whether there are comments embedded in the Table.
		/// Searches for the unprocessed text up to the next common block tbl.
		/// </summary>		
		public int ScanIntblEmbeded(Byte[] rtfByte, int pos, TextFormat tf, ref int posProp)
		{
			// Looks ahead from pos for the first table keyword or \itap. If \itap N comes first
			// the result is N - 1, the nesting depth of the coming text; otherwise it is 0. When
			// the depth is above 0, a second scan looks for a "\*\nesttableprops" group met while
			// the tracked depth equals tf.nesting + 1, and sets posProp to the byte just after
			// that keyword.
			int kolintbl = 0;

			bool f = false;
			
			// f stops the loop at the first hit; the for-increment still moves pos one byte on
			// before the test.
			for (; pos < rtfByte.Length - 5 && f == false ; pos++)
			{
				if (rtfByte[pos] == 0x5c)
				{
					// These words end the look-ahead with kolintbl left at 0, meaning the coming
					// text is not in a nested table.
					if (rtfByte[pos + 1] == 't' && rtfByte[pos + 2] == 'r' && rtfByte[pos + 3] == 'o' && rtfByte[pos + 4] == 'w' &&
						rtfByte[pos + 5] == 'd' && TestCloseWord(rtfByte[pos + 6]) || (rtfByte[pos + 1] == 'i' && rtfByte[pos + 2] == 'n' && rtfByte[pos + 3] == 't' &&
						rtfByte[pos + 4] == 'b' && rtfByte[pos + 5] == 'l' && TestCloseWord(rtfByte[pos + 6]) )
						|| (rtfByte[pos + 1] == 'c' && rtfByte[pos + 2] == 'l' && rtfByte[pos + 3] == 'v' &&
						rtfByte[pos + 4] == 'm' && rtfByte[pos + 5] == 'r' && rtfByte[pos + 6] == 'g'
						&& TestCloseWord(rtfByte[pos + 7]))
						|| (rtfByte[pos + 1] == 'c' && rtfByte[pos + 2] == 'e' && rtfByte[pos + 3] == 'l' && rtfByte[pos + 4] == 'l' &&
						rtfByte[pos + 5] == 'x' && TestCloseWord(rtfByte[pos + 6]))
						|| ((rtfByte[pos + 1] == 'r' && rtfByte[pos + 2] == 'o' && rtfByte[pos + 3] == 'w'
						&& TestCloseWord(rtfByte[pos + 4]))))
					{
						f = true;
					}

					// \itap N gives the depth N - 1, so "\itap2" gives 1. ReadInt returns -1 when
					// no digits follow, which gives -2 here and so no second scan.
					if (rtfByte[pos + 1] == 'i' && rtfByte[pos + 2] == 't' && rtfByte[pos + 3] == 'a' && rtfByte[pos + 4] == 'p')
					{
						kolintbl = ReadInt(rtfByte, pos + 5) - 1;
						f = true;
					}
				}
			}
			// posProp stays 0 unless a matching \nesttableprops is found; callers test it for
			// that.
			if (kolintbl > 0)
			{
				posProp = 0;
				// itap follows the \itap values met on the way, one step per keyword whatever the
				// distance, and \nesttableprops only counts while it is back at tf.nesting + 1.
				int itap = tf.nesting + 1;
				byte[] keyWord;
				keyWord = new byte[25];

				for (; pos < rtfByte.Length - 5 && posProp == 0; pos++)
				{
					if (rtfByte[pos] == 0x5c)
					{
						keyWord = RtfControlWordRead(rtfByte, ref pos, new TextFormat());
						// "\*" is read as its own two-byte word; pos++ moves to the backslash of
						// the destination name that follows it.
						if (keyWord[0] == 0x5c && keyWord[1] == 0x2a)
						{
							pos++;
							keyWord = RtfControlWordRead(rtfByte, ref pos, new TextFormat());
							if (keyWord[0] == 0x5c && keyWord[1] == 'n' && keyWord[2] == 'e' && keyWord[3] == 's' && keyWord[4] == 't' && keyWord[5] == 't' &&
								keyWord[6] == 'a' && keyWord[7] == 'b' && keyWord[8] == 'l' && keyWord[9] == 'e' && itap == tf.nesting + 1)
							{
								// RtfControlWordRead leaves pos on the last byte it copied, so
								// posProp is the byte right after the keyword; being nonzero it
								// also ends the loop.
								posProp = pos;
								posProp++;
							}
						}
						if (keyWord[0] == 0x5c && keyWord[1] == 'i' && keyWord[2] == 't' && keyWord[3] == 'a' && keyWord[4] == 'p')
						{
							// The value is read from the copied keyword, starting right after
							// "\itap".
							int itapRead = ReadInt(keyWord, 5);
							if (itapRead > itap)
							{
								itap++;
							}
							else if (itapRead < itap)
							{
								itap--;
							}
						}
					}
				}
			}

			return kolintbl;
		}


		/// <summary>
		/// Find display the attributes of the Table from after tbl.
		/// </summary>
		public bool ScanTblPropForward(Byte[] rtfByte, TextFormat tf, int pos, ref int tblb, ref int tble)
		{
			// Finds the span of the next row definition: tblb is the position of the first \trowd
			// after pos, and tble is the byte before the next \trowd, \intbl, \row or \cell after
			// it. Returns whether a \trowd was found. When none is found, or no end is found
			// before the buffer runs out, tblb or tble keep the caller's values. The \intbl
			// handling parses [tblb, tble] through ParseLineCorrect so that the row's cells exist
			// before its text is read.
			bool fstr = false;
			bool fMain = true; 
			byte[] keyWord = new byte[25];
				
			for (; pos < rtfByte.Length - 5 && fMain!=false; pos++)
			{
				if (rtfByte[pos] == 0x5c)
				{
					// posWord keeps the backslash position, since RtfControlWordRead moves pos to
					// the end of the word.
					int posWord = pos;
					keyWord = RtfControlWordRead(rtfByte, ref pos, new TextFormat());

					// A "\*" destination is jumped over: CutBrackets gives its closing brace from
					// the brace positions stored in tf, and the +1 steps past it.
					if (keyWord[1] == 0x2a && TestCloseWord(keyWord[2]))
					{
						pos = CutBrackets(tf, pos) + 1;
					}

					if (keyWord[1] == 't' && keyWord[2] == 'r' && keyWord[3] == 'o' && keyWord[4] == 'w' && keyWord[5] == 'd' &&
						TestCloseWord(keyWord[6]))
					{
						// The first \trowd opens the span; a later one closes it at the byte
						// before its backslash.
						if (!fstr)
						{
							fstr = true;
							tblb = posWord;
						}
						else
						{
							fMain = false;
							tble = posWord - 1;
						}
					}
					if (keyWord[1] == 'i' && keyWord[2] == 'n' && keyWord[3] == 't' && keyWord[4] == 'b' && keyWord[5] == 'l' && TestCloseWord(keyWord[6]))
					{
						if (fstr)
						{
							fMain = false;
							tble = posWord - 1;
						}
					}
					// There is no word-end test here, so any control word starting with "row" ends
					// the span.
					if (keyWord[1] == 'r' && keyWord[2] == 'o' && keyWord[3] == 'w')
					{
						if (fstr)
						{
							fMain = false;
							tble = posWord - 1;
						}					
					}
					// "\cell" needs a word end after it, so "\cellx" does not end the span.
					if (keyWord[1] == 'c' && keyWord[2] == 'e' && keyWord[3] == 'l' && keyWord[4] == 'l' &&
						TestCloseWord(keyWord[5]))
					{
						if (fstr)
						{
							fMain = false;
							tble = posWord - 1;
						}
					}
				}
			}
			return fstr;
		}

		/// <summary>
		/// To allocate an attribute paragraph: align, space content after.
		/// </summary>		
		public void GetAlignmentPar(Byte[] rtfByte, int pos, TextFormat tf, PageProperties pp, eTextStyle ts)
		{
			// Reads paragraph formatting forward from pos into tf until \par, \cell or \nestcell,
			// so the line about to be measured already knows its alignment, indents, tab stops,
			// spacing and shading. It is called at each \par, \intbl and \nestcell, at the start
			// of each table cell and at the start of some Parse calls. Header, footer, picture,
			// stylesheet and "{\*" groups met on the way are jumped over, and \pard resets the
			// values before the paragraph's own words are read.
			int listTextEnd = 0;
			for (; pos < rtfByte.Length - 5; pos++)
			{
				// A negative start is moved to 0 before any byte is read.
				if (pos < 0)
				{
					pos = 0;
				}
				// Matches when the byte at pos is not a backslash and the next bytes open a "{\*"
				// group or start \pict, \header, \footer, \headerr/l/f, \footerr/l/f or
				// \stylesheet, so formatting inside those groups is not taken as the paragraph's
				// own.
				if ((rtfByte[pos] != 0x5c && rtfByte[pos + 1] == '{' && rtfByte[pos + 2] == '\\' && rtfByte[pos + 3] == '*') ||
					(rtfByte[pos] != 0x5c && rtfByte[pos + 1] == '\\' && rtfByte[pos + 2] == 'p' && rtfByte[pos + 3] == 'i' && rtfByte[pos + 4] == 'c' && rtfByte[pos + 5] == 't'
					&& TestCloseWord(rtfByte[pos + 6])) ||
					(rtfByte[pos] != 0x5c && rtfByte[pos + 1] == '\\' && rtfByte[pos + 2] == 'h' && rtfByte[pos + 3] == 'e' &&
						rtfByte[pos + 4] == 'a' && rtfByte[pos + 5] == 'd' && rtfByte[pos + 6] == 'e' && rtfByte[pos + 7] == 'r' && TestCloseWord(rtfByte[pos + 8]))
					|| (rtfByte[pos] != 0x5c && rtfByte[pos + 1] == '\\' && rtfByte[pos + 2] == 'f' && rtfByte[pos + 3] == 'o' &&
						rtfByte[pos + 4] == 'o' && rtfByte[pos + 5] == 't' && rtfByte[pos + 6] == 'e' && rtfByte[pos + 7] == 'r' && TestCloseWord(rtfByte[pos + 8]))
					|| (rtfByte[pos] != 0x5c && rtfByte[pos + 1] == '\\' && rtfByte[pos + 2] == 'h' && rtfByte[pos + 3] == 'e' &&
					rtfByte[pos + 4] == 'a' && rtfByte[pos + 5] == 'd' && rtfByte[pos + 6] == 'e' && rtfByte[pos + 7] == 'r' && rtfByte[pos + 8] == 'r' && TestCloseWord(rtfByte[pos + 9]))
					|| (rtfByte[pos] != 0x5c && rtfByte[pos + 1] == '\\' && rtfByte[pos + 2] == 'f' && rtfByte[pos + 3] == 'o' &&
						rtfByte[pos + 4] == 'o' && rtfByte[pos + 5] == 't' && rtfByte[pos + 6] == 'e' && rtfByte[pos + 7] == 'r' && rtfByte[pos + 8] == 'r' && TestCloseWord(rtfByte[pos + 9]))
					|| (rtfByte[pos] != 0x5c && rtfByte[pos + 1] == '\\' && rtfByte[pos + 2] == 'h' && rtfByte[pos + 3] == 'e' &&
						rtfByte[pos + 4] == 'a' && rtfByte[pos + 5] == 'd' && rtfByte[pos + 6] == 'e' && rtfByte[pos + 7] == 'r' && rtfByte[pos + 8] == 'f' && TestCloseWord(rtfByte[pos + 9]))
					|| (rtfByte[pos] != 0x5c && rtfByte[pos + 1] == '\\' && rtfByte[pos + 2] == 'f' && rtfByte[pos + 3] == 'o' &&
						rtfByte[pos + 4] == 'o' && rtfByte[pos + 5] == 't' && rtfByte[pos + 6] == 'e' && rtfByte[pos + 7] == 'r' && rtfByte[pos + 8] == 'f' && TestCloseWord(rtfByte[pos + 9]))
					|| (rtfByte[pos] != 0x5c && rtfByte[pos + 1] == '\\' && rtfByte[pos + 2] == 'h' && rtfByte[pos + 3] == 'e' &&
					rtfByte[pos + 4] == 'a' && rtfByte[pos + 5] == 'd' && rtfByte[pos + 6] == 'e' && rtfByte[pos + 7] == 'r' && rtfByte[pos + 8] == 'l' && TestCloseWord(rtfByte[pos + 9]))
					|| (rtfByte[pos] != 0x5c && rtfByte[pos + 1] == '\\' && rtfByte[pos + 2] == 'f' && rtfByte[pos + 3] == 'o' &&
						rtfByte[pos + 4] == 'o' && rtfByte[pos + 5] == 't' && rtfByte[pos + 6] == 'e' && rtfByte[pos + 7] == 'r' && rtfByte[pos + 8] == 'l' && TestCloseWord(rtfByte[pos + 9]))
					|| ((rtfByte[pos]!=0x5c) && (rtfByte[pos + 1] == '\\') && (rtfByte[pos + 2] == 's') && (rtfByte[pos + 3] == 't') && (rtfByte[pos + 4] == 'y') && (rtfByte[pos + 5] == 'l')
					 && (rtfByte[pos + 6] == 'e') && (rtfByte[pos + 7] == 's') && (rtfByte[pos + 8] == 'h')
						&& (rtfByte[pos + 9] == 'e') && (rtfByte[pos + 10] == 'e') && (rtfByte[pos + 11] == 't') && TestCloseWord(rtfByte[pos + 12]))
				   )
				{
					// CutBrackets(pos + 3) gives the closing brace of the group around the
					// keyword; pos-- makes the loop's pos++ land on that brace.
					pos = CutBrackets(tf, pos + 3);
					pos--;
				}

				// listTextEnd is cleared at the first '}' at or after the end of the list-text
				// group.
				if (listTextEnd > 0)
				{
					if (rtfByte[pos] == '}')
					{
						if (listTextEnd <= pos)
						{
							listTextEnd = 0;
						}
					}
				}

				// At an unescaped '}' the first-line indents whose group closes at or before pos
				// are dropped, so the top of tf.arFi is the indent still in force.
				if (rtfByte[pos] != 0x5c && rtfByte[pos + 1] == '}')
				{
					for (int i = tf.arFi.Count - 1; i >= 0; i--)
					{
						if (((PosStruct)tf.arFi[i]).epos <= pos)
						{
							tf.arFi.RemoveAt(i);
						}
					}
				}

				if (rtfByte[pos] == 0x5c)
				{
                    // TextAlignment -1 means the style sets no alignment, so only then do \ql,
                    // \qc, \qr and \qj count; they map to 1 left, 2 centre, 3 right and 4
                    // justified, the values Parse uses to place the line.
                    if (ts.TextAligment.TextAlignment == -1)
                    {
                        if (rtfByte[pos + 1] == 'q' && rtfByte[pos + 2] == 'l' && TestCloseWord(rtfByte[pos + 3]))
                        {
                            tf.alignmentText = 1;
                        }
                        if (rtfByte[pos + 1] == 'q' && rtfByte[pos + 2] == 'r' && TestCloseWord(rtfByte[pos + 3]))
                        {
                            tf.alignmentText = 3;
                        }
                        if (rtfByte[pos + 1] == 'q' && rtfByte[pos + 2] == 'c' && TestCloseWord(rtfByte[pos + 3]))
                        {
                            tf.alignmentText = 2;
                        }
                        if (rtfByte[pos + 1] == 'q' && rtfByte[pos + 2] == 'j' && TestCloseWord(rtfByte[pos + 3]))
                        {
                            tf.alignmentText = 4;
                        }
                    }

					// First-line indent in points (twips / 20, integer division), kept until the
					// enclosing group closes: "\fi-360" pushes -18. '-' counts as a word end in
					// TestCloseWord, so the plain \fi branch below also sees this word; it reads
					// the sign through ReadInt and gives the same number.
					if (rtfByte[pos + 1] == 'f' && rtfByte[pos + 2] == 'i' && rtfByte[pos + 3] == '-' && TestCloseWord(rtfByte[pos + 4]))
					{
						tf.arFi.Add(new PosStruct(tf.posRtf, CutBrackets(tf, pos), (-(ReadInt(rtfByte, pos + 4) / 20))));
					}

					// "\fi720" pushes 36 points.
					if (rtfByte[pos + 1] == 'f' && rtfByte[pos + 2] == 'i' && TestCloseWord(rtfByte[pos + 3]))
					{
						tf.arFi.Add(new PosStruct(tf.posRtf, CutBrackets(tf, pos), (ReadInt(rtfByte, pos + 3) / 20)));
					}

					// Left indent in points with float division: "\li-200" gives -10.0 and
					// "\li300" gives 15.0; for a negative word both branches give the same value.
					if (rtfByte[pos + 1] == 'l' && rtfByte[pos + 2] == 'i' && rtfByte[pos + 3] == '-' && TestCloseWord(rtfByte[pos + 4]))
					{
						tf.pageLi = (-(ReadInt(rtfByte, pos + 4)) / 20f);
					}

					if (rtfByte[pos + 1] == 'l' && rtfByte[pos + 2] == 'i' && TestCloseWord(rtfByte[pos + 3]))
					{
						tf.pageLi = (((ReadInt(rtfByte, pos + 3)) / 20f));
					}

					// Right indent, read the same way as the left indent.
					if (rtfByte[pos + 1] == 'r' && rtfByte[pos + 2] == 'i' && rtfByte[pos + 3] == '-' && TestCloseWord(rtfByte[pos + 4]))
					{
						tf.pageRi = (-(ReadInt(rtfByte, pos + 4)) / 20f);
					}

					if (rtfByte[pos + 1] == 'r' && rtfByte[pos + 2] == 'i' && TestCloseWord(rtfByte[pos + 3]))
					{
						tf.pageRi = (((ReadInt(rtfByte, pos + 3)) / 20f));
					}
					// A tab stop is stored as points minus 15: "\tx1440" gives 72 - 15 = 57. The
					// \tab handling adds the 15 back, so the pen lands on the stop itself.
					if (rtfByte[pos + 1] == 't' && rtfByte[pos + 2] == 'x' && TestCloseWord(rtfByte[pos + 3]))
					{
						tf.arTabTx.Add((float)(ReadInt(rtfByte, pos + 3) / 20 - 15));
					}

					// \pagebb sets tf.endPage; when the measured copy carries it, Parse writes the
					// current line and then returns 1, ending the page.
					if (rtfByte[pos + 1] == 'p' && rtfByte[pos + 2] == 'a' && rtfByte[pos + 3] == 'g' && rtfByte[pos + 4] == 'e' &&
						rtfByte[pos + 5] == 'b' && rtfByte[pos + 6] == 'b' && TestCloseWord(rtfByte[pos + 7]))
					{
						tf.endPage = true;
					}
					// \cbpat N sets a paragraph background colour; tf.arColorBkWidth holds these
					// bands and PaintBackgraund draws them. ReadInt starts at pos + 6, right after
					// the six letters.
					if (rtfByte[pos + 1] == 'c' && rtfByte[pos + 2] == 'b' && rtfByte[pos + 3] == 'p' && rtfByte[pos + 4] == 'a' &&
						rtfByte[pos + 5] == 't' && TestCloseWord(rtfByte[pos + 6]))
					{
						if (tf.arColorBkWidth.Count > 0)
						{
							// An open band (dposy 0) with shading 10000 gets its height fixed
							// here: cury minus the line height minus its start y, a negative
							// number because y grows upward in PDF and the text moves down.
							if ((((ColorBkStruct)tf.arColorBkWidth[tf.arColorBkWidth.Count - 1]).shading == 10000) && (((ColorBkStruct)tf.arColorBkWidth[tf.arColorBkWidth.Count - 1]).dposy == 0))
							{
								((ColorBkStruct)tf.arColorBkWidth[tf.arColorBkWidth.Count - 1]).dposy = pp.cury - (AddHeigthLine(tf)) -
										(((ColorBkStruct)tf.arColorBkWidth[tf.arColorBkWidth.Count - 1]).bposy);
							}
							// A band with other shading only takes the new colour, so \shading
							// followed by \cbpat forms one band.
							if (((ColorBkStruct)tf.arColorBkWidth[tf.arColorBkWidth.Count - 1]).shading != 10000)
							{
								((ColorBkStruct)tf.arColorBkWidth[tf.arColorBkWidth.Count - 1]).color = (ReadInt(rtfByte, pos + 6));
							}
							else
							{
								// Otherwise a new band starts one line height below the current y
								// and reaches from the left indent to the right margin; posClose
								// keeps the closing brace of its group.
								ColorBkStruct ColorBkStructTmp = new ColorBkStruct();
								ColorBkStructTmp.color = (ReadInt(rtfByte, pos + 6));
								ColorBkStructTmp.bposy = pp.cury - (AddHeigthLine(tf));
								ColorBkStructTmp.bposx = pp.pageMarginLeft + (float)tf.pageLi;
								ColorBkStructTmp.dposx = pp.pageWidth - pp.pageMarginLeft - (float)tf.pageLi - pp.pageMarginRight;
								ColorBkStructTmp.posClose = CutBrackets(tf, pos + 6);
								tf.arColorBkWidth.Add(ColorBkStructTmp);
							}
						}
						else
						{
							ColorBkStruct ColorBkStructTmp = new ColorBkStruct();
							ColorBkStructTmp.color = (ReadInt(rtfByte, pos + 6));
							ColorBkStructTmp.bposy = pp.cury - (AddHeigthLine(tf));
							ColorBkStructTmp.bposx = pp.pageMarginLeft + (float)tf.pageLi;
							ColorBkStructTmp.dposx = pp.pageWidth - pp.pageMarginLeft - (float)tf.pageLi - pp.pageMarginRight;
							ColorBkStructTmp.posClose = CutBrackets(tf, pos + 6);
							tf.arColorBkWidth.Add(ColorBkStructTmp);
						}
					}

					// \shading N: while the last band is still open it only gets the shading
					// value; otherwise a new band across the full text width, margins only and no
					// indent, starts with it.
					if (rtfByte[pos + 1] == 's' && rtfByte[pos + 2] == 'h' && rtfByte[pos + 3] == 'a' && rtfByte[pos + 4] == 'd' &&
						rtfByte[pos + 5] == 'i' && rtfByte[pos + 6] == 'n' && rtfByte[pos + 7] == 'g' && TestCloseWord(rtfByte[pos + 8]))
					{
						if (tf.arColorBkWidth.Count > 0)
						{
							if (((ColorBkStruct)tf.arColorBkWidth[tf.arColorBkWidth.Count - 1]).dposy == 0)
							{
								((ColorBkStruct)tf.arColorBkWidth[tf.arColorBkWidth.Count - 1]).shading = (ReadInt(rtfByte, pos + 8));
							}
							else
							{
								ColorBkStruct ColorBkStructTmp = new ColorBkStruct();
								ColorBkStructTmp.bposy = pp.cury - (AddHeigthLine(tf));
								ColorBkStructTmp.bposx = pp.pageMarginLeft;
								ColorBkStructTmp.dposx = pp.pageWidth - pp.pageMarginLeft - pp.pageMarginRight;
								ColorBkStructTmp.posClose = CutBrackets(tf, pos + 6);
								ColorBkStructTmp.shading = ReadInt(rtfByte, pos + 8);
								tf.arColorBkWidth.Add(ColorBkStructTmp);
							}
						}
						else
						{
							ColorBkStruct ColorBkStructTmp = new ColorBkStruct();
							ColorBkStructTmp.bposy = pp.cury - (AddHeigthLine(tf));
							ColorBkStructTmp.bposx = pp.pageMarginLeft;
							ColorBkStructTmp.dposx = pp.pageWidth - pp.pageMarginLeft - pp.pageMarginRight;
							ColorBkStructTmp.shading = ReadInt(rtfByte, pos + 8);
							ColorBkStructTmp.posClose = CutBrackets(tf, pos + 8);
							tf.arColorBkWidth.Add(ColorBkStructTmp);
						}
					}


					// Line spacing as a multiple, N / 240: "\sl360" gives 1.5. It is read only
					// when the parser position is past both kinds of shape group. For "\sl-N" this
					// branch also matches, and the next one then overwrites the value.
					if (rtfByte[pos + 1] == 's' && rtfByte[pos + 2] == 'l' && TestCloseWord(rtfByte[pos + 3]) && tf.shpGrpPosClose < tf.posRtf && tf.shpPosClose < tf.posRtf)
					{
						tf.lineSpacing = ((float)(ReadInt(rtfByte, pos + 3)) / 240);
					}

					// Negative \sl gives a negative value in points, which AddHeigthLine treats as
					// an exact line height: "\sl-240" gives -12 and a line height of 12.
					if (rtfByte[pos + 1] == 's' && rtfByte[pos + 2] == 'l' && rtfByte[pos + 3] == '-' && TestCloseWord(rtfByte[pos + 4]) && tf.shpGrpPosClose < tf.posRtf && tf.shpPosClose < tf.posRtf)
					{
						tf.lineSpacing = -(ReadInt(rtfByte, pos + 4) / 20);
					}

					// Space after the paragraph in whole points: "\sa120" gives 6.
					if (rtfByte[pos + 1] == 's' && rtfByte[pos + 2] == 'a' && TestCloseWord(rtfByte[pos + 3]) && tf.shpGrpPosClose < tf.posRtf && tf.shpPosClose < tf.posRtf)
					{
						tf.lineSpacingAfterPar = (ReadInt(rtfByte, pos + 3) / 20);
					}

					// Space before the paragraph, read like \sa.
					if (rtfByte[pos + 1] == 's' && rtfByte[pos + 2] == 'b' && TestCloseWord(rtfByte[pos + 3]) && tf.shpGrpPosClose < tf.posRtf && tf.shpPosClose < tf.posRtf)
					{
						tf.lineSpacingBeforePar = (ReadInt(rtfByte, pos + 3) / 20);
					}
        
					// The scan ends at the next \par, so only one paragraph's settings are read.
					if (rtfByte[pos + 1] == 'p' && rtfByte[pos + 2] == 'a' && rtfByte[pos + 3] == 'r' && TestCloseWord(rtfByte[pos + 4]))
					{
						return ;
					}

					// \nonesttables groups are jumped over.
					if (rtfByte[pos + 1] == 'n' && rtfByte[pos + 2] == 'o' && rtfByte[pos + 3] == 'n' && rtfByte[pos + 4] == 'e' && rtfByte[pos + 5] == 's' && rtfByte[pos + 6] == 't' && rtfByte[pos + 7] == 't' && rtfByte[pos + 8] == 'a' &&
						rtfByte[pos + 9] == 'b' && rtfByte[pos + 10] == 'l' && rtfByte[pos + 11] == 'e' && rtfByte[pos + 12] == 's' && TestCloseWord(rtfByte[pos + 13]))
					{
						pos = CutBrackets(tf, pos + 2);	
					}

					// \nestcell and \cell also end the scan; "\cellx" does not, since 'x' is not a
					// word end in TestCloseWord.
					if (rtfByte[pos + 1] == 'n' && rtfByte[pos + 2] == 'e' && rtfByte[pos + 3] == 's' && rtfByte[pos + 4] == 't' && rtfByte[pos + 5] == 'c' && rtfByte[pos + 6] == 'e' && rtfByte[pos + 7] == 'l' && rtfByte[pos + 8] == 'l' && TestCloseWord(rtfByte[pos + 9]))
					{
						return;
					}

					if (rtfByte[pos + 1] == 'c' && rtfByte[pos + 2] == 'e' && rtfByte[pos + 3] == 'l' && rtfByte[pos + 4] == 'l' && TestCloseWord(rtfByte[pos + 5]))
					{
						return;
					}

					if (rtfByte[pos + 1] == 'p' && rtfByte[pos + 2] == 'n' && rtfByte[pos + 3] == 't' && rtfByte[pos + 4] == 'e' &&
						rtfByte[pos + 5] == 'x' && rtfByte[pos + 6] == 't' && TestCloseWord(rtfByte[pos + 7]) || rtfByte[pos + 1] == 'l' && rtfByte[pos + 2] == 'i' && rtfByte[pos + 3] == 's' && rtfByte[pos + 4] == 't' && rtfByte[pos + 5] == 't' && rtfByte[pos + 6] == 'e' &&
						rtfByte[pos + 7] == 'x' && rtfByte[pos + 8] == 't' && TestCloseWord(rtfByte[pos + 9]))
					{
						// listTextEnd holds the closing brace of a \pntext or \listtext group. While it
						// is set, a \pard does not reset the indents, so the list number keeps its
						// paragraph's indent.
						listTextEnd = CutBrackets(tf, pos);
					}

					// \pard puts back the defaults: left alignment unless the style fixes one,
					// single spacing, no space before or after, no tab stops and no page break.
					if (rtfByte[pos + 1] == 'p' && rtfByte[pos + 2] == 'a' && rtfByte[pos + 3] == 'r' && rtfByte[pos + 4] == 'd' && TestCloseWord(rtfByte[pos + 5]))
					{
                        if (ts.TextAligment.TextAlignment == -1)
                        {
                            tf.alignmentText = 1;
                        }
                        tf.lineSpacing = 1f;
						tf.lineSpacingAfterPar = 0f;
						tf.lineSpacingBeforePar = 0f;
						tf.arTabTx.Clear();
						tf.endPage = false;
						// The open paragraph band, if any, is closed at the current line.
						if (tf.arColorBkWidth.Count > 0)
						{
							if (((ColorBkStruct)tf.arColorBkWidth[tf.arColorBkWidth.Count - 1]).dposy == 0)
							{
								((ColorBkStruct)tf.arColorBkWidth[tf.arColorBkWidth.Count - 1]).dposy = pp.cury - (AddHeigthLine(tf)) -
											((ColorBkStruct)tf.arColorBkWidth[tf.arColorBkWidth.Count - 1]).bposy;
							}
						}
						// Outside list text, a zero first-line indent is pushed until the group
						// closes and both side indents go to 0.
						if ((listTextEnd <= 0))
						{
							tf.arFi.Add(new PosStruct(tf.posRtf, CutBrackets(tf, pos), 0));
							tf.pageLi = 0;
							tf.pageRi = 0;
						}
					}
				}
			}
		}


	   /// <summary>
		/// Get the width of the character.
		/// </summary>
		/// <param name="_charAdd">Character.</param>
		/// <param name="tf">Transfer data.</param>
		/// <returns>Width.</returns>
		private float AddPosX_Width(byte _charAdd, TextFormat tf)
		{
			// Width of one character in points, from the standard PDF font metric table chosen by
			// the PDF font name, in thousandths of the font size: a table width of 500 at 12
			// points gives 6.0. The tests are substring matches, so longer names come before their
			// prefixes, such as "Courier-Bold" before "Courier"; a name that matches none keeps
			// 670.
			ByteClass FontName = tf.fontNamePdf;
			int width = (670);
			FontWidth fw = new FontWidth();
				if (FontName.IndexOf("Courier-BoldOblique") != (-1)) { width = fw.courierBoldObliqueWidthsTab((char)_charAdd); }
				else if (FontName.IndexOf("Courier-Bold") != (-1)) { width = fw.courierBoldWidthsTab((char)_charAdd); }
				else if (FontName.IndexOf("Courier-Oblique") != (-1)) { width = fw.courierObliqueWidthsTab((char)_charAdd); }
				else if (FontName.IndexOf("Courier") != (-1)) { width = fw.courierWidthsTab((char)_charAdd); }
				else if (FontName.IndexOf("Helvetica-BoldOblique") != (-1)) { width = fw.helveticaBoldObliqueWidthsTab((char)_charAdd); }
				else if (FontName.IndexOf("Helvetica-Bold") != (-1)) { width = fw.helveticaBoldWidthsTab((char)_charAdd); }
				else if (FontName.IndexOf("Helvetica-Oblique") != (-1)) { width = fw.helveticaObliqueWidthsTab((char)_charAdd); }
				else if (FontName.IndexOf("Helvetica") != (-1)) { width = fw.helveticaWidthsTab((char)_charAdd); }
				else if (FontName.IndexOf("Symbol") != (-1)) { width = fw.symbolWidthsTab((char)_charAdd); }
				else if (FontName.IndexOf("Times-BoldItalic") != (-1)) { width = fw.timesBoldItalicWidthsTab((char)_charAdd); }
				else if (FontName.IndexOf("Times-Bold") != (-1)) { width = fw.timesBoldWidthsTab((char)_charAdd); }
				else if (FontName.IndexOf("Times-Italic") != (-1)) { width = fw.timesItalicWidthsTab((char)_charAdd); }
				else if (FontName.IndexOf("Times-Roman") != (-1)) { width = fw.timesRomanWidthsTab((char)_charAdd); }
				else if (FontName.IndexOf("ZapfDingbats") != (-1)) { width = fw.zapfDingbatsWidthsTab((char)_charAdd); }


			float fltw = (0f);

				// The size is the top of tf.arFs, so that list must not be empty here.
				fltw = (float)(width * (((PosStruct)tf.arFs[tf.arFs.Count - 1]).item) / 1000f);
			return fltw;
		}


		/// <summary>
		/// Add new position the beginning of the current row to the paragraph with automatic mooring text.
		/// </summary>
		/// <param name="xref">Transfer data.</param>
		/// <param name="f">Font.</param>
		/// <param name="c">Color.</param>
		/// <param name="tf">Transfer data.</param>
		/// <param name="pp">Page data.</param>
		/// <returns>The produced record.</returns>
		private ByteClass OutPutTextToNewCurX(XRef xref, Fonts f, Colors c, TextFormat tf, PageProperties pp)
		{
			// Ends the current string with ")Tj", sets a new text matrix at pp.curx on the line's
			// baseline and opens a new "(" string. ParseLineCorrect calls it after each space of a
			// justified line, once curx has moved by tf.spaceWidth, so the next word starts at the
			// widened position.
			ByteClass Stream = new ByteClass();	
			
			Stream.Add(")Tj \r");
			Stream.Add("1 0 0 1 ");
			// CultureInfo("") is the invariant culture, so the number always uses '.' as PDF
			// needs; the "#.000" pattern drops a leading zero, so 0.5 prints as ".500", which PDF
			// still reads as a number.
			Stream.Add(pp.curx.ToString("#.000", new CultureInfo("")));
			Stream.Add(" ");

			int UpDnC = 0;
			if (tf.arUpDn.Count > 0)
			{
				UpDnC = ((PosStruct)tf.arUpDn[tf.arUpDn.Count - 1]).item;
			}
			// For \super and \sub the font size is divided by the stored item, 3 or -4: at 12
			// points the baseline moves up 4 or down 3.
			if (((PosStruct)tf.arSuperSub[tf.arSuperSub.Count - 1]).item != 1)
			{
				UpDnC += (((PosStruct)tf.arFs[tf.arFs.Count - 1]).item) / ((PosStruct)tf.arSuperSub[tf.arSuperSub.Count - 1]).item;
			}
			// Baseline y: cury less the tallest font on the line and the largest raise, plus this
			// run's own offset.
			Stream.Add((pp.cury - tf.maxHeigthLine - tf.maxUpAdd + UpDnC).ToString("#.000", new CultureInfo("")));
			Stream.Add(" Tm" + "\r(");
			return Stream;
		}


		/// <summary>
		/// A new line with a set of parameters symbol. It is called when new settings are character
		/// </summary>
		/// <returns>The produced record.</returns>
		private ByteClass OpenProp(XRef xref, Fonts f, Colors c, TextFormat tf, PageProperties pp)
		{
			// Starts a text run: pending underlines first (PaintUl may leave and re-enter the text
			// object), then fill colour, font resource and size, and a text matrix that places the
			// run. ParseLineCorrect writes it whenever no run is open and a visible character
			// comes, so each change of font, colour or position opens a new run.
			ByteClass Stream = new ByteClass();			
			Stream.Add( PaintUl(tf, pp));
			Stream.Add(c.GetColorByNum(tf));
			Stream.Add(" rg" + "\r");
			Stream.Add("/F");
			Stream.Add(((FontOne)f.GetFontByNum(xref, tf)).npdf.ToString());
			Stream.Add(" ");
			// Superscript and subscript text is set at the size divided by 1.6: 12 points becomes
			// 7.50.
			if (((PosStruct)tf.arSuperSub[tf.arSuperSub.Count - 1]).item != 1)
			{
				Stream.Add((((PosStruct)tf.arFs[tf.arFs.Count - 1]).item / 1.6f).ToString("#.00", new CultureInfo("")));
			}
			else
			{
				Stream.Add(((PosStruct)tf.arFs[tf.arFs.Count - 1]).item.ToString("#.00", new CultureInfo("")));
			}
			Stream.Add(" Tf" + "\r");
			Stream.Add("1 0 0 1 ");
			// Inside a shape group the run is placed from the group's left and top values, with y
			// measured down from the page top; inside a single shape it is placed relative to
			// cury; otherwise it sits on the line's baseline.
			if (tf.shpGrpPosClose > tf.posRtf)
			{
				float cm;
				float y;
				cm = pp.curx + tf.shpGrpLeft;
				// Text of a nested table inside a shape is moved 10 points right.
				if (tf.nesting != 0)
				{
					cm += 10;	
				}
				Stream.Add(cm.ToString("#.000", new CultureInfo("")));
				Stream.Add(" ");
				y = pp.pageHeight - tf.shpGrpTop - AddHeigthLine(tf);
				Stream.Add(y.ToString("#.000", new CultureInfo("")));
				// When pp.curPage is -1, the lowest y reached inside shapes is kept in
				// tf.shpPosMinPos.
				if (pp.curPage == -1)
				{
					if (tf.shpPosMinPos > y - AddHeigthLine(tf))
					{
						tf.shpPosMinPos = y - AddHeigthLine(tf);
					}
				}
			}
			else
			{
				if (tf.shpPosClose > tf.posRtf)
				{
					float cm;
					float y;
					cm = pp.curx + tf.shpLeft;
					if (tf.nesting != 0)
					{
						cm += 10;
					}
					Stream.Add(cm.ToString("#.000", new CultureInfo("")));
					Stream.Add(" ");
					y = pp.cury - tf.shpTop - AddHeigthLine(tf);
					Stream.Add(y.ToString("#.000", new CultureInfo("")));
					if (pp.curPage == -1)
					{
						if (tf.shpPosMinPos > y - AddHeigthLine(tf))
						{
							tf.shpPosMinPos = y - AddHeigthLine(tf);
						}
					}
				}
				else
				{
					Stream.Add(pp.curx.ToString("#.000", new CultureInfo("")));
					Stream.Add(" ");
					int UpDnC = (0);
					if (tf.arUpDn.Count > 1)
					{
						UpDnC = (((PosStruct)tf.arUpDn[tf.arUpDn.Count - 1]).item);
					}
					if (((PosStruct)tf.arSuperSub[tf.arSuperSub.Count - 1]).item != (1))
					{
						UpDnC += ((((PosStruct)tf.arFs[tf.arFs.Count - 1]).item)) / ((PosStruct)tf.arSuperSub[tf.arSuperSub.Count - 1]).item;
					}
					Stream.Add((pp.cury - tf.maxHeigthLine - tf.maxUpAdd + UpDnC).ToString("#.000", new CultureInfo("")));
				}
			}
			Stream.Add(" Tm" + "\r(");
			return Stream;
		}


		/// <summary>
		/// New closing brackets.
		/// </summary>
		/// <returns>The produced record.</returns>
		private ByteClass CloseProp(Colors c, PageProperties pp, TextFormat tf)
		{
			// Ends the run that OpenProp or OutPutTextToNewCurX opened, closing the string and
			// showing it.
			ByteClass Stream = new ByteClass();			
			Stream.Add(") Tj" + "\r");
			return Stream;
		}


		/// <summary>
		/// Check whether the type of symbol space, a new char and so on.
		/// </summary>
		/// <returns>True / false</returns>
		private bool TestCloseWord(byte simvol)
		{
			// True for bytes that may end a control word name: space, backslash, braces, CR, LF,
			// NUL, '-' and digits. Digits and '-' count so that "\b0" and "\fs24" match on their
			// letters, and the test is what keeps "\b" from matching "\bullet".
			if(((simvol == 0x20)
				|| (simvol == 0x5c)
				|| (simvol == 0x7b)
				|| (simvol == 0x7d)
				|| (simvol == 0x0d)
				|| (simvol == 0x0a)
				|| (simvol == 0x00)
				|| (simvol == 0x2d)
				|| ((48<=simvol)&&(57>=simvol))))
			{
				return true;
			}
			return false;
		}


		/// <summary>
		/// Give out the key word byte format.
		/// </summary>
		/// <returns>Key words.</returns>
		private byte[] RtfControlWordRead(Byte[] rtfByte, ref int pos, TextFormat tf)
		{
			// Copies the control word at pos, backslash included, into a 25-byte buffer whose
			// unused bytes stay 0, and leaves pos on the last byte copied so the caller's
			// increment moves past it. Reading stops before a brace, backslash, CR or LF after the
			// name, after one trailing space, after four bytes of a "\'hh" escape, or at 24 bytes,
			// so the last byte is always 0. Example: "\b0 text" gives "\b0 " with pos on the
			// space.
			int msize = 25;
			byte[] keyWord = new byte[msize];
			bool spaceStop = false;
			int i = 0;

			for (i = 0; pos < rtfByte.Length; i++)
			{
				if (((i > 1) && ((rtfByte[pos] == '{') || (rtfByte[pos] == '}') || (rtfByte[pos] == '\\') || (rtfByte[pos] == '\n') || (rtfByte[pos] == '\r') || (i >= (msize - 1)))
					|| (spaceStop) || ((keyWord[1] == '\'') && (i == 4))))
				{
					break;
				}
				keyWord[i] = rtfByte[pos];
				if ((rtfByte[pos] == ' ') && (i > 1))
				{
					spaceStop = true;
				}
				// A control symbol such as "\{" stops after its second byte without advancing;
				// after the pos-- below, pos is back on the backslash, and the RtfSymbol step in
				// the caller moves it to the escaped character.
				if (((i == 1) && (rtfByte[pos] == '{')) || ((i == 1) && (rtfByte[pos] == '}')) || ((i == 1) && (rtfByte[pos] == '\\')))
				{
					break;
				}
				pos++;
			}
			pos--;
			return keyWord;
		}


		/// <summary>
		/// Define the nature of the key words and processing the tags.
		/// </summary>
		/// <returns>Display symbol.</returns>
		private eRtfKeyWordType RtfControlWordDispatch(byte[] rtfByte, byte[] keyWord, XRef xref, Fonts f, Colors c, Pictures img, PageProperties pp, TextFormat tf, eTextStyle ts, ePageStyle ps)
		{
			if (keyWord[1] == 'b' && keyWord[2] == 'u' && keyWord[3] == 'l' && keyWord[4] == 'l' &&
				keyWord[5] == 'e' && keyWord[6] == 't' && TestCloseWord(keyWord[7]))
			{
				// \bullet is rewritten in keyWord into the "\'hh" form, so it goes through the
				// hex-symbol path and ReadHex(keyWord, 2, 2) yields its character.
				keyWord[1] = 0x27;
				keyWord[2] = 0x62;
				keyWord[3] = 0x37;
				keyWord[4] = 0x20;
				return eRtfKeyWordType.RtfHexSymbol;
			}


			if (keyWord[1] == 0x27)
			{
				return eRtfKeyWordType.RtfHexSymbol;
			}

			// Escaped '{', '}' and '\' are written as the character itself.
			if (keyWord[1] == '{')
			{
				return eRtfKeyWordType.RtfSymbol;
			}

			if (keyWord[1] == '}')
			{
				return eRtfKeyWordType.RtfSymbol;
			}

			if (keyWord[1] == '\\')
			{
				return eRtfKeyWordType.RtfSymbol;
			}

			// \endash is a symbol; ParseLineCorrect writes '-' (byte 45) for it and keeps posRtf
			// on the word.
			if (keyWord[1] == 'e' && keyWord[2] == 'n' && keyWord[3] == 'd' && keyWord[4] == 'a' && keyWord[5] == 's' && keyWord[6] == 'h')
			{
				return eRtfKeyWordType.RtfSymbol;
			}

			// \v0 pushes visible (1) and \v pushes hidden (0) until the group closes;
			// ParseLineCorrect skips text while the top of tf.arV is 0.
			if (keyWord[1] == 'v' && TestCloseWord(keyWord[2]))
			{
				if (keyWord[2] == '0')
				{
					tf.arV.Add(new PosStruct(tf.posRtf, CutBrackets(tf, tf.posRtf), 1));
				}
				else
				{
					tf.arV.Add(new PosStruct(tf.posRtf, CutBrackets(tf, tf.posRtf + 1), 0));
				}
				return eRtfKeyWordType.RtfControlWord;
			}

			// Header and footer groups are returned as comments, so the caller jumps past them and
			// they never enter the body text.
			if (keyWord[1] == 'h' && keyWord[2] == 'e' && keyWord[3] == 'a' &&
				   keyWord[4] == 'd' && keyWord[5] == 'e' && keyWord[6] == 'r' && TestCloseWord(keyWord[7]))
			{
				return eRtfKeyWordType.RtfComments;
			}
			if (keyWord[1] == 'f' && keyWord[2] == 'o' && keyWord[3] == 'o' && keyWord[4] == 't' &&
				keyWord[5] == 'e' && keyWord[6] == 'r' && TestCloseWord(keyWord[7]))
			{
				return eRtfKeyWordType.RtfComments;
			}
			if (keyWord[1] == 'h' && keyWord[2] == 'e' && keyWord[3] == 'a' && keyWord[4] == 'd' &&
				keyWord[5] == 'e' && keyWord[6] == 'r' && keyWord[7] == 'r' && TestCloseWord(keyWord[8]))
			{
				return eRtfKeyWordType.RtfComments;
			}
			if (keyWord[1] == 'f' && keyWord[2] == 'o' && keyWord[3] == 'o' && keyWord[4] == 't' &&
				keyWord[5] == 'e' && keyWord[6] == 'r' && keyWord[7] == 'r' && TestCloseWord(keyWord[8]))
			{
				return eRtfKeyWordType.RtfComments;
			}
			if (keyWord[1] == 'h' && keyWord[2] == 'e' && keyWord[3] == 'a' && keyWord[4] == 'd' &&
				keyWord[5] == 'e' && keyWord[6] == 'r' && keyWord[7] == 'l' && TestCloseWord(keyWord[8]))
			{
				return eRtfKeyWordType.RtfComments;
			}
			if (keyWord[1] == 'f' && keyWord[2] == 'o' && keyWord[3] == 'o' && keyWord[4] == 't' &&
				keyWord[5] == 'e' && keyWord[6] == 'r' && keyWord[7] == 'l' && TestCloseWord(keyWord[8]))
			{
				return eRtfKeyWordType.RtfComments;
			}
			if (keyWord[1] == 'h' && keyWord[2] == 'e' && keyWord[3] == 'a' && keyWord[4] == 'd' &&
				keyWord[5] == 'e' && keyWord[6] == 'r' && keyWord[7] == 'f' && TestCloseWord(keyWord[8]))
			{
				return eRtfKeyWordType.RtfComments;
			}
			if (keyWord[1] == 'f' && keyWord[2] == 'o' && keyWord[3] == 'o' && keyWord[4] == 't' &&
				keyWord[5] == 'e' && keyWord[6] == 'r' && keyWord[7] == 'f' && TestCloseWord(keyWord[8]))
			{
				return eRtfKeyWordType.RtfComments;
			}
			if (keyWord[1] == 's' && keyWord[2] == 'h' && keyWord[3] == 'p' && keyWord[4] == 'r' && keyWord[5] == 's'
				&& keyWord[6] == 'l' && keyWord[7] == 't' && TestCloseWord(keyWord[8]))
			{
				// \shprslt records where its group ends.
				tf.shpRslt = CutBrackets(tf, tf.posRtf);
				return eRtfKeyWordType.RtfControlWord;
			}

			if (keyWord[1] == 's' && keyWord[2] == 'h' && keyWord[3] == 'p' && keyWord[4] == 'g' && keyWord[5] == 'r'
				&& keyWord[6] == 'p' && TestCloseWord(keyWord[7]))
			{
				// Only a later closing brace replaces shpGrpPosClose, so an inner group cannot
				// shorten the outer one.
				if (tf.shpGrpPosClose < CutBrackets(tf, tf.posRtf))
				{
					tf.shpGrpPosClose = CutBrackets(tf, tf.posRtf);
				}
				return eRtfKeyWordType.RtfControlWord;
			}

			// \sn: the property name starts at posRtf + 1, just after the delimiter. relLeft,
			// relTop, relRight and relBottom set shpGrpName to 1 to 4 for the \sv that follows;
			// the rest of the {\sn ...} group is skipped.
			if (keyWord[1] == 's' && keyWord[2] == 'n' && (TestCloseWord(keyWord[3])))
			{
				if ((((rtfByte[tf.posRtf + 1] == 'r' && rtfByte[tf.posRtf + 2] == 'e' && rtfByte[tf.posRtf + 3] == 'l' && rtfByte[tf.posRtf + 4] == 'L' &&
					rtfByte[tf.posRtf + 5] == 'e' && rtfByte[tf.posRtf + 6] == 'f' && rtfByte[tf.posRtf + 7] == 't') && TestCloseWord(rtfByte[tf.posRtf + 8]))))
				{
					tf.shpGrpName = 1;
				}
				if (((rtfByte[tf.posRtf + 1] == 'r' && rtfByte[tf.posRtf + 2] == 'e' && rtfByte[tf.posRtf + 3] == 'l' && rtfByte[tf.posRtf + 4] == 'T' &&
					rtfByte[tf.posRtf + 5] == 'o' && rtfByte[tf.posRtf + 6] == 'p') && TestCloseWord(rtfByte[tf.posRtf + 7])))
				{
					tf.shpGrpName = 2;
				}
				if (((rtfByte[tf.posRtf + 1] == 'r' && rtfByte[tf.posRtf + 2] == 'e' && rtfByte[tf.posRtf + 3] == 'l' && rtfByte[tf.posRtf + 4] == 'R' &&
					rtfByte[tf.posRtf + 5] == 'i' && rtfByte[tf.posRtf + 6] == 'g' && rtfByte[tf.posRtf + 7] == 'h' && rtfByte[tf.posRtf + 8] == 't') && TestCloseWord(rtfByte[tf.posRtf + 9])))
				{
					tf.shpGrpName = 3;
				}
				if (((rtfByte[tf.posRtf + 1] == 'r' && rtfByte[tf.posRtf + 2] == 'e' && rtfByte[tf.posRtf + 3] == 'l' && rtfByte[tf.posRtf + 4] == 'B' &&
					rtfByte[tf.posRtf + 5] == 'o' && rtfByte[tf.posRtf + 6] == 't' && rtfByte[tf.posRtf + 7] == 't' && rtfByte[tf.posRtf + 8] == 'o' &&
					rtfByte[tf.posRtf + 9] == 'm') && TestCloseWord(rtfByte[tf.posRtf + 10])))
				{
					tf.shpGrpName = 4;
				}
				return eRtfKeyWordType.RtfComments;
			}

			// \sv stores the value for the named property in whole points (twips / 20) and resets
			// shpGrpName to -1; values for other names are ignored.
			if (keyWord[1] == 's' && keyWord[2] == 'v' && (TestCloseWord(keyWord[3])))
			{
				if (tf.shpGrpName == 1)
				{
					tf.shpGrpLeft = (ReadInt(rtfByte, tf.posRtf + 1) / 20);
				}
				else if (tf.shpGrpName == 2)
				{
					tf.shpGrpTop = (ReadInt(rtfByte, tf.posRtf + 1) / 20);
				}
				else if (tf.shpGrpName == 3)
				{
					tf.shpGrpRight = (ReadInt(rtfByte, tf.posRtf + 1) / 20);
				}
				else if (tf.shpGrpName == 4)
				{
					tf.shpGrpBottom = (ReadInt(rtfByte, tf.posRtf + 1) / 20);
				}
				else
				{
					return eRtfKeyWordType.RtfComments;
				}
				tf.shpGrpName = -1;
				return eRtfKeyWordType.RtfComments;
			
			}

			if (keyWord[1] == 's' && keyWord[2] == 'h' && keyWord[3] == 'p' && TestCloseWord(keyWord[4]))
			{
				// \shp records its closing brace the same way as \shpgrp.
				if (tf.shpPosClose < CutBrackets(tf, tf.posRtf))
				{
					tf.shpPosClose = CutBrackets(tf, tf.posRtf);
				}
				return eRtfKeyWordType.RtfControlWord;
			}

			// Shape edges in whole points: "\shpleft1440" gives 72.
			if (keyWord[1] == 's' && keyWord[2] == 'h' && keyWord[3] == 'p' && keyWord[4] == 'l' &&
				keyWord[5] == 'e' && keyWord[6] == 'f' && keyWord[7] == 't' && TestCloseWord(keyWord[8]))
			{
				tf.shpLeft = (ReadInt(keyWord, 8) / 20);
				return eRtfKeyWordType.RtfControlWord;
			}

			if (keyWord[1] == 's' && keyWord[2] == 'h' && keyWord[3] == 'p' && keyWord[4] == 't' &&
				keyWord[5] == 'o' && keyWord[6] == 'p' && TestCloseWord(keyWord[7]))
			{
				tf.shpTop = (ReadInt(keyWord, 7) / 20);
				return eRtfKeyWordType.RtfControlWord;
			}

			if (keyWord[1] == 's' && keyWord[2] == 'h' && keyWord[3] == 'p' && keyWord[4] == 'r' &&
				keyWord[5] == 'i' && keyWord[6] == 'g' && keyWord[7] == 'h' && keyWord[8] == 't' && TestCloseWord(keyWord[9]))
			{
				tf.shpRight = (ReadInt(keyWord, 9) / 20);
				return eRtfKeyWordType.RtfControlWord;
			}

			if (keyWord[1] == 's' && keyWord[2] == 'h' && keyWord[3] == 'p' && keyWord[4] == 'b' &&
				keyWord[5] == 'o' && keyWord[6] == 't' && keyWord[7] == 't' && keyWord[8] == 'o' && keyWord[9] == 'm' && TestCloseWord(keyWord[10]))
			{
				tf.shpBottom = (ReadInt(keyWord, 10) / 20);
				return eRtfKeyWordType.RtfControlWord;
			}

			// \posxr and \posxc set page-number alignment 3 or 2 when pp.curPage is -1; the
			// \fldinst handling below uses it to choose a tab stop.
			if (keyWord[1] == 'p' && keyWord[2] == 'o' && keyWord[3] == 's' && keyWord[4] == 'x' &&
				keyWord[5] == 'r' && TestCloseWord(keyWord[6]))
			{
				if (pp.curPage == -1)
				{
					tf.pgnAlignment = (3);
				}
				return eRtfKeyWordType.RtfUnknownControlWord;
			}
			if (keyWord[1] == 'p' && keyWord[2] == 'o' && keyWord[3] == 's' && keyWord[4] == 'x' && keyWord[5] == 'c' &&
				TestCloseWord(keyWord[6]))
			{
				if ((pp.curPage == -1))
				{
					tf.pgnAlignment = (2);
				}
				return eRtfKeyWordType.RtfUnknownControlWord;
			}
			// \posx N moves the pen to N / 20 points when pp.curPage is -1 and posRtf is past the
			// shape.
			if (keyWord[1] == 'p' && keyWord[2] == 'o' && keyWord[3] == 's' && keyWord[4] == 'x' && TestCloseWord(keyWord[5]))
			{
				if (pp.curPage == -1)
				{
					if (tf.shpPosClose < tf.posRtf)
					{ 
						pp.curx = (ReadInt(keyWord, 5) / 20);
					}
				}
				return eRtfKeyWordType.RtfControlWord;
			}

			// "\*" destinations: most are skipped as comments; \fldinst is searched for a
			// page-number field, \shppict and \shpinst are left to be parsed, and \nesttableprops
			// ends a nested row.
			if (keyWord[1] == '*')
			{
				if (rtfByte[tf.posRtf + 1] == '\\' && rtfByte[tf.posRtf + 2] == 'f' &&
					rtfByte[tf.posRtf + 3] == 'l' && rtfByte[tf.posRtf + 4] == 'd' && rtfByte[tf.posRtf + 5] == 'i' && rtfByte[tf.posRtf + 6] == 'n' &&
					rtfByte[tf.posRtf + 7] == 's' && rtfByte[tf.posRtf + 8] == 't' && TestCloseWord(rtfByte[tf.posRtf + 9]))
				{
					int i = tf.posRtf;
					int pos = 0;
					int c1 = 0;
					pos = CutBrackets(tf, tf.posRtf);
					// Scans the field instruction group byte by byte for " PAGE" or "page"; posRtf
					// is restored to i afterwards.
					while (tf.posRtf <= pos)
					{
						if ((rtfByte[tf.posRtf + 1] == ' ' && rtfByte[tf.posRtf + 2] == 'P' && rtfByte[tf.posRtf + 3] == 'A' && rtfByte[tf.posRtf + 4] == 'G' &&
							rtfByte[tf.posRtf + 5] == 'E' && TestCloseWord(rtfByte[tf.posRtf + 6]))
							|| (rtfByte[tf.posRtf + 1] == 'p' && rtfByte[tf.posRtf + 2] == 'a' && rtfByte[tf.posRtf + 3] == 'g' &&
							rtfByte[tf.posRtf + 4] == 'e' && TestCloseWord(rtfByte[tf.posRtf + 5])))
						{
							// Only when ps.PageNumFormat is empty.
							if (ps.PageNumFormat == "")
							{
								// When pp.curPage is -1 nothing is written: the pen moves to a tab
								// stop for alignment 2 (the first stop past curx) or 3 (each later
								// stop in turn, so the last one), the position, size and font go
								// into tf.pgn*, and the width of two '0' characters is reserved.
								if (pp.curPage == -1)
								{
									for (c1 = 0; c1 < tf.arTabTx.Count; c1++)
									{
										if (tf.pgnAlignment > 1 && pp.curx < pp.pageMarginLeft + (float)tf.arTabTx[c1])
										{
											pp.curx = pp.pageMarginLeft + (float)tf.arTabTx[c1];
											if (tf.pgnAlignment < 3)
											{
												break;
											}
										}
									}
									tf.pgnCurX = pp.curx;
									tf.pgnCurY = pp.cury - AddHeigthLine(tf);
									tf.pgnSize = ((PosStruct)tf.arFs[tf.arFs.Count - 1]).item;
									tf.pgnFont = ((FontOne)f.GetFontByNum(xref, tf)).npdf;
									pp.curx += 2 * AddPosX_Width(48, tf);
								}
								else
								{
									// Otherwise the number curPage + 1 is put in tf.symbolPdf,
									// posRtf moves to two bytes before the group's end, and
									// RtfSymbol makes the caller write it as text.
									ByteClass PdfSym = tf.symbolPdf;
									int iTmp2 = pp.curPage + 1;
									PdfSym.Add(iTmp2.ToString());
									tf.posRtf = pos - 2;
									return eRtfKeyWordType.RtfSymbol;
								}
							}
						}
						tf.posRtf++;
					}
					tf.posRtf = i;
					return eRtfKeyWordType.RtfComments;
				}

				// \shppict and \shpinst are not skipped, so the picture or shape inside them is
				// parsed.
				if (rtfByte[tf.posRtf + 1] == '\\' && rtfByte[tf.posRtf + 2] == 's' &&
					rtfByte[tf.posRtf + 3] == 'h' && rtfByte[tf.posRtf + 4] == 'p' && rtfByte[tf.posRtf + 5] == 'p' && rtfByte[tf.posRtf + 6] == 'i' &&
					rtfByte[tf.posRtf + 7] == 'c' && rtfByte[tf.posRtf + 8] == 't' && TestCloseWord(rtfByte[tf.posRtf + 9]))
				{
					return eRtfKeyWordType.RtfUnknownControlWord;
				}
				if (rtfByte[tf.posRtf + 1] == '\\' && rtfByte[tf.posRtf + 2] == 's' &&
					rtfByte[tf.posRtf + 3] == 'h' && rtfByte[tf.posRtf + 4] == 'p' && rtfByte[tf.posRtf + 5] == 'i' && rtfByte[tf.posRtf + 6] == 'n' &&
					rtfByte[tf.posRtf + 7] == 's' && rtfByte[tf.posRtf + 8] == 't' && TestCloseWord(rtfByte[tf.posRtf + 9]))
				{
					return eRtfKeyWordType.RtfUnknownControlWord;
				}
				// \nesttableprops at the current depth ends a nested row: it runs the same steps
				// as \row below, then clears tbl.intbl, sets tf.endLine and returns RtfComments so
				// the properties group itself is skipped.
				if (rtfByte[tf.posRtf + 1] == '\\' && rtfByte[tf.posRtf + 2] == 'n' &&
					rtfByte[tf.posRtf + 3] == 'e' && rtfByte[tf.posRtf + 4] == 's' && rtfByte[tf.posRtf + 5] == 't' && rtfByte[tf.posRtf + 6] == 't' &&
					rtfByte[tf.posRtf + 7] == 'a' && rtfByte[tf.posRtf + 8] == 'b' && rtfByte[tf.posRtf + 9] == 'l' && rtfByte[tf.posRtf + 10] == 'e' &&
					rtfByte[tf.posRtf + 11] == 'p' && rtfByte[tf.posRtf + 12] == 'r' && rtfByte[tf.posRtf + 13] == 'o' && rtfByte[tf.posRtf + 14] == 'p' &&
					rtfByte[tf.posRtf + 15] == 's' && TestCloseWord(rtfByte[tf.posRtf + 16]) && tf.itap == tf.nesting + 1)
				{
					if (tbl.pass == 1)
					{
						if (tbl.flag == 1 || tbl.flag == 2)
						{
							tbl.flag = 0;
						}
					}


					if (tbl.pass == 2)
					{
						if (tbl.flag == 1 || tbl.flag == 2)
						{
							tbl.flag = 0;
							for (int i = 0; i < ((ArrayList)tbl.arTrow[tbl.r]).Count; i++)
							{
								if (tbl.GetCell(tbl.r, i).mrgv >= 0)
								{
									tbl.GetCell(tbl.r, i).color[3] = -1;
									if (tbl.GetCell(tbl.r, i).mrgv == 1)
									{
										tbl.GetCell(tbl.r, i).color[1] = -1;
									}
								}
							}
							ArrayList al = ScanForward(rtfByte, tf.posRtf);
							for (int i = 0; i < ((ArrayList)tbl.arTrow[tbl.r]).Count; i++)
							{
								if (tbl.GetCell(tbl.r, i).mrgv == 1)
								{
									if (al.Count == 0)
									{
										tbl.GetCell(tbl.r, i).color[3] = tbl.GetCell(tbl.r, i).color[0];
										tbl.GetCell(tbl.r, i).mrgv = -1;
									}
									else if (i >= al.Count || (byte)al[i] == 0)
									{
										tbl.GetCell(tbl.r, i).color[3] = tbl.GetCell(tbl.r, i).color[0];
										tbl.GetCell(tbl.r, i).mrgv = -1;
									}
								}
							}

							float maxpos = pp.pageHeight;
							int col = 0;
							for (col = 0; col < ((ArrayList)tbl.arTrow[tbl.r]).Count; col++)
							{
								if (tbl.GetCell(tbl.r, col).mrgv < 0)
								{
									if (maxpos > tbl.GetCell(tbl.r, col).y2)
									{
										maxpos = tbl.GetCell(tbl.r, col).y2;
									}
								}
							}
							if (pp.cury == maxpos)
							{
								maxpos -= AddHeigthLine(tf);
							}

							if (pp.cury - tbl.rh < maxpos)
							{
								maxpos = pp.cury - tbl.rh;
							}
							maxpos -= (int)tbl.pad[3];
							while (col > 0)
							{
								col--;
								if (tbl.GetCell(tbl.r, col).mrgv < 0)
								{
									tbl.GetCell(tbl.r, col).y2 = maxpos;
								}
							}
							pp.cury = maxpos;
							if (tf.lineSpacingAfterPar > 0 && tf.endLinePar)
							{
								pp.cury -= tf.lineSpacingAfterPar;
							}
							pp.cury += AddHeigthLine(tf);
						}
					}
					tbl.intbl = 0;
					tf.endLine = true;
					return eRtfKeyWordType.RtfComments;
				}
				return eRtfKeyWordType.RtfComments;
			}




			// A backslash followed by a space is handled as a symbol, so the space is written.
			if (keyWord[1] == ' ')
			{
				return eRtfKeyWordType.RtfSymbol;
			}

			// Font table, footnote, \nonshppict, colour table, style, stylesheet, \info and
			// \pntxta groups are skipped as comments.
			if (keyWord[1] == 'f' && keyWord[2] == 'o' && keyWord[3] == 'n' && keyWord[4] == 't' &&
				keyWord[5] == 't' && keyWord[6] == 'b' && keyWord[7] == 'l' && TestCloseWord(keyWord[8]))
			{
				return eRtfKeyWordType.RtfComments;
			}

			if (keyWord[1] == 'f' && keyWord[2] == 'o' && keyWord[3] == 'o' && keyWord[4] == 't' &&
				keyWord[5] == 'n' && keyWord[6] == 'o' && keyWord[7] == 't' && keyWord[8] == 'e' && TestCloseWord(keyWord[9]))
			{
				return eRtfKeyWordType.RtfComments;
			}

			if (keyWord[1] == 'n' && keyWord[2] == 'o' && keyWord[3] == 'n' && keyWord[4] == 's' && keyWord[5] == 'h' &&
				keyWord[6] == 'p' && keyWord[7] == 'p' && keyWord[8] == 'i' && keyWord[9] == 'c' && keyWord[10] == 't' && TestCloseWord(keyWord[11]))
			{
				return eRtfKeyWordType.RtfComments;
			}
			if (keyWord[1] == 'c' && keyWord[2] == 'o' && keyWord[3] == 'l' && keyWord[4] == 'o' && keyWord[5] == 'r' &&
				keyWord[6] == 't' && keyWord[7] == 'b' && keyWord[8] == 'l' && TestCloseWord(keyWord[9]))
			{
				return eRtfKeyWordType.RtfComments;
			}
			if (keyWord[1] == 's' && keyWord[2] == 't' && keyWord[3] == 'y' && keyWord[4] == 'l' && keyWord[5] == 'e' &&
				TestCloseWord(keyWord[6]))
			{
				return eRtfKeyWordType.RtfComments;
			}
			if (keyWord[1] == 's' && keyWord[2] == 't' && keyWord[3] == 'y' && keyWord[4] == 'l' && keyWord[5] == 'e' &&
				keyWord[6] == 's' && keyWord[7] == 'h' && keyWord[8] == 'e' && keyWord[9] == 'e' && keyWord[10] == 't' && TestCloseWord(keyWord[11]))
			{
				return eRtfKeyWordType.RtfComments;
			}
			if (keyWord[1] == 'i' && keyWord[2] == 'n' && keyWord[3] == 'f' && keyWord[4] == 'o' &&
				TestCloseWord(keyWord[5]))
			{
				return eRtfKeyWordType.RtfComments;
			}
			if (keyWord[1] == 'p' && keyWord[2] == 'n' && keyWord[3] == 't' && keyWord[4] == 'x' &&
				keyWord[5] == 't' && keyWord[6] == 'a' && TestCloseWord(keyWord[7]))
			{
				return eRtfKeyWordType.RtfComments;
			}
			// \fldrslt is skipped only when pp.curPage is -1; otherwise the field's shown result
			// is written.
			if (keyWord[1] == 'f' && keyWord[2] == 'l' && keyWord[3] == 'd' && keyWord[4] == 'r' &&
				keyWord[5] == 's' && keyWord[6] == 'l' && keyWord[7] == 't' && TestCloseWord(keyWord[8]) && pp.curPage == -1)
			{
				return eRtfKeyWordType.RtfComments;
			}


			// \pict starts capturing picture data into a new ImgStruct up to the group's closing
			// brace. While tbl.intbl is 1 nothing is captured here; cell text is laid out later by
			// PaintTextTbl.
			if (keyWord[1] == 'p' && keyWord[2] == 'i' && keyWord[3] == 'c' && keyWord[4] == 't' && TestCloseWord(keyWord[5]))
			{
				if (tbl.intbl == 1)
				{
					return eRtfKeyWordType.RtfControlWord;
				}
				tf.imageWrite = true;
				tf.arImage.Add(new ImgStruct());
				((ImgStruct)tf.arImage[tf.arImage.Count - 1]).ePosRtf = CutBrackets(tf, tf.posRtf);
				// Inside a shape the picture is placed from the shape's left and top plus
				// shpMaxHeigth and one line height; maxHeigthLine is set to the font size only for
				// that AddHeigthLine call and then put back.
				if (tf.shpPosClose > tf.posRtf)
				{
					int t = tf.maxHeigthLine;
					if (tf.maxHeigthLine < 1)
					{
						tf.maxHeigthLine = ((PosStruct)tf.arFs[tf.arFs.Count - 1]).item;
					}
					((ImgStruct)tf.arImage[tf.arImage.Count - 1]).bposx = pp.curx + tf.shpLeft;
					((ImgStruct)tf.arImage[tf.arImage.Count - 1]).bposy = pp.cury - tf.shpTop + (tf.shpMaxHeigth) +
						(AddHeigthLine(tf));
					tf.maxHeigthLine = t;
				}
				else
				{
					((ImgStruct)tf.arImage[tf.arImage.Count - 1]).bposx = pp.curx;
					((ImgStruct)tf.arImage[tf.arImage.Count - 1]).bposy = pp.cury;
				}
				tf.startPosRtfImage = tf.posRtf; //Save start position
				return eRtfKeyWordType.RtfControlWord;
			}
			// \picw and \pich are the picture's own size; SetFormatForJpg uses them with dposx and
			// dposy to scale the bitmap.
			if (keyWord[1] == 'p' && keyWord[2] == 'i' && keyWord[3] == 'c' && keyWord[4] == 'w' && TestCloseWord(keyWord[5]))
			{
				if (tf.imageWrite)
				{
					((ImgStruct)tf.arImage[tf.arImage.Count - 1]).width = (ReadInt(keyWord, 5));
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'p' && keyWord[2] == 'i' && keyWord[3] == 'c' && keyWord[4] == 'h' && TestCloseWord(keyWord[5]))
			{
				if (tf.imageWrite)
				{
					((ImgStruct)tf.arImage[tf.arImage.Count - 1]).heigth = (ReadInt(keyWord, 5));
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			// \picwgoal and \pichgoal multiply dposx or dposy by the goal size in points, and
			// \picscalex/y multiply them by percent / 100: "\picwgoal1440" multiplies by 72 and
			// "\picscalex50" by 0.5.
			if (keyWord[1] == 'p' && keyWord[2] == 'i' && keyWord[3] == 'c' && keyWord[4] == 'w' && keyWord[5] == 'g'
				&& keyWord[6] == 'o' && keyWord[7] == 'a' && keyWord[8] == 'l' && TestCloseWord(keyWord[9]))
			{
				if (tf.imageWrite)
				{
					((ImgStruct)tf.arImage[tf.arImage.Count - 1]).dposx = ((ImgStruct)tf.arImage[tf.arImage.Count - 1]).dposx * (ReadInt(keyWord, 9) / 20f);
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'p' && keyWord[2] == 'i' && keyWord[3] == 'c' && keyWord[4] == 'h' && keyWord[5] == 'g'
				&& keyWord[6] == 'o' && keyWord[7] == 'a' && keyWord[8] == 'l' && TestCloseWord(keyWord[9]))
			{
				if (tf.imageWrite)
				{
					((ImgStruct)tf.arImage[tf.arImage.Count - 1]).dposy = ((ImgStruct)tf.arImage[tf.arImage.Count - 1]).dposy * (ReadInt(keyWord, 9) / 20f);
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'p' && keyWord[2] == 'i' && keyWord[3] == 'c' && keyWord[4] == 's' && keyWord[5] == 'c'
				&& keyWord[6] == 'a' && keyWord[7] == 'l' && keyWord[8] == 'e' && keyWord[9] == 'x' && TestCloseWord(keyWord[10]))
			{
				if (tf.imageWrite)
				{
					((ImgStruct)tf.arImage[tf.arImage.Count - 1]).dposx = ((ImgStruct)tf.arImage[tf.arImage.Count - 1]).dposx * ((ReadInt(keyWord, 10)) / 100f);
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'p' && keyWord[2] == 'i' && keyWord[3] == 'c' && keyWord[4] == 's' && keyWord[5] == 'c'
				&& keyWord[6] == 'a' && keyWord[7] == 'l' && keyWord[8] == 'e' && keyWord[9] == 'y' && TestCloseWord(keyWord[10]))
			{
				if (tf.imageWrite)
				{
					((ImgStruct)tf.arImage[tf.arImage.Count - 1]).dposy = ((ImgStruct)tf.arImage[tf.arImage.Count - 1]).dposy * ((ReadInt(keyWord, 10)) / 100f);
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			// The blip keyword sets typeImage: 1 for \jpegblip, 2 for \pngblip, 3 for \wmetafile
			// and 10 for \wbitmap and \dbitmap.
			if (keyWord[1] == 'j' && keyWord[2] == 'p' && keyWord[3] == 'e' && keyWord[4] == 'g' && keyWord[5] == 'b' &&
				keyWord[6] == 'l' && keyWord[7] == 'i' && keyWord[8] == 'p' && TestCloseWord(keyWord[9]))
			{
				if (tf.imageWrite)
				{
					((ImgStruct)tf.arImage[tf.arImage.Count - 1]).typeImage = 1;
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'p' && keyWord[2] == 'n' && keyWord[3] == 'g' && keyWord[4] == 'b' && keyWord[5] == 'l'
				&& keyWord[6] == 'i' && keyWord[7] == 'p' && TestCloseWord(keyWord[8]))
			{
				if (tf.imageWrite)
				{
					((ImgStruct)tf.arImage[tf.arImage.Count - 1]).typeImage = 2;
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'w' && keyWord[2] == 'm' && keyWord[3] == 'e' && keyWord[4] == 't' && keyWord[5] == 'a' &&
				keyWord[6] == 'f' && keyWord[7] == 'i' && keyWord[8] == 'l' && keyWord[9] == 'e' && TestCloseWord(keyWord[10]))
			{
				if (tf.imageWrite)
				{
					((ImgStruct)tf.arImage[tf.arImage.Count - 1]).typeImage = 3;
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			// For \wbitmap and \dbitmap a fixed hex prefix is put in the image data ahead of the
			// bytes captured after it.
			if (keyWord[1] == 'w' && keyWord[2] == 'b' && keyWord[3] == 'i' && keyWord[4] == 't' && keyWord[5] == 'm' &&
				keyWord[6] == 'a' && keyWord[7] == 'p' && TestCloseWord(keyWord[8]))
			{
				if (tf.imageWrite)
				{
					((ImgStruct)tf.arImage[tf.arImage.Count - 1]).typeImage = 10;
				}
				((ImgStruct)tf.arImage[tf.arImage.Count - 1]).image.Add("424D7A0000000000000076000000");
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'd' && keyWord[2] == 'b' && keyWord[3] == 'i' && keyWord[4] == 't' && keyWord[5] == 'm' &&
				keyWord[6] == 'a' && keyWord[7] == 'p' && TestCloseWord(keyWord[8]))
			{
				if (tf.imageWrite)
				{
					((ImgStruct)tf.arImage[tf.arImage.Count - 1]).typeImage = 10;
				}
				((ImgStruct)tf.arImage[tf.arImage.Count - 1]).image.Add("424D7A0000000000000076000000");
				return eRtfKeyWordType.RtfControlWord;
			}

			// \tab moves the pen to the first stored stop still ahead of it; adding 15 undoes the
			// offset stored by GetAlignmentPar, so "\tx1440" puts the pen 72 points right of the
			// margin.
			if (keyWord[1] == 't' && keyWord[2] == 'a' && keyWord[3] == 'b' && TestCloseWord(keyWord[4]))
			{
				for (int i = 0; i < tf.arTabTx.Count; i++)
				{
					if (pp.curx - 15 < pp.pageMarginLeft + (float)tf.arTabTx[i])
					{
						pp.curx = 15 + pp.pageMarginLeft + (float)tf.arTabTx[i];
						return eRtfKeyWordType.RtfControlWord;
					}
				}
				// With no stop ahead and the pen at the left indent, the pen moves 2 points past
				// the indent.
				if ((pp.curx <= tf.pageLi + pp.pageMarginLeft + 1))
				{
					pp.curx = (tf.pageLi + pp.pageMarginLeft + 2);
					return eRtfKeyWordType.RtfControlWord;
				}
				// Otherwise the pen goes to the next default stop: with the pen 50 points from the
				// margin, (30 + 50) % 34 = 12, so it moves 22 to 72.
				pp.curx += (34 - ((30 + (pp.curx - pp.pageMarginLeft)) % 34));
				return eRtfKeyWordType.RtfControlWord;
			}
			// \fs is in half-points: "\fs24" pushes 12. It is ignored when the style fixes the
			// font size.
			if (keyWord[1] == 'f' && keyWord[2] == 's' && TestCloseWord(keyWord[3]))
			{
				if ((ts.FontSize == 0))
				{
					tf.arFs.Add(new PosStruct(tf.posRtf, CutBrackets(tf, tf.posRtf), (ReadInt(keyWord, 3) / 2)));
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			// \plain resets, until the group closes: size 12 unless fixed, bold, italic and
			// underline off, text visible, colour 0 and font 0.
			if (keyWord[1] == 'p' && keyWord[2] == 'l' && keyWord[3] == 'a' && keyWord[4] == 'i' && keyWord[5] == 'n'
				&& TestCloseWord(keyWord[6]))
			{
				int cbPos = CutBrackets(tf, tf.posRtf);
				if ((ts.FontSize == 0))
				{
					tf.arFs.Add(new PosStruct(tf.posRtf, cbPos, 12));
				}
				tf.arBold.Add(new PosStruct((pp.curx), (int)cbPos, 0));
				tf.arItalic.Add(new PosStruct((pp.curx), (int)cbPos, 00));
				UlineDisp(0, cbPos, pp.curx, tf);
				tf.arV.Add(new PosStruct(tf.posRtf, CutBrackets(tf, tf.posRtf), 1));
				PosStruct psColor = new PosStruct();
				psColor.item = (0);
				psColor.epos = (int)cbPos;
				// Colour 0 is left out when the style gives a fixed font colour, as for \cf.
				if ((ts.FontColor.r == (-1) || ts.FontColor.g == (-1) || ts.FontColor.b == (-1)))
				{
					tf.arColor.Add(psColor);
				}
				PosStruct ps2 = new PosStruct();
				ps2.item = (0);
				ps2.epos = (int)cbPos;
				tf.arFont.Add(ps2);
				return eRtfKeyWordType.RtfControlWord;
			}
			// \pard changes nothing here; GetAlignmentPar applies it while reading ahead.
			if (keyWord[1] == 'p' && keyWord[2] == 'a' && keyWord[3] == 'r' && keyWord[4] == 'd' && TestCloseWord(keyWord[5]))
			{
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'p' && keyWord[2] == 'a' && keyWord[3] == 'r' && TestCloseWord(keyWord[4]))
			{
				// Inside a table cell a \par only reads the next paragraph's formatting; the
				// cell's lines are laid out by PaintTextTbl.
				if (tbl.intbl == 1)
				{
					GetAlignmentPar(rtfByte, tf.posRtf, tf, pp, ts);
					return eRtfKeyWordType.RtfControlWord;
				}

				// Outside a cell, table state left from an ended table is cleared.
				if (tbl.arTrow.Count > 0 && tbl.intbl == 0)
				{
					tbl.Clear();
				}
				tf.endLine = true;
				tf.endLinePar = true;
				// 2 keeps the leading spaces of the next line; ParseLineCorrect turns 1 into 0 at
				// the start of a line to drop them.
				tf.deleteSpaceBeginLine = 2;
				// Outside shapes the line is at least as tall as the current font, even when it
				// holds no text.
				if (tf.shpGrpPosClose < tf.posRtf && tf.shpPosClose < tf.posRtf)
				{
					if (tf.maxHeigthLine < ((PosStruct)tf.arFs[tf.arFs.Count - 1]).item)
					{
						tf.maxHeigthLine = ((PosStruct)tf.arFs[tf.arFs.Count - 1]).item;
					}
				}
				// The next paragraph's formatting is read now, before its first line is measured.
				GetAlignmentPar(rtfByte, tf.posRtf, tf, pp, ts);
				return eRtfKeyWordType.RtfControlWord;
			}
			// \page ends the line, the paragraph and the page.
			if (keyWord[1] == 'p' && keyWord[2] == 'a' && keyWord[3] == 'g' && keyWord[4] == 'e' && TestCloseWord(keyWord[5]))
			{
				tf.endLinePar = true;
				tf.endLine = true;
				tf.endPage = true;
				return eRtfKeyWordType.RtfControlWord;
			}
			// \sect starts the next section: its page count restarts, the line and paragraph end,
			// and a page break follows when tf.sectSbk holds 3 for the new section.
			if (keyWord[1] == 's' && keyWord[2] == 'e' && keyWord[3] == 'c' && keyWord[4] == 't' && TestCloseWord(keyWord[5]))
			{
				++tf.sectNumber;
				tf.numPageInSect = 0;
				tf.endLine = true;
				tf.endLinePar = true;
				if (tf.sectNumber < tf.sectSbk.Count && (int)tf.sectSbk[tf.sectNumber] == 3)
				{
					tf.endPage = true;
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			// \line ends the line without ending the paragraph; inside a cell it is left to the
			// cell's own parser.
			if (keyWord[1] == 'l' && keyWord[2] == 'i' && keyWord[3] == 'n' && keyWord[4] == 'e' && TestCloseWord(keyWord[5]))
			{
				if (tbl.intbl == 1)
				{
					return eRtfKeyWordType.RtfControlWord;
				}

				if (tbl.arTrow.Count > 0 && tbl.intbl == 0)
				{
					tbl.Clear();
				}
				tf.endLineLine = true;
				tf.endLine = true;
				tf.deleteSpaceBeginLine = 2;
				return eRtfKeyWordType.RtfControlWord;
			}
			// The list number is written upright, not bold and not underlined until its group
			// closes; pnText keeps that brace so the '}' handling can restart underlines after it.
			if (keyWord[1] == 'p' && keyWord[2] == 'n' && keyWord[3] == 't' && keyWord[4] == 'e' && keyWord[5] == 'x' &&
				   keyWord[6] == 't' && TestCloseWord(keyWord[7]))
			{
				tf.arItalic.Add(new PosStruct((pp.curx), CutBrackets(tf, tf.posRtf), 0));
				tf.arBold.Add(new PosStruct((pp.curx), CutBrackets(tf, tf.posRtf), 0));
				UlineDisp(0, CutBrackets(tf, tf.posRtf), pp.curx, tf);
				tf.pnText = CutBrackets(tf, tf.posRtf);
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'l' && keyWord[2] == 'i' && keyWord[3] == 's' && keyWord[4] == 't' && keyWord[5] == 't' &&
				keyWord[6] == 'e' && keyWord[7] == 'x' && keyWord[8] == 't' && TestCloseWord(keyWord[9]))
			{
				tf.pnText = CutBrackets(tf, tf.posRtf);
				return eRtfKeyWordType.RtfControlWord;
			}
			// \f N selects font N until the group closes, unless the style fixes the face.
			if (keyWord[1] == 'f' && TestCloseWord(keyWord[2]))
			{
				if ((ts.FontFace.FontFace == (-1)))
				{
					PosStruct psFont = new PosStruct();
					psFont.item = ReadInt(keyWord, 2);
					psFont.epos = (int)CutBrackets(tf, tf.posRtf);
					tf.arFont.Add(psFont);
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			// \cf N selects colour N the same way, unless the style fixes the colour.
			if (keyWord[1] == 'c' && keyWord[2] == 'f' && TestCloseWord(keyWord[3]))
			{
				if ((ts.FontColor.r == (-1) || ts.FontColor.g == (-1) || ts.FontColor.b == (-1)))
				{
					PosStruct psColor = new PosStruct();
					psColor.item = ReadInt(keyWord, 3);
					psColor.epos = (int)CutBrackets(tf, tf.posRtf);
					tf.arColor.Add(psColor);
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			// \highlight closes the width of the band in force at the pen if it is still open,
			// then pushes a new band with the new colour, starting at the pen, one line high (a
			// negative height) and ending at the group's close. GetCBk finds the band whose group
			// is still open.
			if (keyWord[1] == 'h' && keyWord[2] == 'i' && keyWord[3] == 'g' && keyWord[4] == 'h' && keyWord[5] == 'l' &&
				keyWord[6] == 'i' && keyWord[7] == 'g' && keyWord[8] == 'h' && keyWord[9] == 't' && TestCloseWord(keyWord[10]))
			{
				if ((((ColorBkStruct)tf.arColorBk[GetCBk(tf)]).dposx == 0))
				{
					((ColorBkStruct)tf.arColorBk[GetCBk(tf)]).dposx = pp.curx - ((ColorBkStruct)tf.arColorBk[GetCBk(tf)]).bposx;
				}
				ColorBkStruct ColorBkStructTmp = new ColorBkStruct();
				ColorBkStructTmp.color = ReadInt(keyWord, 10);
				ColorBkStructTmp.bposx = pp.curx;
				ColorBkStructTmp.bposy = pp.cury;
				ColorBkStructTmp.dposy = (-tf.maxHeigthLine);
				ColorBkStructTmp.posClose = (int)CutBrackets(tf, tf.posRtf);
				tf.arColorBk.Add(ColorBkStructTmp);


				return eRtfKeyWordType.RtfControlWord;
			}
			// \chcbpat does the same with tf.arColorBk2.
			if (keyWord[1] == 'c' && keyWord[2] == 'h' && keyWord[3] == 'c' && keyWord[4] == 'b' && keyWord[5] == 'p' &&
				keyWord[6] == 'a' && keyWord[7] == 't' && TestCloseWord(keyWord[8]))
			{
				if ((((ColorBkStruct)tf.arColorBk2[GetCBk2(tf)]).dposx == 0))
				{
					((ColorBkStruct)tf.arColorBk2[GetCBk2(tf)]).dposx = pp.curx - ((ColorBkStruct)tf.arColorBk2[GetCBk2(tf)]).bposx;
				}
				ColorBkStruct ColorBkStructTmp = new ColorBkStruct();
				ColorBkStructTmp.color = ReadInt(keyWord, 8);
				ColorBkStructTmp.bposx = pp.curx;
				ColorBkStructTmp.bposy = pp.cury;
				ColorBkStructTmp.dposy = (-tf.maxHeigthLine);
				ColorBkStructTmp.posClose = (int)CutBrackets(tf, tf.posRtf);
				tf.arColorBk2.Add(ColorBkStructTmp);
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'u' && keyWord[2] == 'l' && keyWord[3] == 'n' && keyWord[4] == 'o' && keyWord[5] == 'n' &&
				keyWord[6] == 'e' && TestCloseWord(keyWord[7]) || keyWord[1] == 'u' && keyWord[2] == 'l' && keyWord[3] == '0' && TestCloseWord(keyWord[4]))
			{
				UlineDisp(0, CutBrackets(tf, tf.posRtf), pp.curx, tf);
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'u' && keyWord[2] == 'l' && TestCloseWord(keyWord[3]) || keyWord[1] == 'u' && keyWord[2] == 'l' && keyWord[3] == 'w' && TestCloseWord(keyWord[4])
				|| keyWord[1] == 'u' && keyWord[2] == 'l' && keyWord[3] == 'd' && TestCloseWord(keyWord[4]) ||
				keyWord[1] == 'u' && keyWord[2] == 'l' && keyWord[3] == 'd' && keyWord[4] == 'b' && TestCloseWord(keyWord[5]))
			{
				UlineDisp(1, CutBrackets(tf, tf.posRtf), pp.curx, tf);
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'b' && keyWord[2] == '0' && TestCloseWord(keyWord[3]))
			{
				tf.arBold.Add(new PosStruct((pp.curx), CutBrackets(tf, tf.posRtf), (0)));
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'b' && TestCloseWord(keyWord[2]))
			{
				tf.arBold.Add(new PosStruct((pp.curx), CutBrackets(tf, tf.posRtf), (1)));
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'i' && keyWord[2] == '0' && TestCloseWord(keyWord[3]))
			{
				tf.arItalic.Add(new PosStruct((pp.curx), CutBrackets(tf, tf.posRtf), (0)));
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'i' && TestCloseWord(keyWord[2]))
			{
				tf.arItalic.Add(new PosStruct((pp.curx), CutBrackets(tf, tf.posRtf), (1)));
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'c' && keyWord[2] == 'a' && keyWord[3] == 'p' && keyWord[4] == 's' && keyWord[5] == '0'
				&& TestCloseWord(keyWord[6]))
			{
				tf.arCaps.Add(new PosStruct((pp.curx), CutBrackets(tf, tf.posRtf), (0)));
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'c' && keyWord[2] == 'a' && keyWord[3] == 'p' && keyWord[4] == 's' && TestCloseWord(keyWord[5]))
			{
				tf.arCaps.Add(new PosStruct((pp.curx), CutBrackets(tf, tf.posRtf), (1)));
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'u' && keyWord[2] == 'p' && TestCloseWord(keyWord[3]))
			{
				tf.arUpDn.Add(new PosStruct(0, CutBrackets(tf, tf.posRtf), (int)((float)(ReadInt(keyWord, 3)) / 2)));
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'd' && keyWord[2] == 'n' && TestCloseWord(keyWord[3]))
			{
				tf.arUpDn.Add(new PosStruct(0, CutBrackets(tf, tf.posRtf), (int)(-(float)(ReadInt(keyWord, 3)) / 2)));
				return eRtfKeyWordType.RtfControlWord;
			}
			// The item is the divisor of the font size used for the baseline offset (3 up, -4
			// down), and 1 means normal; text with any value other than 1 is also set 1.6 times
			// smaller.
			if (keyWord[1] == 's' && keyWord[2] == 'u' && keyWord[3] == 'p' && keyWord[4] == 'e' && keyWord[5] == 'r' &&
				TestCloseWord(keyWord[6]))
			{
				tf.arSuperSub.Add(new PosStruct(0.5f, CutBrackets(tf, tf.posRtf), (3)));
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 's' && keyWord[2] == 'u' && keyWord[3] == 'b' && (TestCloseWord(keyWord[4])))
			{
				tf.arSuperSub.Add(new PosStruct(0.5f, CutBrackets(tf, tf.posRtf), (-4)));
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'n' && keyWord[2] == 'o' && keyWord[3] == 's' && keyWord[4] == 'u' && keyWord[5] == 'p'
				&& keyWord[6] == 'e' && keyWord[7] == 'r' && keyWord[8] == 's' && keyWord[9] == 'u' && keyWord[10] == 'b'
				&& TestCloseWord(keyWord[11]))
			{
				tf.arSuperSub.Add(new PosStruct(1, CutBrackets(tf, tf.posRtf), (1)));
				return eRtfKeyWordType.RtfControlWord;
			}
			// \field: the bytes between the first pair of double quotes inside the field group are
			// kept as the link address, with the link starting at the pen; its end x and height
			// are set when the line breaks or the group closes.
			if (keyWord[1] == 'f' && keyWord[2] == 'i' && keyWord[3] == 'e' && keyWord[4] == 'l' && keyWord[5] == 'd'
				&& TestCloseWord(keyWord[6]))
			{
				UrlStruct us = new UrlStruct();
				us.posClose = CutBrackets(tf, tf.posRtf);
				int k = tf.posRtf;
				bool a = false;
				for (; k < us.posClose; k++)
				{
					if (rtfByte[k] == 0x22)
					{
						if (a)
						{
							a = false;
							break;
						}
						else
						{
							a = true;
						}
					}
					else

						if (a)
					{
						us.UrlAddres.Add(rtfByte[k]);
					}
				}
				us.bposx = pp.curx;
				us.bposy = pp.cury;
				tf.arUrlAddres.Add(us);



				return eRtfKeyWordType.RtfControlWord;
			}

			if (keyWord[1] == 't' && keyWord[2] == 'r' && keyWord[3] == 'o' && keyWord[4] == 'w' && keyWord[5] == 'd'
				&& TestCloseWord(keyWord[6]))
			{
				// Outside embedded parsing, the \trowd of a nested table is ignored here; nested
				// rows are built when ParseLineCorrect runs over their \nesttableprops group with
				// tf.isemb set.
				if (tf.isemb == false && tf.nesting > 0)
				{
					return eRtfKeyWordType.RtfControlWord;
				}
				// Measuring pass (pass 1) builds the row's cells. The output pass (pass 2)
				// only advances the row index.
				if (tbl.pass == 1)
				{
					// flag 0 or -1 means no row is open, so a new one starts at the left margin
					// and the current y; another \trowd while a row is open sets flag 2.
					if (tbl.flag == 0 || tbl.flag == -1)
					{
						tbl.flag = 1;
						tbl.AddRow();
						tbl.r++;
						tbl.c = 0;
						tbl.tmpCell.Clear();
						tbl.tmpCell.x1 = pp.pageMarginLeft;
						tbl.tmpCell.y1 = pp.cury;
						tbl.bx = 0;
						tbl.intbl = 0;
					}
					else
					{
						tbl.flag = 2;
					}
				}

				if (tbl.pass == 2)
				{
					if (tbl.flag == 0 || tbl.flag == -1)
					{
						tbl.flag = 1;
						tbl.r++;
						tbl.c = 0;
						tbl.intbl = 0;
					}
				}

				return eRtfKeyWordType.RtfControlWord;
			}

			// \trrh is the minimum row height in whole points; ReadInt keeps the sign of
			// "\trrh-N".
			if (keyWord[1] == 't' && keyWord[2] == 'r' && keyWord[3] == 'r' && keyWord[4] == 'h' && (TestCloseWord(keyWord[5]) || keyWord[5] == '-' && TestCloseWord(keyWord[6])))
			{
				if (tbl.pass == 1)
				{
					tbl.rh = ReadInt(keyWord, 5) / 20;
				}
				return eRtfKeyWordType.RtfControlWord;
			}

			// \trleft shifts the first cell's left edge by N / 20 points; bx keeps the shift
			// because \cellx is measured from the unshifted margin.
			if (keyWord[1] == 't' && keyWord[2] == 'r' && keyWord[3] == 'l' && keyWord[4] == 'e' && keyWord[5] == 'f' && keyWord[6] == 't'
				&& (TestCloseWord(keyWord[7]) || keyWord[7] == '-' && TestCloseWord(keyWord[8])))
			{
				if (tbl.pass == 1 && tbl.flag == 1)
				{
					if (keyWord[7] == '-')
					{
						tbl.bx = -((float)ReadInt(keyWord, 8) / 20);
					}
					else
					{
						tbl.bx = (float)ReadInt(keyWord, 7) / 20;
					}
					tbl.tmpCell.x1 += tbl.bx;
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			// ilsz is the divisor for left and right paddings; top and bottom paddings are divided
			// by 20.
			int ilsz = 22;

			// \trgaph N sets left and right padding to N / 40: "\trgaph108" gives 2.
			if (keyWord[1] == 't' && keyWord[2] == 'r' && keyWord[3] == 'g' && keyWord[4] == 'a' && keyWord[5] == 'p' && keyWord[6] == 'h'
				&& TestCloseWord(keyWord[7]))			
			{
				if (tbl.pass == 1 && tbl.flag == 1)
				{
					int k = ReadInt(keyWord, 7) / (40);
					tbl.pad[0] = k;
					tbl.pad[2] = k;
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 't' && keyWord[2] == 'r' && keyWord[3] == 'p' && keyWord[4] == 'a' && keyWord[5] == 'd' && keyWord[6] == 'd' &&
				keyWord[7] == 'l' && TestCloseWord(keyWord[8]))
			{
				if (tbl.pass == 1 && tbl.flag == 1)
				{
					tbl.pad[0] = ReadInt(keyWord, 8) / ilsz;
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 't' && keyWord[2] == 'r' && keyWord[3] == 'p' && keyWord[4] == 'a' && keyWord[5] == 'd' && keyWord[6] == 'd' &&
				keyWord[7] == 't' && TestCloseWord(keyWord[8]))
			{
				if (tbl.pass == 1 && tbl.flag == 1)
				{
					tbl.pad[1] = ReadInt(keyWord, 8) / 20;
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 't' && keyWord[2] == 'r' && keyWord[3] == 'p' && keyWord[4] == 'a' && keyWord[5] == 'd' && keyWord[6] == 'd' &&
				keyWord[7] == 'r' && TestCloseWord(keyWord[8]))
			{
				if (tbl.pass == 1 && tbl.flag == 1)
				{
					tbl.pad[2] = ReadInt(keyWord, 8) / ilsz;
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 't' && keyWord[2] == 'r' && keyWord[3] == 'p' && keyWord[4] == 'a' && keyWord[5] == 'd' && keyWord[6] == 'd' &&
				keyWord[7] == 'b' && TestCloseWord(keyWord[8]))
			{
				if (tbl.pass == 1 && tbl.flag == 1)
				{
					tbl.pad[3] = ReadInt(keyWord, 8) / 20;
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'c' && keyWord[2] == 'l' && keyWord[3] == 'p' && keyWord[4] == 'a' && keyWord[5] == 'd' &&
				keyWord[6] == 'l' && TestCloseWord(keyWord[7]))
			{
				if (tbl.pass == 1 && tbl.flag == 1)
				{
					tbl.pad[0] = ReadInt(keyWord, 7) / ilsz;
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'c' && keyWord[2] == 'l' && keyWord[3] == 'p' && keyWord[4] == 'a' && keyWord[5] == 'd' &&
				keyWord[6] == 't' && TestCloseWord(keyWord[7]))
			{
				if (tbl.pass == 1 && tbl.flag == 1)
				{
					tbl.pad[1] = ReadInt(keyWord, 7) / 20;
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'c' && keyWord[2] == 'l' && keyWord[3] == 'p' && keyWord[4] == 'a' && keyWord[5] == 'd' &&
				keyWord[6] == 'r' && TestCloseWord(keyWord[7]))
			{
				if (tbl.pass == 1 && tbl.flag == 1)
				{
					tbl.pad[2] = ReadInt(keyWord, 7) / ilsz;
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'c' && keyWord[2] == 'l' && keyWord[3] == 'p' && keyWord[4] == 'a' && keyWord[5] == 'd' &&
				keyWord[6] == 'b' && TestCloseWord(keyWord[7]))
			{
				if (tbl.pass == 1 && tbl.flag == 1)
				{
					tbl.pad[3] = ReadInt(keyWord, 7) / 20;
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			// Merge marks kept on the pending cell until its \cellx: 0 for \clvmgf, 1 for \clvmrg,
			// 2 for \clmgf and 3 for \clmrg.
			if (keyWord[1] == 'c' && keyWord[2] == 'l' && keyWord[3] == 'v' && keyWord[4] == 'm' && keyWord[5] == 'g'
				&& keyWord[6] == 'f' && TestCloseWord(keyWord[7]) && tbl.pass == 1 && tbl.flag == 1)
			{
				tbl.tmpCell.mrg = (0);
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'c' && keyWord[2] == 'l' && keyWord[3] == 'v' && keyWord[4] == 'm' && keyWord[5] == 'r'
				&& keyWord[6] == 'g' && TestCloseWord(keyWord[7]) && tbl.pass == 1 && tbl.flag == 1)
			{
				tbl.tmpCell.mrg = (1);
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'c' && keyWord[2] == 'l' && keyWord[3] == 'm' && keyWord[4] == 'g' && keyWord[5] == 'f'
				&& TestCloseWord(keyWord[6]) && tbl.pass == 1 && tbl.flag == 1)
			{
				tbl.tmpCell.mrg = (2);
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'c' && keyWord[2] == 'l' && keyWord[3] == 'm' && keyWord[4] == 'r' && keyWord[5] == 'g'
				&& TestCloseWord(keyWord[6]) && tbl.pass == 1 && tbl.flag == 1)
			{
				tbl.tmpCell.mrg = (3);
				return eRtfKeyWordType.RtfControlWord;
			}
			// Border side indexes, as PaintRow draws them: 0 left, 1 top, 2 right, 3 bottom. brdr
			// remembers the side so the \brdrcf, \brdrnone and \brdrw that follow apply to it.
			if (keyWord[1] == 'c' && keyWord[2] == 'l' && keyWord[3] == 'b' && keyWord[4] == 'r' && keyWord[5] == 'd' && keyWord[6] == 'r' && keyWord[7] == 'l'
				&& TestCloseWord(keyWord[8]) && tbl.pass == 1 && tbl.flag == 1)
			{
				tbl.tmpCell.color[0] = (0);
				tbl.tmpCell.brdr = (0);
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'c' && keyWord[2] == 'l' && keyWord[3] == 'b' && keyWord[4] == 'r' && keyWord[5] == 'd' && keyWord[6] == 'r' && keyWord[7] == 't'
				&& TestCloseWord(keyWord[8]) && tbl.pass == 1 && tbl.flag == 1)
			{
				tbl.tmpCell.color[1] = (0);
				tbl.tmpCell.brdr = (1);
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'c' && keyWord[2] == 'l' && keyWord[3] == 'b' && keyWord[4] == 'r' && keyWord[5] == 'd' && keyWord[6] == 'r' && keyWord[7] == 'r'
				&& TestCloseWord(keyWord[8]) && tbl.pass == 1 && tbl.flag == 1)
			{
				tbl.tmpCell.color[2] = (0);
				tbl.tmpCell.brdr = (2);
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'c' && keyWord[2] == 'l' && keyWord[3] == 'b' && keyWord[4] == 'r' && keyWord[5] == 'd' && keyWord[6] == 'r' && keyWord[7] == 'b'
				&& TestCloseWord(keyWord[8]) && tbl.pass == 1 && tbl.flag == 1)
			{
				tbl.tmpCell.color[3] = (0);
				tbl.tmpCell.brdr = (3);
				return eRtfKeyWordType.RtfControlWord;
			}
			// \brdrcf sets the colour number of the remembered side, so brdr must already name a
			// side.
			if (keyWord[1] == 'b' && keyWord[2] == 'r' && keyWord[3] == 'd' && keyWord[4] == 'r' && keyWord[5] == 'c' && keyWord[6] == 'f'
				&& TestCloseWord(keyWord[7]) && tbl.pass == 1 && tbl.flag == 1)
			{
				int num = ReadInt(keyWord, 7);
				tbl.tmpCell.color[tbl.tmpCell.brdr] = (num);
				return eRtfKeyWordType.RtfControlWord;
			}
			// \brdrnone and \brdrtbl set the side to -1, which PaintRow skips.
			if (keyWord[1] == 'b' && keyWord[2] == 'r' && keyWord[3] == 'd' && keyWord[4] == 'r' && keyWord[5] == 'n' && keyWord[6] == 'o' && keyWord[7] == 'n' &&
				keyWord[8] == 'e' && TestCloseWord(keyWord[9]) && tbl.pass == 1 && tbl.flag == 1)
			{
				tbl.tmpCell.color[tbl.tmpCell.brdr] = (-1);
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'b' && keyWord[2] == 'r' && keyWord[3] == 'd' && keyWord[4] == 'r' && keyWord[5] == 't' && keyWord[6] == 'b'
				&& keyWord[7] == 'l' && TestCloseWord(keyWord[8]) && tbl.pass == 1 && tbl.flag == 1)
			{
				tbl.tmpCell.color[tbl.tmpCell.brdr] = (-1);
				return eRtfKeyWordType.RtfControlWord;
			}
			// Border width in points: "\brdrw10" gives 0.5.
			if (keyWord[1] == 'b' && keyWord[2] == 'r' && keyWord[3] == 'd' && keyWord[4] == 'r' && keyWord[5] == 'w' && TestCloseWord(keyWord[6])
				&& tbl.pass == 1 && tbl.flag == 1)
			{
				double Width = (double)ReadInt(keyWord, 6) / (20);
				if (tbl.tmpCell.brdr != -1)
				{
					tbl.tmpCell.width[tbl.tmpCell.brdr] = Width;
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			// Row-level border words act on the pending cell in any pass.
			if (keyWord[1] == 't' && keyWord[2] == 'r' && keyWord[3] == 'b' && keyWord[4] == 'r' && keyWord[5] == 'd' &&
				keyWord[6] == 'r' && keyWord[7] == 'l' && TestCloseWord(keyWord[8]))
			{
				tbl.tmpCell.color[0] = (0);
				tbl.tmpCell.brdr = (0);
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 't' && keyWord[2] == 'r' && keyWord[3] == 'b' && keyWord[4] == 'r' && keyWord[5] == 'd' &&
				keyWord[6] == 'r' && keyWord[7] == 't' && TestCloseWord(keyWord[8]))
			{
				tbl.tmpCell.color[1] = (0);
				tbl.tmpCell.brdr = (1);
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 't' && keyWord[2] == 'r' && keyWord[3] == 'b' && keyWord[4] == 'r' && keyWord[5] == 'd' &&
				keyWord[6] == 'r' && keyWord[7] == 'r' && TestCloseWord(keyWord[8]))
			{
				tbl.tmpCell.color[2] = (0);
				tbl.tmpCell.brdr = (2);
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 't' && keyWord[2] == 'r' && keyWord[3] == 'b' && keyWord[4] == 'r' && keyWord[5] == 'd' &&
				keyWord[6] == 'r' && keyWord[7] == 'b' && TestCloseWord(keyWord[8]))
			{
				tbl.tmpCell.color[3] = (0);
				tbl.tmpCell.brdr = (3);
				return eRtfKeyWordType.RtfControlWord;
			}
			// \clcbpat gives the cell's background colour number for SpillCell.
			if (keyWord[1] == 'c' && keyWord[2] == 'l' && keyWord[3] == 'c' && keyWord[4] == 'b' && keyWord[5] == 'p' &&
				keyWord[6] == 'a' && keyWord[7] == 't' && TestCloseWord(keyWord[8]))
			{
				tbl.tmpCell.bkcolor = (ReadInt(keyWord, 8));
				return eRtfKeyWordType.RtfControlWord;
			}
			if (keyWord[1] == 'c' && keyWord[2] == 'l' && keyWord[3] == 'c' && keyWord[4] == 'f' && keyWord[5] == 'p' &&
				keyWord[6] == 'a' && keyWord[7] == 't' && TestCloseWord(keyWord[8]))
			{
				return eRtfKeyWordType.RtfControlWord;
			}
			// \clshdng N becomes a fraction, 10000 giving 1.0, and SpillCell darkens the colour by
			// (1 - shading).
			if (keyWord[1] == 'c' && keyWord[2] == 'l' && keyWord[3] == 's' && keyWord[4] == 'h' && keyWord[5] == 'd' &&
				keyWord[6] == 'n' && keyWord[7] == 'g' && TestCloseWord(keyWord[8]))
			{
				tbl.tmpCell.shdng = ((double)ReadInt(keyWord, 8)) / 10000;
				return eRtfKeyWordType.RtfControlWord;
			}
			// \cellx ends a cell definition in pass 1. The first cell's right edge is x1 - bx + N
			// / 20 and later cells use the first cell's x1: with margin 72 and "\trleft108", bx is
			// 5.4 and x1 77.4, so "\cellx2000" gives 77.4 - 5.4 + 100 = 172.
			if (keyWord[1] == 'c' && keyWord[2] == 'e' && keyWord[3] == 'l' && keyWord[4] == 'l' && keyWord[5] == 'x'
				&& TestCloseWord(keyWord[6]) || keyWord[1] == 'c' && keyWord[2] == 'e' && keyWord[3] == 'l' && keyWord[4] == 'l' && keyWord[5] == 'x' && keyWord[6] == '-'
				&& TestCloseWord(keyWord[7]))
			{
				if (tbl.pass == 1 && tbl.flag == 1)
				{
					// ReadInt reads the sign of a negative edge itself.
					float k = (float)(ReadInt(keyWord, 6)) / 20;
					if (tbl.c == 0)
					{
						tbl.tmpCell.x2 = tbl.tmpCell.x1 - tbl.bx + k;
					}
					else
					{
						tbl.tmpCell.x2 = tbl.GetCell(tbl.r, 0).x1 - tbl.bx + k;
					}

					// \clmrg joins this cell to the previous one: that cell's right edge moves out
					// and its mrg counts the columns merged into it.
					if (tbl.tmpCell.mrg == 3)
					{
						tbl.c--;
						Cell CelTmp = tbl.GetCell(tbl.r, tbl.c);
						CelTmp.x2 = tbl.tmpCell.x2;
						CelTmp.mrg++;
						tbl.tmpCell.Clear();
						tbl.tmpCell.x1 = CelTmp.x2;
						// The next pending cell starts at this right edge; under a \clvmrg cell it
						// starts at the bottom of the cell to the right in the row above,
						// otherwise at this cell's top.
						if (CelTmp.mrgv == 1 && ((ArrayList)tbl.arTrow[tbl.r - 1]).Count > tbl.c + 1)
						{
							tbl.tmpCell.y1 = tbl.GetCell(tbl.r - 1, tbl.c + 1).y2;
						}
						else
						{
							tbl.tmpCell.y1 = CelTmp.y1;
						}
						tbl.c++;
					}
					else
					{
						// Otherwise a new cell gets the pending edges, borders, background and
						// shading; mrg -1 marks an unmerged cell and 0 the first cell of a
						// horizontal merge, and mrgv is 0 for \clvmgf and 1 for \clvmrg.
						Cell CelTmp;
						CelTmp = tbl.AddCell();
						CelTmp.x1 = tbl.tmpCell.x1;
						CelTmp.y1 = tbl.tmpCell.y1;
						CelTmp.x2 = tbl.tmpCell.x2;
						CelTmp.mrg = -1;
						switch (tbl.tmpCell.mrg)
						{
							case 0: CelTmp.mrgv = 0; break;
							case 1: CelTmp.mrgv = 1; break;
							case 2: CelTmp.mrg = 0; break;
						}

						for (int i = 0; i < 4; i++)
						{
							CelTmp.color[i] = tbl.tmpCell.color[i];
							CelTmp.width[i] = tbl.tmpCell.width[i];
						}
						CelTmp.bkcolor = tbl.tmpCell.bkcolor;
						CelTmp.shdng = tbl.tmpCell.shdng;
						tbl.tmpCell.Clear();
						tbl.tmpCell.x1 = CelTmp.x2;
						if (CelTmp.mrgv == 1 && ((ArrayList)tbl.arTrow[tbl.r - 1]).Count > tbl.c + 1)
						{
							tbl.tmpCell.y1 = tbl.GetCell(tbl.r - 1, tbl.c + 1).y2;
						}
						else
						{
							tbl.tmpCell.y1 = CelTmp.y1;
						}
						tbl.c++;
					}
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			// \intbl marks the paragraph as cell text, after reading its formatting. In pass 1 it
			// finds where the cell's text begins (btext), first building the row's cells from its
			// definition when none exist yet; in pass 2 it moves to the cell being written. Both
			// set tbl.intbl to 1.
			if (keyWord[1] == 'i' && keyWord[2] == 'n' && keyWord[3] == 't' && keyWord[4] == 'b' && keyWord[5] == 'l' &&
				TestCloseWord(keyWord[6]))
			{
				GetAlignmentPar(rtfByte, tf.posRtf, tf, pp, ts);
				if (tbl.pass == 1)
				{
					tf.itap = (1);
				}
				// Pass 2 at top level: flag -1 means the previous row ended, so the row index
				// moves to the next row; a horizontally merged cell counts mrg2 down.
				if (tbl.pass == 2 )
				{
					if (tbl.c >= 0 && tf.nesting < 1)
					{
						if (tbl.flag == -1)
						{
							tbl.flag = 1;
							tbl.r += 1;
							tbl.c = 0;
						}
						if (tbl.c < ((ArrayList)tbl.arTrow[tbl.r]).Count)
						{
							if (tbl.GetCell(tbl.r, tbl.c).mrg2 >= 0 && tbl.pass == 2)
							{
								tbl.GetCell(tbl.r, tbl.c).mrg2--;
							}
						}
						tbl.intbl = 1;
					}
				}

				// Pass 1 at top level when not yet in a cell.
				if (tbl.pass == 1 && tbl.intbl == 0 && tf.nesting < 1)
				{
					int kolintbl = 0;
					int posProp = 0;
					// No row or cell yet: a nested table's row definition, then this table's own,
					// are parsed through ParseLineCorrect, which adds the row's cells to tbl;
					// posRtf is put back after each.
					if (tbl.c < 0 || tbl.r < 0)
					{
						kolintbl = ScanIntblEmbeded(rtfByte, tf.posRtf, tf, ref posProp);
						if (kolintbl > tf.nesting)
						{
							int tblb = 0;
							int tble = 0;
							bool fstr = ScanTblPropForward(rtfByte, tf, tf.posRtf, ref tblb, ref tble);
							if (fstr)
							{
								int tf_posRtf = tf.posRtf;
								tf.posRtf = tblb;
								ParseLineCorrect(xref, rtfByte, tble, f, c, img, pp, tf, null, ts, ps, new Table());
								tf.posRtf = tf_posRtf;
								tbl.c = 0;
							}
						}
						// Steps back from three bytes before posRtf until the byte at pos is a
						// backslash or one of the next three bytes matches 'i', 'n', 't' in its
						// place; that position becomes the cell's text start.
						int pos = -3 + tf.posRtf;
						while (rtfByte[pos] != '\\' && rtfByte[pos + 1] != 'i' && rtfByte[pos + 2] != 'n' && rtfByte[pos + 3] != 't')
						{ 
							--pos; 
						}

						if (tbl.r < 0 || tbl.c < 0)
						{
							int tblb = 0;
							int tble = 0;
							bool fstr = ScanTblPropForward(rtfByte, tf, tf.posRtf, ref tblb, ref tble);
							if (fstr)
							{
								int tf_posRtf = tf.posRtf;
								tf.posRtf = tblb;
								ParseLineCorrect(xref, rtfByte, (tble + 1), f, c, img, pp, tf, null, ts, ps, new Table());
								tf.posRtf = tf_posRtf;
								tbl.c = 0;
							}
						}
						tbl.GetCell(tbl.r, tbl.c).btext = pos;
						tbl.intbl = 1;
					}
					else
					{
						// flag -1: the previous row has ended and no \trowd came before this
						// \intbl.
						if (tbl.flag == -1)
						{
							kolintbl = ScanIntblEmbeded(rtfByte, tf.posRtf, tf, ref posProp);
							if (kolintbl > tf.nesting)
							{
								int tblb = 0, tble = 0;
								bool fstr = ScanTblPropForward(rtfByte, tf, tf.posRtf, ref tblb, ref tble);
								if (fstr)
								{
									int tf_posRtf = tf.posRtf;
									tf.posRtf = tblb;
									ParseLineCorrect(xref, rtfByte, tble, f, c, img, pp, tf, null, ts, ps, new Table());
									tf.posRtf = tf_posRtf;
									tbl.c = 0;
								}
							}
							else
							{
								// Not nested: the new row copies the previous row's cells (edges,
								// background, border colours and widths) with their tops at the
								// current y.
								tbl.flag = 1;
								tbl.AddRow();
								tbl.r++;
								tbl.c = -1;
								for (int i = 0; i < ((ArrayList)tbl.arTrow[tbl.r - 1]).Count; i++)
								{
									tbl.c++;
									Cell CelTmp=tbl.AddCell();
									CelTmp.x1 = tbl.GetCell(tbl.r - 1, tbl.c).x1;
									CelTmp.y1 = pp.cury;
									CelTmp.x2 = tbl.GetCell(tbl.r - 1, tbl.c).x2;
									CelTmp.bkcolor = tbl.GetCell(tbl.r - 1, tbl.c).bkcolor;
									for (int j = 0; j < 4; j++)
									{
										CelTmp.color[j] = tbl.GetCell(tbl.r - 1, tbl.c).color[j];
										CelTmp.width[j] = tbl.GetCell(tbl.r - 1, tbl.c).width[j];
									}
								}
								tbl.c = 0;
							}
						}
						else if (tbl.flag == 1)
						{
							kolintbl = ScanIntblEmbeded(rtfByte, tf.posRtf, tf, ref posProp);
							tbl.c = 0;
						}
						// mrg2 keeps the merge count so \cell can count mrg down and still compare
						// with the start value.
						if (tbl.GetCell(tbl.r, tbl.c).mrg >= 0)
						{
							tbl.GetCell(tbl.r, tbl.c).mrg2 = (tbl.GetCell(tbl.r, tbl.c).mrg);
						}
						// When a nested table starts in this cell its row definition is parsed
						// first and the text start is found by stepping back as above; otherwise
						// the text starts right after the \intbl word.
						if (kolintbl > tf.nesting)
						{
							int tblb = 0;
							int tble = 0;
							bool fstr = ScanTblPropForward(rtfByte, tf, tf.posRtf, ref tblb, ref tble);
							if (fstr)
							{
								int tf_posRtf = tf.posRtf;
								tf.posRtf = tblb;
								ParseLineCorrect(xref, rtfByte, tble, f, c, img, pp, tf, null, ts, ps, new Table());
								tf.posRtf = tf_posRtf;
							}
							int pos = 0;
							pos = -3 + tf.posRtf;
							while (rtfByte[pos] != '\\' && rtfByte[pos + 1] != 'i' && rtfByte[pos + 2] != 'n' && rtfByte[pos + 3] != 't')
							{ 
								--pos; 
							}
							tbl.GetCell(tbl.r, tbl.c).btext = pos;
						}
						else
						{
							tbl.GetCell(tbl.r, tbl.c).btext = tf.posRtf + 1;
						}
						tbl.intbl = 1;
					}
				}

				// Pass 1 inside a cell's own parser: a \nesttableprops group at this depth is
				// parsed with tf.isemb set, so its \trowd is not ignored, and the cell's text then
				// starts after this word.
				if (tbl.pass == 1 && tbl.intbl == 0 && tf.nesting > 0)
				{
					int posProp = 0;
					int kolintbl = ScanIntblEmbeded(rtfByte, tf.posRtf, tf, ref posProp);
					if (tf.nesting == kolintbl)
					{
						if (posProp != 0)
						{
							int ep = CutBrackets(tf, posProp);
							int tf_posRtf = tf.posRtf;
							tf.posRtf = posProp - 1;
							tf.isemb = true;
							ParseLineCorrect(xref, rtfByte, ep, f, c, img, pp, tf, null, ts, ps, new Table());
							tf.isemb = false;
							tf.posRtf = tf_posRtf;
							if (tbl.flag == 1)
							{
								tbl.c = 0;
							}
							if (tbl.GetCell(tbl.r, tbl.c).mrg >= 0)
							{
								tbl.GetCell(tbl.r, tbl.c).mrg2 = tbl.GetCell(tbl.r, tbl.c).mrg;
							}
							tbl.GetCell(tbl.r, tbl.c).btext = tf.posRtf + 1;
							tbl.intbl = 1;
						}
					}
				}


				// Pass 2 inside a cell's parser: the same row and merge stepping as at top level,
				// once the nested table has rows.
				if (tbl.pass == 2 && tbl.intbl == 0 && tf.nesting > 0 )
				{
					if (tbl.arTrow.Count > 0)
					{
						int posProp = 0;
						int kolintbl = ScanIntblEmbeded(rtfByte, tf.posRtf, tf, ref posProp);
						if (tf.nesting == kolintbl)
						{
							if (tbl.flag == -1)
							{
								tbl.flag = 1;
								tbl.r += 1;
								tbl.c = 0;
							}
							if (tbl.c < ((ArrayList)tbl.arTrow[tbl.r]).Count)
							{
								if (tbl.GetCell(tbl.r, tbl.c).mrg2 >= 0 && tbl.pass == 2)
								{
									tbl.GetCell(tbl.r, tbl.c).mrg2--;
								}
							}
							tbl.intbl = 1;
						}
					}
				}


				return eRtfKeyWordType.RtfControlWord;
			}
			// \cell ends a cell's text. In pass 1 it stores the text span: etext is found by
			// stepping back from three bytes before posRtf, btext is the previous cell's etext
			// plus the length of "\cell" and its delimiter (6, or 5 when etext sits on a
			// backslash), leading spaces are skipped, and an empty cell gets btext equal to etext.
			if (keyWord[1] == 'c' && keyWord[2] == 'e' && keyWord[3] == 'l' && keyWord[4] == 'l' && TestCloseWord(keyWord[5]))
			{
				if (tbl.pass == 1)
				{
					// For a horizontal merge mrg counts down on each \cell: with \clmgf and two
					// \clmrg, mrg and mrg2 are 2; the first \cell stores the span and makes mrg 1,
					// the next makes it 0 and the third -1, and only then does the column move on.
					if (tbl.GetCell(tbl.r, tbl.c).mrg >= 0 && tbl.GetCell(tbl.r, tbl.c).mrg < tbl.GetCell(tbl.r, tbl.c).mrg2)
					{
						tbl.GetCell(tbl.r, tbl.c).mrg--;
					}
					else
					{
						Cell ce = tbl.GetCell(tbl.r, tbl.c);
						ce.etext = tf.posRtf - 3;
						while (rtfByte[ce.etext + 1] != '\\' && rtfByte[ce.etext + 2] != 'c' && rtfByte[ce.etext + 3] != 'e')
						{
							ce.etext--;
						}
						if (tbl.c > 0)
						{
							if (rtfByte[tbl.GetCell(tbl.r, tbl.c - 1).etext] != '\\')
							{ 
								ce.btext = (tbl.GetCell(tbl.r, tbl.c - 1).etext + 6); 
							}
							else
							{ 
								ce.btext = (tbl.GetCell(tbl.r, tbl.c - 1).etext + 5); 
							}
						}

						while (rtfByte[ce.btext] == ' ' && ce.btext != ce.etext)
						{
							ce.btext++;
						}
						if (ce.btext > ce.etext)
						{
							ce.etext = ce.btext;
						}
						ce.mrg--;
					}
					// An unmerged cell has mrg -1, which the decrement makes -2, so the column
					// moves on after one \cell.
					if (tbl.GetCell(tbl.r, tbl.c).mrg < 0)
					{
						tbl.c++;
					}
				}
				// Pass 2 counts mrg2 down the same way and moves to the next column once it was 0
				// or below.
				if (tbl.pass == 2)
				{
					if (tbl.c < ((ArrayList)tbl.arTrow[tbl.r]).Count)
					{
						if (tbl.GetCell(tbl.r, tbl.c).mrg2 > 0)
						{
							tbl.GetCell(tbl.r, tbl.c).mrg2--;
						}
						else
						{
							tbl.GetCell(tbl.r, tbl.c).mrg2--;
							tbl.c++;
						}
					}
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			// \nestcell at the current depth does for a nested cell what \cell does, with offsets
			// 9 or 10 for the longer word; it acts only inside a cell's parser (tf.nesting above
			// 0).
			if (keyWord[1] == 'n' && keyWord[2] == 'e' && keyWord[3] == 's' && keyWord[4] == 't' && keyWord[5] == 'c' &&
				keyWord[6] == 'e' && keyWord[7] == 'l' && keyWord[8] == 'l' && TestCloseWord(keyWord[9]) && tf.itap == tf.nesting + 1)
			{
				GetAlignmentPar(rtfByte, tf.posRtf, tf, pp, ts);
				if (tbl.pass == 1)
				{
					if (tf.nesting > 0)
					{
						if (tbl.flag == 1)
						{
							if (tbl.GetCell(tbl.r, tbl.c).mrg >= 0 && tbl.GetCell(tbl.r, tbl.c).mrg < tbl.GetCell(tbl.r, tbl.c).mrg2)
							{
								tbl.GetCell(tbl.r, tbl.c).mrg--;
							}
							else
							{
								Cell ce = tbl.GetCell(tbl.r, tbl.c);
								ce.etext = tf.posRtf - 7;
								while (rtfByte[ce.etext + 1] != '\\' && rtfByte[ce.etext + 2] != 'n' && rtfByte[ce.etext + 3] != 'e' && rtfByte[ce.etext + 4] != 's' && rtfByte[ce.etext + 5] != 't'
									&& rtfByte[ce.etext + 6] != 'c' && rtfByte[ce.etext + 7] != 'e')
								{
									ce.etext--;
								}
								if (tbl.c > 0)
								{
									if (rtfByte[tbl.GetCell(tbl.r, tbl.c - 1).etext] != '\\')
									{ 
										ce.btext = (tbl.GetCell(tbl.r, tbl.c - 1).etext + 10); 
									}
									else
									{ 
										ce.btext = (tbl.GetCell(tbl.r, tbl.c - 1).etext + 9); 
									}
								}
								while (rtfByte[ce.btext] == ' ' && ce.btext != ce.etext)
								{
									ce.btext++;
								}

								if (ce.btext > ce.etext)
								{
									ce.etext = ce.btext;
								}
								ce.mrg--;
							}
							if (tbl.GetCell(tbl.r, tbl.c).mrg < 0)
							{
								tbl.c++;
							}
						}
					}
				}

				if (tbl.pass == 2)
				{
					if (tbl.flag == 1)
					{
						if (tbl.c < ((ArrayList)tbl.arTrow[tbl.r]).Count)
						{
							if (tbl.GetCell(tbl.r, tbl.c).mrg2 > 0)
							{
								tbl.GetCell(tbl.r, tbl.c).mrg2--;
							}
							else
							{
								tbl.GetCell(tbl.r, tbl.c).mrg2--;
								tbl.c++;
							}
						}
					}
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			// \row ends a table row. In pass 2 it fixes borders for vertical merges, sets the row
			// bottom and moves the pen below it; in both passes it closes the row (flag 0), leaves
			// cell text and ends the line.
			if (keyWord[1] == 'r' && keyWord[2] == 'o' && keyWord[3] == 'w' && TestCloseWord(keyWord[4]))
			{
				if (tbl.pass == 1)
				{
					if (tbl.flag == 1 || tbl.flag == 2)
					{
						tbl.flag = 0;
					}
				}
				if (tbl.pass == 2)
				{
					if (tbl.flag == 1 || tbl.flag == 2)
					{
						tbl.flag = 0;
						// Cells with mrgv 0 or above lose their bottom border, and \clvmrg cells
						// also their top border, so no line is drawn between vertically merged
						// cells.
						for (int i = 0; i < ((ArrayList)tbl.arTrow[tbl.r]).Count; i++)
						{
							if (tbl.GetCell(tbl.r, i).mrgv >= 0)
							{
								tbl.GetCell(tbl.r, i).color[3] = -1;
								if (tbl.GetCell(tbl.r, i).mrgv == 1)
								{
									tbl.GetCell(tbl.r, i).color[1] = -1;
								}
							}
						}
						// ScanForward looks at the next row: a \clvmrg cell whose column there has
						// no continuation flag, or with no next row at all, gets its bottom border
						// back in the left border's colour and stops counting as merged.
						ArrayList al = ScanForward(rtfByte, tf.posRtf);
						for (int i = 0; i < ((ArrayList)tbl.arTrow[tbl.r]).Count; i++)
						{
							if (tbl.GetCell(tbl.r, i).mrgv == 1)
							{
								if (al.Count == 0)
								{
									tbl.GetCell(tbl.r, i).color[3] = tbl.GetCell(tbl.r, i).color[0];
									tbl.GetCell(tbl.r, i).mrgv = -1;
								}
								else if (i >= al.Count || (byte)al[i] == 0)
								{
									tbl.GetCell(tbl.r, i).color[3] = tbl.GetCell(tbl.r, i).color[0];
									tbl.GetCell(tbl.r, i).mrgv = -1;
								}
							}
						}

						// The row bottom is the lowest text end (smallest y2) among cells with
						// mrgv below 0, one line lower if that equals cury, at least \trrh below
						// cury, less the bottom padding. Example: cury 700, cells ending at 680
						// and 660, \trrh 30 and padding 2 give 660 - 2 = 658.
						float maxpos = pp.pageHeight;
						int col = 0;
						for (col = 0; col < ((ArrayList)tbl.arTrow[tbl.r]).Count; col++)
						{
							if (tbl.GetCell(tbl.r, col).mrgv < 0)
							{
								if (maxpos > tbl.GetCell(tbl.r, col).y2)
								{
									maxpos = tbl.GetCell(tbl.r, col).y2;
								}
							}
						}
						if (pp.cury == maxpos)
						{
							maxpos -= AddHeigthLine(tf);
						}

						if (pp.cury - tbl.rh < maxpos)
						{
							maxpos = pp.cury - tbl.rh;
						}
						maxpos -= (int)tbl.pad[3];
						// Every cell with mrgv below 0 gets that bottom, so the row's cells line
						// up.
						while (col > 0)
						{
							col--;
							if (tbl.GetCell(tbl.r, col).mrgv < 0)
							{
								tbl.GetCell(tbl.r, col).y2 = maxpos;
							}
						}
						// The pen moves to the row bottom, less the space after the paragraph,
						// plus one line height, which the line advance in Parse takes off again.
						pp.cury = maxpos;
						if (tf.lineSpacingAfterPar > 0 && tf.endLinePar)
						{
							pp.cury -= tf.lineSpacingAfterPar;
						}
						pp.cury += AddHeigthLine(tf);
					}
				}
				// Text after the row is outside any cell until the next \intbl.
				tbl.intbl = 0;
				tf.endLine = true;
				return eRtfKeyWordType.RtfControlWord;
			}
			// \nonesttables groups are skipped.
			if (keyWord[1] == 'n' && keyWord[2] == 'o' && keyWord[3] == 'n' && keyWord[4] == 'e' && keyWord[5] == 's' &&
				keyWord[6] == 't' && keyWord[7] == 't' && keyWord[8] == 'a' && keyWord[9] == 'b' && keyWord[10] == 'l'
				&& keyWord[11] == 'e' && keyWord[12] == 's' && TestCloseWord(keyWord[13]))
			{
				return eRtfKeyWordType.RtfComments;
			}

			// \itap records the depth in pass 1; \nestcell and \nesttableprops act only when it
			// equals tf.nesting + 1.
			if (keyWord[1] == 'i' && keyWord[2] == 't' && keyWord[3] == 'a' && keyWord[4] == 'p' && TestCloseWord(keyWord[5]))
			{
				if (tbl.pass == 1)
				{
					tf.itap = (ReadInt(keyWord, 5));
				}
				return eRtfKeyWordType.RtfControlWord;
			}
			// Any other word has no effect; the bytes after it are read as usual.
			return eRtfKeyWordType.RtfUnknownControlWord;
		}


		/// <summary>
		/// Read the HEX number entered amount of characters and shifting PosStringRtf.
		/// </summary>
		/// <param name="_rtfByte">The buffer of text.</param>
		/// <param name="PosStringRtf">The beginning of the number in the text.</param>
		/// <param name="kolChar">Read the length of the number.</param>
		/// <returns></returns>
		public int ReadHex(byte[] _rtfByte, int PosStringRtf, int kolChar)
		{
			// Same as the ref overload, but the caller's position does not move.
			return ReadHex(_rtfByte, ref PosStringRtf, kolChar);
		}


		/// <summary>
		/// Read the HEX number entered amount of characters and shifting PosStringRtf.
		/// </summary>
		/// <param name="_rtfByte">The buffer of text.</param>
		/// <param name="PosStringRtf">The beginning of the number in the text.</param>
		/// <param name="kolChar">Read the length of the number.</param>
		/// <returns></returns>
		public int ReadHex(byte[] _rtfByte, ref int PosStringRtf, int kolChar)
		{
			// Reads up to kolChar hex digits of either case from PosStringRtf and leaves
			// PosStringRtf on the last digit read: "e9" with kolChar 2 gives 233. It returns -1
			// when the first byte is not a hex digit or the position is out of range;
			// ParseLineCorrect compares ReadHex(keyWord, 2, 2) with ' ' (32), which -1 never
			// equals.
			int i = 0;
			int CharRead = 0;

			if (PosStringRtf < 0 || PosStringRtf + i >= _rtfByte.Length ||
				!(((_rtfByte[PosStringRtf + i] >= 48) && (_rtfByte[PosStringRtf + i] <= 57)) ||
				((_rtfByte[PosStringRtf + i] >= 97) && (_rtfByte[PosStringRtf + i] <= 102) ||
				((_rtfByte[PosStringRtf + i] >= 65) && (_rtfByte[PosStringRtf + i] <= 70)))))
			{
				return -1;
			}


			// A do-while, so one digit is read even when kolChar starts at 0 or below; reading
			// stops early at a non-hex byte or the end of the buffer.
			do
			{
				if (PosStringRtf + i >= _rtfByte.Length ||
					!(((_rtfByte[PosStringRtf + i] >= 48) && (_rtfByte[PosStringRtf + i] <= 57)) ||
					((_rtfByte[PosStringRtf + i] >= 97) && (_rtfByte[PosStringRtf + i] <= 102) ||
					((_rtfByte[PosStringRtf + i] >= 65) && (_rtfByte[PosStringRtf + i] <= 70)))))
				{
					break;
				}
				kolChar--;
				// Each digit shifts the total one hex place, so "e9" is 14 × 16 + 9.
				CharRead = CharRead * 16;
				if ((_rtfByte[PosStringRtf + i] >= 48) && (_rtfByte[PosStringRtf + i] <= 57))
				{
					CharRead += _rtfByte[PosStringRtf + i] - 48;
				}
				else if ((_rtfByte[PosStringRtf + i] >= 65) && (_rtfByte[PosStringRtf + i] <= 70))
				{
					CharRead += 10 + (_rtfByte[PosStringRtf + i] - 65);
				}
				else
				{
					CharRead += 10 + (_rtfByte[PosStringRtf + i] - 97);
				}
				i++;

			} while (kolChar >= 1);
			{ PosStringRtf = PosStringRtf + (i - 1); };
			return CharRead;
		}


		/// <summary>
		/// Read the int and shifting PosStringRtf.
		/// </summary>
		/// <param name="_rtfByte">The buffer of text.</param>
		/// <param name="PosStringRtf">The beginning of the number in the text.</param>
		/// <returns></returns>
		public int ReadInt(byte[] _rtfByte, int PosStringRtf)
		{
			// Same as the ref overload, with the caller's position left in place.
			return ReadInt(_rtfByte, ref PosStringRtf);
		}


		/// <summary>
		/// Read the int and shifting PosStringRtf.
		/// </summary>
		/// <param name="_rtfByte">The buffer of text.</param>
		/// <param name="PosStringRtf">The beginning of the number in the text.</param>
		/// <returns></returns>
		public int ReadInt(byte[] _rtfByte, ref int PosStringRtf)
		{
			// Reads an optional '-' and decimal digits from PosStringRtf and leaves PosStringRtf
			// on the last digit: "-360" gives -360. With no digits, or a position out of range,
			// the result is -1.
			int i = 0;
			int CharRead = 0;
			int sign = 1;
			if (PosStringRtf < 0 || PosStringRtf + i >= _rtfByte.Length)
			{
				return (-1);
			}
			// The sign is taken before the digit test, so a lone '-' also gives -1.
			if (_rtfByte[PosStringRtf + i] == 0x2d)
			{
				sign = (-1);
				PosStringRtf++;
			}

			if (PosStringRtf + i >= _rtfByte.Length || (_rtfByte[PosStringRtf + i] < 48) || (_rtfByte[PosStringRtf + i] > 57))
			{
				return (-1);
			}

			// Digits are read until a non-digit or the end of the buffer.
			do
			{
				if (PosStringRtf + i >= _rtfByte.Length || (_rtfByte[PosStringRtf + i] < 48) || (_rtfByte[PosStringRtf + i] > 57))
				{ break; }
				CharRead = CharRead * 10;
				CharRead += _rtfByte[PosStringRtf + i] - 48;
				i++;
			} while (true);
			{ PosStringRtf = PosStringRtf + (i - 1); };
			return CharRead * sign;
		}


		/// <summary>
		/// Find out where the end and begin it begins. 
		/// </summary>
		private int CutBrackets(TextFormat tf, int posStart)
		{
			// Returns the closing brace of the innermost group that contains posStart.
			// tf.arPosOpenBrackets and tf.arPosCloseBrackets are parallel lists, paired by index
			// and ordered by opening position. From the last group opening before posStart it
			// walks back to the first one whose close lies after posStart: with groups at 0..50
			// and 10..20, posStart 25 gives 50 and posStart 15 gives 20.
			int i = 0;
			for (i = (tf.arPosOpenBrackets.Count - 1); i >= 0; i--)
			{
				if ((int)tf.arPosOpenBrackets[i] < posStart)
				{
					for (; i >= 0; i--)
					{
						if ((int)tf.arPosCloseBrackets[i] > posStart)
						{
							return (int)tf.arPosCloseBrackets[i];
						}

					}
					break;
				}
			}
			return (int)tf.arPosCloseBrackets[i];
		}


		/// <summary>
		/// Add mode underlining the table region.
		/// </summary>	
		private void UlineDisp(int it, int ep, float bp, TextFormat tf)
		{
			// Underline bookkeeping in tf.arUline: item 1 is an underline in progress starting at
			// bpos, 3 one finished and waiting for PaintUl, and 0 an off mark. Starting (it 1)
			// pushes an entry ending at ep; stopping (it 0) finishes the running entries whose
			// group ends at or before ep, drops the other entries there and pushes an off mark.
			if (it == 1)
			{
				tf.arUline.Add(new PosStruct(bp, ep, it));
			}
			else
			{
				for (int i = tf.arUline.Count - 1; i >= 0; i--)
				{
					if (((PosStruct)tf.arUline[i]).epos <= ep)
					{
						if (((PosStruct)tf.arUline[i]).item == 1)
						{
							((PosStruct)tf.arUline[i]).item = 3;
						}
						else
						{
							tf.arUline.RemoveAt(i);
						}
					}
				}
				tf.arUline.Add(new PosStruct(bp, ep, it));
			}
		}


		/// <summary>
		/// Set the starting position for the current line of line. </summary>	
		private void SetStartUl(TextFormat tf, PageProperties pp)
		{
			// At the start of each line and after list text, running underlines restart at the
			// pen, so each line's stroke begins at its own left end.
			for (int i = tf.arUline.Count - 1; i >= 0; i--)
			{
				if (((PosStruct)tf.arUline[i]).item == 1)
				{
					((PosStruct)tf.arUline[i]).bpos = pp.curx;
				}
			}
		}


		/// <summary>
		/// Find the index of an array with a background pointer to the current position. </summary>	
		private int GetCBk(TextFormat tf)
		{
			// Index of the topmost highlight band whose group is still open at posRtf. The loop
			// stops at index 1, so 0 is returned when none above it is open; PaintBackgraund never
			// draws entry 0.
			int i;
			for (i = tf.arColorBk.Count - 1; i >= 1; i--)
			{
				if (((ColorBkStruct)tf.arColorBk[i]).posClose > tf.posRtf)
				{
					break;
				}
			}
			return i;
		}


		/// <summary>
		/// Find the index of an array with an autoset background pointer to the current position. </summary>	
		private int GetCBk2(TextFormat tf)
		{
			// Same search over tf.arColorBk2 for \chcbpat bands.
			int i;
			for (i = tf.arColorBk2.Count - 1; i >= 1; i--)
			{
				if (((ColorBkStruct)tf.arColorBk2[i]).posClose > tf.posRtf)
				{
					break;
				}
			}
			return i;
		}


		/// <summary>
		/// Convert from ARGB to format Hex jpg. 
		/// </summary>		
		private bool SetFormatForJpg(ArrayList arImg)
		{
			// Turns the last ImgStruct's hex text into a JPEG: every two hex characters become one
			// byte, the bytes are loaded through System.Drawing, and the image is saved again as
			// JPEG into image, followed by "\r". PaintImage relies on the last entry being the one
			// it draws.
			if (arImg.Count > 0)
			{
				int ImTmp = arImg.Count - 1;
				ByteClass Buffer1 = new ByteClass(((ImgStruct)arImg[ImTmp]).image.len / 2);
				for (int i = 0; i < ((ImgStruct)arImg[ImTmp]).image.len; i += 2)
				{ Buffer1.Add((byte)ReadHex(((ImgStruct)arImg[ImTmp]).image.b, (i), 2)); }
				Buffer1.Add("\r");

				System.IO.MemoryStream MemoryImageFile1 = new System.IO.MemoryStream(Buffer1.b);
				System.Drawing.Image ImgSrc = System.Drawing.Image.FromStream(MemoryImageFile1);
				System.IO.MemoryStream MemoryImageFile2 = new System.IO.MemoryStream();


				// With \picw and \pich known, the bitmap is resized by scale = (width/dposx +
				// height/dposy) / 20: width 400 over dposx 200 and height 300 over dposy 150 give
				// pw and ph of 2 and scale 0.2, so the bitmap becomes 2000 by 1500.
				if (((ImgStruct)arImg[ImTmp]).width != 0 && ((ImgStruct)arImg[ImTmp]).heigth != 0)
				{
					float pw = ((ImgStruct)arImg[ImTmp]).width / ((ImgStruct)arImg[ImTmp]).dposx;
					float ph = ((ImgStruct)arImg[ImTmp]).heigth / ((ImgStruct)arImg[ImTmp]).dposy;
					float scale = (pw + ph) / 20;

					((ImgStruct)arImg[ImTmp]).width = (int)(((ImgStruct)arImg[ImTmp]).width / scale);
					((ImgStruct)arImg[ImTmp]).heigth = (int)(((ImgStruct)arImg[ImTmp]).heigth / scale);


					System.Drawing.Bitmap ImgTmp = new Bitmap(ImgSrc, ((ImgStruct)arImg[ImTmp]).width, ((ImgStruct)arImg[ImTmp]).heigth);
					Color colorTmp = Color.FromArgb(0, 0, 0, 0);
					// In each column, fully transparent pixels (ARGB 0,0,0,0) from the bottom up
					// are painted white until the first other pixel; setting j to -1 ends that
					// column.
					for (int i = ImgTmp.Width - 1; i >= 0; i--)
					{
						for (int j = ImgTmp.Height - 1; j >= 0; j--)
						{
							if (ImgTmp.GetPixel(i, j) != colorTmp)
							{
								j = (-1);
							}
							else
							{
								ImgTmp.SetPixel(i, j, Color.White);
							}
						}
					}

					((ImgStruct)arImg[ImTmp]).width = (ImgTmp.Width);
					((ImgStruct)arImg[ImTmp]).heigth = (ImgTmp.Height);

					ImgTmp.Save(MemoryImageFile2, ImageFormat.Jpeg);
					ImgTmp.Dispose();
				}
				else
				{
					((ImgStruct)arImg[ImTmp]).width = (ImgSrc.Width);
					((ImgStruct)arImg[ImTmp]).heigth = (ImgSrc.Height);
					// With no \picw or \pich the picture keeps its pixel size and is only
					// re-encoded.
					ImgSrc.Save(MemoryImageFile2, ImageFormat.Jpeg);
				}


				ImgSrc.Dispose();
				// The JPEG bytes replace the hex text in the same ImgStruct.
				byte[] Array = MemoryImageFile2.ToArray();
				((ImgStruct)arImg[ImTmp]).image.Clear();
				((ImgStruct)arImg[ImTmp]).image = new ByteClass(Array.Length);
				for (int i = 0; i < Array.Length; i++)
				{
					((ImgStruct)arImg[ImTmp]).image.Add((byte)Array[i]);
				}
				MemoryImageFile2.Close();

				MemoryImageFile1.Close();
				((ImgStruct)arImg[ImTmp]).image.Add("\r");

				return true;
			}
			return false;
		}


		/// <summary>
		/// Create images combining paint code and calls.
		/// </summary>
		private ByteClass PaintImage(XRef xref, Pictures img, TextFormat tf)
		{
			// Writes every pending picture: the text object is closed with "ET", each picture is
			// converted, registered with img.AddPicture and drawn scaled to dposx by dposy with
			// "cm ... Do" inside q/Q, and the text object is reopened with "BT". Pictures are
			// taken from the last one down and removed after drawing, so the one SetFormatForJpg
			// converts is always the one being drawn.
			ByteClass Buffer = new ByteClass();
			if (tf.arImage.Count > 0)
			{
				Buffer.Add("ET\r");
				for (int i = tf.arImage.Count - 1; i >= 0; i--)
				{
					SetFormatForJpg(tf.arImage);
					img.AddPicture(xref, ((ImgStruct)tf.arImage[i]).image, ((ImgStruct)tf.arImage[i]).width,
						((ImgStruct)tf.arImage[i]).heigth);
					Buffer.Add("q\r");
					Buffer.Add(((ImgStruct)tf.arImage[i]).dposx.ToString("#.000", new CultureInfo("")));
					Buffer.Add(" 0 0 ");
					Buffer.Add(((ImgStruct)tf.arImage[i]).dposy.ToString("#.000", new CultureInfo("")));
					Buffer.Add((byte)' ');
					Buffer.Add(((ImgStruct)tf.arImage[i]).bposx.ToString("#.000", new CultureInfo("")));
					Buffer.Add((byte)' ');
					float a = 0;
					if (tf.shpPosClose > tf.posRtf)
					{
						a = ((ImgStruct)tf.arImage[i]).dposy;
					}
					// y is the capture y plus 3, less one line height, and inside a shape less the
					// picture height too.
					Buffer.Add((((ImgStruct)tf.arImage[i]).bposy + (float)3 - (AddHeigthLine(tf)) - a).ToString("#.000", new CultureInfo("")));
					Buffer.Add(" cm\r/I");
					// The resource name is the index of the picture just added to img.ImgTable.
					Buffer.Add((img.ImgTable.Count - 1).ToString());
					Buffer.Add(" Do\r" + "Q\r");
					tf.arImage.RemoveAt(i);
				}
				Buffer.Add("BT\r");
			}
			// posRtf steps back one byte, so the caller's increment lands again on the picture
			// group's closing brace, which then pops its group state as usual.
			--tf.posRtf;
			return Buffer;
		}


		/// <summary>
		/// Creation of background painting code and calling him.
		/// </summary>
		private ByteClass PaintBackgraund(TextFormat tf, PageProperties pp, Colors c, ByteClass stream)
		{
			// Draws this line's background rectangles and puts them before the text already in
			// stream: paragraph bands from tf.arColorBkWidth, character backgrounds from
			// tf.arColorBk2 and highlights from tf.arColorBk. When anything was drawn, the
			// returned buffer holds the rectangles followed by stream's old content and stream is
			// emptied, so the caller's Add leaves the rectangles under the text.
			ByteClass Buffer = new ByteClass();
			int i = tf.arColorBkWidth.Count - 1;
			bool flag1 = false;

			if (tf.arColorBkWidth.Count >= 1)
			{
				for (; i >= 0; i--)
				{
					// Paragraph bands with a start x are drawn; an open band (dposy 0) reaches
					// down to the current y and stays for the next line, while a closed one is
					// drawn with its own height and removed.
					if (((ColorBkStruct)tf.arColorBkWidth[i]).bposx != 0)
					{
						Buffer.Add(c.GetColorByNum(((ColorBkStruct)tf.arColorBkWidth[i]).color, ((ColorBkStruct)tf.arColorBkWidth[i]).shading));
						Buffer.Add(" rg ");
						Buffer.Add(c.GetColorByNum(((ColorBkStruct)tf.arColorBkWidth[i]).color, ((ColorBkStruct)tf.arColorBkWidth[i]).shading));
						Buffer.Add(" RG\r");

						Buffer.Add(((ColorBkStruct)tf.arColorBkWidth[i]).bposx.ToString("#.000", new CultureInfo("")));
						Buffer.Add(" ");
						Buffer.Add(((ColorBkStruct)tf.arColorBkWidth[i]).bposy.ToString("#.000", new CultureInfo("")));
						Buffer.Add(" ");
						Buffer.Add(((ColorBkStruct)tf.arColorBkWidth[i]).dposx.ToString("#.000", new CultureInfo("")));
						Buffer.Add(" ");
						if (((ColorBkStruct)tf.arColorBkWidth[i]).dposy == 0)
						{
							Buffer.Add((pp.cury - ((ColorBkStruct)tf.arColorBkWidth[i]).bposy).ToString("#.000", new CultureInfo("")));
						}
						else
						{
							Buffer.Add(((ColorBkStruct)tf.arColorBkWidth[i]).dposy.ToString("#.000", new CultureInfo("")));
							tf.arColorBkWidth.RemoveAt(i);
						}
						Buffer.Add(" re B \r");
						flag1 = true;
					}
				}
			}

			i = tf.arColorBk2.Count - 1;
			bool flag2 = false;

			if (tf.arColorBk2.Count > (1))
			{
				for (; i >= (1); i--)
				{

					// Character backgrounds and highlights are drawn only when colour table entry
					// 0 is black and the band has a colour other than 0 and a start x.
					if (((ColorBkStruct)tf.arColorBk2[i]).color != (0) && ((ColorOne)c.ColorTable[0]).r == (0) && ((ColorOne)c.ColorTable[0]).g == (0) && ((ColorOne)c.ColorTable[0]).b == (0)
						&& ((ColorBkStruct)tf.arColorBk2[i]).bposx != (0))
					{
						// The rectangle is trimmed by a tenth of the line height: for dposy -12,
						// add is 1.2, so y drops by 0.132 and the height becomes -12.828.
						float add = (0);
						float dy = -((ColorBkStruct)tf.arColorBk2[i]).dposy;
						add = add + 0.1f * dy;
						Buffer.Add(c.GetColorByNum(((ColorBkStruct)tf.arColorBk2[i]).color));
						Buffer.Add(" rg ");
						Buffer.Add(c.GetColorByNum(((ColorBkStruct)tf.arColorBk2[i]).color));
						Buffer.Add(" RG\r");
						Buffer.Add(((ColorBkStruct)tf.arColorBk2[i]).bposx.ToString("#.000", new CultureInfo("")));
						Buffer.Add(" ");
						Buffer.Add((((ColorBkStruct)tf.arColorBk2[i]).bposy - (add) * 0.11).ToString("#.000", new CultureInfo("")));
						Buffer.Add(" ");
						Buffer.Add(((ColorBkStruct)tf.arColorBk2[i]).dposx.ToString("#.000", new CultureInfo("")));
						Buffer.Add(" ");
						Buffer.Add((((ColorBkStruct)tf.arColorBk2[i]).dposy - (add) * 0.69).ToString("#.000", new CultureInfo("")));
						Buffer.Add(" re B \r");
						flag2 = true;

					}

					// A band whose group has closed is removed; one still open is zeroed so the
					// next line starts it again at its first character.
					if (((ColorBkStruct)tf.arColorBk2[i]).posClose <= tf.posRtf)
					{
						tf.arColorBk2.RemoveAt(i);
					}
					else
					{
						((ColorBkStruct)tf.arColorBk2[i]).bposx = 0;
						((ColorBkStruct)tf.arColorBk2[i]).bposy = 0;
						((ColorBkStruct)tf.arColorBk2[i]).dposx = 0;
						((ColorBkStruct)tf.arColorBk2[i]).dposy = 0;

					}


				}
			}

			i = tf.arColorBk.Count - 1;
			if (tf.arColorBk.Count > 1)
			{
				for (; i >= 1; i--)
				{
					// Highlights also need a width; dposx 0 means the band never got one.
					if (((ColorBkStruct)tf.arColorBk[i]).color != 0 && ((ColorBkStruct)tf.arColorBk[i]).dposx != 0 && ((ColorOne)c.ColorTable[0]).r == 0 && ((ColorOne)c.ColorTable[0]).g == 0 && ((ColorOne)c.ColorTable[0]).b == 0
						&& ((ColorBkStruct)tf.arColorBk[i]).bposx != 0)
					{
						float add = 0;
						float dy = -((ColorBkStruct)tf.arColorBk[i]).dposy;
						add = add + 0.1f * dy;
						Buffer.Add(c.GetColorByNum(((ColorBkStruct)tf.arColorBk[i]).color));
						Buffer.Add(" rg ");
						Buffer.Add(c.GetColorByNum(((ColorBkStruct)tf.arColorBk[i]).color));
						Buffer.Add(" RG\r");
						Buffer.Add(((ColorBkStruct)tf.arColorBk[i]).bposx.ToString("#.000", new CultureInfo("")));
						Buffer.Add(" ");
						Buffer.Add((((ColorBkStruct)tf.arColorBk[i]).bposy - add * 0.11).ToString("#.000", new CultureInfo("")));
						Buffer.Add(" ");
						Buffer.Add(((ColorBkStruct)tf.arColorBk[i]).dposx.ToString("#.000", new CultureInfo("")));
						Buffer.Add(" ");
						Buffer.Add((((ColorBkStruct)tf.arColorBk[i]).dposy - add * 0.69).ToString("#.000", new CultureInfo("")));
						Buffer.Add(" re B \r");
						flag2 = true;
					}
					if (((ColorBkStruct)tf.arColorBk[i]).posClose <= tf.posRtf)
					{
						tf.arColorBk.RemoveAt(i);
					}
					else
					{
						((ColorBkStruct)tf.arColorBk[i]).bposx = 0;
						((ColorBkStruct)tf.arColorBk[i]).bposy = 0;
						((ColorBkStruct)tf.arColorBk[i]).dposx = 0;
						((ColorBkStruct)tf.arColorBk[i]).dposy = 0;

					}
				}
			}
			// The rectangles go first, so the caller ends up with them under the text.
			if ((flag2) || (flag1))
			{
				Buffer.Add(stream);
				stream.Clear();
			}
			return Buffer;
		}


		/// <summary>
		/// Create underlining the painting code. </summary>
		private ByteClass PaintUl(TextFormat tf, PageProperties pp)
		{
			ByteClass Buffer = new ByteClass();
			for (int i = tf.arUline.Count - 1; i >= 0; i--)
			{
				if (((PosStruct)tf.arUline[i]).item == 3)
				{
					if ((!tf.endLine && ((PosStruct)tf.arUline[i]).bpos < pp.curx) ||
						(tf.endLine && ((PosStruct)tf.arUline[i]).bpos < tf.posEndWordPdf))
					{
						Buffer.Add("ET\r");
						Buffer.Add("q\r");
						Buffer.Add("0 G 0.7 w 0 J ");
						Buffer.Add(((PosStruct)tf.arUline[i]).bpos.ToString("#.00", new CultureInfo("")));
						Buffer.Add(" ");
						Buffer.Add((pp.cury - (tf.maxHeigthLine) - (float)tf.maxUpAdd + (float)tf.maxDnAdd - 2).ToString("#.00", new CultureInfo("")));
						Buffer.Add(" m ");
						if (tf.endLine)
						{
							Buffer.Add(tf.posEndWordPdf.ToString("#.00", new CultureInfo("")));
						}
						else
						{
							Buffer.Add(pp.curx.ToString("#.00", new CultureInfo("")));
						}
						Buffer.Add(" ");
						Buffer.Add((pp.cury - tf.maxHeigthLine - (float)tf.maxUpAdd + (float)tf.maxDnAdd - 2).ToString("#.00", new CultureInfo("")));
						Buffer.Add(" l " + "S\r" + "Q\r");
						Buffer.Add("BT\r");
					}
					tf.arUline.RemoveAt(i);
				}
			}
			return Buffer;
		}


		/// <summary>
		/// Create a cell filling painting code.
		/// </summary>
		private ByteClass SpillCell(Colors c, TextFormat tf)
		{
			// Fills each cell of row tbl.r with "x y w h re f" inside q/Q. A background colour is
			// scaled by (1 - shading), or used as is without shading; with no colour the fill is
			// grey 1 - shading, or white. The height y2 - y1 is negative because the bottom lies
			// below the top, so the rectangle extends downward.
			int Row = tbl.r;
			ByteClass Stream = new ByteClass();
			Stream.Add("q\r");

			for (int i = 0; i < ((ArrayList)tbl.arTrow[tbl.r]).Count; i++)
			{
				Cell cel = ((Cell)((ArrayList)tbl.arTrow[Row])[i]);
				if (cel.bkcolor != (-1))
				{
					if (cel.shdng != -1)
					{
						Stream.Add(((float)(((ColorOne)c.ColorTable[cel.bkcolor]).r / (double)255) * (1 - cel.shdng)).ToString("#.000", new CultureInfo("")) + " " + ((float)(((ColorOne)c.ColorTable[cel.bkcolor]).g / (double)255) * (1 - cel.shdng)).ToString("#.000", new CultureInfo(""))
							+ " " + ((float)(((ColorOne)c.ColorTable[cel.bkcolor]).b / (double)255) * (1 - cel.shdng)).ToString("#.000", new CultureInfo("")));
					}
					else
					{
						Stream.Add((c.GetColorByNum(cel.bkcolor)));
					}
					Stream.Add(" rg\r");
				}
				else
				{
					if (cel.shdng != -1)
					{
						Stream.Add(((1 - cel.shdng).ToString("#.00", new CultureInfo(""))) + " g\r");
					}
					else
					{
						Stream.Add("1 g\r");
					}
				}
				// Inside a shape the cell is moved down by the shape's top.
				if (tf.shpPosClose > tf.posRtf || tf.shpGrpPosClose > tf.posRtf)
				{
					Stream.Add(cel.x1.ToString("#.00", new CultureInfo("")));
					Stream.Add(" ");
					Stream.Add((cel.y1 - tf.shpTop).ToString("#.00", new CultureInfo("")));
					Stream.Add(" ");
					Stream.Add((cel.x2 - cel.x1).ToString("#.00", new CultureInfo("")));
					Stream.Add(" ");
					Stream.Add((cel.y2 - cel.y1).ToString("#.00", new CultureInfo("")));
					Stream.Add(" ");
				}
				else
				{
					Stream.Add(cel.x1.ToString("#.00", new CultureInfo("")));
					Stream.Add(" ");
					Stream.Add(((cel.y1)).ToString("#.00", new CultureInfo("")));
					Stream.Add(" ");
					Stream.Add((cel.x2 - cel.x1).ToString("#.00", new CultureInfo("")));
					Stream.Add(" ");
					Stream.Add((cel.y2 - cel.y1).ToString("#.00", new CultureInfo("")));
					Stream.Add(" ");
				}
				Stream.Add("re f\r");
			}

			Stream.Add("Q\r");
			return Stream;
		}



		/// <summary>
		/// Create line painting code.
		/// </summary>
		private ByteClass PaintRow(Colors c, TextFormat tf)
		{
			// Strokes the borders of each cell in row tbl.r: top from x1 to x2 at y1, left and
			// right from y1 to y2, bottom at y2. It starts with colour 0 and width 0.5 and writes
			// a new colour and width only when a side differs from the last one; sides set to -1
			// are skipped. The text object is closed around the drawing.
			ByteClass Stream = new ByteClass();

			int Row = tbl.r;
			int numcol = 0;
			double width = 0.5;
			Stream.Add("ET\r");
			Stream.Add("q\r");
            Stream.Add(c.GetColorByNum(numcol));
			Stream.Add(" RG ");
			Stream.Add(width.ToString("#.00", new CultureInfo("")));
			// "1 J" is the round line cap.
			Stream.Add(" w 1 J ");
			for (int i = 0; i < ((ArrayList)tbl.arTrow[tbl.r]).Count; i++)
			{
				Cell cel = (Cell)((ArrayList)tbl.arTrow[Row])[i];
				if (cel.color[1] != -1)
				{
					if (cel.color[1] != numcol || cel.width[1] != width)
					{
						numcol = cel.color[1];
						width = cel.width[1];
						Stream.Add(c.GetColorByNum(numcol));
						Stream.Add(" RG ");
						Stream.Add(width.ToString("#.00", new CultureInfo("")));
						Stream.Add(" w 1 J ");
					}
					if (tf.shpGrpPosClose > tf.posRtf || tf.shpPosClose > tf.posRtf)
					{
						Stream.Add(cel.x1.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add((cel.y1 - tf.shpTop).ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add("m ");
						Stream.Add(cel.x2.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add((cel.y1 - tf.shpTop).ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add("l S\r");
					}
					else
					{
						Stream.Add(cel.x1.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add(cel.y1.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add("m ");
						Stream.Add(cel.x2.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add(cel.y1.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add("l S\r");
					}
				}

				if (cel.color[0] != -1)
				{
					if (cel.color[0] != numcol || cel.width[0] != width)
					{
						numcol = cel.color[0];
						width = cel.width[0];
						Stream.Add(c.GetColorByNum(numcol));
						Stream.Add(" RG ");
						Stream.Add(width.ToString("#.00", new CultureInfo("")));
						Stream.Add(" w 1 J ");
					}
					if (tf.shpGrpPosClose > tf.posRtf || tf.shpPosClose > tf.posRtf)
					{
						Stream.Add(cel.x1.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add((cel.y1 - tf.shpTop).ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add("m ");
						Stream.Add(cel.x1.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add((cel.y2 - tf.shpTop).ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add("l S\r");
					}
					else
					{
						Stream.Add(cel.x1.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add(cel.y1.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add("m ");
						Stream.Add(cel.x1.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add(cel.y2.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add("l S\r");
					}
				}

				if (cel.color[2] != -1)
				{
					if (cel.color[2] != numcol || cel.width[2] != width)
					{
						numcol = cel.color[2];
						width = cel.width[2];
						Stream.Add(c.GetColorByNum(numcol));
						Stream.Add(" RG ");
						Stream.Add(width.ToString("#.00", new CultureInfo("")));
						Stream.Add(" w 1 J ");
					}
					if (tf.shpGrpPosClose > tf.posRtf || tf.shpPosClose > tf.posRtf)
					{
						Stream.Add(cel.x2.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add((cel.y1 - tf.shpTop).ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add("m ");
						Stream.Add(cel.x2.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add((cel.y2 - tf.shpTop).ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add("l S\r");
					}
					else
					{
						Stream.Add(cel.x2.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add(cel.y1.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add("m ");
						Stream.Add(cel.x2.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add(cel.y2.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add("l S\r");
					}
				}

				if (cel.color[3] != -1)
				{
					if (cel.color[3] != numcol || cel.width[3] != width)
					{
						numcol = cel.color[3];
						width = cel.width[3];
						Stream.Add(c.GetColorByNum(numcol));
						Stream.Add(" RG ");
						Stream.Add(width.ToString("#.00", new CultureInfo("")));
						Stream.Add(" w 1 J ");
					}
					if (tf.shpGrpPosClose > tf.posRtf || tf.shpPosClose > tf.posRtf)
					{
						Stream.Add(cel.x2.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add((cel.y2 - tf.shpTop).ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add("m ");
						Stream.Add(cel.x1.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add((cel.y2 - tf.shpTop).ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add("l S\r");
					}
					else
					{
						Stream.Add(cel.x2.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add(cel.y2.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add("m ");
						Stream.Add(cel.x1.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add(cel.y2.ToString("#.00", new CultureInfo("")));
						Stream.Add(" ");
						Stream.Add("l S\r");
					}
				}
			}
			Stream.Add("Q\r");
			Stream.Add("BT\r");
			return Stream;
		}


		/// <summary>
		/// Create text painting code in the cell.
		/// </summary>
		private ByteClass PaintTextTbl(int Row, int Col, Fonts f, Colors c, Pictures img, TextFormat tf, PageProperties pp, Byte[] rtfByte, XRef xref, eTextStyle ts, ePageStyle ps, Table tblp)
		{
			// Lays out one cell: pp is narrowed to the cell (margins at its edges plus padding,
			// pen at its top less the top padding), a new Parser runs over the cell's text with
			// tf.nesting one higher, and the cell's bottom becomes the y that parser ends at. pp's
			// margins and pen are restored afterwards. A copy of the cell also goes into tblp, a
			// one-row table, so that Parse can carry on with the rest of the text on the next
			// page.
			Cell cel = (Cell)((ArrayList)tbl.arTrow[Row])[Col];
			float x1 = cel.x1;
			float y1 = cel.y1;
			float x2 = cel.x2;
			int btext = cel.btext;
			int etext = cel.etext;
			ByteClass rstPdf = new ByteClass();
			PageProperties gpp = new PageProperties(pp);

			// tblp holds the cells of one row only; a different row clears it.
			if (tbl.r != tblp.r)
			{ 
				tblp.Clear(); 
			}

			// For the first cell of a row tblp takes tbl's settings with a single empty row.
			if (tblp.arTrow.Count == 0 && tbl.arTrow.Count != 0)
			{
				tbl.TableCopy(tblp);
				tblp.arTrow.Clear();
				tblp.arTrow.Add(new ArrayList());
			}

			// The new cell is read back at index Col, so cells must be added in column order.
			Cell NCell = new Cell();
			((ArrayList)tblp.arTrow[0]).Add(NCell);
			((Cell)(((ArrayList)tblp.arTrow[0])[Col])).x1 = cel.x1;
			((Cell)(((ArrayList)tblp.arTrow[0])[Col])).x2 = cel.x2;
			((Cell)(((ArrayList)tblp.arTrow[0])[Col])).y1 = pp.pageHeight - pp.pageMarginTop;
			((Cell)(((ArrayList)tblp.arTrow[0])[Col])).y2 = pp.pageHeight - pp.pageMarginTop;
			((Cell)(((ArrayList)tblp.arTrow[0])[Col])).brdr = cel.brdr;
			((Cell)(((ArrayList)tblp.arTrow[0])[Col])).mrg = cel.mrg;
			((Cell)(((ArrayList)tblp.arTrow[0])[Col])).mrg2 = cel.mrg2;
			((Cell)(((ArrayList)tblp.arTrow[0])[Col])).mrgv = cel.mrgv;
			((Cell)(((ArrayList)tblp.arTrow[0])[Col])).btext = cel.btext;
			((Cell)(((ArrayList)tblp.arTrow[0])[Col])).etext = cel.etext;
			int ia = 0;
			for (ia = 0; ia < 4; ia++)
			{
				((Cell)(((ArrayList)tblp.arTrow[0])[Col])).color[ia] = cel.color[ia];
				((Cell)(((ArrayList)tblp.arTrow[0])[Col])).width[ia] = cel.width[ia];
			}
			((Cell)(((ArrayList)tblp.arTrow[0])[Col])).bkcolor = cel.bkcolor;
			((Cell)(((ArrayList)tblp.arTrow[0])[Col])).shdng = cel.shdng;

			tf.posRtf = btext - 1;
			// Positions are cast to int, so fractions are dropped: x1 77.4 with padding 2 gives a
			// margin of 79.
			pp.pageMarginLeft = (int)x1 + (int)tbl.pad[0];
			pp.pageMarginRight = (int)pp.pageWidth - (int)x2 + (int)tbl.pad[2];
			pp.cury = y1 - (int)tbl.pad[1];
			pp.curx = pp.pageMarginLeft;
			Parser p = new Parser();
			Table tblTmp = new Table();
			int fex = 2;
			// A \clvmrg cell is not laid out; its bottom is the bottom of the cell above.
			if (cel.mrgv != 1)
			{
				tf.nesting++;
				// itap is saved because the inner parser changes it.
				int itC = tf.itap;
				tf.maxHeigthLine = 0;
				tf.getParamParagraph = true;
				GetAlignmentPar(rtfByte, tf.posRtf, tf, pp, ts);
				// fex is the inner Parse result: 1 when the page filled first, 2 when the cell's
				// text was finished.
				fex = p.Parse(xref, rtfByte, f, c, img, pp, tf, etext + 2, ts, ps, tblTmp);
				// A cell with no text still takes the current font size as its line height.
				if (tf.maxHeigthLine == 0)
				{
					tf.maxHeigthLine = ((PosStruct)tf.arFs[tf.arFs.Count - 1]).item;
				}
				tf.itap = itC;
				tf.nesting--;
				cel.y2 = pp.cury;
			}
			else
			{
				cel.y2 = tbl.GetCell(Row - 1, Col).y2;
			}
			tf.posRtf = etext;
			pp.pageMarginLeft = gpp.pageMarginLeft;
			pp.pageMarginRight = gpp.pageMarginRight;
			pp.cury = gpp.cury;
			pp.curx = gpp.curx;
			// Page filled inside the cell: the bottom is the y stored in tblTmp.bx and the
			// continuation starts at tblTmp.c, both set by the inner Parse before it returned 1.
			if (fex == 1)
			{
				cel.y2 = tblTmp.bx;
				((Cell)(((ArrayList)tblp.arTrow[0])[Col])).y1 = pp.pageHeight - pp.pageMarginTop;
				((Cell)(((ArrayList)tblp.arTrow[0])[Col])).btext = tblTmp.c;
			}
			else if (fex == 2)
			{
				((Cell)(((ArrayList)tblp.arTrow[0])[Col])).y1 = pp.pageHeight - pp.pageMarginTop;
				((Cell)(((ArrayList)tblp.arTrow[0])[Col])).btext = ((Cell)(((ArrayList)tblp.arTrow[0])[Col])).etext;
				// A finished cell continues with nothing: btext and etext move together to the
				// next backslash, so they stay equal and Parse sees no text left.
				while (rtfByte[((Cell)(((ArrayList)tblp.arTrow[0])[Col])).btext] != 0x5c)
				{
					((Cell)(((ArrayList)tblp.arTrow[0])[Col])).btext++;
					((Cell)(((ArrayList)tblp.arTrow[0])[Col])).etext++;
				}
			}
			// The inner parser's output becomes this method's result.
			rstPdf.AddToStart(p.toStream);
			return rstPdf;
		}


		/// <summary>
		/// Returns height header's field, depending on which page.
		/// </summary>
		private float GetHeaderMargin(int numPage, int sect, TextFormat tf)
		{
			// Height to reserve for the header: page 0 of a section uses the first-page header
			// when its stream is longer than 10 bytes, else the normal header; other pages use the
			// normal header. A stream of 10 bytes or less counts as empty.
			float VertHeader = 0;
			if (numPage == 0)
			{
				if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeaderf.len > 10)
				{
					VertHeader = ((HeaderFooterStruct)tf.HeaderFooter[sect]).addHeaderfMargin;
				}
				else if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeader.len > 10)
				{
					VertHeader = ((HeaderFooterStruct)tf.HeaderFooter[sect]).addHeaderMargin;
				}
			}
			else
			{
				if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamHeader.len > 10)
				{
					VertHeader = ((HeaderFooterStruct)tf.HeaderFooter[sect]).addHeaderMargin;
				}
			}

			return VertHeader;
		}


		/// <summary>
		/// Returns the height of the footer field, depending on which page.
		/// </summary>
		private float GetFooterMargin(int numPage, int sect, TextFormat tf)
		{
			// Same rule for footers; Parse uses it to test whether a line still fits above the
			// bottom margin.
			float FootHeader = (0);
			if (numPage == (0))
			{
				if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamFooterf.len > (10))
				{
					FootHeader = ((HeaderFooterStruct)tf.HeaderFooter[sect]).addFooterfMargin;
				}
				else if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamFooter.len > (10))
				{
					FootHeader = ((HeaderFooterStruct)tf.HeaderFooter[sect]).addFooterMargin;
				}
			}
			else
			{
				if (((HeaderFooterStruct)tf.HeaderFooter[sect]).streamFooter.len > (10))
				{
					FootHeader = ((HeaderFooterStruct)tf.HeaderFooter[sect]).addFooterMargin;
				}
			}

			return FootHeader;
		}


		/// <summary>
		/// Parser line with automatic mooring. </summary>
		public int ParseLineCorrect(XRef xref, byte[] rtfByte, int posEnd, Fonts f, Colors c, Pictures img, PageProperties pp, TextFormat tf, ByteClass newLine, eTextStyle ts, ePageStyle ps, Table tblp)
		{
			// Processes bytes from tf.posRtf up to posEnd until one line is complete. With newLine
			// null it only measures: it stops at the last break point before the text passes the
			// right edge and leaves a space count in tf.spaceWidth. With newLine given it writes
			// runs, symbols, pictures, underlines and table cells up to posEnd, which Parse sets
			// to the break the measuring call found. Returns 1 when the line ended early and 2
			// when posEnd was reached, leaving tf.posRtf on the byte where the next line resumes.
			float x = 0f;
			// g counts spaces, k is g at the start of the current run of spaces, ig is k as of the
			// last word, and p is the last break position.
			int g = 0;
			int k = 0;
			int ig = 0;
			bool fw = false;
			// The line starts at the margin plus posStartLine, which Parse sets from indents and
			// alignment.
			pp.curx = pp.pageMarginLeft;
			pp.curx += tf.posStartLine;
			int p = 0;
			// posEndWordPdf follows the x where the last word ended; underlines and character
			// backgrounds stop there at a line end.
			tf.posEndWordPdf = pp.curx;
			SetStartUl(tf, pp);
			tf.endLine = false;
			tf.endLinePar = false;
			tf.endLineLine = false;
			tf.imageWriteWidth = true;
			bool fm = true;
			Byte[] keyWord;
			keyWord = new byte[25];
			eRtfKeyWordType o = eRtfKeyWordType.RtfUnknownControlWord;
			// The previous call left posRtf on the last byte it used, so that byte is skipped
			// unless it is a backslash starting a control word; for text input, position 0 is the
			// first content byte and is not skipped.
			if (ts.InputFormat.InputFormat == (int)eInputFormat.Text)
			{
				if (tf.posRtf == 0)
				{ }
				else if (rtfByte[tf.posRtf] != 0x5c)
				{
					++tf.posRtf;
				}
			}
			else
			{
				if (rtfByte[tf.posRtf] != 0x5c)
				{
					++tf.posRtf;
				}
			}
			// The loop then includes the byte at posEnd.
			if (posEnd < rtfByte.Length)
			{
				++posEnd;
			}
			// Spaces are dropped while deleteSpaceBeginLine is 0. A 1 left by the previous line
			// becomes 0 here, so a wrapped line does not start with spaces; 2, set by \par and
			// \line, keeps them. The first other character sets it to 1.
			if (tf.deleteSpaceBeginLine == 1)
			{
				tf.deleteSpaceBeginLine = 0;
			}
			bool symFlag = false;
			bool symHexFlag = false;

			// A link already ended on an earlier line whose field group is still open continues as
			// a new link entry starting at this line's pen.
			if ((((UrlStruct)tf.arUrlAddres[tf.arUrlAddres.Count - 1]).eposx != 0) && (((UrlStruct)tf.arUrlAddres[tf.arUrlAddres.Count - 1]).posClose > tf.posRtf))
			{
				UrlStruct Otr2 = new UrlStruct(((UrlStruct)tf.arUrlAddres[tf.arUrlAddres.Count - 1]).UrlAddres, pp.curx, 0, pp.cury, 0, 0, ((UrlStruct)tf.arUrlAddres[tf.arUrlAddres.Count - 1]).posClose);
				tf.arUrlAddres.Add(Otr2);
			}

			// One pass per byte, or per control word read by RtfControlWordRead.
			for (; tf.posRtf < posEnd; ++tf.posRtf)
			{
				if (ts.InputFormat.InputFormat == (int)eInputFormat.RTF)
				{
					if (rtfByte[tf.posRtf] == 0x5C)
					{
						keyWord = RtfControlWordRead(rtfByte, ref tf.posRtf, tf);
						// A control word running past posEnd is left for the next line.
						if (tf.posRtf > posEnd)
						{
							break;
						}
						// A \tab is a break point like a space; pending underlines are drawn
						// first.
						if (keyWord[1] == 't' && keyWord[2] == 'a' && keyWord[3] == 'b' && TestCloseWord(keyWord[4]))
						{
							if (newLine != null)
							{
								newLine.Add(PaintUl(tf, pp));
							}
							if (ig == 0)
							{
								--p;
							}
							p = tf.posRtf;
							if (!fw)
							{
								tf.widthIdle = 0;
							}
						}

						// Hidden text: while the top of tf.arV is 0 control words are not
						// dispatched, and only \plain and \v are tracked so the end of the hidden
						// span stays known. Once posRtf has passed that end, the ended entries are
						// popped.
						if (((PosStruct)tf.arV[tf.arV.Count - 1]).item == 0)
						{

							if (((PosStruct)tf.arV[tf.arV.Count - 1]).epos <= tf.posRtf)
							{
								for (int i = tf.arV.Count - 1; i >= 0; i--)
								{
									if (((PosStruct)tf.arV[i]).epos <= tf.posRtf)
									{
										tf.arV.RemoveAt(i);
									}
								}
							}

							else
							{
								if (keyWord[1] == 'p' && keyWord[2] == 'l' && keyWord[3] == 'a' && keyWord[4] == 'i' && keyWord[5] == 'n' && TestCloseWord(keyWord[6]))
								{
									tf.arV.Add(new PosStruct(tf.posRtf, CutBrackets(tf, tf.posRtf), 1));
								}


								if (keyWord[1] == 'v' && TestCloseWord(keyWord[2]))
								{
									if (keyWord[2] == '0')
									{
										tf.arV.Add(new PosStruct(tf.posRtf, CutBrackets(tf, tf.posRtf), 1));
									}
									else
									{
										tf.arV.Add(new PosStruct(tf.posRtf, CutBrackets(tf, tf.posRtf + 1), 0));
									}
								}
							
								continue;
							}
						}
						else
						{
							o = RtfControlWordDispatch(rtfByte, keyWord, xref, f, c, img, pp, tf, ts, ps);
						}
						
							switch (o)
							{
								// posRtf goes to the closing brace of the group holding the word,
								// minus one, so the loop's increment lands on that brace and its
								// group state is popped.
								case eRtfKeyWordType.RtfComments:
									{
										tf.posRtf = CutBrackets(tf, tf.posRtf - 1);
										--tf.posRtf;
										break;
									}
								// posRtf moves from the backslash to the escaped character, which
								// is then written; for \endash it stays, and '-' is written
								// instead.
								case eRtfKeyWordType.RtfSymbol:
									{
										symFlag = true;
										if (!(keyWord[1] == 'e' && keyWord[2] == 'n' && keyWord[3] == 'd' && keyWord[4] == 'a' && keyWord[5] == 's' && keyWord[6] == 'h'))
										{
											++tf.posRtf;
										}
										break;
									}
								case eRtfKeyWordType.RtfHexSymbol:
									{
										symHexFlag = true;
										break;
									}
								// A formatting change closes the open run so the next character
								// opens one with the new settings.
								case eRtfKeyWordType.RtfControlWord:
									{
										if (!fm)
										{
											if (newLine != null)
											{
												newLine.Add(CloseProp(c, pp, tf));
											}
											fm = true;
										}
										break;
									}
								case eRtfKeyWordType.RtfUnknownControlWord:
									{
										break;
									}
							}
						// During the measuring call (pass 1) a word that neither gives a character
						// nor ends the line needs nothing more.
						if (!tf.endLine && !symHexFlag && !symFlag && tbl.pass == 1)
						{
							continue;
						}

						// flag 0 is set by \row: in the writing call the row's fills go to the
						// start of the line's output and its borders to the end, and flag -1 then
						// marks the gap between rows.
						if (tbl.flag == 0)
						{
							if (tbl.pass == 2)
							{
								if (newLine != null)
								{
									// tf.posNumPages is a position in newLine; it moves by the
									// number of bytes put in front of it.
									int posPageTmp = newLine.len;
									newLine.AddToStart(SpillCell(c, tf));
									if (pp.curPage == -1 && tf.posNumPages != 0)
									{
										tf.posNumPages += newLine.len - posPageTmp;
									}
									newLine.Add(PaintRow(c, tf));
								}
							}
							tbl.flag = -1;
						}

						// In a cell during the writing call, the cell's text is written once
						// through PaintTextTbl; an empty cell (btext equal to etext, on a
						// backslash) only gets its bottom at the pen and an empty copy in tblp.
						// The cell's bytes are then passed over by this loop.
						if (tbl.intbl == 1)
						{
							if (tbl.pass == 2)
							{
								if (tbl.flag == 1 || tbl.flag == 2)
								{
									if (tbl.r >= 0 && tbl.c >= 0)
									{
										if (newLine != null)
										{
											if (tbl.c < ((ArrayList)tbl.arTrow[tbl.r]).Count)
											{
												if (rtfByte[tbl.GetCell(tbl.r, tbl.c).btext] == 0x5c && tbl.GetCell(tbl.r, tbl.c).btext == tbl.GetCell(tbl.r, tbl.c).etext && tbl.GetCell(tbl.r, tbl.c).mrgv != 1)
												{
													tbl.GetCell(tbl.r, tbl.c).y2 = pp.cury;
													if (tbl.r != tblp.r)
													{
														tblp.Clear();
													}



													if (tblp.arTrow.Count == 0 && tbl.arTrow.Count != 0)
													{
														tbl.TableCopy(tblp);
														tblp.arTrow.Clear();
														tblp.arTrow.Add(new ArrayList());
													}

													Cell CelTmp = new Cell();
													((ArrayList)tblp.arTrow[0]).Add(CelTmp);

												}
												else
												{
													int posPageTmp = newLine.len;
													newLine.AddToStart(PaintTextTbl(tbl.r, tbl.c, f, c, img, tf, pp, rtfByte, xref, ts, ps, tblp));
													if (pp.curPage == -1 && tf.posNumPages != 0)
													{
														tf.posNumPages += newLine.len - posPageTmp;
													}
												}
											}
										}
										continue;
									}
								}
							}
						}

						// Inside a row the word ends here; outside one (flag -1) only symbols or
						// an ended line go on to character handling.
						if (tbl.flag != -1 || (!tf.endLine && !symHexFlag && !symFlag))
						{
							continue;
						}
					}

					// Bytes inside a cell are written by PaintTextTbl, not here.
					if (tbl.intbl == 1)
					{
						continue;
					}

					// An unescaped '}' closing a group: every formatting entry whose group ends
					// here is popped, open bands get their extents, and shape and link state whose
					// group ends here is reset. The lists whose loop breaks at the first entry
					// still open assume that inner groups sit nearer the top.
					if (ts.InputFormat.InputFormat == (int)eInputFormat.RTF && rtfByte[tf.posRtf] == '}' && !symHexFlag && !symFlag && !tf.endLine && !tf.endLinePar)
					{ 
						if (tf.headerFooterWrite > tf.posRtf)
						{
							tf.headerFooterWrite = (-1);
						}

						// The first brace reached at or before the end of the list text clears
						// pnText and restarts running underlines at the pen, so they do not cover
						// the list number.
						if (tf.pnText > 0 && tf.pnText >= tf.posRtf)
						{
							tf.pnText = 0;
							SetStartUl(tf, pp);
						}
						// Open paragraph bands whose group closed here get their height; the scan
						// stops at the first band still open.
						if (tf.arColorBkWidth.Count > 0)
						{
							int i;
							for (i = tf.arColorBkWidth.Count - 1; i >= 0; i--)
							{
								if (((ColorBkStruct)tf.arColorBkWidth[i]).dposy == 0)
								{
									if (((ColorBkStruct)tf.arColorBkWidth[i]).posClose > tf.posRtf)
									{
										break;
									}
									((ColorBkStruct)tf.arColorBkWidth[i]).dposy = pp.cury - (((ColorBkStruct)tf.arColorBkWidth[tf.arColorBkWidth.Count - 1]).bposy);
								}
							}
						}
						int i2;
						i2 = tf.arFont.Count - 1;
						for (; i2 >= 0; i2--)
						{
							if (((PosStruct)tf.arFont[i2]).epos > tf.posRtf)
							{
								break;
							}
							tf.arFont.RemoveAt(i2);
						}
						i2 = tf.arBold.Count - 1;
						for (; i2 >= 0; i2--)
						{
							if (((PosStruct)tf.arBold[i2]).epos > tf.posRtf)
							{
								break;
							}
							tf.arBold.RemoveAt(i2);
						}
						i2 = tf.arItalic.Count - 1;
						for (; i2 >= 0; i2--)
						{
							if (((PosStruct)tf.arItalic[i2]).epos > tf.posRtf)
							{
								break;
							}
							tf.arItalic.RemoveAt(i2);
						}
						i2 = tf.arCaps.Count - 1;
						for (; i2 >= 0; i2--)
						{
							if (((PosStruct)tf.arCaps[i2]).epos <= tf.posRtf)
							{
								tf.arCaps.RemoveAt(i2);
							}
						}
						i2 = tf.arV.Count - 1;
						for (; i2 >= 0; i2--)
						{
							if (((PosStruct)tf.arV[i2]).epos <= tf.posRtf)
							{
								tf.arV.RemoveAt(i2);
							}
						}
						// Running underlines whose group closed are finished for PaintUl; other
						// entries there are dropped.
						i2 = tf.arUline.Count - 1;
						for (; i2 >= 0; i2--)
						{
							if (((PosStruct)tf.arUline[i2]).epos > tf.posRtf)
							{
								break;
							}
							if (((PosStruct)tf.arUline[i2]).item == 1)
							{
								((PosStruct)tf.arUline[i2]).item = 3;
							}
							else
							{
								tf.arUline.RemoveAt(i2);
							}
						}
						
						// Highlight and character-background bands whose group closed get a width
						// up to the pen if they have none yet.
						i2 = tf.arColorBk.Count - 1;
						for (; i2 >= 0; i2--)
						{
							if (((ColorBkStruct)tf.arColorBk[i2]).posClose > tf.posRtf)
							{
								break;
							}
							if (((ColorBkStruct)tf.arColorBk[tf.arColorBk.Count - 1]).dposx <= (1))
							{
								((ColorBkStruct)tf.arColorBk[tf.arColorBk.Count - 1]).dposx =
									pp.curx - ((ColorBkStruct)tf.arColorBk[tf.arColorBk.Count - 1]).bposx;
							}
						}
						i2 = tf.arColorBk2.Count - 1;
						for (; i2 >= 0; i2--)
						{
							if (((ColorBkStruct)tf.arColorBk2[i2]).posClose > tf.posRtf)
							{
								break;
							}
							if (((ColorBkStruct)tf.arColorBk2[tf.arColorBk2.Count - 1]).dposx <= (1))
							{
								((ColorBkStruct)tf.arColorBk2[tf.arColorBk2.Count - 1]).dposx =
									pp.curx - ((ColorBkStruct)tf.arColorBk2[tf.arColorBk2.Count - 1]).bposx;
							}
						}
						i2 = tf.arColor.Count - 1;
						for (; i2 >= 0; i2--)
						{
							if (((PosStruct)tf.arColor[i2]).epos > tf.posRtf)
							{
								break;
							}
							tf.arColor.RemoveAt(i2);
						}
						i2 = tf.arFi.Count - 1;
						for (; i2 >= 0; i2--)
						{
							if (((PosStruct)tf.arFi[i2]).epos > tf.posRtf)
							{
								break;
							}
							tf.arFi.RemoveAt(i2);
						}
						// Leaving a shape group resets its edges to -1; leaving a shape resets
						// them to 0.
						if (tf.shpGrpPosClose != (-1) && tf.shpGrpPosClose <= tf.posRtf)
						{
							tf.shpGrpPosClose = (-1);
							tf.shpGrpLeft = (-1);
							tf.shpGrpTop = (-1);
							tf.shpGrpRight = (-1);
							tf.shpGrpBottom = (-1);
						}
						if (tf.shpPosClose != (-1) && tf.shpPosClose <= tf.posRtf)
						{
							tf.shpPosClose = (-1);
							tf.shpLeft = (0);
							tf.shpTop = (0);
							tf.shpRight = (0);
							tf.shpBottom = (0);
						}
						if (tf.shpRslt != (-1) && tf.shpRslt <= tf.posRtf)
						{
							tf.shpRslt = (-1);
						}
						i2 = tf.arFs.Count - 1;
						for (; i2 >= 0; i2--)
						{
							if (((PosStruct)tf.arFs[i2]).epos <= tf.posRtf)
							{
								tf.arFs.RemoveAt(i2);
							}
						}
						i2 = tf.arUpDn.Count - 1;
						for (; i2 >= 0; i2--)
						{
							if (((PosStruct)tf.arUpDn[i2]).epos > tf.posRtf)
							{
								break;
							}
							tf.arUpDn.RemoveAt(i2);
						}
						i2 = tf.arSuperSub.Count - 1;
						for (; i2 >= 0; i2--)
						{
							if (((PosStruct)tf.arSuperSub[i2]).epos > tf.posRtf)
							{
								break;
							}
							tf.arSuperSub.RemoveAt(i2);
						}
						// A link whose field group closes at this brace gets its end x and height.
						i2 = tf.arUrlAddres.Count - 1;
						for (; i2 >= 0; i2--)
						{
							if (((UrlStruct)tf.arUrlAddres[i2]).posClose != tf.posRtf)
							{
								break;
							}
							((UrlStruct)tf.arUrlAddres[tf.arUrlAddres.Count - 1]).eposx = pp.curx;
							((UrlStruct)tf.arUrlAddres[tf.arUrlAddres.Count - 1]).eposy = (tf.maxHeigthLine);
							if (tf.maxImageHeigth > 0)
							{
								((UrlStruct)tf.arUrlAddres[tf.arUrlAddres.Count - 1]).yImg = tf.maxImageHeigth;
							}
						}
						// The open run is closed, since the rest of the text may have other
						// settings.
						if (!fm)
						{
							if (newLine != null)
							{
								newLine.Add(CloseProp(c, pp, tf));
							}
							fm = true;
						}
						continue;
					}

					// Characters inside hidden text are skipped; once posRtf passes the hidden
					// group's end, its entries are popped.
					if (ts.InputFormat.InputFormat == (int)eInputFormat.RTF && ((PosStruct)tf.arV[tf.arV.Count - 1]).item == 0)
					{
						if (((PosStruct)tf.arV[tf.arV.Count - 1]).epos > tf.posRtf)
						{
							continue;
						}
						for (int i = tf.arV.Count - 1; i >= 0; i--)
						{
							if (((PosStruct)tf.arV[i]).epos <= tf.posRtf)
							{
								tf.arV.RemoveAt(i);
							}
						}
					
					}

					if (ts.InputFormat.InputFormat == (int)eInputFormat.RTF)
					{
						// A form feed byte forces the end of line, paragraph and page; CR, LF and
						// NUL are ignored in RTF input.
						if (rtfByte[tf.posRtf] == 0x0c || rtfByte[tf.posRtf - 1] == 0x0c)
						{
							tf.endPage = true;
							tf.endLinePar = true;
							tf.endLine = true;
							tf.endLineLine = true;
						}
						else if (ts.InputFormat.InputFormat == (int)eInputFormat.RTF && (rtfByte[tf.posRtf] == 0x0d || rtfByte[tf.posRtf] == 0x0a || rtfByte[tf.posRtf] == 0x0))
						{
							continue;
						}
					}

					// Unescaped braces are not text.
					if (!symFlag && !tf.endLine && (rtfByte[tf.posRtf] == '{' || rtfByte[tf.posRtf] == '}'))
					{
						continue;
					}
				}

				else if (ts.InputFormat.InputFormat == (int)eInputFormat.Text)
				{
					// In text input CR, LF or NUL ends the paragraph, and a pair such as CR LF
					// counts once.
					if (rtfByte[tf.posRtf] == 0x0d || rtfByte[tf.posRtf] == 0x0a || rtfByte[tf.posRtf] == 0x0)
					{
						tf.endLinePar = true;
						tf.endLine = true;
						tf.deleteSpaceBeginLine = 2;
						if (tf.posRtf + 1 < rtfByte.Length && (rtfByte[tf.posRtf + 1] == 0x0d || rtfByte[tf.posRtf + 1] == 0x0a || rtfByte[tf.posRtf + 1] == 0x0))
						{
							++tf.posRtf;
						}
					}
				}
				// Picture data: the hex bytes up to the group's end are copied into the picture,
				// leaving out CR, LF and NUL.
				if (tf.imageWrite && tf.arImage.Count > 0)
				{
					// Table state left from an ended table is dropped once text outside a cell
					// follows it.
					if (tbl.arTrow.Count > 0 && tbl.intbl == 0)
					{
						tbl.Clear();
					}
					while (tf.posRtf < ((ImgStruct)tf.arImage[tf.arImage.Count - 1]).ePosRtf)
					{
						if (!((rtfByte[tf.posRtf] == 0x0d) || (rtfByte[tf.posRtf] == 0x0a) || (rtfByte[tf.posRtf] == 0x0)))
						{
							((ImgStruct)tf.arImage[tf.arImage.Count - 1]).image.Add(rtfByte[tf.posRtf]);
						}
						++tf.posRtf;
					}
					{ tf.imageWrite = false; }
					// Outside shapes the pen moves by the picture width.
					if (tf.shpPosClose < tf.posRtf)
					{
						{ pp.curx += ((ImgStruct)tf.arImage[tf.arImage.Count - 1]).dposx; };
					}
					// As the line's first item the picture is taken without a fit test, and the
					// line's picture height is raised to it.
					if (tf.imageWriteWidth)
					{
						if (tf.shpPosClose < tf.posRtf)
						{
							if (tf.maxImageHeigth < ((ImgStruct)tf.arImage[tf.arImage.Count - 1]).dposy)
							{
								tf.maxImageHeigth = ((ImgStruct)tf.arImage[tf.arImage.Count - 1]).dposy;
							}
							tf.imageWriteWidth = false;
						}
						if (newLine != null)
						{
							newLine.Add(PaintImage(xref, img, tf));
						}
						continue;
					}

					// A later picture that passes the right edge sends posRtf back before its
					// \pict word and ends the line, so the picture opens the next line.
					if (pp.curx + tf.pageRi > pp.pageWidth - pp.pageMarginRight)
					{
						p = tf.startPosRtfImage - 6;
						tf.posRtf = tf.startPosRtfImage - 6;
						tf.endLine = true;
						tf.endLinePar = true;
						tf.imageWriteWidth = false;
					}
					else
					{
						if (tf.shpPosClose < tf.posRtf)
						{
							if (tf.maxImageHeigth < ((ImgStruct)tf.arImage[tf.arImage.Count - 1]).dposy)
							{
								tf.maxImageHeigth = ((ImgStruct)tf.arImage[tf.arImage.Count - 1]).dposy;
							}
						}
						if (newLine != null)
						{
							newLine.Add(PaintImage(xref, img, tf));
						}
						tf.imageWriteWidth = false;
						continue;
					}
				}

				// Under \caps the byte is upper-cased in rtfByte itself, so a later pass over the
				// same bytes sees the capital.
				if (((PosStruct)tf.arCaps[tf.arCaps.Count - 1]).item == 1)
				{
					char tcTmp = Convert.ToChar(rtfByte[tf.posRtf]);
					char tc = System.Convert.ToChar(tcTmp.ToString().ToUpper());
									

					 { rtfByte[tf.posRtf] = (byte)(System.Convert.ToInt16(tc)); };
				}
				// Spaces are dropped while deleteSpaceBeginLine is 0; anything else goes on.
				if (!(((rtfByte[tf.posRtf] == ' ') && (tf.deleteSpaceBeginLine == 0))))
				{
					// The first character that is neither a space nor a line end sets it to 1.
					if (!(((rtfByte[tf.posRtf] == ' ') || ((tf.endLine == true) || (tf.endLinePar == true)))))
					{
						tf.deleteSpaceBeginLine = 1;
					}

					// The band in force starts at the first visible character, one line high.
					if (((ColorBkStruct)tf.arColorBk[GetCBk(tf)]).bposx == 0)
					{
						{ ((ColorBkStruct)tf.arColorBk[GetCBk(tf)]).bposx = pp.curx; };
						{ ((ColorBkStruct)tf.arColorBk[GetCBk(tf)]).bposy = pp.cury; };
						{ ((ColorBkStruct)tf.arColorBk[GetCBk(tf)]).dposy = (-tf.maxHeigthLine); }
					}
					if (((ColorBkStruct)tf.arColorBk2[GetCBk2(tf)]).bposx == 0)
					{
						{ ((ColorBkStruct)tf.arColorBk2[GetCBk2(tf)]).bposx = pp.curx; };
						{ ((ColorBkStruct)tf.arColorBk2[GetCBk2(tf)]).bposy = pp.cury; };
						{ ((ColorBkStruct)tf.arColorBk2[GetCBk2(tf)]).dposy = (-tf.maxHeigthLine); }
					}
					// The PDF font name is refreshed when a run is about to open, for the width
					// lookup below.
					if ((fm) && (!tf.endLine))
					{
						tf.fontNamePdf = ((FontOne)f.GetFontByNum(xref, tf)).fnamePdf;
					}

					// The byte at posRtf and the hex escape in keyWord are both checked. keyWord may still
					// hold a word read earlier.
					if ((rtfByte[tf.posRtf] == ' ') || (ReadHex(keyWord, 2, 2) == ' '))
					{
						// A space while measuring: g counts it, and k takes the count at the first
						// space of a run.
						if (!tf.endLine)
						{
							if (newLine == null)
							{
								if (!fw) { fw = true; k = g; }
								++g;
							}
							else
							{
								// In a justified line being written, each space widens by
								// tf.spaceWidth, which Parse computed, and a new run starts at the
								// moved pen.
								if (tf.alignmentText == 4)
								{
									if (tf.spaceWidth >= 0)
									{
										pp.curx += tf.spaceWidth;
									}
									if (!(fm))
									{
										newLine.Add(OutPutTextToNewCurX(xref, f, c, tf, pp));
									}
								}
							}
						}
					}
					// No run is open, so OpenProp starts one with the current font, colour and
					// position.
					if ((fm) && (!tf.endLine))
					{
						if (tf.fontNamePdf.len == 0)
						{
							tf.fontNamePdf = ((FontOne)f.GetFontByNum(xref, tf)).fnamePdf;
						}
						if (newLine != null)
						{
							newLine.Add(OpenProp(xref, f, c, tf, pp));
						}
						fm = false;
					}
					// Width of the character to be written: from the hex code for "\'hh", 45 ('-')
					// for \endash, otherwise the byte itself; superscript and subscript widths
					// shrink by 1.6 like their font size.
					if (!tf.endLine)
					{
						if (symHexFlag)
						{
							x = AddPosX_Width((byte)(ReadHex(keyWord, 2, 2)), tf);
						}
						else if (symFlag && keyWord[1] == 'e' && keyWord[2] == 'n' && keyWord[3] == 'd' && keyWord[4] == 'a' && keyWord[5] == 's' && keyWord[6] == 'h')
						{
							x = AddPosX_Width(45, tf);
						}
						else
						{
							x = AddPosX_Width(rtfByte[tf.posRtf], tf);
						}
						if (((PosStruct)tf.arSuperSub[tf.arSuperSub.Count - 1]).item != 1)
						{
							{ x = x / 1.6f; };
						}
					}
					// Clears the space-run flag, keeps the pen x as posEndWordPdf, and lets ig
					// take k, the space count before the latest run of spaces.
					if ((rtfByte[tf.posRtf] != ' ') || (ReadHex(keyWord, 2, 2) != ' '))
					{
						fw = false;
						{ tf.posEndWordPdf = pp.curx; };
						ig = k;
					}
					// A space or the end of the line is a break point; p records it.
					if ((rtfByte[tf.posRtf] == ' ') || (ReadHex(keyWord, 2, 2) == ' ') || (tf.endLine == true))
					{
						if (ig == 0)
						{ --p; }
						p = tf.posRtf;
						if (!(fw)) { tf.widthIdle = 0; }
					}
					// The last byte of the range ends the line.
					if (tf.posRtf == (posEnd - 1))
					{
						{ tf.endLine = true; };
					}
					// The first character reaching this test only clears imageWriteWidth and skips
					// the fit test, so every line takes at least one character even when it is
					// wider than the space left.
					if ((tf.imageWriteWidth) && (!tf.endLine) && (tf.posRtf != (posEnd - 1)))
					{
						{ tf.imageWriteWidth = false; };
					}
					else if (((pp.curx + (x) + tf.pageRi > pp.pageWidth - pp.pageMarginRight) && (newLine == null)) || (tf.endLine == true) || (tf.posRtf == (posEnd - 1)))
					{
						// The line ends here: text passed the right edge while measuring (when
						// writing, posEnd already marks the break), an end was forced, or the
						// range ran out.
						if (newLine == null)
						{
							if (!fw) { fw = true; k = g; }
							if ((tf.endPage == true) || (tf.endLinePar == true) || (tf.endLine == true))
							{
								ig = k;
							}
							++g;
						}
						// The current link ends at the pen on this line.
						if (((UrlStruct)tf.arUrlAddres[tf.arUrlAddres.Count - 1]).posClose > tf.posRtf)
						{
							{ ((UrlStruct)tf.arUrlAddres[tf.arUrlAddres.Count - 1]).eposx = pp.curx; };
							{ ((UrlStruct)tf.arUrlAddres[tf.arUrlAddres.Count - 1]).eposy = (tf.maxHeigthLine); };
							if (tf.maxImageHeigth > 0)
							{
								((UrlStruct)tf.arUrlAddres[tf.arUrlAddres.Count - 1]).yImg = tf.maxImageHeigth;
							}
						}

						// An open highlight closes at the pen, and a copy with the same colour and
						// group end is pushed so it starts again on the next line; character
						// backgrounds close at the last word end instead.
						if (((ColorBkStruct)tf.arColorBk[GetCBk(tf)]).dposx == 0)
						{
							{ ((ColorBkStruct)tf.arColorBk[GetCBk(tf)]).dposx = pp.curx - ((ColorBkStruct)tf.arColorBk[GetCBk(tf)]).bposx; };
							ColorBkStruct ColorBkStructTmp = new ColorBkStruct(((ColorBkStruct)tf.arColorBk[GetCBk(tf)]).color, (10000), 0, 0, 0, 0, ((ColorBkStruct)tf.arColorBk[GetCBk(tf)]).posClose);
							tf.arColorBk.Add(ColorBkStructTmp);
						}
						if (((ColorBkStruct)tf.arColorBk2[GetCBk2(tf)]).dposx == 0)
						{
							{ ((ColorBkStruct)tf.arColorBk2[GetCBk2(tf)]).dposx = tf.posEndWordPdf - ((ColorBkStruct)tf.arColorBk2[GetCBk2(tf)]).bposx; };
							ColorBkStruct ColorBkStructTmp = new ColorBkStruct(((ColorBkStruct)tf.arColorBk2[GetCBk2(tf)]).color, (10000), 0, 0, 0, 0, ((ColorBkStruct)tf.arColorBk2[GetCBk2(tf)]).posClose);
							tf.arColorBk2.Add(ColorBkStructTmp);
						}

						// Running underlines are finished on this line and restarted at the left
						// margin for the next one.
						for (int i = tf.arUline.Count - 1; i >= 0; i--)
						{
							if (((PosStruct)tf.arUline[i]).item == 1)
							{
								((PosStruct)tf.arUline[i]).item = 3;
								tf.arUline.Add(new PosStruct(pp.pageMarginLeft, ((PosStruct)tf.arUline[i]).epos, 1));
							}
						}
						
						if (!fm)
						{
							if (newLine != null)
							{
								newLine.Add(CloseProp(c, pp, tf));
							}
							fm = true;
						}
						// The next line resumes at the last break point; the following call skips
						// the byte it starts on unless it is a backslash, so the space at a break
						// is not written. Without a break point, the writing call steps back one
						// byte so the current character starts the next line.
						if (p != 0)
						{
							tf.posRtf = p;
						}
						else if (ig == 0 && newLine != null)
						{
							--tf.posRtf;
						}
						if (newLine != null)
						{
							newLine.Add(PaintUl(tf, pp));
						}
						// spaceWidth holds ig, a space count, which Parse turns into extra width
						// per gap for justified text.
						tf.spaceWidth = ig;
						return 1;
					}


					// The line height follows the largest font size on it; this is skipped only
					// while both kinds of shape group are open.
					if ((tf.shpGrpPosClose < tf.posRtf) || (tf.shpPosClose < tf.posRtf))
					{
						if (tf.maxHeigthLine < ((PosStruct)tf.arFs[tf.arFs.Count - 1]).item)
						{
							tf.maxHeigthLine = ((PosStruct)tf.arFs[tf.arFs.Count - 1]).item;
						}
					}
					{ if (tf.maxUpAdd < ((PosStruct)tf.arUpDn[tf.arUpDn.Count - 1]).item) tf.maxUpAdd = ((PosStruct)tf.arUpDn[tf.arUpDn.Count - 1]).item; };
					{ if (tf.maxDnAdd > ((PosStruct)tf.arUpDn[tf.arUpDn.Count - 1]).item) tf.maxDnAdd = ((PosStruct)tf.arUpDn[tf.arUpDn.Count - 1]).item; };
					{ pp.curx += x; };
					// widthIdle is the width written since the last break point, the part that
					// moves to the next line if the line breaks there.
					tf.widthIdle += x;
					// Characters with meaning in PDF string or content syntax get a backslash; a
					// PDF reader drops a backslash placed before a character that is not a defined
					// escape.
					if ((rtfByte[tf.posRtf] == '(') || (rtfByte[tf.posRtf] == ')') || (rtfByte[tf.posRtf] == '{') || (rtfByte[tf.posRtf] == '}') || (rtfByte[tf.posRtf] == '\\') || (rtfByte[tf.posRtf] == '[') || (rtfByte[tf.posRtf] == ']') || (rtfByte[tf.posRtf] == '<') || (rtfByte[tf.posRtf] == '>') || (rtfByte[tf.posRtf] == '%') || (rtfByte[tf.posRtf] == ')'))
					{
						if (newLine != null)
						{
							newLine.Add("\\");
							symFlag = false;
							newLine.Add(rtfByte[tf.posRtf]);
							continue;
						}
					}
					if (symHexFlag)
					{
						if (newLine != null)
						{
							if (tbl.arTrow.Count > 0 && tbl.intbl == 0)
							{
								tbl.Clear();
							}
							newLine.Add("\\");
							// A hex character goes out as a PDF octal escape: "\'e9", value 233,
							// is written as "\351".
							newLine.Add(System.Convert.ToString(ReadHex(keyWord, 2, 2), 8));
						}
					}
					else if (symFlag)
					{
						if (tbl.arTrow.Count > 0 && tbl.intbl == 0)
						{
							tbl.Clear();
						}
						if (keyWord[1] == 'e' && keyWord[2] == 'n' && keyWord[3] == 'd' && keyWord[4] == 'a' && keyWord[5] == 's' && keyWord[6] == 'h')
						{
							if (newLine != null)
							{
								newLine.Add((byte)(45));
							}
						}
						// tf.symbolPdf, such as a page number placed by the field handling, is
						// written and the pen moves by its characters' widths.
						if (newLine != null)
						{
							newLine.Add(tf.symbolPdf);
						}
						for (int i = 0; i < tf.symbolPdf.len - 1; ++i)
						{ 
							x = AddPosX_Width(tf.symbolPdf.b[i], tf); 
							{ pp.curx += x; }; 
						}
						tf.symbolPdf.Clear();
					}
					else
					{
						if (newLine != null)
						{
							newLine.Add(rtfByte[tf.posRtf]);

							if (tbl.arTrow.Count > 0 && tbl.intbl == 0)
							{
								tbl.Clear();
							}
						}
					}
					symHexFlag = false;

					symFlag = false;
				}
			}

			// End of range: the same closing steps as at a line break, then 2 is returned.
			tf.spaceWidth = ig;
			if (((UrlStruct)tf.arUrlAddres[tf.arUrlAddres.Count - 1]).posClose > tf.posRtf)
			{
				{ ((UrlStruct)tf.arUrlAddres[tf.arUrlAddres.Count - 1]).eposx = pp.curx; };
				{ ((UrlStruct)tf.arUrlAddres[tf.arUrlAddres.Count - 1]).eposy = (tf.maxHeigthLine); };
				if (tf.maxImageHeigth > 0)
				{
					((UrlStruct)tf.arUrlAddres[tf.arUrlAddres.Count - 1]).yImg = tf.maxImageHeigth;
				}
			}
			if (((ColorBkStruct)tf.arColorBk[GetCBk(tf)]).dposx == 0)
			{
				{ ((ColorBkStruct)tf.arColorBk[GetCBk(tf)]).dposx = pp.curx - ((ColorBkStruct)tf.arColorBk[GetCBk(tf)]).bposx; };
				ColorBkStruct ColorBkStructTmp = new ColorBkStruct(((ColorBkStruct)tf.arColorBk[GetCBk(tf)]).color, (10000), 0, 0, 0, 0, ((ColorBkStruct)tf.arColorBk[GetCBk(tf)]).posClose);
				tf.arColorBk.Add(ColorBkStructTmp);
			}
			if (((ColorBkStruct)tf.arColorBk2[GetCBk2(tf)]).dposx == 0)
			{
				{ ((ColorBkStruct)tf.arColorBk2[GetCBk2(tf)]).dposx = tf.posEndWordPdf - ((ColorBkStruct)tf.arColorBk2[GetCBk2(tf)]).bposx; };
				ColorBkStruct ColorBkStructTmp = new ColorBkStruct(((ColorBkStruct)tf.arColorBk2[GetCBk2(tf)]).color, (10000), 0, 0, 0, 0, ((ColorBkStruct)tf.arColorBk2[GetCBk2(tf)]).posClose);
				tf.arColorBk2.Add(ColorBkStructTmp);
			}
			

			for (int i = tf.arUline.Count - 1; i >= 0; i--)
			{
				if (((PosStruct)tf.arUline[i]).item == 1)
				{
					((PosStruct)tf.arUline[i]).item = 3;
					tf.arUline.Add(new PosStruct(pp.pageMarginLeft, ((PosStruct)tf.arUline[i]).epos, 1));
				}
			}
			
			if (!fm)
			{
				if (newLine != null)
				{
					newLine.Add(CloseProp(c, pp, tf));
				}
				fm = true;
			}

			if (p != 0)
			{
				tf.posRtf = p;
			}
			else if (ig == 0 && newLine != null)
			{
				--tf.posRtf;
			}
			if (newLine != null)
			{
				newLine.Add(PaintUl(tf, pp));
			}
			tf.spaceWidth = ig;
			// widthIdle is cleared because nothing carries over to a next line.
			tf.widthIdle = 0;
			return 2;
		}

		/// <summary>
		/// Get gap height depending on line.
		/// </summary>
		public float AddHeigthLine(TextFormat tf)
		{
			float AddHeigthLine = (0);
			AddHeigthLine += (1.29f * (tf.lineSpacing > 0 ?
				tf.maxHeigthLine * tf.lineSpacing / 1.29f * 1.1f : 0 - tf.lineSpacing / 1.29f));
			AddHeigthLine += -tf.maxDnAdd;
			AddHeigthLine += tf.maxUpAdd;
			return AddHeigthLine;
		}


		/// <summary>
		/// The main method of displaying symbols Rtf format.
		/// </summary>
		public int Parse(XRef xref, byte[] rtfByte, Fonts f, Colors c, Pictures img, PageProperties pp, TextFormat tf, int posEnd, eTextStyle ts, ePageStyle ps, Table tblp)
		{
			// fSect keeps the section the call started in; the footer margin test uses it for the
			// whole call.
			int fSect = tf.sectNumber;
			if (tf.posRtf < 0)
			{
				tf.posRtf = 0;
			}

			// Paragraph formatting is read ahead when asked for (tf.getParamParagraph, set by
			// PaintTextTbl) or on page 0, but not in tables nested two or more deep.
			if (tf.getParamParagraph || pp.curPage == 0)
			{
				if (tf.nesting < 2)
				{
					GetAlignmentPar(rtfByte, tf.posRtf, tf, pp, ts);
					tf.getParamParagraph = false;
				}
			}

			// Output and table state start empty on every call.
			toStream.Clear();
			tbl = new Table();
			tblSecondView = new Table();
			tbls = new Table();

			tf.endPage = false;
			// lpp and ltf are scratch copies; the measuring call works on them, so pp and tf only
			// change in the writing call.
			PageProperties lpp = new PageProperties(pp);
			TextFormat ltf = new TextFormat();

			// Everything written below sits inside a text object opened here.
			toStream.Add("BT \r");

			int wl = 0;
			// imageWriteHeigth stays true until the first line of this call has been written.
			tf.imageWriteHeigth = true;
			// A table row was cut by the previous page: tblp holds its cells with the text still
			// to be laid out.
			if (tblp.arTrow.Count > 0)
			{
				tblp.TableCopy(tbl);
				tblp.Clear();
				// fbtbl stays true when every cell has btext equal to etext, meaning nothing is
				// left.
				bool fbtbl = true;
				for (int i = 0; i < ((ArrayList)tbl.arTrow[0]).Count; i++)
				{
					if (((Cell)((ArrayList)tbl.arTrow[0])[i]).btext != ((Cell)((ArrayList)tbl.arTrow[0])[i]).etext)
					{
						fbtbl = false;
						break;
					}
				}
				if (!fbtbl)
				{
					int pos = tf.posRtf;
					bool fPrbtbl = false;
					for (int i = 0; i < ((ArrayList)tbl.arTrow[0]).Count; i++)
					{
						fPrbtbl = true;
						int posPageTmp = toStream.len;
                        				// Each cell's remaining text is laid out at the top of the
                        				// new page.
                        				toStream.AddToStart(PaintTextTbl(0, i, f, c, img, tf, pp, rtfByte, xref, ts, ps, tblp));
						if (pp.curPage == -1 && tf.posNumPages != 0)
						{
							tf.posNumPages += toStream.len - posPageTmp;
						}

					}
					// The continued row's bottom is computed as for \row, its fills and borders
					// are painted, and posRtf is put back afterwards.
					if (fPrbtbl)
					{
						float maxpos = pp.pageHeight;

						int j = 0;
						for (j = 0; j < ((ArrayList)tbl.arTrow[0]).Count; j++)
						{
							if (maxpos > tbl.GetCell(0, j).y2)
							{
								maxpos = tbl.GetCell(0, j).y2;
							}
						}


						if (pp.cury == maxpos)
						{
							maxpos -= AddHeigthLine(tf);
						}



						if (pp.cury - tbl.rh < maxpos)
						{
							maxpos = pp.cury - tbl.rh;
						}
						maxpos -= (int)tbl.pad[3];


						while (j > 0)
						{
							j--;
							if (tbl.GetCell(0, j).mrgv < 0)
							{
								tbl.GetCell(0, j).y2 = maxpos;
							}
						}
						pp.cury = maxpos;
						if (!fbtbl)
						{
							tbl.r = 0;
						}
						int posPageTmp = toStream.len;

						toStream.AddToStart(SpillCell(c, tf));
						if (pp.curPage == -1 && tf.posNumPages != 0)
						{
							tf.posNumPages += toStream.len - posPageTmp;
						}
						toStream.Add(PaintRow(c, tf));
						tf.posRtf = pos;
					}
				}

				// After the continued row the table sits between rows (flag -1), and tbls holds
				// its state.
				tbl.r = 0;
				tbl.intbl = 0;
				tbl.flag = -1;
				tbl.TableCopy(tbls);
				tblp.Clear();
			}
			// One iteration per line.
			while (tf.posRtf < posEnd)
			{

				// -1 marks that no text has set a line height yet; it is replaced by the current
				// font size after measuring.
				tf.maxHeigthLine = -1;
				tf.maxUpAdd = 0;
				tf.maxDnAdd = 0;
				tf.posStartLine = 0;
				// Inside a shape, shpMaxHeigth takes the picture height once.
				if (tf.shpMaxHeigth <= 0)
				{
					if (tf.shpPosClose > tf.posRtf || tf.shpGrpPosClose > tf.posRtf)
					{
						tf.shpMaxHeigth = tf.maxImageHeigth;
					}
				}

				tf.maxImageHeigth = 0;
				tf.widthIdle = 0;
				ltf.TextFormatCopy(tf);
				lpp.PagePropertiesCopy(pp);
				if (tf.endLinePar)
				{
					ltf.posStartLine += 1 * (((PosStruct)tf.arFi[tf.arFi.Count - 1]).item);
				}
				ltf.posStartLine += 1 * (tf.pageLi);

				tbls.TableCopy(tbl);
				tbl.pass = 1;
				wl = ParseLineCorrect(xref, rtfByte, posEnd, f, c, img, lpp, ltf, null, ts, ps, tblp);
				tbl.pass = 2;
				int vs = tbls.r;
				tbl.TableCopy(tbls);
				if (tbl.arTrow.Count >= tblSecondView.arTrow.Count)
				{
					tbl.TableCopy(tblSecondView);
				}
				tbl.r = vs;

				tf.itap = ltf.itap;
				tf.nesting = ltf.nesting;
				ltf.lineSpacingAfterPar = tf.lineSpacingAfterPar;
				tf.posStartLine = 0;
				tf.spaceWidth = ltf.spaceWidth;

				if (tf.alignmentText == 2 || tf.alignmentText == 3)
				{
					tf.posStartLine = (lpp.pageWidth - lpp.pageMarginRight - tf.pageRi - (lpp.curx) + (ltf.widthIdle));
					if (tf.alignmentText == 2)
					{
						tf.posStartLine = tf.posStartLine / 2;
					}
				}
				if (tf.alignmentText == 4)
				{
					tf.posStartLine = 0;
					if (ltf.spaceWidth <= 0)
					{
						ltf.spaceWidth = 1;
					}
					if (wl != 2 )
					{
						if (!ltf.endLinePar)
						{
							tf.spaceWidth = (lpp.pageWidth - lpp.pageMarginRight - ltf.pageRi - lpp.curx + ltf.widthIdle) / ltf.spaceWidth;
						}
					}
					if (ltf.endLinePar)
					{
						tf.spaceWidth = 0;
					}
				}

				if (tf.endLinePar)
				{
					tf.posStartLine += 1 * (((PosStruct)tf.arFi[tf.arFi.Count - 1]).item);
				}
				tf.posStartLine += 1 * (tf.pageLi);

				tf.maxUpAdd = ltf.maxUpAdd;
				tf.maxDnAdd = ltf.maxDnAdd;



				if (ltf.maxHeigthLine == -1)
				{
					tf.maxHeigthLine = ((PosStruct)tf.arFs[tf.arFs.Count - 1]).item;
				}
				else
				{
					tf.maxHeigthLine = ltf.maxHeigthLine;
				}

				tf.maxImageHeigth = ltf.maxImageHeigth;

				if (tf.maxImageHeigth > 0)
				{
					pp.cury += AddHeigthLine(tf);
					pp.cury -= tf.maxImageHeigth;
				}

				if (wl == 2)
				{

					ParseLineCorrect(xref, rtfByte, posEnd, f, c, img, pp, tf, toStream, ts, ps, tblp);

					tf.spaceWidth = 0;
					ltf.spaceWidth = 0;
					toStream.Add(PaintBackgraund(tf, pp, c, toStream));
					toStream.Add("ET \r");
					if (ltf.lineSpacingAfterPar > 0 && tf.endLinePar)
					{
						pp.cury -= ltf.lineSpacingAfterPar;
					}



					if (tf.nesting > 0)
					{
						if (tbl.arTrow.Count > 0)
						{
							int p = tbl.arTrow.Count - 1;
							if (((ArrayList)tbl.arTrow[p]).Count > 0)
							{
								int k = ((ArrayList)tbl.arTrow[p]).Count - 1;
								pp.cury = tbl.GetCell(p, k).y2 - 1;
							}
						}
						else if (tf.shpPosClose <= tf.posRtf && tf.shpGrpPosClose <= tf.posRtf)
						{
							pp.cury -= AddHeigthLine(tf);
						}

						return 2;
					}
					else
					{
						if (pp.curPage != -1)
						{
							if (tf.shpGrpPosClose < tf.posRtf && tf.shpPosClose < tf.posRtf)
							{
								pp.cury -= AddHeigthLine(tf);
							}
						}
						return 2;
					}
				}


				if (wl == 1)
				{
					if (tf.lineSpacingBeforePar > 0 && tf.endLinePar)
					{ pp.cury -= tf.lineSpacingBeforePar; lpp.cury -= ltf.lineSpacingBeforePar; }
					if ((lpp.cury - (-tf.maxDnAdd) - (ltf.maxImageHeigth) - (AddHeigthLine(tf))) >= lpp.pageMarginBottom + GetFooterMargin(tf.numPageInSect, fSect, tf) && !(ltf.endPage == true))
					{

						ParseLineCorrect(xref, rtfByte, ltf.posRtf, f, c, img, pp, tf, toStream, ts, ps, tblp);
						tf.imageWriteHeigth = false;

						tf.spaceWidth = 0;
						ltf.spaceWidth = 0;
						for (int i = 0; i < tbl.arTrow.Count; i++)
						{
							for (int j = 0; j < ((ArrayList)tbl.arTrow[i]).Count; j++)
							{
								((Cell)((ArrayList)tbls.arTrow[i])[j]).y2 = ((Cell)((ArrayList)tbl.arTrow[i])[j]).y2;
							}
						}
						if ((ltf.lineSpacingAfterPar > 0 && tf.endLinePar) && (tf.shpPosClose < tf.posRtf) && (tf.shpGrpPosClose < tf.posRtf))
						{
							pp.cury -= ltf.lineSpacingAfterPar;
						}
						if ((tf.shpPosClose <= tf.posRtf) && (tf.shpGrpPosClose <= tf.posRtf))
						{
							pp.cury -= AddHeigthLine(tf);
						}
					}
					else
					{
						if ((tf.imageWriteHeigth) || (ltf.endPage == true))
						{
							ParseLineCorrect(xref, rtfByte, ltf.posRtf, f, c, img, pp, tf, toStream, ts, ps, tblp);
						}

						toStream.Add(PaintBackgraund(tf, pp, c, toStream));


						if (tf.nesting > 0)
						{
							tblp.c = tf.posRtf + 1;
							tblp.bx = pp.cury;
						}

						tf.spaceWidth = 0;
						ltf.spaceWidth = 0;
						toStream.Add("ET \r");
						return 1;
					}
				}


			}

			toStream.Add(PaintBackgraund(tf, pp, c, toStream));
			toStream.Add("ET \r");
			return 2;
		}
	}
}
