/*
 * Reads one 3D element record in a fixed order with no version field. Its header matches a 2D
 * element, and it adds an array of doubles after the face indices. The mesh object's 3D element
 * loop calls Read once per counted item.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// One 3D element: header, nodes, faces, one normal orientation value per face, integration
    /// points, centroid and box.
    /// </summary>
    internal class TCC3DElement
    {
        private int Cislo;

        private int Index;

        private int GlobalIndex;

        private uint GroupID;

        private uint GroupIndex;
        private TTypeCC3DElement Typ;

        private int[] Uzly;

        private int[] Plochy;

        private double[] OrientaceNormal;

        private TXYZPt[] IntegracniBody;

        private TXYZPt Teziste = new TXYZPt(0.0, 0.0, 0.0);
        private TXYZBox BoundingBox = new TXYZBox();
        /// <summary>
        /// Read always returns true; any failure comes from the reader as an exception.
        /// </summary>
        public bool Read(FineBinaryReader ar)
        {
            Cislo = ar.ReadInt32();
            Index = ar.ReadInt32();
            GlobalIndex = ar.ReadInt32();
            // As in the 2D element, the type is read before the group fields, and the cast accepts
            // any integer without a range check.
            Typ = (TTypeCC3DElement)ar.ReadInt32();
            GroupID = ar.ReadUInt32();
            GroupIndex = ar.ReadUInt32();
            Uzly = ar.ReadLongintDynArray();
            Plochy = ar.ReadLongintDynArray();
            // This array is read as doubles while the arrays before it are integers, so reading it
            // with the integer reader would misalign every later field.
            OrientaceNormal = ar.ReadDoubleDynArray();
            IntegracniBody = ar.ReadXYZPtDynArray();
            // Teziste and BoundingBox are filled in place, so they are never null.
            Teziste.Read(ar);
            BoundingBox.Read(ar);
            return true;
        }
    }
}
