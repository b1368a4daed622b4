/*
 * Reads the header of a packed vector and, when it has items, the items themselves via
 * ReadInt32Buffer. TDoubleList, TLongintList, TSegmentList and TXYPtList derive from it and only
 * append a version number.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Lists
{
   class TCustomDataVector : TFineObject
    {
        public UInt32 Version;
        public Int32 FCount;
        int FCapacity, FSizeItem, FBaseIndex;
        public Int32[] FItems;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();
            FCount = ar.ReadInt32();
            FCapacity = ar.ReadInt32();
            FSizeItem = ar.ReadInt32();
            FBaseIndex = ar.ReadInt32();

            // With FCount zero or negative no buffer is read and FItems stays null; otherwise
            // FSizeItem, narrowed to a byte, goes to ReadInt32Buffer with the count.
            if (FCount > 0)
                FItems = ar.ReadInt32Buffer((uint)FCount, (byte)FSizeItem);

            return true;
        }
    }
}
