using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace CALMENO.GeometryLibrary;

[DebuggerDisplay("Interface 3d Id = {Id}, FirstSurface = {FirstGeometry.Id}, SecondSurface = {SecondGeometry.Id}")]
public class CcInterface3d : CcInterface
{
    #region Private constructors

    private CcInterface3d()
    {
    }

    /// <summary>
    /// As in the 2d copy, the geometries are not set by base(other), so both null checks are false
    /// here.
    /// </summary>
    private CcInterface3d(CcInterface3d other)
        : base(other)
    {
        if (this.FirstGeometry != null)
        {
            this.FirstGeometry = (this.FirstGeometry as CcSurface).DuplicateSurface(false);
            (this.FirstGeometry as CcSurface).ParentInterface = this;
        }

        if (this.SecondGeometry != null)
        {
            this.SecondGeometry = (this.SecondGeometry as CcSurface).DuplicateSurface(false);
            (this.SecondGeometry as CcSurface).ParentInterface = this;
        }
    }

    #endregion

    #region Create

    /// <summary>
    /// Factory method that creates a new instance of the Interface 3d given two surfaces.
    /// </summary>
    /// <param name="firstSurface">The first surface.</param>
    /// <param name="secondSurface">The second surface.</param>
    /// <returns>Returns the newly created CcInterface3d or null on error.</returns>
    public static CcInterface3d Create(CcSurface firstSurface, CcSurface secondSurface)
    {
        // Validate the input if message logging is active
        if (CcMessageLog.Active)
        {
            CcMessageLog.Init(0, CcObjectType.Interface, "Create");

            CcMessageLog.ValidateNotNull("firstSurface", firstSurface);
            CcMessageLog.ValidateOtherObject("firstSurface", firstSurface);
            CcMessageLog.ValidateNotNull("secondSurface", secondSurface);
            CcMessageLog.ValidateOtherObject("secondSurface", secondSurface);

            if (CcMessageLog.HasErrors)
            {
                return null;
            }
        }
        else if (firstSurface == null || secondSurface == null || firstSurface.IsValid == false || secondSurface.IsValid == false)
        {
            return null;
        }

        // Create the new instance
        CcInterface3d CcInterface = new CcInterface3d();

        // Set the new surface properties
        CcInterface.FirstGeometry = firstSurface;
        CcInterface.SecondGeometry = secondSurface;

        // Create geometry given general properties (kind of face)
        CcInterface.CreateGeometry();

        // Validate result if message logging is active
        if (CcInterface.IsValid == false)
        {
            return null;
        }

        // BO data is built only after validation. The parents are linked last, so a failed create
        // leaves the input surfaces unlinked.
        CcInterface.SurfaceBOData = CcInterface.CreateSurfaceBOData(CcSurfaceMeshLevel.All, CcSettings.SmoothingQuality);

        // Add related surfaces
        firstSurface.ParentInterface = CcInterface;
        secondSurface.ParentInterface = CcInterface;

        // Return the newly created object
        return CcInterface;
    }

    public static CcInterface3d Create(CcSurface surface)
    {
        // Validate the input if message logging is active
        if (CcMessageLog.Active)
        {
            CcMessageLog.Init(0, CcObjectType.Interface, "Create");

            CcMessageLog.ValidateNotNull("surface", surface);
            CcMessageLog.ValidateOtherObject("surface", surface);

            if (CcMessageLog.HasErrors)
            {
                return null;
            }
        }
        else if (surface == null || surface.IsValid == false)
        {
            return null;
        }

        // Create the new instance
        CcInterface3d CcInterface = new CcInterface3d();

        // Set the new surface properties
        CcSurface firstSurface = surface;
        // A single surface is paired with a copy of itself. CreateBrep then separates the two
        // faces.
        CcSurface secondSurface = surface.DuplicateSurface(false);

        CcInterface.FirstGeometry = firstSurface;
        CcInterface.SecondGeometry = secondSurface;

        // Create geometry given general properties (kind of face)
        CcInterface.CreateGeometry();

        // Validate result if message logging is active
        if (CcInterface.IsValid == false)
        {
            return null;
        }

        CcInterface.SurfaceBOData = CcInterface.CreateSurfaceBOData(CcSurfaceMeshLevel.All, CcSettings.SmoothingQuality);

        // Add related surfaces
        firstSurface.ParentInterface = CcInterface;
        secondSurface.ParentInterface = CcInterface;

        // Return the newly created object
        return CcInterface;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the solid representation (i.e, the solid brep) of the solid.
    /// </summary>
    public CcSolidBrep SolidBrep
    {
        get
        {
            return this.Brep as CcSolidBrep;
        }
    }

    public SolidBOData SolidBOData
    {
        get
        {
            return this.BOData as SolidBOData;
        }
        set
        {
            this.BOData = value;
        }
    }

    public SurfaceBOData SurfaceBOData { get; internal set; }

    public CcSolidMesh SolidMesh
    {
        get
        {
            return this.Mesh as CcSolidMesh;
        }
        set
        {
            this.Mesh = value;
        }
    }

    #endregion

    #region Public methods

    #region Generate

    /// <summary>
    /// Creates a new solid mesh representation of the Interface 3d.
    /// </summary>
    /// <param name="level">The level of the new solid's mesh.</param>
    /// <returns>Returns the newly created solid mesh.</returns>
    public CcSolidMesh CreateSolidMesh(CcSolidMeshLevel level)
    {
        return CreateSolidMesh(CcSettings.SmoothingQuality, level);
    }

    /// <summary>
    /// Creates a new solid mesh representation of the Interface 3d.
    /// </summary>
    /// <param name="smoothingQuality">The quality of the smoothing of the new solid's mesh.</param>
    /// <param name="level">The level of the new solid's mesh.</param>
    /// <returns>Returns the newly created solid mesh.</returns>
    public CcSolidMesh CreateSolidMesh(SmoothingQuality smoothingQuality, CcSolidMeshLevel level)
    {
        return CcSolidMeshCreator.CreateSolidMesh(this.SolidBrep, smoothingQuality, level);
    }

    /// <summary>
    /// Joins the meshes of every outer face. Faces whose duplicated mesh or BO data is null are
    /// skipped. Returns null when there is no solid brep.
    /// </summary>
    public SurfaceBOData CreateSurfaceBOData(CcSurfaceMeshLevel level, SmoothingQuality smoothingQuality)
    {
        if (this.SolidBrep == null)
        {
            return null;
        }

        SurfaceBOData surfaceBOData = new SurfaceBOData();

        foreach (CcSurface ccSurface in this.SolidBrep.OuterBoundary.Faces)
        {
            CcMesh mesh = ccSurface.SurfaceMesh.Duplicate(null);
            if (mesh != null)
            {
                BOData boData = mesh.CreateBOData();
                if (boData != null)
                    surfaceBOData.Join(boData as SurfaceBOData);
            }
        }

        return surfaceBOData;
    }

    #endregion

    /// <summary>
    /// Returns a duplicate of the Interface 3d.
    /// </summary>
    /// <returns>Returns the duplicated Interface 3d or null on error.</returns>
    public override CcInterface DuplicateInterface()
    {
        // Validate object by default in order to preserve object data integrity
        if (this.IsValid == false)
        {
            return null;
        }

        // Create the result
        return new CcInterface3d(this);
    }

    /// <summary>
    /// Gets the minimum box that bounds the Interface 3d.
    /// </summary>
    /// <param name="accurate">Specifies whether the calculation has to be accurate or not.</param>
    /// <returns>Returns the bounding box.</returns>
    public override CcBoundingBox GetBoundingBox(Boolean accurate)
    {
        if (this.Brep == null)
        {
            return CcBoundingBox.Empty;
        }

        // Create the resulting bounding box
        return this.Brep.BoundingBox;
    }

    /// <summary>
    /// Returns a string that represents the Interface 3d.
    /// </summary>
    /// <returns>The string representing the Interface 3d in human readable form.</returns>
    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture, "Interface 3d ID={0} (first surface={1}, second surface={2})", this.Id, this.FirstSurface.Id, this.SecondSurface.Id);
    }

    #endregion

    #region Protected methods

    protected override Boolean GetIsValid()
    {
        if (base.GetIsValid() == false)
        {
            return false;
        }

        CcSurface firstSurface = this.FirstGeometry as CcSurface;
        CcSurface secondSurface = this.SecondGeometry as CcSurface;

        if (firstSurface == null || secondSurface == null)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.AddError("Interface is invalid, because some boundary geometry is not a surface");
            }

            return false;
        }

        // The two faces must carry the same number of points, so that the ruled sides can pair
        // them up.
        HashSet<CcPoint> firstPoints = firstSurface.SurfaceBrep.GetAllPoints(CcBoundaryType.All);
        HashSet<CcPoint> secondPoints = secondSurface.SurfaceBrep.GetAllPoints(CcBoundaryType.All);

        if (firstPoints.Count != secondPoints.Count)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.AddError("Interface is invalid, because opposite geometry entities have not same count of vertices.");
            }

            return false;
        }

        return true;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the first surface associated with the first boundary.
    /// </summary>
    public CcSurface FirstSurface
    {
        get
        {
            return this.FirstGeometry as CcSurface;
        }
    }

    /// <summary>
    /// Gets the second surface associated with the second boundary.
    /// </summary>
    public CcSurface SecondSurface
    {
        get
        {
            return this.SecondGeometry as CcSurface;
        }
    }

    #endregion

    #region Internal methods

    internal override CcBrep CreateBrep()
    {
        CcSurface firstFace = this.FirstGeometry as CcSurface;
        CcSurface secondFace = this.SecondGeometry as CcSurface;

        // Faces with different edge counts cannot be ruled together, so null is returned.
        if (firstFace.SurfaceBrep.OuterBoundary.Edges.Count != secondFace.SurfaceBrep.OuterBoundary.Edges.Count)
        {
            return null;
        }

        CcSolidBrep solidBrep = new CcSolidBrep(this);

        // Duplicate surfaces in the brep is point to other object brep and causes bad brep composition
        firstFace = firstFace.DuplicateSurface(false);
        secondFace = secondFace.DuplicateSurface(false);

        // Normalize geometry directions to avoid condition where reciprocal vertices are opposite position in brep
        // This is necessary to prevent brep to be twisted when exported as .igs or .step and to prevent reconstruction
        // of topology from geometry to be broken.
        Double distanceToSurfaces = CcPoint3d.Distance(firstFace.Centroid, secondFace.Centroid);
        
        Double maxPerimeterSurfaces = Math.Max(
                firstFace.SurfaceBrep.OuterBoundary.Edges.Sum(e => e.Length), 
                secondFace.SurfaceBrep.OuterBoundary.Edges.Sum(e => e.Length));

        // max perimeter sums length of all cuvers that conform both surfaces. 
        if (distanceToSurfaces < 0.1 * maxPerimeterSurfaces)
        {
            CcPoint3d middlePoint = (firstFace.Centroid + secondFace.Centroid) / 2;

            // La normal es perpendicular al plano de la superficie
            CcVector3d mNormal;
            CcVector3d vector1 = firstFace.Centroid - middlePoint;
            CcVector3d vector2 = secondFace.Centroid - middlePoint;
            
            // When the centroids coincide, the faces move along the plane normal if it is set, and
            // along the centroid normal if not.
            if (vector1.EpsilonEquals(CcVector3d.Zero) || vector2.EpsilonEquals(CcVector3d.Zero))
            {
                mNormal = firstFace.Plane != CcPlane.Unset ? firstFace.Plane.Normal : firstFace.NormalAtCentroid;
                vector1 = mNormal;
                vector2 = -mNormal;
            }
            else
            {
                vector1.Unitize();
                vector2.Unitize();
            }

            Double translationFactor = 0.1 * maxPerimeterSurfaces / 10;
            vector1 *= translationFactor;
            vector2 *= translationFactor;

            firstFace.Translate(vector1);
            secondFace.Translate(vector2);
            
            // Marks the moved face breps as resolved again after the translation.
            firstFace.SurfaceBrep.SetResolved();
            secondFace.SurfaceBrep.SetResolved();
        }

        solidBrep.OuterBoundary = CcRuledSolid.CreateBoundariesBetweenTwoFaces(firstFace, secondFace, out _);

        if (solidBrep.OuterBoundary == null)
        {
            return null;
        }

        solidBrep.BoundingBox = CcBoundingBox.Union(firstFace.BoundingBox, secondFace.BoundingBox);
        solidBrep.Centroid = CcPoint3d.GetMidPoint(firstFace.Centroid, secondFace.Centroid);
        

        // Set ruled solid type
        solidBrep.SolidBrepType = CcSolidBrepType.Ruled;

        return solidBrep;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Uses the same averaged-normal rule as in the 2d interface.
    /// </summary>
    private CcVector3d GetNormal(CcSimpleCurve curveA, CcSimpleCurve curveB, Boolean curveBOrientation)
    {
        // Calculate direction
        CcVector3d directionAB = curveB.PointAtMid - curveA.PointAtMid;

        // Calculate normal vector 1 (ViewX=tangent curveA; ViewY=directionAB)
        CcPlane plane1 = CcPlane.CreateFromXY(CcPoint3d.Zero, curveA.TangentAtMid, directionAB);

        // Calculate normal vector 2 (ViewX=tangent curveB; ViewY=directionAB)
        CcPlane plane2 = CcPlane.CreateFromXY(CcPoint3d.Zero, curveBOrientation == true ? -curveB.TangentAtMid : curveB.TangentAtMid, directionAB);

        // Calculate normal
        return (plane1.ZAxis + plane2.ZAxis).ToUnitVector();
    }

    #endregion
}
