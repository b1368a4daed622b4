using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CALMENO.GeometryLibrary.Interfaces;
using GShark.Core;
using mat4 = OpenTK.Matrix4;
using Rhino.Geometry;
using vec3 = OpenTK.Vector3;
using vec3d = OpenTK.Vector3d;
using vec3h = OpenTK.Vector3h;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Provides the curve of a spiral.
    /// </summary>
    public sealed class CcSpiralCurve : CcSimpleCurve
    {

        #region Overrides

        public override int ApproximationSegmentsCount(SmoothingQuality smoothingQuality)
        {
            return Spiral.ApproximationSegmentsCount(smoothingQuality);
        }

        /// <summary>
        /// Returns a collection of three-dimensional locations along this curve. 
        /// </summary>
        /// <param name="numSegments">The number of segments to use.</param>
        /// <param name="reversed">If true, the approximation will be reversed.</param>
        /// <returns>A collection of points along the curve.</returns>
        public override CcPoint3d[] Approximate(int numSegments, bool reversed)
        {
            return Spiral.Approximate(numSegments, reversed);
        }

        internal override vec3h[] Normals3h(int numSegments)
        {
            return Spiral.Normals3h(numSegments);
        }

        #endregion Overrides

        #region Constructors

        /// <summary>
        /// Start and end vertices are both built from the spiral's own end points, so this curve
        /// gets fresh vertices and a new edge id.
        /// </summary>
        internal CcSpiralCurve(CcSpiral spiral) :
            this(spiral, new CcPoint(spiral.StartPoint),
                    new CcPoint(spiral.EndPoint), CcGlobals.NewEdgeId())
        { }

        /// <summary>
        /// Converts the params array to a list so that the main constructor gets a single
        /// collection type; a null array is passed on as null.
        /// </summary>
        public CcSpiralCurve(CcSpiral spiral, CcPoint startVertex, CcPoint endVertex, int id, params CcGeometryBase[] parentSurfacesIds) :
            this(spiral, startVertex, endVertex, id, parentSurfacesIds is null ? null : parentSurfacesIds.ToList())
        { }

        public override int T3dDegree { get; internal set; } = 2;

        /// <summary>
        /// Constructs a Spiral from its machining parameters.
        /// </summary>
        public CcSpiralCurve(CcSpiral spiral, CcPoint startVertex, CcPoint endVertex, int id, IEnumerable<CcGeometryBase> parentSurfacesIds = null)
            : base(startVertex, endVertex, id, parentSurfacesIds)
        {          
            // With either vertex missing, the spiral is replaced by CcSpiral.Unset, so the curve
            // reports itself invalid instead of holding a spiral with no vertices.
            if (startVertex is null || endVertex is null) { Spiral = CcSpiral.Unset; }
            else Spiral = spiral;

            CreateGeometry();
        }

        /// <summary>
        /// Copy constructor used by DuplicateCurve; it takes the same Spiral value and the base
        /// copy of the edge data.
        /// </summary>
        private CcSpiralCurve(CcSpiralCurve curve) : base(curve)
        {
            Spiral = curve.Spiral;
        }

        /// <summary>
        /// Shared end point of the public factories. initLog is false when a caller has already
        /// opened the message log, so its entries are kept. Returns null when validation fails.
        /// </summary>
        private static CcSpiralCurve Create(CcSpiral spiral, bool initLog)
        {
            if (CcMessageLog.Active)
            {
                if (initLog) CcMessageLog.Init(0, CcCurveType.Spiral, "Create", null);
                //Check params
                CcMessageLog.ValidateCcSpiral("spiral", spiral);               
                // With logging active, validation errors are recorded and used in place of the
                // IsValid check in the else branch.
                if (CcMessageLog.HasErrors) return null;
            }
            else if (!spiral.IsValid) return null;

            //Spiral
            CcPoint startPoint = new CcPoint(spiral.StartPoint);

            //Spiral curve
            return new CcSpiralCurve(spiral, startPoint, startPoint, CcGlobals.NewEdgeId());
        }

        /// <summary>
        /// Only plane, origin and radius are validated here; pitch and height are left to the
        /// spiral's own validity check in the shared Create.
        /// </summary>
        public static CcSpiralCurve Create(CcPlane plane, CcPoint3d origin, double radius, double pitch, double height)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcCurveType.Spiral, "Create", null);
                //Check params
                CcMessageLog.ValidateCcPlane("plane", plane);
                CcMessageLog.ValidateCcPoint3d("origin", origin);
                CcMessageLog.ValidatePositiveDouble("radius", radius);
                if (CcMessageLog.HasErrors) return null;
            }
            else if (!plane.IsValid || !origin.IsValid || !CcSettings.IsValidPositiveDouble(radius)) return null;

            //Spiral
            CcSpiral spiral = new CcSpiral(plane, origin, radius, pitch, height);
            return Create(spiral, false);
        }

        /// <summary>
        /// Same as the overload above, but without an origin point.
        /// </summary>
        public static CcSpiralCurve Create(CcPlane plane, double radius, double pitch, double height)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcCurveType.Spiral, "Create", null);
                //Check params
                CcMessageLog.ValidateCcPlane("plane", plane);
                CcMessageLog.ValidatePositiveDouble("radius", radius);
                if (CcMessageLog.HasErrors) return null;
            }
            else if (!plane.IsValid || !CcSettings.IsValidPositiveDouble(radius)) return null;

            //Spiral
            CcSpiral spiral = new CcSpiral(plane, radius, pitch, height);
            return Create(spiral, false);
        }

        public static CcSpiralCurve Create(CcSpiral spiral)
        {
            return Create(spiral, true);
        }

        /// <summary>
        /// Builds a new curve from an existing curve's spiral. It gets new vertices and a new edge
        /// id, so nothing is shared with the source except the spiral value.
        /// </summary>
        public static CcSpiralCurve Create(CcSpiralCurve spiralCurve)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcCurveType.Spiral, "Create", null);
                //Check params
                CcMessageLog.ValidateOtherObject("spiralCurve", spiralCurve);
                if (CcMessageLog.HasErrors) return null;
            }
            else if (spiralCurve is null || !spiralCurve.IsValid) return null;

            return Create(spiralCurve.Spiral, false);
        }

        #endregion Constructors

        #region Properties

        public CcSpiral Spiral { get; internal set; }



        #endregion Properties

        #region IGeometry Members

        public override ITransformableGeometry UnderlyingGeometry
        {
            get { return Spiral; }
            protected set { Spiral = (CcSpiral)value; }
        }

        #endregion IGeometry Members

        #region Public Members

        //READ ONLY PROPERTIES
        public double Radius { get { return Spiral.Radius; } }
        public double Pitch { get { return Spiral.Pitch; } }
        public double TurnCount { get { return Spiral.TurnCount; } }

        #endregion Public Members

        #region CcCurve members

        public override CcCurveType CurveType { get { return CcCurveType.Spiral; } }
        /// <summary>
        /// Fixed at 2 whatever the geometry; the same value as T3dDegree.
        /// </summary>
        public override int Degree { get { return 2; } }   //No aplica

        public override CcInterval Domain
        {
            get { return IsValid ? Spiral.Domain : CcInterval.Unset; }
        }

        /// <summary>
        /// Always true, even for an invalid curve, because the start and end vertices are created
        /// as the same point.
        /// </summary>
        public override bool IsClosed { get { return true; } }
        public override CcPlane Plane
        {
            get { return IsValid ? Spiral.Plane : CcPlane.Unset; }
        }

        public override CcPoint3d PointAtEnd { get { return IsValid ? Spiral.EndPoint : CcPoint3d.Unset; } }
        public override CcPoint3d PointAtMid { get { return IsValid ? Spiral.MidPoint : CcPoint3d.Unset; } }
        ///<summary>
        /// Évaluate the curve's speed or tangent vector at the end of the curve's domain.
        /// </summary>
        public override CcVector3d TangentAtEnd { get { return IsValid ? Spiral.TangentAt(Domain.T1) : CcVector3d.Unset; } }
        public override CcPoint3d PointAtStart { get { return IsValid ? Spiral.StartPoint : CcPoint3d.Unset; } }
        /// <summary>
        /// Évaluate the curve's speed or tangent vector at the beginning of the curve's domain.
        /// </summary>
        public override CcVector3d TangentAtStart { get { return IsValid ? Spiral.TangentAt(Domain.T0) : CcVector3d.Unset; } }

        /// <summary>
        /// Gets a copy of this curve with domain trimmed.
        /// </summary>
        /// <param name="t1">T1</param>
        /// <param name="t2">T2</param>
        /// <returns>Trimmed curve or null on error.</returns>
        public override CcCurve GetTrimmed(double t1, double t2)
        {
            // The requested interval must lie inside the current domain and have t1 <= t2,
            // otherwise null. Equal t1 and t2 pass this check.
            if (t1 < Domain.T0 || t2 > Domain.T1 || t1 > t2) return null;

            CcInterval newInterval = new CcInterval(t1, t2);
            // The trimmed result is a circular arc built on the plane and radius, not a spiral, so
            // the pitch is dropped.
            return new CcCircularArcCurve(new CcCircularArc(Plane, Radius, newInterval));
        }

        /// <summary>
        /// It is not recommended to use it if this curve is contained over surfaces or others curves.
        /// </summary>
        internal override CcBrep CreateBrep()
        {
            // Returns null for an invalid spiral, so UpdateBrep never reads an invalid spiral from
            // this path.
            if (!Spiral.IsValid) return null;

            CcCurveBrep curveBrep = new CcCurveBrep(this);
            if (!UpdateBrep(curveBrep)) return null;
            return curveBrep;
        }

        /// <summary>
        /// Extracts all the properties of this curve to the given CcCurveBrep.
        /// </summary>
        public override bool UpdateBrep(CcBrep brep)
        {
            // Assumes the given brep is a CcCurveBrep; any other type gives null here and a
            // NullReferenceException on the next use.
            CcCurveBrep curveBrep = brep as CcCurveBrep;

            // The fast-mode flags skip the bounding box and the length; those fields then keep
            // whatever values they had before.
            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox))
                curveBrep.BoundingBox = Spiral.BoundingBox;
            curveBrep.Centroid = Spiral.MidPoint;
            curveBrep.Plane = Spiral.Plane;
            curveBrep.TangentAtCentroid = Spiral.TangentAt(Domain.Mid);

            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoLength))
                curveBrep.Length = Spiral.Length;

            return true;
        }

        ///<summary>
        ///<para>Constructs a deep duplicate copy of the curve.</para>
        ///</summary>
        ///<returns>A new spiral curve if successful, null if not.</returns>
        public override CcCurve DuplicateCurve()
        {
            return IsValid ? new CcSpiralCurve(this) : null;
        }

        ///<summary>Estimate the length of the curve.</summary>
        ///<returns>
        ///An estimate of the length of the curve or double.NaN on failure.
        ///</returns>
        public override double GetLength()
        {
            // Returns the spiral's Circumference, not its Length, which UpdateBrep uses instead.
            return IsValid ? Spiral.Circumference : double.NaN;
        }

        /// <summary>
        /// The tolerance is ignored and the same value as GetLength() is returned.
        /// </summary>
        public override double GetLength(double fractionalTolerance)
        {
            return IsValid ? Spiral.Circumference : double.NaN;
        }

        /// <summary>
        /// Is the curve an arc?
        /// </summary>
        /// <param name="tolerance">The tolerance to apply if the function must perform a numerical evaluation.</param>
        /// <returns>true if the curve is an arc, false if the curve is not an arc or if it cannot be evaluated to be an arc.</returns>
        public override bool IsArc(double tolerance)
        {
            return false;
        }

        /// <summary>
        /// Determines whether the geometry lies in the provided plane.
        /// </summary>
        /// <param name="testPlane">The plane to test.</param>
        /// <param name="tolerance">The tolerance of the test.</param>
        /// <returns>true if the object lies in the provided plane, or false otherwise.</returns>
        public override bool IsInPlane(CcPlane testPlane, double tolerance)
        {
            // A negative tolerance is rejected before the spiral test runs.
            return IsValid && testPlane.IsValid && !(tolerance < 0) && Spiral.IsInPlane(testPlane, tolerance);
        }

        ///<summary>
        ///<para>Determines whether a curve is a segment of a line.</para>
        ///</summary>
        ///<param name="tolerance">Tolerance to use when performing test.</param>
        ///<returns>true if curve is a segment of a line.</returns>
        public override bool IsLinear(double tolerance)
        {
            return false;
        }

        ///<summary>
        /// Determines if this curve is planar (flat) to within a tolerance.
        /// It is surprising how many curves actually are not, due to
        /// tolerancing issues.
        ///</summary>
        ///<param name="tolerance">Tolerance to use for the test.</param>
        ///<returns>true if curve is planar; otherwise false.</returns>
        public override bool IsPlanar(double tolerance)
        {
            // Any valid spiral is reported as planar; tolerance is not used.
            return IsValid ? true : false;
        }

        ///<summary>
        /// Evaluate the curve's normal vector at curve parameter.
        ///</summary>
        ///<param name="t">Curve parameter to evaluate.</param>
        ///<returns>normal vector at the specified t.</returns>
        public override CcVector3d NormalAt(double t)
        {
            return IsValid ? Spiral.NormalAt(t) : CcVector3d.Unset;
        }
        
        public override CcPoint3d PointAt(double t)
        {
            return IsValid ? Spiral.PointAt(t) : CcPoint3d.Unset;
        }

        public override double ParameterAtLength(double length)
        {
            // On an invalid curve this returns 0, not NaN as the length methods do.
            if (!IsValid) return 0;
            return Spiral.ParameterAtLength(length);
        }

        ///<summary>
        /// Evaluate the curve's speed or tangent vector at curve parameter.
        ///</summary>
        ///<param name="t">Curve parameter to evaluate.</param>
        ///<returns>Speed or tangent vector at the specified t.</returns>
        public override CcVector3d TangentAt(double t)
        {
            return IsValid ? Spiral.TangentAt(t) : CcVector3d.Unset;
        }

        #region Virtual method

        /// <summary>
        /// Reverses a local copy and stores it back through the setter, so the change also applies
        /// if CcSpiral is a value type.
        /// </summary>
        protected override void DoReverse()
        {
            CcSpiral spiral = Spiral;
            spiral.Reverse();
            Spiral = spiral;
        }

        /// <summary>
        /// Returns true if the curve is a planar closed curve, or in some cases—such as a composite curve—if its segments are planar curves.
        /// </summary>
        /// <param name="plane">The output plane</param>
        /// <param name="tolerance">The tolerance of the test.</param>
        public override bool TryGetPlane(out CcPlane plane, double tolerance)
        {
            plane = CcPlane.Unset;
            if (!IsValid) return false;

            plane = Spiral.Plane;
            return true;
        }

        public override CcNurbsCurve ToCcNurbsCurve(bool createNewEndPoints)
        {
            // With createNewEndPoints true, the NURBS curve gets copies of the vertices; otherwise
            // it shares this curve's vertex objects.
            if (createNewEndPoints) return CcNurbsCurve.Create(Spiral.ToNurbsCurve(), VertexAtStart.DuplicatePoint(), VertexAtEnd.DuplicatePoint());
            else return CcNurbsCurve.Create(Spiral.ToNurbsCurve(), VertexAtStart, VertexAtEnd);
        }

        /// <summary>
        /// The result goes through the public Create, so it is a new curve with new vertices and a
        /// new edge id.
        /// </summary>
        public override CcCurve CopyParallel(CcVector3d vec)
        {
            return Create(Spiral.CopyParallel(vec));
        }

        public override CcCurve Offset(double offset)
        {
            return Create(Spiral.Offset(offset));
        }

        public override CcBoundingBox GetBoundingBox(bool accurate)
        {
            if (!IsValid) return CcBoundingBox.Empty;
            return Spiral.BoundingBox;
        }

        protected override bool GetIsValid()
        {
            return Spiral.IsValid;
        }

        protected override void ValidateObject()
        {
            CcMessageLog.ValidateCcPlane("Plane", Plane);
            CcMessageLog.ValidateNonNegativeDouble("Radius", Radius);
        }

        /// <summary>
        /// Creates a list of local coordinate systems for the given CcBeam1dProperties.
        /// </summary>
        protected override void CreateLCSs(CcBeam1dProperties beamProperties)
        {
            // Without a valid V3 vector no frames can be built, so LCSs is set to null instead of
            // an empty list.
            if (beamProperties.VectorV3.IsValid)
            {
                // X follows the tangent, reversed when OrientationReversed is set, and Z comes
                // from VectorV3. The first frame uses the start vertex, not PointAt(T0).
                CcCoordinateSystem lcs1 = CcCoordinateSystem.CreateFromXZ(VertexAtStart.Location,
                                                                          beamProperties.OrientationReversed ? -TangentAtStart : TangentAtStart, beamProperties.VectorV3);

                double param2 = Domain.T0 + Domain.Length * 0.25;
                CcCoordinateSystem lcs2 = CcCoordinateSystem.CreateFromXZ(PointAt(param2),
                                                                          beamProperties.OrientationReversed ? -TangentAt(param2) : TangentAt(param2), beamProperties.VectorV3);

                double param3 = Domain.T0 + Domain.Length * 0.5;
                CcCoordinateSystem lcs3 = CcCoordinateSystem.CreateFromXZ(PointAt(param3),
                                                                          beamProperties.OrientationReversed ? -TangentAt(param3) : TangentAt(param3), beamProperties.VectorV3);

                double param4 = Domain.T0 + Domain.Length * 0.75;
                CcCoordinateSystem lcs4 = CcCoordinateSystem.CreateFromXZ(PointAt(param4),
                                                                          beamProperties.OrientationReversed ? -TangentAt(param4) : TangentAt(param4), beamProperties.VectorV3);


                // Frames that fail to build are skipped, so the list can hold fewer than four
                // entries.
                beamProperties.LCSs = new List<CcCoordinateSystem>(4);
                if (lcs1 != null && lcs1.IsValid) beamProperties.LCSs.Add(lcs1);
                if (lcs2 != null && lcs2.IsValid) beamProperties.LCSs.Add(lcs2);
                if (lcs3 != null && lcs3.IsValid) beamProperties.LCSs.Add(lcs3);
                if (lcs4 != null && lcs4.IsValid) beamProperties.LCSs.Add(lcs4);
            }
            else beamProperties.LCSs = null;
        }

        #endregion Virtual method

        public override string ToString()
        {
            // The value shown as Height is TurnCount.
            return string.Format(CultureInfo.InvariantCulture, "Spiral curve {0}  ({1}, {2}, Radius={3}, Pitch={4}, Height={5})",
                                 Id, VertexAtStart.Id, VertexAtEnd.Id, Radius, Pitch, TurnCount);
        }

        #endregion CcCurve members
    }
}
