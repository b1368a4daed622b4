/*
 * Reads bar reinforcement attribute data after the base attribute part: version, material, area,
 * optional generated bar data, cohesion type, perimeter, cohesion material and slip flags for both
 * ends, all in fixed order.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class TA3AttrBarReinforcement : TA3Attr
    {
        protected uint LVersion;
        public Int32 FMaterial;
        public enum TA3ReinforcementCohesionType { rct_Fixed, rct_Parameters };
        public Double FArea;
        public DA3PreDlgReinforcementBars FGenArea;
        public TA3ReinforcementCohesionType FCohesionType;
        public Double FPerimeter;
        public Int32 FCohesionMaterial;
        public Boolean FFixSlipBegin;
        public Boolean FFixSlipEnd;
        public override bool Add(int BarReinforcementId) { return true; }

        public override bool Read(FineBinaryReader ar) {
            // The base attribute fields come first in the stream, so this call must precede
            // reading the version.
            base.Read(ar);
            LVersion = ar.ReadVLI();
            FMaterial = ar.ReadInt32();
            FArea = ar.ReadDouble();
            // Generated bar data is in the stream only from version 2 on; older records keep the
            // zero diameter and count from the default constructor.
            FGenArea = new DA3PreDlgReinforcementBars();
            if (LVersion > 1) FGenArea.Read(ar);
            FCohesionType = (TA3ReinforcementCohesionType)ar.ReadUInt32();
            FPerimeter = ar.ReadDouble();
            FCohesionMaterial = ar.ReadInt32();
            FFixSlipBegin = ar.ReadBoolean();
            FFixSlipEnd = ar.ReadBoolean();
            return true;
        }

        public override string ToString() { return base.ToString() + "TATBase :\nVersion = " + Version.ToString() + "\n"; }
    }
}
