/*
 * Relates a truncated cone's bottom radius, top radius, cut height and uncut cone height by
 * similar triangles, so each of the three height and radius functions inverts the others. It also
 * gives the top plane, the bounding boxes and the top corners of a rectangle-based frustum.
 */
using System.Collections.Generic;
using CALMENO.GeometryLibrary;
using Rhino.Collections;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary.Calculators {
  public static class FrustumCalculator {
    public static Plane GetTopPlane(Plane bottomPlane, double frustumHeight) {
      Plane topPlane = new Plane(bottomPlane);
      topPlane.Translate(topPlane.ZAxis * frustumHeight);

      return topPlane;
    }

    public static double GetFrustumHeight(double bottomRadius, double topRadius, double uncutHeight) {
      // h = H(1 - r/R): R 4, r 1 and H 8 give 6. A zero bottomRadius divides by zero and yields a
      // non-finite double rather than throwing.
      return uncutHeight - uncutHeight * topRadius / bottomRadius;
    }

    public static double GetTopRadius(double bottomRadius, double uncutHeight, double frustumHeight) {
      return (uncutHeight - frustumHeight) / uncutHeight * bottomRadius;
    }

    public static double GetUncutHeight(double bottomRadius, double topRadius, double frustumHeight) {
      // The slope is the radius lost per unit of height: (4 - 1) / 6 = 0.5, so 4 / 0.5 = 8. Equal
      // radii give a slope of 0 and an infinite result.
      double slope = (bottomRadius - topRadius) / frustumHeight;
      return bottomRadius / slope;
    }

    public static BoundingBox GetGlobalBoundingBox(Plane bottomPlane, double bottomRadius, double topRadius, double frustumHeight) {
      var circle = new Circle(bottomPlane, bottomRadius);
      var bounds = circle.BoundingBox;
      var oppositeCircle = new Circle(bottomPlane, bottomPlane.PointAt(0, 0, frustumHeight), topRadius);
      var oppositeBounds = oppositeCircle.BoundingBox;
      bounds.Union(oppositeBounds);

      return bounds;
    }

    public static BoundingBox GetLocalBoundingBox(double bottomRadius, double frustumHeight) {
      // Sized from bottomRadius only, so the box encloses the top circle only when topRadius <=
      // bottomRadius.
      Point3d min = new Point3d(-bottomRadius, -bottomRadius, 0);
      Point3d max = new Point3d(bottomRadius, bottomRadius, frustumHeight);

      return new BoundingBox(min, max);
    }

    public static IEnumerable<Point3d> GetTopVertices(double xLength, double yLength, double uncutHeight, double frustumHeight) {
      // The inset on each side grows with the cut height: xLength 4, H 8 and h 6 give x = 1.5, so
      // the top spans x from 1.5 to 2.5. The corners go round in order from (x, y).
      var x = 0.5 * frustumHeight * xLength / uncutHeight;
      var y = 0.5 * frustumHeight * yLength / uncutHeight;

      return new Point3dList() {
        {x, y, frustumHeight},
        {xLength-x, y, frustumHeight},
        {xLength-x, yLength-y, frustumHeight},
        {x, yLength-y, frustumHeight}
      };
    }
  }
}
