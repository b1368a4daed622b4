/*
 * Reads a contact mesh attribute as the base mesh attribute fields, read with dk_Contact, followed
 * by its own version number; ToString lists that number after the base description.
 */
using System.CodeDom.Compiler;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class TA3MeshAttrContact : TA3MeshAttr
    {
        #region Attributes
        #endregion
        #region Properties
        protected uint LVersion;
        #endregion
        #region Methods

        public bool Read(FineBinaryReader ar)
        {
            base.Read(ar, TATDataKind.dk_Contact);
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
