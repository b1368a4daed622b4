/*
 * Abstract base for geometry data that holds a bounding box as vertex and index arrays, plus a
 * type tag fixed at construction. Subclasses implement the OpenTK-based Translate and Rotate, and
 * also Scale and Duplicate. The concrete overloads here turn library points, vectors and planes
 * into those OpenTK inputs and forward to them. The copy constructor gives the copy its own
 * bounding box arrays, so changing one object's arrays leaves the other's alone.
 */
using System;
using System.Linq;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
  public abstract class BOData
  {
    BODataTypes _type;

    public OpenTK.Vector3[] BoundingBoxVertices;
    public int[] BoundingBoxIndices;
    public abstract void Translate(ref Vector3 transVector);
    public void Translate(CcVector3d positionDelta, CcVector3d translationDelta)
    {
      // The two deltas are summed before conversion, so (1,0,0) and (0,2,0) move the data by
      // (1,2,0).
      var vec3 = (positionDelta + translationDelta).ToVector3();
      Translate(ref vec3);
    }

    public abstract void Rotate(ref OpenTK.Matrix3 normalsRotMatrix, ref OpenTK.Matrix4 verticesRotMatrix);
    public void Rotate(CcPoint3d firstPoint, CcPoint3d secondPoint, CcPoint3d centerOfRotation)
    {
      // The angle between the radius vectors from the center to each point becomes the rotation
      // angle, and their cross product becomes the axis; if CreateRotation reports an invalid
      // matrix, the data is left unchanged.
      CcVector3d startRadiusPoint = firstPoint - centerOfRotation;
      CcVector3d endRadiusPoint = secondPoint - centerOfRotation;
      double arcAngle = CcVector3d.Angle(startRadiusPoint, endRadiusPoint);

      CcVector3d normal = CcVector3d.CrossProduct(startRadiusPoint, endRadiusPoint);
      normal.Unitize();

      CcTMatrix tMatrix = CcTMatrix.CreateRotation(Math.Sin(arcAngle), Math.Cos(arcAngle), normal, centerOfRotation);
      if (!tMatrix.IsValid)
        return;

      OpenTK.Matrix4 verticesMatrix = (OpenTK.Matrix4)tMatrix;
      // Normals get the inverse transpose of the upper-left 3x3 block so they stay perpendicular
      // to transformed surfaces; for a pure rotation it equals that block.
      OpenTK.Matrix3 normalsMatrix = new OpenTK.Matrix3(verticesMatrix);
      normalsMatrix.Invert();
      normalsMatrix.Transpose();

      Rotate(ref normalsMatrix, ref verticesMatrix);
    }

    public void Rotate(CcPlane ccwPlane, CcPoint3d rotationCenter, double angleRadians)
    {
      CcTMatrix tMatrix = CcTMatrix.CreateRotation(Math.Sin(angleRadians), Math.Cos(angleRadians), ccwPlane.Normal, rotationCenter);
      if (!tMatrix.IsValid)
        return;

      OpenTK.Matrix4 verticesMatrix = (OpenTK.Matrix4)tMatrix;
      OpenTK.Matrix3 normalsMatrix = new OpenTK.Matrix3(verticesMatrix);
      normalsMatrix.Invert();
      normalsMatrix.Transpose();

      Rotate(ref normalsMatrix, ref verticesMatrix);
    }

    public abstract void Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor);

    #region Constructor

    public abstract BOData Duplicate();

    protected BOData(BODataTypes type)
    {
      _type = type;
    }

    protected BOData(BOData boData)
    {
      _type = boData._type;

      if (boData.BoundingBoxVertices != null)
        BoundingBoxVertices = boData.BoundingBoxVertices.ToArray();

      if (boData.BoundingBoxIndices != null)
        BoundingBoxIndices = boData.BoundingBoxIndices.ToArray();
    }

    #endregion

    #region Properties

    public BODataTypes Type
    {
      get
      {
        return _type;
      }
    }

    #endregion
  }
}
