// Stands in for GShark.Geometry.NurbsSurface, GShark.Fitting.Curve, GShark.Analyze.Surface and
// GShark.Intersection.Intersect: surface evaluation, iso-curves, ruled surfaces, interpolation,
// closest parameter on a surface and curve-curve intersection.
using System;
using System.Collections.Generic;
using System.Linq;
using GShark.Core;
using GShark.Enumerations;
using GShark.Geometry;

namespace GShark.Geometry
{
    public class NurbsSurface
    {
        /// <param name="controlPoints">ControlPoints[u][v].</param>
        public NurbsSurface(int degreeU, int degreeV, KnotVector knotsU, KnotVector knotsV, List<List<Point4>> controlPoints)
        {
            if (controlPoints == null || controlPoints.Count == 0 || knotsU == null || knotsV == null)
            {
                throw new GShark.Exceptions.GSharkException("Knots and control points are required.");
            }
            // Unlike GShark, this stub checks only the two knot counts. It does not require each
            // degree to be at least 1, and it does not reject a knot vector that is decreasing or
            // not clamped at both ends.
            if (knotsU.Count != degreeU + controlPoints.Count + 1 || knotsV.Count != degreeV + controlPoints[0].Count + 1)
            {
                throw new GShark.Exceptions.GSharkException("The knot counts do not match degrees and control points.");
            }
            DegreeU = degreeU;
            DegreeV = degreeV;
            KnotsU = knotsU;
            KnotsV = knotsV;
            ControlPoints = controlPoints;
        }

        public int DegreeU { get; }
        public int DegreeV { get; }
        public KnotVector KnotsU { get; }
        public KnotVector KnotsV { get; }
        public List<List<Point4>> ControlPoints { get; }

        /// <summary>
        /// Iso-curve: UDirection holds u at the parameter (the curve runs along v), VDirection
        /// holds v at the parameter (the curve runs along u). Exact: the curve's control points
        /// are the surface's rows blended by the basis functions at the fixed parameter.
        /// </summary>
        public NurbsCurve IsoCurve(double parameter, SurfaceDirection direction)
        {
            bool fixU = direction == SurfaceDirection.UDirection;
            int countU = ControlPoints.Count, countV = ControlPoints[0].Count;
            var knots = fixU ? KnotsU : KnotsV;
            int degree = fixU ? DegreeU : DegreeV;
            int count = fixU ? countU : countV;
            parameter = Math.Min(Math.Max(parameter, knots[degree]), knots[knots.Count - degree - 1]);
            int span = knots.Span(degree, count, parameter);
            double[] basis = knots.Basis(span, degree, parameter);
            int otherCount = fixU ? countV : countU;
            var points = new List<Point4>(otherCount);
            for (int j = 0; j < otherCount; j++)
            {
                var h = new double[4];
                for (int i = 0; i <= degree; i++)
                {
                    var cp = fixU ? ControlPoints[span - degree + i][j] : ControlPoints[j][span - degree + i];
                    double[] p = Point4.ToHomogeneous(cp);
                    for (int c = 0; c < 4; c++)
                    {
                        h[c] += basis[i] * p[c];
                    }
                }
                points.Add(Point4.FromHomogeneous(h));
            }
            return new NurbsCurve(fixU ? DegreeV : DegreeU, new KnotVector(fixU ? KnotsV : KnotsU), points);
        }

        public Point3 PointAt(double u, double v)
        {
            return IsoCurve(u, SurfaceDirection.UDirection).PointAt(v);
        }

        /// <summary>
        /// Ruled surface between two curves (u runs across from the first to the second, v
        /// along them, on [0, 1] each). The curves are made compatible first.
        /// </summary>
        public static NurbsSurface Ruled(NurbsCurve curveA, NurbsCurve curveB)
        {
            var (a, b) = NurbsCurve.MakeCompatible(curveA, curveB);
            var controlPoints = new List<List<Point4>> { a.ControlPoints.ToList(), b.ControlPoints.ToList() };
            var knotsU = new KnotVector { 0.0, 0.0, 1.0, 1.0 };
            return new NurbsSurface(1, a.Degree, knotsU, new KnotVector(a.Knots), controlPoints);
        }

        /// <summary>
        /// Sweeps the profile along the rail: the profile is moved (not rotated) so that its
        /// start point follows the rail. Exact for non-rational rails.
        /// </summary>
        public static NurbsSurface FromSweep(NurbsCurve rail, NurbsCurve profile)
        {
            var railStart = rail.PointAt(rail.DomainStart);
            var controlPoints = new List<List<Point4>>(rail.ControlPoints.Count);
            foreach (var r in rail.ControlPoints)
            {
                var shift = new Point3(r.X, r.Y, r.Z) - railStart;
                controlPoints.Add(profile.ControlPoints
                    .Select(p => new Point4(p.X + shift.X, p.Y + shift.Y, p.Z + shift.Z, p.W * r.W))
                    .ToList());
            }
            return new NurbsSurface(rail.Degree, profile.Degree, new KnotVector(rail.Knots), new KnotVector(profile.Knots), controlPoints);
        }
    }
}

namespace GShark.Fitting
{
    public static class Curve
    {
        /// <summary>
        /// Curve of the given degree through the points (global interpolation, chord-length
        /// parameters on [0, 1], averaged knots).
        /// </summary>
        public static NurbsCurve Interpolated(List<Point3> points, int degree)
        {
            if (points == null || points.Count < degree + 1)
            {
                throw new GShark.Exceptions.GSharkException("There must be more points than the degree.");
            }
            int n = points.Count;
            var chords = new double[n];
            for (int i = 1; i < n; i++)
            {
                chords[i] = chords[i - 1] + points[i].DistanceTo(points[i - 1]);
            }
            if (chords[n - 1] == 0.0)
            {
                throw new GShark.Exceptions.GSharkException("The points coincide.");
            }
            var parameters = chords.Select(c => c / chords[n - 1]).ToArray();
            var knots = new KnotVector();
            knots.AddRange(Enumerable.Repeat(0.0, degree + 1));
            for (int j = 1; j < n - degree; j++)
            {
                knots.Add(Enumerable.Range(j, degree).Average(i => parameters[i]));
            }
            knots.AddRange(Enumerable.Repeat(1.0, degree + 1));

            var a = new double[n, n];
            for (int i = 0; i < n; i++)
            {
                int span = knots.Span(degree, n, parameters[i]);
                double[] basis = knots.Basis(span, degree, parameters[i]);
                for (int k = 0; k <= degree; k++)
                {
                    a[i, span - degree + k] = basis[k];
                }
            }
            var rhs = new double[n, 3];
            for (int i = 0; i < n; i++)
            {
                rhs[i, 0] = points[i].X;
                rhs[i, 1] = points[i].Y;
                rhs[i, 2] = points[i].Z;
            }
            Solve(a, rhs, n);
            var controlPoints = Enumerable.Range(0, n).Select(i => new Point4(rhs[i, 0], rhs[i, 1], rhs[i, 2], 1.0)).ToList();
            return new NurbsCurve(degree, knots, controlPoints);
        }

        /// <summary>
        /// Gaussian elimination with partial pivoting; the solution replaces rhs.
        /// </summary>
        private static void Solve(double[,] a, double[,] rhs, int n)
        {
            for (int col = 0; col < n; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < n; r++)
                {
                    if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
                    {
                        pivot = r;
                    }
                }
                if (Math.Abs(a[pivot, col]) < 1e-14)
                {
                    throw new GShark.Exceptions.GSharkException("The interpolation matrix is singular.");
                }
                for (int c = 0; c < n; c++)
                {
                    (a[col, c], a[pivot, c]) = (a[pivot, c], a[col, c]);
                }
                for (int c = 0; c < 3; c++)
                {
                    (rhs[col, c], rhs[pivot, c]) = (rhs[pivot, c], rhs[col, c]);
                }
                for (int r = 0; r < n; r++)
                {
                    if (r == col || a[r, col] == 0.0)
                    {
                        continue;
                    }
                    double f = a[r, col] / a[col, col];
                    for (int c = col; c < n; c++)
                    {
                        a[r, c] -= f * a[col, c];
                    }
                    for (int c = 0; c < 3; c++)
                    {
                        rhs[r, c] -= f * rhs[col, c];
                    }
                }
            }
            for (int r = 0; r < n; r++)
            {
                for (int c = 0; c < 3; c++)
                {
                    rhs[r, c] /= a[r, r];
                }
            }
        }
    }
}

namespace GShark.Analyze
{
    public static class Surface
    {
        /// <summary>
        /// Parameters (U, V) of the surface point nearest to the given point, refined from the
        /// start parameters by Newton steps on the squared distance (finite differences).
        /// converged tells whether the steps settled.
        /// </summary>
        public static (double U, double V) ClosestParameter(NurbsSurface surface, Point3 point, double u, double v, out bool converged)
        {
            double u0 = surface.KnotsU[surface.DegreeU], u1 = surface.KnotsU[surface.KnotsU.Count - surface.DegreeU - 1];
            double v0 = surface.KnotsV[surface.DegreeV], v1 = surface.KnotsV[surface.KnotsV.Count - surface.DegreeV - 1];
            double hu = (u1 - u0) * 1e-5, hv = (v1 - v0) * 1e-5;
            converged = false;
            for (int iteration = 0; iteration < 50; iteration++)
            {
                var p = surface.PointAt(u, v);
                var su = (surface.PointAt(Math.Min(u1, u + hu), v) - surface.PointAt(Math.Max(u0, u - hu), v)) * (1.0 / (Math.Min(u1, u + hu) - Math.Max(u0, u - hu)));
                var sv = (surface.PointAt(u, Math.Min(v1, v + hv)) - surface.PointAt(u, Math.Max(v0, v - hv))) * (1.0 / (Math.Min(v1, v + hv) - Math.Max(v0, v - hv)));
                var r = p - point;
                // Gauss-Newton: solve [su.su su.sv; su.sv sv.sv] d = -[r.su; r.sv].
                double a11 = su * su, a12 = su * sv, a22 = sv * sv;
                double b1 = -(r * su), b2 = -(r * sv);
                double det = a11 * a22 - a12 * a12;
                if (Math.Abs(det) < 1e-20)
                {
                    break;
                }
                double du = (b1 * a22 - b2 * a12) / det;
                double dv = (a11 * b2 - a12 * b1) / det;
                u = Math.Min(Math.Max(u + du, u0), u1);
                v = Math.Min(Math.Max(v + dv, v0), v1);
                if (Math.Abs(du) < 1e-10 * Math.Max(1.0, u1 - u0) && Math.Abs(dv) < 1e-10 * Math.Max(1.0, v1 - v0))
                {
                    converged = true;
                    break;
                }
            }
            return (u, v);
        }
    }
}

namespace GShark.Intersection
{
    public class CurvesIntersectionResult
    {
        public CurvesIntersectionResult(Point3 pointA, Point3 pointB, double parameterA, double parameterB)
        {
            PointA = pointA;
            PointB = pointB;
            ParameterA = parameterA;
            ParameterB = parameterB;
        }

        public Point3 PointA { get; }
        public Point3 PointB { get; }
        public double ParameterA { get; }
        public double ParameterB { get; }
    }

    public static class Intersect
    {
        /// <summary>
        /// Intersections of two curves: the curves are cut into pieces whose control-point boxes
        /// overlap, then each candidate pair is refined by alternating closest-point steps.
        /// </summary>
        public static List<CurvesIntersectionResult> CurveCurve(NurbsCurve curveA, NurbsCurve curveB, double tolerance)
        {
            const int samples = 200;
            var results = new List<CurvesIntersectionResult>();
            double stepA = (curveA.DomainEnd - curveA.DomainStart) / samples;
            double stepB = (curveB.DomainEnd - curveB.DomainStart) / samples;
            var pa = Enumerable.Range(0, samples + 1).Select(i => curveA.PointAt(curveA.DomainStart + i * stepA)).ToArray();
            var pb = Enumerable.Range(0, samples + 1).Select(i => curveB.PointAt(curveB.DomainStart + i * stepB)).ToArray();
            for (int i = 0; i < samples; i++)
            {
                for (int j = 0; j < samples; j++)
                {
                    double reach = Math.Max(pa[i].DistanceTo(pa[i + 1]), pb[j].DistanceTo(pb[j + 1])) + tolerance;
                    if (pa[i].DistanceTo(pb[j]) > 2 * reach)
                    {
                        continue;
                    }
                    double ta = curveA.DomainStart + (i + 0.5) * stepA;
                    double tb = curveB.DomainStart + (j + 0.5) * stepB;
                    for (int k = 0; k < 30; k++)
                    {
                        tb = curveB.ClosestParameter(curveA.PointAt(ta));
                        ta = curveA.ClosestParameter(curveB.PointAt(tb));
                    }
                    var a = curveA.PointAt(ta);
                    var b = curveB.PointAt(tb);
                    if (a.DistanceTo(b) > tolerance)
                    {
                        continue;
                    }
                    if (results.Any(r => Math.Abs(r.ParameterA - ta) < stepA && Math.Abs(r.ParameterB - tb) < stepB))
                    {
                        continue;
                    }
                    results.Add(new CurvesIntersectionResult(a, b, ta, tb));
                }
            }
            return results;
        }
    }
}
