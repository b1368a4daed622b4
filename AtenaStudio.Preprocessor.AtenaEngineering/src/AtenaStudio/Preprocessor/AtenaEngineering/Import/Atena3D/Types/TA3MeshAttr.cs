/*
 * Base reader for mesh attributes: reads the common object data and then a version number, which
 * derived readers extend with their own fields.
 */
using System.CodeDom.Compiler;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3MeshAttr : TBsObject
    {

        #region Properties

        protected uint BaseVersion;

        #endregion

        #region Methods
        /// <summary>
        /// DataKind is not used here; derived readers pass their own kind, and the thickening
        /// reader forwards it.
        /// </summary>
        public virtual bool Read(FineBinaryReader ar, TATDataKind DataKind)
        {
            base.Read(ar);
            BaseVersion = ar.ReadVLI();

            return true;
        }

        public override string ToString()
        {
            return base.ToString() +
                "TATConstructionState :\n" +
                "LVersion = " + BaseVersion.ToString() + "\n";
        }
        #endregion
    }
}
