/*
 * Extension helpers for formatting coordinate values and for converting or moving sequences of
 * CcPoint3d values.
 */
using System.Collections.Generic;
using System.Globalization;
using CALMENO.GeometryLibrary.Localization;

namespace CALMENO.GeometryLibrary
{
  public static class MiscExtensions
  {
    /// <summary>
    /// The unset sentinel and the infinities map to localized text; other values are formatted with
    /// invariant culture, so 1.5 becomes "1.5".
    /// </summary>
    public static string ToCoordString(this double value)
    {
      if (value == CcMath.UnsetDouble) return CcCommon.Unset;
      if (value == double.NegativeInfinity) return "-" + CcCommon.Infinity;
      if (value == double.PositiveInfinity) return CcCommon.Infinity;
      return value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Eager: calls Transform on each enumerated point and adds that point to a new list.
    /// TranslatePoints does the same with Translate.
    /// </summary>
    public static IEnumerable<CcPoint3d> TransformPoints(this IEnumerable<CcPoint3d> ccPoints3d, ref CcTMatrix tMatrix)
    {
      List<CcPoint3d> transformed = new List<CcPoint3d>();
      foreach (CcPoint3d point in ccPoints3d)
      {
        point.Transform(ref tMatrix);
        transformed.Add(point);
      }
      return transformed;
    }

    public static IEnumerable<CcPoint3d> TranslatePoints(this IEnumerable<CcPoint3d> ccPoints3d, ref CcVector3d vector3d)
    {
      List<CcPoint3d> transformed = new List<CcPoint3d>();
      foreach (CcPoint3d point in ccPoints3d)
      {
        point.Translate(ref vector3d);
        transformed.Add(point);
      }
      return transformed;
    }

    /// <summary>
    /// Lazy: a CcPoint is created only as each element is enumerated.
    /// </summary>
    public static IEnumerable<CcPoint> ToCcPoints(this IEnumerable<CcPoint3d> ccPoints3d)
    {
      foreach (CcPoint3d point in ccPoints3d)
      {
        yield return new CcPoint(point);
      }
    }
  }
}
