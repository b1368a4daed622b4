/*
 * Extends Rhino types: the sphere helpers derive cap sizes and build wireframe contours, the torus
 * helpers evaluate surface points and normals, and a vector helper converts to an OpenTK half
 * vector. Each contour builder approximates its curves at the requested SmoothingQuality and
 * appends their points to one vertex list. Using the running count i as offset, it then asks
 * BOHelper.CreateCurveIndices for that run's indices, so the index list addresses the combined
 * list. With forSolid, extra points and index pairs are appended at offset v1 after all curves,
 * and the results are copied into new lists for the out parameters.
 */
using Rhino.Collections;
using Rhino.Geometry;
using OpenTK;
using Vector3d = Rhino.Geometry.Vector3d;
using System.Collections.Generic;
using System;
using CALMENO.GeometryLibrary.RhinoExtensions;

namespace CALMENO.GeometryLibrary.RhinoExtensions {
  #region Sphere

  /// <summary>
  /// Sphere measures and contour builders; angles are in radians, and Sphere.PointAt takes
  /// longitude first, then latitude.
  /// </summary>
  public static class SphereExtensions {
    public static double GetCapHeight(this Sphere sphere, double capRadius) {
      // Needs capRadius <= Radius for Acos. The side length works out to sqrt(R² - r²): radius 5
      // and cap radius 3 give side 4 and height 1, the height of the cap no taller than a
      // hemisphere.
      double capAngle = Math.Acos(capRadius / sphere.Radius);
      double capSideLength = sphere.Radius * Math.Sin(capAngle);
      return sphere.Radius - capSideLength;
    }

    /// <summary>
    /// Requires 0 &lt;= capHeight &lt;= 2 * radius for Acos to be defined. Example: radius 5,
    /// height 1 gives side 4 and radius 5 * sin(acos(0.8)) = 3.
    /// </summary>
    public static double GetCapRadius(this Sphere sphere, double capHeight) {
      double capSideLength = sphere.Radius - capHeight;
      double capAngle = Math.Acos(capSideLength / sphere.Radius);
      // Radius times sin of the angle equals sqrt(r^2 - side^2), so a height of exactly the
      // radius gives side 0 and a cap radius equal to the sphere radius.
      return sphere.Radius * Math.Sin(capAngle);
    }

    /// <summary>
    /// Builds a wedge outline of a given angle. It draws three arcs of the sphere radius with
    /// arguments -π/2 and π: one in the equatorial plane and two in copies turned about its Y axis
    /// by -angle/2 and -angle. It then adds one arc from 0 spanning angle in the plane turned π/2
    /// about its X axis.
    /// </summary>
    public static void CreateWedgeContours(this Sphere sphere, double angle, SmoothingQuality smoothingQuality, bool forSolid,
      out Point3dList vertices, out List<int> indices) {
      var resultVertices = new Point3dList();
      var resultIndices = new List<int>();
      var plane = new Plane(sphere.EquatorialPlane);
      int i = 0;
      var arc = plane.CreateArc(sphere.Radius, -Math.PI / 2, Math.PI);
      resultVertices.AddRange(arc.Approximate(smoothingQuality));
      resultIndices.AddRange(BOHelper.CreateCurveIndices(resultVertices.Count - i, i));
      i = resultVertices.Count;
      // Rotating about the plane's own Y axis leaves that axis unchanged, so both turns share one
      // hinge and add up to -angle.
      plane.Rotate(-angle / 2, plane.YAxis);
      arc = plane.CreateArc(sphere.Radius, -Math.PI / 2, Math.PI);
      resultVertices.AddRange(arc.Approximate(smoothingQuality));
      resultIndices.AddRange(BOHelper.CreateCurveIndices(resultVertices.Count - i, i));
      i = resultVertices.Count;
      plane.Rotate(-angle / 2, plane.YAxis);
      arc = plane.CreateArc(sphere.Radius, -Math.PI / 2, Math.PI);
      resultVertices.AddRange(arc.Approximate(smoothingQuality));
      resultIndices.AddRange(BOHelper.CreateCurveIndices(resultVertices.Count - i, i));
      i = resultVertices.Count;
      // A fresh equatorial plane is used here so the π/2 turn about X is not combined with the
      // earlier Y turns.
      plane = new Plane(sphere.EquatorialPlane);
      plane.Rotate(Math.PI / 2, plane.XAxis);
      arc = plane.CreateArc(sphere.Radius, 0, angle);
      resultVertices.AddRange(arc.Approximate(smoothingQuality));
      resultIndices.AddRange(BOHelper.CreateCurveIndices(resultVertices.Count - i, i));

      if(forSolid) {
        // v1 is the vertex count before the extra points, so indicesToAdd refer to those points
        // within the combined list.
        int v1 = resultVertices.Count;
        Point3dList verticesToAdd = new Point3dList() {
          sphere.PointAt(-Math.PI / 2, 0),
          sphere.PointAt(Math.PI / 2, 0),
          sphere.Center,
          sphere.PointAt(0, 0),
          sphere.PointAt(0, angle)
        };
        // Taken two at a time, these indices pair the equator points at longitude -π/2 and π/2.
        // They then join the center to the point at longitude 0, latitude 0, and to the point at
        // latitude angle.
        int[] indicesToAdd = new int[] { 0 + v1, 1 + v1, 2 + v1, 3 + v1, 2 + v1, 4 + v1 };

        resultVertices.AddRange(verticesToAdd);
        resultIndices.AddRange(indicesToAdd);
      }

      vertices = new Point3dList(resultVertices);
      indices = new List<int>(resultIndices);
    }

    /// <summary>
    /// Builds a cap outline: the rim circle at the given latitude, a circle halfway from it to π/2,
    /// and two arcs on the meridian circles at longitudes 0° and 90° over the interval from
    /// latitude to π - latitude. For example, latitude π/4 puts the second circle at 3π/8 and gives
    /// an interval of width π/2.
    /// </summary>
    public static void CreateCapContours(this Sphere sphere, double latitude, SmoothingQuality smoothingQuality, bool forSolid,
      out Point3dList vertices, out List<int> indices) {
      var resultVertices = new Point3dList();
      var resultIndices = new List<int>();
      var interval = new Interval(latitude, Math.PI - latitude);
      int i = 0;
      var circle = sphere.LatitudeRadians(latitude);
      resultVertices.AddRange(circle.Approximate(smoothingQuality));
      resultIndices.AddRange(BOHelper.CreateCurveIndices(resultVertices.Count - i, i));
      i = resultVertices.Count;
      circle = sphere.LatitudeRadians((Math.PI / 2 + latitude) / 2);
      resultVertices.AddRange(circle.Approximate(smoothingQuality));
      resultIndices.AddRange(BOHelper.CreateCurveIndices(resultVertices.Count - i, i));
      i = resultVertices.Count;
      var arc = new Arc(sphere.LongitudeDegrees(0), new Interval(interval));
      resultVertices.AddRange(arc.Approximate(smoothingQuality));
      resultIndices.AddRange(BOHelper.CreateCurveIndices(resultVertices.Count - i, i));
      i = resultVertices.Count;
      arc = new Arc(sphere.LongitudeDegrees(90), new Interval(interval));
      resultVertices.AddRange(arc.Approximate(smoothingQuality));
      resultIndices.AddRange(BOHelper.CreateCurveIndices(resultVertices.Count - i, i));

      if(forSolid) {
        int v1 = resultVertices.Count;
        Point3dList verticesToAdd = new Point3dList() {
          sphere.PointAt(0, latitude),
          sphere.PointAt(Math.PI / 2, latitude),
          sphere.PointAt(Math.PI, latitude),
          sphere.PointAt(3 * Math.PI / 2, latitude)
        };
        // Pairs 0 with 2 and 1 with 3, joining opposite rim points across the cap in two crossing
        // diameters.
        int[] indicesToAdd = new int[] { 0 + v1, 2 + v1, 1 + v1, 3 + v1 };

        resultVertices.AddRange(verticesToAdd);
        resultIndices.AddRange(indicesToAdd);
      }

      vertices = new Point3dList(resultVertices);
      indices = new List<int>(resultIndices);
    }

    /// <summary>
    /// Builds a zone outline between two latitudes: circles at the bottom, middle and top
    /// latitudes, then four arcs from bottomLatitude spanning topLatitude - bottomLatitude, in
    /// vertical planes a quarter turn apart.
    /// </summary>
    public static void CreateSegmentContours(this Sphere sphere, double bottomLatitude, double topLatitude, SmoothingQuality smoothingQuality,
      bool forSolid, out Point3dList vertices, out List<int> indices) {
      var resultVertices = new Point3dList();
      var resultIndices = new List<int>();
      var latitudeAngle = topLatitude - bottomLatitude;
      int i = 0;
      var circle = sphere.LatitudeRadians(bottomLatitude);
      resultVertices.AddRange(circle.Approximate(smoothingQuality));
      // i is still 0 here, so the count covers the whole list, which matches the later calls.
      resultIndices.AddRange(BOHelper.CreateCurveIndices(resultVertices.Count - 0, i));
      i = resultVertices.Count;
      circle = sphere.LatitudeRadians((bottomLatitude + topLatitude) / 2);
      resultVertices.AddRange(circle.Approximate(smoothingQuality));
      resultIndices.AddRange(BOHelper.CreateCurveIndices(resultVertices.Count - i, i));
      i = resultVertices.Count;
      circle = sphere.LatitudeRadians(topLatitude);
      resultVertices.AddRange(circle.Approximate(smoothingQuality));
      resultIndices.AddRange(BOHelper.CreateCurveIndices(resultVertices.Count - i, i));
      var plane = new Plane(sphere.EquatorialPlane);
      i = resultVertices.Count;
      // Turning π/2 about the equatorial X axis stands the plane up. The later turns use the fixed
      // equatorial Z axis, so each arc sits a quarter turn from the last.
      plane.Rotate(Math.PI / 2, sphere.EquatorialPlane.XAxis);
      var arc = plane.CreateArc(sphere.Radius, bottomLatitude, latitudeAngle);
      resultVertices.AddRange(arc.Approximate(smoothingQuality));
      resultIndices.AddRange(BOHelper.CreateCurveIndices(resultVertices.Count - i, i));
      i = resultVertices.Count;
      plane.Rotate(Math.PI / 2, sphere.EquatorialPlane.ZAxis);
      arc = plane.CreateArc(sphere.Radius, bottomLatitude, latitudeAngle);
      resultVertices.AddRange(arc.Approximate(smoothingQuality));
      resultIndices.AddRange(BOHelper.CreateCurveIndices(resultVertices.Count - i, i));
      i = resultVertices.Count;
      plane.Rotate(Math.PI / 2, sphere.EquatorialPlane.ZAxis);
      arc = plane.CreateArc(sphere.Radius, bottomLatitude, latitudeAngle);
      resultVertices.AddRange(arc.Approximate(smoothingQuality));
      resultIndices.AddRange(BOHelper.CreateCurveIndices(resultVertices.Count - i, i));
      i = resultVertices.Count;
      plane.Rotate(Math.PI / 2, sphere.EquatorialPlane.ZAxis);
      arc = plane.CreateArc(sphere.Radius, bottomLatitude, latitudeAngle);
      resultVertices.AddRange(arc.Approximate(smoothingQuality));
      resultIndices.AddRange(BOHelper.CreateCurveIndices(resultVertices.Count - i, i));

      if(forSolid) {
        int v1 = resultVertices.Count;
        Point3dList verticesToAdd = new Point3dList() {
          sphere.PointAt(0, bottomLatitude),
          sphere.PointAt(Math.PI / 2, bottomLatitude),
          sphere.PointAt(Math.PI, bottomLatitude),
          sphere.PointAt(3 * Math.PI / 2, bottomLatitude),
          sphere.PointAt(0, topLatitude),
          sphere.PointAt(Math.PI / 2, topLatitude),
          sphere.PointAt(Math.PI, topLatitude),
          sphere.PointAt(3 * Math.PI / 2, topLatitude)
        };
        // These are the same crossing-diameter pairs as in the cap, once on the bottom circle
        // (points 0 to 3) and once on the top circle (points 4 to 7).
        int[] indicesToAdd = new int[] { 0 + v1, 2 + v1, 1 + v1, 3 + v1, 4 + v1, 6 + v1, 5 + v1, 7 + v1 };

        resultVertices.AddRange(verticesToAdd);
        resultIndices.AddRange(indicesToAdd);
      }

      vertices = new Point3dList(resultVertices);
      indices = new List<int>(resultIndices);
    }
  }
  #endregion

  #region Torus

  /// <summary>
  /// Evaluates a torus from its plane and its major and minor radii, with u going around the axis
  /// and v around the tube, both in radians.
  /// </summary>
  public static class TorusExtensions {
    /// <summary>
    /// Returns a 3d point at the u,v domain parameters on this torus.
    /// </summary>
    /// <param name="u">The parameter in the u-direction to evaluate.</param>
    /// <param name="v">The parameter in the v-direction to evaluate.</param>
    /// <returns>Point3d.Unset if the torus is invalid. Otherwise a point on the surface at the given parameter.</returns>
    public static Point3d PointAt(this Torus torus, double u, double v) {
      if(!torus.IsValid)
        return Point3d.Unset;

      // p lies on the major circle at angle u. The local plane at p has its X axis pointing
      // radially outward and its Y axis along the torus axis, so v turns around the tube, with v =
      // 0 on the outer equator.
      var p = torus.Plane.PointAt(torus.MajorRadius * Math.Cos(u), torus.MajorRadius * Math.Sin(u));
      var plane = new Plane(p, p - torus.Plane.Origin, torus.Plane.ZAxis);
      return plane.PointAt(torus.MinorRadius * Math.Cos(v), torus.MinorRadius * Math.Sin(v));
    }

    /// <summary>
    /// Returns a unit normal at the u,v domain parameters on this torus.
    /// </summary>
    /// <param name="u">The parameter in the u-direction to evaluate.</param>
    /// <param name="v">The parameter in the v-direction to evaluate.</param>
    /// <returns>A unit normalized vector on success, Vector3d.Unset on failure.</returns>
    public static Vector3d NormalAt(this Torus torus, double u, double v) {
      if(!torus.IsValid)
        return Vector3d.Unset;

      var p = torus.Plane.PointAt(torus.MajorRadius * Math.Cos(u), torus.MajorRadius * Math.Sin(u));
      var plane = new Plane(p, p - torus.Plane.Origin, torus.Plane.ZAxis);
      // The normal is the offset from the tube center p to the surface point, passed to
      // CcGeom.NormalVector.
      return CcGeom.NormalVector(plane.PointAt(torus.MinorRadius * Math.Cos(v), torus.MinorRadius * Math.Sin(v)) - p);
    }
  }

  #endregion

  #region Vector3d

  public static class Vector3dExtensions {
    public static Vector3h ToVector3h(this Vector3d vector) {
      // Each component is cast to float for the OpenTK half-precision constructor, so the values
      // lose precision.
      return new Vector3h((float)vector.X, (float)vector.Y, (float)vector.Z);
    }
  }

  #endregion
}
