/*
 * Computes cylinder bounding boxes, either in world space by joining the boxes of the two end
 * circles or end ellipses, or in the local frame with the base at z = 0 and the top at height.
 */
using Rhino.Geometry;
using CALMENO.GeometryLibrary.RhinoExtensions;

namespace CALMENO.GeometryLibrary.Calculators {
  public static class CylinderCalculator {
    public static BoundingBox GetGlobalBoundingBox(Plane plane, double radius, double height) {
      var bottomCircle = new Circle(plane, radius);
      var bottomBounds = bottomCircle.BoundingBox;
      var topCircle = new Circle(plane, plane.PointAt(0, 0, height), radius);
      var topBounds = topCircle.BoundingBox;
      var result = bottomBounds;
      // The result starts as a copy of the bottom box; the box holding both end curves also holds
      // the straight sides between them.
      result.Union(topBounds);

      return result;
    }

    public static BoundingBox GetLocalBoundingBox(double radius, double height) {
      Point3d min = new Point3d(-radius, -radius, 0);
      Point3d max = new Point3d(radius, radius, height);

      return new BoundingBox(min, max);
    }

    public static BoundingBox GetGlobalBoundingBox(Ellipse bottomEllipse, Ellipse topEllipse) {
      var bottomBounds = bottomEllipse.GetBoundingBox();
      var topBounds = topEllipse.GetBoundingBox();
      var result = bottomBounds;
      result.Union(topBounds);

      return result;
    }
  }
}
