/*
 * Reads one face record from the mesh object's face list, which calls Read once per counted item.
 * The order is fixed and there is no version field, so a field cannot be added or moved without
 * changing every record.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// A finite-element face record: plane normal and offset D, two owners, its points and their
    /// indices.
    /// </summary>
    internal class TPlocha
    {
        private int Cislo;
        private int Index;
        private int Hrana;
        /// <summary>
        /// Normala is created with the object and filled in place by Read, so it is never null.
        /// </summary>
        private TXYZPt Normala = new TXYZPt(0.0, 0.0, 0.0);

        private double D;

        private int Vlastnik1;

        private int Vlastnik2;

        private TXYZPt[] Body;

        private int[] IndexyBodu;

        private int Universal;

        private bool Selected;
        /// <summary>
        /// Read always returns true; any failure comes from the reader as an exception.
        /// </summary>
        public bool Read(FineBinaryReader ar)
        {
            Cislo = ar.ReadInt32();
            Index = ar.ReadInt32();
            Hrana = ar.ReadInt32();
            Normala.Read(ar);
            D = ar.ReadDouble();
            Vlastnik1 = ar.ReadInt32();
            Vlastnik2 = ar.ReadInt32();
            // The points are read before their indices, and both arrays come before Universal and
            // the Selected flag.
            Body = ar.ReadXYZPtDynArray();
            IndexyBodu = ar.ReadLongintDynArray();
            Universal = ar.ReadInt32();
            Selected = ar.ReadBoolean();
            return true;
        }
    }
}
