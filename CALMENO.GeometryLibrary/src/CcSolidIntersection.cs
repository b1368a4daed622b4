namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Represents the root of the hierarchy for classes representing the result of the CcSolid.Intersect method.
    /// They are useful to associate the result of the Intersect with the intersected solid, saving memory and preserving a good design.
    /// </summary>
    public abstract class CcSolidIntersection
    {
        /// <summary>
        /// The solid is stored as given, with no null check, so every derived result can name the
        /// solid it was taken from.
        /// </summary>
        protected CcSolidIntersection(CcSolid intersectedSolid)
        {
            IntersectedSolid = intersectedSolid;
        }

        /// <summary>
        /// Gets the solid that intersected this object.
        /// </summary>
        public CcSolid IntersectedSolid { get; private set; }
    }

    /// <summary>
    /// Represents the result of a solid-surface intersection.
    /// When the intersection of a solid and a surface results in a surface, this object will be returned to 
    /// save memory and to preserve a good design.
    /// </summary>
    public class CcSolidIntersection_Surface : CcSolidIntersection
    {
        /// <summary>
        /// Pairs the surface cut out of the solid with the solid it came from, so callers need not
        /// track the pair themselves.
        /// </summary>
        public CcSolidIntersection_Surface(CcSolid intersectedSolid, CcSurface resultIntersection)
            : base(intersectedSolid)
        {
            ResultIntersection = resultIntersection;
        }
        /// <summary>
        /// Gets the surface resulting as intersection between a certain solid and a certain surface.
        /// </summary>
        public CcSurface ResultIntersection { get; private set; }
    }

    /// <summary>
    /// Represents the result of a solid-solid intersection.
    /// When the intersection of a solid with another solid results in a solid, this object will be returned to 
    /// save memory and to preserve a good design.
    /// </summary>
    public class CcSolidIntersection_Solid : CcSolidIntersection
    {
        /// <summary>
        /// Pairs the solid produced by a solid-solid intersection with the solid it was cut from.
        /// </summary>
        public CcSolidIntersection_Solid(CcSolid intersectedSolid, CcSolid resultIntersection)
            : base(intersectedSolid)
        {
            ResultIntersection = resultIntersection;
        }
        /// <summary>
        /// Gets the solid resulting as intersection between a certain solid and another given solid.
        /// </summary>
        public CcSolid ResultIntersection { get; private set; }
    }

    /// <summary>
    /// Represents the result of a solid with curve intersection.
    /// When the intersection of a solid with curve results in another curve, this object will be returned to
    /// save memory and to preserve a good design.
    /// </summary>
    public class CcSolidIntersection_Curve : CcSolidIntersection
    {
        /// <summary>
        /// Wraps a curve intersection rather than a plain curve, so the trim parameters on the
        /// original curve stay available.
        /// </summary>
        public CcSolidIntersection_Curve(CcSolid intersectedSolid, CcCurveIntersection_Curve resultCurveIntersection)
            : base(intersectedSolid)
        {
            ResultIntersection = resultCurveIntersection;
        }
        /// <summary>
        /// Gets the curve intersection resulting as intersection between a certain solid and a certain curve.
        /// </summary>
        public CcCurveIntersection_Curve ResultIntersection { get; private set; }
    }

    /// <summary>
    /// Represents the result of a solid-point intersection.
    /// When the intersection of a solid and a point results in a point, this object will be returned to 
    /// save memory and to preserve a good design.
    /// </summary>
    public class CcSolidIntersection_Point : CcSolidIntersection
    {
        /// <summary>
        /// Holds a point result together with the solid it was tested against.
        /// </summary>
        public CcSolidIntersection_Point(CcSolid intersectedSolid, CcPoint3d resultIntersection)
            :base(intersectedSolid)
        {
            ResultIntersection = resultIntersection;
        }
        /// <summary>
        /// Gets the point resulting as intersection between a certain solid and a certain point.
        /// </summary>
        public CcPoint3d ResultIntersection { get; private set; }
    }
}
