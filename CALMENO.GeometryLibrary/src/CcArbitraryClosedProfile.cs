/*
 * Builds a closed planar profile from either a point polygon or a chain of simple curves, both of
 * which must lie at Z = 0. The Create overloads check the input, turn the boundary so its normal
 * points to +Z, and store exactly one of OuterPoints or OuterCurves. IsValid and IsPolygonal
 * depend on which of the two is set. The compound-curve overload detaches the curve from its end
 * vertices and passes its segments to the curve-list overload. CreateSurface applies a transform
 * and builds either a polygonal surface or a planar surface, returning batched log errors in the
 * errors string.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace CALMENO.GeometryLibrary
{
    public class CcArbitraryClosedProfile : CcProfile
    {
        #region Variables

        /// <summary>
        /// Set only by the curve-list Create overload: true when every curve reported IsValid at
        /// that moment. Assigning OuterCurves later does not update it.
        /// </summary>
        protected bool OuterCurvesAreValid;

        #endregion

        #region Constructors
        public CcArbitraryClosedProfile(CcProfileResultingType resultingType, string name = null) : 
            base(resultingType, name)
        {
        }

        #endregion

        #region Create

        /// <summary>
        /// A null input gives null. Any other input gives a profile, even if CreateOuterPolygon
        /// rejects the points; OuterPoints is then null and IsValid is false.
        /// </summary>
        public static CcArbitraryClosedProfile Create(CcProfileResultingType resultingType, IEnumerable<CcPoint3d> outerPoints, string name = null)
        {
            if (outerPoints == null)
            {
                System.Diagnostics.Debugger.Break();
                return null;
            }

            var profile = new CcArbitraryClosedProfile (resultingType, name);

            profile.OuterPoints = CreateOuterPolygon(outerPoints);

            return profile;
        }

        /// <summary>
        /// Returns null when the curves are not all at Z = 0 or do not form a valid surface, so a
        /// non-null result always carries a boundary that closed into a surface.
        /// </summary>
        public static CcArbitraryClosedProfile Create(CcProfileResultingType resultingType, IEnumerable<CcSimpleCurve> outerCurves, string name = null)
        {
            if (outerCurves == null)
            {
                System.Diagnostics.Debugger.Break();
                return null;
            }

            var curves = CreateBoundaryCurves(outerCurves);

            if (curves != null)
            {
                var profile = new CcArbitraryClosedProfile (resultingType, name);

                profile.OuterCurves = curves;

                // Check all outer curves are valid
                var outCurves = curves.Where(c => !c.IsValid);
                // Where is lazy, so Any runs the validity test over the stored list here, stopping
                // at the first invalid curve.
                profile.OuterCurvesAreValid = !outCurves.Any();

                return profile;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Dispatches on the runtime type of the curve. A single CcSimpleCurve and any other curve
        /// kind are refused with null.
        /// </summary>
        public static CcArbitraryClosedProfile Create(CcProfileResultingType resultingType, CcCurve outerCurve, string name = null)
        {
            if (outerCurve == null)
            {
                System.Diagnostics.Debugger.Break();
                return null;
            }

            if (outerCurve is CcSimpleCurve)
            {
                System.Diagnostics.Debugger.Break();
                return null;
            }

            if (outerCurve is CcPolylineCurve)
            {
                var plCurve = outerCurve as CcPolylineCurve;
                return CcArbitraryClosedProfile.Create(resultingType, plCurve.Polyline, name: name);
            }
            else if (outerCurve is CcCompoundCurve)
            {
                var cmCurve = outerCurve as CcCompoundCurve;

                if (cmCurve == null)
                {
                    System.Diagnostics.Debugger.Break();
                    return null;
                }

                // Detaches the compound curve from its start vertex, and from its end vertex only
                // if that is a different object, so a vertex shared by both ends is not detached
                // twice. The caller's curve is changed by this call.
                cmCurve.VertexAtStart.RemoveParent(cmCurve);
                if (cmCurve.VertexAtStart != cmCurve.VertexAtEnd)
                {
                    cmCurve.VertexAtEnd.RemoveParent(cmCurve);
                }

                return CcArbitraryClosedProfile.Create(resultingType, cmCurve.SegmentCurves, name: name);
            }
            else
            {
                System.Diagnostics.Debugger.Break();
                return null;
            }
        }
        #endregion

        #region Properties
        public override CcProfileType ProfileType => CcProfileType.ArbitraryClosed;

        /// <summary>
        /// False when neither boundary is set. IsValid is false in that case too, so CreateSurface
        /// returns before it would take the planar path.
        /// </summary>
        public override bool IsPolygonal => OuterCurves == null && OuterPoints != null;

        public CcPolygon OuterPoints { get; set; }
        public List<CcSimpleCurve> OuterCurves { get; set; }

        /// <summary>
        /// Valid means exactly one representation is present and passed its check. Having both set,
        /// or neither, is invalid.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                if (OuterPoints != null && OuterPoints.IsValid && OuterCurves == null)
                {
                    // All is good
                    return true;
                }
                else if (OuterPoints == null && OuterCurves != null && OuterCurvesAreValid)
                {
                    // All is good
                    return true;
                }
                else
                {
                    // Either the outer profile is invalid or (OuterPoints != null && OuterCurves != null)
                    return false;
                }
            }
        }
        #endregion

        #region Creations
        /// <summary>
        /// Rejects input with any Z other than 0, culls duplicate points, and needs at least three
        /// that remain. The polygon must be valid and its normal must equal +Z or -Z. A -Z polygon
        /// is reversed, so a returned polygon always has its normal pointing up.
        /// </summary>
        protected static CcPolygon CreateOuterPolygon(IEnumerable<CcPoint3d> points)
        {
            // The comparison has no tolerance: a single point with Z = 1e-12 rejects the whole
            // input.
            var withNonZeroZ = points.Where(p => p.Z != 0.0);
            if (withNonZeroZ.Any())
            {
                System.Diagnostics.Debugger.Break();
                return null;
            }

            var pts = CcPoint3d.CullDuplicates(points);

            // Counted after culling, so repeated points do not count toward the three.
            if (pts.Count() < 3)
            {
                System.Diagnostics.Debugger.Break();
                return null;
            }

            var polygon = new CcPolygon(pts);

            if (!polygon.IsValid)
            {
                return null;
            }

            // Any other normal means the points do not lie in the XY plane as a face, and null is
            // returned below.
            if (polygon.Normal == CcVector3d.ZAxis || polygon.Normal == -CcVector3d.ZAxis)
            {
                if (polygon.Normal == -CcVector3d.ZAxis)
                {
                    polygon.Reverse();
                }

                return polygon;
            }

            System.Diagnostics.Debugger.Break();
            return null;
        }

        /// <summary>
        /// Checks the start, mid and end points for Z = 0. It then builds a temporary surface to
        /// prove that the curves bound a valid region, reading only errors from the log. It returns
        /// a new list that holds the same curve objects, or null if any check fails.
        /// </summary>
        protected static List<CcSimpleCurve> CreateBoundaryCurves(IEnumerable<CcSimpleCurve> curves)
        {
            var withNonZeroZ = curves.Where(c => !(c.PointAtStart.Z == 0 &&
                                                   c.PointAtEnd.Z == 0 &&
                                                   c.PointAtMid.Z == 0));
            
            if (withNonZeroZ.Any())
            {
                System.Diagnostics.Debugger.Break();
                return null;
            }

            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            var surface = CcSurfaceCreator.Create(curves);
            CcMessageLog.EndBatch();

            if (surface != null && surface.IsValid)
            {
                // Make sure the notmal is pointing up
                if (surface.Plane.ZAxis == -CcVector3d.ZAxis)
                {
                    // When the surface normal points down, the first edge of its outer boundary is
                    // reversed so the boundary faces +Z.
                    surface.SurfaceBrep.OuterBoundary.Edges[0].Reverse();
                }

                // Remove closed curves from this surface
                foreach (var c in curves)
                {
                    // Detaches every curve from the temporary surface so that the surface does not
                    // stay recorded as their parent.
                    c.RemoveParent(surface);
                }

                return curves.ToList();
            }

            return null;
        }
        #endregion

        /// <summary>
        /// The copy holds the outer boundary scaled about the local origin and placed on the
        /// derived plane; an invalid profile gives null.
        /// </summary>
        internal override CcProfile CreateDerived(CcPlane plane, double scale)
        {
            if (!IsValid)
                return null;
            CcPlane newPlane = GetDerivedPlane(plane);
            // Multiplies a scale matrix by the derived plane's placement matrix, which moves local
            // profile coordinates onto newPlane.
            var tMatrix = CcTMatrix.CreateScale(scale) * CcTMatrix.CreateOrthonormalFromXY(newPlane.Origin, newPlane.XAxis, newPlane.YAxis);
            if (IsPolygonal)
            {
                // Works on a duplicate so this profile's boundary is untouched. Create then
                // repeats the Z = 0 and orientation checks on the transformed copy.
                var points = OuterPoints.Duplicate();
                points.Transform(ref tMatrix);
                return Create(ResultingType, points, Name);
            }
            var curves = OuterCurves.Select(c => (CcSimpleCurve)c.DuplicateCurve()).ToList();
            foreach (var c in curves)
                c.Transform(ref tMatrix);
            return Create(ResultingType, curves, Name);
        }

        #region Methods - Mesh

        /// <summary>
        /// Converts the placement to a matrix and defers to the matrix overload, which repeats the
        /// validity check.
        /// </summary>
        public override CcSurface CreateSurface(CcLocalPlacement placement, out string errors)
        {
            errors = string.Empty;

            if (!IsValid)
            {
                return null;
            }

            var tMatrix = placement.ToTMatrix();

            return CreateSurface(ref tMatrix, out errors);
        }
        /// <summary>
        /// The points path runs when OuterPoints alone is set, and the curves path otherwise.
        /// </summary>
        public override CcSurface CreateSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;

            if (!IsValid)
            {
                return null;
            }

            if (IsPolygonal == true)
            {
                return CreatePolygonalSurface(ref tMatrix, out errors);
            }
            else
            {
                return CreatePlanarSurface(ref tMatrix, out errors);
            }
        }

        /// <summary>
        /// Moves a polygon built from OuterPoints and the world XY plane by the same matrix. The
        /// moved plane is stored as ProfilePlane, so the surface records where the profile now
        /// lies. An identity matrix skips the transform, and a pure translation takes the cheaper
        /// Translate path.
        /// </summary>
        protected CcSurface CreatePolygonalSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;

            var plane = CcPlane.WorldXY;

            var polygon = new CcPolygon(OuterPoints);

            // Only proceed with transform if there is anything to do
            if (tMatrix != CcTMatrix.Identity)
            {
                // Translation (easier to compute) and other transformations
                if (tMatrix.IsPureTranslation)
                {
                    CcVector3d moveVector = tMatrix.TranslationVector;

                    polygon.Translate(ref moveVector);

                    plane.Translate(ref moveVector);
                }
                else
                {
                    polygon.Transform(ref tMatrix);

                    plane.Transform(ref tMatrix);
                }
            }

            // Log batching is limited to errors around the build; on failure, BatchErrorDetails is
            // read after EndBatch and appended to errors after a newline.
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);

            var polSurf = CcPolygonalSurface.Create(polygon);

            CcMessageLog.EndBatch();

            if (polSurf == null)
            {
                var details = CcMessageLog.BatchErrorDetails();
                errors += System.Environment.NewLine + details;
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
                return null;
            }

            polSurf.ProfilePlane = plane;

            return polSurf;
        }

        /// <summary>
        /// Rebuilds the surface from OuterCurves on every call and only then transforms it, unlike
        /// the polygonal path, which transforms the points before building. A failure returns null
        /// with the batched log errors.
        /// </summary>
        protected CcSurface CreatePlanarSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;

            // Use the second surface creation method
            var plane = CcPlane.WorldXY;

            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            var surface = CcSurfaceCreator.Create(OuterCurves);
            CcMessageLog.EndBatch();

            if (surface == null)
            {
                var details = CcMessageLog.BatchErrorDetails();
                errors += System.Environment.NewLine + details;
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
                return null;
            }

            // Only proceed with transform if there is anything to do
            if (tMatrix != CcTMatrix.Identity)
            {
                // Translation (easier to compute) and other transformations
                if (tMatrix.IsPureTranslation)
                {
                    CcVector3d moveVector = tMatrix.TranslationVector;

                    surface.Translate(moveVector);

                    plane.Translate(ref moveVector);
                }
                else
                {
                    surface.Transform(ref tMatrix);

                    plane.Transform(ref tMatrix);
                }
            }

            surface.ProfilePlane = plane;

            return surface;
        }

        #endregion
    }
}
