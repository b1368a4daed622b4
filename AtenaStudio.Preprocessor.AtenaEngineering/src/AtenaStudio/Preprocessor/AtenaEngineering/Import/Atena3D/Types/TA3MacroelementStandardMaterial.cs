/*
 * Reads one standard material entry of a macroelement: version, material, part, coordinate system,
 * direction, orientation point and CCID. The byte layout depends both on the version and on the
 * coordinate system type read midway.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class TA3MacroelementStandardMaterial
    {
        protected uint LVersion;
        private Int32 Material;
        private Double Part;
        private TA3CoordinateSystemType FCoordSystemType;
        private Int32 FUserCoordSystem;
        enum TA3MaterialDirection
        {
            a3md_X, a3md_Y, a3md_Z, a3md_Other
        }
        private TA3MaterialDirection Direction;
        private TXYZPt Orientation = new TXYZPt(0.0, 0.0, 0.0);
        private Int32 CCID;
        public bool Read(FineBinaryReader ar, TBsObject.TATDataKind _DataKind = TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode FCode=TATLoadCase.TATLoadCaseCode.lcc_None)
        {
            LVersion = ar.ReadVLI();
            Material = ar.ReadInt32();
            Part = ar.ReadDouble();
            // Versions below 2 multiply the part by 100, as plate basic layers do.
            if (LVersion < 2)
                Part = Part * 100;
            FCoordSystemType = (TA3CoordinateSystemType)ar.ReadUInt32();
            // The user system index is in the stream only for cst_User; for any other type no
            // bytes are read and the index becomes 0. Mirror, rotate and translate records always
            // read it.
            if (FCoordSystemType == TA3CoordinateSystemType.cst_User)
                FUserCoordSystem = ar.ReadInt32();
            else
                FUserCoordSystem = 0;
            Direction = (TA3MaterialDirection)ar.ReadInt32();
            Orientation.Read(ar);
            CCID = ar.ReadInt32();
            return true;
        }

        public override string ToString() { return base.ToString() + "TATBase :\nVersion = " + LVersion.ToString() + "\n"; }
    }
}
