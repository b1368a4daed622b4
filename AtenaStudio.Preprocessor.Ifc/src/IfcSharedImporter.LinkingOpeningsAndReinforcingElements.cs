/*
 * Attaches imported geometry to element types and reads opening and reinforcing-bar data from the
 * IFC model into the preprocessor's data. Geometry gathered in PreBuildingElementGeometries is
 * bound to 3D element types. Surfaces go to 2D clones of those types instead, and types that end
 * up with no geometry are removed or listed. Opening elements become solids built from their first
 * Body representation. Reinforcing bars are read twice: once to create bar types and record their
 * representation item labels in Reinforcements, and once to extract each bar's directrix curve
 * into PreReinforcingCurves under the bar's entity label. The methods share the importer's lookup
 * dictionaries (GlobalPlacements, PreLayers, the type maps), indexing them directly, so those must
 * already be filled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    public sealed partial class IfcSharedImporter : IfcMainImporter
    {
        /// <summary>
        /// Walks every geometry-to-label pair in PreBuildingElementGeometries, resolves the label
        /// to an element type id, and adds the geometry to that type. Solids stay on the 3D type,
        /// while surfaces go to a 2D clone created on first need. Afterwards, surfaces are stripped
        /// from all 3D types and link ids are refreshed on both the 3D and 2D sets.
        /// </summary>
        private void LinkBuildingElements()
        {
            ProgressReporter.Text("Linking IFC building element types with geometries ...");
            foreach (var elementGeometries in PreBuildingElementGeometries)
            {
                // Zero means "no type resolved"; a geometry whose id stays zero is not attached to
                // any type.
                int elementTypeId = 0;
                // First case: the geometry's label is itself an IFC element type, so the type id
                // is read from the matching 3D type. This indexer expects every key of
                // IfcBuildingElementTypes to also be a key of PreBuildingElementTypes3d.
                if (IfcBuildingElementTypes != null &&
                    IfcBuildingElementTypes.ContainsKey(elementGeometries.Value))
                {
                    elementTypeId =
                        PreBuildingElementTypes3d[elementGeometries.Value].Id;
                }
                else
                {
                    // Second case: the label is an element occurrence, so its type has to be found
                    // through its typing relationship.
                    if (IfcBuildingElements != null &&
                        IfcBuildingElements.ContainsKey(elementGeometries.Value))
                    {
                        bool elementTypeFound = false;
                        if (IfcBuildingElements[elementGeometries.Value].IsTypedBy != null)
                        {
                            // Only the first IsTypedBy relationship is consulted; any further
                            // relationships on the same element are not looked at.
                            var rel =
                                IfcBuildingElements[elementGeometries.Value].IsTypedBy.FirstOrDefault();
                            if (rel != null)
                            {
                                // A relating type that is not a building element type (the cast
                                // yields null) leaves elementTypeFound false, so the fallback
                                // below is tried.
                                var preElementType = rel.RelatingType as IIfcBuildingElementType;
                                if (preElementType != null)
                                {
                                    // The type's entity label is used as the key into
                                    // PreBuildingElementTypes3d at the lookup below, so that map
                                    // must hold an entry for it.
                                    elementTypeId = preElementType.EntityLabel;
                                    elementTypeFound = true;
                                }
                            }
                        }

                        // Fallback for an untyped element: if the element's own label has an entry
                        // in PreBuildingElementTypes3d, the geometry is attached to that entry.
                        if (!elementTypeFound)
                        {
                            if (PreBuildingElementTypes3d.ContainsKey(elementGeometries.Value))
                            {
                                elementTypeId = elementGeometries.Value;
                            }
                        }
                    }
                }

                // Example: a geometry whose label is an element with no type relation and no own
                // entry keeps id 0, and is skipped here.
                if (elementTypeId != 0)
                {
                    var elementType = PreBuildingElementTypes3d[elementTypeId];
                    // Surfaces are kept off the 3D type; all surfaces that resolve to one 3D type
                    // id share a single 2D counterpart stored under the same id in
                    // PreBuildingElementTypes2d.
                    if (elementGeometries.Key is GmSurface)
                    {
                        // The 2D clone is created once per 3D type id; later surfaces for the same
                        // id reuse it.
                        if (!PreBuildingElementTypes2d.ContainsKey(elementTypeId))
                        {
                            // The clone is taken with its links and then emptied of solids, so it
                            // starts with the 3D type's links but holds no solid geometry.
                            var newElementType = elementType.CreateClone(CloneTypes.WithLinks) as BEType;
                            while (newElementType.Solids.Any())
                            {
                                newElementType.RemoveGmObject(newElementType.Solids.Last(), false);
                            }

                            // A 2D geometry of zero thickness is set, with its unit taken from the
                            // import's length unit. The thickness is left for the user to fill in.
                            newElementType.Geometry = new Geometry2D(newElementType)
                            {
                                Thickness = 0,
                                ThicknessUnit = IfcImportParams.LengthUnit.Symbol
                            };

                            newElementType.TargetGmType = GmObjectType.Surface;
                            // The clone is registered in the global element type store as well as
                            // in the local 2D map, so it survives as a separate element type.
                            DataCenter.Instance.ElementTypes.Add(newElementType);
                            PreBuildingElementTypes2d.Add(elementTypeId, newElementType);
                            // A clone without material has its id recorded in
                            // BETypesWithoutMaterial, keeping it with the other types that are
                            // still missing a material.
                            if (newElementType.Material == null)
                            {
                                BETypesWithoutMaterial.Add(newElementType.Id);
                            }
                        }

                        // Runs for every surface, whether its clone was created just now or on an
                        // earlier pass.
                        PreBuildingElementTypes2d[elementTypeId].AddGmObject(elementGeometries.Key, true);
                    }
                    else
                    {
                        elementType.AddGmObject(elementGeometries.Key, true);
                    }
                }
            }

            // After linking, every surface is removed from each 3D type, so 3D types carry only
            // solids and surfaces live only on the 2D clones.
            foreach (var elementType in PreBuildingElementTypes3d.Values)
            {
                while (elementType.Surfaces.Any())
                {
                    elementType.RemoveGmObject(elementType.Surfaces.Last(), false);
                }

                // Link ids are refreshed only after all adds and removals on the type are done.
                elementType.UpdateLinkIds();
            }

            foreach (var elementType in PreBuildingElementTypes2d.Values)
            {
                elementType.UpdateLinkIds();
            }
        }

        /// <summary>
        /// Finds building element types that have neither surfaces nor solids. Depending on
        /// IfcImportSettings.RemoveUnassignedElementTypes, it either removes them from the type
        /// store or logs one warning that lists them.
        /// </summary>
        private void SolveUnassignedBuildingElements()
        {
            // The query is lazy, so it is evaluated against the store's state at the time it is
            // enumerated, not here.
            var ids = DataCenter.Instance.ElementTypes.Where(e =>
                e is BEType && !e.Surfaces.Any() && !e.Solids.Any()).Select(e => e.Id);

            if (IfcImportSettings.RemoveUnassignedElementTypes)
            {
                // ToList fixes the set of ids before any removal, so the loop does not enumerate
                // the store while removing from it.
                foreach (var id in ids.ToList())
                {
                    DataCenter.Instance.ElementTypes.Remove(id, false);
                }

                ActiveState.Log.Information("Unassigned building elements were removed");
            }
            else
            {
                // Builds one message with a line per type, e.g. "...assigned:\nID=7,
                // name=Wall\nID=9, name=Slab\nand can be deleted." With no such types, only the
                // header and the closing line are logged.
                string errorInfo =
                    "These building elements has no geometric representation assigned:";
                foreach (var id in ids)
                {
                    errorInfo = errorInfo +
                                $"\nID={id}, name={DataCenter.Instance.ElementTypes[id].Name}";
                }

                errorInfo += "\nand can be deleted.";
                ActiveState.Log.Warning(
                    "Missing geometric representation",
                    errorInfo);
            }
        }

        /// <summary>
        /// Logs a single warning about skipped doors and windows. The details text holds one
        /// sentence for each non-zero count, and the two sentences are separated by a line break
        /// only when both are present.
        /// </summary>
        private void ReportUnsupportedDoorsWindows(int doorsCount, int windowsCount)
        {
            string strDoor = "";
            if (doorsCount > 0)
            {
                strDoor = $"IfcDoor elements are not supported. Total of doors left out: {doorsCount}.";
            }

            string strWindow = "";
            if (windowsCount > 0)
            {
                // Example: doorsCount 2 and windowsCount 3 give the door sentence, a CR LF, then
                // the window sentence; doorsCount 0 and windowsCount 3 give the window sentence
                // alone.
                string strCr = (doorsCount > 0) ? "\r\n" : "";
                strWindow = $"{strCr}IfcWindow elements are not supported. Total of windows left out: {windowsCount}.";
            }

            // The warning is logged whatever the counts are; with both counts zero its details
            // text is empty.
            ActiveState.Log.Warning("Some building elements were left out", strDoor + strWindow);
        }

        /// <summary>
        /// Passes each opening element in IfcOpeningElements to LoadOpeningElementGeometry. If the
        /// dictionary is null, nothing is reported and nothing is done.
        /// </summary>
        private void LoadOpeningElements()
        {
            if (IfcOpeningElements != null)
            {
                ProgressReporter.Text("Loading IFC opening elements ...");
                foreach (var ifcOpeningElement in IfcOpeningElements)
                {
                    LoadOpeningElementGeometry(ifcOpeningElement.Value);
                }
            }
        }

        private void LoadOpeningElementGeometry(IIfcOpeningElement ifcOpeningElement)
        {
        }

        /// <summary>
        /// Passes each opening element in IfcOpeningElements to ImportOpeningElementGeometry,
        /// reporting progress once before the loop. If the dictionary is null, nothing is done.
        /// </summary>
        private void ImportOpeningElements()
        {
            if (IfcOpeningElements != null)
            {
                ProgressReporter.Text("Importing IFC opening elements ...");
                foreach (var ifcOpeningElement in IfcOpeningElements)
                {
                    ImportOpeningElementGeometry(ifcOpeningElement.Value);
                }
            }
        }

        /// <summary>
        /// Builds solids for one opening element from its first "Body" representation. SweptSolid
        /// items are read as extruded area solids and Brep items as faceted breps, both positioned
        /// by the element's global placement. Each solid built is tagged with the item's entity
        /// label and a name that tells recesses apart from other openings.
        /// </summary>
        private void ImportOpeningElementGeometry(IIfcOpeningElement ifcOpeningElement)
        {
            string importFailed = "IfcOpeningElement import failed";
            string cannotBeImported =
                $"IfcOpeningElement ID={ifcOpeningElement.EntityLabel}, name={ifcOpeningElement.Name} cannot be imported.";
            // RECESS openings are named "IfcOpening-Recess"; every other predefined type,
            // including an unset one, gets "IfcOpening".
            var description = ifcOpeningElement.PredefinedType == IfcOpeningElementTypeEnum.RECESS
                ? "IfcOpening-Recess"
                : "IfcOpening";

            // Reference representations are only detected, which pauses an attached debugger; they
            // are never used to build geometry.
            var firstRepresentation =
                ifcOpeningElement.Representation.Representations.Where(r =>
                    r.RepresentationIdentifier == "Reference");
            if (firstRepresentation != null && firstRepresentation.Count() > 0)
            {
                Debugger.Break();
            }

            // More than one Body representation pauses an attached debugger; only the first one is
            // imported below.
            var secondRepresentation =
                ifcOpeningElement.Representation.Representations.Where(r =>
                    r.RepresentationIdentifier == "Body");
            if (secondRepresentation != null && secondRepresentation.Count() > 1)
            {
                Debugger.Break();
            }

            // Identity is the default. It remains in use when the element has no placement, or
            // when the placement is missing from GlobalPlacements but is not a grid placement.
            var elementPlacement = CcTMatrix.Identity;
            if (ifcOpeningElement.ObjectPlacement != null)
            {
                int ifcPlacementId = ifcOpeningElement.ObjectPlacement.EntityLabel;
                // GlobalPlacements is keyed by the placement's entity label and holds placements
                // already resolved to global coordinates.
                if (GlobalPlacements.ContainsKey(ifcPlacementId))
                {
                    elementPlacement = GlobalPlacements[ifcPlacementId].ToTMatrix();
                }
                else
                {
                    // A grid placement that has no cached global placement cannot be resolved
                    // here, so the element is logged as an error and skipped entirely.
                    if (ifcOpeningElement.ObjectPlacement is IIfcGridPlacement)
                    {
                        ActiveState.Log.Error("Grid placement is not supported", cannotBeImported);
                        return;
                    }
                }
            }

            if (secondRepresentation.Any())
            {
                var shape = secondRepresentation.First();

                switch (shape)
                {
                    case IIfcShapeRepresentation shapeRepresentation:
                        {
                            if (shapeRepresentation.Items.Any())
                            {
                                foreach (var item in shapeRepresentation.Items)
                                {
                                    // The representation type is checked for each item, but it
                                    // comes from the shared representation, so every item of one
                                    // representation takes the same branch.
                                    if (shape.RepresentationType == "SweptSolid")
                                    {
                                        GmSolid solid = null;
                                        if (item is IIfcExtrudedAreaSolid extrudedAreaSolid)
                                        {
                                            // Messages raised while the solid is built are
                                            // collected in one full-mode batch; on failure,
                                            // BatchErrorDetails below writes out the collected
                                            // details before the error is logged.
                                            CcMessageLog.StartBatch(CcLogMode.Full);
                                            // The placement is passed by reference to the
                                            // extrusion importer, and the same variable is reused
                                            // for every item of this opening.
                                            solid = ImportIfcExtrudedAreaSolid(
                                                extrudedAreaSolid, ref elementPlacement);
                                            CcMessageLog.EndBatch();
                                            if (solid != null)
                                            {
                                                // ImportedId keeps the IFC item label on the new
                                                // solid, and Name carries the opening or recess
                                                // label chosen above.
                                                solid.ImportedId = item.EntityLabel;
                                                solid.Name = description;
                                            }
                                            else
                                            {
                                                CcMessageLog.BatchErrorDetails();
                                                ActiveState.Log.Error(importFailed, cannotBeImported);
                                                Debugger.Break();
                                            }
                                        }
                                        else
                                        {
                                            // Items other than extruded area solids under a
                                            // SweptSolid representation produce no solid and pause
                                            // an attached debugger.
                                            Debugger.Break();
                                        }
                                    }
                                    else if (shape.RepresentationType == "Brep")
                                    {
                                        GmSolid solid = null;
                                        if (item is IIfcFacetedBrep facetedBrep)
                                        {
                                            CcMessageLog.StartBatch(CcLogMode.Full);
                                            // Faceted breps are imported in their own message
                                            // batch, using the same placement and the same tagging
                                            // as extrusions.
                                            solid = ImportIfcFacetedBrep(facetedBrep,
                                                ref elementPlacement);
                                            CcMessageLog.EndBatch();
                                            if (solid != null)
                                            {
                                                solid.ImportedId = item.EntityLabel;
                                                solid.Name = description;
                                            }
                                            else
                                            {
                                                ActiveState.Log.Error(importFailed, cannotBeImported);
                                                Debugger.Break();
                                            }
                                        }
                                        else
                                        {
                                            Debugger.Break();
                                        }
                                    }
                                    else if (shape.RepresentationType == "SurfaceModel")
                                    {
                                        // Surface models are recognised but no geometry is built
                                        // from them.
                                        Debugger.Break();
                                    }
                                }
                            }
                        }
                        break;
                    // Representations that are not shape representations are skipped after pausing
                    // an attached debugger.
                    default:
                        Debugger.Break();
                        break;
                }
            }
        }

        /// <summary>
        /// Creates reinforcing bar types from bar occurrences and from IFC bar types, and records
        /// the label of every representation item of each bar occurrence in Reinforcements. It then
        /// warns once that all imported bar types need completing by the user.
        /// </summary>
        private void ImportReinforcingElementTypes()
        {
            ProgressReporter.Text("Importing IFC reinforcing element types ...");
            // Counts bar occurrences plus bar types. Example: 3 bars and 2 bar types log "All 5
            // imported reinforcing bar types are incomplete"; a type with null Types is counted
            // even though no type is imported for it.
            int missingProperties = 0;

            //Reinforcing bars
            if (IfcReinforcingBars != null)
            {
                foreach (var ifcReinforcingBar in IfcReinforcingBars)
                {
                    // Each bar occurrence gets its own imported bar type, made from the bar
                    // itself.
                    ImportReinforcingBarType(ifcReinforcingBar.Value);
                    foreach (var itemShape in ifcReinforcingBar.Value.Representation.Representations)
                    {
                        foreach (var item in itemShape.Items)
                        {
                            // Labels of the bar's representation items are collected in
                            // Reinforcements, whatever the representation identifier or item kind.
                            Reinforcements.Add(item.EntityLabel);
                        }
                    }
                }

                missingProperties += IfcReinforcingBars.Count;
            }

            //Reinforcing bar types
            if (IfcReinforcingBarTypes != null)
            {
                foreach (var ifcReinforcingBar in IfcReinforcingBarTypes)
                {
                    var types = ifcReinforcingBar.Value.Types;
                    // A bar type is imported only when its Types relationship collection is not
                    // null.
                    if (types != null)
                    {
                        ImportReinforcingBarType(ifcReinforcingBar.Value);
                        var typedReinforcingBars = types.FirstOrDefault()?.RelatedObjects;
                    }
                }

                missingProperties += IfcReinforcingBarTypes.Count;
            }

            if (missingProperties > 0)
            {
                ActiveState.Log.Warning(
                    $"All {missingProperties} imported reinforcing bar types are incomplete",
                    "Every single imported reinforcing bar type must be completed by user!");
            }
        }
        /// <summary>
        /// Extracts the centre curve of every reinforcing bar and stores it in PreReinforcingCurves
        /// with the bar's entity label. Mapped representations are resolved through their mapping
        /// source, and SweptSolid or AdvancedSweptSolid representations are read from their first
        /// item. The active layer is set from the representation's presentation layer before any
        /// curve is created.
        /// </summary>
        private void ImportReinforcingGeometries()
        {
            if (IfcReinforcingBars != null)
            {
                ProgressReporter.Text("Importing geometries of IFC reinforcing bars ...");
                // Declared outside the bar loop, so a representation without a layer assignment
                // reuses the last label seen. Example: a bar on layer 12 followed by a bar with no
                // assignment puts the second bar on layer 12 too; only a zero label clears the
                // active layer.
                int preLayerLabel = 0;
                foreach (var ifcReinforcingBar in IfcReinforcingBars)
                {
                    IIfcReinforcingBar reinforcingBar = ifcReinforcingBar.Value;
                    // Indexes GlobalPlacements directly, so every bar is expected to have a
                    // placement whose label has a cached global placement.
                    var reinforcingBarTransformation =
                        GlobalPlacements[ifcReinforcingBar.Value.ObjectPlacement.EntityLabel]
                            .ToTMatrix();
                    var representations = ifcReinforcingBar.Value.Representation.Representations;
                    if (representations.Count != 0)
                    {
                        // Axis representations only pause an attached debugger; curves are taken
                        // from Body representations, which are all processed below.
                        if (representations.Where(r => r.RepresentationIdentifier == "Axis").Any())
                        {
                            Debugger.Break();
                        }

                        var reinforcingRepresentations =
                            representations.Where(r => r.RepresentationIdentifier == "Body");
                        if (reinforcingRepresentations.Any())
                        {
                            foreach (var representation in reinforcingRepresentations)
                            {
                                GmCurve reinforcingCurve = null;
                                switch (representation)
                                {
                                    case IIfcShapeRepresentation shapeRepresentation:
                                        {
                                            if (shapeRepresentation.Items.Any())
                                            {
                                                // Only the first presentation layer assignment is
                                                // used, and its entity label must be a key of
                                                // PreLayers.
                                                var presentationLayerAssignments = shapeRepresentation.LayerAssignments;
                                                if (presentationLayerAssignments != null &&
                                                    presentationLayerAssignments.Any())
                                                {
                                                    preLayerLabel = presentationLayerAssignments.First().EntityLabel;
                                                }
                                                if (preLayerLabel != 0)
                                                {
                                                    // ActiveState.Layer is shared state; it is set
                                                    // before the curve import calls, so curves created
                                                    // afterwards are tied to this layer.
                                                    ActiveState.Layer = PreLayers[preLayerLabel];
                                                }
                                                else
                                                {
                                                    ActiveState.Layer = null;
                                                }

                                                if (representation.RepresentationType == "MappedRepresentation")
                                                {
                                                    foreach (var itemShape in shapeRepresentation.Items)
                                                    {
                                                        if (itemShape is IIfcMappedItem mappedItem)
                                                        {
                                                            // The mapping target transformation is combined with
                                                            // the bar's global transformation, so the mapped
                                                            // geometry's directrix is put into global
                                                            // coordinates. A new matrix is built for each mapped
                                                            // item.
                                                            var itemShapeTransformation = mappedItem.MappingTarget.ToCcTMatrix();
                                                            itemShapeTransformation *= reinforcingBarTransformation;

                                                            var mappingSource = mappedItem
                                                                .MappingSource;
                                                            var reinforcingExtrudedAreaSolidPlane = mappingSource.MappingOrigin.ToCcPlane();

                                                            var reinforcingItems =
                                                                mappingSource.MappedRepresentation.Items;
                                                            if (reinforcingItems.Any())
                                                            {
                                                                // Each item of the mapped representation can add its
                                                                // own curve. reinforcingCurve is reset for every
                                                                // item, so a failed item does not re-add the
                                                                // previous item's curve.
                                                                foreach (var reinforcingShape in reinforcingItems) 
                                                                {
                                                                    reinforcingCurve = null;
                                                                    if (reinforcingShape is IIfcExtrudedAreaSolid )
                                                                    {
                                                                        Debugger.Break();
                                                                        reinforcingCurve =
                                                                            ImportIfcExtrudedAreaSolidDirectrix(
                                                                                reinforcingShape as
                                                                                    IIfcExtrudedAreaSolid,
                                                                                ref itemShapeTransformation,
                                                                                itemShape.EntityLabel);
                                                                    }
                                                                    else if (
                                                                        reinforcingShape is
                                                                            IIfcSweptDiskSolidPolygonal)
                                                                    {
                                                                        // In the mapped case the importer also receives the
                                                                        // mapped item's entity label.
                                                                        reinforcingCurve =
                                                                            ImportIfcSweptDiskSolidPolygonalDirectrix(
                                                                                reinforcingShape as
                                                                                    IIfcSweptDiskSolidPolygonal,
                                                                                ref itemShapeTransformation,
                                                                                itemShape.EntityLabel);
                                                                    }
                                                                    else if (
                                                                        reinforcingShape is
                                                                            IIfcSweptDiskSolid)
                                                                    {
                                                                        reinforcingCurve =
                                                                            ImportIfcSweptDiskSolidDirectrix(
                                                                                reinforcingShape as
                                                                                    IIfcSweptDiskSolid,
                                                                                ref itemShapeTransformation,
                                                                                itemShape.EntityLabel);
                                                                    }
                                                                    else if (reinforcingShape is IIfcMappedItem &&
                                                                             reinforcingShape is IIfcMappedItem)
                                                                    {
                                                                        Debugger.Break();
                                                                    }
                                                                    else
                                                                    {
                                                                        // The runtime type name of the IFC item goes into
                                                                        // the error details, naming the item kind that was
                                                                        // skipped.
                                                                        var reinforcingShapeType =
                                                                            reinforcingShape.GetType().Name;
                                                                        ActiveState.Log.Error(
                                                                            $"Unsupported mapped geometry of reinforcing bar.",
                                                                            $"IFC mapped geometry ID={reinforcingShape.EntityLabel} type={reinforcingShapeType} is unsupported for reinforcing bars and can't be imported.");
                                                                    }

                                                                    if (reinforcingCurve != null)
                                                                    {
                                                                        // Each curve is stored with the owning bar's entity
                                                                        // label as its value, not the label of the mapped
                                                                        // item or of the swept item.
                                                                        PreReinforcingCurves.Add(
                                                                            reinforcingCurve,
                                                                            reinforcingBar
                                                                                .EntityLabel);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (shapeRepresentation.RepresentationType == "SweptSolid" ||
                                                         shapeRepresentation.RepresentationType == "AdvancedSweptSolid")
                                                {
                                                    //Single extrusion, very simple reinforcement
                                                    var shape = shapeRepresentation.Items[0];
                                                    // Only the first item is read. Extruded area solids
                                                    // and swept disk solids are handled, with the bar's
                                                    // global transformation passed by reference.
                                                    if (shape is IIfcExtrudedAreaSolid)
                                                    {
                                                        reinforcingCurve =
                                                            ImportIfcExtrudedAreaSolidDirectrix(
                                                                shape as IIfcExtrudedAreaSolid,
                                                                ref reinforcingBarTransformation);
                                                    }
                                                    else if (shape is IIfcSweptDiskSolid)
                                                    {
                                                        // Polygonal swept disk solids are not tested
                                                        // separately here, so as an IFC subtype of
                                                        // IfcSweptDiskSolid they take this branch.
                                                        reinforcingCurve =
                                                            ImportIfcSweptDiskSolidDirectrix(
                                                                shape as IIfcSweptDiskSolid,
                                                                ref reinforcingBarTransformation);
                                                    }
                                                    else
                                                    {
                                                        Debugger.Break();
                                                    }

                                                    if (reinforcingCurve != null)
                                                    {
                                                        PreReinforcingCurves.Add(
                                                            reinforcingCurve,
                                                            reinforcingBar.EntityLabel);
                                                    }
                                                }
                                                else
                                                {
                                                    // Representation types other than
                                                    // MappedRepresentation, SweptSolid and
                                                    // AdvancedSweptSolid produce no curve and pause an
                                                    // attached debugger.
                                                    Debugger.Break();
                                                }
                                            }
                                        }
                                        break;
                                    // Body representations that are not shape representations
                                    // produce no curve for this bar.
                                    default:
                                        {
                                            Debugger.Break();
                                        }
                                        break;
                                }

                            }
                        }
                    }
                }
            }
        }
    }
}
