/*
 * Reads a cable attribute. After the TA3Attr fields it takes, in order, a version, material
 * number, area, optional generated bar data, active anchor side, and then friction, cohesion and
 * radius as doubles.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class TA3AttrCable : TA3Attr
    {
        enum TA3CableActiveAnchor { caa_Begin, caa_End };
        protected UInt32 LVersion;
        protected int FMaterial;
        double FArea;
        DA3PreDlgReinforcementBars FGenArea;
        TA3CableActiveAnchor FActiveAnchor;
        double FFriction;
        double FCohesion;
        double FRadius;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();
            FMaterial = ar.ReadInt32();
            FArea = ar.ReadDouble();
            // Bar data exists in the stream only for versions above 1; otherwise FGenArea stays as
            // constructed with (0, 0).
            FGenArea = new DA3PreDlgReinforcementBars(0, 0); if (LVersion > 1) FGenArea.Read(ar);
            FActiveAnchor = (TA3CableActiveAnchor)(ar.ReadUInt32());
            FFriction = ar.ReadDouble();
            FCohesion = ar.ReadDouble();
            FRadius = ar.ReadDouble(); ;
            return (true);
        }

        public override string ToString()
        {
            string res = base.ToString();
            // Shows the Version read by TA3Attr.Read, not LVersion.
            res += "TATBase :\n" +
                "Version = " + Version.ToString() + "\n";
            return (res);
        }
    }

}
