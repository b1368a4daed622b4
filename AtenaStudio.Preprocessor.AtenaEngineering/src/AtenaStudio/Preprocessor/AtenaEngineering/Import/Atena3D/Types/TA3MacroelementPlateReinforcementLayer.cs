/*
 * Reads one plate reinforcement layer in stream order: version, material, area, bar data, upper or
 * lower placement, distance, rotation angle and CCID. The bar data is read through a nested type
 * that has the same name as the top-level bar class.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class TA3MacroelementPlateReinforcementLayer
    {
        /// <summary>
        /// Inside this class the name DA3PreDlgReinforcementBars resolves to this nested type, not
        /// the top-level one. Its version rule is the same: an integer count below version 2 and a
        /// double from then on.
        /// </summary>
        class DA3PreDlgReinforcementBars
        {
            protected uint LVersion;
            private Double Diameter;
            private Double Count;
            public bool Read(FineBinaryReader ar)
            {
                LVersion = ar.ReadVLI();
                Diameter = ar.ReadDouble();
                if (LVersion < 2)
                    Count = Convert.ToDouble(ar.ReadInt32());
                else
                    Count = ar.ReadDouble();
                return true;
            }

            public override string ToString() { return base.ToString() + "TATBase :\nVersion = " + LVersion.ToString() + "\n"; }

        }

        protected uint LVersion;
        private Int32 Material;
        private Double Area;
        private DA3PreDlgReinforcementBars GenArea = new DA3PreDlgReinforcementBars();
        private enum TA3MacroelementPlateReinforcementLayerType { a3mprlt_Upper, a3mprlt_Lower }
        private TA3MacroelementPlateReinforcementLayerType ReinforcementLayerType;
        private Double Distance;
        private Double RotationAngleDeg;
        private Int32 CCID;

        public bool Read(FineBinaryReader ar, TBsObject.TATDataKind _DataKind = TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode FCode = TATLoadCase.TATLoadCaseCode.lcc_None)
        {
            LVersion = ar.ReadVLI();
            Material = ar.ReadInt32();
            Area = ar.ReadDouble();
            // Bar data is always present here, unlike bar reinforcement attributes, which read it
            // only from version 2.
            GenArea.Read(ar);
            // Stored as a 32-bit integer: 0 is upper, 1 is lower.
            ReinforcementLayerType = (TA3MacroelementPlateReinforcementLayerType)ar.ReadInt32();
            Distance = ar.ReadDouble();
            RotationAngleDeg = ar.ReadDouble();
            CCID = ar.ReadInt32();
            return true;
        }
        public override string ToString() { return base.ToString() + "TATBase :\nVersion = " + LVersion.ToString() + "\n"; }
    }
}
