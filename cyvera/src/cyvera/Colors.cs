/*
 * Holds a color table of 0–255 RGB triples and turns an entry into a PDF color string of three
 * fractions, such as "1.000 .502 .000". Entries are indexed in the order AddColor was called. One
 * GetColorByNum overload takes the index from the last entry of a TextFormat's color list, one
 * takes it directly, and one also scales the color by a shading value.
 */
using System;
using System.Globalization;

namespace cyvera
{
    /// <summary>
    /// One color table entry; the default constructor gives black (0, 0, 0).
    /// </summary>
    public class ColorOne
    {
        public int r;
        public int g;
        public int b;

        public ColorOne()
        {
            r = 0;
            g = 0;
            b = 0;
        }

        public ColorOne(int cr, int cg, int cb)
        {
            r = cr;
            g = cg;
            b = cb;
        }
    }

    public class   Colors
    {
        /// <summary>
        /// Holds ColorOne entries, and an entry's position is the index that the GetColorByNum
        /// overloads look up.
        /// </summary>
        public  System.Collections.ArrayList ColorTable;

        public Colors()
        {
            ColorTable = new System.Collections.ArrayList();
        }

	    public void AddColor(int r, int g, int b)
        {
            ColorTable.Add(new ColorOne(r,g,b));
        }

	    public ByteClass GetColorByNum(TextFormat tf)
        {
            // The item of the last entry in tf.arColor is used as the table index, so arColor must
            // be non-empty and that item must be a valid index.
            int numColor = tf.arColor.Count - 1;
            int item = ((PosStruct)tf.arColor[numColor]).item;
            ByteClass s = new ByteClass();

            // Each component is divided by 255 and formatted with three decimals in the invariant
            // culture: 255 gives "1.000", 128 gives ".502" and 0 gives ".000".
            s.Add(string.Format("{0} {1} {2}",
                                ((float)(((ColorOne)ColorTable[item]).r / 255.0)).ToString("#.000",
                                                                                                    new
                                                                                                        CultureInfo(""))
                                , ((float)(((ColorOne)ColorTable[item]).g / 255.0)).ToString("#.000",
                                                                                                      new CultureInfo(""))
                                , ((float)(((ColorOne)ColorTable[item]).b / 255.0)).ToString("#.000",
                                                                                                      new CultureInfo(""))
                      ));
            return s;
        }

	    public ByteClass GetColorByNum(int numColor)    
        {
            // This is the same conversion as the TextFormat overload, with the table index passed
            // directly.
            ByteClass s = new ByteClass();

            s.Add(string.Format("{0} {1} {2}",
                                ((float)(((ColorOne)ColorTable[numColor]).r / 255.0)).ToString("#.000",
                                                                                                    new
                                                                                                        CultureInfo(""))
                                , ((float)(((ColorOne)ColorTable[numColor]).g / 255.0)).ToString("#.000",
                                                                                                      new CultureInfo(""))
                                , ((float)(((ColorOne)ColorTable[numColor]).b / 255.0)).ToString("#.000",
                                                                                                      new CultureInfo(""))
                      ));
            
            return s;
        }

    public ByteClass GetColorByNum(int numColor, int shading)
    {
        float forColor;

        // An index at or past the end is moved back by one step only, so one past the end maps to
        // the last entry.
        if (numColor >= ColorTable.Count)
        {
            numColor--;
        }

        ByteClass s = new ByteClass();

        // A shading of 10000 keeps full strength (1.0), and any other value gives 1 −
        // shading/10000; so 2500 gives 0.75 and 0 gives 1.0.
        forColor = shading/10000f;
        if (shading != 10000)
        {
            forColor = 1 - forColor;
        }

        // Black is output as the gray level forColor on all three components, so shading 2500
        // gives ".750 .750 .750". Other colors are multiplied component by component, so r = 255
        // at factor 0.5 gives ".500".
        if( (((ColorOne)ColorTable[numColor]).r ==0) && 
            (((ColorOne)ColorTable[numColor]).g ==0) && 
            (((ColorOne)ColorTable[numColor]).b ==0 ))
        {
            s.Add(string.Format("{0} {1} {2}",
                              (1f * forColor).ToString("#.000", new CultureInfo("")), 
                              (1f * forColor).ToString("#.000", new CultureInfo("")), 
                              (1f * forColor).ToString("#.000", new CultureInfo("")) )  );
        }
        else
        {
            s.Add(string.Format("{0} {1} {2}",
                   ((float)(((ColorOne)ColorTable[numColor]).r / 255.0) * forColor).ToString("#.000",
                                                                                       new CultureInfo("")),
                   ((float)(((ColorOne)ColorTable[numColor]).g / 255.0) * forColor).ToString("#.000",
                                                                                       new CultureInfo("")),
                   ((float)(((ColorOne)ColorTable[numColor]).b / 255.0) * forColor).ToString("#.000",
                                                                                       new CultureInfo(""))));
        }
        return s;
    }

    }
}
