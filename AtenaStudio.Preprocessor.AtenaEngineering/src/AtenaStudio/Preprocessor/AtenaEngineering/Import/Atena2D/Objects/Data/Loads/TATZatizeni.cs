/*
 * Base for the load records: it reads the TFineObject part, then Version and Odkaz, before each
 * subclass reads its own fields. It also holds the two enums that subclasses read and compare.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Loads
{
    internal class TATZatizeni : TFineObject
    {
        public uint Version;
        private int Odkaz;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            Version = ar.ReadUInt32();
            Odkaz = ar.ReadInt32();
            return true;
        }

        public enum TTypPodepreni
        {
            tpVolne,
            tpPevne,
            tpRuzne
        };

        public enum TATTypTeplotaSmrsteni
        {
            tts_Konstantni,
            tts_LinearniPole
        };
    }
}
