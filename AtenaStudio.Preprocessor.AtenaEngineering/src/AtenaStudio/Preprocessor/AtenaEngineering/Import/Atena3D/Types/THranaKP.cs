/*
 * Reads one half-edge record from the mesh object's half-edge list, which calls Read once per
 * counted item. There is no version field and no array, so every record takes the same number of
 * reads.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// A finite-element half-edge record with a fixed layout: nine integers followed by two flags.
    /// </summary>
    internal class THranaKP
    {
        private int Cislo;
        private int Index;

        private int Vrchol1;

        private int Vrchol2;

        private int Hrana1;

        private int Hrana2;

        private int DalsiHrana;

        private int Plocha;

        private int Universal;

        private bool Selected;

        private bool Marked;

        /// <summary>
        /// Read always returns true and keeps each index exactly as read, with no range checks.
        /// </summary>
        public bool Read(FineBinaryReader ar)
        {
            Cislo = ar.ReadInt32();
            Index = ar.ReadInt32();
            Vrchol1 = ar.ReadInt32();
            Vrchol2 = ar.ReadInt32();
            Hrana1 = ar.ReadInt32();
            Hrana2 = ar.ReadInt32();
            DalsiHrana = ar.ReadInt32();
            Plocha = ar.ReadInt32();
            Universal = ar.ReadInt32();
            // The two flags come last, so any field added before them would shift where they are
            // read and break all the records that follow.
            Selected = ar.ReadBoolean();
            Marked = ar.ReadBoolean();
            return true;
        }
    }
}
