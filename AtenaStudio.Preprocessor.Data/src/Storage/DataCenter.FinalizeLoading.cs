/*
 * Finishes loading a project after an import, merge or deserialization, running a fixed series of
 * steps on the shared DataCenter instance and the ActiveState flags. It adds spring and transport
 * load cases, raises reset notifications and fills sub-collections, then repairs geometry. While
 * importing it deletes unused entities, limited to merged ones when a merge list exists. It then
 * moves batch messages into the log, clears the loading flags, refreshes parameter units and
 * geometry links, and makes interfaces extrudable after a geometry import. Finally it runs plugin
 * scripts, rebuilds render objects and unlocks before raising ModelWasLoaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.Storage
{
    public sealed partial class DataCenter : ObservableObject
    {
        /// <summary>
        /// The order matters: wasImporting is read before the cleanup block clears Importing, and
        /// Unlock plus ModelWasLoaded come last, once every collection and link is in its final
        /// state.
        /// </summary>
        public void FinalizeImportingOrDeserializing()
        {
            AmLoadCase.AddLoadCaseForSpring(false, null);
            AmLoadCase.AddOrRemoveTransportLoadCase();
            RaiseAllCollectionAndPropertyChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            // Sub-collections are filled only after the reset notification, so the geometry repair
            // below works on complete collections.
            AddAllItemsToSubCollections();

            TopologyModifier.SubdivideAllClosedCurvesToTwoParts(null);
            EntitiesDeleteHelper_New.DeleteInvalidGeometry();

            // Captured before the cleanup below and the flags are cleared; it decides below
            // whether interfaces are made extrudable (not after a materials-only import, which
            // brings no geometry).
            var wasImporting = ActiveState.Importing && ActiveState.Log?.LogType != LogType.GIDmaterialsImport;

            // delete unused entities after importing
            if (ActiveState.Log != null && ActiveState.Log.LogType != LogType.GeometryControl && ActiveState.Log.LogType != LogType.GeometryRepair && ActiveState.Log.LogType != LogType.GIDmaterialsImport && ActiveState.Importing)
            {
                // The unused-entity cleanup below runs only while importing and only when the log
                // type is neither verification nor general output, nor a materials-only import,
                // whose materials and element types no geometry uses yet. After a merge it deletes
                // only what the merge brought in; the project's own entities stay.
                Func<IProjectEntity, bool> cameIn = e => _mergedEntities == null || _mergedEntities.Contains(e);
                // Load cases with no conditions count as unused, but spring load cases are always
                // kept even when they are empty.
                var unusedEntities = new EntitiesGroup()
                {
                    ElementTypes = Instance.ElementTypes.Where(e => !e.IsUsed && cameIn(e)).ToList(),
                    LoadCases = Instance.AmLoadCases.Where(lc => lc.AllConditions.Count() == 0 && lc.LoadType != LoadType.Spring && cameIn(lc)).ToList(),
                };
                // Iterates a snapshot because the loop appends to the same list; each NATM
                // support-force case also pulls in its ConnectedLoadCase.
                foreach (var loadCase in unusedEntities.LoadCases.ToArray())
                {
                    if (loadCase.LoadType == LoadType.NATMSupportForces)
                    {
                        unusedEntities.LoadCases.Add(loadCase.ConnectedLoadCase);
                    }
                }

                // Each interval link is detached from its interval before deletion, and a snapshot
                // is used so removals do not disturb the enumeration.
                foreach (var loadCase in unusedEntities.LoadCases)
                {
                    foreach (var interval in loadCase.IntervalLoadCases.ToArray())
                    {
                        interval.Interval.IntervalLoadCases.Remove(interval);
                    }
                }

                // Importing is cleared before the deletions run, so the delete helper works in
                // normal mode.
                ActiveState.Importing = false;

                // Solution parameters are collected only now, after the first groups are built,
                // but they go into the same deletion call.
                unusedEntities.SolutionParameters = Instance.AmParameters.Where(p => !p.IsUsed && cameIn(p)).ToList();
                EntitiesDeleteHelper_New.DeleteEntities(unusedEntities);
                var unusedMaterialsGroup = new EntitiesGroup() { Materials = Instance.Materials.ToArray().Where(e => !e.IsUsed && cameIn(e)).ToList() };
                EntitiesDeleteHelper_New.DeleteEntities(unusedMaterialsGroup);
                // The material list is rebuilt from the current collection after the first
                // deletion, so it reflects whatever that pass changed.
                unusedMaterialsGroup.Materials = Instance.Materials.ToArray().Where(e => !e.IsUsed && cameIn(e)).ToList();
                EntitiesDeleteHelper_New.DeleteEntities(unusedMaterialsGroup);
                // Clearing the merge list makes later cleanups treat every entity as eligible
                // again.
                _mergedEntities = null;

                // Defaults are re-added after deletion so any required default item that was
                // removed as unused comes back.
                DataHelper.AddDefaultItemsToDataCenter(false);
            }

            #region Importing codes

            #region Logging

            // Batch errors and warnings are copied into the active log only when a log exists;
            // otherwise they stay in CcMessageLog.
            if (ActiveState.Log != null)
            {
                if (CcMessageLog.BatchHasErrors)
                {
                    foreach (var error in CcMessageLog.BatchErrors())
                    {
                        ActiveState.Log.Error(error);
                    }
                }
                if (CcMessageLog.BatchHasWarnings)
                {
                    foreach (var warning in CcMessageLog.BatchWarnings())
                    {
                        ActiveState.Log.Warning(warning);
                    }
                }
            }
            // Batch mode is turned off whether or not a log was present.
            ActiveState.DataCenterBatchMode = false;

            #endregion

            #endregion

            // Importing may already be false from the cleanup block; here all three loading flags
            // are reset unconditionally.
            ActiveState.Importing = false;
            ActiveState.Deserializing = false;
            ActiveState.DeserializingImportingWorker = null;

            // Picks the first layer marked active, or null if no layer is active.
            ActiveState.Layer = _instance.Layers.FirstOrDefault(l => l.IsActive);

            // Refreshes unit-dependent available values for material parameters: those of each
            // sub-generator, those of the material itself and those of its main generator.
            foreach (var mat in Instance.Materials)
            {
                foreach (var gen in mat.SubGenerators.Values)
                {
                    foreach (var templateParameter in gen.Parameters.Values.OfType<RealTemplateParameter<Material>>())
                    {
                        templateParameter.UpdateAvailableValuesWithUnit();
                    }
                }
                foreach (var templateParameter in mat.Parameters.Values.OfType<RealTemplateParameter<Material>>())
                {
                    templateParameter.UpdateAvailableValuesWithUnit();
                }

                foreach (var templateParameter in mat.Generator.Parameters.Values.OfType<RealTemplateParameter<Material>>())
                {
                    templateParameter.UpdateAvailableValuesWithUnit();
                }
            }
            // Element types and conditions get the same refresh, but only for their sub-generator
            // parameters.
            foreach (var et in Instance.ElementTypes)
            {
                foreach (var gen in et.SubGenerators.Values)
                {
                    foreach (var templateParameter in gen.Parameters.Values.OfType<RealTemplateParameter<ElementType>>())
                    {
                        templateParameter.UpdateAvailableValuesWithUnit();
                    }
                }
            }
            foreach (var amCondition in Instance.AmConditions)
            {
                foreach (var gen in amCondition.SubGenerators.Values)
                {
                    foreach (var templateParameter in gen.Parameters.Values.OfType<RealTemplateParameter<AmCondition>>())
                    {
                        templateParameter.UpdateAvailableValuesWithUnit();
                    }
                }
            }

            // Rebuilds the link in both directions: the child geometry points to its fixing mesh,
            // and the mesh lists the child among its FixedGeometryChildren.
            foreach (var go in Instance.GmObjects)
            {
                if (go.FixedToGeometryMesh != null)
                {
                    go.CcGeometry.FixedGeometry = go.FixedToGeometryMesh.CcGeometry;
                    go.FixedToGeometryMesh.CcGeometry.FixedGeometryChildren.Add(go.CcGeometry);
                }
            }
            MaterialConstants.UpdateUnitsBaseSystems();
            
            UpdateAllLinkIds();

            // Skipped on plain deserialization and materials-only imports, since wasImporting is
            // false then.
            if (wasImporting)
            {
                TopologyModifier.MakeExtrudable(null, Instance.GmInterfaces3d, null, out List<GmObject> fixedInterfaces3d, out List<GmObject> unfixedInterfaces3d, out List<GmObject> alreadyExtrudableInterfaces3d, out string idString);
                writeResultMessageForExtrudableMake(fixedInterfaces3d, unfixedInterfaces3d, alreadyExtrudableInterfaces3d, "interfaces 3d");

                TopologyModifier.MakeInterfaces2dExtrudable(Instance.GmInterfaces2d, null, out List<GmInterface2d> fixedInterfaces2d, out List<GmInterface2d> unfixedInterfaces2d, out List<GmInterface2d> alreadyExtrudableInterfaces2d);
                writeResultMessageForExtrudableMake(fixedInterfaces2d, unfixedInterfaces2d, alreadyExtrudableInterfaces2d, "interfaces 2d");
            }

            // ActiveState points at the current plugin while its deserialize script and on-change
            // functions run, and is reset to null afterwards.
            foreach (var plugin in Plugins)
            {
                ActiveState.TemplatedObject = plugin;
                ActiveState.PluginObject = plugin;

                if (plugin.DeserializeScript != null)
                {
                    // The script output is discarded; the trailing false is passed through
                    // unchanged.
                    ScriptManager.Instance.ExecuteScript(plugin.DeserializeScript, out var _, false);
                }

                plugin.ExecuteAllOnChangeFunctions();

                ActiveState.PluginObject = null;
                ActiveState.TemplatedObject = null;
            }

            // Render objects are created only after plugins have run, and the bounding box is
            // flagged for recalculation.
            CreateRBOs();
            NeedToUpdateBoundingBox = true;
            Unlock();

            ModelWasLoaded?.Invoke();

        }

        /// <summary>
        /// Whenever the analysis type changes, the default items are re-added the same way they are
        /// after an import cleanup.
        /// </summary>
        private void ProjectSettings_AnalysisTypeChanged(object sender, EventArgs e)
        {
            DataHelper.AddDefaultItemsToDataCenter(false);
        }

        /// <summary>
        /// Writes up to three messages for one entity kind, each naming the count and the
        /// comma-separated Ids; a null or empty list writes nothing. For example, two fixed 3d
        /// interfaces give a success message ending "(2): " followed by their two Ids, while
        /// unfixed items give a warning and already extrudable ones give info.
        /// </summary>
        private void writeResultMessageForExtrudableMake<T>(List<T> fixedItems, List<T> unfixedItems, List<T> alreadyExtrudableItems, string entityName) where T : IProjectEntity
        {
            if (fixedItems != null && fixedItems.Count > 0)
            {
                MessageLoggingCenter.Instance.SuccessMessage($"Following {entityName} were made extrudable ({fixedItems.Count}): " +
                    $"{fixedItems.Select(f => f.Id).ToArray().ToStringSeparatedByComma()}");
            }
            if (unfixedItems != null && unfixedItems.Count > 0)
            {
                MessageLoggingCenter.Instance.WarningMessage($"Following {entityName} couldn't be made extrudable ({unfixedItems.Count}): " +
                    $"{unfixedItems.Select(f => f.Id).ToArray().ToStringSeparatedByComma()}");
            }
            if (alreadyExtrudableItems != null && alreadyExtrudableItems.Count > 0)
            {
                MessageLoggingCenter.Instance.InfoMessage($"Following {entityName} were already extrudable ({alreadyExtrudableItems.Count}): " +
                    $"{alreadyExtrudableItems.Select(f => f.Id).ToArray().ToStringSeparatedByComma()}");
            }
        }
    }
}
