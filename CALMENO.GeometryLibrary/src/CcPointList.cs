using System;
using System.Collections.Generic;
using System.Linq;
using CALMENO.GeometryLibrary.Interfaces;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    ///     Basic class representing a set of points.
    /// </summary>
    public class CcPointList : List<CcPoint3d>, ITransformableGeometry
    {
        /// <summary>
        /// Narrows each coordinate to float, losing precision on large or far-from-origin
        /// coordinates.
        /// </summary>
        public Vector3[] ToVector3Array()
        {
            var vector3dArray = new Vector3[Count];
            for (int index = 0; index < Count; index++)
            {
                vector3dArray[index] = new Vector3((float)this[index]._x, (float)this[index]._y, (float)this[index]._z);
            }
            return vector3dArray;
        }

        public CcPointList()
        {
        }

        public CcPointList(int capacity) : base(capacity)
        {
        }

        public CcPointList(params CcPoint3d[] pointsArray) : base(pointsArray)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the CcPointList class
        ///     that contains points copied from the specified collection
        /// </summary>
        /// <param name="pointsCollection"></param>
        public CcPointList(IEnumerable<CcPoint3d> pointsCollection)
            : base(pointsCollection)
        {
        }

        /// <summary>
        ///     Gets the CcBoundingBox of the list.
        /// </summary>
        public CcBoundingBox BoundingBox
        {
            get
            {
                // An empty list gives CcBoundingBox.Empty instead of constructing a box from no
                // points.
                return (Count > 0) ? new CcBoundingBox(this) : CcBoundingBox.Empty;
            }
        }

        /// <summary>
        ///     This method returns the Center of the list based from the 
        ///     numerical average 
        /// </summary>
        /// <returns>Point containing the Center of the PointList on success, 
        /// an unset Point on failure.</returns>
        public virtual CcPoint3d Center
        {
            get
            {
                // A single point is returned as it is; an empty list gives Unset.
                return Count == 1 ? this[0] : (Count > 0) ? CcPoint3d.GetCenterPoint(this) : CcPoint3d.Unset;
            }
        }

        /// <summary>
        /// Gets or sets the first point in this list.
        /// </summary>
        public CcPoint3d First
        {
            get
            {
                // On an empty list the getter returns Unset and the setter does nothing.
                return Count > 0 ? this[0] : CcPoint3d.Unset;
            }
            set
            {
                if (Count > 0)
                    this[0] = value;
            }
        }

        /// <summary>
        /// Gets or sets the end point of this list.
        /// </summary>
        public CcPoint3d Last
        {
            get
            {
                return Count > 0 ? this[Count - 1] : CcPoint3d.Unset;
            }
            set
            {
                if (Count > 0)
                    this[Count - 1] = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this list contains 0 points.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return Count == 0;
            }
        }

        /// <summary>
        ///     Determines if all points in a PointList are 2 dimensional points (z coordinate equals zero) 
        /// </summary>
        /// <returns>True if all points in the PointList have a Z coordinate equal zero, false otherwise (at least a single point with a non-zero Z coordinate)</returns>
        public bool Is2d
        {
            get
            {
                foreach (CcPoint3d point in this)
                {
                    if (point.Z != 0.0)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        ///     Adds a 3d point to the List.
        /// </summary>
        /// <param name="x">x coordinate of the point</param>
        /// <param name="y">y coordinate of the point</param>
        /// <param name="z">z coordinate of the point</param>
        public void Add(double x, double y, double z)
        {
            this.Add(new CcPoint3d(x, y, z));
        }

        public int ClosestIndex(CcPoint3d testPoint)
        {
            return testPoint.ClosestIndex(this);
        }

        public virtual CcPoint3d ClosestPoint(CcPoint3d testPoint)
        {
            return testPoint.ClosestPoint(this);
        }

        /// <summary>
        /// From a List of points returns the furthest point to the input test Point
        /// </summary>
        /// <param name="testPoint">Point from which to test</param>
        /// <returns>Index of the furthest point on the List to the testPoint</returns>
        public int FurthestIndex(CcPoint3d testPoint)
        {
            return testPoint.FurthestIndex(this);
        }

        /// <summary>
        /// From a List of points returns the furthest point to the input test Point
        /// </summary>
        /// <param name="testPoint">Point from which to test</param>
        /// <returns>the furthest point on the List to the testPoint</returns>
        public CcPoint3d FurthestPoint(CcPoint3d testPoint)
        {
            return testPoint.FurthestPoint(this);
        }

        /// <summary>
        /// Creates a duplicate copy of an existing point list.
        /// </summary>
        /// <returns>The new list.</returns>
        public virtual CcPointList Duplicate()
        {
            return new CcPointList(this);
        }

        public void SetAllX(double xValue)
        {
            for (var i = 0; i < this.Count; i++)
            {
                // Points are structs, so each one is copied, changed and written back; changing
                // the copy alone would not affect the list.
                var point = this[i];
                point.SetX(xValue);
                this[i] = point;
            }
        }

        public void SetAllY(double yValue)
        {
            for (var i = 0; i < this.Count; i++)
            {
                var point = this[i];
                point.SetY(yValue);
                this[i] = point;
            }
        }
        public void SetAllZ(double zValue)
        {
            for (var i = 0; i < this.Count; i++)
            {
                var point = this[i];
                point.SetZ(zValue);
                this[i] = point;
            }
        }

        /// <summary>
        /// Applies a tranformation to all the points in this list.
        /// </summary>
        /// <param name="tMatrix">A transform matrix.</param>
        /// <returns>True on success, false if a point could not be transformed.</returns>
        public virtual bool Transform(ref CcTMatrix tMatrix)
        {
            // Stops at the first point that fails, leaving the earlier points already transformed,
            // so the list can be left partly changed.
            for (int i = 0; i < Count; i++)
            {
                CcPoint3d point = this[i];
                if (!point.Transform(ref tMatrix))
                    return false;
                this[i] = point;
            }
            return true;
        }

        /// <summary>
        /// Translates all of the points in the pointlist by the given vector.
        /// </summary>
        /// <param name="vector">The fixed direction vector across which to translate.</param>
        public virtual bool Translate(ref CcVector3d vector)
        {
            for (int i = 0; i < Count; i++)
            {
                CcPoint3d point = this[i];
                // The point is validated after the addition, so an overflow to infinity or a NaN
                // stops the loop; earlier points stay moved.
                point.Add(vector);
                if (!point.IsValid)
                    return false;
                this[i] = point;
            }
            return true;
        }

        /// <summary>
        /// Scales all the points in the points array relative to an input center.
        /// </summary>
        /// <param name="scaleCenter">Center point of scaling.</param>
        /// <param name="scaleFactor">Scale factor.</param>
        public virtual bool Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
        {
            // Like the other per-point operations, a failure part-way through leaves earlier
            // points already changed.
            for (int i = 0; i < Count; i++)
            {
                CcPoint3d point = this[i];
                if (!point.Scale(scaleCenter, scaleFactor))
                    return false;
                this[i] = point;
            }
            return true;
        }

        /// <summary>
        /// Rotates all points in the list using two given points and a center of rotation.
        /// </summary>
        /// <param name="firstPoint"></param>
        /// <param name="secondPoint"></param>
        /// <param name="centerOfRotation"></param>
        public virtual bool Rotate(CcPoint3d firstPoint, CcPoint3d secondPoint, CcPoint3d centerOfRotation)
        {
            for (int i = 0; i < Count; i++)
            {
                CcPoint3d point = this[i];
                if (!point.Rotate(firstPoint, secondPoint, centerOfRotation))
                    return false;
                this[i] = point;
            }
            return true;
        }

        /// <summary>
        /// Rotates a list of points around a defined point and defined axis the input axis angle.
        /// </summary>
        /// <param name="angleRadians">Rotation angle.  Angle is in Radians.</param>
        /// <param name="rotationAxis">Rotation axis.</param>
        /// <param name="rotationCenter">Rotation center.</param>
        public virtual bool Rotate(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            for (int i = 0; i < Count; i++)
            {
                CcPoint3d point = this[i];
                if (!point.Rotate(angleRadians, rotationAxis, rotationCenter))
                    return false;
                this[i] = point;
            }
            return true;
        }

        private CcPointList CopyParallel(CcVector3d vec)
        {
            // Returns null rather than an empty list when the offset vector is invalid.
            if (!vec.IsValid)
                return null;

            var copyParallelPoints = new CcPointList(Count);

            foreach (CcPoint3d point in this)
                copyParallelPoints.Add(point + vec);

            return copyParallelPoints;
        }
    }
}
