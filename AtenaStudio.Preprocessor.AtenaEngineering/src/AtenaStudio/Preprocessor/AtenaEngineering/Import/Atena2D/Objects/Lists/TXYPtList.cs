/*
 * Same layout as the other TCustomDataVector subclasses here: vector header, items when FCount is
 * positive, then one version.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Lists
{
    class TXYPtList : TCustomDataVector
    {
        public UInt32 Version;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();

            return true;
        }
    }
}
