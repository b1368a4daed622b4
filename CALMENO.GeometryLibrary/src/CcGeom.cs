using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// This class reunites some of the most useful functions for geometric operations in the CALMENO Geometry Library.
    /// </summary>
    public static class CcGeom
    {
        /// <summary>
        /// Transforms a vector in a Unit Vector.
        /// </summary>
        /// <param name="vec">Vector to unitize.</param>
        public static Vector3d NormalVector(Vector3d vec)
        {
            // Vector3d is a struct, so only the local copy is unitized and the caller's vector
            // stays unchanged.
            vec.Unitize();
            return vec;
        }

        public static CcVector3d CurvatureVector(CcVector3d der1, CcVector3d der2)
        {
            // A zero first derivative has no defined curvature, so the zero vector is returned.
            double norm = der1.Length;
            if (norm == 0)
                return CcVector3d.Zero;
            CcVector3d alpha = der1 / norm;
            // Taking away the part of der2 along the tangent leaves the normal part, which is then
            // divided by |der1|². For der1=(2,0,0) and der2=(1,3,0), this gives (0,0.75,0).
            double c = -der2 * alpha;
            norm = 1.0 / (norm * norm);
            der2 += (c * alpha);
            return norm * der2;
        }
    }
}
