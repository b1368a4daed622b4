/*
 * Turns IFC surface-model geometry, given either as face-based or as shell-based models, into
 * faceted B-rep solids. Each IFC face is first converted to a polygonal surface, and its vertices
 * and edge segments are pooled across all faces. The pooled vertices and edges are then
 * deduplicated into one shared point object per location and one line curve per edge, whichever
 * direction the edge was listed in. Every face is rebuilt from these shared curves, so
 * neighbouring faces reference the same edge objects, and the rebuilt faces are handed to the
 * solid creator. A resulting faceted solid is placed with the given matrix, registered in the
 * global solid collection and returned. On failure the methods log the error, optionally import
 * the rebuilt faces as loose surfaces, and return null.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AtenaStudio.Preprocessor.Ifc.Import;
using AtenaStudio.Preprocessor.Commands;
using CALMENO.GeometryLibrary;
using Xbim.Common.Geometry;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc.Extensions;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.ExternalReferenceResource;
using System.Diagnostics;
using AtenaStudio.Preprocessor.Common;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    public sealed partial class IfcSharedImporter : IfcMainImporter
    {
        /// <summary>
        /// Returns the registered solid, or null when a face is invalid or no faceted B-rep solid
        /// can be formed; tMatrix is the placement applied to the finished solid.
        /// </summary>
        private GmSolid ImportIfcFaceBasedSurfaceModel(IIfcFaceBasedSurfaceModel solid, ref CcTMatrix tMatrix)
        {
            // Shared headline for every error logged by this method; the detail text differs per
            // failure.
            var message = string.Format(@"IfcFaceBasedSurfaceModel solid ID={0} cannot be imported.", solid.EntityLabel);
            // [1] Construieste suprafetele plane ale solidului.
            List<CcPolygonalSurface> polygonalSurfaces = new();
            // Receives the faces rebuilt from shared curves, which are the ones actually passed to
            // the solid creator or the surface fallback.
            List<CcPolygonalSurface> outerPolygonalSurfaces = new();
            List<CcPolygonalSurface> holePolygonalSurfaces = new();
            // The set collapses vertices that several faces list at the same location, relying on
            // CcPoint3d equality, so each corner becomes a single point later.
            HashSet<CcPoint3d> points3d = new();
            // Colectam in lista si toate punctele suprafetelor, pentru a constuii punctele solidului.
            List<CcLineSegment> lineSegments = new();
            List<CcLineSegment> transformedLineSegments = new();
            List<CcLineCurve> curves = new();
            //Lista cu segmentele de linie geometrice ale solidului
            //Vom pastra doar segmentele distincte si neredundante, memorand in dictionarul lineSegmentsInverted și direcția inversă
            foreach (IIfcConnectedFaceSet item in solid.FbsmFaces)
            {
                //Un IfcFaceBasedSurfaceModel solid poate avea mai multe IfcConnectedFaceSet
                //In documentatie este mentiuna ca ar trebui sa fie doar unul, similar cu IfcFacetedBrep
                foreach (IIfcFace face in item.CfsFaces)
                {
                    // Face conversion yields the source polygon, its outer curves and any hole
                    // surfaces; these are only used as lookup keys for the shared curves built
                    // below.
                    var polygonalSurface = ConvertIfcFace(face);
                    // A single invalid face aborts the whole model here, with no surface fallback,
                    // unlike the shell-based import which skips the face and continues.
                    if (!polygonalSurface.IsValid)
                    {
                        ActiveState.Log.Error(message, string.Format(@"Import of IfcFaceBasedSurfaceModel ID={0} failed, because the conversion of the IfcFace ID={1} is not valid.",
                            solid.EntityLabel, face.EntityLabel));
                        return null;
                    }
                    else
                    {
                        polygonalSurfaces.Add(polygonalSurface);
                        foreach (var vertex in polygonalSurface.Polygon)
                            points3d.Add(vertex);
                        // Edges of every face are pooled so that edges shared by two faces can be
                        // reduced to one curve below.
                        lineSegments.AddRange(polygonalSurface.Polygon.GetSegments());
                        // Colectam si suprafetele plane ale contururilor interioare
                        if (polygonalSurface.HasHoleSurfaces)
                        {
                            foreach (var holeSurface in polygonalSurface.HoleSurfaces)
                            {
                                if (holeSurface is CcPolygonalSurface)
                                {
                                    var pSurface = holeSurface as CcPolygonalSurface;
                                    if (pSurface == null)
                                    {
                                        Debugger.Break();
                                    }
                                    // Hole vertices and edges go into the same pools, so the hole
                                    // loops can later find shared curves exactly like outer loops.
                                    foreach (var vertex in pSurface.Polygon)
                                        points3d.Add(vertex);
                                    lineSegments.AddRange(pSurface.Polygon.GetSegments());
                                }
                                else
                                {
                                    Debugger.Break();
                                }
                            }
                        }
                    }

                }
            }

            //Construim lista de puncte corespunzatoare listei de puncte 3d
            var points = new Dictionary<CcPoint3d, CcPoint>();
            // One CcPoint per distinct location; for a cube, 6 faces of 4 vertices give 24 entries
            // that collapse to 8 points.
            foreach (var point in points3d)
            {
                CcPoint newPoint = CcPoint.Create(point);
                points[point] = newPoint;
            }

            //Eliminam segmentele redundante (cele care au aceleasi puncte, insa in directie inversa)
            var invertedLinesegments = new Dictionary<(CcPoint3d, CcPoint3d), bool>();
            // Both orientations of each accepted segment are stored, so when the neighbouring face
            // lists the same edge in the opposite direction it is recognised and skipped; the
            // first orientation seen wins. A cube's 24 face segments reduce to 12 edges this way.
            foreach (var segment in lineSegments)
            {
                if (!invertedLinesegments.ContainsKey((segment.StartPoint, segment.EndPoint)) &&
                    !invertedLinesegments.ContainsKey((segment.EndPoint, segment.StartPoint)))
                {
                    // The boolean only marks which orientation was kept and is not read
                    // afterwards; only the key lookups matter.
                    invertedLinesegments[(segment.StartPoint, segment.EndPoint)] = true;
                    invertedLinesegments[(segment.EndPoint, segment.StartPoint)] = false;
                    transformedLineSegments.Add(segment);
                }
            }

            //Construim lista de curbe liniare corespunzatoare listei de segmente de dreapta
            var curveDictionary = new Dictionary<(CcPoint3d, CcPoint3d), CcLineCurve>();
            foreach (var segment in transformedLineSegments)
            {
                // Both endpoints are found because every segment endpoint was added to points3d
                // above; the curve is built on the shared point objects, not on new copies.
                if (points.TryGetValue(segment.StartPoint, out var startVertex) && points.TryGetValue(segment.EndPoint, out var endVertex))
                {
                    CcLineCurve lineCurve = CcLineCurve.Create(startVertex, endVertex);
                    if (lineCurve != null)
                    {
                        curves.Add(lineCurve);
                        // Keyed by the curve's own direction; lookups below try both key orders to
                        // find it from either face.
                        curveDictionary[(lineCurve.PointAtStart, lineCurve.PointAtEnd)] = lineCurve;
                    }
                }
            }

            //Pentru fiecare suprafata plana, construim explicit suprafata, utilizand curbele convertite anterior
            foreach (var polySurface in polygonalSurfaces)
            {
                var surface3DCurveLoop = new List<CcLineCurve>();
                foreach (var segment in polySurface.OuterCurves)
                {
                    // The first lookup matches a face edge running the same way as the stored
                    // curve, the second matches the edge of the adjacent face running backwards.
                    // An edge found in neither order is left out, which leaves the loop open for
                    // surface creation.
                    if (curveDictionary.TryGetValue((segment.PointAtStart, segment.PointAtEnd), out var curve))
                    {
                        surface3DCurveLoop.Add(curve);
                    }
                    else if (curveDictionary.TryGetValue((segment.PointAtEnd, segment.PointAtStart), out var curveReversed))
                    {
                        surface3DCurveLoop.Add(curveReversed);
                    }
                }
                // The batch collects errors from the geometry library so that BatchErrorDetails
                // can report them in the log right after the call.
                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                CcSurface surface = CcSurfaceCreator.Create(surface3DCurveLoop);
                CcMessageLog.EndBatch();
                // A face that cannot be rebuilt is only logged; it is left out of the solid, so
                // the solid creator may fail afterwards.
                if (surface == null)
                {
                    ActiveState.Log.Error(message, "Cannot create surface from edges\nGL ERROR: " + CcMessageLog.BatchErrorDetails());
                }
                else if (surface is CcPolygonalSurface)
                {
                    // The rebuilt surface is added before holes are attached because the same
                    // object is updated in place by the hole additions below.
                    outerPolygonalSurfaces.Add(surface as CcPolygonalSurface);
                    // Pentru suprafetele solidului cu contururi interioare,
                    // adaugam contururile interioare pe suprafetele corespunzatoare.
                    if (polySurface.HasHoleSurfaces)
                    {
                        // Construieste lista de suprafete plane interioare
                        List<CcPolygonalSurface> holeSurfaces = new();
                        foreach (var holeSurface in polySurface.HoleSurfaces)
                        {
                            List<CcLineCurve> surface3DCurveLoopHoles = new();
                            if (holeSurface is CcPolygonalSurface)
                            {
                                foreach (var segment in (holeSurface as CcPolygonalSurface).OuterCurves)
                                {
                                    // Linear search of all curves, accepting either direction, so
                                    // the hole edge reuses the curve its neighbouring faces
                                    // already share.
                                    var curve = curves.Where(e => (e.PointAtStart == segment.PointAtStart && e.PointAtEnd == segment.PointAtEnd)
                                                                || (e.PointAtStart == segment.PointAtEnd && e.PointAtEnd == segment.PointAtStart)).FirstOrDefault();
                                    if (curve != null)
                                    {
                                        surface3DCurveLoopHoles.Add(curve);
                                        // La nivel de rapresentare prin bucla de muchii in structura GM,
                                        // directiile curbelor trebuiesc conforme cu directiia suprafetei contur exterior.
                                    }
                                }

                                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                                // Each hole loop is turned into its own surface so it can be
                                // attached to the outer face.
                                CcSurface holeSurface3D = CcSurfaceCreator.Create(surface3DCurveLoopHoles);
                                CcMessageLog.EndBatch();
                                // Failed hole surfaces are logged and skipped; the outer face is
                                // still kept, just without that hole.
                                if (holeSurface3D == null)
                                {
                                    ActiveState.Log.Error(message, "Cannot create hole from edges\nGL ERROR: " + CcMessageLog.BatchErrorDetails());
                                }
                                else if (holeSurface3D is CcPolygonalSurface)
                                {
                                    holeSurfaces.Add(holeSurface3D as CcPolygonalSurface);
                                }
                                else
                                {
                                    Debugger.Break();
                                }
                            }
                            else
                            {
                                Debugger.Break();
                            }
                        }
                        // Se incearca integrarea suprafetelor plane cu contururi interioare
                        if (holeSurfaces.Any())
                        {
                            // One batch covers all hole additions on this face, so the error check
                            // after the loop reports any of them.
                            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                            foreach (var holeSurface in holeSurfaces)
                            {
                                // Holes are added one at a time; on the first failure the face
                                // ends up with no holes at all rather than a partial set.
                                if (!surface.AddHoleSurfaceAndUpdateMesh(holeSurface, CcSurfaceMeshLevel.All))
                                {
                                    //In cazul in care integrarea nu reuseste, renuntam complet la noua suprafata plana cu contururi interioare
                                    // The holes added before this one are taken out of the surface itself; a copy
                                    // would not share its edges with the neighbouring faces, so the solid could not close.
                                    foreach (var added in holeSurfaces.TakeWhile(h => h != holeSurface))
                                        surface.RemoveHoleSurfaceAndUpdateMesh(added, CcSurfaceMeshLevel.All);
                                    // Remaining holes are not tried once one has failed.
                                    break;
                                }
                            }
                            CcMessageLog.EndBatch();
                            // Errors from any hole attempt on this face, including those rolled
                            // back above, are logged while the face itself stays in the list.
                            if (CcMessageLog.BatchHasErrors)
                            {
                                var error = CcMessageLog.BatchErrorDetails();
                                ActiveState.Log.Error(message, "Cannot add hole(s) to surface\nGL ERROR: " + error);
                                Debugger.Break();
                            }
                        }
                    }
                }
                else
                {
                    Debugger.Break();
                }
            }

            //Eliminam suprafetele ramase ca duplicate
            if (outerPolygonalSurfaces.Any())
            {
                foreach (var outerSurface in holePolygonalSurfaces)
                {
                    var outerVertices = outerSurface.SurfaceBrep.OuterBoundary.Vertices;
                    for (int v = 0; v < outerPolygonalSurfaces.Count; v++)
                    {
                        var compareVertices = outerPolygonalSurfaces[v].SurfaceBrep.OuterBoundary.Vertices;
                        if (outerVertices.Count() == compareVertices.Count() &&
                            outerVertices.Intersect(compareVertices).Count() == compareVertices.Count())
                        {
                            outerPolygonalSurfaces.RemoveAt(v);
                            break;
                        }
                    }
                }
            }

            // Construieste solidul plecand de la lista de suprafete
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            // The solid creator receives only the rebuilt faces; because they share curve and
            // point objects along their common edges, the faces can be joined into a closed shell.
            CcSolid solidGeometry = CcSolidCreator.CreateSolid(outerPolygonalSurfaces);
            CcMessageLog.EndBatch();
            // Any result other than a faceted B-rep solid, including null, is treated as failure
            // and falls through to the logging below.
            if (solidGeometry is CcFacetedBrepSolid)
            {
                // Identity placement needs no work; a pure translation takes the cheaper translate
                // path, and any other matrix is applied as a full transform.
                if (!tMatrix.IsIdentity)
                {
                    if (tMatrix.IsPureTranslation)
                    {
                        var tV = tMatrix.TranslationVector;
                        solidGeometry.Translate(tV);
                    }
                    else
                    {
                        solidGeometry.Transform(ref tMatrix);
                    }
                }
                // ImportedId keeps the IFC entity label so the created solid can be traced back to
                // its source entity.
                var gmSolid = new GmFacetedBrepSolid(solidGeometry as CcFacetedBrepSolid) { ImportedId = solid.EntityLabel };
                //Adaugam in colectia globala
                DataCenter.Instance.GmSolids.Add(gmSolid);
                return gmSolid;
            }
            // The error details come from the batch around solid creation just above.
            ActiveState.Log.Error(message, string.Format("Import of IfcFaceBasedSurfaceModel ID={0} failed.\nGL ERROR: {1}", solid.EntityLabel, CcMessageLog.BatchErrorDetails()));
            // When enabled, the rebuilt faces are imported as separate surfaces with the same
            // placement; the method still returns null in that case.
            if (IfcImportSettings.CreateSurfacesInsteadOfInvalidSolids)
            {
                ActiveState.Log.Information(string.Format(@"Trying to create surfaces of IfcFaceBasedSurfaceModel ID={0}.", solid.EntityLabel), null);
                ImportSurfaces(outerPolygonalSurfaces, ref tMatrix);
            }
            return null;
        }

        /// <summary>
        /// Returns the registered solid, or null when no faceted B-rep solid can be formed; faces
        /// are gathered only from open shells, and hole loops of faces are not rebuilt here.
        /// </summary>
        private GmSolid ImportIfcShellBasedSurfaceModel(IIfcShellBasedSurfaceModel solid, ref CcTMatrix tMatrix)
        {
            // Shared headline for every error logged by this method.
            var message = string.Format(@"ShellBasedSurfaceModel solid ID={0} cannot be imported.", solid.EntityLabel);

            // Construieste suprafetele plane ale solidului.
            List<CcPolygonalSurface> polygonalSurfaces = new();
            List<CcPolygonalSurface> outerPolygonalSurfaces = new();

            // Collapses vertices repeated across faces to one entry per location, relying on
            // CcPoint3d equality.
            HashSet<CcPoint3d> points3d = new();
            // Colectam in lista si toate punctele suprafetelor, pentru a constuii punctele solidului.
            List<CcPoint> points = new();
            //Lista cu toate punctele suprafetelor, pentru importul solidului.
            List<CcLineSegment> lineSegments = new();
            List<CcLineSegment> transformedLineSegments = new();
            List<CcLineCurve> curves = new();
            //Lista cu segmentele de linie geometrice ale solidului
            foreach (IIfcShell item in solid.SbsmBoundary)
            {
                // Open shells are read face by face; closed shells and any other shell type
                // contribute no faces here.
                if (item is IIfcOpenShell)
                {
                    //Pentru IIfcOpenShell, realizam export similar cu un IIfcFaceBasedSurfaceModel
                    foreach (IIfcFace face in (item as IIfcOpenShell).CfsFaces)
                    {
                        var polygonalSurface = ConvertIfcFace(face);
                        // An invalid face is logged and skipped while the rest are still imported,
                        // so the solid may end up with a gap and fail below.
                        if (!polygonalSurface.IsValid)
                        {
                            ActiveState.Log.Error(message, string.Format(@"Import of IfcFaceteBrep ID={0} failed, because the conversion of the IfcFace ID={1} is not valid.",
                                solid.EntityLabel, face.EntityLabel));
                        }
                        else
                        {
                            polygonalSurfaces.Add(polygonalSurface);
                            foreach (var vertex in polygonalSurface.Polygon)
                                points3d.Add(vertex);
                            // Only the outer polygon's edges are pooled; hole loops of these faces
                            // are not collected.
                            lineSegments.AddRange(polygonalSurface.Polygon.GetSegments());
                        }
                    }
                }
                else if (item is IIfcClosedShell)
                {
                    Debugger.Break();
                    continue;
                }
                else
                {
                    Debugger.Break();
                    continue;
                }
            }

            //Construim lista de puncte corespunzatoare listei de puncte 3d
            foreach (var point in points3d)
            {
                // One CcPoint per distinct location; the list is later searched by Location to
                // share these points between curves.
                points.Add(CcPoint.Create(point));
            }

            //Eliminam segmentele redundante (cele care au aceleasi puncte, insa in directie inversa)
            foreach (var line in lineSegments)
            {
                // Each segment is kept only if neither its own direction nor the reversed one is
                // already kept, giving the same first-orientation-wins result as a set of directed
                // keys, but with a linear scan per segment.
                var equalSegment = transformedLineSegments.Where(e => e.StartPoint == line.StartPoint && e.EndPoint == line.EndPoint);
                if (equalSegment == null || equalSegment.Count() <= 0)
                {
                    var invertedEqualSegment = transformedLineSegments.Where(e => e.StartPoint == line.EndPoint && e.EndPoint == line.StartPoint);
                    if (invertedEqualSegment == null || invertedEqualSegment.Count() <= 0)
                    {
                        transformedLineSegments.Add(line);
                    }
                }

            }

            //Construim lista de curbe liniare corespunzatoare listei de segmente de dreapta, o singura data pentru fiecare
            foreach (var line in transformedLineSegments)
            {
                // Linear searches over the shared points; FirstOrDefault yields null for a
                // location that is not in the list.
                var startVertex = points.Where(v => v.Location ==line.StartPoint).FirstOrDefault();
                var endVertex = points.Where(v => v.Location == line.EndPoint).FirstOrDefault();
                // Only curves that could be created are kept; any edge without a curve is missing
                // when the faces are rebuilt.
                var lineCurve = CcLineCurve.Create(startVertex, endVertex);
                if (lineCurve != null)
                    curves.Add(lineCurve);
            }
            //Pentru fiecare suprafata plana, construim explicit suprafata, utilizand curbele convertite anterior
            foreach (var polySurface in polygonalSurfaces)
            {
                var surface3DCurveLoop = new List<CcLineCurve>();
                foreach (var segment in polySurface.OuterCurves)
                {
                    // Either direction is accepted, so a face whose edge runs opposite to the
                    // stored curve still reuses the same curve object.
                    var curve = curves.Where(e => (e.PointAtStart == segment.PointAtStart && e.PointAtEnd == segment.PointAtEnd)
                                                || (e.PointAtStart == segment.PointAtEnd && e.PointAtEnd == segment.PointAtStart)).FirstOrDefault();
                    if (curve != null)
                    {
                        surface3DCurveLoop.Add(curve);
                    }
                }
                // The batch captures geometry library errors for the log message that follows a
                // failed creation.
                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                CcSurface surface = CcSurfaceCreator.Create(surface3DCurveLoop);
                CcMessageLog.EndBatch();
                // A face that cannot be rebuilt is logged and left out of the solid.
                if (surface == null)
                {
                    ActiveState.Log.Error(message, "Cannot create surface from edges\nGL ERROR: " + CcMessageLog.BatchErrorDetails());
                }
                else if (surface is CcPolygonalSurface)
                {
                    outerPolygonalSurfaces.Add(surface as CcPolygonalSurface);
                }
                else
                {
                    Debugger.Break();
                }
            }

            // Construieste solidul plecand de la lista de suprafete
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            // The rebuilt faces share curve and point objects along common edges, which lets the
            // solid creator join them into one shell.
            CcSolid solidGeometry = CcSolidCreator.CreateSolid(outerPolygonalSurfaces);
            CcMessageLog.EndBatch();
            // Only a faceted B-rep result counts as success; anything else, including null, falls
            // through to the error path.
            if (solidGeometry is CcFacetedBrepSolid)
            {
                //translatam objectul in pozitia specificata
                if (!tMatrix.IsIdentity)
                {
                    // A pure translation is applied with the cheaper translate call; any other
                    // non-identity matrix is applied as a full transform.
                    if (tMatrix.IsPureTranslation)
                    {
                        var tV = tMatrix.TranslationVector;
                        solidGeometry.Translate(tV);
                    }
                    else
                    {
                        solidGeometry.Transform(ref tMatrix);
                    }
                }
                // The IFC entity label is kept on the created solid so it can be traced back to
                // its source.
                var gmSolid = new GmFacetedBrepSolid(solidGeometry as CcFacetedBrepSolid) { ImportedId = solid.EntityLabel };
                //Adaugam in colectia globala
                DataCenter.Instance.GmSolids.Add(gmSolid);
                return gmSolid;
            }

            // The details come from the batch around solid creation.
            ActiveState.Log.Error(message, string.Format("Import of IfcShellBasedSurfaceModel ID={0} failed.\nGL ERROR: {1}", solid.EntityLabel, CcMessageLog.BatchErrorDetails()));
            // With the setting enabled, the rebuilt faces are imported as loose surfaces using the
            // same placement, and null is still returned.
            if (IfcImportSettings.CreateSurfacesInsteadOfInvalidSolids)
            {
                ActiveState.Log.Information(string.Format(@"Trying to create surfaces of IfcShellBasedSurfaceModel ID={0}.", solid.EntityLabel), null);
                ImportSurfaces(outerPolygonalSurfaces, ref tMatrix);
            }
            return null;
        }
    }
}
