using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace CALMENO.GeometryLibrary;

[DebuggerDisplay("Interface 2d Id = {Id}, FirstCurve = {FirstGeometry.Id}, SecondCurve = {SecondGeometry.Id}")]
public class CcInterface2d : CcInterface
{
    #region Private constructors

    private CcInterface2d()
    {
    }

    /// <summary>
    /// After base(other), FirstGeometry and SecondGeometry are still unset here, so both null
    /// checks are false and the copy holds no curves.
    /// </summary>
    private CcInterface2d(CcInterface2d other)
        : base(other)
    {
        if (this.FirstGeometry != null)
        {
            this.FirstGeometry = (this.FirstGeometry as CcCurve).DuplicateCurve() as CcSimpleCurve;
            (this.FirstGeometry as CcSimpleCurve).ParentInterface = this;
        }

        if (this.SecondGeometry != null)
        {
            this.SecondGeometry = (this.SecondGeometry as CcCurve).DuplicateCurve() as CcSimpleCurve;
            (this.SecondGeometry as CcSimpleCurve).ParentInterface = this;
        }
    }

    #endregion

    #region Create

    /// <summary>
    /// Factory method that creates a new instance of the Interface 2d given two simple curves.
    /// </summary>
    /// <param name="firstCurve">The first simple curve.</param>
    /// <param name="secondCurve">The second simple curve.</param>
    /// <returns>Returns the newly created Interface 2d or null on error.</returns>
    public static CcInterface2d Create(CcSimpleCurve firstCurve, CcSimpleCurve secondCurve)
    {
        // Validate the input if message logging is active
        if (CcMessageLog.Active)
        {
            CcMessageLog.Init("Create");

            CcMessageLog.ValidateNotNull("firstCurve", firstCurve);
            CcMessageLog.ValidateOtherObject("firstCurve", firstCurve);
            CcMessageLog.ValidateNotNull("secondCurve", secondCurve);
            CcMessageLog.ValidateOtherObject("secondCurve", secondCurve);

            if (CcMessageLog.HasErrors)
            {
                return null;
            }
        }
        else if (firstCurve == null || firstCurve.IsValid == false || secondCurve == null || secondCurve.IsValid == false)
        {
            return null;
        }

        // Create the new instance
        CcInterface2d CcInterface = new CcInterface2d();

        // Set the new surface properties
        CcInterface.FirstGeometry = firstCurve;
        CcInterface.SecondGeometry = secondCurve;

        // The parent link is set before CreateGeometry. If validation then fails and null is
        // returned, the curves still point at the discarded interface.
        firstCurve.ParentInterface = CcInterface;
        secondCurve.ParentInterface = CcInterface;

        // Create geometry given general properties (kind of face)
        CcInterface.CreateGeometry();

        // Validate result if message logging is active
        if (CcInterface.IsValid == false)
        {
            return null;
        }

        // Return the newly created object
        return CcInterface;
    }

    /// <summary>
    /// Factory method that creates a new instance of the Interface 2d given one simple curve.
    /// </summary>
    /// <param name="curve">The simple curve.</param>
    /// <returns>Returns the newly created Interface 2d or null on error.</returns>
    public static CcInterface2d Create(CcSimpleCurve curve)
    {
        // Validate the input if message logging is active
        if (CcMessageLog.Active)
        {
            CcMessageLog.Init("Create");

            CcMessageLog.ValidateNotNull("curve", curve);
            CcMessageLog.ValidateOtherObject("curve", curve);

            if (CcMessageLog.HasErrors)
            {
                return null;
            }
        }
        else if (curve == null || curve.IsValid == false)
        {
            return null;
        }

        // Create the new instance
        CcInterface2d CcInterface = new CcInterface2d();

        // Set the new surface properties
        CcSimpleCurve firstCurve = curve;
        // With a single curve, the second boundary is a copy lying on the first. CreateBrep then
        // pushes the two apart so the surface is not degenerate.
        CcSimpleCurve secondCurve = firstCurve.DuplicateCurve() as CcSimpleCurve;

        CcInterface.FirstGeometry = firstCurve;
        CcInterface.SecondGeometry = secondCurve;

        firstCurve.ParentInterface = CcInterface;
        secondCurve.ParentInterface = CcInterface;

        // Create geometry given general properties (kind of face)
        CcInterface.CreateGeometry();

        // Validate result if message logging is active
        if (CcInterface.IsValid == false)
        {
            return null;
        }

        // Return the newly created object
        return CcInterface;
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Gets the solid representation (i.e, the surface brep) of the Interface 2d.
    /// </summary>
    public CcSurfaceBrep SurfaceBrep
    {
        get
        {
            return this.Brep as CcSurfaceBrep;
        }
    }

    /// <summary>
    /// Gets the BOData-Surface if Surface is meshed.
    /// </summary>
    public SurfaceBOData SurfaceBOData
    {
        get
        {
            return this.BOData as SurfaceBOData;
        }
        set
        {
            this.BOData = value;
        }
    }

    /// <summary>
    /// Gets the mesh representation of the Interface 2d Surface.
    /// </summary>
    public CcSurfaceMesh SurfaceMesh
    {
        get
        {
            return this.Mesh as CcSurfaceMesh;
        }
        set
        {
            this.Mesh = value;
        }
    }

    /// <summary>
    /// On top of the base checks, both boundaries must be simple curves.
    /// </summary>
    protected override Boolean GetIsValid()
    {
        // Validate base
        if (base.GetIsValid() == false)
        {
            return false;
        }

        // Validate properties
        if ((this.FirstGeometry is CcSimpleCurve) == false || (this.SecondGeometry is CcSimpleCurve) == false)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Gets the first curve of the Interface 2d.
    /// </summary>
    public CcSimpleCurve FirstCurve
    {
        get
        {
            return this.FirstGeometry as CcSimpleCurve;
        }
    }

    /// <summary>
    /// Gets the second curve of the Interface 2d.
    /// </summary>
    public CcSimpleCurve SecondCurve
    {
        get
        {
            return this.SecondGeometry as CcSimpleCurve;
        }
    }

    #endregion

    #region Public methods

    #region Generate

    /// <summary>
    /// Creates a new surface mesh representation of the Interface 2d.
    /// </summary>
    /// <param name="level">The level of the new surface's mesh.</param>
    /// <returns>Returns the newly created surface mesh.</returns>
    public CcSurfaceMesh CreateSurfaceMesh(CcSurfaceMeshLevel level)
    {
        return CreateSurfaceMesh(CcSettings.SmoothingQuality, level);
    }

    /// <summary>
    /// Creates a new surface mesh representation of the Interface 2d.
    /// </summary>
    /// <param name="smoothingQuality">The quality of the smoothing of the new surface's mesh.</param>
    /// <param name="level">The level of the new surface's mesh.</param>
    /// <returns>Returns the newly created surface mesh.</returns>
    public CcSurfaceMesh CreateSurfaceMesh(SmoothingQuality smoothingQuality, CcSurfaceMeshLevel level)
    {
        return CcSurfaceMeshCreator.CreateSurfaceMesh(this.SurfaceBrep, smoothingQuality, level);
    }

    #endregion

    /// <summary>
    /// Returns a duplicate of the Interface 2d.
    /// </summary>
    /// <returns>Returns the duplicated Interface 2d or null on error.</returns>
    public override CcInterface DuplicateInterface()
    {
        // Validate object by default in order to preserve object data integrity
        if (this.IsValid == false)
        {
            return null;
        }

        // Create the result
        return new CcInterface2d(this);
    }

    /// <summary>
    /// Gets the minimum box that bounds the Interface 2d.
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
    /// Returns a string that represents the Interface 2d.
    /// </summary>
    /// <returns>The string representing the Interface 2d in human readable form.</returns>
    public override string ToString()
    {
        // This throws if either curve is null, for example on a copy made by the copy constructor.
        return String.Format(CultureInfo.InvariantCulture, "Interface 2d ID={0} (first curve={1}, second curve={2})", this.Id, this.FirstCurve.Id, this.SecondCurve.Id);
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// The brep works on duplicates of both curves, so the offset below never moves the caller's
    /// curves.
    /// </summary>
    internal override CcBrep CreateBrep()
    {
        CcSurfaceBrep surfaceBrep = new CcSurfaceBrep(this);
        surfaceBrep.BoundingBox = CcBoundingBox.Union(this.FirstGeometry.BoundingBox, this.SecondGeometry.BoundingBox);
        // The area stays NaN unless both curves are lines and a polygon is built.
        surfaceBrep.Area       = Double.NaN;

        // Create internal edges
        CcSimpleCurve firstBasis = (this.FirstGeometry as CcCurve).DuplicateCurve() as CcSimpleCurve;
        CcSimpleCurve secondBasis = (this.SecondGeometry as CcCurve).DuplicateCurve() as CcSimpleCurve;

        Boolean sameOrientation = firstBasis.HasSameOrientationAs(secondBasis, out Double degreeAngle);
        
        // Normalize geometry directions to avoid condition where reciprocal vertices are in opposite position in brep
        // This is necessary to prevent brep to be twisted when exported as .igs or .step, and to prevent reconstruction
        // of topology from geometry to be broken.
        Double distanceTocurves = CcPoint3d.Distance(firstBasis.Centroid, secondBasis.Centroid);
        Double maxLengthCurves = Math.Max(firstBasis.Length, secondBasis.Length);

        // Curves closer than 10% of the longer length are pushed apart. Each moves by 5% of that
        // length. Example: lengths 10 and 8 with centroids 0.5 apart gives 0.5 < 1, so each curve
        // moves 0.5 and they end up 1.5 apart.
        if (distanceTocurves < 0.1 * maxLengthCurves)
        {
            CcPoint3d middlePoint = (firstBasis.Centroid + secondBasis.Centroid)/2;
            
            // Calcular el vector normal al plano formado por ambas curvas y rotar dicho vector 90 grados para obtener la dirección en la 
            // que hay que desplazar el brep ara evitar la situación indicada anteriormente
            CcVector3d vector1 = firstBasis.Centroid - middlePoint;
            CcVector3d vector2 = secondBasis.Centroid - middlePoint;

            // When the centroids coincide, there is no direction between them. The curves are
            // instead pushed in opposite directions along an axis of the plane normal to the first
            // curve's chord.
            if (vector1.EpsilonEquals(CcVector3d.Zero) || vector2.EpsilonEquals(CcVector3d.Zero))
            {
                CcPlane mPlane = CcPlane.CreateFromNormal(middlePoint, (firstBasis.VertexAtEnd.Location - firstBasis.VertexAtStart.Location).ToUnitVector());
                vector1 = mPlane.XAxis;
                vector2 = -mPlane.XAxis;
            }
            else
            {
                vector1.Unitize();
                vector2.Unitize();
            }

            vector1 *= (0.1 * maxLengthCurves) / 2;
            vector2 *= (0.1 * maxLengthCurves) / 2;

            firstBasis.Translate(vector1);
            secondBasis.Translate(vector2);

            surfaceBrep.BoundingBox = CcBoundingBox.Union(firstBasis.BoundingBox, secondBasis.BoundingBox);
        }

        // Edge loop order: first curve, then the end connector, then the second curve, then the
        // start connector. The orientations list and vertex order below must keep to this
        // sequence.
        surfaceBrep.OuterBoundary.Edges.Add(firstBasis);
        
        if (sameOrientation == true)
        {
            // When the curves run the same way, ends join ends. Otherwise the end of the first
            // curve joins the start of the second.
            surfaceBrep.OuterBoundary.Edges.Add(CcLineCurve.Create(firstBasis.VertexAtEnd, secondBasis.VertexAtEnd));
        }
        else
        {
            surfaceBrep.OuterBoundary.Edges.Add(CcLineCurve.Create(firstBasis.VertexAtEnd, secondBasis.VertexAtStart));
        }

        surfaceBrep.OuterBoundary.Edges.Add(secondBasis);
        
        if (sameOrientation == true)
        {
            surfaceBrep.OuterBoundary.Edges.Add(CcLineCurve.Create(firstBasis.VertexAtStart, secondBasis.VertexAtStart));
        }
        else
        {
            surfaceBrep.OuterBoundary.Edges.Add(CcLineCurve.Create(firstBasis.VertexAtStart, secondBasis.VertexAtEnd));
        }

        // Set vertices and edges orientation
        surfaceBrep.OuterBoundary.EdgesOrientations = new List<Boolean> { true, true, !sameOrientation, false };
        surfaceBrep.OuterBoundary.Vertices.Add(firstBasis.VertexAtStart);
        surfaceBrep.OuterBoundary.Vertices.Add(firstBasis.VertexAtEnd);

        if (sameOrientation == true)
        {
            surfaceBrep.OuterBoundary.Vertices.Add(secondBasis.VertexAtEnd);
            surfaceBrep.OuterBoundary.Vertices.Add(secondBasis.VertexAtStart);
        }
        else
        {
            surfaceBrep.OuterBoundary.Vertices.Add(secondBasis.VertexAtStart);
            surfaceBrep.OuterBoundary.Vertices.Add(secondBasis.VertexAtEnd);
        }

        // Calculate and set the brep centroid
        surfaceBrep.Centroid = CcPoint3d.GetMidPoint(firstBasis.PointAtMid, secondBasis.PointAtMid);

        // Define properties given geometry
        if (firstBasis.IsLine == true && secondBasis.IsLine == true)
        {
            CcPolygon polygon = new CcPolygon(surfaceBrep.OuterBoundary.Vertices, false);

            // A self-crossing quad, for example from curves that intersect, makes the polygon
            // invalid, and then no brep is produced.
            if (polygon.IsValid == false)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(this, "CreateBrep");
                    CcMessageLog.AddError("Polygon forming interface 2d is invalid.\nIt may be intersection of curves.");
                }

                return null;
            }

            CcPolygonProperties polygonProperties = polygon.GetProperties();

            surfaceBrep.Plane            = polygon.Plane;
            
            surfaceBrep.NormalAtCentroid = polygon.Normal;
            surfaceBrep.Centroid         = polygonProperties.InternalCentroid;
            surfaceBrep.Area             = polygon.Area;

            surfaceBrep.SurfaceBrepType  = CcSurfaceBrepType.Polygon;
        }
        else
        {
            surfaceBrep.SurfaceBrepType = CcSurfaceBrepType.Ruled02;
            surfaceBrep.NormalAtCentroid = this.GetNormal(firstBasis, secondBasis, surfaceBrep.OuterBoundary.EdgesOrientations[2]);
        }

        return surfaceBrep;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Averages the normals of two planes, each spanned by one curve's mid tangent and the line
    /// between the mid points. The tangent of curve B is negated when its orientation flag is true,
    /// so both tangents point the same way.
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
