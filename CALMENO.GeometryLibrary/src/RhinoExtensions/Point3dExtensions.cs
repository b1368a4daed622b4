using Rhino;
using Rhino.Geometry;
using System.Linq;
using System.Runtime;

namespace CALMENO.GeometryLibrary.RhinoExtensions
{
  public static class Point3dExtensions
  {
    /// <summary>
    /// Returns a <see cref="Point3f"/> from <see cref="Point3d"/>
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    public static Point3f ToPoint3f(this Point3d point)
    {
      // Narrowing to float keeps only about 7 significant digits.
      return new Point3f((float)point.X, (float)point.Y, (float)point.Z);
    }
  }
}
