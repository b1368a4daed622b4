/*
 * Subclasses implement the abstract transform primitives and buffer export. The non-abstract
 * Rotate overloads reduce every rotation to one CcTMatrix around a center, convert it to an OpenTK
 * Matrix4 for vertices, and derive a Matrix3 for normals before calling the abstract Rotate. A
 * rotation whose matrix is not valid is skipped without error.
 */
using System;
using System.Collections.Concurrent;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Represents a geometry mesh.
    /// </summary>
	public abstract class CcMesh : IDisposable
	{
		#region Properties
		public abstract CcBoundingBox BoundingBox { get; }
		#endregion
		#region Methods

		public abstract CcMesh Duplicate(CcGeometryBase parent = null);
        public abstract BOData CreateBOData();
        public abstract void Translate(ref CcVector3d tMatrix);
        public abstract void Rotate(ref Matrix3 normalsRotMatrix, ref Matrix4 verticesRotMatrix);
        public abstract void Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor);
        public abstract void Transform(ref CcTMatrix tMatrix);

        /// <summary>
        /// Applies the sum of both deltas as one translation.
        /// </summary>
        public void Translate(CcVector3d positionDelta, CcVector3d translationDelta)
        {
            var transVector = positionDelta + translationDelta;
            Translate(ref transVector);
        }

        public void Rotate(CcPoint3d firstPoint, CcPoint3d secondPoint, CcPoint3d centerOfRotation)
        {
            // The rotation angle is the angle between the vectors from centerOfRotation to each
            // point, and the axis is their cross product made unit length, which is perpendicular
            // to both.
            var distanceVector = firstPoint - centerOfRotation;
            var distFromControlPointVectorTo = secondPoint - centerOfRotation;
            var angle = CcVector3d.Angle(distanceVector, distFromControlPointVectorTo);
            var axis = CcVector3d.CrossProduct(distanceVector, distFromControlPointVectorTo);

            axis.Unitize();
            CcTMatrix matrix = CcTMatrix.CreateRotation(Math.Sin(angle), Math.Cos(angle), axis,
               centerOfRotation);
            // If the rotation matrix is not valid, the mesh is left unchanged.
            if (!matrix.IsValid)
            {
                return;
            }

            var transform = (Matrix4)matrix;

            // Normals use the inverse transpose of the linear 3x3 part, which keeps them
            // perpendicular to the transformed geometry; for a pure rotation this equals the
            // rotation itself.
            Matrix3 normalRotMat = new Matrix3(transform);
            normalRotMat.Invert();
            normalRotMat.Transpose();

            Rotate(ref normalRotMat, ref transform);
        }

        public void Rotate(CcPlane ccwPlane, CcPoint3d rotationCenter, double angleRadians)
        {
            // Rotates about ccwPlane.Normal through rotationCenter; only the plane's normal is
            // read.
            CcTMatrix matrix = CcTMatrix.CreateRotation(Math.Sin(angleRadians), Math.Cos(angleRadians), ccwPlane.Normal,
                rotationCenter);
            if (!matrix.IsValid)
            {
                return;
            }

            var transform = (Matrix4)matrix;

            Matrix3 normalRotMat = new Matrix3(transform);
            normalRotMat.Invert();
            normalRotMat.Transpose();

            Rotate(ref normalRotMat, ref transform);
        }

        /// <summary>
        /// Rotate the mesh around the rotation axis and rotation center by given angle.
        /// </summary>
        /// <param name="angleRadians">The angle of rotation in radians</param>
        /// <param name="rotationAxis">The rotation axis represented as normal of CCW plane</param>
        /// <param name="rotationCenter">The rotation center.</param>
        public void Rotate(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            Rotate(CcPlane.CreateFromNormal(rotationCenter, rotationAxis), rotationCenter, angleRadians);
        }
        
        /// <summary>
        /// Rotates by the arc's angle about its plane normal, centred on the arc's center.
        /// </summary>
        public void Rotate(CcCircularArc arc)
        {
            Rotate(arc.Plane, arc.Center, arc.Angle);
        }
		#endregion
		#region IDisposable
		/// <summary>
		/// Standard dispose pattern. Dispose(bool) does nothing here and is the override point for
		/// subclasses.
		/// </summary>
		public virtual void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion
	}
}
