/*
 * Reads binary records from a data file through FineBinaryReader and presents them as debug text
 * and tree items. The header class reads fixed fields and an optional length-prefixed block, then
 * passes its stored offset to its block table. TGUID holds a 16-byte identifier that is either
 * read from the stream or parsed from hyphenated hex text; it compares by value and maps to a
 * material type. TBsObject is the base record: a sign, a version and, from version 2 on, an
 * optional instance identifier, with progress reported as the stream advances. TBsFastObject fills
 * either objects or integer references at given indexes, and TBsFastObjectList holds typed arrays
 * and a two-dimensional load grid that its Add walks with a load case id.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary.Math;

using System;
using System.ComponentModel;
using System.Security;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Windows.Controls;
using static WelmeTec.Program;
using static WelmeTec.Program.TBsObject;


namespace WelmeTec
{
    partial class Program
    {
        #region Structures

        /// <summary>
        /// File header whose fields are read in one fixed order. That order must match the byte
        /// layout, because each read advances the stream.
        /// </summary>
        class TFineDataFileHeaderOld
        {
            protected ulong CRC;
            protected string Description;
            protected uint HeaderVersion;
            protected uint ProgramIdent;
            protected uint FileVersion;
            /// <summary>
            /// Position that Read hands to Blocks.Read as a long once the header fields have been
            /// consumed.
            /// </summary>
            protected ulong OffsetInfo;
            /// <summary>
            /// Filled only when HeaderVersion is above zero; for version 0 it stays null.
            /// </summary>
            protected byte[] FineDataFileProgramDataInfo;

            /// <summary>
            /// Globálna hlavička srdcového súboru.
            /// </summary>
            public TFineFileInfoBlocks Blocks;

            /// <summary>
            /// Blocks is created before Read runs, because Read fills it in place. Parsing happens
            /// during construction, so the reader must already be positioned at the header.
            /// </summary>
            public TFineDataFileHeaderOld(FineBinaryReader ar)
            {
                Blocks = new TFineFileInfoBlocks();

                Read(ar: ar);
            }

            /// <summary>
            /// Returns false only when a nonzero HeaderVersion is followed by a zero length. In
            /// that case Blocks is left unread. Otherwise it returns true after Blocks has been
            /// read.
            /// </summary>
            public bool Read(FineBinaryReader ar)
            {
                CRC = ar.ReadUInt64();
                // Description always takes exactly 28 characters from the stream, including any
                // padding, so the fields after it line up.
                Description = new string(ar.ReadChars(28));
                HeaderVersion = ar.ReadUInt32();
                ProgramIdent = ar.ReadUInt32();
                FileVersion = ar.ReadUInt32();
                OffsetInfo = ar.ReadUInt64();

                // Header version 0 has no length-prefixed block, so the next read for that version
                // is Blocks at OffsetInfo.
                if (HeaderVersion > 0)
                {
                    uint FineLength = ar.ReadUInt32();

                    if (FineLength < 1)
                    {
                        return false;
                    }

                    // The uint length is cast to int. The block is read as raw bytes and kept
                    // without interpretation.
                    FineDataFileProgramDataInfo = ar.ReadBytes((int)FineLength);
                }

                // Runs last, so the block table can use the offset gathered above.
                Blocks.Read(ar, (long)OffsetInfo);

                return true;
            }

            /// <summary>
            /// Without advanced, the method returns an empty TreeItem rather than null, unlike
            /// TGUID and TBsObject. Callers can therefore add its result directly.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                if (advanced)
                {
                    return new TreeItem()
                    {
                        Header = "TFineDataFileHeaderOld",
                        Items =
                        {
                            GetTreeViewValue("CRC (kontrolni soucet souboru)", CRC),
                            GetTreeViewValue("Description (identifikacni text o pevne delce)", Description),
                            GetTreeViewValue("HeaderVersion (verze hlavicky)", HeaderVersion),
                            GetTreeViewValue("ProgramIdent (identifikator dat - vztah k programu)", ProgramIdent),
                            GetTreeViewValue("FileVersion (globalni verze souboru)", FileVersion),
                            GetTreeViewValue("OffsetInfo (pozice, kde jsou zapsana obsluzna data)", OffsetInfo),
                        }
                    };
                }

                // Simple view: an item with no header and no children.
                return new TreeItem();
            }

            public override string ToString()
            {
                string Text = "TFineDataFileHeaderOld :\n" +

                              "CRC = " + CRC.ToString() + "  // Crc soucet souboru\n" +
                              "Description = " + Description + "  // identifikacni text o pevne delce\n" +
                              "HeaderVersion = " + HeaderVersion.ToString() + "  // verze hlavicky\n" +
                              "ProgramIdent = " + ProgramIdent.ToString() + "  // identifikator dat - vztah k programu\n" +
                              "FileVersion = " + FileVersion.ToString() + "  // globalni verze souboru\n" +
                              "OffsetInfo = " + OffsetInfo.ToString() + "  // pozice, kde jsou zapsana obsluzna data\n";
                return Text;
            }
        }

        /// <summary>
        /// 16-byte identifier split into a 4-byte D1, two 2-byte parts D2 and D3, and an 8-byte D4.
        /// Equality, hashing and the material lookup all use these four parts.
        /// </summary>
        public class TGUID
        {
            protected uint D1;
            protected ushort D2;
            protected ushort D3;
            protected byte[] D4;

            /// <summary>
            /// With the default empty string, Read returns false and every part stays at its
            /// default, so D4 is null until Read(ar) or a parse fills it.
            /// </summary>
            public TGUID(string GUID = "")
            {
                Read(GUID: GUID);
            }

            /// <summary>
            /// Stream form: 4 + 2 + 2 + 8 = 16 bytes, read in that order. D4 is replaced by a fresh
            /// 8-byte array each time.
            /// </summary>
            public void Read(FineBinaryReader ar)
            {
                D1 = ar.ReadUInt32();
                D2 = ar.ReadUInt16();
                D3 = ar.ReadUInt16();
                D4 = ar.ReadBytes(8);
            }

            /// <summary>
            /// Parses five hyphen-separated hex groups. For example,
            /// "00000001-0002-0003-0405-060708090A0B" gives D1 = 1, D2 = 2, D3 = 3 and D4 = 4, 5,
            /// 6, 7, 8, 9, 10, 11.
            /// </summary>
            public bool Read(string GUID = "")
            {
                // An empty string leaves the current parts untouched and reports false.
                if (GUID == "")
                    return false;

                // Text with fewer than five groups, or with non-hex characters, makes the indexing
                // or Convert calls below throw.
                var RozGUID = GUID.Split(new char[] { '-' });

                D1 = Convert.ToUInt32(value: RozGUID[0], fromBase: 16);
                D2 = Convert.ToUInt16(value: RozGUID[1], fromBase: 16);
                D3 = Convert.ToUInt16(value: RozGUID[2], fromBase: 16);

                // An existing D4 array is reused and overwritten, so only the first parse
                // allocates it.
                if (D4 == null)
                    D4 = new byte[8] { 0, 0, 0, 0, 0, 0, 0, 0 };

                // The fourth group gives D4 bytes 0 and 1, two hex digits each.
                D4[0] = Convert.ToByte(value: RozGUID[3].Substring(0, 2), fromBase: 16);
                D4[1] = Convert.ToByte(value: RozGUID[3].Substring(2, 2), fromBase: 16);
                // The fifth group's twelve hex digits give D4 bytes 2 to 7.
                D4[2] = Convert.ToByte(value: RozGUID[4].Substring(0, 2), fromBase: 16);
                D4[3] = Convert.ToByte(value: RozGUID[4].Substring(2, 2), fromBase: 16);
                D4[4] = Convert.ToByte(value: RozGUID[4].Substring(4, 2), fromBase: 16);
                D4[5] = Convert.ToByte(value: RozGUID[4].Substring(6, 2), fromBase: 16);
                D4[6] = Convert.ToByte(value: RozGUID[4].Substring(8, 2), fromBase: 16);
                D4[7] = Convert.ToByte(value: RozGUID[4].Substring(10, 2), fromBase: 16);

                return true;
            }

            /// <summary>
            /// Value comparison. Any side with a null or short D4 compares unequal, even to itself,
            /// so an identifier that was never read or parsed matches nothing.
            /// </summary>
            public static bool operator ==(TGUID A, TGUID B)
            {
                if (A.D4 == null || B.D4 == null) return false;
                if (A.D4.Length < 8 || B.D4.Length < 8) return false;
                if (A.D1 != B.D1) return false;
                if (A.D2 != B.D2) return false;
                if (A.D3 != B.D3) return false;

                // The loop runs over all of A's D4 bytes; both arrays are already known to hold at
                // least 8.
                for (int i = 0; i < A.D4.Length; i++)
                {
                    if (A.D4[i] != B.D4[i])
                        return false;
                }

                return true;
            }

            /// <summary>
            /// Defined as the plain negation of ==, so two unfilled identifiers are also reported
            /// as different.
            /// </summary>
            public static bool operator !=(TGUID A, TGUID B)
            {
                return !(A == B);
            }

            /// <summary>
            /// Same reference counts as equal before the value check, so an unfilled identifier
            /// still equals itself here.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                if (ReferenceEquals(objA: this, objB: obj))
                    return true;

                // Requires the exact same runtime type, so an instance of a derived class never
                // equals a plain TGUID.
                if (obj.GetType() != this.GetType())
                    return false;

                return this == (TGUID)obj;
            }

            /// <summary>
            /// Combines the parts by multiplying by 41 and XOR-ing. unchecked lets the products
            /// wrap around instead of throwing. Example: D1 = 1, D2 = 0, D3 = 0 and null D4 give 1,
            /// then 41, then 1681.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    var result = D1.GetHashCode();
                    result = (result * 41) ^ D2.GetHashCode();
                    result = (result * 41) ^ D3.GetHashCode();
                    // D4 contributes its contents, so equal GUIDs held in different arrays hash
                    // alike; a missing D4 contributes nothing.
                    if (D4 != null)
                        foreach (var b in D4)
                            result = (result * 41) ^ b.GetHashCode();
                    return result;
                }
            }

            /// <summary>
            /// Checks this identifier against a fixed sequence of known identifiers and returns the
            /// first matching material type. Each call builds the comparison identifiers anew by
            /// parsing their text.
            /// </summary>
            public TATMaterialType GetMaterialType()
            {
                var TGUIDElast_Rovinna_napjatost = new TGUID(GUID: "0288E8EA-787D-45B3-8248-1162D4AC2A2A");
                if (this == TGUIDElast_Rovinna_napjatost) return TATMaterialType.atmt_PlaneStressElastIsotropic;

                var TGUIDElast_Rovinna_deformace = new TGUID(GUID: "3DDDB1E6-68DB-4ABD-9537-D00330CB2005");
                if (this == TGUIDElast_Rovinna_deformace) return TATMaterialType.atmt_PlaneStrainElastIsotropic;

                var TGUIDElast_Osove_symetricka = new TGUID(GUID: "34F9F078-7130-493E-81D7-B2EF8494AC40");
                if (this == TGUIDElast_Osove_symetricka) return TATMaterialType.atmt_AsymElastIsotropic;

                var TGUIDElast_3D = new TGUID(GUID: "E1EA1B2D-12C2-4B11-B36D-E0BA70291C9F");
                if (this == TGUIDElast_3D) return TATMaterialType.atmt_3DElastIsotropic;

                var TGUIDElast_1D = new TGUID(GUID: "D82C0327-DADE-412D-B7B7-520D6F6339D7");
                if (this == TGUIDElast_1D) return TATMaterialType.atmt_1DElastIsotropic;

                var TGUIDCementitious_3D = new TGUID(GUID: "6CBF043C-79D5-46D5-BEAC-4837F0C983A1");
                if (this == TGUIDCementitious_3D) return TATMaterialType.atmt_3DCementitious;

                var TGUIDCementitiousNonLin_3D = new TGUID(GUID: "856803FA-207B-4C9B-B588-2233626CCD42");
                if (this == TGUIDCementitiousNonLin_3D) return TATMaterialType.atmt_3DNonLinCementitious;

                var TGUIDCementitiousNonLin_3D2 = new TGUID(GUID: "18741107-C72F-4ED1-9752-8B6AC742D1F9");
                if (this == TGUIDCementitiousNonLin_3D2) return TATMaterialType.atmt_3DNonLinCementitious2;

                var TGUIDCementitiousNonLinVar_3D2 = new TGUID(GUID: "03906835-6301-4CDC-AA89-CE80E8E6863B");
                if (this == TGUIDCementitiousNonLinVar_3D2) return TATMaterialType.atmt_3DVariableNonLinCementitious;

                var TGUIDCementitiousNonLinUser_3D2 = new TGUID(GUID: "ACBB2A48-AA51-4AE2-9433-D2035D68FCE7");
                if (this == TGUIDCementitiousNonLinUser_3D2) return TATMaterialType.atmt_3DNonLinCementitious2User;

                var TGUIDCementitiousMicroplaneModel = new TGUID(GUID: "282741C3-7078-41F6-A690-7005D499EF0F");
                if (this == TGUIDCementitiousMicroplaneModel) return TATMaterialType.atmt_Microplane4;

                var TGUIDDruckerPrager = new TGUID(GUID: "6B533B4C-0E6A-446B-AD37-4924DAF7FF76");
                if (this == TGUIDDruckerPrager) return TATMaterialType.atmt_3DDruckerPragerPlasticity;

                var TGUIDInterface_2D = new TGUID(GUID: "C8FC5E42-9FFC-4FA2-B8C0-342AFBB01CE6");
                if (this == TGUIDInterface_2D) return TATMaterialType.atmt_2DInterface;

                var TGUIDInterface_3D = new TGUID(GUID: "E34FE394-4DEF-4B48-AD50-5388BE8BDE4B");
                if (this == TGUIDInterface_3D) return TATMaterialType.atmt_3DInterface;

                var TGUIDReinforcement = new TGUID(GUID: "70030BD8-0DA6-4E63-B1B3-655EC0C95A38");
                if (this == TGUIDReinforcement) return TATMaterialType.atmt_Reinforcement;

                var TGUIDCyclingReinforcement = new TGUID(GUID: "DCB9F054-1CF5-4DF9-A7B2-27967B5136FB");
                if (this == TGUIDCyclingReinforcement) return TATMaterialType.atmt_CyclingReinforcement;

                var TGUIDReiforcementBond = new TGUID(GUID: "0EBD52FC-BA4C-449E-B8C1-6734ACCEC0AF");
                if (this == TGUIDReiforcementBond) return TATMaterialType.atmt_ReinforcementBond;

                var TGUID3DBilinearSteelVonMises = new TGUID(GUID: "1B0C94FC-EF55-4DC2-B77A-A6C8EEFC8D7B");
                if (this == TGUID3DBilinearSteelVonMises) return TATMaterialType.atmt_3DBilinearSteelVonMises;

                var TGUIDSpring = new TGUID(GUID: "FFA91E35-49FA-4797-A31D-C0CA287CD837");
                if (this == TGUIDSpring) return TATMaterialType.atmt_Spring;

                // Returned when nothing matched, including when this identifier was never filled
                // and D4 is null.
                return TATMaterialType.atmt_None;
            }

            /// <summary>
            /// Returns null unless advanced is set. D4 is passed to GetTreeViewValue as the whole
            /// array.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                if (!advanced) return null;

                return new TreeItem()
                {
                    Header = "TGUID",
                    Items =
                    {
                        GetTreeViewValue("D1", D1),
                        GetTreeViewValue("D2", D2),
                        GetTreeViewValue("D3", D3),
                        GetTreeViewValue("D4", D4),
                    }
                };
            }

            /// <summary>
            /// BitConverter renders D4 as hyphen-separated hex pairs, for example "04-05-06".
            /// </summary>
            public override string ToString()
            {
                string Text = "TBsObject :\n" +

                              "D1 = " + D1.ToString() + "\n" +
                              "D2 = " + D2.ToString() + "\n" +
                              "D3 = " + D3.ToString() + "\n" +
                              "D4 = " + BitConverter.ToString(value: D4) + "\n";

                return Text;
            }
        }

        /// <summary>
        /// 
        /// Trieda rodič tried z a3.cpp.
        /// 
        /// </summary>
        public class TBsObject
        {
            /// <summary>
            /// Trieda objektu na úrovni makroprvkov.
            /// </summary>
            protected ushort SignStored;
            /// <summary>
            /// Read from the stream and decides whether the instance-id flag exists in the record.
            /// </summary>
            uint Version;
            protected bool IsInstanceID;

            /// <summary>
            /// Created only when the stored flag is set; otherwise it stays null.
            /// </summary>
            protected TGUID InstanceID;

            /// <summary>
            /// Typ dát atribútu makroprvku.
            /// </summary>
            public enum TATDataAttrKind
            {
                dk_A3PropertyAttrMacroelement = 0,
                dk_A3PropertyAttrContact = 1,
                dk_A3PropertyBarReinforcement = 2,
                dk_A3PropertyCable = 3,
                dk_A3PropertyPlaneReinforcement = 4,
                dk_A3PropertyJointSpring = 5,
                dk_A3PropertyLineSpring = 6,
                dk_A3PropertySurfaceSpring = 7,
                dk_A3PropertyLoad = 8,
                dk_A3PropertyMeshGroup = 9,
                dk_A3PropertyGeomObject = 10,
                dk_A3Vertices = 11,
                dk_A3Edges = 12,
                dk_A3HalfEdges = 13,
                dk_A3Holes = 14,
                dk_A3Faces = 15,
                dk_ATMonitor = 16,
                dk_3DMeshContactFace = 17,
                dk_GapFaces = 18,
                dk_None = -1
            }

            /// <summary>
            /// Typy dát.
            /// </summary>
            public enum TATDataKind
            {
                dk_CalculationParameter = 0,
                dk_LoadCase = 1,
                dk_ConstructionState = 2,
                dk_CalculationStep = 3,
                dk_Material = 4,
                dk_Joint = 5,
                dk_Line = 6,
                dk_Surface = 7,
                dk_Macroelement = 8,
                dk_Contact = 9,
                dk_BarReinforcement = 10,
                dk_Cable = 11,
                dk_PlaneReinforcement = 12,
                dk_JointSpring = 13,
                dk_LineSpring = 14,
                dk_SurfaceSpring = 15,
                dk_ReinfJoint = 16,
                dk_ReinfLine = 17,
                dk_MeshBase = 18,
                dk_None = -1
            }

            /// <summary>
            /// Base versions do nothing and report success, so derived types that do not override
            /// them can be visited safely.
            /// </summary>
            public virtual bool Add()
            {
                return true;
            }

            public virtual bool Add(int LoadCaseId)
            {
                return true;
            }

            /// <summary>
            /// Base record layout: a 16-bit sign, a version read by ReadVLI and, for version 2 and
            /// above, a flag byte followed, when set, by a 16-byte identifier.
            /// </summary>
            public virtual bool Read(FineBinaryReader ar)
            {
                // Progress is refreshed only when position / 100 is a multiple of 321. For
                // example, positions 0–99 and 32100–32199 report, but 100 does not. This keeps UI
                // updates sparse.
                if ((int)ar.BaseStream.Position / 100 % 321 == 0)
                {
                    ProgressReporter.Value(value: (int)ar.BaseStream.Position);
                    ProgressReporter.Text(message: ar.BaseStream.Position.ToString());
                    ProgressReporter.Update();
                }

                SignStored = ar.ReadUInt16();

                // ReadVLI returns the count assigned to the uint Version.
                Version = ar.ReadVLI();

                // Versions 0 and 1 carry no flag byte, so nothing extra is consumed and no
                // identifier follows.
                if (Version >= 2)
                    IsInstanceID = ar.ReadBoolean();
                else
                    IsInstanceID = false;

                // A new TGUID is made for each read, so an identifier from an earlier read is
                // never reused.
                if (IsInstanceID)
                {
                    InstanceID = new TGUID();
                    InstanceID.Read(ar: ar);
                }

                return true;
            }

            /// <summary>
            /// Returns null unless advanced is set. The identifier node is appended only when the
            /// flag says one was read.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                if (!advanced)
                    return null;

                TreeItem Val = new TreeItem()
                {
                    Header = "TBsObject"
                };

                Val.Items.Add(GetTreeViewValue("SignStored", SignStored));
                Val.Items.Add(GetTreeViewValue("Version", Version));
                Val.Items.Add(GetTreeViewValue("IsInstanceID", IsInstanceID));

                if (IsInstanceID)
                    Val.Items.Add(InstanceID.GetTreeItem(advanced: advanced));

                return Val;
            }

            /// <summary>
            /// Vypíše dáta objektu do formátu string.
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // SignStored is printed as uppercase hex with at least two digits; 0x1A3 prints as
                // "1A3".
                string Text = "TBsObject :\n" +

                              "SignStored = " + SignStored.ToString(format: "X2") + "\n" +
                              "Version = " + Version.ToString() + "\n" +
                              "IsInstanceID = " + IsInstanceID.ToString() + "\n";


                // The null-conditional call prints an empty value if the flag is set but no
                // identifier object exists.
                if (IsInstanceID)
                    Text += "InstanceID = " + InstanceID?.ToString() + "\n";

                return Text;
            }
        }

        /// <summary>
        /// Indexed container filled one slot per Read call. It holds either object instances or, in
        /// reference mode, only their integer ids.
        /// </summary>
        public class TBsFastObject<T> where T : IBsFastObject
        {
            /// <summary>
            /// Overwritten by every Read call with the Count given there. Add uses it as its loop
            /// bound.
            /// </summary>
            public uint count;

            /// <summary>
            /// Allocated on the first non-reference Read with that call's Count and never resized
            /// afterwards.
            /// </summary>
            public IBsFastObject[] Object;
            /// <summary>
            /// Allocated on the first reference-mode Read with that call's Count. It is separate
            /// from Object, so either array can stay null.
            /// </summary>
            public int[] IDs;

            /// <summary>
            /// Passes the load case id to each stored object up to count, skipping empty slots and
            /// slots beyond what has been read.
            /// </summary>
            public bool Add(int LoadCaseId)
            {
                for (int i = 0; i < count; i++)
                {
                    if (Object[i] != null)
                        Object[i].Add(LoadCaseId);
                }

                return true;
            }

            /// <summary>
            /// Načíta dáta objektov.
            /// </summary>
            public bool Read(IBsFastObject NewObj, FineBinaryReader ar, int Index, uint Count, bool ReferencesFrom = false,
                             TBsObject.TATDataKind LoadDataKind = TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode FCode = TATLoadCase.TATLoadCaseCode.lcc_None)
            {
                // Every call resets count, so the last Count passed wins.
                count = Count;

                // Reference mode consumes only a 32-bit id for this index and stores no object.
                if (ReferencesFrom)
                {
                    if (IDs == null)
                        IDs = new int[Count];

                    IDs[Index] = ar.ReadInt32();

                    return true;
                }

                // One byte precedes each stored object. It is consumed and discarded so the
                // object's own read starts at its first field.
                byte dummy = ar.ReadByte();

                if (Object == null)
                    Object = new IBsFastObject[Count];

                Object[Index] = NewObj;
                // The supplied instance is stored before it reads itself, so it occupies the slot
                // even if its read fails. Its Read gets the load data kind and load case code.
                Object[Index].Read(ar, LoadDataKind, FCode);

                return true;
            }

        }

        /// <summary>
        /// 
        /// Bs_Fast object list, viď .cpp.
        /// 
        /// </summary>
        partial class TBsFastObjectList : TBsObject
        {
            /// <summary>
            /// Separate from the private Version in TBsObject; each holds its own value.
            /// </summary>
            public uint Version;

            /// <summary>
            /// Count
            /// </summary>
            public uint Count;

            /// <summary>
            /// Type kind A3AttrMacroelement
            /// </summary>
            protected int A3AttrMacroelementLength;

            protected TA3AttrMacroelement[] A3AttrMacroelement;
            protected int[] A3AttrMacroelementID;

            protected TA3AttrContact[] A3AttrContact;
            protected int[] A3AttrContactID;

            protected int A3AttrBarReinforcementLength;

            public TA3AttrBarReinforcement[] A3AttrBarReinforcement;
            protected int[] A3AttrBarReinforcementID;

            protected TA3AttrCable[] A3AttrCable;
            protected int[] A3AttrCableID;

            protected TA3AttrPlaneReinforcement[] A3AttrPlaneReinforcement;
            protected int[] A3AttrPlaneReinforcementID;

            protected TA3AttrJointSpring[] A3AttrJointSpring;
            protected int[] A3AttrJointSpringID;

            protected TA3AttrLineSpring[] A3AttrLineSpring;
            protected int[] A3AttrLineSpringID;

            protected TA3AttrSurfaceSpring[] A3AttrSurfaceSpring;
            protected int[] A3AttrSurfaceSpringID;

            protected int LoadDataKindLength;

            protected int FCodeLength;

            /// <summary>
            /// Two-dimensional grid of load containers. Add bounds its first index by
            /// LoadDataKindLength and its second by FCodeLength.
            /// </summary>
            public TBsFastObject<TA3Load>[,] A3Load;

            protected int A3MeshGroupLength;

            protected TA3MeshGroup[] A3MeshGroup;
            protected int[] A3MeshGroupID;

            protected TA3GeomObject[] A3GeomObject;
            protected int[] A3GeomObjectID;

            public TA3MacroJoint[] A3MacroJoint;
            protected int[] A3MacroJointID;

            public TA3MacroLine[] A3MacroLine;
            public int[] A3MacroLineID;

            protected T3DMeshHalfEdge[] F3DMeshHalfEdge;
            protected int[] F3DMeshHalfEdgeID;

            protected TA3MacroOpening[] A3MacroOpening;
            protected int[] A3MacroOpeningID;

            public TA3MacroSurface[] A3MacroSurface;
            public int[] A3MacroSurfaceID;

            protected int ATMonitorLength;

            protected TATMonitor[] ATMonitor;
            protected int[] ATMonitorID;

            protected int T3DMeshContactFaceLength;

            protected T3DMeshContactFace[] T3DMeshContactFace;
            protected int[] T3DMeshContactFaceID;

            /// <summary>
            /// Scans the grid row by row and returns the first non-null container, or null when all
            /// are empty. Example: with [0,1] and [1,0] both set, [0,1] is returned.
            /// </summary>
            public TBsFastObject<TA3Load> GetA3Load()
            {
                for (int I = 0; I < A3Load.GetLength(dimension: 0); I++)
                    for (int J = 0; J < A3Load.GetLength(dimension: 1); J++)
                        if (A3Load[I, J] != null)
                            return A3Load[I, J];

                return null;
            }

            /// <summary>
            /// Compares the ids of the first grid container with those of B, position by position,
            /// up to the first container's count. B's extra ids are not examined.
            /// </summary>
            public bool CompareA3Load(TBsFastObject<TA3Load> B)
            {
                TBsFastObject<TA3Load> A = GetA3Load();

                // Only the reference ids are compared, not the objects.
                for (int I = 0; I < A.count; I++)
                    if (A.IDs[I] != B.IDs[I])
                        return false;

                return true;
            }

            /// <summary>
            /// Passes the id to loads, macroelement attributes, bar reinforcement and contact
            /// faces. Mesh groups and monitors get the parameterless Add. Only these six groups are
            /// visited, each up to its length field, skipping null slots.
            /// </summary>
            public override bool Add(int Id)
            {
                for (int I = 0; I < LoadDataKindLength; I++)
                    for (int J = 0; J < FCodeLength; J++)
                        if (A3Load[I, J] != null)
                            A3Load[I, J].Add(Id);

                // Mesh groups and monitors use the overload without an id.
                for (int I = 0; I < A3MeshGroupLength; I++)
                    if (A3MeshGroup[I] != null)
                        A3MeshGroup[I].Add();

                for (int I = 0; I < A3AttrMacroelementLength; I++)
                    if (A3AttrMacroelement[I] != null)
                        A3AttrMacroelement[I].Add(Id);

                for (int I = 0; I < A3AttrBarReinforcementLength; I++)
                    if (A3AttrBarReinforcement[I] != null)
                        A3AttrBarReinforcement[I].Add(Id);

                for (int I = 0; I < ATMonitorLength; I++)
                    if (ATMonitor[I] != null)
                        ATMonitor[I].Add();

                for (int I = 0; I < T3DMeshContactFaceLength; I++)
                    if (T3DMeshContactFace[I] != null)
                        T3DMeshContactFace[I].Add(Id);

                return true;
            }

            /// <summary>
            /// Convenience form that forwards to the five-argument Read with no attribute kind, no
            /// references, no data kind and no load case code.
            /// </summary>
            public bool Read(FineBinaryReader ar)
            {
                return Read(ar, TBsObject.TATDataAttrKind.dk_None, false, TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
            }
        }
        #endregion
    }
}
