/*
 * Reads a cable property: the base property record with dk_A3PropertyCable attribute entries, then
 * one version number of its own as the last field.
 */
using System.CodeDom.Compiler;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class TA3PropertyCable : TA3Property
    {
        #region Attributes
        #endregion
        #region Properties
        protected uint LVersion;
        #endregion
        #region Methods
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar, TBsObject.TATDataAttrKind.dk_A3PropertyCable);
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
