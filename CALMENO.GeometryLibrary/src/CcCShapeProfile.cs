/*
 * Describes a lipped C-shaped section by depth, width, uniform wall thickness, girth (the lip
 * length measured along the depth) and an optional inner corner radius, and turns these into
 * outline geometry centred on the origin. CreatePolygon gives a straight-edged outline.
 * CreateVertices, CreateArcsMidpoints and CreateCurves together describe the filleted outline, and
 * CreateCurves reads the other two arrays by fixed index, so the three must change together. All
 * geometry is recomputed from the properties on each call, and CreateDerived makes a scaled,
 * repositioned copy.
 */
using System.Collections.Generic;

namespace CALMENO.GeometryLibrary {
  public sealed class CcCShapeProfile : CcParameterizedProfile {
    /// <summary>
    /// Overloads without a fillet radius leave InternalFilletRadius at its default of 0, so the
    /// profile reports itself as polygonal.
    /// </summary>
    public CcCShapeProfile(CcProfileResultingType resultingType, double depth, double width, double wallThickness, double girth, string name = null) : base(resultingType, name) {
      Depth = depth;
      Width = width;
      WallThickness = wallThickness;
      Girth = girth;
    }

    public CcCShapeProfile(CcProfileResultingType resultingType, double depth, double width, double wallThickness, double girth, double internalFilletRadius, string name = null)
      : base(resultingType, name) {
      Depth = depth;
      Width = width;
      WallThickness = wallThickness;
      Girth = girth;
      InternalFilletRadius = internalFilletRadius;
    }

    public CcCShapeProfile(CcProfileResultingType resultingType, CcPlane position, double depth, double width, double wallThickness, double girth, string name = null) : base(resultingType, position, name) {
      Depth = depth;
      Width = width;
      WallThickness = wallThickness;
      Girth = girth;
    }

    public CcCShapeProfile(CcProfileResultingType resultingType, CcPlane position, double depth, double width, double wallThickness, double girth, double internalFilletRadius, string name = null)
      : base(resultingType, position, name) {
      Depth = depth;
      Width = width;
      WallThickness = wallThickness;
      Girth = girth;
      InternalFilletRadius = internalFilletRadius;
    }

    public override CcProfileType ProfileType { get { return CcProfileType.CShape; } }

    /// <summary>
    /// Gets the depth of the section.
    /// </summary>
    public double Depth { get; private set; }

    /// <summary>
    /// Gets the total width of the section.
    /// </summary>
    public double Width { get; private set; }

    /// <summary>
    /// Gets the uniform thickness of the material that makes up the section.
    /// </summary>
    public double WallThickness { get; private set; }

    /// <summary>
    /// Gets the girth of the section.
    /// </summary>
    public double Girth { get; set; } = 0;

    /// <summary>
    /// Gets the radius of the radial blend at the knee of the section, between the horizontal limb and the web.
    /// </summary>
    public double InternalFilletRadius { get; set; } = 0;

    /// <summary>
    /// Gets the radius of the radial blend at the toe of the section.
    /// </summary>
    public double ExternalFilletRadius { get { return InternalFilletRadius + WallThickness; } }

    /// <summary>
    /// Only the internal radius is tested. With it at 0, ExternalFilletRadius still equals
    /// WallThickness, so the arc-based vertices keep outer arcs while CreatePolygon has sharp
    /// corners.
    /// </summary>
    public override bool IsPolygonal { get { return InternalFilletRadius == 0; } }

    public override bool IsValid {
      get {
        // 2 * Girth < Depth keeps a gap between the upper and lower lips; for example, Depth 100
        // and Girth 15 leave 70. The fillet radius may be zero but must stay below Girth.
        return Depth > 0 &&
               Width > 0 &&
               WallThickness > 0 &&
               WallThickness < Depth &&
               WallThickness < Width &&
               2 * Girth < Depth &&
               InternalFilletRadius >= 0 &&
               InternalFilletRadius < Girth;
      }
    }

    /// <summary>
    /// Every length is multiplied by the same factor, so for a positive scale each inequality in
    /// IsValid still holds; for example, scale 2 turns Width 50 and Girth 15 into 100 and 30.
    /// ResultingType and Name are carried over unchanged.
    /// </summary>
    internal override CcProfile CreateDerived(CcPlane plane, double scale) {
      CcPlane newPosition = GetDerivedPlane(plane);
      double width = Width * scale;
      double depth = Depth * scale;
      double thickness = WallThickness * scale;
      double girth = Girth * scale;
      double internalFilletRadius = InternalFilletRadius * scale;
      return new CcCShapeProfile(ResultingType, newPosition, depth, width, thickness, girth, internalFilletRadius, Name);
    }

    /// <summary>
    /// The outline is traced in a frame with its origin at the bottom-left. It starts at the lower
    /// lip tip, goes down the outer face, round the back and along the top to the upper lip, then
    /// returns along the inner face to the lower lip. For example, Width 50 and Girth 15 put the
    /// first point at (50, 15).
    /// </summary>
    protected override CcPolygon CreatePolygon() {
      // bottom-left
      CcPolygon polygon =
        new CcPolygon(new[] {
          new CcPoint3d(Width, Girth),
          new CcPoint3d(Width, 0),
          new CcPoint3d(0, 0),
          new CcPoint3d(0, Depth),
          new CcPoint3d(Width, Depth),
          new CcPoint3d(Width, Depth - Girth),
          new CcPoint3d(Width - WallThickness, Depth - Girth),
          new CcPoint3d(Width - WallThickness, Depth - WallThickness),
          new CcPoint3d(WallThickness, Depth - WallThickness),
          new CcPoint3d(WallThickness, WallThickness),
          new CcPoint3d(Width - WallThickness, WallThickness),
          new CcPoint3d(Width - WallThickness, Girth)}, false);

      // Shifting by half the width and half the depth centres the section on the origin, matching
      // the centred coordinates used by CreateVertices; for example, (50, 15) with Depth 100
      // becomes (25, -35).
      CcVector3d vecBask = new CcVector3d(-Width / 2, -Depth / 2, 0);
      polygon.Translate(ref vecBask);

      return polygon;
    }

    /// <summary>
    /// Returns the 20 points where lines and arcs meet, in the same travel direction as the
    /// polygon, using half-width and half-depth. Indices 1–8 bound the outer arcs, 11–18 bound the
    /// inner arcs, and 0, 9, 10 and 19 are the lip corners.
    /// </summary>
    protected override CcPoint3d[] CreateVertices() {
      double width = Width / 2;
      double heigth = Depth / 2;
      return new[] {
        new CcPoint3d(width,  -heigth + Girth), // bottom-right
        new CcPoint3d(width, -heigth + ExternalFilletRadius),    // bottom - right
        new CcPoint3d(width - ExternalFilletRadius, -heigth), // bottom-right
        new CcPoint3d(-width + ExternalFilletRadius, -heigth), // bottom-left
        new CcPoint3d(-width, -heigth + ExternalFilletRadius),    // bottom-left
        new CcPoint3d(-width, heigth - ExternalFilletRadius),    // top-left
        new CcPoint3d(-width + ExternalFilletRadius, heigth), // top-left
        new CcPoint3d(width - ExternalFilletRadius, heigth), // top-right
        new CcPoint3d(width, heigth - ExternalFilletRadius),    // top-right
        new CcPoint3d(width, heigth - Girth), // top-right
        new CcPoint3d(width - WallThickness, heigth - Girth), //-- top-right

        new CcPoint3d(width - WallThickness, heigth - WallThickness - InternalFilletRadius),    //-- top-right
        new CcPoint3d(width - WallThickness - InternalFilletRadius, heigth - WallThickness), //-- top-right
        new CcPoint3d(-width + WallThickness + InternalFilletRadius, heigth - WallThickness), //-- top-left
        new CcPoint3d(-width + WallThickness, heigth - WallThickness - InternalFilletRadius),    //-- top-left
        new CcPoint3d(-width + WallThickness, -heigth + WallThickness + InternalFilletRadius),    //-- bottom-left
        new CcPoint3d(-width + WallThickness + InternalFilletRadius, -heigth + WallThickness), //-- bottom-left
        new CcPoint3d(width - WallThickness - InternalFilletRadius, -heigth + WallThickness), //-- bottom-right
        new CcPoint3d(width - WallThickness, -heigth + +WallThickness + InternalFilletRadius),    //-- bottom-right
        new CcPoint3d(width - WallThickness, -heigth + Girth), // bottom-right
      };
    }

    /// <summary>
    /// The four exteriorMidPoints are really the arc centres shared by each inner and outer arc,
    /// because the outer radius equals the inner radius plus WallThickness. For example, the
    /// bottom-right inner arc from (w - t - Ri, -h + t) to (w - t, -h + t + Ri) is centred at (w -
    /// Re, -h + Re).
    /// </summary>
    protected override CcPoint3d[] CreateArcsMidpoints() {
      double width = Width / 2;
      double heigth = Depth / 2;

      CcPoint3d[] exteriorMidPoints = {
        new CcPoint3d(width - ExternalFilletRadius, -heigth + ExternalFilletRadius),    //-- bottom-rigth
        new CcPoint3d(-width + ExternalFilletRadius, -heigth + ExternalFilletRadius),    //-- bottom-left
        new CcPoint3d(-width + ExternalFilletRadius, heigth - ExternalFilletRadius),    //-- top-left
        new CcPoint3d(width - ExternalFilletRadius, heigth - ExternalFilletRadius),  // top-right
      };
      // These are radius-length offsets at 45 degrees. Adding one to a centre, with signs chosen
      // per corner, lands on the middle of that arc; for example, Ri 3 gives about (2.121, 2.121).
      CcPoint3d iperPointMidPoint = new CcPoint3d(InternalFilletRadius, 0);
      iperPointMidPoint.Rotate(System.Math.PI / 4, CcVector3d.ZAxis, CcPoint3d.Zero);
      CcPoint3d externalPointMidPoint = new CcPoint3d(ExternalFilletRadius, 0);
      externalPointMidPoint.Rotate(System.Math.PI / 4, CcVector3d.ZAxis, CcPoint3d.Zero);


      // Entries 0–3 are inner midpoints and 4–7 outer midpoints, each group ordered bottom-right,
      // bottom-left, top-left, top-right.
      return new[] {
        //// interior
        exteriorMidPoints[0] + new CcPoint3d(iperPointMidPoint.X ,-iperPointMidPoint.Y), //-- bottom-rigth
        exteriorMidPoints[1] + new CcPoint3d(-iperPointMidPoint.X , -iperPointMidPoint.Y), //-- bottom-left
        exteriorMidPoints[2] + new CcPoint3d(-iperPointMidPoint.X , iperPointMidPoint.Y), //-- top-left
        exteriorMidPoints[3] + new CcPoint3d(iperPointMidPoint.X , iperPointMidPoint.Y), //-- top-right
        //// exterior
        exteriorMidPoints[0] + new CcPoint3d(externalPointMidPoint.X ,-externalPointMidPoint.Y),  //-- bottom-rigth
        exteriorMidPoints[1] + new CcPoint3d(-externalPointMidPoint.X , -externalPointMidPoint.Y), //-- bottom-left
        exteriorMidPoints[2] + new CcPoint3d(-externalPointMidPoint.X , externalPointMidPoint.Y),  //-- top-left
        exteriorMidPoints[3] + new CcPoint3d(externalPointMidPoint.X , externalPointMidPoint.Y),  //-- top-right
      };
    }

    /// <summary>
    /// Forms a closed loop of 12 lines and 8 arcs, with the last line running from vertex 19 back
    /// to vertex 0. Outer arcs use midpoints 4–7 in order, but the inner face is walked the
    /// opposite way, so the inner arcs use midpoints 3, 2, 1, 0.
    /// </summary>
    protected override List<CcSimpleCurve> CreateCurves(CcPoint[] vertices, CcPoint3d[] mPoints) {
      return new List<CcSimpleCurve> {
        new CcLineCurve(vertices[0],    vertices[1]),
        CcCircularArcCurve.Create(vertices[1], mPoints[4], vertices[2]),
        new CcLineCurve(vertices[2], vertices[3]),
        CcCircularArcCurve.Create(vertices[3], mPoints[5], vertices[4]),
        new CcLineCurve(vertices[4], vertices[5]),
        CcCircularArcCurve.Create(vertices[5], mPoints[6], vertices[6]),
        new CcLineCurve(vertices[6], vertices[7]),
        CcCircularArcCurve.Create(vertices[7], mPoints[7], vertices[8]),
        new CcLineCurve(vertices[8], vertices[9]),
        new CcLineCurve(vertices[9], vertices[10]),
        new CcLineCurve(vertices[10], vertices[11]),
        CcCircularArcCurve.Create(vertices[11], mPoints[3], vertices[12]),
        new CcLineCurve(vertices[12], vertices[13]),
        CcCircularArcCurve.Create(vertices[13], mPoints[2], vertices[14]),
        new CcLineCurve(vertices[14], vertices[15]),
        CcCircularArcCurve.Create(vertices[15], mPoints[1], vertices[16]),
        new CcLineCurve(vertices[16], vertices[17]),
        CcCircularArcCurve.Create(vertices[17], mPoints[0], vertices[18]),
        new CcLineCurve(vertices[18], vertices[19]),
        new CcLineCurve(vertices[19], vertices[0]),
      };
    }
  }
}
