/*
 * Computes torus bounding boxes from the outer radius major + minor and the tube half-height
 * minor. World boxes join two circles of the outer radius offset by ±minor along the plane's Z
 * axis. Local boxes span ±(major + minor) in X and Y.
 */
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary.Calculators {
  public static class TorusCalculator {
    public static BoundingBox GetGlobalBoundingBox(Plane plane, double majorRadius, double minorRadius) {
      double maxRadius = minorRadius + majorRadius;
      var topCircle = new Circle(plane, plane.PointAt(0, 0, minorRadius), maxRadius);
      var topBounds = topCircle.BoundingBox;
      var bottomCircle = new Circle(plane, plane.PointAt(0, 0, -minorRadius), maxRadius);
      var bottomBounds = bottomCircle.BoundingBox;
      topBounds.Union(bottomBounds);
      return topBounds;
    }

    public static BoundingBox GetLocalBoundingBox(double majorRadius, double minorRadius) {
      double maxRadius = minorRadius + majorRadius;
      Point3d min = new Point3d(-maxRadius, -maxRadius, -minorRadius);
      Point3d max = new Point3d(maxRadius, maxRadius, minorRadius);

      return new BoundingBox(min, max);
    }
  }
}
