/*
 * Rectangular profile of DimX by DimY, centred on its local origin, that can be placed on a plane.
 * Both constructors store the sizes and mark the profile valid only when both are positive.
 * CreateSurface returns null for an invalid profile and otherwise builds through the base
 * CreatePolygonalSurface, while CreatePolygon supplies the outline.
 */
#pragma warning disable 1591

namespace CALMENO.GeometryLibrary
{
    public class CcRectangleProfile : CcParameterizedProfile
    {
        public CcRectangleProfile(CcProfileResultingType resultingType, double dimX, double dimY, string name = null)
            : base(resultingType, name)
        {
            DimX = dimX;
            DimY = dimY;

            // Non-positive sizes are still stored: (5, 0) keeps DimY 0 with IsValid false.
            IsValid = (dimX > 0.0 && dimY > 0.0);
        }

        public CcRectangleProfile(CcProfileResultingType resultingType, CcPlane position, double dimX, double dimY, string name = null)
            : base(resultingType, position, name)
        {
            DimX = dimX;
            DimY = dimY;

            IsValid = (dimX > 0.0 && dimY > 0.0);
        }

        public override CcProfileType ProfileType
        {
            get { return CcProfileType.Rectangle; }
        }

        public double DimX { get; protected set; }

        public double DimY { get; protected set; }

        internal override CcProfile CreateDerived(CcPlane plane, double scale)
        {
            CcPlane newPlane = GetDerivedPlane(plane);
            // For example, 4 x 2 at scale 0.5 gives 2 x 1; a scale of 0 yields zero sizes and so
            // an invalid derived profile.
            double newDimX = (DimX * scale);
            double newDimY = (DimY * scale);

            return new CcRectangleProfile(ResultingType, newPlane, newDimX, newDimY, Name);
        }

        public override CcSurface CreateSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;
            // An invalid profile returns null with errors left empty.
            if (!IsValid)
            {
                return null;
            }

            return CreatePolygonalSurface(ref tMatrix, out errors);
        }

        protected override CcPolygon CreatePolygon()
        {
            // Corners are listed counterclockwise in XY, starting at the origin.
            var rect = new CcPolygon(new CcPoint3d[] {new CcPoint3d(0.0, 0.0), 
                                                      new CcPoint3d(DimX, 0.0), 
                                                      new CcPoint3d(DimX, DimY), 
                                                      new CcPoint3d(0.0, DimY)}, false);
            // Shifting by minus half of each size centres the rectangle: 4 x 2 ends up with
            // corners (-2,-1), (2,-1), (2,1), (-2,1).
            var vec = new CcVector3d(-DimX / 2.0, -DimY / 2.0, 0);
            rect.Translate(ref vec);
            return rect;
        }
    }
}
