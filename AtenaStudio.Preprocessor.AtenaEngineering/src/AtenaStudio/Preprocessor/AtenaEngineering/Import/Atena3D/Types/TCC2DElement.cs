/*
 * Reads one 2D element record from the stream in a fixed field order with no version field of its
 * own, so each field must be read in exactly this sequence. The mesh object's 2D element loop
 * creates one instance per counted item and calls Read once on it.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// One 2D element: the same header as a 1D element, followed by node indices and the indices of
    /// its faces.
    /// </summary>
    internal class TCC2DElement
    {
        private int Cislo;

        private int Index;

        private int GlobalIndex;

        private uint GroupID;

        private uint GroupIndex;
        private TTypeCC2DElement Typ;

        private int[] Uzly;

        private int[] PlochyKP;

        private TXYZPt[] IntegracniBody;

        private TXYZPt Teziste = new TXYZPt(0.0, 0.0, 0.0);
        private TXYZBox BoundingBox = new TXYZBox();
        /// <summary>
        /// Read always returns true; a short or corrupt stream can only fail through an exception
        /// from the reader.
        /// </summary>
        public bool Read(FineBinaryReader ar)
        {
            Cislo = ar.ReadInt32();
            Index = ar.ReadInt32();
            GlobalIndex = ar.ReadInt32();
            // The type comes before the group fields, unlike the declaration order, so the reads
            // cannot be rearranged to follow the fields. The cast accepts any integer without a
            // range check.
            Typ = (TTypeCC2DElement)ar.ReadInt32();
            GroupID = ar.ReadUInt32();
            GroupIndex = ar.ReadUInt32();
            Uzly = ar.ReadLongintDynArray();
            PlochyKP = ar.ReadLongintDynArray();
            IntegracniBody = ar.ReadXYZPtDynArray();
            // Teziste and BoundingBox are created with the object and filled in place here, so
            // they are never null.
            Teziste.Read(ar);
            BoundingBox.Read(ar);
            return true;
        }
    }
}
