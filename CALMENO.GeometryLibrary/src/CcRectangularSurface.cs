/*
 * Describes a rectangle DimU by DimV lying in BasePlane, with one corner at the plane origin. The
 * four public Create overloads check their inputs. When CcMessageLog is active it records the
 * errors; otherwise direct checks return null. All four then go through CreateSurface, which sets
 * the three defining values and calls CreateGeometry. CreateBrep derives four line edges from
 * BasePlane and the dimensions, so the rotate, translate and transform overrides move BasePlane
 * along with the geometry. CreateLCSs places up to five local coordinate systems, one at the
 * centroid and four inset from the corners.
 */
using System.Collections.Generic;

namespace CALMENO.GeometryLibrary
{
    public class CcRectangularSurface : CcSurface
    {
        #region Constructors & Factories

        /// <summary>
        /// Both constructors are private, so instances come only from the Create factories or
        /// DuplicateSurface.
        /// </summary>
        private CcRectangularSurface() : base(CcGlobals.NewFaceId()) { }

        private CcRectangularSurface(CcRectangularSurface other, bool copyHoles) :
            base(other, copyHoles)
        {
            // The base constructor copies the shared surface data; the plane and the two
            // dimensions that define the rectangle are copied here.
            BasePlane = other.BasePlane;
            DimU = other.DimU;
            DimV = other.DimV;
        }

        public static CcRectangularSurface Create(CcPlane plane, double dim)
        {
            // With logging active, every argument is checked and logged before HasErrors decides;
            // otherwise the first failed check returns null without a message.
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcSurfaceType.Rectangular, nameof(Create), null);
                CcMessageLog.ValidateCcPlane(nameof(plane), plane);
                CcMessageLog.ValidatePositiveDouble(nameof(dim), dim);

                if (CcMessageLog.HasErrors) return null;
            }
            else
            {
                if ((!plane.IsValid) ||
                    (!CcSettings.IsValidPositiveDouble(dim))
                   ) return null;
            }

            // A single dimension makes a square: dim is passed as both DimU and DimV.
            return CreateSurface(plane, dim, dim);
        }

        public static CcRectangularSurface Create(CcPoint3d origin, double dim)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcSurfaceType.Rectangular, nameof(Create), null);
                CcMessageLog.ValidateCcPoint3d(nameof(origin), origin);
                CcMessageLog.ValidatePositiveDouble(nameof(dim), dim);

                if (CcMessageLog.HasErrors) return null;
            }
            else
            {
                if ((!origin.IsValid) ||
                    (!CcSettings.IsValidPositiveDouble(dim))
                   ) return null;
            }

            // Without a plane, the rectangle lies in world XY moved to origin, so DimU runs along
            // world X and DimV along world Y.
            CcPlane plane = CcPlane.WorldXY;
            plane.Origin = origin;
            return CreateSurface(plane, dim, dim);
        }

        public static CcRectangularSurface Create(CcPlane plane, double dimU, double dimV)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcSurfaceType.Rectangular, nameof(Create), null);
                CcMessageLog.ValidateCcPlane(nameof(plane), plane);
                CcMessageLog.ValidatePositiveDouble(nameof(dimU), dimU);
                CcMessageLog.ValidatePositiveDouble(nameof(dimV), dimV);

                if (CcMessageLog.HasErrors) return null;
            }
            else
            {
                if ((!plane.IsValid) ||
                    (!CcSettings.IsValidPositiveDouble(dimU)) ||
                    (!CcSettings.IsValidPositiveDouble(dimV))
                   ) return null;
            }

            return CreateSurface(plane, dimU, dimV);
        }

        public static CcRectangularSurface Create(CcPoint3d origin, double dimU, double dimV)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcSurfaceType.Rectangular, nameof(Create), null);
                CcMessageLog.ValidateCcPoint3d(nameof(origin), origin);
                CcMessageLog.ValidatePositiveDouble(nameof(dimU), dimU);
                CcMessageLog.ValidatePositiveDouble(nameof(dimV), dimV);

                if (CcMessageLog.HasErrors) return null;
            }
            else
            {
                if ((!origin.IsValid) ||
                    (!CcSettings.IsValidPositiveDouble(dimU)) ||
                    (!CcSettings.IsValidPositiveDouble(dimV))
                   ) return null;
            }

            CcPlane plane = CcPlane.WorldXY;
            plane.Origin = origin;
            return CreateSurface(plane, dimU, dimV);
        }

        /// <summary>
        /// No validation happens here, so callers must check the plane and dimensions first.
        /// </summary>
        internal static CcRectangularSurface CreateSurface(CcPlane plane, double dimU, double dimV)
        {

            CcRectangularSurface surface = new CcRectangularSurface()
            {
                BasePlane = plane,
                DimU = dimU,
                DimV = dimV
            };

            surface.CreateGeometry();
            return surface;
        }

        #endregion

        #region Public Properties

        public CcPlane BasePlane { get; protected set; }
        public double DimU { get; protected set; }
        public double DimV { get; protected set; }

        public override CcSurfaceType SurfaceType => CcSurfaceType.Rectangular;

        public override T3dFaceType T3dFaceType => T3dFaceType.Patch;

        public override bool IsQuad => true;

        public override bool IsPlanarQuad => true;

        #endregion

        #region Methods

        internal override CcBrep CreateBrep()
        {
            // An invalid plane or a non-positive dimension gives no brep.
            if (!GetIsValid()) return null;
            // Corners in plane coordinates are (0,0), (U,0), (U,V), (0,V); with U=2, V=3 on
            // WorldXY moved to (1,1,0), p2 is (3,4,0).
            CcPoint p0 = new CcPoint(BasePlane.PointToWorld(new CcPoint3d(0.0f, 0.0f, 0.0f)));
            CcPoint p1 = new CcPoint(BasePlane.PointToWorld(new CcPoint3d(DimU, 0.0f, 0.0f)));
            CcPoint p2 = new CcPoint(BasePlane.PointToWorld(new CcPoint3d(DimU, DimV, 0.0f)));
            CcPoint p3 = new CcPoint(BasePlane.PointToWorld(new CcPoint3d(0.0f, DimV, 0.0f)));

            // The edges run p0→p1→p2→p3→p0, so each edge starts where the previous one ends and
            // the loop closes.
            CcLineCurve c0 = new CcLineCurve(p0, p1);
            CcLineCurve c1 = new CcLineCurve(p1, p2);
            CcLineCurve c2 = new CcLineCurve(p2, p3);
            CcLineCurve c3 = new CcLineCurve(p3, p0);

            CcSurfaceBrep brep = CcSurfaceCreator.CreateBrep(new CcSimpleCurve[] { c0, c1, c2, c3 });

            if (brep == null) return null;

            // Area is set straight from the dimensions, e.g. 2 × 3 = 6, replacing whatever
            // CreateBrep computed.
            brep.Area = DimU * DimV;
            // Links the brep back to this surface as its owner and parent.
            brep.Owner = this;

            brep.AddParent(this);
            return brep;
        }

        /// <summary>
        /// Reports success without changing anything, because CreateBrep already fills in the
        /// values the rectangle needs.
        /// </summary>
        public override bool UpdateBrep(CcBrep brep)
        {
            return true;
        }

        public override CcSurface DuplicateSurface(bool copyHoles)
        {
            if (!IsValid) return null;

            return new CcRectangularSurface(this, copyHoles);
        }

        protected override bool GetIsValid()
        {
            // Both dimensions must pass the positive-double check and the plane must be valid.
            return BasePlane.IsValid && CcSettings.IsValidPositiveDouble(DimU) &&
                CcSettings.IsValidPositiveDouble(DimV);
        }

        protected override void ValidateObject()
        {
        }

        protected override void RotateObject(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            base.RotateObject(angleRadians, rotationAxis, rotationCenter);

            // Rotate works on a local copy, which is written back through the setter only if the
            // rotation succeeds; on failure BasePlane keeps its old value.
            CcPlane basePlane = BasePlane;

            if (!basePlane.Rotate(angleRadians, rotationAxis, rotationCenter))
            {
                return;
            }

            BasePlane = basePlane;
        }

        protected override void TranslateObject(CcVector3d translationVector)
        {
            base.TranslateObject(translationVector);

            // Same pattern as rotation: the translated copy replaces BasePlane only on success.
            CcPlane basePlane = BasePlane;

            if (!basePlane.Translate(ref translationVector))
            {
                return;
            }

            BasePlane = basePlane;
        }

        protected override void TransformObject(ref CcTMatrix tMatrix)
        {
            // The geometry is transformed first, then the base plane with the same matrix.
            Transform(ref tMatrix);

            CcPlane basePlane = BasePlane;

            if (!basePlane.Transform(ref tMatrix))
            {
                return;
            }

            BasePlane = basePlane;
        }

        internal override void CreateLCSs(CcShell2dProperties shellProperties)
        {
            // Invalid shell properties clear LCSs, leaving no coordinate systems.
            if (!shellProperties.IsValid) { shellProperties.LCSs = null; return; }
            // c is the inset fraction: inset points sit at 10% and 90% of each side; with U=10,
            // V=4 they are (1,0.4), (9,0.4), (9,3.6) and (1,3.6).
            const double c = 0.9;

            // z axis orientation theta kanei shell distinction se upper kai lower shell
            CcOrthonormalXYZ lcs = CcOrthonormalXYZ.
                CreateFromZX(shellProperties.OrientationReversed ? -NormalAtCentroid : NormalAtCentroid,
                shellProperties.VectorV1);

            // If no orthonormal frame can be built from the normal and V1, LCSs is cleared.
            if (!lcs.IsValid) { shellProperties.LCSs = null; return; }

            CcPoint3d insetPoint1 = new CcPoint3d((1.0f - c) * DimU, (1.0f - c) * DimV, 0.0f);
            CcPoint3d insetPoint2 = new CcPoint3d(c * DimU, (1.0f - c) * DimV, 0.0f);
            CcPoint3d insetPoint3 = new CcPoint3d(c * DimU, c * DimV, 0.0f);
            CcPoint3d insetPoint4 = new CcPoint3d((1.0f - c) * DimU, c * DimV, 0.0f);

            // All five systems share the same axes and differ only in origin: the centroid, then
            // the four inset points in corner order p0, p1, p2, p3.
            CcCoordinateSystem xy0 = CcCoordinateSystem.Create(Centroid, lcs);
            CcCoordinateSystem xy1 = CcCoordinateSystem.Create(BasePlane.PointToWorld(insetPoint1), lcs);
            CcCoordinateSystem xy2 = CcCoordinateSystem.Create(BasePlane.PointToWorld(insetPoint2), lcs);
            CcCoordinateSystem xy3 = CcCoordinateSystem.Create(BasePlane.PointToWorld(insetPoint3), lcs);
            CcCoordinateSystem xy4 = CcCoordinateSystem.Create(BasePlane.PointToWorld(insetPoint4), lcs);

            // Capacity is five, but only valid systems are added, so the list can be shorter and
            // later entries then shift forward.
            shellProperties.LCSs = new List<CcCoordinateSystem>(5);

            if (xy0 != null && xy0.IsValid) shellProperties.LCSs.Add(xy0);
            if (xy1 != null && xy1.IsValid) shellProperties.LCSs.Add(xy1);
            if (xy2 != null && xy2.IsValid) shellProperties.LCSs.Add(xy2);
            if (xy3 != null && xy3.IsValid) shellProperties.LCSs.Add(xy3);
            if (xy4 != null && xy4.IsValid) shellProperties.LCSs.Add(xy4);
        }
        #endregion

        #region V1     

        internal override void ValidateVectorV1(CcShell2dProperties shellProperties)
        {
            // Same check as on planar surfaces: an invalid plane marks the shell properties
            // invalid before the planar V1 check.
            if (!Plane.IsValid)
            {
                shellProperties.IsValid = false;
                return;
            }

            ValidateVectorV1Planar(shellProperties);
        }

        #endregion
    }
}
