/*
 * Reads a vector of items from a binary stream: after the base object's fields, variable-length
 * integers give the item version, stored item size and count, then each item is read as a point or
 * skipped. The three subclasses only call the base Read and ToString, so all read the same layout.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D;
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TBsFastIntegerVector : TBsFastVector
    {
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            return true;
        }
        public override String ToString()
        {
            String S = base.ToString();
            return S;
        }
    }
    internal class TBsFastVector : TBsObject
    {
        protected UInt32 ItemVersion;
        protected UInt32 StoredItemSize;
        public UInt32 Count;
        TXYPt[] Items;
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            // Header fields are read in stream order; each call advances the reader, so reordering
            // them would shift every later value.
            UInt32 AStored = ar.ReadVLI();  
            ItemVersion = ar.ReadVLI();
            StoredItemSize = ar.ReadVLI();
            Count = ar.ReadVLI();
            Items = new TXYPt[Count];
            for (int i = 0; i < Count; i++)
            {
                // Each slot starts as a zero point, so when items are skipped the array still
                // holds Count points of (0, 0, 0).
                Items[i] = new TXYPt(0, 0, 0);
                // Each item takes its stored size; only an item of two doubles is a point.
                if (StoredItemSize == 16) Items[i].Read(ar); else ar.ReadBytes((int)StoredItemSize);
            }
            return true;
        }
        public override String ToString()
        {
            // Only the item version is added to the base text; Count and the items are not shown.
            String S = base.ToString() + "TATBase :\nItemVersion = "+ItemVersion.ToString() + "\n";
            return S;
        }
    }
    internal class TBsFastVectorWithPrecision : TBsFastVector
    {
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            return true;
        }
        public override String ToString()
        {
            String S = base.ToString();
            return S;
        }
    }

    internal class TBsFastXYPtVector : TBsFastVectorWithPrecision
    {
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            return true;
        }
        public override String ToString()
        {
            String S = base.ToString();
            return S;
        }
    }
}
