/*
 * Reads one 1D finite element in a fixed, unversioned layout: numbering, type, group, node list,
 * half-edge, integration points, a point and a bounding box.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TCC1DElement
    {
        private int Cislo;

        private int Index;

        private int GlobalIndex;

        private uint GroupID;

        private uint GroupIndex;
        /// <summary>
        /// Cast from a stored int without a range check.
        /// </summary>
        private TTypeCC1DElement Typ;

        private int[] Uzly;

        private int HranaKP;

        private TXYZPt[] IntegracniBody;

        /// <summary>
        /// Pre-created because Read fills the point and the box in place.
        /// </summary>
        private TXYZPt Teziste = new TXYZPt(0.0, 0.0, 0.0);
        private TXYZBox BoundingBox = new TXYZBox();
        /// <summary>
        /// No version is stored, so any change in field order or width breaks every record that
        /// follows.
        /// </summary>
        public bool Read(FineBinaryReader ar)
        {
            Cislo = ar.ReadInt32();
            Index = ar.ReadInt32();
            GlobalIndex = ar.ReadInt32();
            Typ = (TTypeCC1DElement)ar.ReadInt32();
            GroupID = ar.ReadUInt32();
            GroupIndex = ar.ReadUInt32();
            Uzly = ar.ReadLongintDynArray();
            HranaKP = ar.ReadInt32();
            IntegracniBody = ar.ReadXYZPtDynArray();
            Teziste.Read(ar);
            BoundingBox.Read(ar);
            return true;
        }
    }
}
