/*
 * Declares the data holders behind PDF output. Project sums the page counts of its parts, and
 * PdfFileObjectNumberComparer orders PdfFileObject instances by their number field. Stream writes
 * a stream object as its dictionary text, the stream keyword, its contents and the closing
 * keywords. Cell and Table store table layout state and can copy it into another instance, and
 * Table gives tolerant lookups through GetCell. ImgStruct, PosStruct and UrlStruct carry positions
 * along with image bytes or link bytes.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;

namespace cyvera
{
    /// <summary>
    /// TotalPages casts every element of Parts to ProjectPart, so Parts must hold only ProjectPart
    /// objects or enumeration throws InvalidCastException.
    /// </summary>
    class Project
    {
        public string Name;
        public ArrayList Parts;

        public Project(string name)
        {
            Parts = new ArrayList();
            Name = name;
        }
        /// <summary>
        /// A part with Pages null counts MaxPage pages, otherwise it counts Pages.Length. For
        /// example, one part with Pages null and MaxPage 10 plus one part whose Pages has 3 entries
        /// gives 13, and an empty Parts gives 0.
        /// </summary>
        public int TotalPages
        {
            get
            {
                int tp = 0;

                foreach (ProjectPart pp in Parts)
                {
                    if (pp.Pages == null)
                    {
                        tp += pp.MaxPage;
                    }
                    else
                    {
                        tp += pp.Pages.Length;
                    }
                }

                return tp;
            }
        }
    }

    /// <summary>
    /// Sorts ascending by number, as used with ArrayList.Sort. Both arguments must be PdfFileObject
    /// instances, because "as" yields null for anything else and reading number then throws
    /// NullReferenceException.
    /// </summary>
    class PdfFileObjectNumberComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            PdfFileObject a = x as PdfFileObject;
            PdfFileObject b = y as PdfFileObject;

            return a.number.CompareTo(b.number);
        }
    }

    /// <summary>
    /// contents must be set before WriteLength or ToBytes is called, because both read
    /// contents.len.
    /// </summary>
    public class Stream : CustomObject
    {

        public ByteClass contents;

        public Stream(XRef xref)
            : base(xref)
        {
            type = ObjectType.Stream;
        }

        /// <summary>
        /// Appends the /Length entry to the dictionary text s. ToBytes copies s, so this has to run
        /// before ToBytes for the entry to appear in the output.
        /// </summary>
        public void WriteLength()
        {
            s.Add("/Length ");
            s.Add(contents.len.ToString());
            s.Add("\r");
        }

        /// <summary>
        /// Output order is the StrBegin text, the dictionary text s, "&gt;&gt;\r", "stream\r",
        /// contents, then "endstream\rendobj\r". len grows by everything except the StrBegin text:
        /// with s at 20 bytes and contents at 100, it grows by 20 + 3 + 7 + 100 + 17 = 147.
        /// </summary>
        public override ByteClass ToBytes()
        {
            ByteClass res = new ByteClass();


            res.Add(StrBegin());
            res.Add(s);
            len += s.len;
            res.Add(">>\r");
            len += ">>\r".Length;
            res.Add("stream\r");
            len += "stream\r".Length;

            res.Add(contents);
            len += contents.len;

            res.Add("endstream\rendobj\r");
            len += "endstream\rendobj\r".Length;

            return res;
        }
    }

    /// <summary>
    /// Holds one table cell's box and style. An int field at -1 means the value is not set.
    /// </summary>
    public class Cell
    {
        public Cell()
        {
            Clear();
        }

        /// <summary>
        /// Field initializers have already created color and width, so calling Clear from the
        /// constructor is valid. Each side starts at width 0.5 and color -1.
        /// </summary>
        public void Clear()
        {
            x1 = y1 = x2 = y2 = 0;
            brdr = -1;
            mrg2 = mrg = mrgv = -1;
            btext = -1;
            etext = -1;
            for (int j = 0; j < 4; j++)
                color[j] = -1;
            for (int j = 0; j < 4; j++)
                width[j] = 0.5;
            bkcolor = -1;
            shdng = -1;
        }

        /// <summary>
        /// Copies from this into cl, element by element for color and width, so cl keeps its own
        /// arrays.
        /// </summary>
        public void CellCopy(Cell cl)
        {
            (cl).x1 = this.x1;
            (cl).x2 = this.x2;
            (cl).y1 = this.y1;
            (cl).y2 = this.y2;
            (cl).brdr = this.brdr;
            (cl).mrg = this.mrg;
            (cl).mrg2 = this.mrg2;
            (cl).mrgv = this.mrgv;
            (cl).btext = this.btext;
            (cl).etext = this.etext;
            for (int j = 0; j < 4; j++)
            {
                (cl).color[j] = this.color[j];
                (cl).width[j] = this.width[j];
            }
            (cl).bkcolor = this.bkcolor;
            (cl).shdng = this.shdng;
        }

        /// <summary>
        /// GetCell replaces y2 with y1 when y2 is 0 on a cell it borrows from the next row.
        /// </summary>
        public float x1;
        public float y1;
        public float x2;
        public float y2;

        public int brdr;
        public int mrg;
        public int mrg2;
        public int mrgv;

        public int btext;
        public int etext;

        /// <summary>
        /// Four entries per cell, matching the four entries of width.
        /// </summary>
        public int[] color = new int[4];

        public double[] width = new double[4];

        public int bkcolor;
        public double shdng;
    }

    /// <summary>
    /// arTrow is a list of rows, and each row is an ArrayList of Cell. tmpCell is the fallback cell
    /// that GetCell returns when no stored cell matches.
    /// </summary>
    public class Table
    {
        public Table()
        {
            arTrow = new ArrayList();
            tmpCell = new Cell();
            Clear();
        }

        /// <summary>
        /// bx, by and pass keep their values here. r and c at -1 mean no current row or column.
        /// </summary>
        public void Clear()
        {
            // Removes the rows, while tmpCell is reset in place so references already handed out
            // by GetCell stay the same object.
            arTrow.Clear();
            tmpCell.Clear();
            rn = 0;
            cn = 0;
            r = -1;
            c = -1;
            rh = 0;
            flag = -1;
            intbl = 0;
            for (int j = 0; j < 4; j++)
                this.pad[j] = 0;
        }

        /// <summary>
        /// Adds an empty row but leaves r unchanged. AddCell writes into row r, so r must index an
        /// existing row first, and at -1 it throws ArgumentOutOfRangeException.
        /// </summary>
        public void AddRow()
        {
            arTrow.Add(new ArrayList());
        }

        public Cell AddCell()
        {
            // This local shadows the tmpCell field, so the field is untouched.
            Cell tmpCell = new Cell();
            ((ArrayList)(arTrow[r])).Add(tmpCell);
            return (tmpCell);
        }

        /// <summary>
        /// Returns tmpCell instead of throwing when nothing is stored at the position. If cc lies
        /// past the end of row rr but row rr+1 is long enough, it returns that cell from the next
        /// row: with rows of 3 and 5 cells, GetCell(0, 4) returns row 1, cell 4.
        /// </summary>
        public Cell GetCell(int rr, int cc)
        {
            // A table with no rows yet.
            if (rr >= 0 && arTrow.Count <= 0)
                return (tmpCell);

            // Row rr exists but holds no cells.
            if (cc >= 0 && rr < arTrow.Count && ((ArrayList)(arTrow[rr])).Count <= 0)
                return (tmpCell);

            if (rr < arTrow.Count)
            {

                if (cc < ((ArrayList)(arTrow[rr])).Count)
                    return ((Cell)(((ArrayList)(arTrow[rr]))[cc]));
                else
                {
                    if (rr + 1 < arTrow.Count && cc < ((ArrayList)(arTrow[rr + 1])).Count)
                    {
                        if (((Cell)(((ArrayList)(arTrow[rr + 1]))[cc])).y2 == 0)
                            ((Cell)(((ArrayList)(arTrow[rr + 1]))[cc])).y2 = ((Cell)(((ArrayList)(arTrow[rr + 1]))[cc])).y1;
                        return ((Cell)(((ArrayList)(arTrow[rr + 1]))[cc]));
                    }
                }
            }
            return (tmpCell);
        }

        /// <summary>
        /// Copies this table into tbl. tbl's old rows are discarded and every cell is rebuilt as a
        /// new Cell, so the two tables share no Cell objects. tmpCell is not copied.
        /// </summary>
        public void TableCopy(Table tbl)
        {
            (tbl).bx = this.bx;
            (tbl).by = this.by;
            (tbl).rn = this.rn;
            (tbl).cn = this.cn;
            (tbl).r = this.r;
            (tbl).c = this.c;
            (tbl).rh = this.rh;
            (tbl).flag = this.flag;
            (tbl).pass = this.pass;
            (tbl).intbl = this.intbl;
            for (int j = 0; j < 4; j++)
                (tbl).pad[j] = this.pad[j];

            ((tbl).arTrow).Clear();
            for (int i = 0; i < arTrow.Count; i++)
            {
                (tbl).arTrow.Add(new ArrayList());
                for (int j = 0; j < ((ArrayList)(arTrow[i])).Count; j++)
                {

                    (((ArrayList)(tbl.arTrow[i]))).Add(new Cell());
                    ((Cell)(((ArrayList)(tbl.arTrow[i]))[j])).x1 = ((Cell)(((ArrayList)(arTrow[i]))[j])).x1;
                    ((Cell)(((ArrayList)(tbl.arTrow[i]))[j])).x2 = ((Cell)(((ArrayList)(arTrow[i]))[j])).x2;
                    ((Cell)(((ArrayList)(tbl.arTrow[i]))[j])).y1 = ((Cell)(((ArrayList)(arTrow[i]))[j])).y1;
                    ((Cell)(((ArrayList)(tbl.arTrow[i]))[j])).y2 = ((Cell)(((ArrayList)(arTrow[i]))[j])).y2;
                    ((Cell)(((ArrayList)(tbl.arTrow[i]))[j])).brdr = ((Cell)(((ArrayList)(arTrow[i]))[j])).brdr;
                    ((Cell)(((ArrayList)(tbl.arTrow[i]))[j])).mrg = ((Cell)(((ArrayList)(arTrow[i]))[j])).mrg;
                    ((Cell)(((ArrayList)(tbl.arTrow[i]))[j])).mrg2 = ((Cell)(((ArrayList)(arTrow[i]))[j])).mrg2;
                    ((Cell)(((ArrayList)(tbl.arTrow[i]))[j])).mrgv = ((Cell)(((ArrayList)(arTrow[i]))[j])).mrgv;
                    ((Cell)(((ArrayList)(tbl.arTrow[i]))[j])).btext = ((Cell)(((ArrayList)(arTrow[i]))[j])).btext;
                    ((Cell)(((ArrayList)(tbl.arTrow[i]))[j])).etext = ((Cell)(((ArrayList)(arTrow[i]))[j])).etext;
                    for (int k = 0; k < 4; k++)
                    {
                        ((Cell)(((ArrayList)(tbl.arTrow[i]))[j])).color[k] = ((Cell)(((ArrayList)(arTrow[i]))[j])).color[k];
                        ((Cell)(((ArrayList)(tbl.arTrow[i]))[j])).width[k] = ((Cell)(((ArrayList)(arTrow[i]))[j])).width[k];
                    }
                    ((Cell)(((ArrayList)(tbl.arTrow[i]))[j])).bkcolor = ((Cell)(((ArrayList)(arTrow[i]))[j])).bkcolor;
                    ((Cell)(((ArrayList)(tbl.arTrow[i]))[j])).shdng = ((Cell)(((ArrayList)(arTrow[i]))[j])).shdng;

                }
            }
        }

        public ArrayList arTrow;

        public Cell tmpCell;

        /// <summary>
        /// bx, by and pass survive Clear and are only set by callers or by TableCopy.
        /// </summary>
        public float bx;   //Table x begin
        public float by;   //Table y begin

        public int rn;     //Table rows number
        public int cn;     //Table clumns number

        public int r;       // Current row
        public int c;       // Current clumn
        public int rh;      // Row Height
        /// <summary>
        /// Clear sets flag to -1 and intbl to 0.
        /// </summary>
        public int flag;
        public int pass;
        public int intbl;
        /// <summary>
        /// Four values, all zeroed by Clear and copied element by element by TableCopy.
        /// </summary>
        public double[] pad = new double[4];
    }

    /// <summary>
    /// The default constructor sets dposx and dposy to 1 and every other number to 0.
    /// </summary>
    public class ImgStruct
    {
        public ImgStruct()
        {
            width = 0;
            heigth = 0;
            bposx = 0;
            bposy = 0;
            dposx = 1;
            dposy = 1;
            ePosRtf = 0;
            typeImage = 0;
            image = new ByteClass();
        }

        /// <summary>
        /// image is a fresh ByteClass filled through Add, so the img reference itself is not
        /// stored.
        /// </summary>
        public ImgStruct(float bx, float by, float dx, float dy, int w, int h, int endPosRtf, int typeImg, ByteClass img)
        {
            width = w;
            heigth = h;
            bposx = bx;
            bposy = by;
            dposx = dx;
            dposy = dy;
            ePosRtf = endPosRtf;
            typeImage = typeImg;
            image = new ByteClass();
            image.Add(img);
        }

        public float bposx;
        public float bposy;
        public float dposx;
        public float dposy;
        public int width;
        public int heigth;
        public int ePosRtf;
        public int typeImage;

        public ByteClass image;
    }


    /// <summary>
    /// bpos is a float and epos an int, and both start at 0 in the default constructor.
    /// </summary>
    public class PosStruct
    {
        public PosStruct()
        {
            bpos = 0;
            epos = 0;
            item = 0;
        }
        public PosStruct(float b, int e, int n)
        {
            bpos = b;
            epos = e;
            item = n;
        }
        public float bpos;
        public int epos;
        public int item;
    }

    /// <summary>
    /// Holds a link's byte text with its x and y span, yImg and posClose. The values can be set
    /// through the second constructor or by assigning the public fields.
    /// </summary>
    public class UrlStruct
    {
        public UrlStruct()
        {
            UrlAddres = new ByteClass();
            bposx = 0;
            eposx = 0;
            bposy = 0;
            eposy = 0;
            posClose = 0;
            yImg = 0;
        }
        /// <summary>
        /// UrlAddres is a fresh ByteClass filled through Add, so the Url reference itself is not
        /// kept.
        /// </summary>
        public UrlStruct(ByteClass Url, float bx, float ex, float by, float ey, float yIm, int posCl)
        {
            UrlAddres = new ByteClass();
            UrlAddres.Add(Url);
            bposx = bx;
            eposx = ex;
            bposy = by;
            eposy = ey;
            yImg = yIm;
            posClose = posCl;
        }
        public float bposx;
        public float eposx;
        public float yImg;
        public float bposy;
        public float eposy;
        public int posClose;
        public ByteClass UrlAddres;
    }
}
