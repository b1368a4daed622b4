using OpenTK;
using Vector3d = Rhino.Geometry.Vector3d;
using Rhino.Collections;
using Rhino.Geometry;
using System.Linq;

namespace CALMENO.GeometryLibrary.RhinoExtensions
{
  public static class Point3dListExtensions
  {
    /// <summary>
    /// Translates point list to a given <see cref="Vector3d"/>
    /// </summary>
    /// <param name="pList"></param>
    /// <param name="transVector"></param>
    public static void TranslatePoints(this Point3dList pList, Vector3d transVector)
    {
      // Changes the list in place. No copy is returned.
      for (int i = 0; i < pList.Count; i++)
      {
        pList[i] += transVector;
      }
    }

    /// <summary>
    /// Returns a <see cref="OpenTK.Vector3"/> array from a <see cref="Rhino.Collections.Point3dList"/>
    /// </summary>
    /// <param name="pList"></param>
    /// <returns></returns>
    public static Vector3[] ToVector3Array(this Point3dList pList)
    {
      // Each coordinate is narrowed to float, so large world coordinates lose precision.
      Vector3[] vecAr = new Vector3[pList.Count];
      for (int i = 0; i < pList.Count; i++)
      {
        vecAr[i].X = (float)pList[i].X;
        vecAr[i].Y = (float)pList[i].Y;
        vecAr[i].Z = (float)pList[i].Z;
      }

      return vecAr;
    }

  }
}
