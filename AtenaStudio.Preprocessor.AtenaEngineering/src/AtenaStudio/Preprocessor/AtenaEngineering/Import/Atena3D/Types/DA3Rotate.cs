/*
 * Reads a rotation operation record in fixed stream order: coordinate system type, user coordinate
 * system index, rotation mode (about X, Y or Z, or about a line through two points), angle, then
 * three points that are filled in place.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class DA3Rotate
    {
        private enum TA3RotateMode { rm_XAxe = 0, rm_YAxe = 1, rm_ZAxe = 2, rm_2Pts = 3 };

        public bool Read(FineBinaryReader ar)
        {
            CoordSystemType =  (TA3CoordinateSystemType) ar.ReadUInt32();
            UserCoordSystem = ar.ReadInt32();
            RotateMode = (TA3RotateMode)ar.ReadUInt32();
            Angle = ar.ReadDouble();
            Pt.Read(ar);
            Pt1.Read(ar);
            Pt2.Read(ar);
            return true;
        }
        private TA3CoordinateSystemType CoordSystemType;
        private int UserCoordSystem;
        private TA3RotateMode RotateMode;
        private double Angle;
        private TXYZPt Pt = new TXYZPt(0.0, 0.0, 0.0);
        private TXYZPt Pt1 = new TXYZPt(0.0, 0.0, 0.0);
        private TXYZPt Pt2 = new TXYZPt(0.0, 0.0, 0.0);
    }
}
