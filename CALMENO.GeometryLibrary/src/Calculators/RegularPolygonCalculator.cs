/*
 * Builds regular polygon vertex lists on the XY plane, or mapped into a given plane, from a
 * circumradius, an inradius or a side length. The inradius and side-length builders convert their
 * size to a circumradius and delegate to the circumradius builders. Invalid input (fewer than 3
 * sides or a size under 1e-5) yields null from the builders and 0 from the two radius getters.
 */
using System;
using System.Collections.Generic;
using CALMENO.GeometryLibrary.RhinoExtensions;
using Rhino.Collections;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary.Calculators {
  public static class RegularPolygonCalculator {
    public static IEnumerable<Point3d> CreateByCircumradius(double radius, int numSegments, bool closed) {
      if(numSegments < 3 || radius < 0.00001)
        return null;

      Point3dList contour = new Point3dList();
      double angleDelta = 2 * Math.PI / numSegments;
      Vector3d base_vector;

      // The start vector sets the orientation. Odd counts put a vertex on +Y. Multiples of 4 turn
      // half a step so the edges lie parallel to the axes, and a square starts at 45 degrees.
      // Other even counts put a vertex on +X, and a hexagon starts at 0 degrees.
      if(numSegments % 2 != 0) {
        base_vector = new Vector3d(0, radius, 0);
      } else {
        if(numSegments % 4 == 0) {
          base_vector = new Vector3d(radius, 0, 0);
          base_vector.Rotate(angleDelta / 2, Vector3d.ZAxis);
        } else {
          base_vector = new Vector3d(radius, 0, 0);
        }
      }

      contour.Add(base_vector.X, base_vector.Y, 0);

      // Each further vertex turns the same vector by 2π/n, giving n points with z = 0. When closed
      // is set, a copy of the first point is appended, giving n + 1 points.
      for(int i = 1; i < numSegments; ++i) {
        base_vector.Rotate(angleDelta, Vector3d.ZAxis);
        contour.Add(base_vector.X, base_vector.Y, 0);
      }

      if(closed)
        contour.Add(contour[0]);

      return contour;
    }

    public static IEnumerable<Point3d> CreateByInradius(double radius, int numSegments, bool closed) {
      if(numSegments < 3 || radius < 0.00001)
        return null;

      // Circumradius = inradius / cos(π/n): an inradius of √3 for a hexagon gives 2.
      double circumscribed_radius = radius / Math.Cos(Math.PI / numSegments);

      return CreateByCircumradius(circumscribed_radius, numSegments, closed);
    }

    public static IEnumerable<Point3d> CreateBySegmentLength(double segmentLength, int numSegments, bool closed) {
      if(numSegments < 3 || segmentLength < 0.00001)
        return null;

      // Circumradius = side / (2 sin(π/n)): a hexagon with side 2 gives 2.
      double circumscribed_radius = segmentLength / 2 / Math.Sin(Math.PI / numSegments);

      return CreateByCircumradius(circumscribed_radius, numSegments, closed);
    }

    public static IEnumerable<Point3d> CreateByCircumradius(Plane plane, double radius, int numSegments, bool closed) {
      if(numSegments < 3 || radius < 0.00001)
        return null;

      // The guard above runs first, so a null from the planar builder never reaches the
      // Point3dList constructor. The local points are then passed to plane.PointsToWorld.
      Point3dList contour = new Point3dList(CreateByCircumradius(radius, numSegments, closed));

      return plane.PointsToWorld(contour);
    }

    public static IEnumerable<Point3d> CreateByInradius(Plane plane, double radius, int numSegments, bool closed) {
      if(numSegments < 3 || radius < 0.00001)
        return null;

      double circumscribed_radius = radius / Math.Cos(Math.PI / numSegments);

      return CreateByCircumradius(plane, circumscribed_radius, numSegments, closed);
    }

    public static IEnumerable<Point3d> CreateBySegmentLength(Plane plane, double segmentLength, int numSegments, bool closed) {
      if(numSegments < 3 || segmentLength < 0.00001)
        return null;

      double circumscribed_radius = segmentLength / 2 / Math.Sin(Math.PI / numSegments);

      return CreateByCircumradius(plane, circumscribed_radius, numSegments, closed);
    }

    public static double GetCircumradius(double segmentLength, int numSegments) {
      if(numSegments < 3 || segmentLength < 0.00001)
        return 0;

      return segmentLength / 2 / Math.Sin(Math.PI / numSegments);
    }

    public static double GetInradius(double segmentLength, int numSegments) {
      if(numSegments < 3 || segmentLength < 0.00001)
        return 0;

      // Inradius = side / (2 tan(π/n)): a square with side 2 gives 1.
      return segmentLength / 2 / Math.Tan(Math.PI / numSegments);
    }
  }
}
