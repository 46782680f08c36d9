namespace cyvera
{
    /// <summary>
    /// Growable byte buffer. The first len bytes of b are the content; b keeps zeroed room past
    /// len, so a short control word can be read at b[1], b[2] without a bounds check. Strings go
    /// in one byte per char, the low 8 bits.
    /// </summary>
    public class ByteClass
    {
        public byte[] b;
        public int len;

        public ByteClass() : this(16) { }

        public ByteClass(int size)
        {
            b = new byte[size < 16 ? 16 : size];
            len = 0;
        }

        /// <summary>
        /// Makes room for n more bytes, doubling so that repeated Adds stay cheap. At least 16
        /// zeroed bytes remain past the content.
        /// </summary>
        private void Grow(int n)
        {
            if (len + n + 16 <= b.Length) return;
            int size = b.Length * 2;
            if (size < len + n + 16) size = len + n + 16;
            byte[] a = new byte[size];
            System.Array.Copy(b, a, len);
            b = a;
        }

        public void Add(byte c)
        {
            Grow(1);
            b[len++] = c;
        }

        public void Add(char c)
        {
            Add((byte)c);
        }

        public void Add(byte[] a)
        {
            Add(a, a.Length);
        }

        public void Add(ByteClass a)
        {
            Add(a.b, a.len);
        }

        private void Add(byte[] a, int n)
        {
            Grow(n);
            System.Array.Copy(a, 0, b, len, n);
            len += n;
        }

        public void Add(string s)
        {
            Grow(s.Length);
            for (int i = 0; i < s.Length; i++) b[len++] = (byte)s[i];
        }

        /// <summary>
        /// Puts a's content in front of this buffer's content.
        /// </summary>
        public void AddToStart(ByteClass a)
        {
            Grow(a.len);
            System.Array.Copy(b, 0, b, a.len, len);
            System.Array.Copy(a.b, 0, b, 0, a.len);
            len += a.len;
        }

        public void Clear()
        {
            System.Array.Clear(b, 0, len);
            len = 0;
        }

        /// <summary>
        /// Position of the first occurrence of s in the content, or -1.
        /// </summary>
        public int IndexOf(string s)
        {
            for (int i = 0; i + s.Length <= len; i++)
            {
                int j = 0;
                while (j < s.Length && b[i + j] == (byte)s[j]) j++;
                if (j == s.Length) return i;
            }
            return -1;
        }

        /// <summary>
        /// Exactly the len bytes of content of the given buffer, without the room past them.
        /// </summary>
        public byte[] byteEndClear(ByteClass a)
        {
            byte[] r = new byte[a.len];
            System.Array.Copy(a.b, r, a.len);
            return r;
        }
    }
}
