/*
 * Reads binary project files into the preprocessor's shared data model. ReadFile clears the
 * DataCenter collections, opens the file with a FineBinaryReader and picks a path by extension:
 * ".cc2" goes to Read2D, which reads a header and a task object stream and groups its calculation
 * steps into intervals of one static task, while any other extension goes to Read, which finds the
 * preprocessing and mesh blocks through a block table and reads each at its stored offset.
 * FineBinaryReader layers the format's variable-length integers, length-prefixed strings and
 * counted arrays over BinaryReader, and the point, rectangle and box classes read themselves from
 * it. The static FineHeader and fineDataFileHeaderOld fields are shared across calls and
 * overwritten by each read. The loaded data ends up in DataCenter.Instance, and the TreeItem
 * returned holds only a header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using zlib;

namespace WelmeTec
{
    partial class Program
    {
        /// <summary>
        /// Plain display-tree node: a header object plus child objects, filled by GetTreeViewValue
        /// and the GetTreeItem methods.
        /// </summary>
        public class TreeItem
        {
            public TreeItem()
            {
                // Items is created here and has a private setter, so it is never null and callers
                // add to it rather than replace it.
                this.Items = new List<Object>();
            }

            public Object Header { set; get; }

            public List<Object> Items { get; private set; }
        }       
        /// <summary>
        /// Extends BinaryReader, which reads little-endian, with readers for this format's
        /// encodings; the count-checked methods compare against BaseStream.Length and Position, so
        /// the stream must support both.
        /// </summary>
        public class FineBinaryReader : BinaryReader
        {
            public FineBinaryReader(FileStream fs) : base(fs)
            {
            }

            public FineBinaryReader(MemoryStream ms) : base(ms)
            {
            }

            /// <summary>
            /// The top two bits of the first byte tell how many more bytes follow (0 to 3), and its
            /// low six bits become the most significant bits, with the following bytes appended
            /// high to low. For example, bytes 0x41 0x02 have tag 0x40, so the result is (0x01
            /// &lt;&lt; 8) | 0x02 = 258; a single byte 0x05 gives 5. The largest value is 2^30 - 1.
            /// </summary>
            public uint ReadVLI()
            {
                uint _r;

                byte _b = this.ReadByte();
                switch (_b & 0xC0)
                {
                    case 0x00: _r = (uint)(_b & 0x3F); break;
                    case 0x40: _r = (((uint)(_b & 0x3F)) << 8) | this.ReadByte(); break;
                    case 0x80: _r = (((uint)(_b & 0x3F)) << 16) | (((uint)this.ReadByte()) << 8) | this.ReadByte(); break;
                    case 0xC0: _r = (((uint)(_b & 0x3F)) << 24) | (((uint)this.ReadByte()) << 16) | (((uint)this.ReadByte()) << 8) | this.ReadByte(); break;
                    default: _r = 0; break;
                }
                return _r;
            }

            /// <summary>
            /// Consumes two bytes, unlike BinaryReader.ReadBoolean, which reads one; any nonzero
            /// 16-bit value is true.
            /// </summary>
            public bool ReadWordBool()
            {
                return (this.ReadInt16() != 0);
            }

            /// <summary>
            /// Stops a corrupt count from allocating a huge array: throws EndOfStreamException when
            /// the count is negative or count times item size exceeds the bytes left. An item size
            /// below 1 counts as 1, so 10 items of 24 bytes need 240 bytes remaining.
            /// </summary>
            private void CheckRemaining(long count, long itemSize)
            {
                if (count < 0 || count * Math.Max(itemSize, 1) > this.BaseStream.Length - this.BaseStream.Position)
                {
                    throw new EndOfStreamException();
                }
            }

            /// <summary>
            /// One length byte (0 to 255), then that many bytes decoded with Windows code page
            /// 1250.
            /// </summary>
            public string ReadString()
            {
                byte length = this.ReadByte();
                byte[] buf = this.ReadBytes(length);
                return Encoding.GetEncoding(1250).GetString(buf);
            }

            public string ReadLongString()
            {
                // The 32-bit length is signed; a negative value is rejected by CheckRemaining
                // before ReadBytes sees it.
                int length = this.ReadInt32();
                this.CheckRemaining(length, 1);
                byte[] buf = this.ReadBytes(length);
                return Encoding.GetEncoding(1250).GetString(buf);
            }

            public string ReadWideString()
            {
                // The count is in UTF-16 code units, so the byte length is twice the count, and
                // code page 1200 decodes UTF-16 little-endian; a count of 3 reads 6 bytes.
                int count = this.ReadInt32();
                this.CheckRemaining(count, 2);
                int length = count * 2;
                byte[] buf = this.ReadBytes(length);
                return Encoding.GetEncoding(1200).GetString(buf);
            }

            /// <summary>
            /// Reads Length items of ItemSize bytes each into ints. An item longer than four bytes
            /// keeps only its first four, the low bytes in little-endian order. With ItemSize 2,
            /// bytes FF FF become FF FF 00 00 and give 65535, not -1.
            /// </summary>
            public int[] ReadInt32Buffer(uint Length, byte ItemSize = 4)
            {
                this.CheckRemaining(Length, ItemSize);
                int[] result = new int[(int)Length];
                byte[] buf = new byte[(int)ItemSize];
                for (int i = 0; i < Length; i++)
                {
                    buf = this.ReadBytes((int)ItemSize);
                    Array.Resize(ref buf, Math.Max(buf.Length, 4));
                    result[i] = BitConverter.ToInt32(buf, 0);
                }
                return result;
            }

            public int[] ReadIntegerDynArray()
            {
                // A size below 4 is zero-extended to four bytes before BitConverter.ToInt32,
                // which needs at least four bytes starting at index 0.
                byte _el = this.ReadByte();// element size in bytes - default is 4 bytes
                // The layout is one element-size byte, then the VLI count, then the items.
                uint _l = this.ReadVLI();
                return this.ReadInt32Buffer(_l, _el);
            }

            /// <summary>
            /// Same as ReadIntegerDynArray but with no size byte in front, so every item is four
            /// bytes.
            /// </summary>
            public int[] ReadLongintDynArray()
            {
                uint _l = this.ReadVLI();
                return this.ReadInt32Buffer(_l);
            }
            public double[] ReadDoubleBuffer(uint Length, byte ItemSize = 8)
            {
                this.CheckRemaining(Length, ItemSize);
                double[] result = new double[(int)Length];
                byte[] buf = new byte[(int)ItemSize];
                for (int i = 0; i < Length; i++)
                {
                    buf = this.ReadBytes((int)ItemSize);
                    result[i] = BitConverter.ToDouble(buf, 0);
                }
                return result;
            }

            /// <summary>
            /// A VLI count followed by that many eight-byte doubles.
            /// </summary>
            public double[] ReadDoubleDynArray()
            {
                uint _l = this.ReadVLI();
                return this.ReadDoubleBuffer(_l);
            }

            /// <summary>
            /// Each point takes 24 bytes, the three doubles TXYZPt.Read consumes, which is the size
            /// CheckRemaining is given.
            /// </summary>
            public TXYZPt[] ReadTXYZPtBuffer(uint Length)
            {
                this.CheckRemaining(Length, 24);
                TXYZPt[] result = new TXYZPt[(int)Length];
                for (int i = 0; i < Length; i++)
                {
                    result[i] = new TXYZPt();
                    result[i].Read(this);
                }
                return result;
            }

            public TXYZPt[] ReadXYZPtDynArray()
            {
                // One leading byte is consumed and ignored before the VLI count; points are still
                // read as 24 bytes each.
                this.ReadByte();
                uint _l = this.ReadVLI();
                return this.ReadTXYZPtBuffer(_l);
            }

            /// <summary>
            /// An outer VLI count of rows, each row being one ReadXYZPtDynArray with its own
            /// ignored byte and count.
            /// </summary>
            public TXYZPt[][] ReadXYZPtDynArray2D()
            {
                uint _l = this.ReadVLI();
                // Two bytes is the least one row can occupy (the ignored byte plus a one-byte VLI
                // of zero), so this bounds the outer count before allocation.
                this.CheckRemaining(_l, 2);
                TXYZPt[][] result = new TXYZPt[(int)_l][];
                for (int i = 0; i < _l; i++)
                {
                    result[i] = this.ReadXYZPtDynArray();
                }
                return result;
            }

            /// <summary>
            /// Each box takes 48 bytes, the six doubles TXYZBox.Read consumes.
            /// </summary>
            public TXYZBox[] ReadTXYZBoxBuffer(uint Length)
            {
                this.CheckRemaining(Length, 48);
                TXYZBox[] result = new TXYZBox[(int)Length];
                for (int i = 0; i < Length; i++)
                {
                    result[i] = new TXYZBox();
                    result[i].Read(this);
                }
                return result;
            }

            /// <summary>
            /// A VLI count then the boxes, with no leading byte, unlike ReadXYZPtDynArray.
            /// </summary>
            public TXYZBox[] ReadXYZBoxDynArray()
            {
                uint _l = this.ReadVLI();
                return this.ReadTXYZBoxBuffer(_l);
            }
        }
        /// <summary>
        /// Two-dimensional point read as two consecutive doubles, 16 bytes.
        /// </summary>
        public class TXYPt
        {
            public double X;
            public double Y;
            public TXYPt(double _X = 0, double _Y = 0, double _Z = 0)
            {
                this.X = _X;
                this.Y = _Y;
            }

            public void Read(FineBinaryReader ar)
            {
                this.X = ar.ReadDouble();
                this.Y = ar.ReadDouble();
            }

            /// <summary>
            /// Builds a node headed "TXYPt" with one child per coordinate, each made by
            /// GetTreeViewValue.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem node = new TreeItem();
                node.Header = "TXYPt";
                node.Items.Add(GetTreeViewValue("X", this.X));
                node.Items.Add(GetTreeViewValue("Y", this.Y));
                return node;
            }

            public override string ToString()
            {
                return "(" + this.X.ToString() + "," +this.Y.ToString() + ")";
            }
        }

        /// <summary>
        /// Rectangle read as four doubles in the order left, top, right, bottom, 32 bytes in all.
        /// </summary>
        public class TXYRect
        {
            double Left;// Zleva
            double Top;//shora
            double Right;//zprava
            double Bottom;//zdola
            public void Read(FineBinaryReader ar)
            {
                Left = ar.ReadDouble();
                Top = ar.ReadDouble();
                Right = ar.ReadDouble();
                Bottom = ar.ReadDouble();
            }
        }

        /// <summary>
        /// Three-dimensional point read as three consecutive doubles; ReadTXYZPtBuffer relies on
        /// this 24-byte size in its bounds check.
        /// </summary>
        public class TXYZPt
        {
            public double X, Y, Z;
            public TXYZPt(double _X = 0, double _Y = 0, double _Z = 0)
            {
                this.X = _X;
                this.Y = _Y;
                this.Z = _Z;
            }

            public void Read(FineBinaryReader ar)
            {
                this.X = ar.ReadDouble();
                this.Y = ar.ReadDouble();
                this.Z = ar.ReadDouble();
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem node = new TreeItem();
                node.Header = "TXYZPt";
                node.Items.Add(GetTreeViewValue("X", this.X));
                node.Items.Add(GetTreeViewValue("Y", this.Y));
                node.Items.Add(GetTreeViewValue("Z", this.Z));
                return node;
            }

            public override string ToString()
            {
                return "(" + this.X.ToString() + "," + this.Y.ToString() + "," +this.Z.ToString() + ")";
            }
        }

        /// <summary>
        /// Reads two corners as stored, then derives per-axis minimum and maximum so Min never
        /// exceeds Max whatever the corner order. For example X1 = 5 and X2 = 2 give MinX = 2 and
        /// MaxX = 5.
        /// </summary>
        public class TXYZBox
        {
            public double X1, Y1, Z1, X2, Y2, Z2;
            public double MinX, MinY, MinZ, MaxX, MaxY, MaxZ;
            private TXYZPt A, B, Min, Max;

            public void Read(FineBinaryReader ar)
            {
                X1 = ar.ReadDouble();
                Y1 = ar.ReadDouble();
                Z1 = ar.ReadDouble();
                X2 = ar.ReadDouble();
                Y2 = ar.ReadDouble();
                Z2 = ar.ReadDouble();
                MinX = Math.Min(X1, X2);
                MinY = Math.Min(Y1, Y2);
                MinZ = Math.Min(Z1, Z2);
                MaxX = Math.Max(X1, X2);
                MaxY = Math.Max(Y1, Y2);
                MaxZ = Math.Max(Z1, Z2);
                // The four point objects are rebuilt from the fields on each Read.
                A = new TXYZPt(X1, Y1, Z1);
                B = new TXYZPt(X2, Y2, Z2);
                Min = new TXYZPt(MinX, MinY, MinZ);
                Max = new TXYZPt(MaxX, MaxY, MaxZ);
            }
        }
        /// <summary>
        /// Block table of the file: a 16-bit version, a 32-bit count, then one entry per block
        /// giving its ident and where it starts.
        /// </summary>
        private class TFineFileInfoBlocks
        {
            private class TFineFileInfoBlock
            {
                /// <summary>
                /// Each entry is 4 + 4 + 8 + 8 = 24 bytes, the per-entry size Read checks against
                /// the bytes left.
                /// </summary>
                public uint Ident;
                public uint Version;
                public Int64 StartPos;
                public Int64 Size;

                public bool Read(FineBinaryReader ar)
                {
                    this.Ident = ar.ReadUInt32();
                    this.Version = ar.ReadUInt32();
                    this.StartPos = ar.ReadInt64();
                    this.Size = ar.ReadInt64();
                    return true;
                }
            }

            short Version;
            int Count;
            TFineFileInfoBlock[] Blocks;
            const int ci_StepMax = 1000000;
            const int ci_StepBase = 10000;
            /// <summary>
            /// Reads the table at an absolute offset without disturbing the caller: the current
            /// position is saved, the stream seeks to offset, and the saved position is restored
            /// after the entries are read.
            /// </summary>
            public bool Read(FineBinaryReader ar, long offset)
            {
                long pos = ar.BaseStream.Position;
                ar.BaseStream.Seek(offset, SeekOrigin.Begin);
                this.Version = ar.ReadInt16();
                this.Count = ar.ReadInt32();
                // A negative count, or more entries than the rest of the stream could hold at 24
                // bytes each, throws EndOfStreamException before the array is allocated.
                if (this.Count < 0 || (long)this.Count * 24 > ar.BaseStream.Length - ar.BaseStream.Position)
                {
                    throw new EndOfStreamException();
                }
                this.Blocks = new TFineFileInfoBlock[this.Count];
                for (int i = 0; i < this.Count; i++)
                {
                    this.Blocks[i] = new TFineFileInfoBlock();
                    this.Blocks[i].Read(ar);
                }
                ar.BaseStream.Seek(pos, SeekOrigin.Begin);
                return true;
            }

            /// <summary>
            /// Values are compared with each entry's Ident by GetBlockPosition and GetBlockLength.
            /// </summary>
            public enum TBlockID
            {
                dbt_TopoMeshData = 1,
                dbt_ResultSettings = 2,
                dbt_Desktop = 3,
                dbt_ProgramVersion = 4,
                dbt_ScaleSettings = 5,
                dbt_PreprocessingData = 10,
                dbt_PreReferences = 11, // B2398: IDs of reference points, defining local coordinate system for different data in preprocessor
                dbt_CommonData = 12,
                dbt_PreprocessingActivity = 13,
                dbt_CcStream = 14,
                dbt_CrossSections = 16, // B2305: stream for cross sections
                dbt_Modules = 18,
                dbt_PreMainDrawSettings = 35,
                dbt_PreWorldDrawSettings = 36,
                dbt_PreActualWorldDrawSettings = 37,
                dbt_PreVisibleLayers = 38,
                dbt_GroupActivity = 0x00000100,
                dbt_GlobalActivity = 0x00000101, // B2816
                dbt_GraphSettings = 0x00000102,
                dbt_RunScalarTable = 0x00000301,   // Scalar table
                dbt_RunSettings = 0x00000302, // B2396
                dbt_PostGraphSettings = 0x00000401,   // B2816: post-processing result graph settings
                /// <summary>
                /// 0x002710 is 10000, equal to ci_StepBase, and each later base is ci_StepMax above
                /// the one before, for example 1010000 = 10000 + 1000000.
                /// </summary>
                dbt_InpBase = 0x002710,
                dbt_OutBase = 1010000,
                dbt_MsgBase = 2010000,
                dbt_ErrBase = 3010000,
                dbt_ResBase = 4010000,
                dbt_RtBase = 5010000,
                dbt_CCStepBase = 6010000,
                dbt_StepActBase = 7010000,
                dbt_TextOutputBase = 8010000,
                dbt_ProgressBase = 9010000,
                dbt_StepResultBase = 10010000,
            };

            /// <summary>
            /// Linear search of the table; the first entry with a matching Ident wins, and -1 means
            /// the block is absent.
            /// </summary>
            public long GetBlockPosition(TBlockID blockID)
            {
                // Casting through int to uint lets the enum compare with the unsigned Ident; all
                // enum values are positive, so the value is unchanged.
                uint blid = (uint)(int)blockID;
                for (int i = 0; i < this.Count; i++)
                {
                    if (this.Blocks[i].Ident == blid)
                    {
                        return this.Blocks[i].StartPos;
                    }
                }
                return -1;
            }

            /// <summary>
            /// The length is the distance from this entry's StartPos to the next entry's StartPos,
            /// not the stored Size, so it assumes entries are in file order. Starts of 100 and 350
            /// give 250. The last entry and an absent block both give -1.
            /// </summary>
            public int GetBlockLength(TBlockID blockID)
            {
                uint blid = (uint)(int)blockID;
                for (int i = 0; i < this.Count; i++)
                {
                    if (this.Blocks[i].Ident == blid)
                    {
                        Int32 length = -1;
                        if (i + 1 < this.Count) length = (Int32)(this.Blocks[i + 1].StartPos - this.Blocks[i].StartPos);
                        return length;
                    }
                }
                return -1;
            }
        }
        /// <summary>
        /// Fixed header layout: 28 characters, four 32-bit unsigned values, then a wide string only
        /// when HeaderVersion is above zero.
        /// </summary>
        private class TFineHeader
        {
            public bool Read(FineBinaryReader ar)
            {
                // ReadChars decodes with the reader's encoding, UTF-8 by BinaryReader default, so
                // exactly 28 bytes are consumed only when all characters are single-byte.
                this.Description = new string(ar.ReadChars(28));
                this.HeaderVersion = ar.ReadUInt32();
                this.ProgramIdent = ar.ReadUInt32();
                this.FileVersion = ar.ReadUInt32();
                this.CRC = ar.ReadUInt32();
                // A header version of 0 ends the header after the CRC value.
                if (this.HeaderVersion > 0)
                {
                    this.VersionID = ar.ReadWideString();
                }
                return true;
            }

            protected string Description;   // original ASCII identification
            protected uint HeaderVersion;   // version of fine header record - load compatibility
            protected uint ProgramIdent;    // fine program identifier - own compatibility check
            protected uint FileVersion;     // Fine file name. Name of this file version control
            protected uint CRC;             // Cyclic redundancy code - integrity of file check
            protected string VersionID;     // nova verze; verze FINu v podobe niceho jako 09.03.20_F01.2014a_P10
        }
        /// <summary>
        /// Error list layout: a 32-bit version, a 32-bit count, then per error a kind, a
        /// wide-string description and a TGUID record.
        /// </summary>
        private class TFineErrorList
        {
            private class TFineError
            {
                /// <summary>
                /// Reads one TGUID record and reports whether it compares equal to a fixed value.
                /// </summary>
                private bool ILoad(FineBinaryReader ar)
                {
                    TGUID _guid = new TGUID("");
                    _guid.Read(ar);
                    TGUID _empty = new TGUID("00000000-0000-0000-0000-000000000000");
                    if (_guid == _empty) return true;
                    return false;
                }

                private Int32 Kind;
                private string Description;

                /// <summary>
                /// Field order in the stream is Kind, then the description, then the TGUID record
                /// read by ILoad.
                /// </summary>
                public bool Read(FineBinaryReader ar)
                {
                    this.Kind = ar.ReadInt32();
                    this.Description = ar.ReadWideString();
                    this.ILoad(ar);
                    return true;
                }

            }

            public uint Version;
            private int count;
            private TFineError[] FErrorList;

            /// <summary>
            /// A count of zero or below reads nothing more and leaves FErrorList null.
            /// </summary>
            public virtual bool Read(FineBinaryReader ar)
            {
                this.Version = ar.ReadUInt32();
                this.count = ar.ReadInt32();
                if (this.count > 0)
                {
                    // Eight bytes is the least one error can take (the Kind plus the wide-string
                    // count of an empty description), so this bounds the count before allocation.
                    if ((long)this.count * 8 > ar.BaseStream.Length - ar.BaseStream.Position)
                    {
                        throw new EndOfStreamException();
                    }
                    this.FErrorList = new TFineError[this.count];
                    for (int i = 0; i < this.count; i++)
                    {
                        this.FErrorList[i] = new TFineError();
                        this.FErrorList[i].Read(ar);
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Base object whose Read consumes only a 32-bit version; it is virtual so derived types
        /// can read more.
        /// </summary>
        private class TFineObject
        {
            public uint Version;
            public virtual bool Read(FineBinaryReader ar)
            {
                this.Version = ar.ReadUInt32();
                return true;
            }
        }

        private partial class TATData : TFineObject
        {
            // verze 10:71 - B2292: upraveno o ukladani verzi modulu
            public uint Version;
            // SizeOf(TATData) : 38 + Ch_Popis.Length + Ch_Poznamka.Length + ... streamy
            protected bool OldLoadSystem;
            protected uint lsize;           // data heap size               !!
            protected string ch_popis;     // structure popis
            protected string ch_poznamka;  // structure note
            protected uint ch_pocetvrstevvyztuze;// poradove cislo revize modelu
            private TATTypUlohy ch_typulohy;                // 4bytes
            private TATSystemJednotek ch_systemjednotek; // 4bytes
            protected Int32 ch_delkades;
            private TATStatus st_status;
            private TFineObjectStream tp_stycniky;      // streamed       
            private TFineObjectStream tp_linie;         // streamed 
            public TFineObjectStream tp_makroprvky;      // streamed 
            private TFineObjectStream tp_otvory;        // streamed 
            public TFineObjectStream tp_vyztuze;      // streamed 
            private TFineObjectStream tp_trhliny;       // streamed 
            private TFineObjectStream list;             // streamed 
            private TFineObjectStream ch_materialy;     // streamed    
            private TFineObjectStream pr_stycnik;       // streamed 
            private TFineObjectStream pr_linie;         // streamed 
            private TFineObjectStream pr_makroprvek;    // streamed 
            private TFineObjectStream pr_prutovavyztuz;     // streamed 
            private TFineObjectStream pr_trhlina;       // streamed   
            private TFineObjectStream vyp_parametry;    // streamed                            
            //4  etapa
            private bool pr_stycnik_zadan, pr_linie_zadan, pr_makroprvek_zadan, pr_prutovavyztuz_zadan;
            private TFineObjectStream zat_stavy;        // streamed
            private Int32 zat_aktzs;
            private TXYPt[] so_uzly_prim;
            private int[] so_uzly_index;         // 0...NodeCount-1
            private int[] so_uzly_first;         // 0...NodeOwnerCount-1
            private int[] so_uzly_primfirst;   // 0...NodeCount-1
            private int[] so_uzly_count;         // 0...NodeOwnerCount-1

            public TFineObjectStream vyp_kroky;        // streamed
            private Int32 so_lastgroupnr;
            private TFineErrorList fineErrorList;
            private int[] so_group_first;       // Objem den + 1
            private int[] so_group_count;       // Objem den + 1
            private Int32 so_lastgeomnr;
            private Int32[] so_geom_first;      // Objem den + 1
            private Int32[] so_geom_count;      // Objem den + 1
            private TFineObjectStream vyp_monitory;
            private int[] vys_master;

            // zadani dynamickych vstupu pro nove CC s ims modelem
            private TFineObjectStream FVstupy;
            private TFineObjectStream FVystupy;
            private TFineObjectStream vyp_rezy;
            private TFineObjectStream vyp_mnq;
            /// <summary>
            /// Reads a TGUID record; only when it matches the fixed tag is a TFineErrorList read
            /// right after it and its result returned. Otherwise the record is still consumed,
            /// false is returned and fineErrorList stays unset.
            /// </summary>
            private bool ILoad(FineBinaryReader ar)
            {
                TGUID _guid = new TGUID("");
                _guid.Read(ar);
                TGUID _empty = new TGUID("28E19803-E6A7-11D2-A3D0-00104BE4A3F1");
                if (_guid == _empty)
                {
                    this.fineErrorList = new TFineErrorList();
                    return this.fineErrorList.Read(ar);
                }
                return false;
            }
        }

        /// <summary>
        /// Static, so each file read replaces the previous header objects.
        /// </summary>
        static TFineHeader FineHeader;
        static TFineDataFileHeaderOld fineDataFileHeaderOld;

        /// <summary>
        /// Makes a node with the given header and one child whose header is value.ToString(); value
        /// must not be null, since ToString is called on it.
        /// </summary>
        public static TreeItem GetTreeViewValue(String header, object value)
        {
            TreeItem node = new TreeItem { Header = header };
            int i_value = 0;
            int.TryParse(value.ToString(), out i_value);
            node.Items.Add(new TreeItem { Header = value.ToString() });
            return node;
        }

        /// <summary>
        /// Maps the flag to the visibility strings "normal" or "hide" and forwards to the string
        /// overload.
        /// </summary>
        public static bool SetValue(Material material, String type, object value, bool visibility = true, bool deserializing = true)
        {
            return SetValue(material, type, value, visibility ? "normal" : "hide", deserializing);
        }

        public static bool SetValue(Material material, String type, object value, string visibility, bool deserializing)
        {
            double d_value = 0;
            // A value whose text parses as a double equal to NaN is refused, and the parameter is
            // left unchanged; text that is not numeric passes through to SetValue.
            if (double.TryParse(value.ToString(), out d_value) && double.IsNaN(d_value))
            {
                return false;
            }
            TemplateParameter<Material> parameter = material.Parameters[type];
            parameter.SetValue(value);
            parameter.SetVisibility(visibility);

            return true;
        }

        /// <summary>
        /// FileMode.Create replaces any existing file. Any exception, including a null array, is
        /// caught, printed to the console and reported as false.
        /// </summary>
        public static bool ByteArrayToFile(string fileName, byte[] byteArray)
        {
            try
            {
                using (var fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    fs.Write(byteArray, 0, byteArray.Length);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception caught in process: {0}", ex);
                return false;
            }
        }

        /// <summary>
        /// Reads the file header, then the task object stream, registers its macro elements and bar
        /// reinforcements, and turns the calculation steps into intervals of one AmTaskStatic added
        /// to DataCenter.
        /// </summary>
        private static bool Read2D(FineBinaryReader ar, string inputFilename)
        {
            FineHeader = new TFineHeader();
            FineHeader.Read(ar);
            TFineObjectStream task = new TFineObjectStream();
            task.Read(ar, true);
            // Each macro element and each reinforcement item is registered through its Add, in
            // collection order, before the steps are read.
            for (int i = 0; i < task.ATData.tp_makroprvky.PDCollection.FCount; i++)
            {
                task.ATData.tp_makroprvky.PDCollection.FItems[i].ATMakroprvek.Add();
            }
            for (int i = 0; i < task.ATData.tp_vyztuze.PDCollection.FCount; i++)
            {
                task.ATData.tp_vyztuze.PDCollection.FItems[i].ATPrutovaVyztuz.Add();
            }
            AmTaskStatic amTaskStatic = new AmTaskStatic();
            amTaskStatic.Description = "Static task";
            bool isNextDifferent = false;
            // numberOfISteps counts the steps merged into the interval being built, and interval
            // is the next interval number, starting at 1.
            int numberOfISteps = 1;
            int interval = 1;
            TFineObjectStream[] steps = task.ATData.vyp_kroky.PDCollection.FItems;
            int stepCount = (int)task.ATData.vyp_kroky.PDCollection.FCount;
            // A step merges with the next one when the load-case lists match by CompareA2Load and
            // the parameter index and coefficient are equal; an interval is emitted at the last
            // step of each run, using that step's data. With steps A, A, B: step 0 emits nothing
            // and the count becomes 2, step 1 emits interval 1 with 2 steps, and step 2 emits
            // interval 2 with 1 step.
            for (int s = 0; s < stepCount; s++)
            {
                TATVypKrok current = steps[s].ATVypKrok;
                TLongintList loadCaseIndexes = current.ch_zatstavy.LongintList;
                if (s + 1 < stepCount)
                {
                    TATVypKrok next = steps[s + 1].ATVypKrok;
                    isNextDifferent = !current.CompareA2Load(next.ch_zatstavy.LongintList);
                    isNextDifferent |= current.vy_parametry != next.vy_parametry;
                    isNextDifferent |= current.ch_koeficient != next.ch_koeficient;
                }
                else
                {
                    // The final step always closes an interval, so no trailing steps are left out.
                    isNextDifferent = true;
                }

                if (isNextDifferent)
                {
                    AmInterval int1 = new AmInterval(amTaskStatic, interval++);
                    int1.NumberOfSteps = numberOfISteps;
                    int1.SavingMode = AtenaStudio.Preprocessor.Settings.SavingMode.CONSIDERED;
                    for (int i = 0; i < loadCaseIndexes.FCount; i++)
                    {
                        // The step stores positions in DataCenter.Instance.AmLoadCases, so that
                        // collection must already be filled in the file's order; ElementAt throws
                        // when a position is out of range.
                        AmLoadCase amLoadCase2 = DataCenter.Instance.AmLoadCases.ElementAt(loadCaseIndexes.FItems[i]);
                        int1.IntervalLoadCases.Add(new AmIntervalLoadCase(int1, amLoadCase2));
                    }


                    // Every load case of type GRAVITY is added to each interval in addition to the
                    // step's own load cases.
                    foreach (AmLoadCase item in DataCenter.Instance.AmLoadCases.Where(p => p.LoadType == LoadType.GRAVITY))
                    {
                        int1.IntervalLoadCases.Add(new AmIntervalLoadCase(int1, item));
                    }

                    // vy_parametry is a position in DataCenter.Instance.AmParameters.
                    AmParameters parameters = DataCenter.Instance.AmParameters.ElementAt(current.vy_parametry);
                    int1.SetParameters(parameters);
                    // The step coefficient is scaled by the number of merged steps, so 0.1 over 5
                    // steps gives 0.5.
                    int1.IntervalMultiplier = current.ch_koeficient * numberOfISteps;
                    amTaskStatic.Intervals.Add(int1);
                    // Reset to 0 because the increment just below raises it to 1 for the next run.
                    numberOfISteps = 0;
                }
                numberOfISteps += 1;
            }           
            DataCenter.Instance.AmTasks.Add(amTaskStatic);

            return true;
        }
        /// <summary>
        /// Reads the header and block table through TFineDataFileHeaderOld, then reads the
        /// preprocessing-data block and the mesh block, each after seeking to its stored start
        /// position.
        /// </summary>
        public static TreeItem Read(FineBinaryReader ar, string inputFilename, bool advanced = false)
        {
            fineDataFileHeaderOld = new TFineDataFileHeaderOld(ar);

            TreeItem result = new TreeItem();
            result.Header = "TFineDataFile";

            long position = -1;
            int num = -1;
            position = fineDataFileHeaderOld.Blocks.GetBlockPosition(TFineFileInfoBlocks.TBlockID.dbt_PreprocessingData);
            num = fineDataFileHeaderOld.Blocks.GetBlockLength(TFineFileInfoBlocks.TBlockID.dbt_PreprocessingData);
            string text = "Loading PreprocessingData ... ";
            // The progress range runs from the block's start to start plus its length from
            // GetBlockLength.
            ProgressReporter.StartNumericCustom((int)position, (int)position + num, text);
            TA3LoadData load = null;
            // An absent block is skipped, and the stream is not moved.
            if (position != -1)
            {
                ar.BaseStream.Seek(position, SeekOrigin.Begin);
                load = new TA3LoadData();
                load.Read(ar);
            }
            // Progress is set to wherever reading stopped, shown both as text and as a value.
            ProgressReporter.Text(ar.BaseStream.Position.ToString());
            ProgressReporter.Value((int)ar.BaseStream.Position);
            ProgressReporter.Update();
            ProgressReporter.Update();

            position = fineDataFileHeaderOld.Blocks.GetBlockPosition(TFineFileInfoBlocks.TBlockID.dbt_TopoMeshData);
            num = fineDataFileHeaderOld.Blocks.GetBlockLength(TFineFileInfoBlocks.TBlockID.dbt_TopoMeshData);
            text = "Loading TopoMeshData ... ";
            T3DA3MeshData mesh = null;
            ProgressReporter.StartNumericCustom((int)position, (int)position + num, text);
            if (position != -1)
            {
                ar.BaseStream.Seek(position, SeekOrigin.Begin);
                mesh = new T3DA3MeshData();
                mesh.Read(ar);
            }
            ProgressReporter.Text(ar.BaseStream.Position.ToString());
            ProgressReporter.Value((int)ar.BaseStream.Position);
            ProgressReporter.Update();
            ProgressReporter.Update();
            // mesh and load stay null when their block is missing, and are then skipped. The
            // mesh is added before the load data.
            if (mesh != null) mesh.Add();
            if (load != null) load.Add();
            return result;
        }

        /// <summary>
        /// Empties every DataCenter collection a load fills, so a new file does not mix with
        /// earlier data; ReadFile calls it first.
        /// </summary>
        private static void initClear()
        {
            DataCenter.Instance.GmPoints.Clear();
            DataCenter.Instance.GmCurves.Clear();
            DataCenter.Instance.GmSurfaces.Clear();
            DataCenter.Instance.GmSolids.Clear();
            DataCenter.Instance.ElementTypes.Clear();
            DataCenter.Instance.Materials.Clear();
            DataCenter.Instance.AmFunctions.Clear();
            DataCenter.Instance.AmConditions.Clear();
            DataCenter.Instance.AmLoadCases.Clear();
            DataCenter.Instance.AmMonitors.Clear();
            DataCenter.Instance.AmParameters.Clear();
            DataCenter.Instance.AmTasks.Clear();
        }

        public static TreeItem ReadFile(string inputFilename, bool advanced)
        {
            initClear();
            // Analysis type is set to ADVANCED before any reading, for both 2D and 3D files.
            ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.ADVANCED;

            FileStream fs = new FileStream(inputFilename, FileMode.Open);
            Int64 size = fs.Length;
            FineBinaryReader ar = new FineBinaryReader(fs);
            TreeItem result;
            // The extension comparison is case-sensitive, so only a lowercase ".cc2" takes the 2D
            // path.
            if (Path.GetExtension(inputFilename) == ".cc2")
            {
                // Deserializing is true only around the SpaceType assignment and reset right after
                // it.
                ActiveState.Deserializing = true;
                ProjectSettings.Instance.SpaceType = AtenaStudio.Preprocessor.Settings.SpaceType.SPACE2D;
                ActiveState.Deserializing = false;
                // The 2D path returns an empty node; its data goes into DataCenter through Read2D.
                result = new TreeItem();
                Read2D(ar, inputFilename);
            }
            else
            {
                ActiveState.Deserializing = true;
                ProjectSettings.Instance.SpaceType = AtenaStudio.Preprocessor.Settings.SpaceType.SPACE3D;
                ActiveState.Deserializing = false;
                result = Read(ar, inputFilename, advanced);
            }
            fs.Close();
            return result;
        }
    }
}
