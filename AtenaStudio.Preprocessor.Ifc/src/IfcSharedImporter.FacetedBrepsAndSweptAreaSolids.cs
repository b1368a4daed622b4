/*
 * Converts IFC solid representations into geometry-library solids and stores the results in the
 * data center. For a faceted brep, the faces are converted and their corners and edges are merged
 * so that adjacent faces share one point and one edge object. Each face is then rebuilt from those
 * shared edges, with its holes, and faces that coincide with a hole are dropped. The remaining
 * faces are split into groups, and each group is built as a solid and moved by tMatrix. For an
 * extruded area solid, the profile is looked up in PreProfiles, turned into a surface at the
 * solid's placement and extruded; composite profiles are handled member by member. Library calls
 * are wrapped in CcMessageLog batches whose errors are read after EndBatch, and several other IFC
 * solid types only log an error and return null.
 */
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using AtnSettings = AtenaStudio.Preprocessor.Settings;
using AtnDataCenter = AtenaStudio.Preprocessor.Data.Storage.DataCenter;
using AtnData = AtenaStudio.Preprocessor.Data;
using ASPreImportIfc = AtenaStudio.Preprocessor.Ifc;
using System.Linq;
using Xbim.Ifc4x3.GeometricModelResource;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    /// <summary>
    /// 3D geometric items are constructed geometry entities which shall be able to be used within a product definition shape (see ISO 10303-41). This kind of geometry is used to represent the shape and absolute or relative location of geometric items.
    /// https://www.steptools.com/stds/ap242_30ed1_mim/exp_html/Ch2_16b3.html
    /// </summary>
    public sealed partial class IfcSharedImporter : IfcMainImporter
    {
        /// <summary>
        /// Returns a solid only when the faces form a single group. With several groups, every
        /// group's solid is added to GmSolids, but null is returned. tMatrix is applied to each
        /// finished solid, not to the input faces.
        /// </summary>
        private AtnData.GeometricModel.GmSolid ImportIfcFacetedBrep(IIfcFacetedBrep solid, ref CcTMatrix tMatrix)
        {
            // One shared header text for every error this method logs, keyed by the entity label
            // of the brep.
            string invalidSolidStr = string.Format("IfcFaceteBrep solid ID={0} cannot be imported.", solid.EntityLabel);
            // The outer shell's label is recorded before any conversion, so it is recorded even
            // when the import later fails.
            IfcSolidOuters.Add(solid.Outer.EntityLabel);
            List<CcPolygonalSurface> polygonalSurfaces = new List<CcPolygonalSurface>();
            List<CcPolygonalSurface> noHolegSurfaces = new List<CcPolygonalSurface>();
            List<CcPolygonalSurface> holeSurfaces = new List<CcPolygonalSurface>();
            // A set, so a corner used by several faces is kept once; what counts as the same
            // corner depends on CcPoint3d equality.
            HashSet<CcPoint3d> vertices = new HashSet<CcPoint3d>();
            List<CcPoint> finalVertices = new List<CcPoint>();
            List<CcLineSegment> finalSegments = new List<CcLineSegment>();
            // Holds each boundary segment once, whichever direction it was walked in.
            List<CcLineSegment> removedDuplicateEdges = new List<CcLineSegment>();
            List<CcLineCurve> finalEdges = new List<CcLineCurve>();
            foreach (IIfcFace ifcFace in solid.Outer.CfsFaces)
            {
                CcPolygonalSurface surface = ConvertIfcFace(ifcFace);
                // A face that fails conversion is logged and skipped, and the solid is built from
                // the remaining faces.
                if (surface == null || !surface.IsValid)
                {
                    System.Diagnostics.Debugger.Break();
                    AtnSettings.ActiveState.Log.Error(invalidSolidStr, string.Format("Import of IfcFaceteBrep ID={0} failed, because the conversion of the IfcFace ID={1} is not valid.", solid.EntityLabel, ifcFace.EntityLabel));
                    continue;
                }

                polygonalSurfaces.Add(surface);
                foreach (var vertex in surface.Polygon)
                {
                    vertices.Add(vertex);
                }
                // Outer and hole polygon segments go into one pool, so an edge shared between a
                // hole and a neighbouring face is merged as well.
                finalSegments.AddRange(surface.Polygon.GetSegments());

                if (surface.HasHoleSurfaces)
                {
                    foreach (var holeSurface in surface.HoleSurfaces)
                    {
                        // A hole surface that is not polygonal contributes no vertices or
                        // segments.
                        if (!(holeSurface is CcPolygonalSurface))
                        {
                            System.Diagnostics.Debugger.Break();
                        }
                        else
                        {
                            CcPolygonalSurface holeSurface2 = holeSurface as CcPolygonalSurface;
                            foreach (var vertex in holeSurface2.Polygon)
                            {
                                vertices.Add(vertex);
                            }
                            finalSegments.AddRange(holeSurface2.Polygon.GetSegments());
                        }
                    }
                }
            }

            //remove duplicated segments (line segments created from 2 adjacent faces)
            foreach (var vertex in vertices)
            {
                // One CcPoint is made per distinct corner, and the edges created below reference
                // these objects, so faces meeting at a corner share one point instance.
                finalVertices.Add(CcPoint.Create(vertex));
            }

            // Each segment is compared with every kept segment in both directions. Example: face A
            // walks P→Q and face B walks Q→P; B's segment matches the reversed check and is
            // dropped, leaving one segment for both faces.
            foreach (var segment in finalSegments)
            {
                var exists = removedDuplicateEdges.Where(e => e.StartPoint == segment.StartPoint && e.EndPoint == segment.EndPoint);
                if (!(exists != null && exists.Count() > 0))
                {
                    var exist2 = removedDuplicateEdges.Where(e => e.StartPoint == segment.EndPoint && e.EndPoint == segment.StartPoint);
                    if (!(exist2 != null && exist2.Count() > 0))
                    {
                        removedDuplicateEdges.Add(segment);
                    }
                }
            }

            //create finalEdges
            foreach (var segment in removedDuplicateEdges)
            {
                // Takes the shared point whose location equals the segment's start or end, so each
                // edge ends on the points created above.
                var v1 = finalVertices.Where(v => v.Location == segment.StartPoint).FirstOrDefault();
                var v2 = finalVertices.Where(v => v.Location == segment.EndPoint).FirstOrDefault();
                finalEdges.Add(CcLineCurve.Create(v1, v2));
            }

            // Each converted face is rebuilt from the shared edges instead of its own curves, so
            // neighbouring faces hand the same edge objects to the solid creator.
            foreach (CcPolygonalSurface surface in polygonalSurfaces)
            {
                List<CcLineCurve> edgesOfSurface = new List<CcLineCurve>();
                foreach (var segment in surface.OuterCurves)
                {
                    // Matches in either direction; a boundary curve with no match is left out, and
                    // the rebuilt face then has fewer edges than the original.
                    var finalEdge = finalEdges.Where(e => (e.PointAtStart == segment.PointAtStart &&
                                                           e.PointAtEnd == segment.PointAtEnd) ||
                                                          (e.PointAtStart == segment.PointAtEnd &&
                                                           e.PointAtEnd == segment.PointAtStart)).FirstOrDefault();
                    if (finalEdge != null)
                    {
                        edgesOfSurface.Add(finalEdge);
                    }
                }

                // The batch collects only errors, so BatchErrorDetails read after EndBatch reports
                // what this Create call produced.
                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                CcSurface faceWithoutHole = CcSurfaceCreator.Create(edgesOfSurface);
                CcMessageLog.EndBatch();
                if (faceWithoutHole == null)
                {
                    AtnSettings.ActiveState.Log.Error(invalidSolidStr, "Cannot create surface from edges" + "\n" + "GL ERROR: " + CcMessageLog.BatchErrorDetails());
                    continue;
                }
                // Only polygonal results continue; a rebuilt face of any other type is dropped
                // together with its holes.
                if (faceWithoutHole is CcPolygonalSurface)
                {
                    noHolegSurfaces.Add(faceWithoutHole as CcPolygonalSurface);
                }
                else
                {
                    System.Diagnostics.Debugger.Break();
                    continue;
                }

                // A face without holes is finished here. faceWithoutHole is already in
                // noHolegSurfaces, so holes added below change that same stored object.
                if (!surface.HasHoleSurfaces)
                {
                    continue;
                }

                // Holes are rebuilt from the shared edges in the same way as outer boundaries. A
                // hole that cannot be rebuilt is logged and left out, while the face's other holes
                // are still used.
                List<CcPolygonalSurface> validHolesSurface = new List<CcPolygonalSurface>();
                //handle holes of surface
                foreach (var holeSurface in surface.HoleSurfaces)
                {
                    List<CcLineCurve> edgesOfHole = new List<CcLineCurve>();
                    if (holeSurface is CcPolygonalSurface)
                    {
                        foreach (var holeSegment in (holeSurface as CcPolygonalSurface).OuterCurves)
                        {
                            var finalEdge = finalEdges.Where(e => (e.PointAtStart == holeSegment.PointAtStart &&
                                                                   e.PointAtEnd == holeSegment.PointAtEnd) ||
                                                                  (e.PointAtStart == holeSegment.PointAtEnd &&
                                                                   e.PointAtEnd == holeSegment.PointAtStart)).FirstOrDefault();
                            if (finalEdge != null)
                            {
                                edgesOfHole.Add(finalEdge);
                            }
                        }
                        CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                        CcSurface validHoleSurface = CcSurfaceCreator.Create(edgesOfHole);
                        CcMessageLog.EndBatch();
                        if (validHoleSurface == null)
                        {
                            AtnSettings.ActiveState.Log.Error(invalidSolidStr, "Cannot create hole from edges" + "\n" + "GL ERROR: " + CcMessageLog.BatchErrorDetails());
                        }
                        else if (validHoleSurface is CcPolygonalSurface)
                        {
                            validHolesSurface.Add(validHoleSurface as CcPolygonalSurface);
                        }
                        else
                        {
                            System.Diagnostics.Debugger.Break();
                        }
                    }
                    else
                    {
                        System.Diagnostics.Debugger.Break();
                    }
                }

                if (validHolesSurface.Any())
                {
                    // Every rebuilt hole is recorded in holeSurfaces even if adding it to the face
                    // fails below, so a face with the same boundary is still removed later.
                    holeSurfaces.AddRange(validHolesSurface);
                    CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                    foreach (var holeSurface in validHolesSurface)
                    {
                        // Holes are added one at a time, and the loop stops at the first hole that
                        // cannot be added.
                        if (!faceWithoutHole.AddHoleSurfaceAndUpdateMesh(holeSurface, CcSurfaceMeshLevel.All))
                        {
                            // The holes added before this one are taken out again, so the face
                            // falls back to none of its holes and keeps the edges it shares with
                            // its neighbours (a copy would not, and the solid could not close).
                            foreach (var added in validHolesSurface.TakeWhile(h => h != holeSurface))
                                faceWithoutHole.RemoveHoleSurfaceAndUpdateMesh(added, CcSurfaceMeshLevel.All);
                            break;
                        }
                    }
                    CcMessageLog.EndBatch();
                    // Errors from all AddHoleSurfaceAndUpdateMesh calls for this face are logged
                    // once, together.
                    if (CcMessageLog.BatchHasErrors)
                    {
                        string error = CcMessageLog.BatchErrorDetails();
                        AtnSettings.ActiveState.Log.Error(invalidSolidStr, "Cannot add hole(s) to surface" + "\n" + "GL ERROR: " + error);
                        System.Diagnostics.Debugger.Break();
                    }
                }
            }

            // For each hole, at most one face whose outer boundary has the same vertices is taken
            // out of noHolegSurfaces, so the opening is not closed again. Example: a four-corner
            // hole and a four-corner face with the same corners cause the face to be removed; a
            // four-corner face sharing only three corners stays.
            if (holeSurfaces.Any())
            {
                foreach (var hs in holeSurfaces)
                {
                    List<CcPoint> hsVertex = hs.SurfaceBrep.OuterBoundary.Vertices;
                    for (int i = 0; i < noHolegSurfaces.Count; i++)
                    {
                        List<CcPoint> bsVertex = noHolegSurfaces[i].SurfaceBrep.OuterBoundary.Vertices;

                        // Intersect yields the distinct common vertices. With equal counts, a
                        // result as long as bsVertex means every vertex of the face also lies on
                        // the hole boundary.
                        if (hsVertex.Count == bsVertex.Count &&
                            hsVertex.Intersect(bsVertex).Count() == bsVertex.Count)
                        {
                            // Breaking right after RemoveAt keeps the index valid and removes only
                            // the first matching face.
                            noHolegSurfaces.RemoveAt(i);
                            break;
                        }
                    }
                }
            }

            // The remaining faces are split into groups, and each group is built as its own solid.
            var multipleSolids = CcSolidAnalyzer.DivideSurfacesToStandaloneGroups(noHolegSurfaces);
            foreach (var surfaceGroup in multipleSolids)
            {
                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                CcSolid newBrepSolid = CcSolidCreator.CreateSolid(surfaceGroup);
                CcMessageLog.EndBatch();
                if (newBrepSolid is CcFacetedBrepSolid)
                {
                    // An identity matrix is skipped, a pure translation uses Translate with its
                    // vector, and any other matrix goes through the full Transform.
                    if (!tMatrix.IsIdentity)
                    {
                        if (tMatrix.IsPureTranslation)
                        {
                            CcVector3d translation = tMatrix.TranslationVector;
                            newBrepSolid.Translate(translation);
                        }
                        else
                        {
                            newBrepSolid.Transform(ref tMatrix);
                        }
                    }
                    // ImportedId keeps the IFC entity label, so every group's solid traces back to
                    // the same IfcFacetedBrep.
                    var facetedBrepSolid = new AtnData.GeometricModel.GmFacetedBrepSolid(newBrepSolid as CcFacetedBrepSolid) { ImportedId = solid.EntityLabel };
                    AtnDataCenter.Instance.GmSolids.Add(facetedBrepSolid);

                    // With exactly one group the loop body runs once, so the solid is returned
                    // directly.
                    if (multipleSolids.Count == 1)
                    {
                        return facetedBrepSolid;
                    }
                    //If there are more solids assign them to the IfcBuildingElement (as Geometries) if there is an IfcBuildingElement
                    else if (IfcImportParams.IfcBuildingElementId != 0)
                    {
                        int numberOfAdditionalPartsOfCurrentSolid = multipleSolids.Count - 1;
                        if (numberOfAdditionalPartsOfCurrentSolid == 0)
                        {
                            return facetedBrepSolid;
                        }
                        // With several groups, every group's solid, including the first, is
                        // registered under the building element, and the method returns null at
                        // the end. Example: three groups with IfcBuildingElementId 42 give three
                        // stored solids, all registered under 42, and a null result.
                        PreBuildingElementGeometries.Add(facetedBrepSolid, IfcImportParams.IfcBuildingElementId);
                        numberOfAdditionalPartsOfCurrentSolid--;
                    }
                }
                else
                {
                    // A group that does not become a faceted brep is logged with the batch errors
                    // from CreateSolid, and the remaining groups are still processed.
                    AtnSettings.ActiveState.Log.Error(invalidSolidStr, string.Format("Import of IfcFaceteBrep ID={0} failed.\nGL ERROR: {1}", solid.EntityLabel, CcMessageLog.BatchErrorDetails()));

                    // The fallback receives the same tMatrix, so the surfaces it creates are
                    // placed like the solid would have been.
                    if (IfcImportSettings.CreateSurfacesInsteadOfInvalidSolids)
                    {
                        AtnSettings.ActiveState.Log.Information(string.Format("Trying to create surfaces of IfcFaceteBrep ID={0}.", solid.EntityLabel));
                        // The fallback is given only the faces of the failed group.
                        ImportSurfaces(surfaceGroup.OfType<CcPolygonalSurface>().ToList(), ref tMatrix);
                    }
                }
            }
            // Reached when there are no groups, when there are several groups, or when the single
            // group failed.
            return null;
        }

        /// <summary>
        /// Logs an error that names only the type, not the entity, and returns null, so nothing is
        /// stored for this solid; the other unsupported types below do the same.
        /// </summary>
        private AtnData.GeometricModel.GmSolid ImportIfcFacetedBrepWithVoids(IIfcFacetedBrepWithVoids solid, ref CcTMatrix tMatrix)
        {
            AtnSettings.ActiveState.Log.Error("IfcFacetedBrepWithVoids solids are not supported yet.");
            return null;
        }

        private AtnData.GeometricModel.GmSolid ImportIfcSectionedSolidHorizontal(IIfcSectionedSolidHorizontal solid, ref CcTMatrix tMatrix)
        {
            AtnSettings.ActiveState.Log.Error("IfcSectionedSolidHorizontal solids are not supported yet.");
            return null;
        }

        /// <summary>
        /// The profile is found in PreProfiles by the swept area's entity label, and null is
        /// returned when that label has no entry.
        /// </summary>
        private CcProfile GetProfile(IIfcSweptAreaSolid solid)
        {
            int profileId = solid.SweptArea.EntityLabel;
            if (!PreProfiles.ContainsKey(profileId))
            {
                return null;
            }

            return PreProfiles[profileId];
        }

        /// <summary>
        /// Builds the profile's planar surface. For the world placement, tMatrix goes straight to
        /// CreateSurface; otherwise the placement is moved by tMatrix first. createErrorInfo is not
        /// used: callers read the errors from the CcMessageLog batch after this method returns.
        /// </summary>
        private CcSurface CreateSurfaceFromProfile(CcProfile profile, CcLocalPlacement placement, ref CcTMatrix tMatrix)
        {
            string createErrorInfo = null;
            CcSurface profileSurface = null;
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            if (placement == CcLocalPlacement.World)
            {
                profileSurface = profile.CreateSurface(ref tMatrix, out createErrorInfo);
            }
            else
            {
                if (tMatrix != CcTMatrix.Identity)
                {
                    // Transforms the placement object passed in, so the caller's placement itself
                    // is changed.
                    placement.Transform(ref tMatrix);
                }
                profileSurface = profile.CreateSurface(placement, out createErrorInfo);
            }
            CcMessageLog.EndBatch();
            return profileSurface;
        }

        private AtnData.GeometricModel.GmSolid ImportIfcFixedReferenceSweptAreaSolid(IIfcFixedReferenceSweptAreaSolid solid, ref CcTMatrix tMatrix)
        {
            AtnSettings.ActiveState.Log.Error("IfcFixedReferenceSweptAreaSolid solids are not supported yet.");
            return null;
        }

        private AtnData.GeometricModel.GmSolid ImportIfcDirectrixDerivedReferenceSweptAreaSolid(IfcDirectrixDerivedReferenceSweptAreaSolid solid, ref CcTMatrix tMatrix)
        {
            AtnSettings.ActiveState.Log.Error("IfcDirectrixDerivedReferenceSweptAreaSolid solids are not supported yet.");
            return null;
        }

        private AtnData.GeometricModel.GmSolid ImportIfcSurfaceCurveSweptAreaSolid(IIfcSurfaceCurveSweptAreaSolid solid, ref CcTMatrix tMatrix)
        {
            AtnSettings.ActiveState.Log.Error("IfcSurfaceCurveSweptAreaSolid solids are not supported yet.");
            return null;
        }

        /// <summary>
        /// Converts one extrusion into a CcExtrudedSolid without storing it, and returns null after
        /// logging when the profile is composite or any step fails.
        /// </summary>
        private CcExtrudedSolid IfcExtrudedAreaSolidToCcSolid(IIfcExtrudedAreaSolid ifcSolid, ref CcTMatrix tMatrix, CcProfile ccProfile = null)
        {
            string invalidSolidStr = string.Format("IfcExtrudedSolid solid ID={0} cannot be imported.", ifcSolid.EntityLabel);
            //Profile
            CcProfile profile;
            // A profile passed in is one member of a composite profile being handled by the
            // caller or by a recursive call; otherwise the profile is looked up from the swept area.
            if (ccProfile == null)
            {
                profile = GetProfile(ifcSolid);
            }
            else
            {
                profile = ccProfile;
            }

            if (profile == null)
            {
                AtnSettings.ActiveState.Log.Error(invalidSolidStr, string.Format("Cannot create extruded solid from missing or unsupported IFC profile ID={0} name={1}", ifcSolid.SweptArea.EntityLabel, ifcSolid.SweptArea.ProfileName));
                return null;
            }
            CcLocalPlacement localPlacement;
            CcSurface profileSurface;
            CcVector3d extrusionDirection;

            // For a composite profile, each member is passed through this method in turn and null
            // is returned. ImportIfcExtrudedAreaSolid hands members over one at a time, so it
            // reaches this branch only for a member that is itself composite.
            if (profile.ProfileType == CcProfileType.Composite)
            {
                foreach (var cp in (profile as CcCompositeProfile).Profiles)
                {
                    if (cp.ProfileType == CcProfileType.Composite)
                    {
                        System.Diagnostics.Debugger.Break();

                    }
                    IfcExtrudedAreaSolidToCcSolid(ifcSolid, ref tMatrix, cp);
                }
                return null;
            }
            //Position
            localPlacement = ifcSolid.Position.ToCcLocalPlacement();

            profileSurface = CreateSurfaceFromProfile(profile, localPlacement, ref tMatrix);
            if (profileSurface == null)
            {
                string error = CcMessageLog.BatchErrorDetails();
                AtnSettings.ActiveState.Log.Error(invalidSolidStr, string.Format("Cannot create surface from IFC profile ID={0} name={1}", ifcSolid.SweptArea.EntityLabel, ifcSolid.SweptArea.ProfileName)
                                                             + string.Format("\nPROFILE TYPE: {0}\nGL ERROR: {1}", profile.ProfileType, error));
                System.Diagnostics.Debugger.Break();
                return null;
            }

            //Extrusion Direction
            extrusionDirection = profileSurface.ProfilePlane.ZAxis.ToUnitVector() * ifcSolid.Depth * IfcImportParams.LengthFactor;

            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            // Wrapped in a batch so that BatchErrorDetails can report why Create returned null.
            CcExtrudedSolid solid = CcExtrudedSolid.Create(profileSurface, extrusionDirection);
            CcMessageLog.EndBatch();
            if (solid == null)
            {
                string error = CcMessageLog.BatchErrorDetails();
                AtnSettings.ActiveState.Log.Error(invalidSolidStr, string.Format("Cannot create extruded solid from IFC profile ID={0} name={1}", ifcSolid.SweptArea.EntityLabel, ifcSolid.SweptArea.ProfileName)
                                                             + string.Format("\nPROFILE TYPE: {0}\nGL ERROR: {1}", profile.ProfileType, error));
                System.Diagnostics.Debugger.Break();
                return null;
            }
            return solid;
        }

        private AtnData.GeometricModel.GmSolid ImportIfcExtrudedAreaSolid(IIfcExtrudedAreaSolid ifcSolid, ref CcTMatrix tMatrix)
        {
            // Each member of a composite profile is extruded on its own: the first member's solid
            // is returned, and the others are stored and, when there is a building element,
            // registered as its geometries. A solid that cannot be converted is neither stored nor
            // returned.
            var compositeProfile = GetProfile(ifcSolid) as CcCompositeProfile;
            AtnData.GeometricModel.GmSolid firstSolid = null;
            // A non-composite profile becomes a one-element list holding null. The loop then runs
            // once, and the null member makes IfcExtrudedAreaSolidToCcSolid look the profile up
            // itself.
            foreach (var memberProfile in compositeProfile != null ? compositeProfile.Profiles : new List<CcProfile> { null })
            {
                var ccSolid = IfcExtrudedAreaSolidToCcSolid(ifcSolid, ref tMatrix, memberProfile);
                // A failed member is skipped, so firstSolid becomes the first member that
                // converted successfully.
                if (ccSolid == null) continue;
                var solid = new AtnData.GeometricModel.GmExtrudedSolid(ccSolid) { ImportedId = ifcSolid.EntityLabel };

                AtnDataCenter.Instance.GmSolids.Add(solid);
                if (firstSolid == null) firstSolid = solid;
                else if (IfcImportParams.IfcBuildingElementId != 0) PreBuildingElementGeometries.Add(solid, IfcImportParams.IfcBuildingElementId);
            }
            return firstSolid;
        }

        private AtnData.GeometricModel.GmSolid ImportIfcExtrudedAreaSolidTapered(IIfcExtrudedAreaSolidTapered solid, ref CcTMatrix tMatrix)
        {
            AtnSettings.ActiveState.Log.Error("IfcExtrudedAreaSolidTapered solids are not supported yet.");
            return null;
        }

    }
}
