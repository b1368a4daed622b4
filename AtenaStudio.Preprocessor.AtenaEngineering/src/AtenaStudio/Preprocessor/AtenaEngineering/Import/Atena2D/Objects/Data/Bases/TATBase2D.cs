/*
 * Reads the fields shared by the 2D objects of this import from a FineBinaryReader, in the order
 * they are stored. The TFineObject part comes first, then Version, ch_cislo, two flags and a
 * TOdkazInfo record holding a type code and an index.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases
{
    internal class TATBase2D : TFineObject
    {
        public uint Version;
        public int ch_cislo;
        protected bool ch_selected;
        protected bool ch_marked;
        private TATBase2D.TOdkazInfo tr_vlastnik;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            Version = ar.ReadUInt32();
            ch_cislo = ar.ReadInt32();
            ch_selected = ar.ReadBoolean();
            ch_marked = ar.ReadBoolean();
            tr_vlastnik = new TATBase2D.TOdkazInfo();
            tr_vlastnik.Read(ar);
            return true;
        }

        private class TOdkazInfo
        {
            private TATBase2D.TOdkazInfo.TTypOdkazu typ;
            private int index;

            public bool Read(FineBinaryReader ar)
            {
                // The stored uint is cast without a range check, so a value beyond the four listed
                // members is kept as an unnamed enum value.
                typ = (TATBase2D.TOdkazInfo.TTypOdkazu)ar.ReadUInt32();
                index = ar.ReadInt32();
                return true;
            }

            private enum TTypOdkazu
            {
                tpvNil,
                tpvSelf,
                tpvMakroprvek,
                tpvOtvor
            }
        }
    }
}
