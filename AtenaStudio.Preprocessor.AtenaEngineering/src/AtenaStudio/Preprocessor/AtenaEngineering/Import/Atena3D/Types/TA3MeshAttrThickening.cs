/*
 * Holds thickening settings; the joint, line, surface and macroelement mesh attributes derive from
 * it and read these fields before their own.
 */
using System.CodeDom.Compiler;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class TA3MeshAttrThickening : TA3MeshAttr
    {
        #region Types

        public enum TA3MeshThickeningType
        {
            mtt_AbsoluteLength,
            mtt_RelativeCoefficient,
            mtt_NoThickening
        }

        #endregion
        #region Attributes
        #endregion
        #region Properties

        protected uint ThickeningVersion;

        public TA3MeshThickeningType FThickeningType;
        public double FLength;
        public double FCoefficient;
        #endregion
        #region Methods

        /// <summary>
        /// After the base fields this reads the thickening version and the type as a UInt32 cast by
        /// position (1 is mtt_RelativeCoefficient). It then reads both FLength and FCoefficient for
        /// every type, so the record length does not depend on the type.
        /// </summary>
        public override bool Read(FineBinaryReader ar, TATDataKind DataKind)
        {
            base.Read(ar, DataKind);
            ThickeningVersion = ar.ReadVLI();
            FThickeningType = (TA3MeshAttrThickening.TA3MeshThickeningType)(int)ar.ReadUInt32();
            FLength = ar.ReadDouble();
            FCoefficient = ar.ReadDouble();

            return true;
        }

        public override string ToString()
        {
            return base.ToString() +
                "TATConstructionState :\n" +
                "LVersion = " + ThickeningVersion.ToString() + "\n";
        }
        #endregion
    }
}
