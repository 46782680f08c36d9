/*
 * Turns an error code into text of the form "code: message". Only code 0 has a message and gives
 * "0: Ok"; any other code gives just "N: ".
 */
namespace cyvera
{
    public class Errors
    {
        public  int Code;

        public Errors()
        {
            Code = 0;
        }

	    public ByteClass ErrorString()
        {
            ByteClass s=new ByteClass();
            s.Add(Code.ToString());
            s.Add(": ");

            switch (Code)
            {
                case 0: s.Add("Ok");
                    break;
            }

            return s;
        }
    }
}
