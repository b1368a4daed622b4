namespace CALMENO.GeometryLibrary
{
    using CALMENO.GeometryLibrary.Interfaces;
    using OpenTK;
    using Rhino.Geometry;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides a utility struct for circular arcs.
    /// </summary>
    public struct CcCircularArc : IEquatable<CcCircularArc>, IEpsilonEquatable<CcCircularArc>,
        IValidated, ITransformableGeometry
    {
        #region Properties

        // Internal function
        /// <summary>
        /// Normal vectors array.
        /// </summary>
        /// <param name="smoothingQuality">Smoothing quality that also determines
        /// the number of necessary normal vectors.</param>
        /// <returns>Aarray of normal vectors for this <see cref="CcCircularArc"/>.</returns>
        internal Vector3h[] Normals3h(SmoothingQuality smoothingQuality)
        {
            if (!IsValid)
            {
                return null;
            }

            return Normals3h(ApproximationSegmentsCount(smoothingQuality));
        }

        // Internal function
        /// <summary>
        /// Normal vectors array.
        /// </summary>
        /// <param name="numSegments">Number of segments to which this circle should be approximated.
        /// For good quality numSegments should be greater than 2.</param>
        /// <returns>Aarray of normal vectors for this <see cref="CcCircularArc"/>.</returns>
        internal Vector3h[] Normals3h(int numSegments)
        {
            // Produces numSegments + 1 normals, one per approximation point. A count of zero or
            // less yields null rather than an empty array.
            if (!IsValid || numSegments <= 0)
            {
                return null;
            }

            List<Vector3h> normalsVector = new();

            // Each step advances the angle by an equal share of the arc. For example, Angle = π
            // with 4 segments gives steps of π/4.
            double angleDiff = Angle / numSegments;

            CcVector3d normalVec = NormalAt(_angleDomain.T0);
            if (!normalVec.IsValid)
            {
                return null;
            }

            normalsVector.Add(normalVec.ToVector3h());

            for (int i = 1; i < numSegments; i++)
            {
                CcVector3d tmpNormalVec = NormalAt(_angleDomain.T0 + (i * angleDiff));
                if (!tmpNormalVec.IsValid)
                {
                    return null;
                }

                normalsVector.Add(tmpNormalVec.ToVector3h());
            }

            // The last normal is taken at T1 itself, not at T0 + numSegments · angleDiff. Rounding
            // in that sum could land just past T1, where NormalAt returns Unset.
            normalVec = NormalAt(_angleDomain.T1);
            if (!normalVec.IsValid)
            {
                return null;
            }

            normalsVector.Add(normalVec.ToVector3h());

            return normalsVector.ToArray();
        }

        /// <summary>
        /// Implicit cast: <see cref="CcCircularArc"/> -> <see cref="Arc"/>.
        /// </summary>
        /// <param name="other">Type <see cref="CcCircularArc"/>.</param>
        /// <returns><see cref="CcCircularArc"/> as <see cref="Arc"/>.</returns>
        public static implicit operator Arc(CcCircularArc other)
        {
            return new Arc(new Circle(other._plane, other._radius), other._angleDomain);
        }

        /// <summary>
        /// Implicit cast: <see cref="Arc"/> -> <see cref="CcCircularArc"/>.
        /// </summary>
        /// <param name="other">Type <see cref="Arc"/>.</param>
        /// <returns><see cref="Arc"/> as <see cref="CcCircularArc"/>.</returns>
        public static implicit operator CcCircularArc(Arc other)
        {
            return new CcCircularArc(new CcCircle((CcPlane)other.Plane, other.Radius), (CcInterval)other.AngleDomain);
        }

        /// <summary>
        /// Convert to NURBS curve.
        /// </summary>
        /// <returns>NURBS curve.</returns>
        public NurbsCurve ToNurbsCurve()
        {
            CcPoint3d controlPointA;
            CcPoint3d controlPointB;

            // The first branch lets the Rhino Arc build the curve, then rescales its four knots to
            // run from 0 to 1 so every branch returns a curve on the same parameter domain. It is
            // taken only for a non-degenerate arc of at most a quarter turn, plus the angle
            // tolerance.
            if (Length > CcSettings.ZeroTolerance && Angle <= (Math.PI / 2.0) + CcSettings.AngleTolerance)
            {
                // The cast creates an Arc from the plane, radius and angle domain, so the NURBS
                // curve follows the Rhino Arc's construction.
                NurbsCurve tmpNurbsCurve = ((Arc)this).ToNurbsCurve();
                tmpNurbsCurve.Knots[0] = 0;
                tmpNurbsCurve.Knots[1] = 0;
                tmpNurbsCurve.Knots[2] = 1;
                tmpNurbsCurve.Knots[3] = 1;
                return tmpNurbsCurve;
            }
            else if (Length < CcSettings.ZeroTolerance)
            {
                if (Angle <= Math.PI / 2.0)
                {
                    // Degree 2 and three control points give a single rational span, the layout
                    // used for arcs up to a quarter turn.
                    NurbsCurve tmpNurbsCurve = new NurbsCurve(3, true, 3, 3);

                    // The middle weight is cos(Angle / 3) squared. For example, an Angle of 0.9
                    // gives cos(0.3)² ≈ 0.913.
                    double weight1 = Math.Cos(Angle / 3.0);
                    double weightSq = weight1 * weight1;

                    tmpNurbsCurve.Points.SetPoint(0, StartPoint, 1);
                    tmpNurbsCurve.Points.SetPoint(1, StartPoint, weightSq);
                    tmpNurbsCurve.Points.SetPoint(2, StartPoint, 1);

                    tmpNurbsCurve.Knots[0] = 0d;
                    tmpNurbsCurve.Knots[1] = 0d;
                    tmpNurbsCurve.Knots[2] = 1d;
                    tmpNurbsCurve.Knots[3] = 1d;

                    return tmpNurbsCurve;
                }
                else
                {
                    // Beyond a quarter turn, four control points and an interior knot at 0.5 split
                    // the curve into two spans.
                    NurbsCurve tmpNurbsCurve = new NurbsCurve(3, true, 3, 4);

                    double weight1 = Math.Cos(Angle / 4.0);
                    double weightSq = weight1 * weight1;

                    tmpNurbsCurve.Points.SetPoint(0, StartPoint, 1);
                    tmpNurbsCurve.Points.SetPoint(1, StartPoint, weightSq);
                    tmpNurbsCurve.Points.SetPoint(2, StartPoint, weightSq);
                    tmpNurbsCurve.Points.SetPoint(3, StartPoint, 1);

                    tmpNurbsCurve.Knots[0] = 0d;
                    tmpNurbsCurve.Knots[1] = 0d;
                    tmpNurbsCurve.Knots[2] = 0.5d;
                    tmpNurbsCurve.Knots[3] = 1d;
                    tmpNurbsCurve.Knots[4] = 1d;

                    return tmpNurbsCurve;
                }
            }
            else if (IsCircle)
            {
                // A full circle is left to the Rhino Arc, and its domain is set to run from 0 to 1
                // like the other branches.
                NurbsCurve tmpNurbsCurve = ((Arc)this).ToNurbsCurve();
                tmpNurbsCurve.Domain = new Interval(0d, 1d);
                return tmpNurbsCurve;
            }
            else
            {
                // A general arc is built as two rational spans with a shared interior knot at 0.5.
                // Inner control point A is where the start tangent meets the tangent at the
                // midpoint, and B is where the end tangent meets it.
                NurbsCurve tmpNurbsCurve = new NurbsCurve(3, true, 3, 4);

                CcPoint3d cMidPoint = MidPoint;
                CcVector3d t1 = TangentAt(AngleDomain.Mid);
                CcVector3d tStart = TangentAt(AngleDomain.T0);
                CcVector3d tEnd = TangentAt(AngleDomain.T1);

                // The second output of LineLine, the closest point on the other line, is
                // discarded; only the point on the mid-tangent line is used.
                CcIntersection.LineLine(cMidPoint, t1, StartPoint, tStart, out controlPointA, out CcPoint3d _, CcSettings.CoordinateTolerance);
                CcIntersection.LineLine(cMidPoint, t1, EndPoint, tEnd, out controlPointB, out CcPoint3d _,
                    CcSettings.CoordinateTolerance);
                // Both inner control points get the weight cos(Angle / 4) squared. For Angle = π
                // this is cos(π/4)² = 0.5.
                double weight1 = Math.Cos(Angle / 4.0);
                double weightSq = weight1 * weight1;

                tmpNurbsCurve.Points.SetPoint(0, StartPoint, 1);
                tmpNurbsCurve.Points.SetPoint(1, controlPointA, weightSq);
                tmpNurbsCurve.Points.SetPoint(2, controlPointB, weightSq);
                tmpNurbsCurve.Points.SetPoint(3, EndPoint, 1);

                // The knot vector {0, 0, 0.5, 1, 1} uses Rhino's convention of omitting the end
                // knots, which gives degree + control point count - 1 = 5 knots for four control
                // points.
                tmpNurbsCurve.Knots[0] = 0d;
                tmpNurbsCurve.Knots[1] = 0d;
                tmpNurbsCurve.Knots[2] = 0.5d;
                tmpNurbsCurve.Knots[3] = 1d;
                tmpNurbsCurve.Knots[4] = 1d;

                return tmpNurbsCurve;
            }
        }

        #endregion Properties


        #region Methods

        /// <summary>
        /// Number of segments to which this circular arc should be approximated
        /// for better visual quality.
        /// </summary>
        /// <remarks>
        /// As small a number as possible (resource efficient).
        /// Smoothing quality is also taken into account (smoother - more segments).
        /// </remarks>
        /// <param name="smoothingQuality">Smoothing quality.</param>
        /// <returns>Number of segments for good visual quality.</returns>
        public int ApproximationSegmentsCount(SmoothingQuality smoothingQuality)
        {
            if (!IsValid)
            {
                return 0;
            }

            // The segment count scales with the swept fraction of a full turn and is rounded up.
            // For example, a factor of 64 and Angle = π/2 give ceil(64 · 0.25) = 16 segments. An
            // angle of zero gives 0 segments, which the point methods treat as nothing to produce.
            int numSegments = (int)Math.Ceiling(
                SmoothingFactor.ConstantCurvature(smoothingQuality) * Math.Abs(Angle) / (2.0 * Math.PI));

            return numSegments;
        }

        /// <summary>
        /// Approximation of this <see cref="CcCircularArc"/> as array of points.
        /// </summary>
        /// <param name="smoothingQuality">Smoothing quality determines the number of approximation segments.</param>
        /// <param name="reversed">if the points should be reversed.</param>
        /// <returns>Array of points.</returns>
        public CcPoint3d[] Approximate(SmoothingQuality smoothingQuality, bool reversed = false)
        {
            if (!IsValid)
            {
                return null;
            }

            return Approximate(ApproximationSegmentsCount(smoothingQuality), reversed);
        }

        /// <summary>
        /// Approximation of this <see cref="CcCircularArc"/> as array of points.
        /// </summary>
        /// <param name="numSegments">Number of segments to which this <see cref="CcCircularArc"/> should be approximated.
        /// For a good result, numSegments should be at least greater than 2.</param>
        /// <param name="reversed">if points should be reversed.</param>
        /// <returns>Array of points.</returns>
        public CcPoint3d[] Approximate(int numSegments, bool reversed = false)
        {
            return ApproximateSequential(numSegments, reversed);
        }

        /// <summary>
        /// Approximation of this <see cref="CcCircularArc"/> as array of points.
        /// </summary>
        /// <param name="numSegments">Number of segments to which this <see cref="CcCircularArc"/> should be approximated.
        /// For a good result, numSegments should be at least greater than 2.</param>
        /// <param name="reversed">if points should be reversed.</param>
        /// <returns>Array of points.</returns>
        public CcPoint3d[] ApproximateSequential(int numSegments, bool reversed = false)
        {
            if (!IsValid || numSegments <= 0)
            {
                return new CcPoint3d[] { };
            }

            // The result holds numSegments + 1 points. The start and end points are added
            // directly, so only the numSegments - 1 interior points are evaluated in the loop.
            List<CcPoint3d> ptsOut = new List<CcPoint3d>(numSegments + 1);
            var angleDiff = Angle / numSegments;

            if (reversed)
            {
                ptsOut.Add(EndPoint);
            }
            else
            {
                ptsOut.Add(StartPoint);
            }

            // When reversed, the interior points run from index numSegments - 1 down to 1, so the
            // output runs from EndPoint back to StartPoint. The sampled angles are the same in
            // both directions.
            var index = reversed ? numSegments - 1 : 1;

            Predicate<int> condition = (index) =>
                reversed ? index > 0 : index < numSegments;

            var increment = reversed ? -1 : 1;

            for (int i = index; condition(i); i += increment)
            {
                // For example, T0 = 0, Angle = π and 4 segments give interior angles of π/4, π/2
                // and 3π/4.
                var angle = AngleDomain.T0 + (i * angleDiff);

                if (angle > AngleDomain.T1)
                {
                    // this could happen due to inaccurate numeric values
                    angle = AngleDomain.T1;
                }

                CcPoint3d tmpPoint = PointAt(angle);
                if (tmpPoint.IsValid)
                {
                    ptsOut.Add(tmpPoint);
                }
                else
                {
                    // A single point that fails to evaluate discards the whole result and returns
                    // null. This differs from the empty array returned for invalid input above.
                    return null;
                }
            }

            if (reversed)
            {
                ptsOut.Add(StartPoint);
            }
            else
            {
                ptsOut.Add(EndPoint);
            }

            return ptsOut.ToArray();
        }

        /// <summary>
        /// Parallel version of Approximation of this <see cref="CcCircularArc"/> as array of points.
        /// </summary>
        /// <param name="numSegments">Number of segments to which this <see cref="CcCircularArc"/> should be approximated.
        /// For a good result, numSegments should be at least greater than 2.</param>
        /// <param name="reversed">if points should be reversed.</param>
        /// <returns>Array of points.</returns>
        public CcPoint3d[] ApproximateParallel(int numSegments, bool reversed = false)
        {
            if (!IsValid || numSegments <= 0)
            {
                return new CcPoint3d[] { };
            }

            bool res = true;
            // The struct is copied into a local because a lambda inside a struct method cannot
            // capture this.
            var curve = this;

            var angleDiff = Angle / numSegments;
            // Points are keyed by their angle so that sorting afterwards restores the order along
            // the arc, whatever order the threads finish in. Any two indices that produce the same
            // angle, for example through the clamp to T1, share a key, and TryAdd keeps only the
            // first, leaving fewer points.
            ConcurrentDictionary<double, CcPoint3d> cDict = new ConcurrentDictionary<double, CcPoint3d>(8, numSegments + 1);
            // Unlike the sequential version, all numSegments + 1 points, including both ends, are
            // evaluated through PointAt.
            Parallel.For(0, numSegments + 1, (i) =>
            {
                var angle = curve.AngleDomain.T0 + (i * angleDiff);

                if (angle > curve.AngleDomain.T1)
                {
                    // this could happen due to inaccurate numeric values
                    angle = curve.AngleDomain.T1;
                }

                CcPoint3d tmpPoint = curve.PointAt(angle);
                if (tmpPoint.IsValid)
                {
                    cDict.TryAdd(angle, tmpPoint);
                }
                else
                {
                    // Threads only ever write false here, so the order of concurrent writes does
                    // not change the outcome.
                    res = false;
                }
            });

            if (!res)
            {
                return null;
            }

            // The keys are angles, so sorting by key ascending gives start-to-end order, and
            // descending gives end-to-start.
            var pl = reversed ? cDict.OrderByDescending(p => p.Key) : cDict.OrderBy(p => p.Key);
            return pl.Select(p => p.Value).ToArray();
        }

        /// <summary>
        /// Creates a <see cref="CcCurveMesh"/> for the linear curve.
        /// </summary>
        /// <param name="level">Mesh creation level.</param>
        /// <returns><see cref="CcCurveMesh"/>.</returns>
        public CcCurveMesh CreateCurveMesh(CcCurveMeshLevel level)
        {
            return CreateCurveMesh(CcSettings.SmoothingQuality, level);
        }

        /// <summary>
        /// Creates a <see cref="CcCurveMesh"/> for the linear curve.
        /// </summary>
        /// <param name="smoothingQuality">Smoothing quality.</param>
        /// <param name="level">Mesh creation level.</param>
        /// <returns><see cref="CcCurveMesh"/>.</returns>
        public CcCurveMesh CreateCurveMesh(SmoothingQuality smoothingQuality, CcCurveMeshLevel level)
        {
            return CcCurveMeshCreator.CreateCircularArcCurveMesh(this, smoothingQuality, level);
        }

        #endregion Methods


        #region Variables

        internal CcPlane _plane;
        internal double _radius;
        internal CcInterval _angleDomain;
        private bool _isValid;

        #endregion Variables


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CcCircularArc"/> struct.
        /// </summary>
        /// <param name="circle">Underlying circle.</param>
        /// <param name="angleRadians">Angle (radians) in which this <see cref="CcCircularArc"/>
        /// should be constructed. The angle relative to plane (<see cref="CcPlane._xAxis"/>).</param>
        public CcCircularArc(CcCircle circle, double angleRadians)
        {
            // A negative angle is stored as a positive domain on a flipped plane. Swapping turns
            // [0, a] into [a, 0], and reversing the plane changes the direction in which angles
            // are measured.
            _plane = circle._plane;
            _radius = circle._radius;
            _angleDomain = new CcInterval(0.0, angleRadians);

            if (angleRadians < 0d)
            {
                _angleDomain.Swap();
                _plane.Reverse();
            }

            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcCircularArc"/> struct.
        /// </summary>
        /// <param name="circle">Underlying circle.</param>
        /// <param name="angleDomain">Angle domain (radians) in which this <see cref="CcCircularArc"/>
        /// should be constructed. The angle relative to plane (<see cref="CcPlane._xAxis"/>).</param>
        public CcCircularArc(CcCircle circle, CcInterval angleDomain)
        {
            _plane = circle._plane;
            _radius = circle._radius;
            _angleDomain = angleDomain;

            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcCircularArc"/> struct.
        /// </summary>
        /// <param name="plane">Plane of circle.</param>
        /// <param name="radius">Radius of circle.</param>
        /// <param name="angleDomain">Angle domain (radians) in which this <see cref="CcCircularArc"/>
        /// should be constructed. The angle relative to plane (<see cref="CcPlane._xAxis"/>).</param>
        public CcCircularArc(CcPlane plane, double radius, CcInterval angleDomain)
        {
            _plane = plane;
            _radius = radius;
            _angleDomain = angleDomain;

            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcCircularArc"/> struct.
        /// </summary>
        /// <param name="plane">Plane of circle.</param>
        /// <param name="radius">Radius of circle.</param>
        /// <param name="angleRadians">Angle (radians) in which this <see cref="CcCircularArc"/>
        /// should be constructed. The angle relative to plane (<see cref="CcPlane._xAxis"/>).</param>
        public CcCircularArc(CcPlane plane, double radius, double angleRadians)
        {
            _plane = plane;
            _radius = radius;

            if (angleRadians < 0d)
            {
                // Here a negative angle is wrapped by adding a full turn before the plane is
                // flipped. For example, -π/2 becomes the domain [0, 3π/2] on the reversed plane.
                _angleDomain = new CcInterval(0.0, angleRadians + (2 * Math.PI));
                _plane.Reverse();
            }
            else
            {
                _angleDomain = new CcInterval(0.0, angleRadians);
            }

            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcCircularArc"/> struct.
        /// </summary>
        /// <param name="center">Center of circle.</param>
        /// <param name="radius">Radius of circle.</param>
        /// <param name="angleRadians">Angle (radians) in which this <see cref="CcCircularArc"/>
        /// should be constructed. The angle relative to the global coordinate system (XY plane).</param>
        public CcCircularArc(CcPoint3d center, double radius, double angleRadians)
        {
            _plane = CcPlane.WorldXY;
            // Only the origin is replaced, so the axes of world XY are kept.
            _plane._origin = center;
            _radius = radius;
            _angleDomain = new CcInterval(0.0, angleRadians);

            if (angleRadians < 0d)
            {
                _angleDomain.Swap();
                _plane.Reverse();
            }

            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcCircularArc"/> struct.
        /// </summary>
        /// <param name="plane">Plane.</param>
        /// <param name="center">Center of circle.</param>
        /// <param name="radius">Radius of circle.</param>
        /// <param name="angleRadians">Angle (radians) in which this <see cref="CcCircularArc"/>
        /// should be constructed. The angle relative to plane (<see cref="CcPlane._xAxis"/>).</param>
        public CcCircularArc(CcPlane plane, CcPoint3d center, double radius, double angleRadians)
        {
            _plane = plane;
            _plane._origin = center;
            _radius = radius;
            _angleDomain = new CcInterval(0.0, angleRadians);
            _isValid = false;
            NeedToValidate = true;

            // Unlike the other constructors, the flags are set before the negative-angle
            // correction. Since the domain and plane are assigned directly, NeedToValidate stays
            // true either way.
            if (angleRadians < 0d)
            {
                _angleDomain.Swap();
                _plane.Reverse();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcCircularArc"/> struct.
        /// Arc is positive starting at <paramref name="startPoint"/> and going through
        /// <paramref name="pointOnInterior"/> to <paramref name="endPoint"/>.
        /// </summary>
        /// <param name="startPoint">Arc start point.</param>
        /// <param name="pointOnInterior">Arc's point on interior.</param>
        /// <param name="endPoint">Arc end point.</param>
        public CcCircularArc(CcPoint3d startPoint, CcPoint3d pointOnInterior, CcPoint3d endPoint)
        {
            var circle = new CcCircle(startPoint, pointOnInterior, endPoint);
            if (!circle.IsValid)
            {
                this = Unset;
                return;
            }

            // The end point's angle is measured in the plane of the circle fitted through the
            // three points. The arc then spans from the plane's x-axis angle 0 to that value.
            if (!circle.ClosestParameter(endPoint, out double angle))
            {
                this = Unset;
                return;
            }

            _plane = circle._plane;
            _radius = circle._radius;
            _angleDomain = new CcInterval(0.0, angle);
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcCircularArc"/> struct uing two points and a tangent.
        /// Arc is positive starting at <paramref name="pointA"/> and going into <paramref name="tangentA"/> to
        /// <paramref name="pointB"/>.
        /// </summary>
        /// <param name="pointA">Start point.</param>
        /// <param name="tangentA">Tangent in start point.</param>
        /// <param name="pointB">End point.</param>
        public CcCircularArc(CcPoint3d pointA, CcVector3d tangentA, CcPoint3d pointB)
        {
            if (!pointA.IsValid || !tangentA.IsValid || !pointB.IsValid)
            {
                this = Unset;
                return;
            }

            CcVector3d chordVec = pointB - pointA;
            if (!tangentA.Unitize() || !chordVec.Unitize())
            {
                this = Unset;
                return;
            }

            // When the chord and the tangent are parallel, no arc leaves pointA along tangentA and
            // reaches pointB, so the result is Unset.
            if (chordVec.IsParallelTo(tangentA, 1e-06) != 0)
            {
                this = Unset; // no unimode arc exist in this case
                return;
            }

            // The sum of two unit vectors bisects the angle θ between the tangent and the chord.
            // The arc's midpoint lies along this bisector.
            CcVector3d midVec = chordVec + tangentA;
            midVec.Unitize();
            // The midpoint lies at distance d / (2·cos(θ/2)) along the bisector, where d is the
            // chord length; midVec · tangentA is that cosine. For example, θ = 90° and d = 2 give
            // 2 / (2 · 0.707) ≈ 1.414.
            midVec *= 0.5 * pointA.DistanceTo(pointB) / (midVec * tangentA);

            // The computed midpoint becomes the interior point, so the arc is built by the
            // three-point constructor and inherits its checks and its Unset results.
            this = new CcCircularArc(pointA, pointA + midVec, pointB);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcCircularArc"/> struct.
        /// </summary>
        /// <param name="point">Point.</param>
        /// <param name="angleRadians">Angle (radians) in which this <see cref="CcCircularArc"/>
        /// should be constructed. The angle relative to the global coordinate system (XY plane).</param>
        public CcCircularArc(CcPoint3d point, double angleRadians)
        {
            if (!point.IsValid)
            {
                this = Unset;
            }
            else
            {
                _plane = new CcPlane(point, CcVector3d.ZAxis);
                // A zero-radius arc represents a single point. _isValid is set to true directly
                // and NeedToValidate is cleared, so IsValid reports true without running
                // GetIsValid until a property is set.
                _radius = 0d;

                if (angleRadians < 0d)
                {
                    _angleDomain = new CcInterval(0.0, angleRadians + (2 * Math.PI));
                    _plane.Reverse();
                }
                else
                {
                    _angleDomain = new CcInterval(0.0, angleRadians);
                }

                _isValid = true;
                NeedToValidate = false;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcCircularArc"/> struct.
        /// </summary>
        /// <param name="point">Point.</param>
        /// <param name="angleDomain">Angle domain (radians) in which this <see cref="CcCircularArc"/>
        /// should be constructed. The angle relative to plane (<see cref="CcPlane._xAxis"/>).</param>
        public CcCircularArc(CcPoint3d point, CcInterval angleDomain)
        {
            if (!point.IsValid)
            {
                this = Unset;
            }
            else
            {
                _plane = new CcPlane(point, CcVector3d.ZAxis);
                _radius = 0d;
                // The angle domain is taken as given, with no correction for negative or reversed
                // values.
                _angleDomain = angleDomain;

                _isValid = true;
                NeedToValidate = false;
            }
        }

        #endregion Constructors


        #region Getters and Setters

        /// <summary>
        /// Gets underlying circle.
        /// </summary>
        public CcCircle BaseCurve => new CcCircle(_plane, _radius);

        /// <summary>
        /// Gets or sets the plane of this <see cref="CcCircularArc"/>.
        /// </summary>
        public CcPlane Plane
        {
            get => _plane;
            set
            {
                _plane = value;
                // Every setter only marks the arc as stale; validity is recomputed lazily on the
                // next IsValid read.
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the radius of this <see cref="CcCircularArc"/>.
        /// </summary>
        public double Radius
        {
            get => _radius;
            set
            {
                _radius = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the diameter of this <see cref="CcCircularArc"/>.
        /// </summary>
        public double Diameter
        {
            get => _radius * 2;
            set
            {
                _radius = 0.5 * value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the center of this <see cref="CcCircularArc"/>.
        /// </summary>
        public CcPoint3d Center
        {
            get => _plane._origin;
            set
            {
                _plane._origin = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// The circumference of circle.
        /// </summary>
        public double Circumference
        {
            get => Math.Abs(2.0 * Math.PI * _radius);
        }

        /// <summary>
        /// The length of circular arc.
        /// </summary>
        public double Length
        {
            // The length is |Angle| · radius. For example, a radius of 2 and an Angle of π/2 give
            // π.
            get => Math.Abs(Angle * _radius);
        }

        /// <summary>
        /// The start point of circular arc.
        /// </summary>
        public CcPoint3d StartPoint
        {
            get => PointAt(_angleDomain.T0);
        }

        /// <summary>
        /// The mid point of circular arc.
        /// </summary>
        public CcPoint3d MidPoint
        {
            get => PointAt(_angleDomain.Mid);
        }

        /// <summary>
        /// The end point of circular arc.
        /// </summary>
        public CcPoint3d EndPoint
        {
            get => PointAt(_angleDomain.T1);
        }

        /// <summary>
        /// Gets or sets the angle domain of circular arc.
        /// </summary>
        public CcInterval AngleDomain
        {
            get => _angleDomain;
            set
            {
                _angleDomain = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the start angle of circular arc.
        /// </summary>
        public double StartAngle
        {
            get => _angleDomain.T0;
            set
            {
                _angleDomain.T0 = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the end angle of circular arc.
        /// </summary>
        public double EndAngle
        {
            get => _angleDomain.T1;
            set
            {
                _angleDomain.T1 = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the angle of circular arc.
        /// </summary>
        public double Angle
        {
            get => _angleDomain.Length;

            set
            {
                // Setting Angle keeps T0 fixed and moves T1.
                _angleDomain.T1 = _angleDomain.T0 + value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the start angle (in degrees) of circular arc.
        /// </summary>
        public double StartAngleDegrees
        {
            get => CcAngle.ToDegrees(StartAngle);
            set => StartAngle = CcAngle.ToRadians(value);
        }

        /// <summary>
        /// Gets or sets the end angle (in degrees) of circular arc.
        /// </summary>
        public double EndAngleDegrees
        {
            get => CcAngle.ToDegrees(EndAngle);
            set => EndAngle = CcAngle.ToRadians(value);
        }

        /// <summary>
        /// Gets or sets the angle (in degrees) of circular arc.
        /// </summary>
        public double AngleDegrees
        {
            get => CcAngle.ToDegrees(Angle);
            set => Angle = CcAngle.ToRadians(value);
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="CcCircularArc"/> is valid or not.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (NeedToValidate)
                {
                    // The cached result is written into this instance. A copy of the struct
                    // carries its own flags, so validating a copy does not update the original.
                    _isValid = GetIsValid();
                    NeedToValidate = false;
                }

                return _isValid;
            }
        }

        /// <summary>
        /// Gets if circular arc needs to be validated. If a property is set then this will be true
        /// the next time <see cref="IsValid"/> the property is called.
        /// </summary>
        public bool NeedToValidate { get; private set; }

        /// <summary>
        /// Gets a value determining if this <see cref="CcCircularArc"/> is 2d or not.
        /// </summary>
        public bool Is2d
        {
            get => _plane.Is2d;
        }

        /// <summary>
        /// Is <see cref="CcCircularArc"/> a true circle or not.
        /// </summary>
        public bool IsCircle
        {
            // The arc counts as a full circle when |Angle| is within ZeroTolerance of 2π.
            get => Math.Abs(Math.Abs(Angle) - (2 * Math.PI)) <= CcSettings.ZeroTolerance;
        }

        /// <summary>
        /// Circular arc axis.
        /// </summary>
        public CcLine Axis
        {
            get
            {
                if (!IsValid)
                {
                    return CcLine.Unset;
                }
                else
                {
                    return new CcLine(Center, Plane.Normal);
                }
            }
        }

        /// <summary>
        /// Get an unset <see cref="CcCircularArc"/>.
        /// </summary>
        public static CcCircularArc Unset
        {
            // Built with an unset plane and an unset radius. IsValid is therefore left to
            // GetIsValid, which rejects an unset plane.
            get => new CcCircularArc(CcPlane.Unset, CcMath.UnsetDouble, 0);
        }

        #endregion Getters and Setters


        #region Operator overloading

        /// <summary>
        /// '==' comparison operator: Are two <see cref="CcCircularArc"/>s equal content wise.
        /// </summary>
        /// <param name="a">First circular arc.</param>
        /// <param name="b">Second circular arc.</param>
        /// <returns>True, if circular arcs are like equal content wise, false otherwise.</returns>
        public static bool operator ==(CcCircularArc a, CcCircularArc b)
        {
            return a.Equals(b);
        }

        /// <summary>
        /// '!=' comparison operator: Are two <see cref="CcCircularArc"/>s not equal.
        /// </summary>
        /// <param name="a">First circular arc.</param>
        /// <param name="b">Second circular arc.</param>
        /// <returns>True, if circular arcs are not equal content wise, false otherwise.</returns>
        public static bool operator !=(CcCircularArc a, CcCircularArc b)
        {
            return !a.Equals(b);
        }

        #endregion Operator overloading


        #region Methods

        /// <summary>
        /// Get axis alligned bounding box.
        /// </summary>
        /// <param name="accurate">Determines if accurate tests should be performed or not.
        /// The computation will be much slower but the resulting <see cref="CcBoundingBox"/>
        /// will be more accurate.</param>
        /// <returns>Axis aligned <see cref="CcBoundingBox"/>.</returns>
        public CcBoundingBox GetBoundingBox(bool accurate)
        {
            if (!IsValid || CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox))
            {
                return CcBoundingBox.Empty;
            }
            else if (AngleDomain.IsSingleton)
            {
                return new CcBoundingBox(StartPoint);
            }
            else if (IsCircle)
            {
                // A full circle uses the circle's own box instead of sampling points.
                return BaseCurve.BoundingBox;
            }
            else
            {
                var fact = accurate ? CcSettings.AccurateNumSegments : CcSettings.InaccurateNumSegments;
                // The sample count grows with the swept fraction of a turn. For example, a factor
                // of 100 and Angle = π/2 give ceil(25) = 25 segments, so 26 points.
                return new CcBoundingBox(Approximate((int)Math.Ceiling(fact * Angle / (2.0 * Math.PI))));
            }
        }

        /// <summary>
        /// Closest parameter for test point on circular arc.
        /// </summary>
        /// <param name="testPoint">A point which might lay on circular arc.</param>
        /// <param name="t">A parameter of circular arc.</param>
        /// <returns>True if a parameter is found, false otherwise.</returns>
        public bool ClosestParameter(CcPoint3d testPoint, out double t)
        {
            t = CcMath.UnsetDouble;

            if (!testPoint.IsValid)
            {
                return false;
            }

            // The point is expressed in the plane's local coordinates, so its angle can be read
            // off directly with atan2.
            CcPoint3d point = _plane.PointToPlane(testPoint);

            if (!point.IsValid)
            {
                return false;
            }

            // Atan2 returns a value in (-π, π], so it is shifted by a full turn when only the
            // shifted value lies in the angle domain. A parameter outside the domain makes PointAt
            // and ClosestPoint return Unset.
            t = Math.Atan2(point._y, point._x);
            if (!_angleDomain.IncludesParameter(t) && _angleDomain.IncludesParameter(t + (2.0 * Math.PI)))
            {
                t += 2.0 * Math.PI;
            }

            return true;
        }

        /// <summary>
        /// Closest point for test point on circular arc.
        /// </summary>
        /// <param name="testPoint">A point which might lay on circular arc.</param>
        /// <returns>Closest point on the circle.</returns>
        public CcPoint3d ClosestPoint(CcPoint3d testPoint)
        {
            if (!ClosestParameter(testPoint, out double t))
            {
                return CcPoint3d.Unset;
            }

            return PointAt(t);
        }

        /// <summary>
        /// Get point on circular arc for given parameter.
        /// </summary>
        /// <param name="t">A parameter of circular arc.</param>
        /// <returns>A point at parameter <paramref name="t"/>. Or invalid if
        /// arc's angle doesn't include the parameter or if sine or cosine of <paramref name="t"/>
        /// is invalid.</returns>
        public CcPoint3d PointAt(double t)
        {
            // Any parameter outside the angle domain yields Unset, so callers sampling near T1
            // must clamp to avoid losing the end point to rounding.
            if (!_angleDomain.IncludesParameter(t))
            {
                return CcPoint3d.Unset;
            }

            // The parameter is the angle from the plane's x-axis, scaled by the radius within the
            // plane.
            return _plane.PointAt(Math.Cos(t) * _radius, Math.Sin(t) * _radius);
        }

        /// <summary>
        /// Get circular arc parameter for a given length.
        /// </summary>
        /// <param name="length">Circular arc's length.</param>
        /// <returns>Circular arc's parameter.</returns>
        public double ParameterAtLength(double length)
        {
            // Length maps to angle linearly. For example, half of Length gives the middle of the
            // domain. A zero-length arc divides by zero here, giving a non-finite result.
            double v = length / Length;
            return _angleDomain.T0 + (v * (_angleDomain.T1 - _angleDomain.T0));
        }

        /// <summary>
        /// Normal vector for circular arc at parameter <paramref name="t"/>.
        /// </summary>
        /// <param name="t">The parameter of circular arc.</param>
        /// <returns>The normal vector for circular arc, pointing toward negative Z.</returns>
        public CcVector3d NormalAt(double t)
        {
            if (!_angleDomain.IncludesParameter(t))
            {
                return CcVector3d.Unset;
            }

            // The unit vector from the center toward the point at angle t, built from the plane's
            // x and y axes.
            return (Math.Cos(t) * _plane._xAxis + Math.Sin(t) * _plane._yAxis).ToUnitVector();
        }

        /// <summary>
        /// Tangent vector for circular arc at parameter <paramref name="t"/>.
        /// </summary>
        /// <param name="t">The parameter of circular arc.</param>
        /// <returns>The tangent vector at parameter <paramref name="t"/>. A counter-clockwise
        /// circular arc tangent point upward.</returns>
        public CcVector3d TangentAt(double t)
        {
            if (!_angleDomain.IncludesParameter(t))
            {
                return CcVector3d.Unset;
            }

            // The derivative direction of cos(t)·x + sin(t)·y, so it points in the direction of
            // increasing angle.
            return (-Math.Sin(t) * _plane._xAxis + Math.Cos(t) * _plane._yAxis).ToUnitVector();
        }

        /// <summary>
        /// Rotate circular arc.
        /// </summary>
        /// <param name="angle">Angle (in radians).</param>
        /// <param name="axis">Axis of rotation.</param>
        /// <returns>True if rotation was succedful.</returns>
        public bool Rotate(double angle, CcVector3d axis)
        {
            return _plane.Rotate(angle, axis);
        }

        /// <summary>
        /// Rotate circular arc about a center point.
        /// </summary>
        /// <param name="angle">Angle (in radians).</param>
        /// <param name="axis">Axis of rotation.</param>
        /// <param name="point">Center point of rotation.</param>
        /// <returns>True if rotation was succedful.</returns>
        public bool Rotate(double angle, CcVector3d axis, CcPoint3d point)
        {
            return _plane.Rotate(angle, axis, point);
        }

        /// <summary>
        /// Moves <see cref="CcCircularArc"/> along world vector.
        /// </summary>
        /// <param name="delta">World vector to translate circular arc by.</param>
        /// <returns>True if the translation was successful.</returns>
        public bool Translate(ref CcVector3d delta)
        {
            return _plane.Translate(ref delta);
        }

        /// <summary>
        /// Test if a scale factor is valid.
        /// </summary>
        /// <remarks>
        /// For scaling a <see cref="CcCircularArc"/> its <see cref="Plane"/> as well as
        /// <see cref="Radius"/> must be scaled. In order for this to work <paramref name="scaleFactor"/>
        /// must have X = Y = Z.
        /// A good example for this would be <c>new CcVector3d(3, 3, 3)</c>.
        /// </remarks>
        /// <param name="scaleFactor">Scale factor.</param>
        /// <returns>True, if scale factor is valid, false otherwise.</returns>
        public bool IsValidScaleFactor(CcVector3d scaleFactor)
        {
            // A zero component would collapse the plane, so it is rejected before the magnitudes
            // are compared.
            if (CcMath.IsZero(scaleFactor.X, CcSettings.ZeroTolerance) ||
                CcMath.IsZero(scaleFactor.Y, CcSettings.ZeroTolerance) ||
                CcMath.IsZero(scaleFactor.Z, CcSettings.ZeroTolerance))
            {
                return false;
            }

            // Only magnitudes must match, so mixed signs such as (2, -2, 2) pass. The radius is
            // later scaled by the absolute value.
            if (Math.Abs(scaleFactor.X) != Math.Abs(scaleFactor.Y) ||
                Math.Abs(scaleFactor.Y) != Math.Abs(scaleFactor.Z) ||
                Math.Abs(scaleFactor.Z) != Math.Abs(scaleFactor.X))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// scale circular arc.
        /// </summary>
        /// <param name="scaleCenter">Point to scale circular arc relative to.</param>
        /// <param name="scaleFactor">Scale fator with X = Y = Z.</param>
        /// <returns>True scaling was successful, false other wise.</returns>
        public bool Scale(CcPoint3d scaleCenter, double scaleFactor)
        {
            return Scale(scaleCenter, new CcVector3d(scaleFactor, scaleFactor, scaleFactor));
        }

        /// <summary>
        /// scale circular arc.
        /// </summary>
        /// <param name="scaleCenter">Point to scale circular arc relative to.</param>
        /// <param name="scaleFactor">Scale fator with X = Y = Z.</param>
        /// <returns>True scaling was successful, false other wise.</returns>
        public bool Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
        {
            if (!IsValidScaleFactor(scaleFactor))
            {
                return false;
            }

            var res = _plane.Scale(scaleCenter, scaleFactor);
            // The radius is scaled separately because scaling the plane moves only its origin and
            // axes.
            _radius *= Math.Abs(scaleFactor.X);
            return res;
        }

        /// <summary>
        /// Transform circular arc by using a <see cref="CcTMatrix"/>.
        /// </summary>
        /// <param name="tMatrix">Transformation matrix.</param>
        /// <returns>True if transformation was successful.</returns>
        public bool Transform(ref CcTMatrix tMatrix)
        {
            // The plane and a point on the circle are transformed; the plane axes are made unit
            // again and the radius becomes the new distance of that point from the centre.
            CcPoint3d rim = _plane.PointAt(_radius, 0d);
            if (!_plane.Transform(ref tMatrix) || !rim.Transform(ref tMatrix))
            {
                return false;
            }

            _plane = new CcPlane(_plane._origin, _plane._xAxis, _plane._yAxis);
            _radius = _plane._origin.DistanceTo(rim);
            NeedToValidate = true;
            return true;
        }

        /// <summary>
        /// Reverse this circle.
        /// </summary>
        public void Reverse()
        {
            // Reversing both the plane and the domain keeps the arc on the same points while
            // flipping its direction of travel.
            _plane.Reverse();
            _angleDomain.Reverse();
        }

        /// <summary>
        /// Create a reversed an inverted <see cref="CcCircularArc"/> first point and last points
        /// are changed and plane z-axis is flipped.
        /// </summary>
        /// <returns>New <see cref="CcCircularArc"/> with <see cref="Plane"/> z-axis flipped.</returns>
        public CcCircularArc CreateReversed()
        {
            // Going through the three-point constructor yields a fresh plane and a domain starting
            // at 0 instead of reversing this instance.
            return new CcCircularArc(EndPoint, MidPoint, StartPoint);
        }

        /// <summary>
        /// Create copy of circle copied parallely in <see cref="Plane"/>.
        /// </summary>
        /// <param name="vec">Parllel copy direction.</param>
        /// <returns>Parallely copied <see cref="CcCircularArc"/>.</returns>
        public CcCircularArc CopyParallel(CcVector3d vec)
        {
            if (!IsValid || !vec.IsValid)
            {
                return Unset;
            }

            return new CcCircularArc(_plane.CopyParallel(vec), _radius, _angleDomain);
        }

        /// <summary>
        /// Create a copy of circular arc offset in its own <see cref="Plane"/>.
        /// </summary>
        /// <param name="offset">Offset value, negative for shrink, positive for expansion.
        /// Result radius must be positive.</param>
        /// <returns>Offseted <see cref="CcCircularArc"/>.</returns>
        public CcCircularArc Offset(double offset)
        {
            // An offset that makes the radius zero or negative returns Unset. For example, a
            // radius of 5 with an offset of -5 returns Unset.
            if (offset <= -_radius)
            {
                // radius can'nt be negative
                return Unset;
            }

            return new CcCircularArc(_plane, _radius + offset, _angleDomain);
        }

        /// <summary>
        /// The point at start of this <see cref="CcCircularArc"/>.
        /// </summary>
        public CcPoint3d PointAtStart
        {
            get => StartPoint;
        }

        /// <summary>
        /// The point at end of this <see cref="CcCircularArc"/>.
        /// </summary>
        public CcPoint3d PointAtEnd
        {
            get => EndPoint;
        }

        /// <summary>
        /// Checks if this <see cref="CcCircularArc"/> is closed or not (start pt equals end pt).
        /// </summary>
        public bool IsClosed
        {
            get => StartPoint == EndPoint;
        }

        /// <summary>
        /// Checks if <see cref="CcCircularArc"/> is equal to another one.
        /// Equality is only checked by content and not by reference.
        /// </summary>
        /// <param name="other">The other circular arc.</param>
        /// <returns>True, if circular arcs are equal, else otherwise.</returns>
        public bool Equals(CcCircularArc other)
        {
            // This is exact floating-point comparison; use EpsilonEquals for tolerant checks. It
            // stays consistent with GetHashCode, which combines the same three fields.
            return (_radius == other._radius) &&
                (_plane == other._plane) &&
                (_angleDomain._t0 == other._angleDomain._t0) &&
                (_angleDomain._t1 == other._angleDomain._t1);
        }

        /// <summary>
        /// Checks if <see cref="CcCircularArc"/> is equal to another one.
        /// Equality is only checked by content and not by reference.
        /// </summary>
        /// <param name="other">The other circular arc.</param>
        /// <returns>True, if circular arcs are equal, else otherwise.</returns>
        public bool EpsilonEquals(CcCircularArc other)
        {
            return EpsilonEquals(other, CcSettings.ZeroTolerance);
        }

        /// <summary>
        /// Checks if <see cref="CcCircularArc"/> is equal to another one.
        /// Equality is only checked by content and not by reference.
        /// </summary>
        /// <param name="other">The other circular arc.</param>
        /// <param name="epsilon">Tolerance for radius equality check.</param>
        /// <returns>True, if circular arcs are equal, else otherwise.</returns>
        public bool EpsilonEquals(CcCircularArc other, double epsilon)
        {
            return CcMath.EpsilonEquals(_radius, other._radius, epsilon) &&
                _plane.EpsilonEquals(other._plane, epsilon) &&
                _angleDomain.EpsilonEquals(other._angleDomain, epsilon);
        }

        /// <summary>
        /// Determins if data of <see cref="CcCircularArc"/> is ok to use or not.
        /// </summary>
        /// <remarks>
        /// This function is called called automatially whenever a property is set,
        /// the result can be obtained by calling <see cref="IsValid"/> property.
        /// </remarks>
        /// <returns>True if this <see cref="CcCircularArc"/> is valid, false otherwise.</returns>
        public bool GetIsValid()
        {
            // A valid arc needs a valid plane, a strictly positive radius and T0 ≤ T1. An empty
            // domain where T0 equals T1 still counts as valid.
            if (!_plane.IsValid ||
                _radius <= 0d ||
                _angleDomain.T0 > _angleDomain.T1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Determines the hash code of circular arc.
        /// </summary>
        /// <returns>Hash code of circular arc.</returns>
        public override int GetHashCode()
        {
            return _radius.GetHashCode()
                ^ _angleDomain.GetHashCode()
                ^ _plane.GetHashCode();
        }

        /// <summary>
        /// Determines if circular arc is equal to another one.
        /// </summary>
        /// <param name="obj">Other circular arc.</param>
        /// <returns>True, if two circular arcs are equal, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            return obj is CcCircularArc && Equals((CcCircularArc)obj);
        }

        #endregion Methods
    }
}
