/*
 * Holds a 128-bit identifier split into a 32-bit part, two 16-bit parts and eight raw bytes. It is
 * filled either from the binary stream or from a hyphenated hex string, and compared field by
 * field. GetMaterialType uses that comparison to map the identifier onto a material type by
 * checking it against a fixed list. Equality, hashing, the material lookup and ToString all read
 * the same four fields, so one of the Read methods must run first. An instance built from an empty
 * string keeps D4 null and compares unequal to everything under ==.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    public class TGUID
    {
        protected UInt32 D1;
        protected UInt16 D2;
        protected UInt16 D3;
        protected byte[] D4;
        /// <summary>
        /// An empty string leaves every field at its default and D4 null, so a caller that needs
        /// the value must then use the binary Read.
        /// </summary>
        public TGUID(string GUID = "")
        {
            Read(GUID);
        }

        /// <summary>
        /// Reads 16 bytes in field order: a uint, two ushorts and eight raw bytes. The stream must
        /// be positioned at the identifier's start, and every later read depends on all 16 bytes
        /// being consumed.
        /// </summary>
        public void Read(FineBinaryReader ar)
        {
            D1 = ar.ReadUInt32();
            D2 = ar.ReadUInt16();
            D3 = ar.ReadUInt16();
            D4 = ar.ReadBytes(8);
        }
        /// <summary>
        /// Expects five hyphen-separated hex groups: the fourth gives D4[0] and D4[1], and the
        /// fifth gives D4[2] to D4[7]. For example, "00000001-0002-0003-0405-060708090A0B" gives D1
        /// = 1, D2 = 2, D3 = 3 and D4 = 04 05 06 07 08 09 0A 0B.
        /// </summary>
        public bool Read(string GUID = "")
        {
            // An empty string returns false and leaves the fields unchanged.
            if (GUID == "")
            {
                return false;
            }
            else
            {
                string[] split = GUID.Split('-');
                D1 = Convert.ToUInt32(split[0], 16);
                D2 = Convert.ToUInt16(split[1], 16);
                D3 = Convert.ToUInt16(split[2], 16);
                // An existing D4 array is overwritten in place rather than replaced.
                if (D4 == null)
                {
                    D4 = new byte[8];
                }
                D4[0] = Convert.ToByte(split[3].Substring(0, 2), 16);
                D4[1] = Convert.ToByte(split[3].Substring(2, 2), 16);
                D4[2] = Convert.ToByte(split[4].Substring(0, 2), 16);
                D4[3] = Convert.ToByte(split[4].Substring(2, 2), 16);
                D4[4] = Convert.ToByte(split[4].Substring(4, 2), 16);
                D4[5] = Convert.ToByte(split[4].Substring(6, 2), 16);
                D4[6] = Convert.ToByte(split[4].Substring(8, 2), 16);
                D4[7] = Convert.ToByte(split[4].Substring(10, 2), 16);

                return true;
            }
        }
        /// <summary>
        /// Compares D1, D2 and D3, then D4 byte by byte. A side with no D4 or with fewer than eight
        /// bytes makes the result false.
        /// </summary>
        public static bool operator == (TGUID A, TGUID B)
        {
            if(A.D4 == null|| B.D4 == null)
            {
                return false;
            }
            if(A.D4.Length <8 || B.D4.Length<8)
            {
                return false;
            }
            if(A.D1 != B.D1) { return false; }
            if(A.D2 != B.D2) { return false; }
            if(A.D3 != B.D3) { return false; }
            for(int i =0; i < A.D4.Length;i++)
            {
                if(A.D4[i] != B.D4[i])
                {
                    return false;
                }
            }
            return true;
        }
        public static bool operator != (TGUID A, TGUID B)
        {
            return !(A == B);
        }
        /// <summary>
        /// The runtime types must match exactly, so a derived instance never equals a plain TGUID.
        /// The same reference counts as equal even when D4 is null.
        /// </summary>
        public override bool Equals(object B)
        {
            if (B == null)
            {
                return false;
            }
            if (ReferenceEquals(this, B))
            {
                return true;
            }
            if (B.GetType() != this.GetType())
            {
                return false;
            }
            else
            {
                return (this == (TGUID)B);
            }
        }
        /// <summary>
        /// Folds up to eight D4 bytes as a base-31 sum, then mixes in D1, D2 and D3 with
        /// multiply-by-41 and xor. Identifiers equal under == therefore hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            int d4Hash = 0;
            if (D4 != null)
            {
                for (int i = 0; i < Math.Min(8, D4.Length); i++)
                {
                    d4Hash = d4Hash * 31 + D4[i];
                }
            }
            return (((((D1.GetHashCode() * 41) ^ D2.GetHashCode()) * 41) ^ D3.GetHashCode()) * 41) ^ d4Hash;
        }
        /// <summary>
        /// Checks the identifier against the list in order and returns the first matching material
        /// type, or atmt_None when nothing matches. Each check builds a new TGUID from its string.
        /// </summary>
        public TATMaterialType GetMaterialType()
        {
            TGUID Test = new TGUID("0288E8EA-787D-45B3-8248-1162D4AC2A2A");
            if (this == Test)
            {
                return TATMaterialType.atmt_PlaneStressElastIsotropic;
            }
            Test = new TGUID("3DDDB1E6-68DB-4ABD-9537-D00330CB2005");
            if (this == Test)
            {
                return TATMaterialType.atmt_PlaneStrainElastIsotropic;
            }
            Test = new TGUID("34F9F078-7130-493E-81D7-B2EF8494AC40");
            if (this == Test)
            {
                return TATMaterialType.atmt_AsymElastIsotropic;
            }
            Test = new TGUID("E1EA1B2D-12C2-4B11-B36D-E0BA70291C9F");
            if (this == Test)
            {
                return TATMaterialType.atmt_3DElastIsotropic;
            }
            Test = new TGUID("D82C0327-DADE-412D-B7B7-520D6F6339D7");
            if (this == Test)
            {
                return TATMaterialType.atmt_1DElastIsotropic;
            }
            Test = new TGUID("6CBF043C-79D5-46D5-BEAC-4837F0C983A1");
            if (this == Test)
            {
                return TATMaterialType.atmt_3DCementitious;
            }
            Test = new TGUID("856803FA-207B-4C9B-B588-2233626CCD42");
            if (this == Test)
            {
                return TATMaterialType.atmt_3DNonLinCementitious;
            }
            Test = new TGUID("18741107-C72F-4ED1-9752-8B6AC742D1F9");
            if (this == Test)
            {
                return TATMaterialType.atmt_3DNonLinCementitious2;
            }
            Test = new TGUID("03906835-6301-4CDC-AA89-CE80E8E6863B");
            if (this == Test)
            {
                return TATMaterialType.atmt_3DVariableNonLinCementitious;
            }
            Test = new TGUID("ACBB2A48-AA51-4AE2-9433-D2035D68FCE7");
            if (this == Test)
            {
                return TATMaterialType.atmt_3DNonLinCementitious2User;
            }
            Test = new TGUID("282741C3-7078-41F6-A690-7005D499EF0F");
            if (this == Test)
            {
                return TATMaterialType.atmt_Microplane4;
            }
            Test = new TGUID("6B533B4C-0E6A-446B-AD37-4924DAF7FF76");
            if (this == Test)
            {
                return TATMaterialType.atmt_3DDruckerPragerPlasticity;
            }
            Test = new TGUID("C8FC5E42-9FFC-4FA2-B8C0-342AFBB01CE6");
            if (this == Test)
            {
                return TATMaterialType.atmt_2DInterface;
            }
            Test = new TGUID("E34FE394-4DEF-4B48-AD50-5388BE8BDE4B");
            if (this == Test)
            {
                return TATMaterialType.atmt_3DInterface;
            }
            Test = new TGUID("70030BD8-0DA6-4E63-B1B3-655EC0C95A38");
            if (this == Test)
            {
                return TATMaterialType.atmt_Reinforcement;
            }
            Test = new TGUID("DCB9F054-1CF5-4DF9-A7B2-27967B5136FB");
            if (this == Test)
            {
                return TATMaterialType.atmt_CyclingReinforcement;
            }
            Test = new TGUID("0EBD52FC-BA4C-449E-B8C1-6734ACCEC0AF");
            if (this == Test)
            {
                return TATMaterialType.atmt_ReinforcementBond;
            }
            Test = new TGUID("1B0C94FC-EF55-4DC2-B77A-A6C8EEFC8D7B");
            if (this == Test)
            {
                return TATMaterialType.atmt_3DBilinearSteelVonMises;
            }
            Test = new TGUID("FFA91E35-49FA-4797-A31D-C0CA287CD837");
            if (this == Test)
            {
                return TATMaterialType.atmt_Spring;
            }
            return (TATMaterialType.atmt_None);
        }
        public override String ToString()
        {
            // BitConverter prints D4 as hyphenated hex pairs, such as 04-05-06-07-08-09-0A-0B.
            String S = "TBsObject :\nD1 = " + D1.ToString() + "\nD2 = " + D2.ToString() + "\nD3 = " + D3.ToString() + "\nD4 = " + BitConverter.ToString(D4) + "\n";
            return S;
        }
    }
}
