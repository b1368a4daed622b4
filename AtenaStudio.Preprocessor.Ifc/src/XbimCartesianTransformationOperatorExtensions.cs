/*
 * Converts IFC Cartesian transformation operators into library matrices and planes. ToCcTMatrix on
 * the base interface dispatches by runtime type to the 2D, 2D non-uniform, 3D or 3D non-uniform
 * overload. Each overload builds a frame from LocalOrigin and the optional axes, using the world
 * axes for any that are null, and then prepends the scale factors. IsTranslationOnly and
 * ToTranslationVector let a caller replace a 3D operator that has no axes and unit scale with a
 * plain offset.
 */
using CALMENO.GeometryLibrary;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    /// <summary>
    /// Provides conversion from IIfcCartesianTransformationOperator to CcTMatrix.
    /// </summary>
    internal static class XbimCartesianTransformationOperatorExtensions
    {
        internal static CcTMatrix ToCcTMatrix(this IIfcCartesianTransformationOperator transform)
        {
            // Non-uniform subtypes are tested before their uniform parents because they also
            // implement the parent interface; in the reverse order, a non-uniform operator would
            // take the uniform branch and lose Scl2 and Scl3.
            if (transform is IIfcCartesianTransformationOperator2DnonUniform)
            {
                return (transform as IIfcCartesianTransformationOperator2DnonUniform).ToCcTMatrix();
            }
            else if (transform is IIfcCartesianTransformationOperator2D)
            {
                return (transform as IIfcCartesianTransformationOperator2D).ToCcTMatrix();
            }
            else if (transform is IIfcCartesianTransformationOperator3DnonUniform)
            {
                return (transform as IIfcCartesianTransformationOperator3DnonUniform).ToCcTMatrix();
            }
            else if (transform is IIfcCartesianTransformationOperator3D)
            {
                return (transform as IIfcCartesianTransformationOperator3D).ToCcTMatrix();
            }
            else
            {
                // Any other operator type yields CcTMatrix.Unset instead of throwing.
                return CcTMatrix.Unset;
            }
        }

        /// <summary>
        /// Returns only the frame of a 2D operator; its scale is not read.
        /// </summary>
        internal static CcPlane GetCcPlane(this IIfcCartesianTransformationOperator2D transform)
        {
            CcPoint3d ccLocalOrigin = transform.LocalOrigin.ToCcPoint3d();
            CcVector3d ccXAxis = transform.Axis1 == null ? CcVector3d.XAxis : transform.Axis1.ToCcVector3d();
            CcVector3d ccYAxis = transform.Axis2 == null ? CcVector3d.YAxis : transform.Axis2.ToCcVector3d();

            CcPlane ccPlane = CcPlane.CreateFromXY(ccLocalOrigin, ccXAxis, ccYAxis);
            return ccPlane;
        }

        /// <summary>
        /// Builds the frame through CcPlane.CreateFromXY and takes all three axes from that plane,
        /// so Z comes from the plane rather than from the operator. Unlike the other overloads, the
        /// axes are passed without ToUnitVector.
        /// </summary>
        internal static CcTMatrix ToCcTMatrix(this IIfcCartesianTransformationOperator2D transform)
        {
            CcPoint3d ccLocalOrigin = transform.LocalOrigin.ToCcPoint3d();
            CcVector3d ccXAxis = transform.Axis1 == null ? CcVector3d.XAxis : transform.Axis1.ToCcVector3d();
            CcVector3d ccYAxis = transform.Axis2 == null ? CcVector3d.YAxis : transform.Axis2.ToCcVector3d();

            CcPlane ccPlane = CcPlane.CreateFromXY(ccLocalOrigin, ccXAxis, ccYAxis);
            double sclX = transform.Scl;

            CcTMatrix ret = CcTMatrix.Create(ccLocalOrigin, ccPlane.XAxis, ccPlane.YAxis, ccPlane.ZAxis);
            // The uniform scale is prepended only when it differs from 1.0, which leaves an
            // unscaled matrix untouched.
            if (sclX != 1.0) ret.ScalePrepend(sclX);

            return ret;
        }

        internal static CcTMatrix ToCcTMatrix(this IIfcCartesianTransformationOperator2DnonUniform transform)
        {
            CcPoint3d ccLocalOrigin = transform.LocalOrigin.ToCcPoint3d();
            CcVector3d ccXAxis = transform.Axis1 == null ? CcVector3d.XAxis : transform.Axis1.ToCcVector3d().ToUnitVector();
            CcVector3d ccYAxis = transform.Axis2 == null ? CcVector3d.YAxis : transform.Axis2.ToCcVector3d().ToUnitVector();

            CcPlane ccPlane = CcPlane.CreateFromXY(ccLocalOrigin, ccXAxis, ccYAxis);
            double sclX = transform.Scl;
            double sclY = transform.Scl2;
            // A 2D operator has no third factor, so Z keeps a scale of 1.
            double sclZ = 1.0;

            CcTMatrix ret = CcTMatrix.Create(ccLocalOrigin, ccPlane.XAxis, ccPlane.YAxis, ccPlane.ZAxis);
            // Prepended unconditionally; with Scl 2 and Scl2 3, local X and Y are stretched by 2
            // and 3 while Z is unchanged.
            ret.ScalePrepend(sclX, sclY, sclZ);

            return ret;
        }

        internal static CcTMatrix ToCcTMatrix(this IIfcCartesianTransformationOperator3D transform)
        {
            CcPoint3d ccLocalOrigin = transform.LocalOrigin.ToCcPoint3d();
            CcVector3d ccXAxis = transform.Axis1 == null ? CcVector3d.XAxis : transform.Axis1.ToCcVector3d().ToUnitVector();
            CcVector3d ccYAxis = transform.Axis2 == null ? CcVector3d.YAxis : transform.Axis2.ToCcVector3d().ToUnitVector();
            CcVector3d ccZAxis = transform.Axis3 == null ? CcVector3d.ZAxis : transform.Axis3.ToCcVector3d().ToUnitVector();

            double sclX = transform.Scl;

            // Unlike the 2D overloads, the normalized axes go straight into the matrix with no
            // CcPlane step in between.
            CcTMatrix ret = CcTMatrix.Create(ccLocalOrigin, ccXAxis, ccYAxis, ccZAxis);
            if (sclX != 1.0) ret.ScalePrepend(sclX);

            return ret;
        }

        internal static bool IsTranslationOnly(this IIfcCartesianTransformationOperator3D transform)
        {
            // Any explicit axis, or a scale other than 1, disqualifies the operator; LocalOrigin
            // is not checked, so an operator at any origin can still count.
            if (transform.Axis1 != null ||
                transform.Axis2 != null ||
                transform.Axis3 != null ||
                transform.Scl != (IfcReal)1.0)
                return false;

            return true;
        }

        internal static CcVector3d ToTranslationVector(this IIfcCartesianTransformationOperator3D transform)
        {
            // Reads only LocalOrigin, so the vector stands for the whole transform only when
            // IsTranslationOnly is true.
            CcVector3d ccTranslationVector = transform.LocalOrigin.ToCcVector3d();
            return ccTranslationVector;
        }

        internal static CcTMatrix ToCcTMatrix(this IIfcCartesianTransformationOperator3DnonUniform transform)
        {
            CcPoint3d ccLocalOrigin = transform.LocalOrigin.ToCcPoint3d();
            CcVector3d ccXAxis = transform.Axis1 == null ? CcVector3d.XAxis : transform.Axis1.ToCcVector3d().ToUnitVector();
            CcVector3d ccYAxis = transform.Axis2 == null ? CcVector3d.YAxis : transform.Axis2.ToCcVector3d().ToUnitVector();
            CcVector3d ccZAxis = transform.Axis3 == null ? CcVector3d.ZAxis : transform.Axis3.ToCcVector3d().ToUnitVector();

            double sclX = transform.Scl;
            double sclY = transform.Scl2;
            double sclZ = transform.Scl3;

            CcTMatrix ret = CcTMatrix.Create(ccLocalOrigin, ccXAxis, ccYAxis, ccZAxis);
            // Each axis gets its own factor; for example, Scl 1, Scl2 1 and Scl3 0.5 halve only
            // the local Z extent.
            ret.ScalePrepend(sclX, sclY, sclZ);

            return ret;
        }
    }
}
