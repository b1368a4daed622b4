/*
 * Reads a table of Int32 identifiers after the common header: a version, a count, and, for version
 * 2 or later, Count + 1 entries into a fixed table of 29 slots. The rest of the first 28 slots are
 * set to zero. Older versions only fix Count at 26 and read no entries.
 */
using System;
using System.IO;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// Represents an admin of identification.
    /// </summary>
    internal class TCCIDAdmin : TBsObject
    {
        protected UInt32 Version;
        protected Int32 Count;
        protected Int32[] FCCIDTable;
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            this.Version = ar.ReadVLI();
            this.Count = ar.ReadInt32();
            // Count has already been read from the stream and is replaced here; FCCIDTable stays
            // null for these versions.
            if (this.Version < 2) 
            { 
                this.Count = 26;
            }
            else 
            {
                int FirstIndex = 0;
                // The length works out to 26 + 0 + 2 + 1 = 29.
                this.FCCIDTable = new int[26 + FirstIndex + 2 + 1];
                // Accepts Count from -1 to 28. Example: Count 26 reads 27 entries into slots 0 to
                // 26 and zeroes slot 27; Count -1 reads none and zeroes slots 0 to 27.
                if (this.Count < FirstIndex - 1 || this.Count >= this.FCCIDTable.Length)
                {
                    throw new InvalidDataException("Invalid ID table count: " + this.Count.ToString());
                }
                for (int i = FirstIndex; i < (this.Count + 1); i++) 
                {
                    this.FCCIDTable[i] = ar.ReadInt32();
                }
                for (int i = Count + 1; i < 26 + FirstIndex + 2; i++) 
                {
                    this.FCCIDTable[i] = 0;
                }
            }
            return (true);
        }

        public override String ToString()
        {
            // Only the version is added to the base header text; the table is not printed.
            String S = base.ToString() + "TATBase :\nVersion = " + Version.ToString()+ "\n";
            return S;
        }
    }
}
