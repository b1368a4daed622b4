/*
 * Converts an IFC polygonal face set into a faceted boundary-representation solid, or into
 * separate surfaces when the solid fails and the settings allow it. Coordinates are transformed
 * once. Edges from every outer and inner loop are deduplicated regardless of direction and turned
 * into line curves over one shared list of point objects, so neighbouring faces reference the same
 * curve. Each face is then rebuilt from those curves, its holes are cut in, and the resulting
 * surface list goes to the solid creator. Geometry library errors raised between StartBatch and
 * EndBatch are read back with BatchErrorDetails for the log. Only a successful faceted solid is
 * stored in DataCenter and returned; every other path returns null, and the triangulated irregular
 * network importer only logs that the type is unsupported.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.RepresentationResource;

namespace AtenaStudio.Preprocessor.Ifc.Import {

    /// <summary>
    /// This class imports IFC elements that can be shared, such as
    /// shared or stand-alone solids, boundary representations and tessellations.
    /// </summary>
    public sealed partial class IfcSharedImporter : IfcMainImporter {

        /// <summary>
        /// Returns a solid only when the set is closed and the creator yields a faceted brep;
        /// tMatrix is applied to the coordinates here and is also passed to ImportSurfaces on the
        /// fallback paths.
        /// </summary>
        private GmSolid ImportIfcPolygonalFaceSet(IIfcPolygonalFaceSet solid, ref CcTMatrix tMatrix) {
            string errMsg = string.Format("IfcPolygonalFaceSet solid ID={0} cannot be imported.", solid.EntityLabel);
            // An open set can only end as surfaces, so it is rejected here when the setting
            // forbids them; a closed set continues regardless of the setting.
            if(!(bool)solid.Closed && !IfcImportSettings.CreateSurfacesInsteadOfInvalidSolids) {
                ActiveState.Log.Error(errMsg, "IfcPolygonalFaceSet is not closed and creating surfaces is not allowed");
                return null;
            }
            List<CcLineSegment> lsEdges = new List<CcLineSegment>();
            List<CcLineSegment> lsEdgesDistinct = new List<CcLineSegment>();
            List<CcLineCurve> lineCurves = new List<CcLineCurve>();
            CcPoint3d[] points = solid.Coordinates.ToCcPointList().ToArray();
            // Points are transformed once up front, so every later equality lookup compares
            // already transformed coordinates; the identity check only skips needless work.
            if(!tMatrix.IsIdentity)
                points = points.TransformPoints(ref tMatrix).ToArray();
            // ccPoints keeps the order of points, so when two coordinates coincide, the lookup
            // further down returns the CcPoint with the lower index.
            List<CcPoint> ccPoints = points.ToCcPoints().ToList();

            foreach(IIfcIndexedPolygonalFace face in solid.Faces) {
                List<int> points_idx = new List<int>();
                foreach(IfcPositiveInteger pointIdx in face.CoordIndex) {
                    points_idx.Add((int)pointIdx);
                }
                // IFC indices are 1-based, hence the minus one. For CoordIndex (1,2,3) this loop
                // adds points[0]-points[1] and points[1]-points[2], and the next lines close the
                // loop with points[2]-points[0].
                for(int i = 1; i < points_idx.Count; i++) {
                    CcLineSegment ls = new CcLineSegment(points[points_idx[i - 1] - 1], points[points_idx[i] - 1]);
                    lsEdges.Add(ls);
                }
                CcLineSegment last = new CcLineSegment(points[points_idx.Last() - 1], points[points_idx.First() - 1]);
                lsEdges.Add(last);

                // Inner loops feed the same edge list, so hole edges also get curves in the shared
                // lookup list used by the second pass.
                if(face is IIfcIndexedPolygonalFaceWithVoids) {
                    foreach(var innerFaceLoop in (face as IIfcIndexedPolygonalFaceWithVoids).InnerCoordIndices) {
                        points_idx = new List<int>();
                        foreach(IfcPositiveInteger pointIdx in innerFaceLoop) {
                            points_idx.Add((int)pointIdx);
                        }
                        for(int i = 1; i < points_idx.Count; i++) {
                            CcLineSegment ls = new CcLineSegment(points[points_idx[i - 1] - 1], points[points_idx[i] - 1]);
                            lsEdges.Add(ls);
                        }
                        last = new CcLineSegment(points[points_idx.Last() - 1], points[points_idx.First() - 1]);
                        lsEdges.Add(last);
                    }
                }
            }

            // An edge is kept only when no stored edge has the same endpoints in either direction.
            // If face (1,2,3) stored points[1]-points[2], face (3,2,4) yields points[2]-points[1],
            // which is dropped, so both faces later share one curve. The scan is quadratic in the
            // edge count.
            foreach(var ls in lsEdges) {
                var firstSame = lsEdgesDistinct.Where(e => e.StartPoint == ls.StartPoint && e.EndPoint == ls.EndPoint);
                if(!firstSame?.Any() ?? true) {
                    var secondSame = lsEdgesDistinct.Where(e => e.StartPoint == ls.EndPoint && e.EndPoint == ls.StartPoint);
                    if(!secondSame?.Any() ?? true)
                        lsEdgesDistinct.Add(ls);
                }
            }

            // Both endpoints are looked up in the single ccPoints list, so curves meeting at a
            // vertex share the same CcPoint object instead of each holding its own.
            foreach(var ls in lsEdgesDistinct) {
                var startPp = ccPoints.Where(v => v.Location == ls.StartPoint).FirstOrDefault();
                var endPp = ccPoints.Where(v => v.Location == ls.EndPoint).FirstOrDefault();

                lineCurves.Add(CcLineCurve.Create(startPp, endPp));
            }

            List<CcSurface> surfaces = new List<CcSurface>();

            // The second pass walks the indices exactly as the first did, but now looks up the
            // shared curve for each point pair in either direction; a pair with no matching curve
            // is simply left out of faceEdges.
            foreach(IIfcIndexedPolygonalFace face in solid.Faces) {
                List<CcLineCurve> faceEdges = new List<CcLineCurve>();
                List<int> points_idx = new List<int>();
                foreach(IfcPositiveInteger pointIdx in face.CoordIndex) {
                    points_idx.Add((int)pointIdx);
                }
                for(int i = 1; i < points_idx.Count; i++) {
                    var p1 = points[points_idx[i - 1] - 1];
                    var p2 = points[points_idx[i] - 1];
                    var curve = lineCurves.Where(e => e.PointAtStart == p1 && e.PointAtEnd == p2 || e.PointAtStart == p2 && e.PointAtEnd == p1).FirstOrDefault();
                    if(curve != null)
                        faceEdges.Add(curve);
                }
                var pLast = points[points_idx.Last() - 1];
                var pFirst = points[points_idx.First() - 1];
                var lastCrv = lineCurves.Where(e => e.PointAtStart == pLast && e.PointAtEnd == pFirst || e.PointAtStart == pFirst && e.PointAtEnd == pLast).FirstOrDefault();

                if(lastCrv != null)
                    faceEdges.Add(lastCrv);

                // Surface
                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                // The batch collects library errors raised during creation, so BatchErrorDetails
                // can append them to the log message if the surface is null.
                CcSurface tempSurface = CcSurfaceCreator.Create(faceEdges);
                CcMessageLog.EndBatch();

                // A face whose surface cannot be built is logged and left out of surfaces, and its
                // holes are skipped; for a closed set, the solid creator then receives one face
                // fewer.
                if(tempSurface != null) {
                    surfaces.Add(tempSurface as CcPolygonalSurface);
                } else {
                    ActiveState.Log.Error(errMsg, "Cannot create surface from IfcPolygonalFace edges" + "\nGL ERROR: " + CcMessageLog.BatchErrorDetails());
                    continue;
                }

                // Hole
                if(face is IIfcIndexedPolygonalFaceWithVoids) {
                    // Each inner loop becomes its own surface, which is then cut out of
                    // tempSurface; surfaces holds that same object when it is a
                    // CcPolygonalSurface, so a successful hole changes the listed face in place.
                    foreach(IItemSet<IfcPositiveInteger> innerFaceLoop in (face as IIfcIndexedPolygonalFaceWithVoids).InnerCoordIndices) {
                        List<CcLineCurve> faceHoleEdges = new List<CcLineCurve>();
                        points_idx = new List<int>();
                        foreach(IfcPositiveInteger pointIdx in innerFaceLoop) {
                            points_idx.Add((int)pointIdx);
                        }
                        for(int i = 1; i < points_idx.Count; i++) {
                            var p1 = points[points_idx[i - 1] - 1];
                            var p2 = points[points_idx[i] - 1];
                            var curve = lineCurves.Where(e => e.PointAtStart == p1 && e.PointAtEnd == p2 || e.PointAtStart == p2 && e.PointAtEnd == p1).FirstOrDefault();
                            if(curve != null)
                                faceHoleEdges.Add(curve);
                        }
                        var pLastHole = points[points_idx.Last() - 1];
                        var pFirstHole = points[points_idx.First() - 1];
                        var lastHoleCrv = lineCurves.Where(e => e.PointAtStart == pLastHole && e.PointAtEnd == pFirstHole || e.PointAtStart == pFirstHole && e.PointAtEnd == pLastHole).FirstOrDefault();

                        if(lastHoleCrv != null)
                            faceHoleEdges.Add(lastHoleCrv);

                        CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                        CcSurface holeSurface = CcSurfaceCreator.Create(faceHoleEdges);
                        CcMessageLog.EndBatch();

                        if(holeSurface == null) {
                            string details = CcMessageLog.BatchErrorDetails();
                            ActiveState.Log.Error(errMsg, "Cannot create hole from IfcPolygonalFaceWithVoids" + "\nGL ERROR: " + details);
                            Debugger.Break();
                            // break stops only the remaining inner loops of this face; the face
                            // stays in surfaces with whatever holes were added before.
                            break;
                        } else {                                                    
                            // The copy is taken before each hole attempt, for the failure branch
                            // below.
                            CcSurface originalTempSurface = tempSurface.DuplicateSurface(true);
                            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                            // Add hole into surface
                            bool res = tempSurface.AddHoleSurfaceAndUpdateMesh(holeSurface, CcSurfaceMeshLevel.All);
                            CcMessageLog.EndBatch();
                            
                            if(!res) {
                                // A failed AddHoleSurfaceAndUpdateMesh leaves the face as it was, so the
                                // list keeps it with the edges it shares with its neighbours; only the
                                // local variable takes the copy.
                                tempSurface = originalTempSurface;
                                string details = CcMessageLog.BatchErrorDetails();
                                ActiveState.Log.Error(errMsg, "Cannot add hole to surface" + "\nGL ERROR: " + details);
                                Debugger.Break();
                            }
                        }
                    }
                }
            }

            // Only a closed set is turned into a polyhedron; an open set reaches this point only
            // when surfaces are allowed, and goes straight to the fallback below.
            if((bool)solid.Closed) {
                // Create polyhedron
                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                CcSolid tempSolid = CcSolidCreator.CreateSolid(surfaces);
                CcMessageLog.EndBatch();

                if(tempSolid == null) {
                    ActiveState.Log.Error(errMsg, String.Format("Import of IfcPolygonalFaceSet solid ID={0} failed.\nGL ERROR: {1}", solid.EntityLabel, CcMessageLog.BatchErrorDetails()));

                    // try if surfaces are ok
                    if(IfcImportSettings.CreateSurfacesInsteadOfInvalidSolids) {
                        ActiveState.Log.Information(String.Format("Trying to create surfaces of IfcPolygonalFaceSet solid ID={0}.", solid.EntityLabel));
                        // The same surfaces, including any holes that were added, are imported on
                        // their own, yet the method still returns null.
                        ImportSurfaces(surfaces, ref tMatrix);
                    }

                    return null;
                } else {
                    // Only a faceted brep result is wrapped, tagged with the IFC entity label and
                    // stored in DataCenter. Any other solid type signals a debugger break and
                    // falls through to the surface fallback after the if block.
                    switch(tempSolid) {
                        case CcFacetedBrepSolid _:
                            GmFacetedBrepSolid importedSolid = new GmFacetedBrepSolid(tempSolid as CcFacetedBrepSolid);

                            importedSolid.ImportedId = solid.EntityLabel;
                            DataCenter.Instance.GmSolids.Add(importedSolid);

                            return importedSolid;
                        default:
                            Debugger.Break();
                            break;
                    }
                }
            }

            // Reached by an open set, or by a closed set whose solid had an unhandled type; when
            // allowed, both end as surfaces, and the method returns null.
            if(IfcImportSettings.CreateSurfacesInsteadOfInvalidSolids) {
                ActiveState.Log.Information(String.Format("Trying to create surfaces of IfcPolygonalFaceSet solid ID={0}.", solid.EntityLabel));
                ImportSurfaces(surfaces, ref tMatrix);
            }
            return null;
        }

        /// <summary>
        /// Logs that the type is unsupported and returns null for every input; neither item nor
        /// tMatrix is read.
        /// </summary>
        private GmSolid ImportIfcTriangulatedIrregularNetwork(IIfcTriangulatedIrregularNetwork item, ref CcTMatrix tMatrix) {
            ActiveState.Log.Error("IfcTriangulatedIrregularNetwork objects are not supported yet.");
            return null;
        }
    }
}
