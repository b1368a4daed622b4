/*
 * Reads a surface mesh attribute, passing dk_Surface to the thickening reader, then its own
 * version number after the thickening fields.
 */
using System.CodeDom.Compiler;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class TA3MeshAttrSurface : TA3MeshAttrThickening
    {
        #region Properties
        protected uint LVersion;
        #endregion
        #region Methods

        public bool Read(FineBinaryReader ar)
        {
            base.Read(ar, TATDataKind.dk_Surface);
            LVersion = ar.ReadVLI();
            return true;
        }

        public override string ToString()
        {
            return base.ToString() +
                "TATConstructionState :\n" +
                "LVersion = " + LVersion.ToString() + "\n";
        }

        #endregion
    }
}
