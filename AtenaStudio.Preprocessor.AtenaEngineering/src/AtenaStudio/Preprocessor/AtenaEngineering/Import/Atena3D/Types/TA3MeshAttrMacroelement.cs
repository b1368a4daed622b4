/*
 * Reads a macroelement mesh attribute: the thickening fields, then its own version number and
 * finally the mesh type.
 */
using System.CodeDom.Compiler;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class TA3MeshAttrMacroelement : TA3MeshAttrThickening
        {
        #region Types

        /// <summary>
        /// Stored as a UInt32 and cast by position, so a stored 1 reads as mamt_Brick and 3 as
        /// mamt_Extrude.
        /// </summary>
        public enum TA3MeshAttrMacroelementMeshType
        {
            mamt_Tetra,
            mamt_Brick,
            mamt_BrickAndTetra,
            mamt_Extrude
        }

        #endregion
        #region Attributes
        #endregion
        #region Properties
        protected uint LVersion;

        public TA3MeshAttrMacroelementMeshType FMeshAttrMacroelementMeshType;
        #endregion
        #region Methods

        public bool Read(FineBinaryReader ar)
        {
            base.Read(ar, TATDataKind.dk_Macroelement);
            LVersion = ar.ReadVLI();
            // Values outside 0 to 3 are not rejected; the cast keeps them as unnamed enum values.
            FMeshAttrMacroelementMeshType = (TA3MeshAttrMacroelementMeshType)(int)ar.ReadUInt32();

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
