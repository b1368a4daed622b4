/*
 * Reads a record of segments after the TATBase2D fields: Version, an Active flag, a count, and
 * then that many TSegment entries in stream order.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases
{
    internal class TATRezBase : TATBase2D
    {
        public uint Version;
        private bool Active;
        private TSegment[] Useky;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            Version = ar.ReadUInt32();
            Active = ar.ReadBoolean();
            // A count of zero gives an empty array, and a negative count makes the allocation
            // throw.
            int count = ar.ReadInt32();
            Useky = new TSegment[count];
            for (int i = 0; i < count; i++)
            {
                Useky[i] = new TSegment();
                Useky[i].Read(ar);
            }
            return true;
        }
    }
}
