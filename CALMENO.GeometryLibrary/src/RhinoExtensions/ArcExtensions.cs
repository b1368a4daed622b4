using Rhino.Geometry;

namespace CALMENO.GeometryLibrary.RhinoExtensions
{
    using OpenTK;
    using Vector3d = Rhino.Geometry.Vector3d;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Arc extensions.
    /// </summary>
    public static class ArcExtensions
    {
        #region Methods
        /// <summary>
        /// Approximates the arc to a polyline.
        /// </summary>
        /// <param name="arc">The arc.</param>
        /// <param name="smoothingQuality">The desired smoothing quality.</param>
        /// <returns>The resulting <see cref="Polyline"/>.</returns>
        public static Polyline Approximate(this Arc arc, SmoothingQuality smoothingQuality)
        {
            // Invalid arcs yield null rather than an empty polyline, so callers must check the
            // result before use.
            if (!arc.IsValid)
                return null;

            int edgeCount = SmoothingFactor.ConstantCurvature(smoothingQuality);
            // Scales the edge count by the arc's share of a full turn and rounds up; e.g. with 32
            // edges, a quarter arc (π/2) gives ceil(8) = 8 segments and 9 points.
            int numSegments = (int)Math.Ceiling(arc.Angle * edgeCount / (2.0 * Math.PI));
            var polyline = new Polyline();
            double angleBetweenPoints = arc.Angle / numSegments;
            // Both ends come straight from StartAngle and EndAngle, so the endpoints match the arc
            // exactly; the loop adds only the numSegments - 1 interior points.
            polyline.Add(arc.PointAt(arc.StartAngle));
            for (var i = 1; i < numSegments; i++)
            {
                polyline.Add(arc.PointAt(arc.StartAngle + i * angleBetweenPoints));
            }
            polyline.Add(arc.PointAt(arc.EndAngle));
            return polyline;
        }

        /// <summary>
        /// Extracts normals to an arc in the form of <see cref="Vector3h"/>s.
        /// </summary>
        /// <param name="arc">Arc to extract the normals from.</param>
        /// <param name="smoothingQuality">Required smoothing quality.</param>
        /// <returns>Array of <see cref="Vector3h"/>s.</returns>
        public static Vector3h[] Normals3h(this Arc arc, SmoothingQuality smoothingQuality)
        {
            if (!arc.IsValid)
                return null;

            int edgeCount = SmoothingFactor.ConstantCurvature(smoothingQuality);
            int numSegments = (int)Math.Ceiling(arc.Angle*edgeCount/(2.0*Math.PI));
            double angleBetweenPoints = arc.Angle/numSegments;
            var vectors = new List<Vector3h>();
            // The inclusive bound gives numSegments + 1 vectors, one for each point of Approximate
            // at the same quality.
            for (var i = 0; i <= numSegments; i++)
            {
                vectors.Add(arc.NormalAt(i == numSegments ? arc.EndAngle : arc.StartAngle + i*angleBetweenPoints).ToVector3h());
            }

            return vectors.ToArray();
        }

        /// <summary>
        /// Gets the <see cref="Vector3d"/> that is perpendicular to a <see cref="Plane"/> at some radians along an <see cref="Arc"/>.
        /// </summary>
        /// <param name="arc">The arc.</param>
        /// <param name="t">Radians around the <see cref="Arc"/> where the normal is requested.</param>
        /// <returns>A vector representing the normal at that location.</returns>
        public static Vector3d NormalAt(this Arc arc, double t)
        {
            if (!arc.IsValid)
                return Vector3d.Unset;

            // Angles outside the arc's domain return Vector3d.Unset instead of wrapping around the
            // full circle.
            if (t < arc.AngleDomain.Min || t > arc.AngleDomain.Max)
                return Vector3d.Unset;

            // The result is the radial direction from the center through the point, lying in the
            // arc plane, then scaled to unit length.
            Vector3d result = arc.PointAt(t) - arc.Center;
            result.Unitize();
            return result;
        }
        #endregion
    }
}
