using System;
using System.Collections.Generic;

namespace CALMENO.GeometryLibrary.TinySpline {
  public static class Utils {
    /// <summary>
    /// Absolute tolerance handles values near zero, where a relative check would divide by tiny
    /// numbers.
    /// </summary>
    static readonly double FloatMaxAbsError = 1e-05;
    static readonly double FloatMaxRelError = 1e-08;
    /// <summary>
    /// check whether x and y are (almost) equal
    /// </summary>
    /// <param name="x"> </param>
    /// <param name="y"> </param>
    /// <returns> true if two floats are equal, false otherwise </returns>
    public static bool Equals(double x, double y) {
      // / Try an absolute error check first
      if(Math.Abs(x - y) <= FloatMaxAbsError) {
        // If both values are zero this returns before the relative branch, so the relative
        // division never divides by zero.
        return true;
      } else // / Try a relative error check as a fallback
        return (Math.Abs(x) > Math.Abs(y) ? Math.Abs((x - y) / x) : Math.Abs((x - y) / y)) <= FloatMaxRelError;
    }
    /// <summary>
    /// Overwrites elements in place and never grows the list; from + count must not exceed
    /// array.Count or it throws.
    /// </summary>
    public static void FillArray(List<double> array, int from, int count, double val) {
      for(int i = from; i < from + count; i++) {
        array[i] = val;
      }
    }
    /// <summary>
    /// Replaces the range of elements in target with the range of elements in source.
    /// This method is more versatile than List.copyRange(), since it lets you replace
    /// one vector with another of a different size (without simply appending to) the
    /// target. You can also replace smaller sequences with larger ones, which would
    /// not be possible by using std::copy() and iterators directly.
    /// </summary>
    /// <param name="target"> the vector over which to copy </param>
    /// <param name="source"> the vector to copy </param>
    /// <param name="targetStart"> where to start copying in the target vector </param>
    /// <param name="sourceStart"> where to start copying in the source vector </param>
    /// <param name="count"> the length of the target to replace, and the number of
    /// elements to copy into the target from the source </param>
    public static void ReplaceRange(
        List<double> target, List<double> source, int targetStart, int sourceStart, int count) {
      // Removes count elements and inserts count from source, so the target's length is unchanged;
      // both ranges must lie within their lists.
      target.RemoveRange(targetStart, count);
      target.InsertRange(targetStart, source.GetRange(sourceStart, count));
    }
  }
}
