namespace CALMENO.GeometryLibrary.RhinoExtensions
{
    using Rhino.Collections;
    using Rhino.Geometry;
    using OpenTK;
    using Vector3d = Rhino.Geometry.Vector3d;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// <see cref="Circle"/> extensions.
    /// </summary>
    public static class CircleExtensions
    {
        #region Methods

        /// <summary>
        /// Extracts normals to a circle in the form of <see cref="Vector3h"/>s.
        /// </summary>
        /// <param name="circle">Circle to extract the normals from.</param>
        /// <param name="smoothingQuality">Required smoothing quality.</param>
        /// <returns>Array of <see cref="Vector3h"/>s.</returns>
        public static Vector3h[] Normals3h(this Circle circle, SmoothingQuality smoothingQuality)
        {
            // Invalid circles yield null, not an empty array.
            if (!circle.IsValid)
                return null;

            int edgeCount = SmoothingFactor.ConstantCurvature(smoothingQuality);
            var totalRadians = 2.0*Math.PI;
            var incrAngle = totalRadians/edgeCount;
            var vectors = new List<Vector3h>();
            var ptStart = circle.NormalAt(0).ToVector3h();
            vectors.Add(ptStart);
            for (var i = 1; i < edgeCount; i++)
            {
                vectors.Add(circle.NormalAt(i*incrAngle).ToVector3h());
            }

            // The first normal is repeated, so the array has edgeCount + 1 entries and closes like
            // the polyline from Approximate, whose last point repeats its first.
            vectors.Add(ptStart);
            return vectors.ToArray();
        }

        /// <summary>
        /// Gets the <see cref="Vector3d"/> that is perpendicular to a <see cref="Plane"/> at some radians along a <see cref="Circle"/>.
        /// </summary>
        /// <param name="circle">The circle.</param>
        /// <param name="t">Radians around the <see cref="Circle"/> where the normal is requested.</param>
        /// <returns>A vector representing the normal at that location.</returns>
        public static Vector3d NormalAt(this Circle circle, double t)
        {
            if (!circle.IsValid)
                return Vector3d.Unset;

            // Radial direction from the center through the point, in the circle's plane; t is not
            // range-checked because the circle is periodic.
            Vector3d result = circle.PointAt(t) - circle.Center;
            result.Unitize();
            return result;
        }

        /// <summary>
        /// Approximates the circle to a <see cref="Polyline"/>.
        /// </summary>
        /// <param name="circle"><see cref="Circle"/> to be approximated.</param>
        /// <param name="segmentLength">Maximum length of each segment.</param>
        /// <returns>
        /// Resulting <see cref="Polyline"/>, or null
        /// if the circle is not valid;
        /// or the number segments is less than 3.
        /// </returns>
        public static Polyline Approximate(this Circle circle, double segmentLength)
        {
            // Lengths below 1e-5 are rejected so the division below cannot produce a near-infinite
            // segment count.
            if (!circle.IsValid || segmentLength < 1.0e-5)
                return null;

            // Rounds up so no segment spans more than segmentLength along the curve; e.g.
            // circumference 10 with length 3 gives ceil(3.33) = 4 segments. A length of at least
            // half the circumference gives 2 or fewer, and the int overload then returns null.
            var numSegments = Math.Ceiling(circle.Circumference / segmentLength);
            return circle.Approximate((int)numSegments);
        }

        /// <summary>
        /// Approximates the circle to a <see cref="Polyline"/>.
        /// </summary>
        /// <param name="circle"><see cref="Circle"/> to be approximated.</param>
        /// <param name="smoothingQuality">The smoothing quality.</param>
        /// <returns>
        /// Resulting <see cref="Polyline"/>, or null
        /// if the circle is not valid;
        /// or the number segments is less than 3.
        /// </returns>
        public static Polyline Approximate(this Circle circle, SmoothingQuality smoothingQuality)
        {
            if (!circle.IsValid)
                return null;

            // The quality maps to a segment count; a count below 3 still comes back as null.
            return circle.Approximate(SmoothingFactor.ConstantCurvature(smoothingQuality));
        }

        /// <summary>
        /// Approximates the circle to a <see cref="Polyline"/>.
        /// </summary>
        /// <param name="circle">The <see cref="Circle"/> to be approximated.</param>
        /// <param name="numSegments">Number of segments the circle will consist of.</param>
        /// <returns>
        /// Resulting <see cref="Polyline"/>, or null
        /// if the circle is not valid;
        /// or the number segments is less than 3.
        /// </returns>
        public static Polyline Approximate(this Circle circle, int numSegments)
        {
            // Fewer than 3 segments cannot enclose an area, so null is returned.
            if (!circle.IsValid || numSegments < 3)
                return null;

            var poly = new Polyline();
            double angleIncrement = 2.0 * Math.PI / numSegments;
            // The start point is kept and appended again at the end, so the polyline closes on the
            // identical point rather than a PointAt(2π) value that may differ by rounding; the
            // result has numSegments + 1 points.
            Point3d ptStart = circle.PointAt(0.0);
            poly.Add(ptStart);
            for (var i = 1; i < numSegments; i++)
            {
                poly.Add(circle.PointAt(i * angleIncrement));
            }

            poly.Add(ptStart);
            return poly;
        }

        /// <summary>
        /// Approximates the circle to a <see cref="Polyline"/>.
        /// </summary>
        /// <param name="circle">The <see cref="Circle"/> to be approximated.</param>
        /// <param name="numSegments">Number of segments the circle will consist of.</param>
        /// <param name="rotationAngle">Rotation angle around plane normal [in radians].</param>
        /// <returns>
        /// Tesselated circle.
        /// </returns>
        public static Polyline Approximate(this Circle circle, int numSegments, double rotationAngle)
        {
            Polyline circlePl = circle.Approximate(numSegments);
            // Rotating about the plane normal through the center keeps every vertex on the circle
            // and only shifts where the start vertex sits; the polyline is changed in place.
            Transform xform = Transform.Rotation(rotationAngle, circle.Plane.Normal, circle.Center);
            circlePl.Transform(xform);
            return circlePl;
        }

        /// <summary>
        /// Gets the area fo a <see cref="Circle"/>.
        /// </summary>
        /// <param name="circle">The circle.</param>
        /// <returns>The area of the circle.</returns>
        public static double GetArea(this Circle circle)
        {
            // e.g. radius 2 gives 4π ≈ 12.566.
            return Math.PI * circle.Radius * circle.Radius;
        }

        /// <summary>
        /// Gets the points at the quarters of a <see cref="Circle"/>.
        /// </summary>
        /// <param name="circle">The circle.</param>
        /// <returns>The points.</returns>
        public static Point3d[] GetQuarterPoints(this Circle circle)
        {
            // Angles run from the plane's X axis toward its Y axis, so the points lie in the +X,
            // +Y, -X and -Y directions from the center.
            return new[]
                   {
                       circle.PointAt(0),
                       circle.PointAt(Math.PI * 0.5),
                       circle.PointAt(Math.PI),
                       circle.PointAt(Math.PI * 1.5)
                   };
        }

        /// <summary>
        /// Computes the four control points for a <see cref="Circle"/>, as if it were a <see cref="NurbsCurve"/>.
        /// </summary>
        /// <param name="circle">The circle.</param>
        /// <returns>The points.</returns>
        public static Point3d[] GetT3dBezierControlPoints(this Circle circle)
        {
            var cntPts = new Point3d[4];

            Point3d ptA = circle.PointAt(0.0);
            Point3d ptB = circle.PointAt(Math.PI);
            // ptA and ptB are the +X and -X extremes; offsetting each by ±radius along Y gives the
            // corners of the square that encloses the circle.
            Vector3d y = circle.Plane.YAxis * circle.Radius;

            // Corners go counter-clockwise in plane coordinates starting at (+r, +r); e.g. radius
            // 2 on the world XY plane at the origin gives (2,2), (-2,2), (-2,-2), (2,-2).
            cntPts[0] = ptA + y;
            cntPts[1] = ptB + y;
            cntPts[2] = ptB - y;
            cntPts[3] = ptA - y;

            return cntPts;
        }
        #endregion
    }
}
