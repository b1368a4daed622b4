// Stand-in for MIConvexHull (not served): ConvexHull.Create2D, a real 2D convex hull (monotone chain).
// Only the members the code calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MIConvexHull
{
    /// <summary>
    /// Builds a 2D convex hull by monotone chain: points sorted by X then Y feed a lower chain and
    /// then an upper chain, and turns within tolerance of straight are dropped. Fewer than three
    /// points, a point without exactly two coordinates, or a hull of fewer than three vertices
    /// gives a failing outcome with a null Result.
    /// </summary>
    public enum ConvexHullCreationResultOutcome
    {
        Success,
        DimensionSmallerTooSmall,
        NonUniformDimension,
        DegenerateData,
        UnknownError
    }

    public class DefaultVertex2D
    {
        public DefaultVertex2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    public class ConvexHullCreationResult<TVertex>
    {
        public ConvexHullCreationResult(ConvexHullCreationResultOutcome outcome, string errorMessage, IList<TVertex> result)
        {
            Outcome = outcome;
            ErrorMessage = errorMessage;
            Result = result;
        }

        public ConvexHullCreationResultOutcome Outcome { get; }
        public string ErrorMessage { get; }
        /// <summary>The hull's vertices counter-clockwise, null when no hull could be made.</summary>
        public IList<TVertex> Result { get; }
    }

    public static class ConvexHull
    {
        public static ConvexHullCreationResult<DefaultVertex2D> Create2D(IList<double[]> data, double tolerance = 1e-10)
        {
            if (data == null || data.Count < 3)
                return new ConvexHullCreationResult<DefaultVertex2D>(ConvexHullCreationResultOutcome.DimensionSmallerTooSmall,
                    "At least three points are needed.", null);
            if (data.Any(d => d == null || d.Length != 2))
                return new ConvexHullCreationResult<DefaultVertex2D>(ConvexHullCreationResultOutcome.NonUniformDimension,
                    "Every point needs two coordinates.", null);

            var points = data.Select(d => new DefaultVertex2D(d[0], d[1]))
                .OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
            var hull = new List<DefaultVertex2D>(2 * points.Count);

            // lower chain, then upper chain; turns within tolerance count as straight and are dropped
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (var p in points)
                {
                    while (hull.Count >= start + 2 && cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= tolerance)
                        hull.RemoveAt(hull.Count - 1);
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
                points.Reverse();
            }

            if (hull.Count < 3)
                return new ConvexHullCreationResult<DefaultVertex2D>(ConvexHullCreationResultOutcome.DegenerateData,
                    "The points lie on one line.", null);
            return new ConvexHullCreationResult<DefaultVertex2D>(ConvexHullCreationResultOutcome.Success, "", hull);
        }

        private static double cross(DefaultVertex2D o, DefaultVertex2D a, DefaultVertex2D b)
        {
            return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
        }
    }
}
