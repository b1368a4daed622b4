using GShark.Core;
using GShark.Geometry;
using GShark.Operation;
using OpenTK;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// NURBS ( = non-uniform rational basis spline) curve based on Rhino.Geometry.NurbsCurve
    /// </summary>
    [DebuggerDisplay("NURBS curve Id = {Id}, StartPoint = {VertexAtStart.Id}, EndPoint = {VertexAtEnd.Id}, SurfacesCount = {Parents.Count}")]
    public sealed class CcNurbsCurve : CcSimpleCurve
    {
        #region fields
        internal Rhino.Geometry.NurbsCurve _nurbsCurve;
        #endregion fields

        #region operators
        
        /// <summary>
        /// Builds a GShark curve from the same degree, control points and weights. Length,
        /// ParameterAtLength and GetBoundingBox go through this conversion.
        /// </summary>
        public static explicit operator GShark.Geometry.NurbsCurve(CcNurbsCurve other)
        {
            // Rhino stores two fewer knots than the textbook vector of degree + count + 1 values,
            // so the first and last knots are repeated once more before the vector is handed to
            // GShark. For example, Rhino knots {0, 0, 0.5, 1, 1} become {0, 0, 0, 0.5, 1, 1, 1}.
            KnotVector knots = new KnotVector(other.Knots.Count + 2);
            knots.Add(other.Knots.First());
            knots.AddRange(other.Knots);
            knots.Add(other.Knots.Last());
            var points = new List<Point4>(other.ControlPointsCount);

            for (int i = 0; i < other.ControlPointsCount; i++)
            {
                var p = other.ControlPoints[i];
                points.Add(new Point4(p.X, p.Y, p.Z, p.Weight));
            }

            return new GShark.Geometry.NurbsCurve(other.Degree, knots, points);
        }

        #endregion operators

        #region static

        /// <summary>
        /// Rounds every knot to at least 5 significant decimals. This removes tiny differences
        /// between knots that should be equal. The input array is never modified; a rounded copy is
        /// returned.
        /// </summary>
        public static double[] FixToleranceErrorsInKnotVector(double[] knotVector)
        {
            var newKnotVector = knotVector.ToArray();

            // With a coordinate tolerance of 1e-3 this gives 3 decimals, which the next check
            // raises to 5. With 1e-8 it gives 8.
            int decimals = (int)(-Math.Log10(CcSettings.CoordinateTolerance));
            if (decimals < 5)
            {
                decimals = 5;
            }
            for (int i = 0; i < newKnotVector.Length; i++)
            {
                newKnotVector[i] = CcMathHelper.RoundToSignificantDecimals(newKnotVector[i], decimals);
            }

            return newKnotVector;
        }

        #endregion static

        #region Methods - Create

        /// <summary>
        /// Gets the number of segments used to approximate the curve.
        /// </summary>
        /// <param name="smoothingQuality"> Smoothing quality that determines how smooth the approximation will be. </param>
        /// <returns> Number of approximation segments. </returns>
        public override int ApproximationSegmentsCount(SmoothingQuality smoothingQuality)
        {
            if (!GetIsValid())
            {
                return 0;
            }

            // The segment count grows with the number of control points. For example, a factor of
            // 4 with 6 control points gives 24 segments. An invalid curve yields 0.
            return SmoothingFactor.ControlPoints(smoothingQuality) * ControlPointsCount;
        }

        /// <summary>
        /// Creates a polyline approximation of the curve.
        /// </summary>
        /// <param name="numSegments"> Number of curve segments, that determines how smooth the approximation will be. </param>
        /// <param name="reversed"> Whether the approximation will be created from the END to the START. </param>
        /// <returns> Array of 3D points, a result of approximation. </returns>
        public override CcPoint3d[] Approximate(int numSegments, bool reversed = false)
        {
            if (!GetIsValid())
            {
                return null;
            }

            var interval = this.Domain;

            // A curve with almost no length is returned as just its two end points, whatever
            // numSegments is.
            if (this.Length < CcSettings.ZeroTolerance)
            {
                return reversed
                    ? new CcPoint3d[] { PointAt(interval.T1), PointAt(interval.T0) }
                    : new CcPoint3d[] { PointAt(interval.T0), PointAt(interval.T1) };
            }

            // The loop adds numSegments + 1 points in total: both ends plus numSegments - 1
            // interior samples. numSegments must be positive, because 0 divides the domain by
            // zero.
            List<CcPoint3d> points = new List<CcPoint3d>(numSegments);
            double deltaT = interval.Length / numSegments;

            if (reversed)
            {
                // The exact domain ends are evaluated separately rather than through i * deltaT.
                // This keeps rounding from shifting the end points.
                points.Add(PointAt(interval.T1));
            }
            else
            {
                points.Add(PointAt(interval.T0));
            }

            for (int i = 1; i < numSegments; i++)
            {
                double t = reversed ? interval.T1 - i * deltaT : interval.T0 + i * deltaT;
                points.Add(PointAt(t));
            }

            if (reversed)
            {
                points.Add(PointAt(interval.T0));
            }
            else
            {
                points.Add(PointAt(interval.T1));
            }

            return points.ToArray();
        }

        protected override bool GetIsValid()
        {
            return _nurbsCurve != null && _nurbsCurve.IsValid;
        }

        internal override Vector3h[] Normals3h(int numSegments)
        {
            // Returns null as soon as any sample has no valid normal. For example, on a straight
            // span the curvature is zero and no unit normal exists. Callers get either a full
            // array of numSegments + 1 normals or nothing.
            if (!GetIsValid() || numSegments <= 0) { return null; }

            double deltaT = this.Domain.Length / numSegments;
            CcVector3d normal = NormalAt(Domain.T0);
            if (!normal.IsValid) { return null; }

            List<Vector3h> normals = new List<Vector3h>(numSegments);
            normals.Add(normal.ToVector3h());

            for (int i = 1; i < numSegments; i++)
            {
                CcVector3d normalAt = NormalAt(Domain.T0 + i * deltaT);
                if (!normalAt.IsValid) { return null; }
                normals.Add(normalAt.ToVector3h());
            }

            CcVector3d normalAtEnd = NormalAt(Domain.T1);
            if (!normalAtEnd.IsValid) { return null; }
            normals.Add(normalAtEnd.ToVector3h());

            return normals.ToArray();
        }

        /// <summary>
        /// Initializes a new instance of the CcNurbsCurve class. Uninitialized nurbscurve.
        /// </summary>
        public CcNurbsCurve(int degree, int pointsCount) : base(null, null, 0)
        {
            // Rhino allocates the control point and knot arrays for the given degree and count,
            // but their values are not set yet. Callers fill in control points and knots before
            // CreateGeometry.
            _nurbsCurve = new Rhino.Geometry.NurbsCurve(degree, pointsCount);
        }

        /// <summary>
        /// Initializes a new instance of the CcNurbsCurve class. Uninitialized nurbscurve.
        /// </summary>
        public CcNurbsCurve(bool rational, int degree, int pointsCount) : base(null, null, 0)
        {
            // The first argument is the dimension, which is always 3. The order is passed as
            // degree + 1.
            _nurbsCurve = new Rhino.Geometry.NurbsCurve(3, rational, degree + 1, pointsCount);
        }

        /// <summary>
        /// Shallow copy with a change of start/end vertices and id
        /// </summary>
        public CcNurbsCurve(CcNurbsCurve nurbsCurve, CcPoint startVertex, CcPoint endVertex, int id, IEnumerable<CcGeometryBase> parentSurfacesIds = null, List<CcPoint3d> samplePoints = null) : base(startVertex, endVertex, id, parentSurfacesIds)
        {
            // Without both end vertices, no geometry is copied. The new object then holds a null
            // curve and reports itself invalid.
            if (startVertex == null || endVertex == null)
            {
                _nurbsCurve = null;
            }
            else
            {
                // The Rhino curve is duplicated, so later edits to either object do not affect the
                // other.
                _nurbsCurve = new Rhino.Geometry.NurbsCurve(nurbsCurve._nurbsCurve);
            }
            SamplePoints = samplePoints;
            CreateGeometry();
        }

        private CcNurbsCurve(CcNurbsCurve curve) : base(curve)
        {
            _nurbsCurve = new Rhino.Geometry.NurbsCurve(curve._nurbsCurve);

            if (curve.SamplePoints != null)
            {
                // Capacity is at least 1 so an empty sample list still gets a usable list. The
                // points themselves are copied into a new list, not shared.
                SamplePoints = new List<CcPoint3d>(curve.SamplePoints.Count > 0 ? curve.SamplePoints.Count : 1);
                foreach (var sp in curve.SamplePoints) { SamplePoints.Add(sp); }
            }
        }

        /// <summary>
        /// Initializes a new instance of the CcNurbsCurve class.
        /// </summary>
        internal static CcNurbsCurve Create(Rhino.Geometry.NurbsCurve nurbsCurve, CcPoint startVertex, CcPoint endVertex)
        {
            // The constructor's freshly allocated curve is replaced right away by the passed Rhino
            // curve, which is kept by reference and not copied. Callers pass a new or duplicated
            // curve for that reason.
            CcNurbsCurve curve = new CcNurbsCurve(nurbsCurve.Degree, nurbsCurve.Points.Count())
            {
                _nurbsCurve = nurbsCurve
            };

            // Separated first and last knot from others
            curve.NormalizeKnotVector();

            // The knots are normalized before the vertices are attached and the geometry is built.
            // Evaluation and the GShark conversion therefore always see a domain of [0, 1].
            curve.Id = CcGlobals.NewEdgeId();
            curve.VertexAtStart = startVertex;
            curve.VertexAtEnd = endVertex;
            // Registering this curve as a parent of both vertices links the topology both ways. A
            // null vertex throws here.
            curve.VertexAtStart.AddParent(curve);
            curve.VertexAtEnd.AddParent(curve);
            curve.CreateGeometry();

            // Returns null rather than an invalid curve. The vertices keep the parent link added
            // above even in that case.
            if (!curve.IsValid) { return null; }

            return curve;
        }

        /// <summary>
        /// Initializes a new instance of the CcNurbsCurve class.
        /// </summary>
        public static CcNurbsCurve Create(GShark.Geometry.NurbsCurve gNurbsCurve, CcPoint startVertex, CcPoint endVertex)
        {
            // The degree and control point count match those of the GShark curve, so the Rhino
            // knot array has exactly Knots.Count - 2 slots.
            CcNurbsCurve curve = new CcNurbsCurve(gNurbsCurve.Degree, gNurbsCurve.ControlPoints.Count());
            Rhino.Geometry.NurbsCurve nurbsCurve = new Rhino.Geometry.NurbsCurve(gNurbsCurve.Degree, gNurbsCurve.ControlPoints.Count());

            // Rhino.Geometry.NurbsCurve.CreateControlPointCurve have pairs of two edge knots, 
            // for example {0, 0, 2, 4, 6, 8, 10, 12, 12}, GShark have only one edge knot pair {..., 2, 4, 6, 8, 10, ...}
            for (int i = 1; i < gNurbsCurve.Knots.Count - 1; i++)
                nurbsCurve.Knots[i - 1] = gNurbsCurve.Knots[i];

            // The GShark W value is passed as the Rhino weight.
            for (int i = 0; i < nurbsCurve.Points.Count; i++)
                nurbsCurve.Points[i] = new Rhino.Geometry.ControlPoint(gNurbsCurve.ControlPoints[i].X, gNurbsCurve.ControlPoints[i].Y, gNurbsCurve.ControlPoints[i].Z, gNurbsCurve.ControlPoints[i].W);

            curve._nurbsCurve = nurbsCurve;

            // Separated first and last knot from others
            curve.NormalizeKnotVector();

            curve.Id = CcGlobals.NewEdgeId();
            curve.VertexAtStart = startVertex;
            curve.VertexAtEnd = endVertex;
            curve.VertexAtStart.AddParent(curve);
            curve.VertexAtEnd.AddParent(curve);
            curve.CreateGeometry();

            if (!curve.IsValid) { return null; }

            return curve;
        }

        /// <summary>
        /// Initializes a new instance of the CcNurbsCurve class.
        /// </summary>
        public static CcNurbsCurve Create(int degree, IEnumerable<CcPoint3d> ctrlPoints)
        {
            // Uses a uniform clamped knot vector on [0, 1]. New end vertices are made at the first
            // and last control points, which lie on a clamped curve's ends.
            int pointsCount = ctrlPoints.Count();
            var curve = new CcNurbsCurve(degree, pointsCount);

            for (int i = 0; i < pointsCount; i++)
            {
                curve.SetControlPoint(i, ctrlPoints.ElementAt(i));
            }
            curve.SetUniformKnotVector();
            curve.Id = CcGlobals.NewEdgeId();
            curve.VertexAtStart = new CcPoint(ctrlPoints.First());
            curve.VertexAtEnd = new CcPoint(ctrlPoints.Last());
            curve.VertexAtStart.AddParent(curve);
            curve.VertexAtEnd.AddParent(curve);
            curve.CreateGeometry();
            if (!curve.IsValid) { return null; }

            return curve;
        }

        /// <summary>
        /// Initializes a new instance of the CcNurbsCurve class.
        /// </summary>
        public static CcNurbsCurve Create(int degree, IEnumerable<CcPoint3d> ctrlPoints, IEnumerable<double> knotsVector, IEnumerable<double> weights, CcPoint startVertex = null, CcPoint endVertex = null)
        {
            // The curve is treated as rational only when a weight differs from 1 and there is
            // exactly one weight per control point. Otherwise all weights stay 1 and the weights
            // are ignored.
            bool rational = weights != null && weights.Where(w => w != 1).Count() > 0 && weights.Count() == ctrlPoints.Count();

            int pointsCount = ctrlPoints.Count();
            var curve = new CcNurbsCurve(degree, pointsCount);

            int i = 0;
            foreach (var point in ctrlPoints)
            {
                if (rational)
                {
                    curve.SetControlPoint(i, point, weights.ElementAt(i));
                }
                else
                {
                    curve.SetControlPoint(i, point);
                }
                i++;
            }

            i = 0;
            // knotsVector must hold exactly the Rhino knot count, degree + points - 1 values.
            // Supplying more throws on the indexer.
            foreach (double s in knotsVector)
            {
                curve.SetKnot(i, s);
                i++;
            }
            curve.NormalizeKnotVector();
            // Unlike the other factories, this one does not register the curve as a parent of the
            // vertices.
            curve.VertexAtStart = startVertex ?? new CcPoint(ctrlPoints.First());
            curve.VertexAtEnd = endVertex ?? new CcPoint(ctrlPoints.Last());
            curve.Id = CcGlobals.NewEdgeId();
            curve.CreateGeometry();
            if (!curve.IsValid) { return null; }

            return curve;
        }

        /// <summary>
        /// Initializes a new instance of the CcNurbsCurve class by interpolation through the specified
        /// points lying between two vertices, and a given degree. 
        /// </summary>
        /// <param name="degree"> Degree of curve. Must be positive. </param>
        /// <param name="samplePoints">List of points lying between start and end points.</param>
        /// <param name="startVertex">start vertex.</param>
        /// <param name="endVertex">end vertex.</param>
        /// <param name="id">Id of the curve.</param>
        /// <param name="parentSurfacesIds">Id of parent surface.</param>
        /// <param name="createSurface">If true, additional operations can be triggered that cause extra surface perturbations</param>
        /// <returns> NurbsCurve on success, null on failure. </returns>
        public static CcNurbsCurve CreateThroughPoints(int degree, IEnumerable<CcPoint3d> samplePoints, CcPoint startVertex, CcPoint endVertex, int id, IEnumerable<CcGeometryBase> parentSurfacesIds = null, bool createSurface = true)
        {
            // The vertices are put at both ends of the interpolation points, so the fitted curve
            // passes through them. samplePoints should hold only the interior points.
            var sPoints = new List<Point3>();
            sPoints.Add(new Point3(startVertex.Location.X, startVertex.Location.Y, startVertex.Location.Z));

            foreach (var cPt in samplePoints)
            {
                sPoints.Add(new Point3(cPt.X, cPt.Y, cPt.Z));
            }

            sPoints.Add(new Point3(endVertex.Location.X, endVertex.Location.Y, endVertex.Location.Z));

            GShark.Geometry.NurbsCurve ns = null;

            if (CcMessageLog.Active) { CcMessageLog.Init(0, CcCurveType.NurbsCurve, nameof(CreateThroughPoints)); }
            // A GShark failure is logged when logging is active, and the method then returns null.
            // Other exception types propagate.
            try { ns = (GShark.Geometry.NurbsCurve)GShark.Fitting.Curve.Interpolated(sPoints, degree); }
            catch (GShark.Exceptions.GSharkException g)
            {
                if (CcMessageLog.Active) { CcMessageLog.AddError(g.Message); }
            }

            if (ns == null) { return null; }

            int pointsCount = ns.ControlPoints.Count;
            // The GShark curve's knots are copied and rescaled to [0, 1]. That keeps the
            // parameterization used in the fit.
            var curve = new CcNurbsCurve(degree, pointsCount);

            int i = 0;
            foreach (var point in ns.ControlPoints)
            {
                curve.SetControlPoint(i, new CcControlPoint(point.X, point.Y, point.Z, point.W));
                i++;
            }

            for (int k = 1; k < ns.Knots.Count - 1; k++)
                curve.SetKnot(k - 1, ns.Knots[k]);
            curve.NormalizeKnotVector();

            // Only the interior samples are stored, not the vertices. The transform methods move
            // them along with the control points.
            curve.SamplePoints = samplePoints.ToList();
            curve.VertexAtStart = startVertex;
            curve.VertexAtEnd = endVertex;
            curve.Id = id;
            // The curve is not registered as a parent of the vertices here; only the parent
            // surfaces are set.
            if (parentSurfacesIds != null) { curve.SetParents(parentSurfacesIds); }
            curve.CreateGeometry();

            if (!curve.IsValid) { return null; }
            return curve;
        }

        #endregion Methods - Create

        #region Properties

        public bool HasBezierSpans { get { return _nurbsCurve.HasBezierSpans; } }

        public bool IsRational { get { return _nurbsCurve.IsRational; } }

        /// <summary> Gets the order of the curve. </summary>
        /// <remarks> Order = Degree + 1 </remarks>
        public override int Order { get { return _nurbsCurve.Order; } }

        /// <summary> List of control points of the nurbsCurve. </summary>
        public List<CcControlPoint> ControlPoints
        {
            // Each call builds a new list, so code that indexes ControlPoints[i] in a loop
            // rebuilds the list on every access.
            get
            {
                var ctrlPoints = new List<CcControlPoint>(_nurbsCurve.Points.Count);

                for (int i = 0; i < _nurbsCurve.Points.Count; i++)
                {
                    ctrlPoints.Add((CcControlPoint)_nurbsCurve.Points[i]);
                }

                return ctrlPoints;
            }
        }

        public int ControlPointsCount { get { return _nurbsCurve.Points.Count; } }

        /// <summary> List of knots of the nurbsCurve. </summary>
        public List<double> Knots { get { return _nurbsCurve.Knots.ToList<double>(); } }

        public int KnotsCount { get { return _nurbsCurve.Knots.Count; } }

        public List<CcPoint3d> SamplePoints { get; private set; }

        public override CcCurveType CurveType { get { return CcCurveType.NurbsCurve; } }

        /// <summary>
        /// Curve's degree.
        /// </summary>
        public override int Degree { get { return _nurbsCurve.Degree; } }

        public override int T3dDegree { get; internal set; }

        /// <summary>
        /// The parameter domain of the curve. The domain is an interval, i.e., an open or closed interval bounded by two real numbers. See @Interval.
        /// </summary>
        public override CcInterval Domain
        {
            get { return (CcInterval)_nurbsCurve.Domain; }
        }

        public override bool IsClosed
        {
            get { return _nurbsCurve.IsClosed; }
        }

        public override bool IsLine
        {
            // Only the count of control points is checked. A two-point curve with any degree
            // counts as a line, and straight curves with more points do not.
            get { return ControlPointsCount == 2; }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Set the domain of the NURBS curve.
        /// </summary>
        public void SetDomain(CcInterval interval)
        {
            // Rhino rescales the knots to the new interval, so the normalized [0, 1] domain kept
            // by the factories no longer holds after this call.
            _nurbsCurve.Domain = (Rhino.Geometry.Interval)interval;
        }

        /// <summary>
        /// Determines whether two curves are geometrically same.
        /// They must have the same degree, same weights and control points.
        /// </summary>
        public static bool AreGeometricallySame(CcNurbsCurve curveA, CcNurbsCurve curveB)
        {
            return AreGeometricallySame(curveA, curveB, CcSettings.CoordinateTolerance);
        }

        /// <summary>
        /// Determines whether two curves are geometrically same.
        /// They must have the same degree, same weights and control points.
        /// </summary>
        /// <param name="tolerance">Maximum distance allowed between control points.</param>
        public static bool AreGeometricallySame(CcNurbsCurve curveA, CcNurbsCurve curveB, double tolerance)
        {
            if (curveA == null || !curveA.IsValid || curveB == null || !curveB.IsValid)
            {
                return false;
            }

            if (curveA.Degree != curveB.Degree)
            {
                return false;
            }

            if (curveA.ControlPointsCount != curveB.ControlPointsCount)
            {
                return false;
            }

            for (int i = 0; i < curveA.ControlPointsCount; i++)
            {
                var point = curveA.ControlPoints[i];
                var pA = point.Location;

                // A pair matches only when both location and weight are within tolerance. Control
                // points are compared index by index, so a reversed copy of the same curve is not
                // equal.
                if (pA.EpsilonEquals(curveB.ControlPoints[i].Location, tolerance))
                {
                    if (CcMath.EpsilonEquals(curveA.ControlPoints[i].Weight, curveB.ControlPoints[i].Weight, tolerance))
                    {
                        continue;
                    }
                }

                return false;
            }

            // Knots use a fixed, very tight tolerance, independent of the tolerance argument. The
            // knot counts are equal because degree and control point count already match.
            for (int i = 0; i < curveA.KnotsCount; i++)
            {
                if (!CcMath.EpsilonEquals(curveA.Knots[i], curveB.Knots[i], 0.00000000023283064365386963))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether the curve is a circle.
        /// </summary>
        public bool IsCircle()
        {
            return _nurbsCurve.IsCircle(CcSettings.ZeroTolerance);
        }

        /// <summary>
        /// Determines whether the curve is a circle.
        /// </summary>
        /// <param name="tolerance"> For determining if the start and end are in the same place and if the maximum error between a circle and the curve is within tolerance. </param>
        public bool IsCircle(double tolerance)
        {
            return _nurbsCurve.IsCircle(tolerance);
        }

        /// <summary>
        /// Verifies that a curve is arc (can have multiple spans) that has constant curvature and constant torsion (unless it lies in a plane)
        /// </summary>
        public bool IsCircularArc()
        {
            return _nurbsCurve.IsArc(CcSettings.ZeroTolerance);
        }

        /// <summary>
        /// Verifies that a curve is arc (can have multiple spans) that has constant curvature and constant torsion (unless it lies in a plane)
        /// </summary>
        /// <param name="tolerance">Tolerance used for the test.</param>
        public bool IsCircularArc(double tolerance)
        {
            return _nurbsCurve.IsArc(tolerance);
        }

        /// <summary>
        /// Determines whether the curve is an ellipse.
        /// </summary>
        public bool IsEllipse()
        {
            return _nurbsCurve.IsEllipse(CcSettings.ZeroTolerance);
        }

        /// <summary>
        /// Determines whether the curve is an ellipse.
        /// </summary>
        /// <param name="tolerance"> For determining if the maximum error between an ellipse and the curve is within tolerance. </param>
        public bool IsEllipse(double tolerance)
        {
            return _nurbsCurve.IsEllipse(tolerance);
        }
        public bool IsPolyline()
        {
            return _nurbsCurve.IsPolyline();
        }

        /// <summary> Sets the location of a NURBS curve control point. </summary> <param name="index"> The index of a curve control point. </param>
        /// <param name="point"> Value to set as coordinates of control point. </param>
        /// <returns> True on success, false on failure. </returns>
        public bool SetControlPoint(int index, CcControlPoint point)
        {
            return _nurbsCurve.Points.SetPoint(index, point.Location, point.Weight);
        }

        /// <summary> Sets the location of a NURBS curve control point. </summary> <param name="index"> The index of a curve control point. </param>
        /// <param name="point"> Value to set as coordinates of control point. </param>
        /// <returns> True on success, false on failure. </returns>
        public bool SetControlPoint(int index, CcPoint3d point)
        {
            return _nurbsCurve.Points.SetPoint(index, point);
        }

        /// <summary> Sets the location of a NURBS curve control point. </summary> <param name="index"> The index of a curve control point. </param>
        /// <param name="point"> Value to set as coordinates of control point. </param>
        /// <returns> True on success, false on failure. </returns>
        public bool SetControlPoint(int index, CcPoint4d point)
        {
            return _nurbsCurve.Points.SetPoint(index, point);
        }

        /// <summary> Sets the location of a NURBS curve control point. </summary>
        /// <param name="index"> The index of a curve control point. </param>
        /// <param name="point"> Value to set as coordinates of control point. </param>
        /// <param name="weight"> Value of the control point's weight. </param>
        /// <returns> True on success, false on failure. </returns>
        public bool SetControlPoint(int index, CcPoint3d point, double weight)
        {
            return _nurbsCurve.Points.SetPoint(index, point, weight);
        }

        /// <summary> Sets the location of a NURBS curve control point. </summary>
        /// <param name="index"> The index of a curve control point. </param>
        /// <param name="x"> x coordinate value to set. </param>
        /// <param name="y"> y coordinate value to set. </param>
        /// <param name="z"> z coordinate value to set. </param>
        /// <returns> True on success, false on failure. </returns>
        public bool SetControlPoint(int index, double x, double y, double z)
        {
            return _nurbsCurve.Points.SetPoint(index, x, y, z);
        }

        /// <summary> Sets the location of a NURBS curve control point. </summary>
        /// <param name="index"> The index of a curve control point. </param>
        /// <param name="x"> x coordinate value to set. </param>
        /// <param name="y"> y coordinate value to set. </param>
        /// <param name="z"> z coordinate value to set. </param>
        /// <param name="weight"> Value of the control point's weight. </param>
        /// <returns> True on success, false on failure. </returns>
        public bool SetControlPoint(int index, double x, double y, double z, double weight)
        {
            return _nurbsCurve.Points.SetPoint(index, x, y, z, weight);
        }

        public void SetKnot(int index, double value)
        {
            _nurbsCurve.Knots[index] = value;
        }

        /// <summary>
        /// Sets a uniform knot vector on the domain [0, 1].
        /// </summary>
        public void SetUniformKnotVector()
        {
            int degree = _nurbsCurve.Degree;
            // q is the number of interior knots. For degree 3 with 7 knots, q = 1 and the knots
            // are {0, 0, 0, 0.5, 1, 1, 1}. With degree 2 and 6 knots, q = 2 and the knots are {0,
            // 0, 1/3, 2/3, 1, 1}.
            int q = _nurbsCurve.Knots.Count - (2 * degree);
            double delta;
            for (int i = 0; i < degree; i++)
            {
                _nurbsCurve.Knots[i] = 0.0;
            }
            for (int i = degree; i < degree + q; i++)
            {
                delta = (i - degree + 1.0) / (q + 1.0);
                _nurbsCurve.Knots[i] = delta;
            }
            for (int i = degree + q; i < _nurbsCurve.Knots.Count; i++)
            {
                _nurbsCurve.Knots[i] = 1.0;
            }
        }

        /// <summary> Rescales the NURBS curve's knot vector to the range [0, 1]. </summary>
        public void NormalizeKnotVector()
        {
            double[] knots = NormalizeKnotVector(_nurbsCurve.Knots);
            for (int i = 0; i < KnotsCount; i++)
            {
                _nurbsCurve.Knots[i] = knots[i];
            }
        }

        public static double[] NormalizeKnotVector(IEnumerable<double> knotVector)
        {
            // A descending vector is reversed first, so the output is always ascending.
            double[] knots = knotVector.First() > knotVector.Last() ? knotVector.Reverse().ToArray() : knotVector.ToArray();

            double shift0 = knots.First();
            // A negative first knot is shifted to 0. The min-max rescale below maps the first knot
            // to 0 in every case.
            if (shift0 < 0)
            {
                for (int i = 0; i < knots.Length; i++)
                {
                    knots[i] = knots[i] - shift0;
                }
            }

            double min = knots.First();
            double max = knots.Last();

            // An already normalized vector is returned unchanged. When all knots are equal, max -
            // min is zero and the rescale yields NaN.
            if (min == 0 && max == 1) { return knots; }

            for (int i = 0; i < knots.Count(); i++)
            {
                knots[i] = (knots.ElementAt(i) - min) / (max - min);
            }

            return knots;
        }

        /// <summary> Set the specified weight on an control point. </summary>
        /// <param name="index"> The index of a control point. </param>
        /// <param name="weight"> Value of the control point's weight. </param>
        /// <returns> True on success, false on failure. </returns>
        public bool SetWeight(int index, double weight)
        {
            return _nurbsCurve.Points.SetWeight(index, weight);
        }


        /// <summary>
        /// Determines whether a curve is degree 1 or if all its control vertices are control polygon are colinear.
        /// </summary>
        /// <param name="line"> The line. </param>
        /// <returns> true if line, false otherwise. </returns>
        public bool TryGetLine(out CcLineSegment line)
        {
            // Degree 1 is reported as a line even with more than two control points. The segment
            // then joins only the end points.
            if (Degree == 1 || IsLinear())
            {
                line = new CcLineSegment(PointAtStart, PointAtEnd);
                return true;
            }

            line = CcLineSegment.Unset;
            return false;
        }

        /// <summary>
        /// Determines whether a curve is a circle.
        /// </summary>
        /// <param name="circle"> The circle. </param>
        /// <returns> true if circle, false otherwise. </returns>
        public bool TryGetCircle(out CcCircle circle)
        {
            return TryGetCircle(out circle, CcSettings.ZeroTolerance);
        }

        /// <summary>
        /// Determines whether a curve is a circle.
        /// </summary>
        /// <param name="circle"> The circle. </param>
        /// <param name="tolerance"> The tolerance. </param>
        /// <returns> true if circle, false otherwise. </returns>
        public bool TryGetCircle(out CcCircle circle, double tolerance)
        {
            circle = CcCircle.Unset;
            Rhino.Geometry.Circle c = Rhino.Geometry.Circle.Unset;
            bool is_circle = _nurbsCurve.TryGetCircle(out c, tolerance);
            if (is_circle) { circle = (CcCircle)c; }
            return is_circle;
        }

        /// <summary>
        /// Determines whether a curve can be treated as an Arc. 
        /// </summary>
        public bool TryGetCircularArc(out CcCircularArc arc)
        {
            // The default tolerance is the coordinate tolerance here, while TryGetCircle and the
            // Is* checks use the zero tolerance.
            return TryGetCircularArc(out arc, CcSettings.CoordinateTolerance);
        }

        /// <summary>
        /// Determines whether a curve can be treated as an Arc. 
        /// </summary>
        public bool TryGetCircularArc(out CcCircularArc arc, double tolerance)
        {
            arc = CcCircularArc.Unset;
            Rhino.Geometry.Arc a = Rhino.Geometry.Arc.Unset;
            bool is_arc = _nurbsCurve.TryGetArc(out a, tolerance);
            if (is_arc) { arc = (CcCircularArc)a; }
            return is_arc;
        }

        /// <summary>
        /// Determines whether a curve can be treated as an Ellipse. 
        /// </summary>
        public bool TryGetEllipse(out CcEllipse ellipse)
        {
            return TryGetEllipse(out ellipse, CcSettings.CoordinateTolerance);
        }

        /// <summary>
        /// Determines whether a curve can be treated as an Ellipse. 
        /// </summary>
        public bool TryGetEllipse(out CcEllipse ellipse, double tolerance)
        {
            ellipse = CcEllipse.Unset;
            Rhino.Geometry.Ellipse e = default(Rhino.Geometry.Ellipse);
            bool is_ellipse = _nurbsCurve.TryGetEllipse(out e, tolerance);
            if (is_ellipse) { ellipse = (CcEllipse)e; }
            return is_ellipse;
        }

        public bool TryGetPolyline(out CcPolyline polyline)
        {
            polyline = null;
            bool isValid = _nurbsCurve.TryGetPolyline(out var lp);
            if (isValid)
            {
                polyline = new CcPolyline(lp.Count);
                foreach (var lpt in lp) { polyline.Add(lpt); }
            }
            return isValid;
        }

        /// <summary> Increases the degree of the curve. </summary>
        /// <param name="desiredDegree"> Desired degree (&gt; nurbscurve degree)</param>
        public void IncreaseDegree(int desiredDegree)
        {
            _nurbsCurve.IncreaseDegree(desiredDegree);
        }

        /// <summary>
        /// Translate points to plane.
        /// Find the closest point from plane to every control point and translate them.
        /// </summary>
        /// <param name="plane"></param>
        public void TranslateControlPointsToPlane(CcPlane plane)
        {
            for (int i = 0; i < _nurbsCurve.Points.Count; i++)
            {
                // Only locations are changed; weights are kept. The curve then lies in the plane
                // only if its control points do.
                Point3d point = _nurbsCurve.Points[i].Location;
                CcPoint3d pt = plane.ClosestPoint(point);
                _nurbsCurve.Points.SetPoint(i, pt, _nurbsCurve.Points[i].Weight);
            }
        }

        /// <summary>
        /// Returns a trimmed copy of this nurbscurve. 
        /// </summary>
        /// <param name="t1"> The first value for parameter t. </param>
        /// <param name="t2"> The second value for parameter t. </param>
        /// <returns>
        /// A new CcNurbsCurve if success, or null if input parameters are invalid or trimming fails.
        /// </returns>
        public override CcCurve GetTrimmed(double t1, double t2)
        {
            // The parameters must satisfy T0 <= t1 <= t2 <= T1, or null is returned. The result
            // has new vertices at the trimmed ends and a new edge id.
            if (t1 < this.Domain.T0 || t2 > this.Domain.T1 || t1 > t2) { return null; }

            var c = _nurbsCurve.Trim(t1, t2) as Rhino.Geometry.NurbsCurve;
            if (c != null)
            {
                return CcNurbsCurve.Create(c, new CcPoint(c.PointAtStart), new CcPoint(c.PointAtEnd));
            }
            return null;
        }

        internal override CcBrep CreateBrep()
        {
            if (!_nurbsCurve.IsValid) { return null; }

            var brep = new CcCurveBrep(this);
            if (!UpdateBrep(brep)) { return null; }
            return brep;
        }

        public override bool UpdateBrep(CcBrep brep)
        {
            var nurbBrep = brep as CcCurveBrep;

            // Each FastMode flag skips its part, and the brep then keeps whatever value it had for
            // that field.
            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox))
            {
                nurbBrep.BoundingBox = GetBoundingBox(true);
            }

            nurbBrep.Centroid = PointAtMid;
            nurbBrep.TangentAtCentroid = TangentAtMid;

            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoLength))
            {
                nurbBrep.Length = GetLength();
            }
            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoPlane))
            {
                nurbBrep.Plane = TryGetPlane(out var plane) ? plane : CcPlane.Unset;
            }
            return true;
        }

        /// <summary>
        /// Copy of this curve moved by <paramref name="vec"/>; null when this curve is not valid.
        /// </summary>
        public override CcCurve CopyParallel(CcVector3d vec)
        {
            var copy = DuplicateCurve();
            if (copy == null || !copy.Translate(vec))
            {
                return null;
            }
            return copy;
        }

        /// <summary>
        /// An offset in the curve's plane is not available for this curve type, as for
        /// <see cref="CcPolylineCurve"/>.
        /// </summary>
        public override CcCurve Offset(double offset)
        {
            throw new NotImplementedException();
        }

        public override CcCurve DuplicateCurve()
        {
            if (!IsValid)
            {
                return null;
            }

            return new CcNurbsCurve(this);
        }

        public double GetLength(bool accurate)
        {
            // The accurate flag is not used. The length always comes from the GShark conversion.
            return !IsValid || CcGlobals.FastMode.HasFlag(CcFastMode.NoLength) ? double.NaN :
                 ((GShark.Geometry.NurbsCurve)this).Length;
        }

        public override double GetLength()
        {
            if (!GetIsValid() || CcGlobals.FastMode.HasFlag(CcFastMode.NoLength)) { return double.NaN; }

            // Order 2 is a polyline through the control points, so its length is exact without
            // integration.
            if (Order == 2)
            {
                return new CcPolyline(this.ControlPoints.Select(cp => cp.Location)).Length;
            }

            return base.GetLength(CcSettings.FractionalTolerance);
        }

        public override double GetLength(double fractionalTolerance)
        {
            if (!GetIsValid() || CcGlobals.FastMode.HasFlag(CcFastMode.NoLength) || fractionalTolerance <= 0)
            {
                return double.NaN;
            }

            if (Order == 2)
            {
                return new CcPolyline(this.ControlPoints.Select(cp => cp.Location)).Length;
            }

            return base.GetLength(fractionalTolerance);
        }

        /// <summary>
        /// Check if the curve (or if curved segments into which it divides if there are multiple segments) 
        /// are circular arcs and that it is not closed, linear, or planar to perturbations of tolerance. 
        /// </summary>
        /// <param name="tolerance">Tolerance for all calculations.</param>
        /// <returns>True on success, false on failure.</returns>
        public override bool IsArc(double tolerance)
        {
            // Closed and straight curves are never arcs. An invalid or self-intersecting polygon
            // of control points rules out an arc; otherwise Rhino's test decides.
            if (IsClosed || IsLinear(tolerance)) { return false; }
            if (ControlPointsCount == 3 && Order == 3) { return _nurbsCurve.IsArc(tolerance); }

            var polygon = new CcPolygon(this.ControlPoints.Select(cp => cp.Location), false);
            
            if (!polygon.IsValid) { return false; }
            if (polygon.SelfIntersects()) { return false; }

            return _nurbsCurve.IsArc(tolerance);
        }

        /// <summary>
        /// Determines whether the control points of a curve are in a plane (to tolerance).
        /// </summary>
        /// <param name="testPlane"> The test plane. </param>
        /// <param name="tolerance"> The tolerance. </param>
        /// <returns> true if plane, false otherwise. </returns>
        public override bool IsInPlane(CcPlane testPlane, double tolerance)
        {
            if (!testPlane.IsValid) { return false; }

            // Checking the control points is enough: a curve lies in the convex hull of its
            // control points, so it is in the plane when all of them are.
            foreach (CcPoint3d cp in this.ControlPoints.Select(p => p.Location))
            {
                if (Math.Abs(testPlane.DistanceTo(cp)) > tolerance) { return false; }
            }
            return true;
        }

        /// <summary>
        /// Verifies that the points on a curve are planar (to tolerance).
        /// </summary>
        /// <param name="tolerance"> The tolerance. </param>
        /// <returns> true if planar, false otherwise. </returns>
        public override bool IsPlanar(double tolerance)
        {
            return _nurbsCurve.IsPlanar(tolerance);
        }

        /// <summary>
        /// Determines whether a curve is linear.
        /// </summary>
        /// <param name="tolerance"> The tolerance. </param>
        /// <returns> true if linear, false otherwise. </returns>
        public override bool IsLinear(double tolerance)
        {
            return _nurbsCurve.IsLinear(tolerance);
        }

        /// <summary>
        /// Evaluates the unit normal at a parameter.
        /// </summary>
        /// <param name="t"> The parameter. </param>
        /// <returns> A unit normal vector. </returns>
        public override CcVector3d NormalAt(double t)
        {
            // Rhino's curvature vector points toward the center of curvature. Where the curvature
            // is zero, normalizing gives an invalid vector, which Normals3h checks for.
            return ((CcVector3d)_nurbsCurve.CurvatureAt(t)).ToUnitVector();
        }

        /// <summary>
        /// Evaluates a point at a parameter.
        /// </summary>
        /// <param name="t"> The parameter. </param>
        /// <returns> A point. </returns>
        public override CcPoint3d PointAt(double t)
        {
            return _nurbsCurve.PointAt(t);
        }

        /// <summary>
        /// Get parameter where the nurbscurve length is the given value
        /// </summary>
        public override double ParameterAtLength(double length)
        {
            // Depends on the GShark conversion and on a parameterization that matches Rhino's.
            return ((GShark.Geometry.NurbsCurve)this).ParameterAtLength(length);
        }

        /// <summary>
        /// Evaluates a tangent at a parameter.
        /// </summary>
        public override CcVector3d TangentAt(double t)
        {
            return _nurbsCurve.TangentAt(t);
        }

        /// <summary>
        /// Gets the Plane if the curve is planar.
        /// </summary>
        /// <returns>The plane for the curve. If <see cref="CcCurve.IsPlanar(double)" /> returns false, <see cref="CcPlane.Unset" /> will be returned.</returns>
        public override CcPlane Plane
        {
            get
            {
                return TryGetPlane(out var plane) ? plane : CcPlane.Unset;
            }
        }

        protected override void DoReverse()
        {
            // Reversing can leave the domain negated. Normalizing restores an ascending [0, 1]
            // domain.
            _nurbsCurve.Reverse();
            this.NormalizeKnotVector();
        }

        /// <summary>
        /// Determines whether a curve is planar (2d) and returns the plane.
        /// The plane can be slightly offset.
        /// </summary>
        /// <param name="plane"></param>
        /// <returns>true if planar.</returns>
        public override bool TryGetPlane(out CcPlane plane, double tolerance)
        {
            Rhino.Geometry.Plane p = Rhino.Geometry.Plane.Unset;
            var isPlanar = _nurbsCurve.TryGetPlane(out p, tolerance);
            plane = p;
            return isPlanar;
        }

        public override CcNurbsCurve ToCcNurbsCurve(bool createNewEndPoints)
        {
            if (createNewEndPoints)
            {
                // The Rhino curve is duplicated because Create keeps its argument by reference.
                // With createNewEndPoints false, the result shares this curve's vertices and
                // registers as one of their parents.
                return CcNurbsCurve.Create(new Rhino.Geometry.NurbsCurve(_nurbsCurve), this.VertexAtStart.DuplicatePoint(), this.VertexAtEnd.DuplicatePoint());
            }
            return CcNurbsCurve.Create(new Rhino.Geometry.NurbsCurve(_nurbsCurve), this.VertexAtStart, this.VertexAtEnd);
        }

        public void InsertKnot(double value)
        {
            _nurbsCurve.Knots.InsertKnot(value);
        }

        /// <summary> Inserts a knot at the specified value. </summary> <param name="value"> The knot value. </param>
        /// <param name="multiplicity"> The multiplicity. </param>
        public void InsertKnot(double value, int multiplicity)
        {
            _nurbsCurve.Knots.InsertKnot(value, multiplicity);
        }

        public override CcBoundingBox GetBoundingBox(bool accurate)
        {
            if (!GetIsValid() || CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox)) 
            { 
                return CcBoundingBox.Empty; 
            }

            GShark.Geometry.BoundingBox bb = ((GShark.Geometry.NurbsCurve)this).GetBoundingBox(); // convert to GShark nurbscurve and call getBoundingBox()
            
            return new CcBoundingBox(bb.Min.X, bb.Min.Y, bb.Min.Z, bb.Max.X, bb.Max.Y, bb.Max.Z);
        }

        protected override void ValidateObject()
        {
        }

        protected override void RotateObject(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            for (int i = 0; i < _nurbsCurve.Points.Count; i++)
            {
                var pt = (CcPoint3d)_nurbsCurve.Points[i].Location;
                pt.Rotate(angleRadians, rotationAxis, rotationCenter);
                // The weight is passed again so rotation keeps the curve rational. The same holds
                // in ScaleObject.
                _nurbsCurve.Points.SetPoint(i, pt, _nurbsCurve.Points[i].Weight);
            }
            if (SamplePoints != null)
            {
                for (int i = 0; i < SamplePoints.Count; i++)
                {
                    var pt = SamplePoints[i];
                    pt.Rotate(angleRadians, rotationAxis, rotationCenter);
                    SamplePoints[i] = pt;
                }
            }
        }

        protected override void ScaleObject(CcPoint3d scaleCenter, CcVector3d scaleVector)
        {
            for (int i = 0; i < _nurbsCurve.Points.Count; i++)
            {
                var pt = (CcPoint3d)_nurbsCurve.Points[i].Location;
                CcPoint3d ptResult = CcPoint3d.Origin;
                // This scales each axis separately about the center. For example, X = 2 about
                // center 1 with factor 3 gives (3-1)*(2-1)+2 = 4.
                ptResult.X = (scaleVector.X - 1) * (pt.X - scaleCenter.X) + pt.X;
                ptResult.Y = (scaleVector.Y - 1) * (pt.Y - scaleCenter.Y) + pt.Y;
                ptResult.Z = (scaleVector.Z - 1) * (pt.Z - scaleCenter.Z) + pt.Z;
                _nurbsCurve.Points.SetPoint(i, ptResult, _nurbsCurve.Points[i].Weight);
            }
            if (SamplePoints != null)
            {
                for (int i = 0; i < SamplePoints.Count; i++)
                {
                    CcPoint3d pt = SamplePoints[i];
                    pt.Scale(scaleCenter, scaleVector);
                    SamplePoints[i] = pt;
                }
            }
        }

        protected override void TranslateObject(CcVector3d translationVector)
        {
            // Sample points move only when the curve translation succeeds, so the two stay in
            // step.
            if (_nurbsCurve.Translate(translationVector) && SamplePoints != null)
            {
                for (int i = 0; i < SamplePoints.Count; i++)
                {
                    CcPoint3d pt = SamplePoints[i];
                    pt.Translate(ref translationVector);
                    SamplePoints[i] = pt;
                }
            }
        }

        /// <summary>
        /// Transform the curve.
        /// </summary>
        /// <param name="tMatrix">The instance transformation matrix.</param>
        /// <returns>true on success and false on failure.</returns>
        internal bool TransformCurve(ref CcTMatrix tMatrix)
        {
            if (!IsValid || !tMatrix.IsValid) { return false; }

            for (int i = 0; i < _nurbsCurve.Points.Count; i++)
            {
                var pt = (CcPoint3d)_nurbsCurve.Points[i].Location;
                pt.Transform(ref tMatrix);
                
                // The weight is passed here, as in RotateObject and ScaleObject. Sample
                // points are not transformed either.
                _nurbsCurve.Points.SetPoint(i, pt, _nurbsCurve.Points[i].Weight);
            }
            UpdateGeometry();
            return true;
        }

        protected override void TransformObject(ref CcTMatrix tMatrix)
        {
            if (_nurbsCurve.Transform(tMatrix) && SamplePoints != null)
            {
                for (int i = 0; i < SamplePoints.Count; i++)
                {
                    CcPoint3d pt = SamplePoints[i];
                    pt.Transform(ref tMatrix);
                    SamplePoints[i] = pt;
                }
            }
        }

        protected override void CreateLCSs(CcBeam1dProperties beamProperties)
        {
            if (beamProperties.VectorV3.IsValid)
            {
                // One coordinate system per control point span boundary. For example, 5 control
                // points give 4 segments, so there are systems at t = 0, 0.25, 0.5, 0.75 and at
                // the end.
                int segments = this.ControlPointsCount - 1;
                double deltaT = this.Domain.Length / segments;
                var LCSs = new List<CcCoordinateSystem>(segments + 2);

                // The X axis follows the tangent, reversed when the beam orientation is reversed.
                // VectorV3 fixes the Z direction. Systems that cannot be built, for example where
                // the tangent is parallel to VectorV3, are skipped, so LCSs may hold fewer
                // entries.
                var lcs = CcCoordinateSystem.CreateFromXZ(VertexAtStart.Location, (beamProperties.OrientationReversed) ? -TangentAtStart : TangentAtStart, beamProperties.VectorV3);
                if (lcs != null && lcs.IsValid) { LCSs.Add(lcs); }

                for (int i = 1; i < segments; i++)
                {
                    double t = Domain.T0 + i * deltaT;                    
                    lcs = CcCoordinateSystem.CreateFromXZ(PointAt(t), (beamProperties.OrientationReversed)? -TangentAt(t) : TangentAt(t), beamProperties.VectorV3);
                    if (lcs != null && lcs.IsValid) { LCSs.Add(lcs); }
                }

                // A closed curve's end coincides with its start, so no duplicate end system is
                // added.
                if (!IsClosed)
                {
                    lcs = CcCoordinateSystem.CreateFromXZ(VertexAtEnd.Location, (beamProperties.OrientationReversed) ? -TangentAtEnd : TangentAtEnd, beamProperties.VectorV3);
                    if (lcs != null && lcs.IsValid) { LCSs.Add(lcs); }
                }

                beamProperties.LCSs = LCSs;
            }
            else
            {
                beamProperties.LCSs = null;
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "NURBS curve ID={0} (start={1}, end={2}, degree={3}, control points={4}, knots={5})", this.Id, this.VertexAtStart.Id, this.VertexAtEnd.Id, this.Degree, this.ControlPointsCount, this.KnotsCount);
        }

        #endregion Methods
    }
}
