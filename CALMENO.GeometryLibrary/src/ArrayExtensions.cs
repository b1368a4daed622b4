/*
 * Converts a list of CcVector3d into a Vector3h array of the same length and order, converting
 * each element with its ToVector3h method.
 */
using OpenTK;
using System.Collections.Generic;

namespace CALMENO.GeometryLibrary
{
    public static class ArrayExtensions
    {
        #region Vector3h

        public static Vector3h[] ToVector3hArray(this List<CcVector3d> vectors)
        {
            var arr = new Vector3h[vectors.Count];
            for (int i = 0; i < vectors.Count; i++)
            {
                arr[i] = vectors[i].ToVector3h();
            }

            return arr;
        }

        #endregion
    }
}
