/*
 * Decides whether a solid is shell-shaped and derives its shell data. IsShell accepts hexa solids
 * by line count and hollow solids by matching hole counts. For any other solid it requires exactly
 * two non-quad faces (ignoring those connected to holes) with near-parallel normals and matching
 * boundaries, which GetShortLines checks. The two ExploreShell3d overloads order those two faces,
 * using either a given top surface or a V3 vector, and return the connecting lines. CreateLCSs
 * caches the IsShell verdict in the topology status, then builds coordinate systems midway between
 * those of the two faces.
 */
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    public static class CcShellTopologyExplorer
    {
        /// <summary>
        /// The order matters: a null brep fails first, a hexa solid is judged only by IsHexaShell,
        /// and a hollow solid passes before any face checks.
        /// </summary>
        public static bool IsShell(CcSolid solid)
        {
            if (solid.SolidBrep == null)
            {
                return false;
            }
            if (solid.IsHexa)
            {
                return IsHexaShell(solid);
            }
            if (IsHollowShell(solid))
                return true;
            var nonQuads = solid.SolidBrep.GetAllSurfacesExceptConnectedToHoles()
                                          .Where(s => !s.IsQuad)
                                          .ToList();

            // Exactly two non-quad faces are taken as the two shell sides; for example, a solid
            // made only of quads gives 0 and fails.
            if (nonQuads.Count != 2)
                return false;

            if (!nonQuads[0].Plane.IsValid || !nonQuads[1].Plane.IsValid)
                return false;

            // Deg30 / 2 is π/12, about 0.2618 radians, and it is used as the angular tolerance
            // below.
            const double degrees15 = CcAngle.Deg30 / 2;
            // Only a result equal to CcDirection.Identical passes; any other value returned by
            // IsParallelTo rejects the solid.
            var v1 = nonQuads[0].Plane.Normal;

            // This compares the normals of the two faces, which must be parallel within 15 degrees.
            if (v1.IsParallelTo(nonQuads[1].Plane.Normal, degrees15) != (int)CcDirection.Identical)
                return false;

            // Only a non-null result matters here; the list of lines is discarded.
            var result = GetShortLines(solid, nonQuads);

            return result != null;
        }

        /// <summary>
        /// Returns null as soon as the two faces' boundaries differ in count, share a curve, or
        /// differ in curve type at the same index. Otherwise it gathers every outer-boundary curve
        /// of the quad faces that belongs to neither face.
        /// </summary>
        private static List<CcLineCurve> GetShortLines(CcSolid solid, List<CcSurface> nonQuads)
        {
            var curves1 = nonQuads[0].SurfaceBrep.GetAllCurves(CcBoundaryType.All).ToList();
            var curves2 = nonQuads[1].SurfaceBrep.GetAllCurves(CcBoundaryType.All).ToList();

            if (curves1.Count != curves2.Count)
                return null;
            if (curves1.Intersect(curves2).Count() != 0)
                return null;

            // Types are compared index by index, so both curve lists must enumerate their edges in
            // corresponding order.
            for (var i = 0; i < curves1.Count; ++i)
            {
                if (curves1[i].CurveType != curves2[i].CurveType)
                    return null;
            }
            var quadsSurfaces = solid.SolidBrep.GetAllSurfacesExceptConnectedToHoles().Where(s => s.IsQuad).ToList();

            var shortLines = new List<CcLineCurve>();

            foreach (var quad in quadsSurfaces)
            {
                var allCurves = quad.SurfaceBrep.GetAllCurves(CcBoundaryType.OuterBoundary);
                foreach (var curve in allCurves)
                {
                    if (curves1.Contains(curve) || curves2.Contains(curve))
                        continue;

                    // Any connecting curve that is not a line rejects the whole solid instead of
                    // being skipped.
                    if (curve.CurveType != CcCurveType.Line)
                        return null;
                    shortLines.Add((curve as CcLineCurve));
                }
            }

            // Each connecting edge is collected once from each of its two quads. Example: a slab
            // with 4-edge faces has 4 side quads × 2 connecting edges = 8, which equals 4 curves ×
            // 2.
            if (shortLines.Count != (curves1.Count(e => e.Length > 0) * 2))
                return null;

            return shortLines;
        }

        /// <summary>
        /// Returns true only for a hexa solid with at least 4 line curves on its outer boundary;
        /// any non-hexa solid returns false.
        /// </summary>
        public static bool IsHexaShell(CcSolid solid)
        {
            if (solid.IsHexa)
            {
                if (solid.SolidBrep.GetAllCurves(CcBoundaryType.OuterBoundary).OfType<CcLineCurve>().Count() < 4)
                    return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs exactly two outer faces with holes, equal hole-surface counts and equal hole-curve
        /// counts; hole geometry is not compared. SolidBrep must be non-null.
        /// </summary>
        public static bool IsHollowShell(CcSolid solid)
        {
            var r = solid.SolidBrep.GetAllSurfaces(CcBoundaryType.OuterBoundary).Where(s => s.HasHoleSurfaces).ToList();
            if (r.Count() > 2 || r.Count() <= 1) 
                return false;
            var surface1 = r[0].HoleSurfaces.ToList();
            var surface2 = r[1].HoleSurfaces.ToList();
            if (surface1.Count != surface2.Count)
                return false;
            var curves1 = r[0].SurfaceBrep.GetAllCurves(CcBoundaryType.Holes);
            var curves2 = r[1].SurfaceBrep.GetAllCurves(CcBoundaryType.Holes);
            if (curves1.Count() != curves2.Count()) 
                return false;
            return true;
        }

        public static bool ExploreShell3d(CcSolid solid, CcVector3d v1, CcSurface topSurface, out CcSurface[] orderedSurfaces, out List<CcLineCurve> shortLines)
        {
            // Both outputs are nulled first, so every false return leaves them null.
            orderedSurfaces = null;
            shortLines = null;

            var nonQuads = solid.SolidBrep.GetAllSurfacesExceptConnectedToHoles().Where(s => !s.IsQuad).ToList();
            if (nonQuads.Count != 2)
                return false;

            // If the given top surface is not one of the two faces, an error naming both ids is
            // logged. This overload never calls IsShell.
            if (!nonQuads.Contains(topSurface))
            {
                CcMessageLog.AddError(
                    $"Solid id={solid.Id}: Surface id={topSurface.Id} cannot be top surface of shell 3D, " +
                    $"because it isn't one of the the largest surfaces or/and cannot be extruded in T3d to opposite surface.");
                return false;
            }

            // This is the sum of the two plane normals, and a result of 0 from IsParallelTo is
            // required for it against v1.
            var cross = nonQuads[0].Plane.Normal + nonQuads[1].Plane.Normal;
            if (cross.IsParallelTo(v1, CcSettings.AngleTolerance) != 0)
            {
                return false;
            }
            // The top surface is put first and the other face second. shortLines can still be null
            // when GetShortLines rejects the boundaries, even though true is returned.
            var secondTopSurface = ReferenceEquals(nonQuads[0], topSurface) ? nonQuads[1] : nonQuads[0];

            orderedSurfaces = new[] { topSurface, secondTopSurface };

            shortLines = GetShortLines(solid, nonQuads);
            return true;
        }

        public static bool ExploreShell3d(CcSolid solid, CcVector3d v1, CcVector3d v3, out CcSurface[] orderedSurfaces, 
                                          out List<CcLineCurve> shortLines)
        {
            orderedSurfaces = null;
            shortLines = null;
            
            // check if it is a well defined shell
            if (!IsShell(solid))
                return false;

            var nonQuads = solid.SolidBrep.GetAllSurfacesExceptConnectedToHoles().Where(s => !s.IsQuad).ToList();

            if (nonQuads.Count != 2)
                return false;

            // v1 must be perpendicular the sum of 2 normals, in other case v1 can't be extruder vector
            var cross = nonQuads[0].Plane.Normal + nonQuads[1].Plane.Normal;
            if (cross.IsParallelTo(v1, CcSettings.AngleTolerance) != 0)
                return false;

            // v3 must not be perpendicular to the sum of normals, in other case v3 can't be extruder vector
            if (cross.IsPerpendicularTo(v3, CcSettings.AngleTolerance))
                return false;

            // The faces keep their enumeration order; v3 only gates acceptance and does not choose
            // which face comes first.
            orderedSurfaces = nonQuads.ToArray();

            shortLines = GetShortLines(solid, nonQuads);
            return true;
        }

        /// <summary>
        /// This method should be invoked, if the global coordinate system of a solid of a 2D nature 
        /// was NOT set to its points by the user/client program, i.e., CcShell.CurrentCoordinateSystem is not set.
        /// </summary>
        public static void CreateLCSs(CcSolid solid, CcShell3dProperties shellProperties)
        {
            // An Invalid status skips all work, a NotTested status runs IsShell once and stores
            // the verdict, and a Valid status skips the test.
            if (shellProperties.SolidTopologyStatus == CcSolidTopologyStatus.Invalid)
                return;
            if (shellProperties.SolidTopologyStatus == CcSolidTopologyStatus.NotTested)
            {
                if (!IsShell(solid))
                {
                    shellProperties.SolidTopologyStatus = CcSolidTopologyStatus.Invalid;
                    return;
                }
                shellProperties.SolidTopologyStatus = CcSolidTopologyStatus.Valid;
            }
                
            var nonQuads = solid.SolidBrep.GetAllSurfacesExceptConnectedToHoles().Where(s => !s.IsQuad).ToList();
            if (nonQuads.Count != 2)
                return;
            var normal = nonQuads[0].NormalAtCentroid + nonQuads[1].NormalAtCentroid;
            double angle = double.NaN;
            if (shellProperties.TopSurface != null)
            {
                var index = solid.SolidBrep.OuterBoundary.Faces.IndexOf(shellProperties.TopSurface);
                // The top face's entry in FacesOrientations decides the sign: true keeps its
                // centroid normal and false negates it.
                var reversed = solid.SolidBrep.OuterBoundary.FacesOrientations[index];
                var v = shellProperties.TopSurface.NormalAtCentroid;
                v = reversed ? v : -v;
                angle = CcVector3d.Angle(normal, v);
            }
            else if (shellProperties.VectorV3 != CcVector3d.Unset)
                angle = CcVector3d.Angle(normal, shellProperties.VectorV3);

            // Angle is still NaN when neither a top surface nor a set VectorV3 is available, and
            // any NaN marks the properties invalid.
            if (double.IsNaN(angle))
            {
                shellProperties.IsValid = false;
                return;
            }

            // Flips the summed normal so it lies within 90° of the reference; for example, an
            // angle of 2.5 rad is above π/2, so the normal is negated.
            if (angle > CcAngle.Deg90)
                normal = -normal;

            // The summed normal becomes Z, VectorV1 sets the X direction, and every resulting
            // system shares this orientation.
            var cs = CcOrthonormalXYZ.CreateFromZX(normal, shellProperties.VectorV1);

            // Temporary 2D properties, one per face, are used only to receive each face's
            // coordinate systems.
            var sp1 = new CcShell2dProperties();
            sp1.VectorV1 = shellProperties.VectorV1;
            sp1.IsValid = true;
            var sp2 = new CcShell2dProperties();
            sp2.VectorV1 = shellProperties.VectorV1;
            sp2.IsValid = true;

            nonQuads[0].CreateLCSs(sp1);
            nonQuads[1].CreateLCSs(sp2);

            // If either face produced none, the shell's existing LCSs are left untouched.
            if (sp1.LCSs == null || sp2.LCSs == null)
                return;

            shellProperties.LCSs = new List<CcCoordinateSystem>();
            // Pairs the systems by index over sp1's count, so sp2 must hold at least as many
            // entries.
            for (var i = 0; i < sp1.LCSs.Count; i++)
            {
                // Half of each origin summed gives the midpoint; for example, origins at z=0 and
                // z=0.2 give z=0.1.
                var origin = (sp1.LCSs[i].Origin / 2) + (sp2.LCSs[i].Origin / 2);
                shellProperties.LCSs.Add(CcCoordinateSystem.Create(origin, cs));
            }
        }
    }
}
