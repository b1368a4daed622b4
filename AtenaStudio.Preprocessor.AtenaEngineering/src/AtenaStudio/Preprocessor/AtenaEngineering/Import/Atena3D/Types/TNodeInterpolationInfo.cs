/*
 * Reads how a node is interpolated: two global indices, two local indices, and a coefficient.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TNodeInterpolationInfo
    {
        private uint ver_NodeInterpolationInfo;

        private int GlobalIndex1;

        private int GlobalIndex2;

        private int Index1;

        private int Index2;

        private double AlphaCoeff;
        public bool Read(FineBinaryReader ar)
        {
            ver_NodeInterpolationInfo = ar.ReadVLI();
            GlobalIndex1 = ar.ReadInt32();
            GlobalIndex2 = ar.ReadInt32();
            // From version 2 the local indices are stored; before that they are derived.
            if (ver_NodeInterpolationInfo >= 2u)
            {
                Index1 = ar.ReadInt32();
                Index2 = ar.ReadInt32();
            }
            else
            {
                // Derived as global index minus one; for example GlobalIndex1 = 5 gives Index1 =
                // 4.
                Index1 = GlobalIndex1 - 1;
                Index2 = GlobalIndex2 - 1;
            }
            // The coefficient comes last in every version.
            AlphaCoeff = ar.ReadDouble();
            return true;
        }
    }
}
