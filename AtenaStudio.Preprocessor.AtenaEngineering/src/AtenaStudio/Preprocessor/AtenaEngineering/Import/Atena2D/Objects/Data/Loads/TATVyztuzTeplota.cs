/*
 * Reads a load record whose layout depends on its own Version. After Version, prvek and ch_deltaT,
 * only a Version above zero stores a type code and three coefficients.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Loads
{
    internal class TATVyztuzTeplota : TATZatizeni
    {
        public uint Version;
        private int prvek;
        private double ch_deltaT;
        private TATZatizeni.TATTypTeplotaSmrsteni ch_typ;
        private double ch_K;
        private double ch_KX;
        private double ch_KY;

        public override bool Read(FineBinaryReader ar)
        {

            base.Read(ar);
            Version = ar.ReadUInt32();
            prvek = ar.ReadInt32();
            ch_deltaT = ar.ReadDouble();
            // Version 0 records lack these fields, so defaults are set instead: tts_Konstantni
            // with ch_K 1.0 and ch_KX and ch_KY 0.0.
            if (Version > 0)
            {
                ch_typ = (TATZatizeni.TATTypTeplotaSmrsteni)ar.ReadInt32();
                ch_K = ar.ReadDouble();
                ch_KX = ar.ReadDouble();
                ch_KY = ar.ReadDouble();
            }
            else
            {
                ch_typ = TATZatizeni.TATTypTeplotaSmrsteni.tts_Konstantni;
                ch_K = 1.0;
                ch_KX = 0.0;
                ch_KY = 0.0;
            }
            return true;
        }
    }
}
