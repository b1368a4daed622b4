/*
 * Holds an ellipse plus start and end angles in radians, with degree properties that convert on
 * every read and write through the CcAngle factors. Unlike the solids it keeps no validation
 * cache, so IsValid is recomputed on each read.
 */
namespace CALMENO.GeometryLibrary
{
    public struct CcEllipticArcOld
    {
        internal CcEllipse _ellipse;
        internal double _startAngle;
        internal double _endAngle;

        public CcEllipticArcOld(CcEllipse ellipse, double startAngleRadians, double endAngleRadians)
        {
            _ellipse = ellipse;
            _startAngle = startAngleRadians;
            _endAngle = endAngleRadians;
        }

        public CcEllipse Ellipse
        {
            get => _ellipse;
            set => _ellipse = value;
        }

        public double StartAngle
        {
            get => _startAngle;
            set => _startAngle = value;
        }

        public double EndAngle
        {
            get => _endAngle;
            set => _endAngle = value;
        }
        
        public double StartAngleDegrees
        {
            get => _startAngle * CcAngle.RadiansToDegreesFactor;
            set => _startAngle = value * CcAngle.DegreesToRadiansFactor;
        }

        public double EndAngleDegrees
        {
            get => _endAngle * CcAngle.RadiansToDegreesFactor;
            set => _endAngle = value * CcAngle.DegreesToRadiansFactor;
        }

        /// <summary>
        /// Needs the ellipse and both angles to carry the unset marker together, which Unset
        /// provides.
        /// </summary>
        public bool IsUnset => _ellipse.IsUnset
                               && _startAngle == CcMath.UnsetDouble
                               && _endAngle == CcMath.UnsetDouble;

        /// <summary>
        /// The angles only need to be valid doubles; no range or start-to-end ordering is checked.
        /// </summary>
        public bool IsValid => _ellipse.IsValid
                               && _startAngle.IsValidDouble()
                               && _endAngle.IsValidDouble();

        public static CcEllipticArcOld Unset =>
            new CcEllipticArcOld(CcEllipse.Unset, CcMath.UnsetDouble, CcMath.UnsetDouble);
    }
}
