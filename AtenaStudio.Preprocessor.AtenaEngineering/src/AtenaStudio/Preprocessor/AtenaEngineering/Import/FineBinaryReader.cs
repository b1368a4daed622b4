/*
 * Extends BinaryReader with the primitives of this file format. These are a variable-length
 * unsigned integer, word-sized booleans, strings with byte or 32-bit length prefixes in code page
 * 1250 or UTF-16, and arrays whose element count is given by that variable-length integer. Point
 * and box arrays hand each element to that element type's own Read with this reader.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types;
using System;
using System.IO;
using System.Text;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import
{
    public class FineBinaryReader : BinaryReader
    {
        // Code page 1250, which the strings are read with, is served once the code pages provider is registered.
        static FineBinaryReader()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Both constructors only pass the stream to BinaryReader; every read advances that
        /// stream's position.
        /// </summary>
        public FineBinaryReader(FileStream fs) : base(fs)
        {
        }

        public FineBinaryReader(MemoryStream ms) : base(ms)
        {
        }

        /// <summary>
        /// The top two bits of the first byte give the total length, from one to four bytes. The
        /// first byte's low six bits are the most significant bits of the value, and the remaining
        /// bytes follow in big-endian order. For example, 0x41 0x02 has top bits 64, so the value
        /// is (1 &lt;&lt; 8) | 2 = 258. The largest value is 2^30 - 1.
        /// </summary>
        public uint ReadVLI()
        {
            uint v;
            byte bt = ReadByte();
            switch (bt & 192)
            {
                case 0:
                    v = (uint)(bt & 63); break;  // 1 Byte
                case 64:
                    v = ((uint)(bt & 63) << 8) | (uint)ReadByte(); break;  //2 Bytes
                case 128:
                    v = ((uint)(bt & 63) << 16) | ((uint)ReadByte() << 8) | (uint)ReadByte(); break;  //3 Bytes
                case 192:
                    v = ((uint)(bt & 63) << 24) | ((uint)ReadByte() << 16) | ((uint)ReadByte() << 8) | (uint)ReadByte(); break;  // 4 Bytes
                default: v = 0; break;
            }
            return v;
        }

        /// <summary>
        /// Reads two bytes; any nonzero value is true.
        /// </summary>
        public bool ReadWordBool()
        {
            bool v;
            Int16 b = ReadInt16();
            v = (b != 0);
            return v;
        }

        /// <summary>
        /// The one-byte length prefix limits this to 255 bytes. This method hides
        /// BinaryReader.ReadString, so a call through a BinaryReader reference still uses the base
        /// format.
        /// </summary>
        public string ReadString()
        {
            byte count = ReadByte();
            byte[] values = ReadBytes(count);
            string str = Encoding.GetEncoding(1250).GetString(values);
            return str;
        }

        public string ReadLongString()
        {
            Int32 count = ReadInt32();
            byte[] values = ReadBytes(count);
            string str = Encoding.GetEncoding(1250).GetString(values);
            return str;
        }

        /// <summary>
        /// The 32-bit prefix counts characters. Code page 1200 is UTF-16 little-endian, two bytes
        /// per character, hence the doubling.
        /// </summary>
        public string ReadWideString()
        {
            Int32 count = ReadInt32() * 2;
            byte[] values = ReadBytes(count);
            string str = Encoding.GetEncoding(1200).GetString(values);
            return str;
        }

        /// <summary>
        /// ItemSize is only the step through the stream; an item below 4 bytes is zero-extended to
        /// the four bytes BitConverter reads.
        /// </summary>
        public int[] ReadInt32Buffer(uint Length, byte ItemSize = 4)
        {
            int[] v = new int[Length];
            byte[] bytes = new byte[ItemSize];
            for (int i = 0; i < Length; i++)
            {
                bytes = ReadBytes(ItemSize);
                if (ItemSize < 4) Array.Resize(ref bytes, 4);
                v[i] = BitConverter.ToInt32(bytes, 0);
            }
            return v;
        }

        /// <summary>
        /// Layout: a one-byte item size, then the count, then the items.
        /// </summary>
        public int[] ReadIntegerDynArray()
        {
            byte itemSize = ReadByte();
            uint n = ReadVLI();
            return ReadInt32Buffer(n, itemSize);
        }

        /// <summary>
        /// Always four bytes per item, with no size byte before the count.
        /// </summary>
        public int[] ReadLongintDynArray()
        {
            uint n = ReadVLI();
            return ReadInt32Buffer(n);
        }

        public double[] ReadDoubleBuffer(uint Length, byte ItemSize = 8)
        {
            double[] v = new double[Length];
            byte[] bytes = new byte[ItemSize];
            for (int i = 0; i < Length; i++)
            {
                bytes = ReadBytes(ItemSize);
                v[i] = BitConverter.ToDouble(bytes, 0);
            }
            return v;
        }

        public double[] ReadDoubleDynArray()
        {
            uint n = ReadVLI();
            return ReadDoubleBuffer(n);
        }

        public TXYZPt[] ReadTXYZPtBuffer(uint Length)
        {

            TXYZPt[] v = new TXYZPt[Length];
            for (int i = 0; i < Length; i++)
            {
                v[i] = new TXYZPt(0.0, 0.0, 0.0);
                v[i].Read(this);
            }
            return v;
        }

        public TXYZPt[] ReadXYZPtDynArray()
        {
            // A leading byte is read and discarded before the count.
            ReadByte();

            uint n = ReadVLI();
            return ReadTXYZPtBuffer(n);
        }

        /// <summary>
        /// Each inner array has the ReadXYZPtDynArray layout, including its own discarded leading
        /// byte.
        /// </summary>
        public TXYZPt[][] ReadXYZPtDynArray2D()
        {
            uint n = ReadVLI();

            TXYZPt[][] v = new TXYZPt[n][];
            for (int i = 0; i < n; i++)
            {
                v[i] = ReadXYZPtDynArray();
            }
            return v;
        }

        public TXYZBox[] ReadTXYZBoxBuffer(uint Length)
        {
            TXYZBox[] v = new TXYZBox[Length];
            for (int i = 0; i < Length; i++)
            {
                v[i] = new TXYZBox();
                v[i].Read(this);
            }
            return v;
        }

        public TXYZBox[] ReadXYZBoxDynArray()
        {
            uint n = ReadVLI();
            return ReadTXYZBoxBuffer(n);
        }
    }
}
