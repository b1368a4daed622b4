/*
 * Works out which project entities a delete may remove, then removes them so that each user of an
 * object goes before the object it uses. One GetEntitiesToDelete overload starts from the current
 * selections in DataCenter and fills an EntitiesGroup step by step. Along the way it drops any
 * selected entity that something staying in the project still needs, and records the reason in
 * UndeletableSelectedEntities. The other overload collects everything the target analysis type and
 * space type do not offer. DeleteEntities takes either group, detaches each entity from its links
 * and unregisters it, passing an optional CommandStamp through for undo. The static error
 * dictionary is cleared at the start of each overload, so callers read it right after building a
 * group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Threading.Tasks;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Extensions;

namespace AtenaStudio.Preprocessor.Data.Tools
{
    /// <summary>
    /// All members are static and work on DataCenter.Instance, so every result depends on the
    /// project and its selections at the moment of the call.
    /// </summary>
    public static class EntitiesDeleteHelper_New
    {
        /// <summary>
        /// Maps each selected entity that was kept out of the group to its reasons, one string per
        /// failed check, each worded as "is part of the ..." or "has the ...". Entries are added
        /// only through addError.
        /// </summary>
        private static Dictionary<IProjectEntity, List<string>> _undeletableSelectedEntities = new Dictionary<IProjectEntity, List<string>>();

        /// <summary>
        /// Returns the live dictionary itself, so its contents change at the next call of either
        /// GetEntitiesToDelete overload.
        /// </summary>
        public static Dictionary<IProjectEntity, List<string>> UndeletableSelectedEntities
        {
            get
            {
                return _undeletableSelectedEntities;
            }
        }

        /// <summary>
        /// Builds the group from the current selections. The calls run in this order because later
        /// filters test lists that earlier ones fill. Solution parameters and element types check
        /// Tasks. Load cases check Tasks and BoundaryConditions. Materials check ElementTypes.
        /// Functions check Materials, ElementTypes, Tasks and BoundaryConditions. If a call moved
        /// above the one it depends on, the dependent filter would find a null list and reject
        /// every entity with such a link. Note that addGeometryToDelete takes the higher flag
        /// before the lower one, the reverse of this method.
        /// </summary>
        public static EntitiesGroup GetEntitiesToDelete(bool canDeleteLowerEntities, bool canDeleteHigherEntities)
        {
            // Clearing first keeps errors from an earlier call out of this call's report.
            _undeletableSelectedEntities.Clear();
            EntitiesGroup group = new EntitiesGroup();

            addFEMeshSizeParametersToDelete(group);
            addFEMeshTypeParametersToDelete(group);
            addFEMeshAdvancedParametersToDelete(group);
            addFEMeshExtrusionParametersToDelete(group);
            addGlobalParametersToDelete(group);
            addTasksToDelete(group);
            addSolutionParametersToDelete(group);
            addMonitorsToDelete(group);
            addSelectionsToDelete(group);
            addConditionsToDelete(group);
            addLoadCasesToDelete(group);
            addConstructionProcessesToDelete(group);
            addElementTypesToDelete(group);
            addMaterialsToDelete(group);
            addFunctionsToDelete(group);
            addProfilesToDelete(group);
            addGeometryToDelete(group, canDeleteHigherEntities, canDeleteLowerEntities);

            return group;
        }

        /// <summary>
        /// Copies the selected size parameters into a new list. With nothing selected, the group's
        /// list stays null, which deleteFEMeshSizeParameters treats as nothing to do. The three
        /// methods that follow do the same for the type, advanced and extrusion mesh parameters.
        /// </summary>
        private static void addFEMeshSizeParametersToDelete(EntitiesGroup group)
        {
            if (DataCenter.Instance.SelectedFEMeshSizeParams.Count() > 0)
            {
                IEnumerable<FEMeshSizeParams> fEMeshSizeParams = DataCenter.Instance.SelectedFEMeshSizeParams;
                group.FEMeshSizeParameters = new List<FEMeshSizeParams>(fEMeshSizeParams);
            }
        }

        private static void addFEMeshTypeParametersToDelete(EntitiesGroup group)
        {
            if (DataCenter.Instance.SelectedFEMeshTypeParams.Count() > 0)
            {
                IEnumerable<FEMeshTypeParams> fEMeshTypeParams = DataCenter.Instance.SelectedFEMeshTypeParams;
                group.FEMeshTypeParameters = new List<FEMeshTypeParams>(fEMeshTypeParams);
            }
        }

        private static void addFEMeshAdvancedParametersToDelete(EntitiesGroup group)
        {
            if (DataCenter.Instance.SelectedFEMeshAdvancedParams.Count() > 0)
            {
                IEnumerable<FEMeshAdvancedParams> fEMeshAdvancedParams = DataCenter.Instance.SelectedFEMeshAdvancedParams;
                group.FEMeshAdvancedParameters = new List<FEMeshAdvancedParams>(fEMeshAdvancedParams);
            }
        }

        private static void addFEMeshExtrusionParametersToDelete(EntitiesGroup group)
        {
            if (DataCenter.Instance.SelectedFEMeshExtrusionParams.Count() > 0)
            {
                IEnumerable<FEMeshExtrusionParams> fEMeshExtrusionParams = DataCenter.Instance.SelectedFEMeshExtrusionParams;
                group.FEMeshExtrusionParameters = new List<FEMeshExtrusionParams>(fEMeshExtrusionParams);
            }
        }

        /// <summary>
        /// Besides the selected parameters, adds every parameter that GlobalParameterHelper finds
        /// contained in them, so parameters a selected one refers to are deleted with it. Nothing
        /// is rejected here. Points that use a deleted parameter are instead handled in
        /// deleteGlobalParameters.
        /// </summary>
        private static void addGlobalParametersToDelete(EntitiesGroup group)
        {
            if (DataCenter.Instance.SelectedGlobalParameters.Count() > 0)
            {
                IEnumerable<GlobalParameter> globalParams = DataCenter.Instance.SelectedGlobalParameters;
                group.GlobalParameters = new List<GlobalParameter>(globalParams);
                IEnumerable<GlobalParameter> globalParamsInGlobalParams = GlobalParameterHelper.FindAllParametersContainedIn(globalParams);
                group.GlobalParameters.AddRange(globalParamsInGlobalParams);
            }
        }

        /// <summary>
        /// Tasks are taken as selected, with no check. Several filters below compare their own
        /// links against this list, so it must be filled before them.
        /// </summary>
        private static void addTasksToDelete(EntitiesGroup group)
        {
            if (DataCenter.Instance.SelectedAmTasks.Count() > 0)
            {
                group.Tasks = new List<AmTask>();
                group.Tasks.AddRange(DataCenter.Instance.SelectedAmTasks);
            }
        }

        /// <summary>
        /// A solution parameter set stays in the group only when every task that uses it is also
        /// being deleted. Example: a set used by tasks with Ids 1 and 2, with only task 1 selected.
        /// The loop reaches task 2, records "is part of the &lt;task display name&gt; 2" and
        /// returns false. Because Where is deferred, the lambda and its error recording run while
        /// AddRange enumerates it, once per parameter set.
        /// </summary>
        private static void addSolutionParametersToDelete(EntitiesGroup group)
        {
            if (DataCenter.Instance.SelectedAmParameters.Count() > 0)
            {
                initializeListIfNot(ref group.SolutionParameters);
                IEnumerable<AmParameters> solutionParams = DataCenter.Instance.SelectedAmParameters.Where(p =>
                {
                    foreach (AmTask task in p.Tasks)
                    {
                        if (group.Tasks == null || !group.Tasks.Contains(task))
                        {
                            addError_IsPartOf(p, task);
                            return false;
                        }
                    }
                    return true;
                });
                group.SolutionParameters.AddRange(solutionParams);
            }
        }

        /// <summary>
        /// Creates the entity's list on its first error. A further failed check for the same entity
        /// appends to that list and does not replace it.
        /// </summary>
        private static void addError(IProjectEntity entity, string error)
        {
            if (!_undeletableSelectedEntities.ContainsKey(entity))
            {
                _undeletableSelectedEntities[entity] = new List<string>();
            }
            _undeletableSelectedEntities[entity].Add(error);
        }

        private static void addError_IsPartOf(IProjectEntity entity, IProjectEntity parentEntity)
        {
            addError(entity, getError_IsPartOf(parentEntity));
        }

        /// <summary>
        /// Builds the reason text from the class display string, lower-cased, and the Id. If a
        /// surface's display string were "Surface" and its Id 7, the result would be "is part of
        /// the surface 7".
        /// </summary>
        private static string getError_IsPartOf(IProjectEntity part)
        {
            string partName = Helpers.AttributeHelper.GetClassDisplayString(part.GetType()).ToLower();
            return String.Format("is part of the {0} {1}", partName, part.Id);
        }

        private static void addError_Has(IProjectEntity entity, IProjectEntity childEntity)
        {
            addError(entity, getError_Has(childEntity));
        }

        /// <summary>
        /// Same pattern as getError_IsPartOf, worded from the owner's side. For example, a load
        /// case that still holds condition 3 gets "has the &lt;condition display name&gt; 3".
        /// </summary>
        private static string getError_Has(IProjectEntity childEntity)
        {
            string childName = Helpers.AttributeHelper.GetClassDisplayString(childEntity.GetType()).ToLower();
            return String.Format("has the {0} {1}", childName, childEntity.Id);
        }

        /// <summary>
        /// A load case stays only if every task whose intervals use it is being deleted and every
        /// condition it holds is being deleted too. The first failing link records one error and
        /// rejects the load case, so later failing links are not reported. When the load case
        /// passes, its ConnectedLoadCase is added straight into the list with no checks of its own,
        /// just before AddRange appends the load case itself.
        /// </summary>
        private static void addLoadCasesToDelete(EntitiesGroup group)
        {
            if (DataCenter.Instance.SelectedAmLoadCases.Count() > 0)
            {
                initializeListIfNot(ref group.LoadCases);
                IEnumerable<AmLoadCase> loadCases = DataCenter.Instance.SelectedAmLoadCases.Where(lc =>
                {
                    foreach (AmIntervalLoadCase intervalLoadCase in lc.IntervalLoadCases)
                    {
                        if (group.Tasks == null || !group.Tasks.Contains(intervalLoadCase.Interval.Task))
                        {
                            addError_IsPartOf(lc, intervalLoadCase.Interval.Task);
                            return false;
                        }
                    }

                    foreach (AmCondition condition in lc.AllConditions)
                    {
                        if (group.BoundaryConditions == null || !group.BoundaryConditions.Contains(condition))
                        {
                            addError_Has(lc, condition);
                            return false;
                        }
                    }
                    
                    if (lc.ConnectedLoadCase != null)
                    {
                        group.LoadCases.Add(lc.ConnectedLoadCase);
                    }
                    return true;
                });
                
                group.LoadCases.AddRange(loadCases);
            }
        }

        /// <summary>
        /// Conditions are taken as selected. This step runs before addLoadCasesToDelete so that
        /// load cases whose conditions are all in this list can be accepted.
        /// </summary>
        private static void addConditionsToDelete(EntitiesGroup group)
        {
            if (DataCenter.Instance.SelectedAmConditions.Count() > 0)
            {
                initializeListIfNot(ref group.BoundaryConditions);
                group.BoundaryConditions.AddRange(DataCenter.Instance.SelectedAmConditions);
            }
        }

        /// <summary>
        /// The first pass keeps selected materials whose element types are all being deleted. The
        /// second pass walks every project material not in the list. If one of its link parameters
        /// points to a material that is in the list, an error is recorded and the linked material
        /// is taken back out. A material still linked from one that stays therefore survives. The
        /// break stops the scan of a material after its first such link.
        /// </summary>
        private static void addMaterialsToDelete(EntitiesGroup group)
        {
            if (DataCenter.Instance.SelectedMaterials.Count() > 0)
            {
                initializeListIfNot(ref group.Materials);
                IEnumerable<Material> materials = DataCenter.Instance.SelectedMaterials.Where(m =>
                {
                    foreach (ElementType elementType in m.ElementTypes)
                    {
                        if (group.ElementTypes == null || !group.ElementTypes.Contains(elementType))
                        {
                            addError_IsPartOf(m, elementType);
                            return false;
                        }
                    }
                    return true;
                });
                group.Materials.AddRange(materials);

                // Runs over all project materials, not only the selected ones, because a link from
                // any staying material must keep its target.
                foreach (Material m in DataCenter.Instance.Materials)
                {
                    if (!group.Materials.Contains(m))
                    {
                        foreach (LinkTemplateParameter<Material> linkParam in m.Parameters.Values.OfType<LinkTemplateParameter<Material>>())
                        {
                            if (linkParam.LinkedItem != null && group.Materials.Contains(linkParam.LinkedItem))
                            {
                                addError_IsPartOf(linkParam.ParentObject, linkParam.LinkedItem);
                                group.Materials.Remove(linkParam.LinkedItem as Material);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A function survives only if each of its parents is leaving too. Parent material
        /// parameters need their material in Materials. Parent RE types need to be in ElementTypes.
        /// Parent interval load cases and intervals need their task in Tasks. Parent conditions
        /// need to be in BoundaryConditions. A parent plugin parameter rejects the function
        /// outright, because that loop records an error and returns on its first item. The checks
        /// stop at the first failure, so each rejected function gets one error.
        /// </summary>
        private static void addFunctionsToDelete(EntitiesGroup group)
        {
            if (DataCenter.Instance.SelectedAmFunctions.Count() > 0)
            {
                initializeListIfNot(ref group.Functions);
                IEnumerable<AmFunction> functions = DataCenter.Instance.SelectedAmFunctions.Where(f =>
                {
                    foreach (FunctionTemplateParameter<Material> parentMaterialParam in f.ParentMaterialParameters)
                    {
                        if (group.Materials == null || !group.Materials.Contains(parentMaterialParam.ParentObject))
                        {
                            addError_IsPartOf(f, parentMaterialParam.ParentObject);
                            return false;
                        }
                    }

                    // Plugins are never part of a delete group, so any plugin parent ends the
                    // check with a rejection.
                    foreach (FunctionTemplateParameter<Plugin> parentPluginParam in f.ParentPluginParameters)
                    {
                        addError_IsPartOf(f, parentPluginParam.ParentObject);
                        return false;
                    }

                    foreach (REType parentRetype in f.ParentRETypes)
                    {
                        if (group.ElementTypes == null || !group.ElementTypes.Contains(parentRetype))
                        {
                            addError_IsPartOf(f, parentRetype);
                            return false;
                        }
                    }

                    foreach (AmIntervalLoadCase parentIntervalLoadCase in f.ParentIntervalLoadCases)
                    {
                        if (group.Tasks == null || !group.Tasks.Contains(parentIntervalLoadCase.Interval.Task))
                        {
                            addError_IsPartOf(f, parentIntervalLoadCase.Interval.Task);
                            return false;
                        }
                    }

                    foreach (AmInterval parentInterval in f.ParentIntervals)
                    {
                        if (group.Tasks == null || !group.Tasks.Contains(parentInterval.Task))
                        {
                            addError_IsPartOf(f, parentInterval.Task);
                            return false;
                        }
                    }

                    foreach (AmCondition parentCondition in f.ParentAmConditions)
                    {
                        if (group.BoundaryConditions == null || !group.BoundaryConditions.Contains(parentCondition))
                        {
                            addError_IsPartOf(f, parentCondition);
                            return false;
                        }
                    }
                    return true;
                });
                group.Functions.AddRange(functions);
            }
        }

        /// <summary>
        /// Profiles, monitors, selections and construction processes are taken as selected, with no
        /// dependency check. Each of these four methods leaves its list null when nothing is
        /// selected.
        /// </summary>
        private static void addProfilesToDelete(EntitiesGroup group)
        {
            if (DataCenter.Instance.SelectedProfiles.Count() > 0)
            {
                initializeListIfNot(ref group.Profiles);
                group.Profiles.AddRange(DataCenter.Instance.SelectedProfiles);
            }
        }

        private static void addMonitorsToDelete(EntitiesGroup group)
        {
            if (DataCenter.Instance.SelectedAmMonitors.Count() > 0)
            {
                initializeListIfNot(ref group.Monitors);
                group.Monitors.AddRange(DataCenter.Instance.SelectedAmMonitors);
            }
        }

        private static void addSelectionsToDelete(EntitiesGroup group)
        {
            if (DataCenter.Instance.SelectedAmSelections.Count() > 0)
            {
                initializeListIfNot(ref group.Selections);
                group.Selections.AddRange(DataCenter.Instance.SelectedAmSelections);
            }
        }

        private static void addConstructionProcessesToDelete(EntitiesGroup group)
        {
            if (DataCenter.Instance.SelectedAmConstructionProcesses.Count() > 0)
            {
                initializeListIfNot(ref group.ConstructionProcesses);
                group.ConstructionProcesses.AddRange(DataCenter.Instance.SelectedAmConstructionProcesses);
            }
        }

        /// <summary>
        /// Keeps the selected element types whose construction processes all sit in intervals of
        /// tasks being deleted. The spring check after the selection block runs even when no
        /// element type is selected.
        /// </summary>
        private static void addElementTypesToDelete(EntitiesGroup group)
        {
            if (DataCenter.Instance.SelectedElementTypes.Count() > 0)
            {
                initializeListIfNot(ref group.ElementTypes);
                IEnumerable<ElementType> elementTypes = DataCenter.Instance.SelectedElementTypes.Where(e =>
                {
                    foreach (AmIntervalConstructionProcess intervalConstructionProcess in e.ConstructionProcesses)
                    {
                        if (group.Tasks == null || !group.Tasks.Contains(intervalConstructionProcess.Interval.Task))
                        {
                            addError_IsPartOf(e, intervalConstructionProcess.Interval.Task);
                            return false;
                        }
                    }
                    return true;
                });
                group.ElementTypes.AddRange(elementTypes);
            }

            // When the group holds as many spring types as the project has, the spring load case
            // and every spring interval load case are queued as well. With 2 spring types, both
            // selected, 2 == 2 and the block runs. With only one selected, 2 != 1 and it is
            // skipped. If group.ElementTypes is null, the right side is null and the comparison is
            // false. A project with no spring types and a non-spring selection gives 0 == 0, so
            // the block still runs.
            int ndimSpringType = DataCenter.Instance.ElementTypes.SpringTypes.Count;
            if (ndimSpringType == group.ElementTypes?.OfType<SpringType>().Count())
            {
                // Only the first load case with LoadType.Spring is queued.
                AmLoadCase loadCase = DataCenter.Instance.AmLoadCases.FirstOrDefault(s => s.LoadType == LoadType.Spring);
                if (loadCase != null)
                {
                    initializeListIfNot(ref group.LoadCases);
                    group.LoadCases.Add(loadCase);
                }
                // Replaces any earlier IntervalLoadCases dictionary. It is keyed by task, then by
                // interval. Only the first spring interval load case of each interval is taken,
                // and tasks that have none get no entry.
                group.IntervalLoadCases = new Dictionary<AmTask, Dictionary<AmInterval, List<AmIntervalLoadCase>>>();
                foreach (AmTask task in DataCenter.Instance.AmTasks)
                {
                    foreach (var interval in task.Intervals)
                    {
                        AmIntervalLoadCase intervalLoadCase = interval.IntervalLoadCases.FirstOrDefault(s => s.LoadCase.LoadType == LoadType.Spring);
                        if (intervalLoadCase != null)
                        {
                            if (!group.IntervalLoadCases.ContainsKey(task))
                            {
                                group.IntervalLoadCases[task] = new Dictionary<AmInterval, List<AmIntervalLoadCase>>();
                            }
                            group.IntervalLoadCases[task][interval] = new List<AmIntervalLoadCase>() { intervalLoadCase };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects every object above the geometry and returns false at the first one that is not
        /// also being deleted. Hole surfaces, hole solids, simple curves that belong to a compound
        /// curve, and surfaces with trim surfaces are skipped, so they never block. The reason is
        /// recorded only for directly selected geometry. Objects pulled in by the lower or higher
        /// expansion are dropped without an error.
        /// </summary>
        private static bool canBeDeleted(GmObject geometry, List<GmObject> completeGeometryToDelete, List<GmObject> selectedGeometry)
        {
            GeometryGroup completeHigherGeometry = new GeometryGroup();
            geometry.GetHigherGeometry(ref completeHigherGeometry);
            foreach (GmObject higherGeometry in completeHigherGeometry.AllGeometry)
            {
                if (!completeGeometryToDelete.Contains(higherGeometry))
                {
                    if (higherGeometry is GmSurface && ((GmSurface)higherGeometry).IsHoleSurface) { continue; }
                    if (higherGeometry is GmSolid && ((GmSolid)higherGeometry).IsHoleSolid) { continue; }
                    if (higherGeometry is GmSimpleCurve && ((GmSimpleCurve)higherGeometry).ParentCompoundCurve != null) { continue; }
                    if (higherGeometry is GmSurface && ((GmSurface)higherGeometry).HasTrimSurfaces) { continue; }

                    if (selectedGeometry.Contains(geometry))
                    {
                        addError_IsPartOf(geometry, higherGeometry);
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Expands each selected object with its lower and/or higher geometry as the flags allow.
        /// It then drops every object that some higher object outside the set still uses. Example:
        /// a curve is selected with canDeleteHigherEntities false, and its surface is not selected.
        /// The curve stays in the project with the error "is part of the &lt;surface display
        /// name&gt; ...". With the flag true, the surface joins the set through the same
        /// GetHigherGeometry expansion that canBeDeleted uses, and the curve passes.
        /// </summary>
        private static void addGeometryToDelete(EntitiesGroup group, bool canDeleteHigherEntities, bool canDeleteLowerEntities)
        {
            GeometryGroup geometryToDelete = new GeometryGroup();
            // The direct selection is kept as its own list because canBeDeleted uses it to decide
            // whether a rejection gets an error message.
            List<GmObject> directToDeleteGeometry = DataCenter.Instance.SelectedGmObjects.ToList();
            foreach (GmObject geometry in directToDeleteGeometry)
            {
                geometryToDelete.AddGmObject(geometry);
                if (canDeleteLowerEntities)
                {
                    geometry.GetLowerGeometry(ref geometryToDelete);
                }
                if (canDeleteHigherEntities)
                {
                    geometry.GetHigherGeometry(ref geometryToDelete);
                }
            }
            // This snapshot is taken before any removal, so dropping one object does not make the
            // checks on the others stricter.
            List<GmObject> completeGeometryToDelete = geometryToDelete.AllGeometry.ToList();

            // Loops over a copy so that RemoveGmObject can change the group while the loop runs.
            foreach (GmObject geometry in geometryToDelete.AllGeometry.ToArray())
            {
                if (!canBeDeleted(geometry, completeGeometryToDelete, directToDeleteGeometry))
                {
                    geometryToDelete.RemoveGmObject(geometry);
                }
            }

            foreach (GmObject g in geometryToDelete.AllGeometry)
            {
                group.AddGmObject(g);
            }
        }

        #region GET TYPES TO DELETE

        /// <summary>
        /// Picks the geometry that becomes invalid when the space type changes. That is any point,
        /// curve or surface whose mesh is not allowed in the target space. Curves on a deleted
        /// point go too, and so do surfaces whose outer boundary has a deleted curve.
        /// </summary>
        public static EntitiesGroup GetGeometryToDelete(SpaceType originSpaceType, SpaceType targetSpaceType)
        {
            EntitiesGroup group = new EntitiesGroup();
            group.Points = DataCenter.Instance.GmPoints
                .Where(p => !GmObjectConstants.IsMeshInSpace(p.Mesh, targetSpaceType))
                .ToList();
            // Points are filtered first because curves also go when either endpoint is in
            // group.Points. Surfaces then test their outer edges against the finished curve list,
            // so this statement order carries the cascade.
            group.Curves = DataCenter.Instance.GmCurves
                .Where(c => !GmObjectConstants.IsMeshInSpace(c.Mesh, targetSpaceType) || group.Points.Contains(c.StartPoint) || group.Points.Contains(c.EndPoint))
                .ToList();
            group.Surfaces = DataCenter.Instance.GmSurfaces
                .Where(s =>
                {
                    if (!GmObjectConstants.IsMeshInSpace(s.Mesh, targetSpaceType))
                    {
                        return true;
                    }
                    foreach (GmCurve c in group.Curves)
                    {
                        if (s.OuterBoundary.Edges.Contains(c))
                        {
                            return true;
                        }
                    }
                    return false;
                })
                .ToList();
            // When switching from another space type to 2D or axisymmetric, every solid and every
            // 2D and 3D interface is marked, whatever its own mesh.
            if (originSpaceType != targetSpaceType && (targetSpaceType == SpaceType.Atena2D || targetSpaceType == SpaceType.Axisymmetric))
            {
                // Unlike the three lists above, these are taken whole from DataCenter and are not
                // tested against the target mesh.
                group.Solids = DataCenter.Instance.GmSolids.Values.ToList();
                group.Interfaces2d = DataCenter.Instance.GmInterfaces2d.Values.ToList();
                group.Interfaces3d = DataCenter.Instance.GmInterfaces3d.Values.ToList();
            }
            return group;
        }

        /// <summary>
        /// A material goes when its data type, as EntityDataTypesMap.Convert maps it, is not among
        /// the material types offered for the target analysis type. The space type plays no part
        /// here.
        /// </summary>
        public static List<Material> GetMaterialsToDelete(AnalysisType targetAnalysisType)
        {
            List<Material> materialsToDelete = new List<Material>();
            EntityDataTypes[] allowedMaterialTypes = MaterialConstants.GetAvailableMaterialTypes(targetAnalysisType);
            foreach (Material material in DataCenter.Instance.Materials.Values)
            {
                if (!allowedMaterialTypes.Contains(EntityDataTypesMap.Convert(material)))
                {
                    materialsToDelete.Add(material);
                }
            }

            return materialsToDelete;
        }

        /// <summary>
        /// A boundary element type goes when it uses any material in materialsToDelete. Otherwise
        /// it goes when its data type, target geometry type or element geometry type is not offered
        /// for the target space type. A null materialsToDelete skips the material test. The RE,
        /// interface and spring methods below follow the same two-step rule with their own constant
        /// tables.
        /// </summary>
        public static List<BEType> GetBETypesToDelete(SpaceType targetSpaceType, List<Material> materialsToDelete)
        {
            List<BEType> BETypesToDelete = new List<BEType>();
            EntityDataTypes[] allowedBETypes = BETypeConstants.GetAvailableBETypes(targetSpaceType);
            GmObjectType[] allowedGeometryTypes = BETypeConstants.GetAvailableGmTargetTypes(targetSpaceType);
            ElementGeometryType[] allowedElementGeometryTypes = BETypeConstants.GetAvailableElementGeometryTypes(targetSpaceType);
            foreach (BEType beType in DataCenter.Instance.ElementTypes.BETypes)
            {
                if (materialsToDelete != null && materialsToDelete.Any(m => beType.AllMaterials.Contains(m)))
                {
                    BETypesToDelete.Add(beType);
                }
                else if (!allowedBETypes.Contains(EntityDataTypesMap.Convert(beType))
                    || !allowedGeometryTypes.Contains(beType.TargetGmType)
                    || !allowedElementGeometryTypes.Contains(beType.Geometry.GeometryType))
                {
                    BETypesToDelete.Add(beType);
                }
            }
            return BETypesToDelete;
        }

        /// <summary>
        /// Same rule as GetBETypesToDelete, except that the offered data types depend on both the
        /// analysis type and the space type.
        /// </summary>
        public static List<REType> GetRETypeToDelete(AnalysisType targetAnalysisType, SpaceType targetSpaceType, List<Material> materialsToDelete)
        {
            List<REType> REtypesToDelete = new List<REType>();
            EntityDataTypes[] allowedRETypes = RETypeConstants.GetAvailableREType(targetAnalysisType, targetSpaceType);
            GmObjectType[] allowedGeometryTypes = RETypeConstants.GetAvailableGmTargetTypes(targetSpaceType);
            ElementGeometryType[] allowedElementGeometryTypes = RETypeConstants.GetAvailableElementGeometryTypes(targetSpaceType);
            foreach (REType reType in DataCenter.Instance.ElementTypes.RETypes)
            {
                if (materialsToDelete != null && materialsToDelete.Any(m => reType.AllMaterials.Contains(m)))
                {
                    REtypesToDelete.Add(reType);
                }
                else if (!allowedRETypes.Contains(EntityDataTypesMap.Convert(reType))
                    || !allowedGeometryTypes.Contains(reType.TargetGmType)
                    || !allowedElementGeometryTypes.Contains(reType.Geometry.GeometryType))
                {
                    REtypesToDelete.Add(reType);
                }
            }
            return REtypesToDelete;
        }

        /// <summary>
        /// Same rule for interface types, with the offered types taken from InterfaceTypeConstants
        /// for the target space type.
        /// </summary>
        public static List<InterfaceType> GetInterfaceTypesToDelete(SpaceType targetSpaceType, List<Material> materialsToDelete)
        {
            List<InterfaceType> interfaceTypesToDelete = new List<InterfaceType>();
            EntityDataTypes[] allowedInterfaceTypes = InterfaceTypeConstants.GetAvailableInterfaceTypes(targetSpaceType);
            GmObjectType[] allowedGeometryTypes = InterfaceTypeConstants.GetAvailableGmTargetTypes(targetSpaceType);
            ElementGeometryType[] allowedElementGeometryTypes = InterfaceTypeConstants.GetAvailableElementGeometryTypes(targetSpaceType);
            foreach (InterfaceType interfaceType in DataCenter.Instance.ElementTypes.InterfaceTypes)
            {
                if (materialsToDelete != null && materialsToDelete.Any(m => interfaceType.AllMaterials.Contains(m)))
                {
                    interfaceTypesToDelete.Add(interfaceType);
                }
                else if (!allowedInterfaceTypes.Contains(EntityDataTypesMap.Convert(interfaceType))
                    || !allowedGeometryTypes.Contains(interfaceType.TargetGmType)
                    || !allowedElementGeometryTypes.Contains(interfaceType.Geometry.GeometryType))
                {
                    interfaceTypesToDelete.Add(interfaceType);
                }
            }
            return interfaceTypesToDelete;
        }

        /// <summary>
        /// Same rule again, for spring types. springLC is set to the first load case with
        /// LoadType.Spring only when every spring type is going. With 3 spring types and 3 doomed
        /// it is set; with 3 and 2 it stays null. With no spring types at all, 0 == 0 holds, so an
        /// existing spring load case is still returned.
        /// </summary>
        public static List<SpringType> GetSpringTypesToDelete(SpaceType targetSpaceType, List<Material> materialsToDelete, out AmLoadCase springLC)
        {
            List<SpringType> springTypesToDelete = new List<SpringType>();
            EntityDataTypes[] allowedSpringTypes = SpringTypeConstants.GetAvailableSpringTypes(targetSpaceType);
            GmObjectType[] allowedGeometryTypes = SpringTypeConstants.GetAvailableGmTargetTypes(targetSpaceType);
            ElementGeometryType[] allowedElementGeometryTypes = SpringTypeConstants.GetAvailableElementGeometryTypes(targetSpaceType);
            foreach (SpringType springType in DataCenter.Instance.ElementTypes.SpringTypes)
            {
                if (materialsToDelete != null && materialsToDelete.Any(m => springType.AllMaterials.Contains(m)))
                {
                    springTypesToDelete.Add(springType);
                }
                else if (!allowedSpringTypes.Contains(EntityDataTypesMap.Convert(springType))
                    || !allowedGeometryTypes.Contains(springType.TargetGmType)
                    || !allowedElementGeometryTypes.Contains(springType.Geometry.GeometryType))
                {
                    springTypesToDelete.Add(springType);
                }
            }
            springLC = null;
            if (DataCenter.Instance.ElementTypes.SpringTypes.Count == springTypesToDelete.Count)
            {
                springLC = DataCenter.Instance.AmLoadCases.FirstOrDefault(s => s.LoadType == LoadType.Spring);
            }
            return springTypesToDelete;
        }

        /// <summary>
        /// Keeps mesh size parameters whose data type is offered in the target space type and lists
        /// the rest. The next three methods do the same for the type, advanced and extrusion mesh
        /// parameters.
        /// </summary>
        public static List<FEMeshSizeParams> GetFEMeshSizeParamsToDelete(SpaceType targetSpaceType)
        {
            List<FEMeshSizeParams> FEMeshSizeParamsToDelete = new List<FEMeshSizeParams>();
            EntityDataTypes[] allowedFEMeshSizeParamTypes = FEMeshParamsConstants.GetAvailableFEMeshSizeParamTypes(targetSpaceType);
            foreach (FEMeshSizeParams FEMeshSizeParam in DataCenter.Instance.FEMeshSizeParams)
            {
                if (!allowedFEMeshSizeParamTypes.Contains(EntityDataTypesMap.Convert(FEMeshSizeParam)))
                {
                    FEMeshSizeParamsToDelete.Add(FEMeshSizeParam);
                }
            }
            return FEMeshSizeParamsToDelete;
        }
        
        public static List<FEMeshTypeParams> GetFEMeshTypeParamsToDelete(SpaceType targetSpaceType)
        {
            List<FEMeshTypeParams> FEMeshTypeParamsToDelete = new List<FEMeshTypeParams>();
            EntityDataTypes[] allowedFEMeshTypeParamTypes = FEMeshParamsConstants.GetAvailableFEMeshTypeParamTypes(targetSpaceType);
            foreach (FEMeshTypeParams FEMeshTypeParam in DataCenter.Instance.FEMeshTypeParams)
            {
                if (!allowedFEMeshTypeParamTypes.Contains(EntityDataTypesMap.Convert(FEMeshTypeParam)))
                {
                    FEMeshTypeParamsToDelete.Add(FEMeshTypeParam);
                }
            }
            return FEMeshTypeParamsToDelete;
        }

        public static List<FEMeshAdvancedParams> GetFEMeshAdvancedParamsToDelete(SpaceType targetSpaceType)
        {
            List<FEMeshAdvancedParams> FEMeshAdvancedParamsToDelete = new List<FEMeshAdvancedParams>();
            EntityDataTypes[] allowedFEMeshAdvancedParamTypes = FEMeshParamsConstants.GetAvailableFEMeshAdvancedParamTypes(targetSpaceType);
            foreach (FEMeshAdvancedParams FEMeshAdvancedParam in DataCenter.Instance.FEMeshAdvancedParams)
            {
                if (!allowedFEMeshAdvancedParamTypes.Contains(EntityDataTypesMap.Convert(FEMeshAdvancedParam)))
                {
                    FEMeshAdvancedParamsToDelete.Add(FEMeshAdvancedParam);
                }
            }
            return FEMeshAdvancedParamsToDelete;
        }

        public static List<FEMeshExtrusionParams> GetFEMeshExtrusionParamsToDelete(SpaceType targetSpaceType)
        {
            List<FEMeshExtrusionParams> FEMeshExtrusionParamsToDelete = new List<FEMeshExtrusionParams>();
            EntityDataTypes[] allowedFEMeshExtrusionParamTypes = FEMeshParamsConstants.GetAvailableFEMeshExtrusionParamTypes(targetSpaceType);
            foreach (FEMeshExtrusionParams FEMeshExtrusionParam in DataCenter.Instance.FEMeshExtrusionParams)
            {
                if (!allowedFEMeshExtrusionParamTypes.Contains(EntityDataTypesMap.Convert(FEMeshExtrusionParam)))
                {
                    FEMeshExtrusionParamsToDelete.Add(FEMeshExtrusionParam);
                }
            }
            return FEMeshExtrusionParamsToDelete;
        }

        /// <summary>
        /// A condition goes when its data type is not offered for the target analysis type, or when
        /// its subject type is not offered for the target space type. The two tests are
        /// independent, so failing either one is enough.
        /// </summary>
        public static List<AmCondition> GetAmConditionsToDelete(AnalysisType targetAnalysisType, SpaceType targetSpaceType, IEnumerable<GmObject> geometryToDelete)
        {
            List<AmCondition> conditionsToDelete = new List<AmCondition>();
            EntityDataTypes[] allowedConditiontypes = AmConditionConstants.GetAvailableConditionTypes(targetAnalysisType);
            ConditionSubject[] allowedConditionSubjects = AmConditionConstants.GetAvailableConditionSubjects(targetSpaceType);
            foreach (AmCondition condition in DataCenter.Instance.AmConditions)
            {
                if (!allowedConditiontypes.Contains(EntityDataTypesMap.Convert(condition))
                    || !allowedConditionSubjects.Contains(condition.SubjectType))
                {
                    conditionsToDelete.Add(condition);
                }
            }
            return conditionsToDelete;
        }

        /// <summary>
        /// Monitors are judged only by subject type, against the subjects offered for the target
        /// space type.
        /// </summary>
        public static List<AmMonitor> GetAmMonitorsToDelete(AnalysisType targetAnalysisType, SpaceType targetSpaceType, IEnumerable<GmObject> geometryToDelete)
        {
            List<AmMonitor> monitorsToDelete = new List<AmMonitor>();
            MonitorSubject[] allowedMonitorSubjects = AmMonitorConstants.GetAvailableMonitorSubjects(targetSpaceType);
            foreach (AmMonitor monitor in DataCenter.Instance.AmMonitors)
            {
                if (!allowedMonitorSubjects.Contains(monitor.SubjectType))
                {
                    monitorsToDelete.Add(monitor);
                }
            }
            return monitorsToDelete;
        }

        /// <summary>
        /// Selections are judged only by their SelectionSubject, against the subjects offered for
        /// the target space type.
        /// </summary>
        public static List<AmSelection> GetAmSelectionsToDelete(AnalysisType targetAnalysisType, SpaceType targetSpaceType, IEnumerable<GmObject> geometryToDelete)
        {
            List<AmSelection> selectionsToDelete = new List<AmSelection>();
            AmSelectionSubject[] allowedSelectionSubjects = AmSelectionConstants.GetAvailableSelectionSubjects(targetSpaceType);
            foreach (AmSelection selection in DataCenter.Instance.AmSelections)
            {
                if (!allowedSelectionSubjects.Contains(selection.SelectionSubject))
                {
                    selectionsToDelete.Add(selection);
                }
            }
            return selectionsToDelete;
        }

        /// <summary>
        /// Load types and categories come back as int lists, so the enum values are cast before
        /// each lookup. Body-force load cases are kept whenever the target is dynamic, whatever the
        /// tables say.
        /// </summary>
        public static List<AmLoadCase> GetAmLoadCasesToDelete(AnalysisType targetAnalysisType, SpaceType targetSpaceType)
        {
            List<AmLoadCase> loadCasesToDelete = new List<AmLoadCase>();
            List<int> allowedLoadTypes = AmLoadCaseConstants.GetAvailableLoadTypes(targetAnalysisType);
            List<int> allowedLoadCategories = AmLoadCaseConstants.GetAvailableLoadCategories(targetAnalysisType);
            foreach (AmLoadCase loadCase in DataCenter.Instance.AmLoadCases)
            {
                if (targetAnalysisType == AnalysisType.Dynamic && loadCase.LoadType == LoadType.BodyForce) { continue; }
                // The spring load case goes with the last spring type (springLC), not by the offered types.
                if (loadCase.LoadType == LoadType.Spring) { continue; }

                if (!allowedLoadTypes.Contains((int)loadCase.LoadType) || !allowedLoadCategories.Contains((int)loadCase.LoadCategory))
                {
                    loadCasesToDelete.Add(loadCase);
                }

            }
            return loadCasesToDelete;
        }

        public static List<AmParameters> GetAmParametersToDelete(AnalysisType originAnalysisType, AnalysisType targetAnalysisType)
        {
            return null;
        }

        /// <summary>
        /// Tasks go when their data type is not offered for the target analysis type.
        /// </summary>
        public static List<AmTask> GetAmTasksToDelete(AnalysisType targetAnalysisType)
        {
            List<AmTask> taskToDelete = new List<AmTask>();
            EntityDataTypes[] allowedTaskTypes = AmTaskConstants.GetAvailableTaskTypes(targetAnalysisType);
            foreach (var task in DataCenter.Instance.AmTasks)
            {
                if (!allowedTaskTypes.Contains(EntityDataTypesMap.Convert(task)))
                {
                    taskToDelete.Add(task);
                }
            }
            return taskToDelete;
        }

        /// <summary>
        /// Collects everything that cannot exist after the analysis and space type change. Unlike
        /// the selection overload, nothing here is filtered for dependencies and no errors are
        /// recorded; the dictionary is only cleared.
        /// </summary>
        public static EntitiesGroup GetEntitiesToDelete(AnalysisType originAnalysisType, SpaceType originSpaceType,
            AnalysisType targetAnalysisType, SpaceType targetSpaceType)
        {
            _undeletableSelectedEntities.Clear();
            EntitiesGroup group = new EntitiesGroup();
            EntitiesGroup geometryGroupToDelete = GetGeometryToDelete(originSpaceType, targetSpaceType);
            // Only the GmObjects of the geometry group are carried into the result.
            group.AddGmObjects(geometryGroupToDelete.GmObjects);
            // Materials are computed first because all four element-type getters take them, so any
            // type that uses a doomed material goes with it.
            group.Materials = GetMaterialsToDelete(targetAnalysisType);
            List<ElementType> elementTypes = new List<ElementType>();
            elementTypes.AddRange(GetBETypesToDelete(targetSpaceType, group.Materials));
            elementTypes.AddRange(GetRETypeToDelete(targetAnalysisType, targetSpaceType, group.Materials));
            elementTypes.AddRange(GetInterfaceTypesToDelete(targetSpaceType, group.Materials));
            AmLoadCase springLC;
            elementTypes.AddRange(GetSpringTypesToDelete(targetSpaceType, group.Materials, out springLC));
            group.ElementTypes = elementTypes;
            group.FEMeshSizeParameters = GetFEMeshSizeParamsToDelete(targetSpaceType);
            group.FEMeshTypeParameters = GetFEMeshTypeParamsToDelete(targetSpaceType);
            group.FEMeshAdvancedParameters = GetFEMeshAdvancedParamsToDelete(targetSpaceType);
            group.FEMeshExtrusionParameters = GetFEMeshExtrusionParamsToDelete(targetSpaceType);
            group.BoundaryConditions = GetAmConditionsToDelete(targetAnalysisType, targetSpaceType, group.GmObjects);
            group.Monitors = GetAmMonitorsToDelete(targetAnalysisType, targetSpaceType, group.GmObjects);
            group.Selections = GetAmSelectionsToDelete(targetAnalysisType, targetSpaceType, group.GmObjects);
            group.LoadCases = GetAmLoadCasesToDelete(targetAnalysisType, targetSpaceType);
            // GetAmLoadCasesToDelete skips spring load cases, so this is the only way the spring
            // load case enters the list. The Contains test guards against adding it twice.
            if (springLC != null && !group.LoadCases.Contains(springLC))
            {
                group.LoadCases.Add(springLC);
            }
            group.SolutionParameters = GetAmParametersToDelete(originAnalysisType, targetAnalysisType);
            group.Tasks = GetAmTasksToDelete(targetAnalysisType);
            return group;
        }
        
        #endregion

        #region DELETE ENTITIES

        /// <summary>
        /// Removes everything in the group. Each helper skips a null list, so a partly filled group
        /// works. Users go before what they use: interval load cases, then intervals, then tasks;
        /// conditions before load cases; functions before materials, and materials before element
        /// types. Geometry runs from interfaces and solids down through surfaces and curves to
        /// points, so each object is detached from its lower objects while they still exist. The
        /// flag passed to each Remove is true only when a stamp is given.
        /// </summary>
        public static void DeleteEntities(EntitiesGroup group, CommandStamp stamp = null)
        {
            deleteFEMeshSizeParameters(group, stamp);
            deleteFEMeshTypeParameters(group, stamp);
            deleteFEMeshAdvancedParameters(group, stamp);
            deleteFEMeshExtrusionParameters(group, stamp);
            deleteGlobalParameters(group, stamp);

            deleteIntervalLoadCases(group, stamp);
            deleteIntervals(group, stamp);
            deleteTasks(group, stamp);
            deleteSolutionParameters(group, stamp);
            deleteBoundaryConditions(group, stamp);
            deleteLoadCases(group, stamp);
            deleteMonitors(group, stamp);
            deleteSelections(group, stamp);
            deleteFunctions(group, stamp);
            deleteConstructionProcesses(group, stamp);
            deleteMaterials(group, stamp);
            deleteElementTypes(group, stamp);
            deleteProfiles(group, stamp);
            deleteInterfaces2d(group, stamp);
            deleteInterfaces3d(group, stamp);
            deleteSolids(group, stamp);
            deleteSurfaces(group, stamp);
            deleteCurves(group, stamp);
            deletePoints(group, stamp);
        }

        /// <summary>
        /// Gathers every point, curve, surface and solid flagged as not valid and deletes them
        /// without a stamp. No dependency check runs, but the higher-first order of DeleteEntities
        /// still applies.
        /// </summary>
        public static void DeleteInvalidGeometry()
        {
            EntitiesGroup group = new EntitiesGroup();
            group.Points = DataCenter.Instance.GmPoints.Where(p => !p.IsValid).ToList();
            group.Curves = DataCenter.Instance.GmCurves.Where(c => !c.IsValid).ToList();
            group.Surfaces = DataCenter.Instance.GmSurfaces.Where(s => !s.IsValid).ToList();
            group.Solids = DataCenter.Instance.GmSolids.Where(s => !s.IsValid).ToList();
            DeleteEntities(group);
        }

        /// <summary>
        /// Unassigns the parameter from all its geometry before unregistering it, so no geometry
        /// keeps a link to a removed parameter. The three methods below do the same for the other
        /// mesh parameter kinds.
        /// </summary>
        private static void deleteFEMeshSizeParameters(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.FEMeshSizeParameters != null)
            {
                foreach (FEMeshSizeParams FEMeshSizeParam in group.FEMeshSizeParameters)
                {
                    FEMeshSizeParam.RemoveGmObjects(FEMeshSizeParam.GeometryEntities, true, stamp);
                    DataCenter.Instance.FEMeshSizeParams.Remove(FEMeshSizeParam.Id, stamp != null, stamp);
                }
            }
        }
    
        private static void deleteFEMeshTypeParameters(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.FEMeshTypeParameters != null)
            {
                foreach (FEMeshTypeParams FEMeshTypeParam in group.FEMeshTypeParameters)
                {
                    FEMeshTypeParam.RemoveGmObjects(FEMeshTypeParam.GeometryEntities, true, stamp);
                    DataCenter.Instance.FEMeshTypeParams.Remove(FEMeshTypeParam.Id, stamp != null, stamp);
                }
            }
        }

        private static void deleteFEMeshAdvancedParameters(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.FEMeshAdvancedParameters != null)
            {
                foreach (FEMeshAdvancedParams FEMeshAdvancedParam in group.FEMeshAdvancedParameters)
                {
                    FEMeshAdvancedParam.RemoveGmObjects(FEMeshAdvancedParam.GeometryEntities, true, stamp);
                    DataCenter.Instance.FEMeshAdvancedParams.Remove(FEMeshAdvancedParam.Id, stamp != null, stamp);
                }
            }
        }

        private static void deleteFEMeshExtrusionParameters(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.FEMeshExtrusionParameters != null)
            {
                foreach (FEMeshExtrusionParams FEMeshExtrusionParam in group.FEMeshExtrusionParameters)
                {
                    FEMeshExtrusionParam.RemoveGmObjects(FEMeshExtrusionParam.GeometryEntities, true, stamp);
                    DataCenter.Instance.FEMeshExtrusionParams.Remove(FEMeshExtrusionParam.Id, stamp != null, stamp);
                }
            }
        }

        /// <summary>
        /// With a stamp, every parameter's state is saved before any of them is unregistered, so
        /// undo can restore parameters that reference each other. A point that uses a deleted
        /// parameter keeps its place: the coordinates that use it become plain numbers, the others
        /// still follow their parameters. Registered entities are removed without a stamp, so that
        /// step is not separately undoable.
        /// </summary>
        private static void deleteGlobalParameters(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.GlobalParameters != null)
            {
                if (stamp != null)
                {
                    foreach (GlobalParameter param in group.GlobalParameters)
                    {
                        DataCenter.Instance.GlobalParameters.Save(param, stamp, true);
                    }
                }
                foreach (GlobalParameter param in group.GlobalParameters)
                {
                    // The points are copied into a list before the loop because freeing
                    // coordinates works on the same parameter's registrations. Each point is saved
                    // under the stamp before its coordinates change.
                    foreach (GmPoint point in param.RegisteredEntities.Keys.OfType<GmPoint>().ToList())
                    {
                        DataCenter.Instance.GmPoints.Save(point, stamp);
                        point.FreeCoordinatesUsing(param, stamp);
                    }
                    param.RemoveAllRegistredEntities(null);
                    DataCenter.Instance.GlobalParameters.Remove(param.Id, stamp != null, stamp);
                }
            }
        }
        
        /// <summary>
        /// Unregisters each task. Interval load cases and intervals listed in the group have
        /// already been taken out of their tasks by the two methods that run earlier.
        /// </summary>
        private static void deleteTasks(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.Tasks != null)
            {
                foreach (AmTask task in group.Tasks)
                {
                    DataCenter.Instance.AmTasks.Remove(task.Id, stamp != null, stamp);
                }
            }
        }

        /// <summary>
        /// With a stamp, each changed task is saved once, before any of its intervals is removed,
        /// so undo can restore the whole task. A task whose interval list is null is skipped.
        /// </summary>
        private static void deleteIntervals(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.Intervals != null)
            {
                foreach (var deleteIntervalPair in group.Intervals)
                {
                    AmTask changedTask = deleteIntervalPair.Key;
                    var intervals = deleteIntervalPair.Value;
                    if (intervals != null)
                    {
                        if (stamp != null)
                            DataCenter.Instance.AmTasks.Save(changedTask, stamp, true);
                        foreach (AmInterval interval in intervals)
                        {
                            changedTask.Intervals.Remove(interval);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks task, then interval, then interval load cases. When a stamp is given, each task is
        /// saved once before anything inside it changes. This is the step that removes the spring
        /// interval load cases queued by addElementTypesToDelete.
        /// </summary>
        private static void deleteIntervalLoadCases(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.IntervalLoadCases != null)
            {
                foreach (var deleteILCPair in group.IntervalLoadCases)
                {
                    AmTask changedTask = deleteILCPair.Key;
                    var intervalLoadCases = deleteILCPair.Value;
                    if (intervalLoadCases != null)
                    {
                        if (stamp != null) DataCenter.Instance.AmTasks.Save(changedTask, stamp, true);
                        foreach (var intervalLoadCasePair in intervalLoadCases)
                        {
                            AmInterval changedInterval = intervalLoadCasePair.Key;
                            var loadCases = intervalLoadCasePair.Value;
                            if (loadCases != null)
                            {
                                foreach (AmIntervalLoadCase intervalLoadCase in loadCases)
                                {
                                    changedInterval.IntervalLoadCases.Remove(intervalLoadCase);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Solution parameters are only unregistered; no links are cleared here.
        /// </summary>
        private static void deleteSolutionParameters(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.SolutionParameters != null)
            {
                foreach (AmParameters parameters in group.SolutionParameters)
                {
                    DataCenter.Instance.AmParameters.Remove(parameters.Id, stamp != null, stamp);
                }
            }
        }

        /// <summary>
        /// Detaches each condition from all its geometry and from its load case before
        /// unregistering it. Because this runs before deleteLoadCases, the load cases in the group
        /// are no longer tied to these conditions when they go.
        /// </summary>
        private static void deleteBoundaryConditions(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.BoundaryConditions != null)
            {
                foreach (AmCondition condition in group.BoundaryConditions)
                {
                    condition.RemoveAllGeometrySubjects(true, stamp);
                    condition.SetLoadCase(null, true, false, stamp);
                    DataCenter.Instance.AmConditions.Remove(condition.Id, stamp != null, stamp);
                }
            }
        }

        /// <summary>
        /// Load cases are only unregistered. Conditions in the group have already dropped their
        /// link to them.
        /// </summary>
        private static void deleteLoadCases(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.LoadCases != null)
            {
                foreach (AmLoadCase lc in group.LoadCases)
                {
                    DataCenter.Instance.AmLoadCases.Remove(lc.Id, stamp != null, stamp);
                }
            }
        }

        private static void deleteProfiles(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.Profiles != null)
            {
                foreach (var profile in group.Profiles)
                {
                    DataCenter.Instance.Profiles.Remove(profile.Id, stamp != null, stamp);
                }
            }
        }

        /// <summary>
        /// Monitors drop all their geometry subjects before they are unregistered.
        /// </summary>
        private static void deleteMonitors(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.Monitors != null)
            {
                foreach (AmMonitor monitor in group.Monitors)
                {
                    monitor.RemoveAllGeometrySubjects(true, stamp);
                    DataCenter.Instance.AmMonitors.Remove(monitor.Id, stamp != null, stamp);
                }
            }
        }

        /// <summary>
        /// After removing the selections and their geometry links, scans every condition that may
        /// be assigned only through a selection. It drops each assigned object whose AmSelection is
        /// null. Iterating a copy of AssignedGeometry lets the removal change that collection
        /// during the loop. The scan runs only when the group has a selection list.
        /// </summary>
        private static void deleteSelections(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.Selections != null)
            {
                foreach (AmSelection selection in group.Selections)
                {
                    selection.RemoveAllGeometrySubjects(true, stamp);
                    DataCenter.Instance.AmSelections.Remove(selection.Id, stamp != null, stamp);
                }
                foreach (AmCondition condition in DataCenter.Instance.AmConditions)
                {
                    if (condition.CanAssignOnlyToSelection)
                    {
                        foreach (GmObject geometryToRemove in condition.AssignedGeometry.ToArray())
                        {
                            if (geometryToRemove.AmSelection == null)
                            {
                                condition.RemoveGeometrySubject(geometryToRemove, true, stamp);
                            }
                        }
                    }
                }
            }
        }

        private static void deleteFunctions(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.Functions != null)
            {
                foreach (AmFunction function in group.Functions)
                {
                    DataCenter.Instance.AmFunctions.Remove(function.Id, stamp != null, stamp);
                }
            }
        }

        /// <summary>
        /// Each construction process is cleared from all its geometry before it is unregistered.
        /// </summary>
        private static void deleteConstructionProcesses(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.ConstructionProcesses != null)
            {
                foreach (AmConstructionProcess constructionProcess in group.ConstructionProcesses)
                {
                    constructionProcess.RemoveAllGeometry(true, stamp);
                    DataCenter.Instance.AmConstructionProcesses.Remove(constructionProcess.Id, stamp != null, stamp);
                }
            }
        }
        /// <summary>
        /// Materials are only unregistered here. Element types in the group drop their material in
        /// deleteElementTypes, which runs next.
        /// </summary>
        private static void deleteMaterials(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.Materials != null)
            {
                foreach (Material material in group.Materials)
                {
                    DataCenter.Instance.Materials.Remove(material.Id, stamp != null, stamp);
                }
            }
        }

        /// <summary>
        /// For each element type, the method drops the material, clears construction processes on
        /// the type's geometry, and then finds the conditions across the whole geometry hierarchy
        /// that may lose meaning. After that it releases the geometry and unregisters the type.
        /// Once all types are done, the flagged conditions are shown to the user, who decides
        /// whether to strip their unsupported geometry.
        /// </summary>
        private static void deleteElementTypes(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.ElementTypes != null)
            {
                List<AmCondition> conditionToDelete = new List<AmCondition>();
                foreach (ElementType elementType in group.ElementTypes)
                {
                    elementType.SetMaterial(null, stamp);
                    foreach (GmObject geometryEntity in elementType.GeometryEntities)
                    {
                        if (geometryEntity.ConstructionProcess != null)
                        {
                            geometryEntity.SetConstructionProcess(null, true, false, stamp);
                        }
                    }
                    // Gathers the complete hierarchy of the type's geometry and every condition on
                    // any object in it. Distinct removes conditions that sit on several of those
                    // objects.
                    IEnumerable<AmCondition> allGeometryConditions = AtenaStudio.Preprocessor.Data.GeometricModel.TopologyExplorer.GetCompleteGeometryHiarchy
                        (elementType.GeometryEntities.OfType<GmPoint>(), elementType.GeometryEntities.OfType<GmCurve>(), elementType.GeometryEntities.OfType<GmSurface>(),
                        elementType.GeometryEntities.OfType<GmSolid>(), elementType.GeometryEntities.OfType<GmInterface2d>(), elementType.GeometryEntities.OfType<GmInterface3d>())
                        .GmObjects.SelectMany(c => c.AmConditions).ToList().Distinct();
                    // Splits those conditions. Those whose type is in ElTypeOnEntityStrictlyFilter
                    // form conditionToKeep; the rest form conditionToVerify.
                    IEnumerable<AmCondition> conditionToKeep = allGeometryConditions.Where(c => AmConditionConstants.ElTypeOnEntityStrictlyFilter.Contains((int)c.ConditionType)).ToList();
                    IEnumerable<AmCondition> conditionToVerify = allGeometryConditions.Except(allGeometryConditions.Where(c => AmConditionConstants.ElTypeOnEntityStrictlyFilter.Contains((int)c.ConditionType)));
                    // For 3D, 3D beam and 3D shell geometry, strict conditions assigned to any
                    // solid are flagged. Any other condition is flagged unless at least one of its
                    // assigned curves or surfaces has an element type.
                    if (elementType.Geometry is Geometry3D || elementType.Geometry is GeometryBeam3D || elementType.Geometry is GeometryShell3D)
                    {
                        conditionToDelete = conditionToKeep.Where(c => c.AssignedGeometry.Any(g => g is GmSolid)).ToList();
                        foreach (AmCondition condition in conditionToVerify)
                        {
                            if (!condition.AssignedGeometry.Any(g => ((g as GmCurve)?.ElementType != null) || ((g as GmSurface)?.ElementType != null)))
                            {
                                conditionToDelete.Add(condition);
                            }
                        }
                    }
                    else if (elementType.Geometry is Geometry2D || elementType.Geometry is GeometryShell2D)
                    {
                        // For 2D and 2D shell geometry, strict conditions on any surface are
                        // flagged. Another condition is added once for each assigned surface none
                        // of whose parent solids has an element type, so it can appear more than
                        // once; the Distinct calls in the message absorb that.
                        conditionToDelete = conditionToKeep.Where(c => c.AssignedGeometry.Any(g => g is GmSurface)).ToList();
                        foreach (AmCondition condition in conditionToVerify)
                        {
                            foreach (var geometry in condition.AssignedGeometry.OfType<GmSurface>())
                            {
                                if (!geometry.ParentSolids.Any(s => s.ElementType != null))
                                {
                                    conditionToDelete.Add(condition);
                                }
                            }
                        }
                    }
                    else if (elementType.Geometry is GeometryBeam1D)
                    {
                        // For 1D beams, strict conditions assigned to any curve are flagged.
                        conditionToDelete = conditionToKeep.Where(c => c.AssignedGeometry.Any(g => g is GmCurve)).ToList();
                        foreach (AmCondition condition in conditionToVerify)
                        {
                            foreach (var geometry in condition.AssignedGeometry.OfType<GmSimpleCurve>())
                            {
                                // For 1D beam types, a condition is flagged once for each assigned
                                // simple curve none of whose parent surfaces, and none of their
                                // solids, has an element type.
                                if ((geometry as GmSimpleCurve).ParentSurfaces.Any(c => c.ElementType != null) == false)
                                {
                                    if ((geometry as GmSimpleCurve).ParentSurfaces.Any(c => c.ParentSolids.Any(s => s.ElementType != null)) == false)
                                        conditionToDelete.Add(condition);
                                }
                            }
                        }
                    }
                    // Releases all of the type's geometry and unregisters the type.
                    elementType.RemoveAllGeometry(true, stamp);
                    DataCenter.Instance.ElementTypes.Remove(elementType.Id, stamp != null, stamp);
                }
                // The question is skipped while ActiveState.Deserializing is set. The text has one
                // line per condition type in the form "type name (count): condition names", so two
                // flagged conditions of one type give a count of 2, followed by their names joined
                // by ToStringSeparatedByComma.
                if (conditionToDelete.Count > 0 && !ActiveState.Deserializing)
                {
                    string question = Messages.AssignedBCMessage + "\n\n";
                    foreach (ConditionType type in conditionToDelete.Select(ac => ac.ConditionType).Distinct())
                    {
                        List<AmCondition> bycondition = conditionToDelete.Where(c => c.ConditionType == type).Distinct().ToList();
                        question += string.Format("{0} ({1}): {2}\n", type.GetName(), bycondition.Count, bycondition.Select(p => p.Name).ToArray().ToStringSeparatedByComma());
                    }
                    question += "\n";
                    question += Messages.AssignedBCMessageQuestion;
                    // The default button is No. Answering No removes, from each flagged condition,
                    // every assigned object that no longer has an element type. Yes leaves the
                    // conditions as they are.
                    if (MessageBoxStd.Show(MessageType.Question, Messages.AssignedBCCaption, question, MessageBoxButton.YesNo, MessageBoxDefaultButton.No) == MessageBoxResult.No)
                    {
                        foreach (ElementType elementType in group.ElementTypes)
                        {
                            foreach (AmCondition bc in conditionToDelete)
                            {
                                foreach (GmObject geo in bc.AssignedGeometry.Where(g => g.ElementType == null).ToArray())
                                {
                                    bc.RemoveGeometrySubject(geo, true, stamp);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The interface drops its element type, and both curves drop it as their parent interface,
        /// before it is unregistered. The curves themselves stay in the project.
        /// </summary>
        private static void deleteInterfaces2d(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.Interfaces2d != null)
            {
                foreach (GmInterface2d Interface2d in group.Interfaces2d)
                {
                    Interface2d.SetElementType(null, true, false, stamp);
                    Interface2d.FirstCurve.SetParentInterface(null, false, stamp);
                    Interface2d.SecondCurve.SetParentInterface(null, false, stamp);
                    DataCenter.Instance.GmInterfaces2d.Remove(Interface2d.Id, stamp != null, stamp);
                }
            }
        }

        /// <summary>
        /// Same steps for 3D interfaces: element type unset and both surfaces unlinked; the
        /// surfaces are kept.
        /// </summary>
        private static void deleteInterfaces3d(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.Interfaces3d != null)
            {
                foreach (GmInterface3d Interface3d in group.Interfaces3d)
                {
                    Interface3d.SetElementType(null, true, false, stamp);
                    Interface3d.FirstSurface.SetParentInterface(null, false, stamp);
                    Interface3d.SecondSurface.SetParentInterface(null, false, stamp);
                    DataCenter.Instance.GmInterfaces3d.Remove(Interface3d.Id, stamp != null, stamp);
                }
            }
        }

        /// <summary>
        /// Clears every assignment the solid holds and detaches it from conditions and monitors.
        /// Its boundary faces drop it as parent and lose any fixing to a geometry mesh. Hole solids
        /// go with their parent: their faces drop them as parent and they are unregistered here,
        /// before the solid itself.
        /// </summary>
        private static void deleteSolids(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.Solids != null)
            {
                foreach (GmSolid solid in group.Solids)
                {
                    solid.SetElementType(null, true, false, stamp);
                    solid.SetFEMeshSizeParams(null, true, false, stamp);
                    solid.SetFEMeshTypeParams(null, true, false, stamp);
                    solid.SetFEMeshAdvancedParams(null, true, false, stamp);
                    solid.SetFEMeshExtrusionParams(null, true, false, stamp);
                    solid.SetConstructionProcess(null, true, false, stamp);
                    solid.SetSelection(null, true, false, stamp);
                    // Only macro-element solids carry an interface type that needs unsetting.
                    GmMacroElementSolid macroElementSolid = solid as GmMacroElementSolid;
                    if (macroElementSolid != null)
                    {
                        macroElementSolid.UnsetInterfaceType(stamp);
                    }
                    // Loops over copies so that the loops stay valid if a removal changes the
                    // solid's condition or monitor collections.
                    foreach (AmCondition condition in solid.AmConditions.ToArray())
                    {
                        condition.RemoveGeometrySubject(solid, true, stamp);
                    }
                    foreach (AmMonitor monitor in solid.AmMonitors.ToArray())
                    {
                        monitor.RemoveGeometrySubject(solid, true, stamp);
                    }
                    if (solid.OuterBoundary != null)
                    {
                        foreach (GmSurface surface in solid.OuterBoundary.Faces)
                        {
                            surface.RemoveParentSolid(solid, stamp);
                            if (surface.FixedToGeometryMesh != null)
                            {
                                surface.FixOnGeometryMesh(null, true, false, stamp);
                            }
                        }
                        if (solid.HasHoleSolids)
                        {
                            foreach (GmSolid holeSolid in solid.HoleSolids)
                            {
                                foreach (GmSurface surface in holeSolid.OuterBoundary.Faces)
                                {
                                    surface.RemoveParentSolid(holeSolid, stamp);
                                }
                                DataCenter.Instance.GmSolids.Remove(holeSolid.Id, stamp != null, stamp);
                            }
                        }
                    }
                    DataCenter.Instance.GmSolids.Remove(solid.Id, stamp != null, stamp);
                }
            }
        }

        /// <summary>
        /// Same pattern one level down. Assignments, parent interface, conditions and monitors are
        /// cleared, then the boundary edges drop the surface as parent and lose any mesh fixing.
        /// Hole surfaces are removed only while still registered, so a hole already removed earlier
        /// is not removed twice.
        /// </summary>
        private static void deleteSurfaces(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.Surfaces != null)
            {
                foreach (GmSurface surface in group.Surfaces)
                {
                    surface.SetSpringType(null, true, false, stamp);
                    surface.SetElementType(null, true, false, stamp);
                    surface.SetFEMeshSizeParams(null, true, false, stamp);
                    surface.SetFEMeshTypeParams(null, true, false, stamp);
                    surface.SetFEMeshAdvancedParams(null, true, false, stamp);
                    surface.SetParentInterface(null, true, stamp);
                    surface.SetConstructionProcess(null, true, false, stamp);
                    surface.SetSelection(null, true, false, stamp);
                    foreach (AmCondition condition in surface.AmConditions.ToArray())
                    {
                        condition.RemoveGeometrySubject(surface, true, stamp);
                    }
                    foreach (AmMonitor monitor in surface.AmMonitors.ToArray())
                    {
                        monitor.RemoveGeometrySubject(surface, true, stamp);
                    }
                    if (surface.OuterBoundary != null)
                    {
                        foreach (Data.GeometricModel.GmSimpleCurve c in surface.OuterBoundary.Edges)
                        {
                            c.RemoveParentSurface(surface, stamp);
                            if (c.FixedToGeometryMesh != null)
                            {
                                c.FixOnGeometryMesh(null, true, false, stamp);
                            }
                        }
                        if (surface.HasHoleSurfaces)
                        {
                            foreach (GmSurface holeSurface in surface.HoleSurfaces)
                            {
                                if (DataCenter.Instance.GmSurfaces.ContainsKey(holeSurface.Id))
                                {
                                    foreach (Data.GeometricModel.GmSimpleCurve c in holeSurface.OuterBoundary.Edges)
                                    {
                                        c.RemoveParentSurface(holeSurface, stamp);
                                    }
                                    DataCenter.Instance.GmSurfaces.Remove(holeSurface.Id, stamp != null, stamp);
                                }
                            }
                        }
                        // A trim surface also takes its background surface, with that surface's
                        // boundary curves and vertices, but only while the background is still
                        // registered. These curves and points are unregistered directly, without
                        // the detaching steps of deleteCurves and deletePoints.
                        if (surface is GmTrimSurface)
                        {
                            var ts = surface as GmTrimSurface;
                            if (DataCenter.Instance.GmSurfaces.ContainsKey(ts.BackgroundSurface.Id))
                            {
                                DataCenter.Instance.GmSurfaces.Remove(ts.BackgroundSurface.Id, stamp != null, stamp);
                                foreach (Data.GeometricModel.GmSimpleCurve c in ts.BackgroundSurface.OuterBoundary.Edges)
                                {
                                    DataCenter.Instance.GmCurves.Remove(c.Id, stamp != null, stamp);
                                }
                                foreach (GmPoint v in ts.BackgroundSurface.OuterBoundary.Vertices)
                                {
                                    DataCenter.Instance.GmPoints.Remove(v.Id, stamp != null, stamp);
                                }
                            }
                        }
                    }
                    DataCenter.Instance.GmSurfaces.Remove(surface.Id, stamp != null, stamp);
                }
            }
        }

        /// <summary>
        /// Simple curves clear their spring type and parent interface. A compound curve first
        /// removes its registered segment curves, detaching each from the compound's endpoints, and
        /// then its registered inner segment vertices. Every curve then clears its assignments,
        /// conditions and monitors, leaves its endpoints' parent lists, and unfixes those endpoints
        /// from any geometry mesh before it is unregistered.
        /// </summary>
        private static void deleteCurves(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.Curves != null)
            {
                foreach (GmCurve curve in group.Curves)
                {
                    if (curve is GmSimpleCurve)
                    {
                        (curve as GmSimpleCurve).SetSpringType(null, true, false, stamp);
                        (curve as GmSimpleCurve).SetParentInterface(null, true, stamp);
                    }
                    else if (curve is GmCompoundCurve)
                    {
                        GmCompoundCurve cc = curve as GmCompoundCurve;
                        foreach (var simpleCurve in cc.SegmentCurves.ToArray())
                        {
                            // The ContainsKey guard skips segments that are already gone, for
                            // example ones listed in the group and removed earlier in this loop.
                            if (DataCenter.Instance.GmCurves.ContainsKey(simpleCurve.Id))
                            {
                                // The endpoint may already have dropped this segment, so the
                                // parent link is removed only when the point still holds it.
                                if (cc.StartPoint != null && cc.StartPoint.ParentCurves.Contains(simpleCurve))
                                {
                                    cc.StartPoint?.RemoveParentCurve(simpleCurve, stamp);
                                }
                                if (cc.EndPoint != null && cc.EndPoint.ParentCurves.Contains(simpleCurve))
                                {
                                    cc.EndPoint.RemoveParentCurve(simpleCurve, stamp);
                                }
                                DataCenter.Instance.GmCurves.Remove(simpleCurve.Id, stamp != null, stamp);
                            }
                        }
                        foreach (GmPoint ip in cc.InnerSegmentVertices.ToArray())
                        {
                            if (DataCenter.Instance.GmPoints.ContainsKey(ip.Id))
                            {
                                DataCenter.Instance.GmPoints.Remove(ip.Id, stamp != null, stamp);
                            }
                        }
                    }
                    curve.SetElementType(null, true, false, stamp);
                    curve.SetFEMeshSizeParams(null, true, false, stamp);
                    curve.SetFEMeshAdvancedParams(null, true, false, stamp);
                    curve.SetConstructionProcess(null, true, false, stamp);
                    curve.SetSelection(null, true, false, stamp);
                    foreach (AmCondition condition in curve.AmConditions.ToArray())
                    {
                        condition.RemoveGeometrySubject(curve, true, stamp);
                    }
                    foreach (AmMonitor monitor in curve.AmMonitors.ToArray())
                    {
                        monitor.RemoveGeometrySubject(curve, true, stamp);
                    }
                    if (curve.StartPoint != null)
                    {
                        curve.StartPoint.RemoveParentCurve(curve, stamp);
                    }
                    if (curve.EndPoint != null)
                    {
                        curve.EndPoint.RemoveParentCurve(curve, stamp);
                    }
                    if (curve.StartPoint != null && curve.StartPoint.FixedToGeometryMesh != null)
                    {
                        curve.StartPoint.FixOnGeometryMesh(null, true, false, stamp);
                    }
                    if (curve.EndPoint != null && curve.EndPoint.FixedToGeometryMesh != null)
                    {
                        curve.EndPoint.FixOnGeometryMesh(null, true, false, stamp);
                    }
                    DataCenter.Instance.GmCurves.Remove(curve.Id, stamp != null, stamp);
                }
            }
        }

        /// <summary>
        /// Points whose coordinates hold expressions are unregistered from every global parameter
        /// used in those expressions, so no parameter keeps a removed point registered. All
        /// assignments, conditions and monitors are then cleared before the point is unregistered.
        /// </summary>
        private static void deletePoints(EntitiesGroup group, CommandStamp stamp)
        {
            if (group.Points != null)
            {
                foreach (GmPoint point in group.Points)
                {
                    foreach (ValueOrExpression voe in point.ValuesOrExpressions.ValuesOrExpressions)
                    {
                        if (voe.IsDefinedExpression)
                        {
                            foreach (GlobalParameter param in voe.ExpressionObject.IncludedParameters)
                            {
                                param.UnregisterEntity(point, stamp);
                            }
                        }
                    }
                    point.SetSpringType(null, true, false, stamp);
                    point.SetElementType(null, true, false, stamp);
                    point.SetFEMeshSizeParams(null, true, false, stamp);
                    point.SetFEMeshAdvancedParams(null, true, false, stamp);
                    point.SetConstructionProcess(null, true, false, stamp);
                    point.SetSelection(null, true, false, stamp);

                    foreach (AmCondition condition in point.AmConditions.ToArray())
                    {
                        condition.RemoveGeometrySubject(point, true, stamp);
                    }
                    foreach (AmMonitor monitor in point.AmMonitors.ToArray())
                    {
                        monitor.RemoveGeometrySubject(point, true, stamp);
                    }
                    unregisterPointFromIncludedParameters(point, stamp);
                    DataCenter.Instance.GmPoints.Remove(point.Id, stamp != null, stamp);
                }
            }
        }

        /// <summary>
        /// Checks X, Y and Z in turn. A coordinate counts only when it holds a defined expression
        /// whose IncludedParameters list is not null.
        /// </summary>
        private static void unregisterPointFromIncludedParameters(GmPoint point, CommandStamp stamp)
        {
            if (point.ValueOrExpressionX.IsDefinedExpression && point.ValueOrExpressionX.ExpressionObject.IncludedParameters != null)
            {
                foreach (GlobalParameter parameter in point.ValueOrExpressionX.ExpressionObject.IncludedParameters)
                {
                    parameter.UnregisterEntity(point, stamp);
                }
            }
            if (point.ValueOrExpressionY.IsDefinedExpression && point.ValueOrExpressionY.ExpressionObject.IncludedParameters != null)
            {
                foreach (GlobalParameter parameter in point.ValueOrExpressionY.ExpressionObject.IncludedParameters)
                {
                    parameter.UnregisterEntity(point, stamp);
                }
            }
            if (point.ValueOrExpressionZ.IsDefinedExpression && point.ValueOrExpressionZ.ExpressionObject.IncludedParameters != null)
            {
                foreach (GlobalParameter parameter in point.ValueOrExpressionZ.ExpressionObject.IncludedParameters)
                {
                    parameter.UnregisterEntity(point, stamp);
                }
            }
        }

        #endregion

        #region OTHER

        /// <summary>
        /// Creates the list only when it is null, so a list already filled by an earlier step keeps
        /// its items. Passing by ref needs the group's members to be fields, since C# cannot pass a
        /// property by ref.
        /// </summary>
        private static void initializeListIfNot<T>(ref List<T> list)
        {
            if (list == null)
            {
                list = new List<T>();
            }
        }
        #endregion
    }
}
