/*
 * Reads a translation operation record in fixed stream order: coordinate system type, user
 * coordinate system index, translation mode, size, then two points.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class DA3Translate
    {
        private enum TA3TranslateMode{
            tm_XAxe = 0, 
            tm_YAxe = 1, 
            tm_ZAxe = 2, 
            tm_2Pts = 3 
        };

        /// <summary>
        /// The points are created here because Read fills them in place rather than assigning new
        /// ones.
        /// </summary>
        public DA3Translate() {
            Pt1 = new TXYZPt(0.0, 0.0, 0.0);
            Pt2 = new TXYZPt(0.0, 0.0, 0.0);
        }

        public bool Read(FineBinaryReader ar)
        {
            CoordSystemType = (TA3CoordinateSystemType) ar.ReadUInt32();
            UserCoordSystem = ar.ReadInt32();
            TranslateMode = (TA3TranslateMode)ar.ReadUInt32();
            Size = ar.ReadDouble();
            Pt1.Read(ar);
            Pt2.Read(ar);
            return true;
        }
        private TA3CoordinateSystemType CoordSystemType;
        private int UserCoordSystem;
        private TA3TranslateMode TranslateMode;
        private double Size;
        private TXYZPt Pt1;
        private TXYZPt Pt2;
    }
}
