/*
 * Converts pieces of an IFC model into the preprocessor's own data: directrix curves of extruded
 * and swept solids, planar faces as polygonal surfaces, poly loops as points, presentation layers,
 * materials and arbitrary closed profiles. Each converter registers its result in a
 * DataCenter.Instance collection, and most also record it in a Pre* lookup keyed by the IFC entity
 * label. Later steps read those lookups, as LinkReinforcements does when it attaches reinforcing
 * curves to their bar types. Placement transforms are passed in as a ref CcTMatrix and applied to
 * points before curves are built. The two SetCoordinateTolerance overloads change the global
 * CcSettings.CoordinateTolerance, so their effect lasts beyond the call.
 */
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.IO.Esent;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    public sealed partial class IfcSharedImporter : IfcMainImporter
    {
        /// <summary>
        /// Attaches each collected reinforcing curve to its reinforcing bar type. It depends on
        /// PreReinforcingCurves and PreReinforcingBarTypes having been filled first, because it
        /// only reads them.
        /// </summary>
        void LinkReinforcements()
        {
            ProgressReporter.Text("Linking IFC reinforcement types with geometries ...");

            // Each entry pairs a curve (the key) with the label of its bar type (the value). A
            // curve whose type label has no entry is not attached to anything.
            foreach (var reinforcingCurve in PreReinforcingCurves)
            {
                if (PreReinforcingBarTypes.ContainsKey(reinforcingCurve.Value))
                    ((ElementType)PreReinforcingBarTypes[reinforcingCurve.Value]).AddGmObject(reinforcingCurve.Key, true, null, false);
                else Debugger.Break();
            }
        }
        /// <summary>
        /// Builds a straight directrix for an extruded solid, registers it in
        /// DataCenter.Instance.GmCurves and returns it. It never returns null.
        /// </summary>
        GmCurve ImportIfcExtrudedAreaSolidDirectrix(IIfcExtrudedAreaSolid solid, ref CcTMatrix tMatrix, int importedId = 0)
        {
            // The directrix runs from the placement origin along ExtrudedDirection, scaled by
            // the solid's Depth in model units.
            var startPt = ((IIfcPlacement)solid.Position).Location.ToCcPoint3d();
            var dirVec = solid.ExtrudedDirection.ToCcVector3d();
            // ExtrudedDirection is used as given, so a direction that is not of unit length
            // stretches the line as well. Example: direction (0,0,1), Depth 3000 and LengthFactor
            // 0.001 put the end point 3 units above the start.
            var endPt = startPt + dirVec * (double)solid.Depth * IfcImportParams.LengthFactor;

            // Translate and rotate wrt placement.
            startPt.Transform(ref tMatrix);
            // Both end points are computed in the solid's local frame first and then transformed
            // together, so the direction is rotated along with the placement.
            endPt.Transform(ref tMatrix);

            // Create a curve.
            GmLineCurve directrixCurve = new GmLineCurve(CcLineCurve.Create(startPt, endPt));

            // Set id if given (solid may not have the id if it belongs to a composite profile).
            if (importedId != 0) directrixCurve.ImportedId = importedId;

            // Add to curves.
            DataCenter.Instance.GmCurves.Add(directrixCurve);

            return directrixCurve;
        }
        /// <summary>
        /// Dispatches on the directrix type and converts it into the matching Gm curve. Every
        /// branch that succeeds sets ImportedId when it is nonzero, adds the curve to
        /// DataCenter.Instance.GmCurves and returns it. Any other directrix type, or a failed
        /// conversion, yields null and registers nothing.
        /// </summary>
        GmCurve ImportIfcSweptDiskSolidDirectrix(IIfcSweptDiskSolid solid, ref CcTMatrix tMatrix, int importedId = 0)
        {
            if (solid.Directrix is IIfcCompositeCurve)
            {
                // The composite-curve conversion receives the transform itself, so no further
                // Transform call is made on the result.
                var polyCurve = (solid.Directrix as IIfcCompositeCurve).ToCcPolyCurve(ref tMatrix);

                if (polyCurve == null) return null;

                var gmPolyCurve = new GmPolyCurve(polyCurve as CcPolyCurve);

                if (gmPolyCurve != null)
                {
                    // Set id if given (solid may not have the id if it belongs to a composite profile).
                    if (importedId != 0) gmPolyCurve.ImportedId = importedId;

                    // Add to curves.
                    DataCenter.Instance.GmCurves.Add(gmPolyCurve);

                    return gmPolyCurve;
                }
            }
            else if (solid.Directrix is IIfcIndexedPolyCurve)
            {
                // The indexed poly curve is wrapped first; ToCcCurve may give back a line, an arc,
                // a polyline or a poly curve, depending on the segments.
                var indexedPolyCurve = new IndexedPolyCurve(solid.Directrix as IIfcIndexedPolyCurve);
                var ccCurve = indexedPolyCurve.ToCcCurve(ref tMatrix);

                if (ccCurve == null) return null;

                GmCurve gmCurve = null;

                // Only these four curve kinds are mapped. Any other result leaves gmCurve null and
                // the method returns null.
                if (ccCurve is CcCircularArcCurve)
                    gmCurve = new GmCircularArcCurve(ccCurve as CcCircularArcCurve);
                else if (ccCurve is CcLineCurve)
                    gmCurve = new GmLineCurve(ccCurve as CcLineCurve);
                else if (ccCurve is CcPolyCurve)
                    gmCurve = new GmPolyCurve(ccCurve as CcPolyCurve);
                else if (ccCurve is CcPolylineCurve)
                    gmCurve = new GmPolylineCurve(ccCurve as CcPolylineCurve);

                if (gmCurve != null)
                {
                    // Set id if given (solid may not have the id if it belongs to a composite profile).
                    if (importedId != 0) gmCurve.ImportedId = importedId;

                    // Add to curves.
                    DataCenter.Instance.GmCurves.Add(gmCurve);

                    return gmCurve;
                }
            }
            else if (solid.Directrix is IIfcLine)
            {
                // Convert curve.
                var ccLine = (solid.Directrix as IIfcLine).ToCcLineSegment();

                // Translate and rotate wrt placement.
                ccLine.Transform(ref tMatrix);

                // Create a curve.
                GmLineCurve directrixCurve = new GmLineCurve(CcLineCurve.Create(ccLine));

                // Set id if given (solid may not have the id if it belongs to a composite profile).
                if (importedId != 0) directrixCurve.ImportedId = importedId;

                // Add to curves.
                DataCenter.Instance.GmCurves.Add(directrixCurve);

                return directrixCurve;
            }
            else if (solid.Directrix is IIfcPolyline)
            {
                // Create points.
                var points = (solid.Directrix as IIfcPolyline).Points.ToArray();
                // The polyline's capacity is set to the point count, and each point is transformed
                // as it is added.
                var ccPoints = new CcPolyline(points.Length);

                foreach (var point in points)
                {
                    var pt = point.ToCcPoint3d();

                    // Translate and rotate wrt placement.
                    pt.Transform(ref tMatrix);

                    ccPoints.Add(pt);
                }

                // Exactly two points give a simple line curve; more than two give a polyline
                // curve. With fewer than two points nothing is created and null is returned.
                if (ccPoints.Count == 2)
                {
                    GmLineCurve gmCurve = new GmLineCurve(CcLineCurve.Create(ccPoints[0], ccPoints[1]));

                    // Set id if given (solid may not have the id if it belongs to a composite profile).
                    if (importedId != 0) gmCurve.ImportedId = importedId;

                    // Add to curves.
                    DataCenter.Instance.GmCurves.Add(gmCurve);

                    return gmCurve;
                }
                else if (ccPoints.Count > 2)
                {
                    GmPolylineCurve pCurve = new GmPolylineCurve(CcPolylineCurve.Create(ccPoints));

                    // Set id if given (solid may not have the id if it belongs to a composite profile).
                    if (importedId != 0) pCurve.ImportedId = importedId;

                    // Add to curves.
                    DataCenter.Instance.GmCurves.Add(pCurve);

                    return pCurve;
                }
                else
                {
                    Debugger.Break();
                }
            }
            return null;
        }
        /// <summary>
        /// Same conversion as for a swept disk solid, but only an indexed poly curve directrix is
        /// handled. A circular arc result is not accepted here either, so it returns null.
        /// </summary>
        GmCurve ImportIfcSweptDiskSolidPolygonalDirectrix(IIfcSweptDiskSolidPolygonal solid, ref CcTMatrix tMatrix, int importedId = 0)
        {
            if (solid.Directrix is IIfcCompositeCurve)
            {
                Debugger.Break();
            }
            else if (solid.Directrix is IIfcIndexedPolyCurve)
            {
                var indexedPolyCurve = new IndexedPolyCurve(solid.Directrix as IIfcIndexedPolyCurve);
                var ccCurve = indexedPolyCurve.ToCcCurve(ref tMatrix);

                if (ccCurve == null) return null;

                GmCurve gmCurve = null;

                if (ccCurve is CcLineCurve)
                    gmCurve = new GmLineCurve(ccCurve as CcLineCurve);
                else if (ccCurve is CcPolyCurve)
                    gmCurve = new GmPolyCurve(ccCurve as CcPolyCurve);
                else if (ccCurve is CcPolylineCurve)
                    gmCurve = new GmPolylineCurve(ccCurve as CcPolylineCurve);

                if (gmCurve != null)
                {
                    // Set id if given (solid may not have the id if it belongs to a composite profile).
                    if (importedId != 0) gmCurve.ImportedId = importedId;

                    // Add to curves.
                    DataCenter.Instance.GmCurves.Add(gmCurve);

                    return gmCurve;
                }

                return null;
            }

            return null;
        }
        /// <summary>
        /// Converts a planar IfcFace bounded by poly loops into a polygonal surface in the face's own
        /// coordinates. The outer bound (or the first bound, when none is marked outer) gives the
        /// polygon, and every other bound becomes a hole surface. A bound whose Orientation is false
        /// runs against its loop, so its points are reversed. Returns null when the outer bound is
        /// not a poly loop or no surface can be created, or when a hole cannot be added.
        /// </summary>
        CcPolygonalSurface ConvertIfcFace(IIfcFace face)
        {
            // Falls back to the first bound when none is typed as an outer bound. A face with no
            // bounds leaves outerBound null, which the pattern test below turns into a null
            // return.
            var outerBound = face.Bounds.OfType<IIfcFaceOuterBound>().FirstOrDefault() ?? face.Bounds.FirstOrDefault();
            if (!(outerBound?.Bound is IIfcPolyLoop outerLoop))
            {
                Debugger.Break();
                return null;
            }

            var surface = CcPolygonalSurface.Create(GetBoundPoints(outerLoop, outerBound.Orientation));
            // Holes are only added to a surface that exists and is valid; otherwise the surface is
            // handed back at once.
            if (surface == null || !surface.IsValid) return surface;

            // The bound used for the outer polygon is skipped by reference, so every remaining
            // bound is treated as a hole.
            foreach (var bound in face.Bounds.Where(b => b != outerBound))
            {
                if (!(bound.Bound is IIfcPolyLoop holeLoop))
                {
                    Debugger.Break();
                    continue;
                }

                // Logging is batched in errors-only mode around the hole step. This lets the
                // geometry library's errors for this single hole be collected by BatchErrorDetails
                // for the message below.
                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                var holeSurface = CcPolygonalSurface.Create(GetBoundPoints(holeLoop, bound.Orientation));
                bool holeAdded = holeSurface != null && holeSurface.IsValid &&
                    surface.AddHoleSurfaceAndUpdateMesh(holeSurface, CcSurfaceMeshLevel.All);
                CcMessageLog.EndBatch();
                // A single hole that cannot be added makes the whole face fail, even after earlier
                // holes were added.
                if (!holeAdded)
                {
                    ActiveState.Log.Error(string.Format("IfcFace ID={0} cannot be converted.", face.EntityLabel),
                        string.Format("Cannot add hole of IfcFaceBound ID={0}\nGL ERROR: {1}", bound.EntityLabel, CcMessageLog.BatchErrorDetails()));
                    return null;
                }
            }

            return surface;
        }
        /// <summary>
        /// The points are first copied into a list so they can be reversed in place when the bound
        /// runs against its loop.
        /// </summary>
        static IEnumerable<CcPoint3d> GetBoundPoints(IIfcPolyLoop loop, bool orientation)
        {
            var points = loop.Polygon.Select(p => p.ToCcPoint3d()).ToList();
            if (!orientation) points.Reverse();
            return points;
        }
        CcSurface ConvertIfcAdvancedFace(IIfcAdvancedFace advancedFace)
        {
            if (advancedFace.FaceSurface is IIfcBSplineSurface)
            {
                ConvertSurface(advancedFace.FaceSurface as IIfcBSplineSurface);
            }
            else if (advancedFace.FaceSurface is IIfcElementarySurface)
            {
                ConvertSurface(advancedFace.FaceSurface as IIfcElementarySurface);
            }
            else if (advancedFace.FaceSurface is IIfcSweptSurface)
            {
                ConvertSurface(advancedFace.FaceSurface as IIfcSweptSurface);
            }
            else
            {
                Debugger.Break();
                return null;
            }
            return null;
        }
        /// <summary>
        /// Lowers the global coordinate tolerance until CcPoint3d.CullDuplicates, run on the
        /// polygon, removes exactly one point. It stops early once the tolerance is no longer above
        /// a floor of 100 times the zero tolerance.
        /// </summary>
        void SetCoordinateTolerance(CcPolygon polygon)
        {
            double coordinateTolerance = 100 * CcSettings.ZeroTolerance;

            var cleanedPolygon = CcPoint3d.CullDuplicates(polygon);

            // When culling already removes exactly one point, the tolerance is left unchanged and
            // no warning is logged.
            if (cleanedPolygon.Count() == polygon.Count - 1)
                return;

            // Each pass multiplies the tolerance by 0.75 and culls again. Example: starting at
            // 1e-3, the values go 7.5e-4, 5.625e-4, and so on. Because the check comes after the
            // multiply, the last value can end up below the floor.
            do
            {
                // Try to decrease coordinate tolerance by 25%.
                CcSettings.CoordinateTolerance *= 0.75;
                cleanedPolygon = CcPoint3d.CullDuplicates(polygon);
            }
            while (cleanedPolygon.Count() < polygon.Count - 1 && CcSettings.CoordinateTolerance > coordinateTolerance);

            // The warning is logged whether the loop ended because culling matched or because the
            // floor was reached.
            ActiveState.Log.Warning(string.Format(CultureInfo.InvariantCulture, "Coordinate tolerance was set to {0}", CcSettings.CoordinateTolerance));
        }
        /// <summary>
        /// For two polygonal surfaces, finds the smallest distance from any segment of the first
        /// polygon to any segment end point of the second. If that gap is within the current
        /// coordinate tolerance, the tolerance is cut to just above the gap. Other surface types
        /// leave the tolerance alone.
        /// </summary>
        void SetCoordinateTolerance(CcSurface surface1, CcSurface surface2)
        {
            double minDist2 = double.MaxValue;

            if (surface1 is CcPolygonalSurface && surface2 is CcPolygonalSurface)
            {
                var segments1 = (surface1 as CcPolygonalSurface).Polygon.GetSegments();
                var segments2 = (surface2 as CcPolygonalSurface).Polygon.GetSegments();

                // Only end points of the second polygon's segments are measured against the first
                // polygon's segments, so the search is not symmetric in its two arguments.
                for (int i = 0; i < segments1.Length; ++i)
                {
                    for (int j = 0; j < segments2.Length; ++j)
                    {
                        var dist1 = segments1[i].DistanceTo(segments2[j].StartPoint, true);
                        var dist2 = segments1[i].DistanceTo(segments2[j].EndPoint, true);

                        var minDist = Math.Min(dist1, dist2);

                        if (minDist < minDist2)
                            minDist2 = minDist;
                    }
                }

                if (minDist2 <= CcSettings.CoordinateTolerance)
                {
                    // The new tolerance is 5% above the gap. Example: a tolerance of 1e-3 and a
                    // gap of 4e-4 give 4.2e-4. As a result, the closest pair of points now lies
                    // just within the tolerance.
                    CcSettings.CoordinateTolerance = minDist2 * 1.05;
                    ActiveState.Log.Warning(string.Format(CultureInfo.InvariantCulture, "Coordinate tolerance was set to {0}", CcSettings.CoordinateTolerance));
                }
            }
        }

        // HELPER
        List<GmPoint> ImportIfcPolyloop(IIfcPolyLoop polyLoop)
        {
            var ptsCoord = new List<GmPoint>(polyLoop.Polygon.Count);

            foreach (var point in polyLoop.Polygon)
            {
                // A 2D point gets z = 0. Example: (1200, 500) with LengthFactor 0.001 becomes
                // (1.2, 0.5, 0).
                double pz = point.Dim == 2 ? 0 : (point.Z * IfcImportParams.LengthFactor);
                // Each point keeps the entity label of its IFC point, so it can be traced back to
                // its source.
                var pt = new GmPoint(point.X * IfcImportParams.LengthFactor, point.Y * IfcImportParams.LengthFactor, pz) { ImportedId = point.EntityLabel };
                ptsCoord.Add(pt);
            }

            return ptsCoord;
        }
        /// <summary>
        /// Creates a layer named after the IFC assignment. It is stored both in
        /// DataCenter.Instance.Layers and in PreLayers under the IFC entity label, so later lookups
        /// by label can find it.
        /// </summary>
        Layer ImportIfcLayer(IIfcPresentationLayerAssignment ifcLayer)
        {
            Layer layer = new Layer() { Name = ifcLayer.Name, ImportedId = ifcLayer.EntityLabel };
            DataCenter.Instance.Layers.Add(layer);

            PreLayers.Add(ifcLayer.EntityLabel, layer);

            return layer;
        }
        Material ImportIfcMaterial(IIfcMaterial ifcMaterial)
        {
            // A null or blank name is replaced by "IFC_" plus the entity label, for example
            // "IFC_57". Otherwise the trimmed name is used.
            var name = (ifcMaterial.Name == (IfcLabel)(string)null || ifcMaterial.Name.ToString().Trim() == "") ? "IFC_" + ifcMaterial.EntityLabel : ifcMaterial.Name.ToString().Trim();

            // When more than one entry in IfcMaterials has this trimmed name, the label is
            // appended. Example: "Concrete" with label 12 becomes "Concrete_IFC_12".
            if (IfcMaterials.Where(v => v.Value.Name.ToString().Trim() == name).Count() > 1)
                name = name + "_IFC_" + ifcMaterial.EntityLabel;

            // Description and Category are gathered as text lines. They are written to the
            // template's IfcProperties parameter further down, but only if the template has one.
            var properties = new StringBuilder();
            if (ifcMaterial.Description != null)
            {
                properties.FormatAppendLine("Description = {0}", ifcMaterial.Description.ToString());
            }
            if (ifcMaterial.Category != null)
            {
                properties.FormatAppendLine("Category = {0}", ifcMaterial.Category.ToString());
            }

            // Test for reinforcement
            Material defaultMaterial = null;
            // Materials with no association list, or with an association that has no related
            // objects, are not imported.
            if (ifcMaterial.AssociatedTo == null)
            {
                Debugger.Break();
                return null;
            }
            // Any related reinforcing bar, tendon or reinforcing element, or one of their types,
            // selects the reinforcement prototype. Any tendon anchor or anchor type makes the
            // method return null straight away.
            foreach (var assoc in ifcMaterial.AssociatedTo)
            {
                if (assoc.RelatedObjects == null)
                {
                    Debugger.Break();
                    return null;
                }

                foreach (var obj in assoc.RelatedObjects)
                {
                    if (obj is IIfcTendonAnchor || obj is IIfcTendonAnchorType)
                    {
                        Debugger.Break();
                        return null;
                    }
                    else if (obj is IIfcReinforcingBar || obj is IIfcReinforcingBarType ||
                        obj is IIfcTendon || obj is IIfcTendonType ||
                        obj is IIfcReinforcingElement || obj is IIfcReinforcingElementType)
                    {
                        defaultMaterial = GenerateMaterial("CCReinforcement", name);
                    }
                }
            }

            // Without a reinforcement match, the lower-cased Category picks the prototype.
            // Example: "Concrete" becomes "concrete", which maps to CC3DNonLinCementitious2. This
            // step is also reached when no generator exists for the reinforcement prototype.
            if (defaultMaterial == null)
            {
                if (ifcMaterial.Category != null)
                {
                    switch (ifcMaterial.Category.ToString().ToLower())
                    {
                        case "aluminium":
                            defaultMaterial = GenerateMaterial("BiLinearSteelVonMises", name);
                            break;
                        case "block":
                            defaultMaterial = GenerateMaterial("CC3DNonLinCementitious2", name);
                            break;
                        case "brick":
                            defaultMaterial = GenerateMaterial("CC3DNonLinCementitious2", name);
                            break;
                        case "concrete":
                            defaultMaterial = GenerateMaterial("CC3DNonLinCementitious2", name);
                            break;
                        case "earth":
                            defaultMaterial = GenerateMaterial("Soil-Rock", name);
                            break;
                        case "glass":
                            defaultMaterial = GenerateMaterial("Elastic", name);
                            break;
                        case "gypsum":
                            defaultMaterial = GenerateMaterial("CC3DNonLinCementitious2", name);
                            break;
                        case "plastic":
                            defaultMaterial = GenerateMaterial("BiLinearSteelVonMises", name);
                            break;
                        case "steel":
                            defaultMaterial = GenerateMaterial("BiLinearSteelVonMises", name);
                            break;
                        case "stone":
                            defaultMaterial = GenerateMaterial("Soil-Rock", name);
                            break;
                        case "wood":
                            defaultMaterial = GenerateMaterial("Elastic", name);
                            break;
                    }
                }
            }

            // An unmatched or missing category, or a prototype with no generator, falls back to
            // the Elastic prototype.
            if (defaultMaterial == null)
            {
                defaultMaterial = GenerateMaterial("Elastic", name);
            }

            if (defaultMaterial != null)
            {
                if (properties.Length > 0 && defaultMaterial.Parameters.TryGetValue("IfcProperties", out TemplateParameter<Material> parameter))
                {
                    parameter.SetValue(properties.ToString());
                }

                // A successful import is registered in DataCenter.Instance.Materials and in
                // PreMaterials under the IFC entity label.
                defaultMaterial.ImportedId = ifcMaterial.EntityLabel;
                DataCenter.Instance.Materials.Add(defaultMaterial);

                PreMaterials.Add(ifcMaterial.EntityLabel, defaultMaterial);

                return defaultMaterial;
            }

            // This is reached only when even the Elastic prototype has no generator.
            ActiveState.Log.Error(string.Format("IFC material ID={0} name={1} cannot be imported.", ifcMaterial.EntityLabel, name));
            return null;
        }

        /// <summary>
        /// Looks up the first material generator whose parent object's prototype equals
        /// prePrototype and returns null when none matches. Otherwise it builds the material from
        /// that generator's own Prototype and Name.
        /// </summary>
        Material GenerateMaterial(string prePrototype, string matName)
        {
            TemplateGenerator<Material> gen = null;
            gen = TemplatesManager.MaterialGenerators.Where(p => p.ParentObject.Prototype == prePrototype).FirstOrDefault();

            if (gen == null) return null;

            var mat = TemplatesManager.CreateFromTemplate<Material>(matName, gen.Prototype, gen.Name);
            // The new material is made the active templated object before RunGenerator is called,
            // so it is current while the generator runs. The default colour is applied only after
            // that.
            ActiveState.TemplatedObject = mat;
            mat.RunGenerator();
            mat.SetDefaultColor();

            return mat;
        }

        /// <summary>
        /// Rebuilds the IFC entity name from its parts. Example: "Circle" and 15 report "Profile
        /// IfcCircleProfileDef (ID = 15) is currently unsupported."
        /// </summary>
        void ReportUnsupportedProfile(string profileTypeName, int id)
        {
            ActiveState.Log.Error("Unsupported profile", string.Format("Profile Ifc{0}ProfileDef (ID = {1}) is currently unsupported.", profileTypeName, id));
        }
        /// <summary>
        /// For names that have text after "ProfileDef". Example: "Arbitrary" and "WithVoids" report
        /// IfcArbitraryProfileDefWithVoids.
        /// </summary>
        void ReportUnsupportedProfile(string profileTypePrefix, string profileTypeSuffix, int id)
        {
            ActiveState.Log.Error("Unsupported profile", string.Format("Profile Ifc{0}ProfileDef{1} (ID = {2}) is currently unsupported.", profileTypePrefix, profileTypeSuffix, id));
        }

        /// <summary>
        /// Converts the profile and stores it in PreProfiles under its entity label. A null or
        /// invalid profile returns false and is not stored.
        /// </summary>
        bool ImportArbitraryClosedProfileDef(IIfcArbitraryClosedProfileDef ifcProfileDef)
        {
            var ccProfile = ifcProfileDef.ToCcProfile();

            if (ccProfile == null || !ccProfile.IsValid) return false;

            PreProfiles.Add(ifcProfileDef.EntityLabel, ccProfile);

            return true;
        }
        /// <summary>
        /// Same as the closed-profile import, applied to a profile with voids: only a valid result
        /// is stored in PreProfiles, and false signals failure.
        /// </summary>
        bool ImportArbitraryProfileDefWithVoids(IIfcArbitraryProfileDefWithVoids ifcProfileDef)
        {
            var ccProfile = ifcProfileDef.ToCcProfile();

            if (ccProfile == null || !ccProfile.IsValid) return false;

            PreProfiles.Add(ifcProfileDef.EntityLabel, ccProfile);

            return true;
        }
    }
}
