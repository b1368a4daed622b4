namespace CALMENO.GeometryLibrary
{
  /// <summary>
  /// Class <see cref="CcCoordinateSystem"/> defines the orthonormal coordinate system defined by an instance of
  /// <see cref="CcOrthonormalXYZ"/> and a point of origin.
  /// </summary>
  public class CcCoordinateSystem
  {
    /// <summary>
    /// Returns null for an invalid origin or axis set instead of throwing, the same as every
    /// factory below.
    /// </summary>
    public static CcCoordinateSystem Create(CcPoint3d origin, CcOrthonormalXYZ ortho)
    {
      if (!origin.IsValid || !ortho.IsValid)
        return null;
      return new CcCoordinateSystem()
      {
        Origin = origin,
        XAxis = ortho._xAxis,
        YAxis = ortho._yAxis,
        ZAxis = ortho._zAxis
      };
    }

    public static CcCoordinateSystem CreateFromPlane(CcPlane plane)
    {
      if (!plane.IsValid)
        return null;
      CcCoordinateSystem lcs = new CcCoordinateSystem();
      lcs.Origin = plane._origin;
      lcs.XAxis = plane._xAxis;
      lcs.YAxis = plane._yAxis;
      lcs.ZAxis = plane._zAxis;
      return lcs;
    }

    #region Create Overrides

    /// <summary>
    /// Initialize a new RIGHT HANDED orthonormal coordinate system by
    /// setting the X-axis to X-direction, and working out the Y- and Z-axes according to the Right Hand Rule.
    /// <para><see cref="XAxis"/> is set to <paramref name="xDirection"/>, normalized. <see cref="ZAxis"/> is set based on the RHR as
    /// <see cref="CcVector3d.CrossProduct(CcVector3d, CcVector3d)"/> with arguments (XAxis, ZAxis). <para /></para>
    /// <see cref="YAxis"/> is set to XAxis cross ZAxis.</para>
    /// </summary>
    /// <param name="origin">Point that is the origin of the new coordinate system.</param>
    /// <param name="xDirection">Defines X Axis vector. Used for right hand rule (XAXIS x YAxis = ZAxis).</param>
    public static CcCoordinateSystem CreateFromX(CcPoint3d origin, CcVector3d xDirection)
    {
      if (!origin.IsValid || !xDirection.IsValid)
        return null;
      CcCoordinateSystem lcs = new CcCoordinateSystem();
      lcs.Origin = origin;
      // The given direction is passed as Z to CreateFromZ, and the axes are then cycled (z to X, x
      // to Y, y to Z). A cyclic shift keeps the system right-handed.
      CcOrthonormalXYZ ortho = CcOrthonormalXYZ.CreateFromZ(xDirection);
      if (!ortho.IsValid)
        return null;
      lcs.XAxis = ortho._zAxis;
      lcs.YAxis = ortho._xAxis;
      lcs.ZAxis = ortho._yAxis;
      return lcs;
    }

    /// <summary>
    /// Initialize a new RIGHT HANDED orthonormal coordinate system by setting the Y-axis to Y-direction and working out the X- and Z-axes according to the Right Hand Rule.
    /// <para><see cref="YAxis"/> is set to <paramref name="yDirection"/>, normalized. <see cref="ZAxis"/> is set based on the RHR as
    /// <see cref="CcVector3d.CrossProduct(CcVector3d, CcVector3d)"/> with arguments (XAxis, ZAxis). <para /></para>
    /// <see cref="YAxis"/> is set to XAxis cross ZAxis.</para>
    /// </summary>
    /// <param name="origin">Point that is the origin of the new coordinate system.</param>
    /// <param name="yDirection">Defines Y Axis vector. Used for right hand rule (XAXIS x YAxis = ZAxis).</param>
    public static CcCoordinateSystem CreateFromY(CcPoint3d origin, CcVector3d yDirection)
    {
      if (!origin.IsValid || !yDirection.IsValid)
        return null;
      CcCoordinateSystem lcs = new CcCoordinateSystem();
      lcs.Origin = origin;
      // Same cyclic reassignment with the given direction as Y: x to Z, y to X, z to Y.
      CcOrthonormalXYZ ortho = CcOrthonormalXYZ.CreateFromZ(yDirection);
      if (!ortho.IsValid)
        return null;
      lcs.XAxis = ortho._yAxis;
      lcs.YAxis = ortho._zAxis;
      lcs.ZAxis = ortho._xAxis;
      return lcs;
    }

    /// <summary>
    /// Initialize a new RIGHT HANDED orthonormal coordinate system by setting the Z-axis to Z-direction and working out the X- and Y-axes according to the Right Hand Rule.
    /// <para><see cref="ZAxis"/> is set to <paramref name="zDirection"/>, normalized. <see cref="XAxis"/> is set based on the RHR as
    /// <see cref="CcVector3d.CrossProduct(CcVector3d, CcVector3d)"/> with arguments (XAxis, ZAxis). <para /></para>
    /// <see cref="YAxis"/> is set to XAxis cross ZAxis.</para>
    /// </summary>
    /// <param name="origin">Point that is the origin of the new coordinate system.</param>
    /// <param name="zDirection">Defines Z Axis vector. Used for right hand rule (XAXIS x YAxis = ZAxis).</param>
    public static CcCoordinateSystem CreateFromZ(CcPoint3d origin, CcVector3d zDirection)
    {
      if (!origin.IsValid || !zDirection.IsValid)
        return null;
      CcCoordinateSystem lcs = new CcCoordinateSystem();
      lcs.Origin = origin;
      CcOrthonormalXYZ ortho = CcOrthonormalXYZ.CreateFromZ(zDirection);
      if (!ortho.IsValid)
        return null;
      lcs.XAxis = ortho._xAxis;
      lcs.YAxis = ortho._yAxis;
      lcs.ZAxis = ortho._zAxis;
      return lcs;
    }

    /// <summary>
    /// Initialize a new RIGHT HANDED orthonormal coordinate system by setting the X- and Y- axes and
    /// working out the Z-axis according to the Right Hand Rule.
    /// <para><see cref="XAxis"/> is set to <paramref name="xDirection"/>, normalized. Then <see cref="YAxis"/> is set
    /// by constructing a vector ORTHOGONAL to <paramref name="yDirection"/> and <see cref="XAxis"/>
    /// (<see cref="CcVector3d.CrossProduct(CcVector3d, CcVector3d)"/> with arguments (XAxis, Y)). </para>
    /// After normalizing <see cref="YAxis"/>, <see cref="ZAxis"/> is set to XAxis cross YAxis.
    /// </summary>
    /// <param name="origin">Point that is the origin of the new coordinate system.</param>
    /// <param name="xDirection">Defines X Axis vector. Together with Y-axis is used for right hand rule (XAXIS x YAxis = ZAxis).</param>
    /// <param name="yDirection">Defines Y Axis vector. Together with X-axis is used for right hand rule (XAXIS x YAxis = ZAxis).</param>
    public static CcCoordinateSystem CreateFromXY(CcPoint3d origin, CcVector3d xDirection, CcVector3d yDirection)
    {
      if (!origin.IsValid || !xDirection.IsValid || !yDirection.IsValid)
        return null;
      CcCoordinateSystem lcs = new CcCoordinateSystem();
      lcs.Origin = origin;
      CcOrthonormalXYZ ortho = CcOrthonormalXYZ.CreateFromXY(xDirection, yDirection);
      if (!ortho.IsValid)
        return null;
      lcs.XAxis = ortho._xAxis;
      lcs.YAxis = ortho._yAxis;
      lcs.ZAxis = ortho._zAxis;
      return lcs;
    }

    /// <summary>
    /// Initialize a new RIGHT HANDED orthonormal coordinate system by setting the X- and Z- axes and
    /// working out the Y-axis according to the Right Hand Rule.
    /// <para><see cref="XAxis"/> is set to passed <paramref name="xDirection"/> , then <see cref="YAxis"/> is
    /// set using <see cref="CcVector3d.CrossProduct(CcVector3d, CcVector3d)"/> with values (ZAxis, XAxis)
    /// and <see cref="ZAxis"/> to passed <paramref name="zDirection"/>, normalized.</para>
    /// After normalizing Y- and X-axes, <see cref="ZAxis"/> is set to XAxis cross YAxis.
    /// </summary>
    /// <param name="origin">Point that is the origin of the new coordinate system.</param>
    /// <param name="xDirection">Defines X Axis vector. Together with Z-axis is used for right hand rule (XAXIS x YAxis = ZAxis).</param>
    /// <param name="zDirection">Defines Z Axis vector. Together with X-axis is used for right hand rule (XAXIS x YAxis = ZAxis).</param>
    public static CcCoordinateSystem CreateFromXZ(CcPoint3d origin, CcVector3d xDirection, CcVector3d zDirection)
    {
      if (!origin.IsValid || !xDirection.IsValid || !zDirection.IsValid)
        return null;
      CcCoordinateSystem lcs = new CcCoordinateSystem();
      lcs.Origin = origin;
      CcOrthonormalXYZ ortho = CcOrthonormalXYZ.CreateFromXZ(xDirection, zDirection);
      if (!ortho.IsValid)
        return null;
      lcs.XAxis = ortho._xAxis;
      lcs.YAxis = ortho._yAxis;
      lcs.ZAxis = ortho._zAxis;
      return lcs;
    }

    /// <summary>
    /// Argument order differs from CreateFromXZ: zDirection comes first and is passed to
    /// CcOrthonormalXYZ.CreateFromZX, which decides which axis keeps its given direction.
    /// </summary>
    public static CcCoordinateSystem CreateFromZX(CcPoint3d origin, CcVector3d zDirection, CcVector3d xDirection)
    {
      if (!origin.IsValid || !xDirection.IsValid || !zDirection.IsValid)
        return null;
      CcCoordinateSystem lcs = new CcCoordinateSystem();
      lcs.Origin = origin;
      CcOrthonormalXYZ ortho = CcOrthonormalXYZ.CreateFromZX(zDirection, xDirection);
      if (!ortho.IsValid)
        return null;
      lcs.XAxis = ortho._xAxis;
      lcs.YAxis = ortho._yAxis;
      lcs.ZAxis = ortho._zAxis;
      return lcs;
    }

    /// <summary>
    /// A new instance on each call, because Origin has a public setter and the axes can be rotated.
    /// </summary>
    public static CcCoordinateSystem CreateGlobal()
    {
      return new CcCoordinateSystem()
      {
        Origin = CcPoint3d.Origin,
        XAxis = CcVector3d.XAxis,
        YAxis = CcVector3d.YAxis,
        ZAxis = CcVector3d.ZAxis
      };
    }

    #endregion Create Overrides

    #region Origin, XAxis, YAxis, ZAxis

    /// <summary>Origin point is the location in space of this coordinate system.</summary>
    public CcPoint3d Origin { get; set; }

    /// <summary>Unit vector, direction of the X-axis.</summary>
    public CcVector3d XAxis { get; internal set; }

    /// <summary>Unit vector, direction of the Y-axis.</summary>
    public CcVector3d YAxis { get; internal set; }

    /// <summary>Unit vector, direction of the Z-axis.</summary>
    public CcVector3d ZAxis { get; internal set; }

    #endregion Origin, XAxis, YAxis, ZAxis

    #region further functionality

    /// <summary>
    /// Also requires the axes to be orthonormal, so rotation drift that breaks orthogonality makes
    /// the system invalid.
    /// </summary>
    public bool IsValid
    {
      get
      {
        return Origin.IsValid && CcOrthonormalXYZ.IsOrthonormal(XAxis, YAxis, ZAxis, true);
      }
    }

    /// <summary>
    /// Rotates XAxis and ZAxis around YAxis while keeping the latter fixed.
    /// <para>In other words, rotates the LCS around the local Y-axis.</para>
    /// </summary>
    /// <param name="angleDegrees"></param>
    public bool RotateAboutYDegrees(double angleDegrees)
    {
      return RotateAboutY(CcAngle.ToRadians(angleDegrees));
    }

    /// <summary>
    /// Rotates XAxis and ZAxis around YAxis while keeping the latter fixed.
    /// <para>In other words, rotates the LCS around the local Y-axis.</para>
    /// </summary>
    /// <param name="angleRadians"></param>
    public bool RotateAboutY(double angleRadians)
    {
      // The axes are copied, rotated and written back because they are properties; re-unitizing
      // limits length drift from repeated rotations. The axes are written back even if a rotation
      // fails, and false is returned.
      CcVector3d v1 = XAxis;
      CcVector3d v2 = ZAxis;
      bool ok1 = v1.Rotate(angleRadians, YAxis);
      bool ok2 = v2.Rotate(angleRadians, YAxis);
      v1.Unitize();
      v2.Unitize();
      XAxis = v1;
      ZAxis = v2;
      return ok1 && ok2;
    }

    /// <summary>
    /// Rotates YAxis and ZAxis around XAxis while keeping the latter fixed.
    /// <para>In other words, rotates the LCS around the local XAxis.</para>
    /// </summary>
    /// <param name="angleDegrees"></param>
    public bool RotateAboutXDegrees(double angleDegrees)
    {
      return RotateAboutX(CcAngle.ToRadians(angleDegrees));
    }

    /// <summary>
    /// Rotates YAxis and ZAxis around XAxis while keeping the latter fixed.
    /// <para>In other words, rotates the LCS around the local XAxis.</para>
    /// </summary>
    /// <param name="angleRadians"></param>
    public bool RotateAboutX(double angleRadians)
    {
      // Same copy, rotate, unitize and write-back scheme, turning Y and Z about X.
      CcVector3d v1 = YAxis;
      CcVector3d v2 = ZAxis;
      bool ok1 = v1.Rotate(angleRadians, XAxis);
      bool ok2 = v2.Rotate(angleRadians, XAxis);
      v1.Unitize();
      v2.Unitize();
      YAxis = v1;
      ZAxis = v2;
      return ok1 && ok2;
    }

    /// <summary>
    /// Rotates YAxis and XAxis around ZAxis while keeping the latter fixed.
    /// <para>In other words, rotates the LCS around the local ZAxis.</para>
    /// </summary>
    /// <param name="angleDegrees"></param>
    public bool RotateAboutZDegrees(double angleDegrees)
    {
      return RotateAboutZ(CcAngle.ToRadians(angleDegrees));
    }

    /// <summary>
    /// Rotates YAxis and XAxis around ZAxis while keeping the latter fixed.
    /// <para>In other words, rotates the LCS around the local ZAxis.</para>
    /// </summary>
    /// <param name="angleRadians"></param>
    public bool RotateAboutZ(double angleRadians)
    {
      // Same scheme, turning X and Y about Z.
      CcVector3d v1 = XAxis;
      CcVector3d v2 = YAxis;
      bool ok1 = v1.Rotate(angleRadians, ZAxis);
      bool ok2 = v2.Rotate(angleRadians, ZAxis);
      v1.Unitize();
      v2.Unitize();
      XAxis = v1;
      YAxis = v2;
      return ok1 && ok2;
    }

    #endregion further functionality
  }
}
