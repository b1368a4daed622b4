/*
 * Deletes a set of layers, together with every sublayer under them, as an undoable and scriptable
 * command reached through the shared Instance. DoExecute sends a plain layer list down the
 * interactive path and sends a tuple built by TryParseScript down the scripting path. Both paths
 * end in deleteLayers. It collects the subtree and selects its visible geometry to work out what
 * can be removed. It asks the user unless scripting, then saves state, picks or creates a new
 * active layer, moves leftover geometry onto it, deletes entities and layers, and records a script
 * line. Undo and Redo replay every collection the delete can touch under the stamp, then reload
 * the layer tree and redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Settings;
using System.Text;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// The layers and their geometry live in DataCenter; the command only walks them and records
    /// its changes under a CommandStamp so Undo and Redo can replay them.
    /// </summary>
    public sealed class LayersDeleteCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Built once by the static constructor; the private constructor stops any other instance
        /// being made.
        /// </summary>
        private static readonly LayersDeleteCommand _instance;

        static LayersDeleteCommand()
        {
            _instance = new LayersDeleteCommand();
        }

        public static LayersDeleteCommand Instance => _instance;

        #region Constructors

        private LayersDeleteCommand() : base(string.Empty) { }

        #endregion 

        #region Overriden Methods

        /// <summary>
        /// Two parameter shapes are accepted. A bare layer list from the UI runs with this
        /// command's own Stamp and prompts the user. The Tuple that TryParseScript returns runs
        /// under the script-execution stamp with no prompt, and its bool is not read. Any other
        /// parameter throws NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if(parameter is IEnumerable<Layer>)
            {
                deleteLayers(parameter as IEnumerable<Layer>, this.Stamp);
            }
            else if (parameter is Tuple<bool, IEnumerable<Layer>>)
            {
                var parameters = parameter as Tuple<bool, IEnumerable<Layer>>;
                deleteLayers(parameters.Item2, ActiveState.StampOfScriptExecuteCommand, true);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            // Every collection the delete can touch is listed here, so geometry, layers,
            // conditions with their load cases, monitors, selections and mesh parameters are all
            // restored together under one stamp.
            base.UndoAndLink(stamp, DataCenter.Instance.GmPoints, 
                                    DataCenter.Instance.GmCurves, 
                                    DataCenter.Instance.GmSurfaces, 
                                    DataCenter.Instance.GmSolids, 
                                    DataCenter.Instance.GmInterfaces2d, 
                                    DataCenter.Instance.GmInterfaces3d, 
                                    DataCenter.Instance.Layers,
                                    DataCenter.Instance.AmConditions,
                                    DataCenter.Instance.AmMonitors,
                                    DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmTasks, DataCenter.Instance.AmSelections,
                                    DataCenter.Instance.FEMeshTypeParams, DataCenter.Instance.FEMeshSizeParams, DataCenter.Instance.FEMeshExtrusionParams, DataCenter.Instance.FEMeshAdvancedParams);
            
            // The selection is cleared before the tree reload so no selected node refers to a
            // layer that was just removed or restored.
            if(PreWindowManager.Instance.LayersVM != null)
            {
                PreWindowManager.Instance.LayersVM.SelectedNodes.Clear();
                PreWindowManager.Instance.LayersVM.RaiseNeedToReloadTree();
            }

            this.RaiseForceToRedraw();
        }

        /// <summary>
        /// Mirror of Undo: it reapplies what was recorded under the stamp to the same collections,
        /// then refreshes the layer tree and redraws.
        /// </summary>
        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp, DataCenter.Instance.GmPoints,
                                    DataCenter.Instance.GmCurves,
                                    DataCenter.Instance.GmSurfaces,
                                    DataCenter.Instance.GmSolids,
                                    DataCenter.Instance.GmInterfaces2d,
                                    DataCenter.Instance.GmInterfaces3d,
                                    DataCenter.Instance.Layers,
                                    DataCenter.Instance.AmConditions,
                                    DataCenter.Instance.AmMonitors,
                                    DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmTasks, DataCenter.Instance.AmSelections,
                                    DataCenter.Instance.FEMeshTypeParams, DataCenter.Instance.FEMeshSizeParams, DataCenter.Instance.FEMeshExtrusionParams, DataCenter.Instance.FEMeshAdvancedParams);

            if (PreWindowManager.Instance.LayersVM != null)
            {
                PreWindowManager.Instance.LayersVM.SelectedNodes.Clear();
                PreWindowManager.Instance.LayersVM.RaiseNeedToReloadTree();
            }

            this.RaiseForceToRedraw();
        }

        /// <summary>
        /// Only a layer list is accepted. Names are sorted, so the same set of layers gives the
        /// same script text whatever the input order. They are passed as one array argument named
        /// layers, which is the single argument TryParseScript reads back.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is IEnumerable<Layer>)
            {
                var layers = parameter as IEnumerable<Layer>;
                var listLayers = layers.Select(u => u.Name).OrderBy(n => n).ToArray().ToStringSeparatedByComma();

                var arg = new object[] { listLayers }.ToStringSeparatedByComma(
                                                names: new string[] { nameof(layers) },
                                                isArrays: new bool[] { true });
                return ScriptManager.CreateScript(this.GetType().Name, arg);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Reverse of ToScript. It needs exactly one argument, an IronPython list of layer names,
        /// and fails if the conversion fails or if FindHelper.TryFindEntities cannot resolve the
        /// names in DataCenter.Instance.Layers. The Tuple result routes DoExecute to the
        /// non-interactive path.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 1)
            {
                if (!ConvertHelper.TryIronPythonListToStandardArray(args[0], out string[] layers))
                    return false;

                if (!FindHelper.TryFindEntities(layers, DataCenter.Instance.Layers, out List<Layer> foundLayers))
                    return false;

                result = new Tuple<bool, IEnumerable<Layer>>(true, foundLayers);
                return true;
            }
            else
            {
                return false;
            }            
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adds an active top-level layer, named by NamesHelper.GetSuitableName from
        /// Layer.LayerName and the existing names, under this command's Stamp, then passes the
        /// layer to ToScript and records the result.
        /// </summary>
        private void createRootLayer()
        {
            var name = NamesHelper.GetSuitableName(Layer.LayerName, DataCenter.Instance.Layers.Select(l => l.Name));
            Layer layer = new Layer(null, stamp: null) { Name = name, IsActive = true};
            DataCenter.Instance.Layers.Add(layer, commandStamp: Stamp);

            var scriptArg = this.ToScript(layer);
            ScriptManager.Instance.ScriptHistory.AddScript(scriptArg);
        }

        /// <summary>
        /// Builds the confirmation text from the layer set, the counts in group and the geometry
        /// that will be moved to refLayer. It returns true only when the user presses OK.
        /// </summary>
        private bool askToDeleteLayers(HashSet<Layer> layersToDelete, Layer refLayer, EntitiesGroup group, List<GmObject> movedGeometry)
        {
            bool decide = true;
            const string caption = "Delete layers and their geometry";

            StringBuilder sb = new StringBuilder();
            // The phrase follows the count: one entity gives "entity", more give "entities", and
            // none drops the phrase.
            var geomText = group.EntitiesCount > 0 
                                    ? $" and geometry entit{(group.EntitiesCount > 1 ? "ies" : "y")}"
                                    : "";
            sb.Append($"Following layer{(layersToDelete.Count > 1 ? "s" : "")}{geomText} will be deleted: \n\n");

            string deletedLayers = $"Layers ({layersToDelete.Count}): {layersToDelete.Select(l => l.Name).OrderBy(n => n).ToArray().ToStringSeparatedByComma()}\n";
            sb.Append(deletedLayers);

            if (group.EntitiesCount > 0)
            {
                sb.AppendLine("--------------------------------------------");

                StringBuilder geometryDelete = new StringBuilder();
                geometryDelete.Append($"Geometry ({group.EntitiesCount}): ");
                // Each non-zero count adds an item followed by ", "; zero counts are left out.
                if (group.PointsCount > 0)
                {
                    geometryDelete.Append($"{group.PointsCount} points, ");
                }
                if (group.CurvesCount > 0)
                {
                    geometryDelete.Append($"{group.CurvesCount} curves, ");
                }
                if (group.SurfacesCount > 0)
                {
                    geometryDelete.Append($"{group.SurfacesCount} surfaces, ");
                }
                if (group.SolidsCount > 0)
                {
                    geometryDelete.Append($"{group.SolidsCount} solids, ");
                }
                if (group.Interfaces2dCount > 0)
                {
                    geometryDelete.Append($"{group.Interfaces2dCount} interfaces 2d, ");
                }
                if (group.Interfaces3dCount > 0)
                {
                    geometryDelete.Append($"{group.Interfaces3dCount} interfaces 3d, ");
                }
                if(group.BoundaryConditionsCount > 0)
                {
                    geometryDelete.Append($"{group.BoundaryConditionsCount} boundary conditions, ");
                }
                if(group.MonitorsCount > 0)
                {
                    geometryDelete.Append($"{group.MonitorsCount} monitors, ");
                }

                var geometryDeleteText = geometryDelete.ToString();
                // Trims the trailing ", " of the last item, e.g. "Geometry (5): 3 points, 2
                // curves, " becomes "Geometry (5): 3 points, 2 curves".
                geometryDeleteText = geometryDeleteText.Remove(geometryDeleteText.Length - 2);

                sb.AppendLine(geometryDeleteText);
            }
            sb.AppendLine();

            if (movedGeometry.Count > 0)
            {
                // Counts the moved geometry by type in the same order as the list above, and lists
                // only the types that are present.
                var movedPoints = movedGeometry.OfType<GmPoint>().Count();
                var pText = movedPoints > 0 ? $"{movedPoints} points, " : "";
                var movedCurves = movedGeometry.OfType<GmCurve>().Count();
                var cText = movedCurves > 0 ? $"{movedCurves} curves, " : "";
                var movedSurfaces = movedGeometry.OfType<GmSurface>().Count();
                var sText = movedSurfaces > 0 ? $"{movedSurfaces} surfaces, " : "";
                var movedSolids = movedGeometry.OfType<GmSolid>().Count();
                var soText = movedSolids > 0 ? $"{movedSolids} solids, " : "";
                var movedInterfaces2d = movedGeometry.OfType<GmInterface2d>().Count();
                var i2dText = movedInterfaces2d > 0 ? $"{movedInterfaces2d} interfaces 2d, " : "";
                var movedInterfaces3d = movedGeometry.OfType<GmInterface3d>().Count();
                var i3dText = movedInterfaces3d > 0 ? $"{movedInterfaces3d} interfaces 3d, " : "";

                var text = $"{pText}{cText}{sText}{soText}{i2dText}{i3dText}";
                text = text.Remove(text.Length - 2);

                sb.Append($"NOTE: Some geometry entities ({text}) cannot be deleted, because some higher geometry is dependent on that. They will be moved to layer \"{refLayer.Name}\".\n");
                sb.AppendLine();
            }


            // The question reads "this layer" for one layer and "these layers" for more. It adds
            // "and included geometry" only when the group has entities.
            sb.Append($"Do you really want to delete {(layersToDelete.Count == 1 ? "this" : "these")} layer{(layersToDelete.Count > 1 ? "s" : "")}{(group.EntitiesCount > 0 ? " and included geometry" : "")}?");

            MessageType messageType = MessageType.Question;
            MessageBoxButton button = MessageBoxButton.OKCancel;
            decide = MessageBoxStd.Show(messageType, caption, sb.ToString(), button) == MessageBoxResult.OK;

            return decide;
        }

        /// <summary>
        /// Shared by both execution paths. Scripting skips the prompt and the undo notification,
        /// but it still writes the script line. Every change goes through stamp, so the collections
        /// listed in Undo can revert the whole delete in one step.
        /// </summary>
        private void deleteLayers(IEnumerable<Layer> layersToDelete, CommandStamp stamp, bool scripting = false)
        {
            // fetch active layer
            var activeLayer = DataCenter.Instance.Layers.First(l => l.IsActive);

            // find items to delete
            HashSet<Layer> removedLayers = new HashSet<Layer>();
            // Depth-first walk seeded with the requested layers. Each popped layer is kept and its
            // children are pushed, so the set ends up holding each requested layer and all its
            // descendants. The HashSet absorbs layers reached twice, e.g. when both a parent and
            // its child were requested.
            Stack<Layer> removableLayers = new Stack<Layer>(layersToDelete);

            while (removableLayers.Count > 0)
            {
                var layer = removableLayers.Pop();
                removedLayers.Add(layer);
                foreach(var l in layer.ChildNodes)
                {
                    removableLayers.Push(l);
                }
            }

            // The visible geometry of every removed layer is selected right before
            // GetEntitiesToDelete, which is given no entity list of its own.
            DataCenter.Instance.UnselectAll();

            foreach(var layer in removedLayers)
            {
                foreach(var entity in layer.AllGeometry.Where(g => g.IsVisibleInCollection))
                {
                    entity.Select();
                }
            }

            var group = EntitiesDeleteHelper_New.GetEntitiesToDelete(false, false);

            // Any geometry of a removed layer that is not in group, visible or not, is kept and
            // moved instead of deleted. The prompt tells the user that higher geometry still
            // depends on it.
            List<GmObject> movedGeometry = new List<GmObject>();
            foreach(var layer in removedLayers)
            {
                foreach(var entity in layer.AllGeometry)
                {
                    if (!group.Contains(entity))
                    {
                        movedGeometry.Add(entity);
                    }
                }
            }

            // if should remove active layer, find new active layer
            Layer newActiveLayer = activeLayer;
            // The first remaining layer becomes active. It is only chosen here and set active
            // after the prompt, so Cancel leaves the layers as they were.
            if (removedLayers.Contains(activeLayer))
            {
                // Layers are scanned in collection order. If every layer is being removed the
                // value stays null, and a new layer is created after the prompt.
                newActiveLayer = null;
                foreach(var l in DataCenter.Instance.Layers)
                {
                    if(l != newActiveLayer && !removedLayers.Contains(l))
                    {
                        newActiveLayer = l;
                        break;
                    }
                }
            }

            // ASK
            if (!scripting)
            {
                // Cancelling returns before anything is saved or deleted.
                if (askToDeleteLayers(removedLayers, newActiveLayer, group, movedGeometry) == false)
                {
                    return;
                }
            }

            // SAVE BEFORE
            DataCenter.Instance.Layers.Save(activeLayer, stamp);

            // create root layer if not found
            if (newActiveLayer == null)
            {
                // The replacement is named "Layer 1" and is active, so a later call still finds
                // the active layer that First at the top of this method requires.
                newActiveLayer = new Layer(null, stamp: null) { Name = "Layer 1", IsActive = true };
                DataCenter.Instance.Layers.Add(newActiveLayer, commandStamp: stamp);
            }
            else if (newActiveLayer != activeLayer)
            {
                // Saved inactive, so Undo leaves the restored layer the only active one.
                DataCenter.Instance.Layers.Save(newActiveLayer, stamp);
                newActiveLayer.IsActive = true;
            }

            // move geometry to active layer
            foreach (var entity in movedGeometry)
            {
                // Moved before entities are deleted and layers removed, so every kept entity
                // belongs to a surviving layer.
                entity.SetLayer(newActiveLayer, true, true, stamp);
            }

            // delete objects
            if (group.EntitiesCount != 0)
            {
                // Skipped when nothing is deletable, e.g. when the removed layers were empty or
                // all their geometry had to be moved.
                EntitiesDeleteHelper_New.DeleteEntities(group, stamp);
            }

            // The script lists only the layers originally passed in, not their descendants;
            // replaying it collects the descendants again through the same walk.
            var scriptArg = this.ToScript(layersToDelete);
            ScriptManager.Instance.ScriptHistory.AddScript(scriptArg);

            // delete layers
            foreach (var layer in removedLayers)
            {
                // Only the top of each removed subtree is detached from a surviving parent. Layers
                // whose parent is also removed go with it, so no remaining layer keeps a child
                // link to a deleted one.
                if (layer.ParentNode != null && removedLayers.Contains(layer.ParentNode) == false)
                {
                    layer.ParentNode.RemoveChildNode(layer, stamp);
                }
                DataCenter.Instance.Layers.Remove(layer.Id, commandStamp: stamp);
            }

            if (!scripting)
            {
                // Only the interactive path notifies the undo stack; script runs go under the
                // script-execution stamp instead.
                SendUndoRemoved(this);
            }

            if (PreWindowManager.Instance.LayersVM != null)
            {
                PreWindowManager.Instance.LayersVM.UpdateAll();
                PreWindowManager.Instance.LayersVM.SelectedNodes.Clear();
            }
            PreWindowManager.Instance.RedrawAllViewports();
        }
        #endregion

    }
}
