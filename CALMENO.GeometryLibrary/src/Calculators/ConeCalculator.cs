/*
 * Computes cone measures: the slant edge length, and bounding boxes either in world space from a
 * base plane or in the cone's own frame with its base at z = 0.
 */
using System;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary.Calculators {
  public static class ConeCalculator {
    public static double GetEdgeLength(double radius, double height) {
      // Pythagoras on radius and height: radius 3 and height 4 give 5.
      return Math.Sqrt(radius * radius + height * height);
    }

    public static BoundingBox GetGlobalBoundingBox(Plane plane, double radius, double height) {
      var circle = new Circle(plane, radius);
      var bounds = circle.BoundingBox;
      // The apex lies at height along the plane's Z axis, so the box of the base circle is grown
      // to reach it.
      bounds.Union(plane.PointAt(0, 0, height));
      return bounds;
    }

    public static BoundingBox GetLocalBoundingBox(double radius, double height) {
      Point3d min = new Point3d(-radius, -radius, 0);
      Point3d max = new Point3d(radius, radius, height);

      return new BoundingBox(min, max);
    }
  }
}
