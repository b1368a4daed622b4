using Rhino.Geometry;

namespace CALMENO.GeometryLibrary.Interfaces
{
    /// <summary>
    /// Transform and Translate take their arguments by ref, so callers must pass variables, not
    /// expressions, and an implementation may write back into them. A class that also implements
    /// ICcSurface gets two Translate overloads, which differ only by ref, and both are allowed.
    /// </summary>
    public interface ITransformableGeometry
    {
        /// <summary>
        /// Transforms the underlying geometry.
        /// </summary>
        /// <param name="tMatrix">A valid transformation matrix. </param>
        /// <returns>True = success; False = problem somewhere arised.</returns>
        bool Transform(ref CcTMatrix tMatrix);

        /// <summary>
        /// Rotates the geometry.
        /// </summary>
        /// <param name="angleRadians">The angle (radians).</param>
        /// <param name="rotationAxis">The rotation axis.</param>
        /// <param name="rotationCenter">The rotation center.</param>
        /// <returns>True = success; False = problem somewhere arised.</returns>
        bool Rotate(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter);

        /// <summary>
        /// Scales the geometry.
        /// </summary>
        /// <param name="scaleCenter">The scale center.</param>
        /// <param name="scaleVector">The scale vector.</param>
        /// <returns>True = success; False = problem somewhere arised.</returns>
        bool Scale(CcPoint3d scaleCenter, CcVector3d scaleVector);

        /// <summary>
        /// Translates the geometry.
        /// </summary>
        /// <param name="translationVector">The translation vector.</param>
        /// <returns>True = success; False = problem somewhere arised.</returns>
        bool Translate(ref CcVector3d translationVector);
    }
}
