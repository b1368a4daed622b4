/*
 * Reads a mirror operation record in fixed stream order: coordinate system type, user coordinate
 * system index, mirror mode, offset and three points. The points are created up front and each
 * one's own Read fills it in place, so none of them is left null.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class DA3Mirror
    {
        private enum TA3MirrorMode {
            mm_XYPlane = 0,
            mm_XZPlane = 1,
            mm_YZPlane = 2,
            mm_3Pts = 3 
        };

        public bool Read(FineBinaryReader ar) {
            CoordSystemType = (TA3CoordinateSystemType)ar.ReadUInt32(); 
            UserCoordSystem = ar.ReadInt32();
            MirrorMode = (TA3MirrorMode)ar.ReadUInt32();
            Offset = ar.ReadDouble();
            Pt1.Read(ar);
            Pt2.Read(ar);
            Pt3.Read(ar);
            return true;
        }
        private TA3CoordinateSystemType CoordSystemType;
        private int UserCoordSystem;
        private TA3MirrorMode MirrorMode;
        private double Offset;
        private TXYZPt Pt1 = new TXYZPt(0.0, 0.0, 0.0);
        private TXYZPt Pt2 = new TXYZPt(0.0, 0.0, 0.0);
        private TXYZPt Pt3 = new TXYZPt(0.0, 0.0, 0.0);
    }
}
