/*
 * Reads one finite-element node; its layout depends on the owning mesh object's version, not on
 * its own stored version.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TUzelKP
    {
        private uint ver_FENode;

        private int Cislo;
        private int Index;
        private int GlobalIndex;
        private TXYZPt Bod = new TXYZPt(0.0, 0.0, 0.0);

        private int Hrana;

        private int Universal;

        private TNodeInterpolationInfo NodeInterpolationInfo = new TNodeInterpolationInfo();

        private bool selected;

        /// <summary>
        /// version is passed in by the mesh object reader; ver_FENode is read but changes nothing
        /// here.
        /// </summary>
        public bool Read(FineBinaryReader ar, uint version)
        {
            ver_FENode = ar.ReadVLI();
            Cislo = ar.ReadInt32();
            Index = ar.ReadInt32();
            // Only above version 5 is a global index stored; otherwise it stays 0.
            if (version > 5u)
            {
                GlobalIndex = ar.ReadInt32();
            }
            Bod.Read(ar);
            Hrana = ar.ReadInt32();
            Universal = ar.ReadInt32();
            // Above version 5 interpolation info follows; at version 5 or below a selection flag
            // takes its place.
            if (version > 5u)
            {
                NodeInterpolationInfo.Read(ar);
            }
            else
            {
                selected = ar.ReadBoolean();
            }
            return true;
        }
    }
}
