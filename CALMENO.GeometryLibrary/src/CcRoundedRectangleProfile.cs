using System.Collections.Generic;
using GShark.ExtensionMethods;
using GShark.Geometry;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Rounded rectangle profile.
    /// </summary>
    public sealed class CcRoundedRectangleProfile : CcRectangleProfile
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CcRoundedRectangleProfile" /> class, placing in plane.Origin the middle point of the rounded rectangle profile.
        /// </summary>
        /// <param name="resultingType">Type of the resulting profile.</param>
        /// <param name="dimX">Dimension along X.</param>
        /// <param name="dimY">Dimension along Y.</param>
        /// <param name="radius">The radius.</param>
        /// <param name="name">The name.</param>
        public CcRoundedRectangleProfile(CcProfileResultingType resultingType, double dimX, double dimY, double radius, string name = null)
        : base(resultingType, dimX, dimY, name)
        {
            Radius = radius;
            // The radius must be strictly positive and at most half of each side; at exactly half,
            // opposite tangent points meet and the straight edge between them has zero length.
            IsValid = dimX > 0 && dimY > 0 && radius > 0 && radius <= dimX / 2 && radius <= dimY / 2;
        }

        /// <summary> 
        /// Initializes a new instance of the <see cref="CcRoundedRectangleProfile" /> class. 
        /// </summary>
        /// <param name="resultingType">Type of the resulting profile.</param>
        /// <param name="position"> Position of the profile.</param>
        /// <param name="dimX">Dimension along X.</param>
        /// <param name="dimY">Dimension along Y.</param>
        /// <param name="radius">The radius.</param>
        /// <param name="name">The name.</param>
        public CcRoundedRectangleProfile(CcProfileResultingType resultingType, CcPlane position, double dimX, double dimY, double radius, string name = null)
        :base(resultingType, position, dimX, dimY, name)
        {
            Radius = radius;
            // This overwrites the IsValid value the base constructor derived from the position
            // instead of ANDing with it.
            IsValid = dimX > 0 && dimY > 0 && radius > 0 && radius <= dimX / 2 && radius <= dimY / 2;
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// Gets the type.
        /// </summary>
        public override CcProfileType ProfileType => CcProfileType.RoundedRectangle;


        /// <summary>
        /// Returns true if the profile has to be represented with a polygon.
        /// </summary>
        /// <returns></returns>
        public override bool IsPolygonal
        {
            get
            {
                // This section is never polygonal; rounding is left out only through
                // CcSettings.ProfilesRadiuses in CreateSurface.
                return false;
            }
        }

        /// <summary>
        /// Gets the radius of the rounded corners.
        /// </summary>
        public double Radius { get; private set; }

        #endregion properties

        #region methods

        /// <summary>
        /// Creates a surface from profile and transformation matrix to apply.
        /// </summary>
        /// <param name="tMatrix">The transformation to apply.</param>
        /// <param name="errors">The eventual output errors.</param>
        /// <returns></returns>
        public override CcSurface CreateSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;
            // An invalid profile gives null with an empty error string, so callers must check for
            // null, not for errors.
            if (!IsValid)
                return null;

            // In Ignore mode the rectangle is drawn without its corner arcs, using the base
            // polygon.
            if (IsPolygonal || CcSettings.ProfilesRadiuses == CcProfilesRadiuses.Ignore)
                return base.CreatePolygonalSurface(ref tMatrix, out errors);

            if (CcSettings.ProfilesRadiuses == CcProfilesRadiuses.Simplify)
                return CreateSimplifiedSurface(ref tMatrix, out errors);

            return CreatePlanarSurface(ref tMatrix, out errors);
        }

        /// <summary>
        /// Creates the vertices.
        /// </summary>
        /// <returns></returns>
        protected override CcPoint3d[] CreateVertices()
        {
            var halfDimX = DimX / 2;
            var halfDimY = DimY / 2;
            // Each corner is replaced by two tangent points set Radius in from it, starting on the
            // bottom edge and running counter-clockwise.
            return new CcPoint3d[]
            {
                new CcPoint3d(-halfDimX + Radius, -halfDimY),
                new CcPoint3d(halfDimX - Radius, -halfDimY),
                new CcPoint3d(halfDimX, -halfDimY + Radius),
                new CcPoint3d(halfDimX, halfDimY - Radius),
                new CcPoint3d(halfDimX - Radius , halfDimY),
                new CcPoint3d(-halfDimX + Radius,halfDimY),
                new CcPoint3d(-halfDimX,halfDimY - Radius),
                new CcPoint3d(-halfDimX, -halfDimY + Radius)
            };
        }

        /// <summary>
        /// Creates the arcs midpoints.
        /// </summary>
        /// <returns></returns>
        protected override CcPoint3d[] CreateArcsMidpoints()
        {
            var halfDimX = DimX / 2;
            var halfDimY = DimY / 2;
            // These are the corner arc centres, starting bottom-right and going counter-clockwise
            // to match the arc order in CreateCurves.
            var mPoints = new CcPoint3d[] { new CcPoint3d(halfDimX - Radius, -halfDimY + Radius),
                new CcPoint3d(halfDimX - Radius, halfDimY - Radius),
                new CcPoint3d(-halfDimX + Radius , halfDimY - Radius),
                new CcPoint3d(-halfDimX + Radius , -halfDimY + Radius)
            };
            var roundingVector = new CcPoint3d(Radius, 0);
            roundingVector.Rotate(CcAngle.Deg45, CcVector3d.ZAxis, CcPoint3d.Zero);
            // Here the offsets point outward toward each corner, away from the centre, so the
            // signs are opposite to those in the fillet-based sections.
            return new[]{
                mPoints[0] + new CcPoint3d(roundingVector.X, -roundingVector.Y),
                mPoints[1] + new CcPoint3d(roundingVector.X, roundingVector.Y),
                mPoints[2] + new CcPoint3d(-roundingVector.X, roundingVector.Y),
                mPoints[3] + new CcPoint3d(-roundingVector.X, -roundingVector.Y)
            };
        }

        /// <summary>
        /// Creates the curves.
        /// </summary>
        /// <param name="vertices">The vertices.</param>
        /// <param name="mPoints">The arcs midpoints.</param>
        /// <returns></returns>
        protected override List<CcSimpleCurve> CreateCurves(CcPoint[] vertices, CcPoint3d[] mPoints)
        {
            // The last arc closes the outline back onto vertices[0].
            return new List<CcSimpleCurve>
            {
                new CcLineCurve(vertices[0], vertices[1]),
                CcCircularArcCurve.Create(vertices[1], mPoints[0], vertices[2]),
                new CcLineCurve(vertices[2], vertices[3]),
                CcCircularArcCurve.Create(vertices[3], mPoints[1], vertices[4]),
                new CcLineCurve(vertices[4], vertices[5]),
                CcCircularArcCurve.Create(vertices[5], mPoints[2], vertices[6]),
                new CcLineCurve(vertices[6], vertices[7]),
                CcCircularArcCurve.Create(vertices[7], mPoints[3], vertices[0])
            };
        }

        #endregion methods
    }
}
