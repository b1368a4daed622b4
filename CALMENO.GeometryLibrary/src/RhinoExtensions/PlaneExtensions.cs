using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary.RhinoExtensions
{
  public static class PlaneExtensions
  {
    /// <summary>
    /// Creates an arc from a plane
    /// </summary>
    /// <param name="plane"></param>
    /// <param name="radius"></param>
    /// <param name="startAngle"></param>
    /// <param name="arcAngle"></param>
    /// <returns></returns>
    public static Arc CreateArc(this Plane plane, double radius, double startAngle, double arcAngle)
    {
      Circle circle = new Circle(plane, radius);
      return new Arc(circle, new Interval(startAngle, startAngle + arcAngle));
    }

    /// <summary>
    /// Gets the unit normal and whether <paramref name="plane"/> is horizontal, respectively, vertical to global "XY" plane
    /// </summary>
    /// <param name="plane"></param>
    /// <param name="normal"></param>
    /// <param name="isVertical"></param>
    /// <param name="isHorizontal"></param>
    /// <param name="isXZParallel"></param>
    /// <param name="isYZParallel"></param>
    public static void CoordSysRelations(this Plane plane, out Vector3d normal, out bool isVertical, out bool isHorizontal, out bool isXZParallel, out bool isYZParallel)
    {
      normal = Vector3d.Unset;
      isVertical = false;
      isHorizontal = false;
      isXZParallel = false;
      isYZParallel = false;
      normal = plane.Normal;
      if (!plane.Normal.IsUnitVector)
      {
        normal.Unitize();
      }
      // The tolerance of 1e-12 is applied to the unitized normal. Vertical means the normal has no
      // Z component. Horizontal means the normal is ±Z. A plane can be neither.
      if (Math.Abs(normal.Z) <= 0.000000000001)
      {
        isVertical = true;
      }
      else if (Math.Abs(normal.Z - 1) <= 0.000000000001 || Math.Abs(normal.Z + 1) <= 0.000000000001)
      {
        isHorizontal = true;
      }

      // A normal along ±X means the plane is parallel to world YZ, and along ±Y means parallel to
      // XZ. The two flags are mutually exclusive through the else.
      if (Math.Abs(normal.X - 1) <= 0.000000000001 || Math.Abs(normal.X + 1) <= 0.000000000001)
      {
        isYZParallel = true;
      }
      else if (Math.Abs(normal.Y - 1) <= 0.000000000001 || Math.Abs(normal.Y + 1) <= 0.000000000001)
      {
        isXZParallel = true;
      }
    }

    /// <summary>
    /// Transforms a point from global <see cref="Point3d"/> to plane <see cref="Point3d"/>
    /// </summary>
    /// <param name="plane"></param>
    /// <param name="worldPoint"></param>
    /// <returns>Returns the point referenced to local plane coordinates</returns>
    public static Point3d PointToLocal(this Plane plane, Point3d worldPoint)
    {
      Point3d pt;

      // Returns Point3d.Unset when the remap fails, instead of a stale or zero point.
      if (!plane.RemapToPlaneSpace(worldPoint, out pt))
      {
        return Point3d.Unset;
      }
      return pt;
    }

    /// <summary>
    /// Transforms points from global <see cref="Point3d"/> to plane local <see cref="Point3d"/>
    /// </summary>
    /// <param name="plane"></param>
    /// <param name="worldPoints"></param>
    /// <returns>Returns a list of points referenced to local plane coordinates</returns>
    public static Point3dList PointsToLocal(this Plane plane, IEnumerable<Point3d> worldPoints)
    {
      if (worldPoints == null)
      {
        return null;
      }
      Point3dList pts = new Point3dList();
      foreach (Point3d pt in worldPoints)
      {
        Point3d temPt;
        bool b = plane.RemapToPlaneSpace(pt, out temPt);
        // Failed remaps are stored as Unset rather than skipped, so the output always keeps the
        // same count and index order as the input.
        pts.Add(b ? temPt : Point3d.Unset);
      }
      return pts;

    }

    /// <summary>
    /// Transforms a point from local plane <see cref="Point3d"/> to world <see cref="Point3d"/>
    /// </summary>
    /// <param name="plane"></param>
    /// <param name="localPoint"></param>
    /// <returns>Returns the point referenced to world plane coordinates</returns>
    public static Point3d PointToWorld(this Plane plane, Point3d localPoint)
    {
      return plane.PointAt(localPoint.X, localPoint.Y, localPoint.Z);
    }

    /// <summary>
    /// Transforms points from local plane <see cref="Point3d"/> to world <see cref="Point3d"/>
    /// </summary>
    /// <param name="plane"></param>
    /// <param name="localPoints"></param>
    /// <returns>Returns a list of point3d referenced to world plane coordinates</returns>
    public static Point3dList PointsToWorld(this Plane plane, IEnumerable<Point3d> localPoints)
    {
      if (localPoints == null)
      {
        return null;
      }
      Point3dList pts = new Point3dList();
      foreach (Point3d point in localPoints)
      {
        // Unlike PointsToLocal there is no failure path, so every input point produces a world
        // point.
        pts.Add(plane.PointAt(point.X, point.Y, point.Z));
      }
      return pts;
    }

    /// <summary>
    /// Sets the origin of a plane.
    /// </summary>
    /// <param name="plane"></param>
    /// <param name="origin"></param>
    public static void SetOrigin(this ref Plane plane, Point3d origin)
    {
      plane.Origin = origin;
    }
  }
}
