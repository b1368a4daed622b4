using System;

namespace CALMENO.GeometryLibrary;

/// <summary>
/// Represents a block solid.
/// </summary>
public sealed class CcBlockSolid : CcSolid
{
    #region Private constructors

    private CcBlockSolid()
        : base(CcGlobals.NewVolumeId())
    {
    }

    /// <summary>
    /// Only the block parameters are copied here. The base constructor handles the shared solid
    /// data.
    /// </summary>
    private CcBlockSolid(CcBlockSolid solid, Boolean copyHoles)
        : base(solid, copyHoles)
    {
        this.BasePlane  = solid.BasePlane;
        this.DimU       = solid.DimU;
        this.DimV       = solid.DimV;
        this.DimW       = solid.DimW;
    }

    #endregion

    #region Create

    /// <summary>
    /// Factory method that creates a new instance of the block solid given the base plane and the dimension of the block in order to shape a cube.
    /// </summary>
    /// <param name="plane">The base plane of the block.</param>
    /// <param name="dim">The dimension of the block.</param>
    /// <returns>Returns the newly created block solid or null on error.</returns>
    public static CcBlockSolid Create(CcPlane plane, Double dim)
    {
        // Validate the input if message logging is active
        if (CcMessageLog.Active)
        {
            CcMessageLog.Init(0, CcSolidType.Block, "Create");

            CcMessageLog.ValidateCcPlane("plane", plane);
            CcMessageLog.ValidatePositiveDouble("dim", dim);

            if (CcMessageLog.HasErrors)
            {
                return null;
            }
        }
        else if (plane.IsValid == false || CcSettings.IsValidPositiveDouble(dim) == false)
        {
            return null;
        }

        // Create the new instance
        return CreateSolid(plane, dim, dim, dim);
    }

    /// <summary>
    /// Factory method that creates a new instance of the block solid given the base plane and the origin point in order to shape a cube.
    /// The dimension of the cube should be specified.
    /// </summary>
    /// <param name="plane">The base plane of the block.</param>
    /// <param name="origin">The origin point.</param>
    /// <param name="dim">The dimension of the cube.</param>
    /// <returns>Returns the newly created block solid or null on error.</returns>
    public static CcBlockSolid Create(CcPlane plane, CcPoint3d origin, Double dim)
    {
        // Validate the input if message logging is active
        if (CcMessageLog.Active)
        {
            CcMessageLog.Init(0, CcSolidType.Block, "Create");

            CcMessageLog.ValidateCcPlane("plane", plane);
            CcMessageLog.ValidateCcPoint3d("origin", origin);
            CcMessageLog.ValidatePositiveDouble("dim", dim);

            if (CcMessageLog.HasErrors)
            {
                return null;
            }
        }
        else if (plane.IsValid == false || origin.IsValid == false || CcSettings.IsValidPositiveDouble(dim) == false)
        {
            return null;
        }

        // Adjust origin plane to match point
        plane.Origin = origin;

        // Create the new instance
        return CreateSolid(plane, dim, dim, dim);
    }

    public static CcBlockSolid Create(CcPlane plane, Double dimU, Double dimV, Double dimW)
    {
        // Validate the input if message logging is active
        if (CcMessageLog.Active)
        {
            CcMessageLog.Init(0, CcSolidType.Block, "Create");

            CcMessageLog.ValidateCcPlane("plane", plane);
            CcMessageLog.ValidatePositiveDouble("dimU", dimU);
            CcMessageLog.ValidatePositiveDouble("dimV", dimV);
            CcMessageLog.ValidatePositiveDouble("dimW", dimW);

            if (CcMessageLog.HasErrors)
            {
                return null;
            }
        }
        else if (plane.IsValid == false || CcSettings.IsValidPositiveDouble(dimU) == false || CcSettings.IsValidPositiveDouble(dimV) == false || CcSettings.IsValidPositiveDouble(dimW) == false)
        {
            return null;
        }

        // Create the new instance
        return CreateSolid(plane, dimU, dimV, dimW);
    }

    /// <summary>
    /// Factory method that creates a new instance of the block solid given the base plane and the origin point.
    /// </summary>
    /// <param name="plane">The base plane of the block.</param>
    /// <param name="origin">The origin point.</param>
    /// <param name="dimU">The U dimension of the block.</param>
    /// <param name="dimV">The V dimension of the block.</param>
    /// <param name="dimW">The W dimension of the block.</param>
    /// <returns>Returns the newly created block solid or null on error.</returns>
    public static CcBlockSolid Create(CcPlane plane, CcPoint3d origin, Double dimU, Double dimV, Double dimW)
    {
        // Validate the input if message logging is active
        if (CcMessageLog.Active)
        {
            CcMessageLog.Init(0, CcSolidType.Block, "Create");

            CcMessageLog.ValidateCcPlane("plane", plane);
            CcMessageLog.ValidateCcPoint3d("origin", origin);
            CcMessageLog.ValidatePositiveDouble("dimU", dimU);
            CcMessageLog.ValidatePositiveDouble("dimV", dimV);
            CcMessageLog.ValidatePositiveDouble("dimW", dimW);

            if (CcMessageLog.HasErrors)
            {
                return null;
            }
        }
        else if (plane.IsValid == false || origin.IsValid == false || CcSettings.IsValidPositiveDouble(dimU) == false || CcSettings.IsValidPositiveDouble(dimV) == false || CcSettings.IsValidPositiveDouble(dimW) == false)
        {
            return null;
        }

        // Adjust origin plane to match point
        plane.Origin = origin;

        // Create the new instance
        return CreateSolid(plane, dimU, dimV, dimW);
    }

    /// <summary>
    /// Parameters are not checked here. Callers must pass a valid plane and positive sizes.
    /// </summary>
    internal static CcBlockSolid CreateSolid(CcPlane plane, Double dimU, Double dimV, Double dimW)
    {
        // Create the new instance
        CcBlockSolid CcSolid    = new CcBlockSolid();

        // Set the new solid properties
        CcSolid.BasePlane       = plane;
        CcSolid.DimU            = dimU;
        CcSolid.DimV            = dimV;
        CcSolid.DimW            = dimW;

        // Create geometry given general properties (kind of face)
        CcSolid.CreateGeometry();

        // Return the newly created object
        return CcSolid;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the base plane of the block.
    /// </summary>
    public CcPlane BasePlane
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the U dimension of the block.
    /// </summary>
    public Double DimU
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the V dimension of the block.
    /// </summary>
    public Double DimV
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the W dimension of the block.
    /// </summary>
    public Double DimW
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the type of the solid.
    /// </summary>
    public override CcSolidType SolidType
    {
        get
        {
            return CcSolidType.Block;
        }
    }

    /// <summary>
    /// Gets the value indicating whether the solid is faceted or not.
    /// </summary>
    public override Boolean IsFaceted
    {
        get
        {
            return true;
        }
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// Vertices p0 to p3 form the base rectangle at w = 0, and p4 to p7 the top at w = DimW, in the
    /// same order. Edges e8 to e11 are the verticals. Faces f0 and f1 are the bottom and top, and
    /// f2 to f5 are the sides.
    /// </summary>
    internal override CcBrep CreateBrep()
    {
        // Create vertices
        CcPoint p0 = CcPoint.Create(this.BasePlane.PointToWorld(new CcPoint3d(0, 0, 0)));
        CcPoint p1 = CcPoint.Create(this.BasePlane.PointToWorld(new CcPoint3d(this.DimU, 0, 0)));
        CcPoint p2 = CcPoint.Create(this.BasePlane.PointToWorld(new CcPoint3d(this.DimU, this.DimV, 0)));
        CcPoint p3 = CcPoint.Create(this.BasePlane.PointToWorld(new CcPoint3d(0, this.DimV, 0)));
        CcPoint p4 = CcPoint.Create(this.BasePlane.PointToWorld(new CcPoint3d(0, 0, this.DimW)));
        CcPoint p5 = CcPoint.Create(this.BasePlane.PointToWorld(new CcPoint3d(this.DimU, 0, this.DimW)));
        CcPoint p6 = CcPoint.Create(this.BasePlane.PointToWorld(new CcPoint3d(this.DimU, this.DimV, this.DimW)));
        CcPoint p7 = CcPoint.Create(this.BasePlane.PointToWorld(new CcPoint3d(0, this.DimV, this.DimW)));

        // Create edges
        CcLineCurve e0 = CcLineCurve.Create(p0, p1);
        CcLineCurve e1 = CcLineCurve.Create(p1, p2);
        CcLineCurve e2 = CcLineCurve.Create(p2, p3);
        CcLineCurve e3 = CcLineCurve.Create(p3, p0);
        CcLineCurve e4 = CcLineCurve.Create(p4, p5);
        CcLineCurve e5 = CcLineCurve.Create(p5, p6);
        CcLineCurve e6 = CcLineCurve.Create(p6, p7);
        CcLineCurve e7 = CcLineCurve.Create(p7, p4);
        CcLineCurve e8 = CcLineCurve.Create(p0, p4);
        CcLineCurve e9 = CcLineCurve.Create(p1, p5);
        CcLineCurve e10 = CcLineCurve.Create(p2, p6);
        CcLineCurve e11 = CcLineCurve.Create(p3, p7);

        // Create surfaces
        CcSurface f0 = CcSurfaceCreator.Create(e0, e1, e2, e3);
        CcSurface f1 = CcSurfaceCreator.Create(e4, e5, e6, e7);
        CcSurface f2 = CcSurfaceCreator.Create(e0, e9, e4, e8);
        CcSurface f3 = CcSurfaceCreator.Create(e1, e10, e5, e9);
        CcSurface f4 = CcSurfaceCreator.Create(e2, e11, e6, e10);
        CcSurface f5 = CcSurfaceCreator.Create(e3, e8, e7, e11);

        // Create surfaces
        CcSolidBrep brep = CcSolidCreator.CreateBrep(f0, f1, f2, f3, f4, f5);

        // Big control to see whether brep generation has failed (may be because of e.g. intersections of the edges)
        if (brep == null || brep.IsValid == false)
        {
            return null;
        }

        // Set centroid
        brep.Centroid = this.BasePlane.PointToWorld(new CcPoint3d(this.DimU / 2, this.DimV / 2, this.DimW / 2));

        return brep;
    }

    #endregion

    #region Public methods

    public override CcSolid DuplicateSolid(Boolean copyHoles)
    {
        // Validate object by default in order to preserve object data integrity
        if (this.IsValid == false)
        {
            return null;
        }

        // Create the new instance
        return new CcBlockSolid(this, copyHoles);
    }

    #endregion

    #region Protected methods

    protected override Boolean GetIsValid()
    {
        // Validate properties
        if (this.BasePlane.IsValid == false || CcSettings.IsValidPositiveDouble(this.DimU) == false || CcSettings.IsValidPositiveDouble(this.DimV) == false || CcSettings.IsValidPositiveDouble(this.DimW) == false)
        {
            return false;
        }

        return true;
    }

    protected override void ValidateObject()
    {
        // Nothing to correct at the moment
    }

    /// <summary>
    /// Each size is scaled by the matching vector component, so the plane axes are assumed to line
    /// up with X, Y and Z. A negative or zero component leaves a size that fails GetIsValid.
    /// </summary>
    protected override void ScaleObject(CcPoint3d scaleCenter, CcVector3d scaleVector)
    {
        // Scale properties
        base.ScaleObject(scaleCenter, scaleVector);

        // Scale plane origin about the scale center
        CcPlane plane = this.BasePlane;
        CcPoint3d origin = plane.Origin;
        plane.Origin = new CcPoint3d(
            scaleCenter.X + (origin.X - scaleCenter.X) * scaleVector.X,
            scaleCenter.Y + (origin.Y - scaleCenter.Y) * scaleVector.Y,
            scaleCenter.Z + (origin.Z - scaleCenter.Z) * scaleVector.Z);
        this.BasePlane = plane;

        // Scale dims
        this.DimU *= scaleVector.X;
        this.DimV *= scaleVector.Y;
        this.DimW *= scaleVector.Z;
    }

    protected override void TranslateObject(CcVector3d translationVector)
    {
        // Do base processing (vertices and edges translation)
        base.TranslateObject(translationVector);

        // Translate plane
        CcPlane plane = this.BasePlane;

        // If the plane operation fails or leaves an invalid plane, the old plane is kept while the
        // geometry has already moved.
        if (plane.Translate(ref translationVector) == false || plane.IsValid == false)
        {
            return;
        }

        // Set block plane
        this.BasePlane = plane;
    }

    protected override void RotateObject(Double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
    {
        // Do base processing (vertices and edges rotation)
        base.RotateObject(angleRadians, rotationAxis, rotationCenter);

        // Rotate plane
        CcPlane plane = this.BasePlane;

        if (plane.Rotate(angleRadians, rotationAxis, rotationCenter) == false || plane.IsValid == false)
        {
            return;
        }

        // Set block plane
        this.BasePlane = plane;
    }

    protected override void TransformObject(ref CcTMatrix tMatrix)
    {
        // Do base processing (vertices and edges transformation)
        base.TransformObject(ref tMatrix);

        // Translate plane
        CcPlane plane = this.BasePlane;

        if (plane.Transform(ref tMatrix) == false || plane.IsValid == false)
        {
            return;
        }

        // Set block plane
        this.BasePlane = plane;
    }

    #endregion
}
