/*
 * Adds one new sublayer under each given parent layer as an undoable, scriptable command reached
 * through the shared Instance. A plain parent list from the UI gets generated names and is
 * registered for undo. A tuple of names and parents built by TryParseScript runs under the script
 * stamp and is written to the script history. Undo and Redo touch only the Layers collection, then
 * refresh the layer tree and viewports.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class SubLayersAddCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Built once by the static constructor; the private constructor stops any other instance
        /// being made.
        /// </summary>
        private static readonly SubLayersAddCommand _instance;

        static SubLayersAddCommand()
        {
            _instance = new SubLayersAddCommand();
        }

        public static SubLayersAddCommand Instance => _instance;

        #region Constructors

        private SubLayersAddCommand() : base(string.Empty) { }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// A bare parent list from the UI runs with this command's Stamp and generated names. The
        /// Tuple carries explicit names and runs under the script stamp. Its second item must be a
        /// List&lt;Layer&gt;, which is the type TryParseScript builds.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is IEnumerable<Layer>)
            {
                createSubLayers(parameter as IEnumerable<Layer>, this.Stamp);
            }
            else if(parameter is Tuple<IEnumerable<string>, List<Layer>>)
            {
                var parameters = parameter as Tuple<IEnumerable<string>, List<Layer>>;
                createSubLayers(parameters.Item2, ActiveState.StampOfScriptExecuteCommand, parameters.Item1);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Only Layers is rolled back, because createSubLayers records nothing else under the
        /// stamp.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            base.UndoAndLink(stamp, DataCenter.Instance.Layers);

            if (PreWindowManager.Instance.LayersVM != null)
            {
                PreWindowManager.Instance.LayersVM.SelectedNodes.Clear();
                PreWindowManager.Instance.LayersVM.RaiseNeedToReloadTree();
            }

            this.RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp, DataCenter.Instance.Layers);

            if (PreWindowManager.Instance.LayersVM != null)
            {
                PreWindowManager.Instance.LayersVM.SelectedNodes.Clear();
                PreWindowManager.Instance.LayersVM.RaiseNeedToReloadTree();
            }

            this.RaiseForceToRedraw();
        }

        /// <summary>
        /// Takes names and parents as two parallel sequences. Names keep their order and are not
        /// sorted, because the name at position i belongs to the parent at position i.
        /// </summary>
        public string ToScript(object parameter)
        {
            if(parameter is Tuple<IEnumerable<string>, IEnumerable<Layer>>)
            {
                var parameters = parameter as Tuple<IEnumerable<string>, IEnumerable<Layer>>;
                var names = parameters.Item1;
                var layers = parameters.Item2;

                var arg = new object[] { names.ToArray().ToStringSeparatedByComma(),
                                         layers.Select(l => l.Name).ToArray().ToStringSeparatedByComma() }
                                            .ToStringSeparatedByComma(
                                                names: new string[] { nameof(names), "parentLayers" },
                                                isArrays: new bool[] { true, true });
                return ScriptManager.CreateScript(this.GetType().Name, arg);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Requires exactly two arguments: a name list and a parent-name list. There must be at
        /// least as many names as resolved parents, because createSubLayers takes name i for parent
        /// i, and extra names are ignored. E.g. names A and B with one parent give a layer A under
        /// that parent.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 2)
            {
                if (!ConvertHelper.TryIronPythonListToStandardArray(args[0], out string[] names))
                    return false;

                if (!ConvertHelper.TryIronPythonListToStandardArray(args[1], out string[] parents))
                    return false;

                if (!FindHelper.TryFindEntities(parents, DataCenter.Instance.Layers, out List<Layer> parentLayers))
                    return false;

                if (names.Length < parentLayers.Count)
                    return false;

                result = new Tuple<IEnumerable<string>, List<Layer>>(names, parentLayers);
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
        /// Adds one child layer per parent, in order, all under stamp. The active layer is saved
        /// first because the layer made for the last parent becomes active, and Undo has to restore
        /// the earlier active layer's state.
        /// </summary>
        private void createSubLayers(IEnumerable<Layer> parentLayers, CommandStamp stamp, IEnumerable<string> layerNames = null)
        {
            // fetch active layer
            var activeLayer = DataCenter.Instance.Layers.First(l => l.IsActive);

            // SAVE BEFORE
            DataCenter.Instance.Layers.Save(activeLayer, stamp);

            List<string> newLayerNames = new List<string>();
            int index = 0;
            foreach(var parent in parentLayers)
            {
                string name;
                if (layerNames != null)
                {
                    name = layerNames.ElementAt(index);
                }
                else
                {
                    // Names are generated against the current collection, which already includes
                    // the layers added in earlier passes of this loop.
                    name = NamesHelper.GetSuitableName(Layer.LayerName, DataCenter.Instance.Layers.Select(l => l.Name));
                }

                // A clashing name stops the whole call after an error message. Layers added in
                // earlier passes stay, and neither an undo entry nor a script line is written.
                if(DataCenter.Instance.Layers.ExistsSameNameAs(name, out IProjectEntity existentLayer))
                {
                    RegularMessages.ErrorNameAlreadyExists(name, existentLayer.Id);
                    return;
                }

                newLayerNames.Add(name);
                Layer layer = new Layer(parent, stamp: stamp) { Name = name };
                // Compared by reference with the last parent, so the child of the last parent is
                // made active; e.g. parents P1, P2 give a new active layer under P2.
                if(parent == parentLayers.Last())
                {
                    layer.IsActive = true;
                }
                DataCenter.Instance.Layers.Add(layer, commandStamp: stamp);
                // Called after Add, so the parent refreshes its link ids with the new child
                // already in the collection.
                parent.UpdateLinkIds();

                ++index;
            }

            // The stamp tells the two paths apart. The interactive path registers with the undo
            // stack, and the script path records the names actually used so the history can replay
            // them.
            if(stamp != ActiveState.StampOfScriptExecuteCommand)
            {
                SendUndoAdded(this);
            }
            else
            {
                var scriptArg = this.ToScript(new Tuple<IEnumerable<string>, IEnumerable<Layer>>(newLayerNames, parentLayers));
                ScriptManager.Instance.ScriptHistory.AddScript(scriptArg);
            }
        }
        #endregion

    }
}
