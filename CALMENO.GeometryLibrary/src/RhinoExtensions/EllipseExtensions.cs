using CALMENO.GeometryLibrary;
using OpenTK;
using Vector3d = Rhino.Geometry.Vector3d;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;

namespace CALMENO.GeometryLibrary.RhinoExtensions
{
  public static class EllipseExtensions
  {
    /// <summary>
    /// Returns the point on the ellipse at a parameter <paramref name="t"/>
    /// </summary>
    /// <param name="ellipse"></param>
    /// <param name="t"></param>
    /// <returns></returns>
    public static Point3d PointAt(this Ellipse ellipse, double t)
    {
      // An invalid ellipse yields Point3d.Unset instead of a point, so callers can tell failure
      // apart from a real location.
      if (!ellipse.IsValid())
      {
        return Point3d.Unset;
      }

      // Parametric form x = Radius1·cos t, y = Radius2·sin t in plane coordinates. With radii 4
      // and 2 at t = π/2 the local point is (0, 2).
      double cos = ellipse.Radius1 * Math.Cos(t);
      double sin = ellipse.Radius2 * Math.Sin(t);

      return ellipse.Plane.PointAt(cos, sin);
    }

    /// <summary>
    /// Returns the normal-vector to the ellipse at a parameter <paramref name="t"/>.
    /// </summary>
    /// <param name="ellipse"></param>
    /// <param name="t"></param>
    /// <returns></returns>
    public static Vector3d NormalAt(this Ellipse ellipse, double t)
    {
      if (!ellipse.IsValid())
      {
        return Vector3d.Unset;
      }
      // The parameter is resolved to a point first because the normal is built geometrically from
      // that point and the foci.
      var P = ellipse.PointAt(t);
      return ellipse.NormalAt(P);
    }

    /// <summary>
    /// Builds the normal from the two focal vectors. By the ellipse's reflection property, the
    /// normal bisects the angle between them. Turning v1 by half that angle brings it onto the
    /// bisector, and negating it makes the result point away from the interior.
    /// </summary>
    private static Vector3d NormalAt(this Ellipse ellipse, Point3d point)
    {
      if (!ellipse.IsValid())
      {
        return Vector3d.Unset;

      }

      Point3d F1, F2;
      // For a circle GetFoci returns false and leaves both foci at the centre. The angle is then
      // 0, so the result is the outward radial direction.
      ellipse.GetFoci(out F1, out F2);


      var v1 = F1 - point;
      var v2 = F2 - point;


      double angle = Rhino.Geometry.Vector3d.VectorAngle(v1, v2);

      // The turning sense depends on which side of v1 the vector v2 lies, so that v1 turns toward v2
      // rather than away from it.
      if (Vector3d.CrossProduct(v1, v2) * ellipse.Plane.ZAxis < 0)
      {

        v1.Rotate(-angle / 2, ellipse.Plane.ZAxis);
      }
      else
      {
        v1.Rotate(angle / 2, ellipse.Plane.ZAxis);

      }

      v1.Unitize();
      return -v1;
    }



    /// <summary>
    /// The tangent is the normal turned a quarter turn about the plane's Z axis. Its direction
    /// along the curve follows from that rotation sense.
    /// </summary>
    public static Vector3d TangentAt(this Ellipse ellipse, double t)
    {
      if (!ellipse.IsValid())
      {
        return Vector3d.Unset;
      }
      // The parameter overload is used here because it rejects invalid ellipses before any foci
      // are computed.
      var tangent = NormalAt(ellipse, t);
      tangent.Rotate(Math.PI / 2, ellipse.Plane.ZAxis);
      return tangent;
    }

    /// <summary>
    /// Returns normals of Ellipse                                                                                                                                                   
    /// </summary>
    /// <param name="ellipse"></param>
    /// <param name="smoothingQuality"></param>
    /// <returns></returns>
    public static Vector3h[] Normals3h(this Ellipse ellipse, SmoothingQuality smoothingQuality)
    {
      if (!ellipse.IsValid())
      {
        return null;
      }

      // Normals are sampled at the polyline vertices, so the returned array has one entry per
      // vertex, in the same order.
      var pLine = ellipse.Approximate(smoothingQuality);
      var lstNormals = new List<Vector3h>();
      foreach (var p in pLine)
      {
        lstNormals.Add(ellipse.NormalAt(p).ToVector3h());
      }
      return lstNormals.ToArray();
    }

    /// <summary>
    /// Validates an ellipse
    /// </summary>
    /// <param name="ellipse"></param>
    /// <returns></returns>
    public static bool IsValid(this Ellipse ellipse)
    {
      if (!ellipse.Plane.IsValid)
        return false;
      // Radii at or below 1e-5 count as degenerate. This keeps later divisions by a radius, for
      // example in Approximate, away from zero.
      if (ellipse.Radius1 <= 0.00001 || ellipse.Radius2 <= 0.00001)
        return false;
      return true;
    }

    /// <summary>
    /// Returns true if <paramref name="ellipse"/>.Radius1=<paramref name="ellipse"/>.Radius2
    /// </summary>
    /// <param name="ellipse"></param>
    /// <returns></returns>
    public static bool IsCircle(this Ellipse ellipse)
    {
      if (!ellipse.IsValid())
        return false;

      // Uses the same 1e-5 tolerance as IsValid. GetFoci instead tests exact equality, so nearly
      // equal radii still give two close foci.
      return Math.Abs(ellipse.Radius1 - ellipse.Radius2) <= 0.00001;
    }

    /// <summary>
    /// These are the four corners of the rectangle that encloses the ellipse in its own plane,
    /// mapped to world coordinates. No validity check is done here.
    /// </summary>
    public static BoundingBox GetBoundingBox(this Ellipse el)
    {
      var pts = new Point3dList
        {
           el.Plane.PointAt(-el.Radius1, -el.Radius2, 0),
           el.Plane.PointAt(el.Radius1, -el.Radius2, 0),
           el.Plane.PointAt(el.Radius1, el.Radius2, 0),
           el.Plane.PointAt(-el.Radius1, el.Radius2, 0)
         };

      return new BoundingBox(pts);
    }

    /// <summary>
    /// Extract a polyline from the ellipse
    /// </summary>
    /// <param name="ellipse"></param>
    /// <param name="smoothingQuality"></param>
    /// <returns></returns>
    public static Polyline Approximate(this Ellipse ellipse, SmoothingQuality smoothingQuality)
    {
      if (!ellipse.IsValid())
        return null;

      // The ellipse is made as the shadow of a tilted circle whose radius is the larger semi-axis.
      double radius = Math.Max(ellipse.Radius1, ellipse.Radius2);
      double rotAngle = 0.0;

      Plane myPlane = new Plane(ellipse.Plane);

      // When Radius2 is the larger one, the plane is first turned 90° so that its X axis, the tilt
      // axis, lies along the major axis.
      if (ellipse.Radius2 > ellipse.Radius1)
      {
        myPlane.Rotate(Math.PI / 2.0, ellipse.Plane.ZAxis);
        rotAngle = Math.Acos(ellipse.Radius1 / ellipse.Radius2);
      }
      else
      {
        // Tilting by acos(min/max) shrinks the circle's extent across the tilt axis to max·cos =
        // min. For radii 4 and 2 the tilt is 60°, and 4·cos 60° = 2.
        rotAngle = Math.Acos(ellipse.Radius2 / ellipse.Radius1);
      }
      myPlane.Rotate(rotAngle, myPlane.XAxis);

      var circle = new Circle(myPlane, radius);
      var circlePoints = circle.Approximate(smoothingQuality);
      Point3d[] ptsAr = ellipse.Plane.PointsToLocal(circlePoints).ToArray();

      // Dropping the local Z projects the tilted circle straight onto the ellipse plane, which
      // gives the ellipse vertices.
      for (int i = 0; i < ptsAr.Count(); i++)
        ptsAr[i].Z = 0;

      return new Polyline(ellipse.Plane.PointsToWorld(ptsAr));
    }

    /// <summary>
    /// Returns the Quarter points of ellipse
    /// </summary>
    /// <param name="ellipse"></param>
    /// <returns></returns>
    public static Point3d[] GetQuarterPoints(this Ellipse ellipse)
    {
      if (!ellipse.IsValid())
      {
        return null;
      }

      // The ends of both axes in counter-clockwise order, starting on the plane's +X axis.
      Point3d pt0 = ellipse.Plane.PointAt(ellipse.Radius1, 0);
      Point3d pt1 = ellipse.Plane.PointAt(0, ellipse.Radius2);
      Point3d pt2 = ellipse.Plane.PointAt(-ellipse.Radius1, 0);
      Point3d pt3 = ellipse.Plane.PointAt(0, -ellipse.Radius2);

      return new Point3d[]
        {
          pt0,
          pt1,
          pt2,
          pt3
        };
    }


    /// <summary>
    /// Returns the 4 corner points of the bounding rectangle used as Bezier control points
    /// </summary>
    /// <param name="ellipse"></param>
    /// <returns></returns>
    public static Point3d[] GetT3dBezierControlPoints(this Ellipse ellipse)
    {
      if (!ellipse.IsValid())
      {
        return null;
      }

      // Corners of the bounding rectangle, starting at (+Radius1, +Radius2) and going
      // counter-clockwise.
      Point3d pt0 = ellipse.Plane.PointAt(ellipse.Radius1, ellipse.Radius2);
      Point3d pt1 = ellipse.Plane.PointAt(-ellipse.Radius1, ellipse.Radius2);
      Point3d pt2 = ellipse.Plane.PointAt(-ellipse.Radius1, -ellipse.Radius2);
      Point3d pt3 = ellipse.Plane.PointAt(ellipse.Radius1, -ellipse.Radius2);

      return new Point3d[]
        {
          pt0,
          pt1,
          pt2,
          pt3
        };
    }

    /// <summary>
    /// Returns the area of ellipse
    /// </summary>
    /// <param name="ellipse"></param>
    /// <returns></returns>
    public static double GetArea(this Ellipse ellipse)
    {
      if (!ellipse.IsValid())
      {
        // Invalid ellipses give NaN rather than 0, so that a degenerate input is not mistaken for
        // a real zero area.
        return double.NaN;
      }
      return Math.PI * ellipse.Radius1 * ellipse.Radius2;
    }

    /// <summary>
    /// Returns the eccentricity of ellipse
    /// </summary>
    /// <param name="ellipse"></param>
    /// <returns></returns>
    public static double GetEccentricity(this Ellipse ellipse)
    {
      if (!ellipse.IsValid())
      {
        return double.NaN;
      }

      double max = Math.Max(ellipse.Radius1, ellipse.Radius2);
      double min = Math.Min(ellipse.Radius1, ellipse.Radius2);

      // Always computed against the larger radius, so the result lies in [0, 1). For radii 5 and 3
      // it is √(1 − 9/25) = 0.8.
      return Math.Sqrt(1 - (min * min) / (max * max));
    }

    /// <summary>
    /// Returns the focus C length of ellipse where C^2+b^2=a^2
    /// </summary>
    /// <param name="ellipse"></param>
    /// <returns></returns>
    public static double GetFocusLength(this Ellipse ellipse)
    {
      if (!ellipse.IsValid())
      {
        return double.NaN;
      }

      double max = Math.Max(ellipse.Radius1, ellipse.Radius2);
      double min = Math.Min(ellipse.Radius1, ellipse.Radius2);

      // Distance from the centre to each focus. For radii 5 and 3 it is √(25 − 9) = 4.
      return Math.Sqrt(Math.Abs(max * max - min * min));
    }

    /// <summary>
    /// Returns the focuses of ellipse
    /// </summary>
    /// <param name="ellipse"></param>
    /// <param name="focus1"></param>
    /// <param name="focus2"></param>
    /// <returns></returns>
    public static bool GetFoci(this Ellipse ellipse, out Point3d focus1, out Point3d focus2)
    {
      // The outputs start at the centre so that they are defined even when the method returns
      // false.
      focus1 = ellipse.Plane.Origin;
      focus2 = ellipse.Plane.Origin;
      if (!ellipse.IsValid())
      {
        return false;
      }

      if (ellipse.Radius1 == ellipse.Radius2)
      {
        return false;
      }

      // The foci always lie on the axis of the larger radius, on both sides of the centre.
      double focusLength = GetFocusLength(ellipse);
      if (ellipse.Radius1 > ellipse.Radius2)
      {

        focus1 = ellipse.Plane.Origin + ellipse.Plane.XAxis * focusLength;
        focus2 = ellipse.Plane.Origin - ellipse.Plane.XAxis * focusLength;

      }
      else if (ellipse.Radius1 < ellipse.Radius2)
      {

        focus1 = ellipse.Plane.Origin + ellipse.Plane.YAxis * focusLength;
        focus2 = ellipse.Plane.Origin - ellipse.Plane.YAxis * focusLength;

      }


      return true;
    }

    /// <summary>
    /// Gets the circumference of an ellipse using the most accurate calculation involving the iterative form of elliptic integrals
    /// </summary>
    /// <param name="ellipse"></param>
    /// <returns></returns>
    public static double GetCircumference(this Ellipse ellipse)
    {
      // Arithmetic–geometric mean iteration. Each pass replaces the pair (a, b) with ((a+b)/2,
      // √(ab)) and adds 2^k·(a−b)² to the running sum. The loop ends once the pair agrees to a
      // relative error of 2^-27.
      double previousSum = 0;
      double m = 1;
      double error = 7.450580596923828e-9;   // this directly determine accuracy

      double oldMajorAxis = ellipse.Radius1;

      double oldMinorAxis = ellipse.Radius2;

      double majorAxis = Math.Max(ellipse.Radius1, ellipse.Radius2);

      double minorAxis = Math.Min(ellipse.Radius1, ellipse.Radius2);

      // accumulates integrals
      while ((majorAxis - minorAxis) > error * minorAxis)
      {
        double newMajorAxis = (majorAxis + minorAxis) / 2.0;
        minorAxis = Math.Sqrt(majorAxis * minorAxis);
        majorAxis = newMajorAxis;
        m *= 2;
        previousSum += m * (majorAxis - minorAxis) * (majorAxis - minorAxis);
      }
      // For a circle the loop never runs, and this reduces to π(2r)²/(2r) = 2πr.
      return Math.PI * ((oldMajorAxis + oldMinorAxis) * (oldMajorAxis + oldMinorAxis) - previousSum) / (majorAxis + minorAxis);
    }

    /// <summary>
    /// Gets the circumference of an ellipse using Ramanujan's second approximation as outlined on http://en.wikipedia.org/wiki/Ellipse
    /// </summary>
    /// <param name="ellipse"></param>
    /// <returns></returns>
    public static double GetCircumferenceR(this Ellipse ellipse)
    {
      double oldMajorAxis = ellipse.Radius1;

      double oldMinorAxis = ellipse.Radius2;
      // h = (a−b)²/(a+b)². The formula is symmetric in the two radii, so their order does not
      // matter. For a circle h = 0, which gives 2πr.
      double b = (oldMajorAxis - oldMinorAxis) * (oldMajorAxis - oldMinorAxis) / ((oldMajorAxis + oldMinorAxis) * (oldMajorAxis + oldMinorAxis));
      return Math.PI * (oldMajorAxis + oldMinorAxis) * (1 + 3 * b / (10 + Math.Sqrt(4 - 3 * b)));
    }

    /// <summary>
    /// Gets the circumference of an ellipse using numerical integration (accuracy depends on n)
    /// </summary>
    /// <param name="ellipse"></param>
    /// <returns></returns>
    public static double GetCircumferenceI(this Ellipse ellipse)
    {
      double majorAxis = Math.Max(ellipse.Radius1, ellipse.Radius2);

      double minorAxis = Math.Min(ellipse.Radius1, ellipse.Radius2);

      // Midpoint-rule evaluation of the complete elliptic integral of the second kind over [0,
      // π/2], scaled by 4·major.
      double e = Math.Sqrt(1 - (minorAxis * minorAxis) / (majorAxis * majorAxis));


      // The number of samples grows with elongation: radii 2 and 1 give n = 20. A floor of 5
      // applies to near-circles.
      int n = (int)((majorAxis / minorAxis) * 10);
      n = n < 5 ? 5 : n;

      double sum = 0;
      double step = Math.PI / (2 * n);

      for (int i = 0; i < n; i++)
      {
        double theta = Math.Sin(Math.PI * (i + 0.5) / (2 * n));
        sum += Math.Sqrt(1 - e * e * theta * theta) * step;
      }
      return sum * 4 * majorAxis;
    }
  }
}
