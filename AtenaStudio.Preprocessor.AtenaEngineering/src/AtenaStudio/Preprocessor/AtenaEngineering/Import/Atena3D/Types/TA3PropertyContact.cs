/*
 * Reads a contact property: the base property record with dk_A3PropertyAttrContact entries, its
 * own version number, and from version 2 on the preferred master side.
 */
using System.CodeDom.Compiler;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class TA3PropertyContact : TA3Property
    {
        #region Types
        /// <summary>
        /// Read as a raw Int32 and cast by position: 0 is a3pm_Auto, 1 is a3pm_Macroelement1 and 2
        /// is a3pm_Macroelement2.
        /// </summary>
        protected enum TA3PreferredMaster
        {
            a3pm_Auto,
            a3pm_Macroelement1,
            a3pm_Macroelement2
        }
        #endregion
        #region Attributes
        #endregion
        #region Properties
        protected uint LVersion;
        protected TA3PreferredMaster FPreferredMaster;
        #endregion
        #region Methods
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar, TATDataAttrKind.dk_A3PropertyAttrContact);
            LVersion = ar.ReadVLI();
            // Version 1 records have no master field, so a3pm_Auto is assumed and nothing more is
            // read.
            if (LVersion > 1)
            {
                FPreferredMaster = (TA3PreferredMaster)ar.ReadInt32();
            }
            else
            {
                FPreferredMaster = TA3PreferredMaster.a3pm_Auto;
            }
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
