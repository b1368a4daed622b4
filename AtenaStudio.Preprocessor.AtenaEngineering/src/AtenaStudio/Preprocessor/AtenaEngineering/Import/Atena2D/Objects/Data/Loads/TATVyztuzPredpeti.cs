/*
 * Reads a load record that extends the TATZatizeni fields with its own Version, a prvek number and
 * a ch_sila double, in that stream order.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Loads
{
    internal class TATVyztuzPredpeti : TATZatizeni
    {
        public uint Version;
        private int prvek;
        private double ch_sila;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            Version = ar.ReadUInt32();
            prvek = ar.ReadInt32();
            ch_sila = ar.ReadDouble();
            return true;
        }
    }
}
