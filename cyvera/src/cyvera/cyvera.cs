/*
 * Builds PDF indirect objects as bytes. Each CustomObject registers itself with an XRef when
 * constructed. ToBytes wraps its content in a "num gen obj" header with "<<" and a ">>" with
 * "endobj" trailer, and GetRef gives the "num gen R" reference that other objects use to point at
 * it.
 */
namespace cyvera
{
	public class table_params
	{
		public int rows;
		public int cols;
		//width in pixels
		public int table_width;

		public int percent_width;

		public int table_tag;

		public int tableAlign;
	}
	public class CustomObject
	{
		public int num;  //object number
		public int gen;  //generation number
		public ObjectType type; //type of native PDF object

		public int len; //length of the object
		protected ByteClass s; //object content

		protected Errors err;

		public CustomObject(XRef xref)
		{

			err = new Errors();

			type = ObjectType.Custom;

			s = new ByteClass();

			len = 0;
			xref.AddEntry(this);
		}


		protected ByteClass StrBegin()
		{
			ByteClass tmp = new ByteClass(100);
			tmp.Add(num.ToString());
			tmp.Add(" ");
			tmp.Add(gen.ToString());
			tmp.Add(" ");
			tmp.Add("obj" + '\r');
			tmp.Add("<<" + '\r');
			// len is only added to, so each call to StrBegin, StrEnd or ToBytes grows it. With num
			// 5 and gen 0, the header "5 0 obj\r<<\r" adds 11.
			len += tmp.len;
			return tmp;
		}

		protected ByteClass StrEnd()
		{
			ByteClass tmp = new ByteClass(30);
			tmp.Add(">>" + '\r');
			tmp.Add("endobj" + '\r');
			len += tmp.len;
			return tmp;
		}

		public virtual ByteClass ToBytes()
		{
			//if another type - work in child class
			ByteClass tmp = new ByteClass();
			tmp.Add(StrBegin());
			tmp.Add(s);
			len += s.len;
			tmp.Add(StrEnd());
			return tmp;
		}

		public ByteClass GetRef()
		{
			ByteClass tmp = new ByteClass();
			tmp.Add(num.ToString());
			tmp.Add(" ");
			tmp.Add(gen.ToString());
			tmp.Add(" ");
			tmp.Add("R");
			return tmp;
		}
	}
}
