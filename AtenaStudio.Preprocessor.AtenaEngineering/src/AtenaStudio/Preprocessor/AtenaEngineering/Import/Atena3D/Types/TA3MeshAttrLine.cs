/*
 * Reads a line mesh attribute, passing dk_Line to the thickening reader, so all thickening fields
 * come before this record's own version number in the stream.
 */
using System.CodeDom.Compiler;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class TA3MeshAttrLine : TA3MeshAttrThickening
    {
        #region Attributes
        #endregion
        #region Properties
        protected uint LVersion;
        #endregion
        #region Methods

        public bool Read(FineBinaryReader ar)
        {
            base.Read(ar, TATDataKind.dk_Line);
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
