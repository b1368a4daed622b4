namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// A class representing the base of the hierarchical model to support 
    /// the results of different types of surface intersection operations.
    /// </summary>
    public abstract class CcSurfaceIntersection
    {
        /// <summary>
        /// Stores the surface as given, with no null check.
        /// </summary>
        protected CcSurfaceIntersection(CcSurface intersectedSurface)
        {
            IntersectedSurface = intersectedSurface;
        }

        /// <summary>
        /// Gets the surface which intersected this object.
        /// </summary>
        public CcSurface IntersectedSurface { get; private set; }
    }

    /// <summary>
    /// A class representing the hierarchical model to support 
    /// the results of a curve intersection operation for the case in which the result is a subcurve or a full curve.
    /// </summary>
    public class CcCurveIntersection_Curve : CcCurveIntersection
    {
        /// <summary>
        /// Initializes a new instance of the CcCurveIntersection_Curve class.
        /// </summary>
        /// <param name="intersectedCurve">The input of the operation this object represents.</param>
        /// <param name="t1">First parameter of the subcurve trimming.</param>
        /// <param name="t2">Second parameter of the subcurve trimming.</param>
        public CcCurveIntersection_Curve(CcCurve intersectedCurve, 
                                         double t1, 
                                         double t2) : base(intersectedCurve)
        {
            // Only the parameters are stored. The trimmed curve is rebuilt from them each time it
            // is read.
            T1 = t1;
            T2 = t2;
        }

        /// <summary>
        /// Parameter at which the first end of the result trimmed intersection lies on the intersected/trimmed curve.
        /// </summary>
        public double T1 { get; private set; }

        /// <summary>
        /// Parameter at which the second end of the result trimmed intersection lies on the intersected/trimmed curve.
        /// </summary>
        public double T2 { get; private set; }

        /// <summary>
        /// Curve resulting as intersection.
        /// </summary>
        public CcCurve TrimmedCurve
        {
            // Calls GetTrimmed on every access, so cache the result if it is read repeatedly.
            get { return IntersectedCurve.GetTrimmed(T1, T2); }
        }
    }

    /// <summary>
    /// A class representing the hierarchical model to support 
    /// the results of a curve intersection operation for the case in which the result is a point.
    /// </summary>
    public class CcCurveIntersection_Point : CcCurveIntersection
    {
        /// <summary>
        /// Creates a new instance of the CcCurveIntersection_Point class.
        /// </summary>
        public CcCurveIntersection_Point(CcCurve intersectedCurve, 
                                         double t) : base(intersectedCurve)
        {
            // Only the parameter is stored, and the point is evaluated on demand.
            T = t;
        }

        /// <summary>
        /// Parameter at which the resulting intersection point lies on the intersected curve.
        /// </summary>
        public double T { get; private set; }

        /// <summary>
        /// Point resulting as intersection.
        /// </summary>
        public CcPoint3d Intersection
        {
            // Evaluated on every read, so the result follows any later change to the intersected
            // curve.
            get { return IntersectedCurve.PointAt(T); }
        }
    }

    /// <summary>
    /// Represents the root of the hierarchy for classes representing the result of the CcCurve.Intersect method.
    /// They are useful to associate the result of the Intersect with the intersected curve, saving memory and preserving a good design.
    /// </summary>
    public abstract class CcCurveIntersection
    {
        /// <summary>
        /// Stores the curve as given, with no null check.
        /// </summary>
        protected CcCurveIntersection(CcCurve intersectedCurve)
        {
            IntersectedCurve = intersectedCurve;
        }
        /// <summary>
        /// Gets the curve which intersected this object.
        /// </summary>
        public CcCurve IntersectedCurve { get; private set; }
    }
}
