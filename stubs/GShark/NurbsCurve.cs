// Stands in for GShark.Geometry.NurbsCurve: evaluation, length, parameter at length, closest
// parameter, bounding box, reversal, and the knot insertion / degree elevation that ruled
// surfaces need to make two curves compatible.
using System;
using System.Collections.Generic;
using System.Linq;
using GShark.Core;

namespace GShark.Geometry
{
    public class NurbsCurve
    {
        private static readonly double[] GaussX = { -0.9061798459386640, -0.5384693101056831, 0.0, 0.5384693101056831, 0.9061798459386640 };
        private static readonly double[] GaussW = { 0.2369268850561891, 0.4786286704993665, 0.5688888888888889, 0.4786286704993665, 0.2369268850561891 };

        public NurbsCurve(int degree, KnotVector knots, List<Point4> controlPoints)
        {
            if (controlPoints == null || knots == null || degree < 1)
            {
                throw new GShark.Exceptions.GSharkException("Degree, knots and control points are required.");
            }
            // Only the knot count is checked in this stub. GShark also rejects knots that are
            // decreasing, or that do not begin and end with degree + 1 equal values.
            if (knots.Count != degree + controlPoints.Count + 1)
            {
                throw new GShark.Exceptions.GSharkException("The knot count must be degree + control point count + 1.");
            }
            Degree = degree;
            Knots = knots;
            ControlPoints = controlPoints;
        }

        public int Degree { get; }
        public KnotVector Knots { get; }
        public List<Point4> ControlPoints { get; }

        public double DomainStart => Knots[Degree];
        public double DomainEnd => Knots[Knots.Count - Degree - 1];

        public double Length => LengthAt(DomainEnd);

        public Point3 PointAt(double t)
        {
            var h = HomogeneousAt(t);
            return new Point3(h[0] / h[3], h[1] / h[3], h[2] / h[3]);
        }

        internal double[] HomogeneousAt(double t)
        {
            t = Math.Min(Math.Max(t, DomainStart), DomainEnd);
            int span = Knots.Span(Degree, ControlPoints.Count, t);
            double[] basis = Knots.Basis(span, Degree, t);
            var h = new double[4];
            for (int i = 0; i <= Degree; i++)
            {
                double[] p = Point4.ToHomogeneous(ControlPoints[span - Degree + i]);
                for (int k = 0; k < 4; k++)
                {
                    h[k] += basis[i] * p[k];
                }
            }
            return h;
        }

        /// <summary>
        /// First derivative by central difference (one-sided at the ends).
        /// </summary>
        internal Vector3 DerivativeAt(double t)
        {
            double h = (DomainEnd - DomainStart) * 1e-6;
            double t0 = Math.Max(DomainStart, t - h);
            double t1 = Math.Min(DomainEnd, t + h);
            return (PointAt(t1) - PointAt(t0)) * (1.0 / (t1 - t0));
        }

        /// <summary>
        /// Arc length from the domain start to t (Gauss-Legendre on each knot span, each span cut in 8).
        /// </summary>
        public double LengthAt(double t)
        {
            double length = 0.0;
            var breaks = Knots.Where(k => k > DomainStart && k < t).Distinct().ToList();
            breaks.Insert(0, DomainStart);
            breaks.Add(t);
            for (int s = 0; s + 1 < breaks.Count; s++)
            {
                const int pieces = 8;
                double step = (breaks[s + 1] - breaks[s]) / pieces;
                for (int piece = 0; piece < pieces; piece++)
                {
                    double a = breaks[s] + piece * step, b = a + step;
                    for (int g = 0; g < GaussX.Length; g++)
                    {
                        double x = 0.5 * (b - a) * GaussX[g] + 0.5 * (a + b);
                        length += 0.5 * (b - a) * GaussW[g] * DerivativeAt(x).Length;
                    }
                }
            }
            return length;
        }

        /// <summary>
        /// Parameter at which the arc length from the start equals the given length (bisection).
        /// </summary>
        public double ParameterAtLength(double segmentLength)
        {
            if (segmentLength <= 0.0)
            {
                return DomainStart;
            }
            if (segmentLength >= Length)
            {
                return DomainEnd;
            }
            double low = DomainStart, high = DomainEnd;
            for (int i = 0; i < 60 && high - low > 1e-12; i++)
            {
                double mid = 0.5 * (low + high);
                if (LengthAt(mid) < segmentLength)
                {
                    low = mid;
                }
                else
                {
                    high = mid;
                }
            }
            return 0.5 * (low + high);
        }

        /// <summary>
        /// Parameter of the curve point nearest to the given point: dense sampling, then
        /// golden-section refinement around the best sample.
        /// </summary>
        public double ClosestParameter(Point3 point)
        {
            int samples = Math.Max(50, ControlPoints.Count * 20);
            double step = (DomainEnd - DomainStart) / samples;
            double best = DomainStart, bestDistance = double.MaxValue;
            for (int i = 0; i <= samples; i++)
            {
                double t = DomainStart + i * step;
                double d = PointAt(t).DistanceTo(point);
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = t;
                }
            }
            double a = Math.Max(DomainStart, best - step), b = Math.Min(DomainEnd, best + step);
            const double ratio = 0.6180339887498949;
            for (int i = 0; i < 100 && b - a > 1e-14; i++)
            {
                double c = b - ratio * (b - a), d = a + ratio * (b - a);
                if (PointAt(c).DistanceTo(point) < PointAt(d).DistanceTo(point))
                {
                    b = d;
                }
                else
                {
                    a = c;
                }
            }
            return 0.5 * (a + b);
        }

        /// <summary>
        /// Box around the curve; a NURBS curve lies in the convex hull of its control points.
        /// </summary>
        public BoundingBox GetBoundingBox()
        {
            var pts = ControlPoints;
            return new BoundingBox(
                new Point3(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)),
                new Point3(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)));
        }

        /// <summary>
        /// Same curve run the other way, on the same domain.
        /// </summary>
        public NurbsCurve Reverse()
        {
            double a = Knots.First(), b = Knots.Last();
            var knots = new KnotVector(Knots.Select(k => a + b - k).Reverse());
            var points = ControlPoints.AsEnumerable().Reverse().ToList();
            return new NurbsCurve(Degree, knots, points);
        }

        /// <summary>
        /// Same curve with its domain mapped linearly onto [start, end].
        /// </summary>
        internal NurbsCurve Reparameterized(double start, double end)
        {
            double a = DomainStart, b = DomainEnd;
            var knots = new KnotVector(Knots.Select(k => start + (k - a) / (b - a) * (end - start)));
            return new NurbsCurve(Degree, knots, ControlPoints.ToList());
        }

        /// <summary>
        /// Inserts knot t once (Boehm).
        /// </summary>
        internal NurbsCurve InsertKnot(double t)
        {
            int p = Degree;
            int k = Knots.Span(p, ControlPoints.Count, t);
            var hp = ControlPoints.Select(Point4.ToHomogeneous).ToList();
            var result = new List<double[]>(hp.Count + 1);
            for (int i = 0; i <= hp.Count; i++)
            {
                if (i <= k - p)
                {
                    result.Add(hp[i]);
                }
                else if (i > k)
                {
                    result.Add(hp[i - 1]);
                }
                else
                {
                    double denominator = Knots[i + p] - Knots[i];
                    double alpha = denominator == 0.0 ? 0.0 : (t - Knots[i]) / denominator;
                    result.Add(Enumerable.Range(0, 4).Select(c => alpha * hp[i][c] + (1.0 - alpha) * hp[i - 1][c]).ToArray());
                }
            }
            var knots = new KnotVector(Knots);
            knots.Insert(k + 1, t);
            return new NurbsCurve(p, knots, result.Select(Point4.FromHomogeneous).ToList());
        }

        /// <summary>
        /// Raises the degree by one, exactly: split into Bezier pieces, raise each piece, keep
        /// every inner knot with one more multiplicity.
        /// </summary>
        internal NurbsCurve ElevateDegree()
        {
            int p = Degree;
            var curve = this;
            var inner = Knots.Skip(p + 1).Take(Knots.Count - 2 * (p + 1)).Distinct().ToList();
            foreach (double knot in inner)
            {
                int multiplicity = curve.Knots.Count(x => x == knot);
                for (int m = multiplicity; m < p; m++)
                {
                    curve = curve.InsertKnot(knot);
                }
            }
            var hp = curve.ControlPoints.Select(Point4.ToHomogeneous).ToList();
            var points = new List<double[]>();
            int pieces = (hp.Count - 1) / p;
            for (int s = 0; s < pieces; s++)
            {
                var bezier = hp.Skip(s * p).Take(p + 1).ToList();
                for (int i = 0; i <= p + 1; i++)
                {
                    if (s > 0 && i == 0)
                    {
                        continue;
                    }
                    double alpha = (double)i / (p + 1);
                    var q = new double[4];
                    for (int c = 0; c < 4; c++)
                    {
                        q[c] = (i > 0 ? alpha * bezier[i - 1][c] : 0.0) + (i <= p ? (1.0 - alpha) * bezier[i][c] : 0.0);
                    }
                    points.Add(q);
                }
            }
            var knots = new KnotVector();
            knots.AddRange(Enumerable.Repeat(DomainStart, p + 2));
            foreach (double knot in inner)
            {
                knots.AddRange(Enumerable.Repeat(knot, p + 1));
            }
            knots.AddRange(Enumerable.Repeat(DomainEnd, p + 2));
            return new NurbsCurve(p + 1, knots, points.Select(Point4.FromHomogeneous).ToList());
        }

        /// <summary>
        /// Brings two curves to the same degree, domain [0, 1] and knot vector.
        /// </summary>
        internal static (NurbsCurve, NurbsCurve) MakeCompatible(NurbsCurve a, NurbsCurve b)
        {
            a = a.Reparameterized(0.0, 1.0);
            b = b.Reparameterized(0.0, 1.0);
            while (a.Degree < b.Degree)
            {
                a = a.ElevateDegree();
            }
            while (b.Degree < a.Degree)
            {
                b = b.ElevateDegree();
            }
            foreach (double knot in b.Knots.Distinct())
            {
                for (int m = a.Knots.Count(x => x == knot); m < b.Knots.Count(x => x == knot); m++)
                {
                    a = a.InsertKnot(knot);
                }
            }
            foreach (double knot in a.Knots.Distinct())
            {
                for (int m = b.Knots.Count(x => x == knot); m < a.Knots.Count(x => x == knot); m++)
                {
                    b = b.InsertKnot(knot);
                }
            }
            return (a, b);
        }
    }
}
