/*
 * Numbers PDF objects 1, 2, 3… in the order added, writes them out, then writes the
 * cross-reference table; offsets come from ofs plus each object's len in list order, so
 * WriteAllObj's order must match.
 */
using System;
using System.Collections;


namespace cyvera
{
    public class XRef
    {
        public int ofs;
        public ArrayList Items;
        private int curNum;

        public XRef()
        {
            ofs = 15;
            curNum = 0;
            Items = new ArrayList();
        }

        private int NewNumObj() { return ++curNum; }

        public void AddEntry(CustomObject newObj)
        {
            newObj.num = NewNumObj();
            newObj.gen = 0;

            Items.Add(newObj);
        }

        public CustomObject FindObject(ObjectType type)
        {
            // Returns the first object of that type; with no match, i equals Items.Count and the
            // index throws ArgumentOutOfRangeException.
            int i = 0;
            while ((i < Items.Count) && (type != ((CustomObject)Items[i]).type)) i++;
            return (CustomObject)Items[i];
        }

        public ByteClass WriteAllObj()
        {
            ByteClass objswrite = new ByteClass();

            for (int i = 0; i < Items.Count; i++)
            {
                objswrite.Add(((CustomObject)Items[i]).ToBytes());
            }

            return objswrite;
        }

        public ByteClass WriteXref(int numStart)
        {
            ByteClass xrefwrite = new ByteClass();

            xrefwrite.Add("xref\r");
            xrefwrite.Add(numStart.ToString());
            xrefwrite.Add(" ");
            xrefwrite.Add((Items.Count + 1).ToString());
            xrefwrite.Add("\r");
            xrefwrite.Add("0000000000 65535 f\r\n");

            int i, j;
            for (j = 0; j < Items.Count; j++)
            {
                // Pads to ten digits: ofs 15 has two digits, so eight zeros give 0000000015.
                for (i = ofs.ToString().Length; i < 10; i++)
                {
                    xrefwrite.Add("0");
                }
                xrefwrite.Add(ofs.ToString());
                xrefwrite.Add(" 00000 n\r\n");
                // ofs is never reset, so a second WriteXref call continues on; len 120 moves 15 to
                // 135.
                ofs += ((CustomObject)Items[j]).len;

            }
            return xrefwrite;
        }
    }
}
