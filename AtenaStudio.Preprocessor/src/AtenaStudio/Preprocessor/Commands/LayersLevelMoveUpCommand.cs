/*
 * Lifts a set of layers one level up the layer tree as a single shared, undoable and scriptable
 * command. DoExecute takes either a plain layer collection from the interface, recorded under this
 * command's own Stamp, or the tuple built by TryParseScript, recorded under the shared
 * script-execution stamp. moveLayersUp first writes a script line. It then reattaches each
 * non-root layer to its grandparent, or makes it a first-level layer, recording every link change
 * under the stamp, and mirrors the move in the layers view model when one exists. Undo and Redo
 * replay the stamp against the layer collection, clear the tree selection, reload the tree and
 * request a redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.ViewModel;
using ICSharpCode.TreeView;
using System.Windows;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class LayersLevelMoveUpCommand : UndoableCommand
                                                        , IScriptable
    {
        /// <summary>
        /// Created once by the static constructor; the constructor is private, so Instance is the
        /// only way to reach the command.
        /// </summary>
        private static readonly LayersLevelMoveUpCommand _instance;


        static LayersLevelMoveUpCommand()
        {
            _instance = new LayersLevelMoveUpCommand();
        }

        public static LayersLevelMoveUpCommand Instance
        {
            get { return _instance; }
        }


        private LayersLevelMoveUpCommand() : base(String.Empty)
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is IEnumerable<Layer>)
            {
                // Interactive path: changes are grouped under this command's own Stamp.
                moveLayersUp(parameter as IEnumerable<Layer>, Stamp);
            }
            else if (parameter is Tuple<bool, IEnumerable<Layer>>)
            {
                var tuple = parameter as Tuple<bool, IEnumerable<Layer>>;
                // Script path: the tuple's bool is not read, and the changes join the running
                // script's stamp instead of a separate undo step.
                moveLayersUp(tuple.Item2, ActiveState.StampOfScriptExecuteCommand);
            }
            else
            {
                // Any other parameter shape is rejected by throwing.
                throw new NotImplementedException();
            }
        }


        public override void Undo(CommandStamp stamp)
        {
            // Replays the changes recorded under the stamp onto the layer collection; the view
            // model was not updated by the replay, so the selection is cleared and the tree
            // rebuilt.
            base.UndoAndLink(stamp, DataCenter.Instance.Layers);
            if (PreWindowManager.Instance.LayersVM != null)
            {
                PreWindowManager.Instance.LayersVM.SelectedNodes.Clear();
                PreWindowManager.Instance.LayersVM.RaiseNeedToReloadTree();
            }
            base.RaiseForceToRedraw(null);
        }

        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp, DataCenter.Instance.Layers);
            if(PreWindowManager.Instance.LayersVM != null)
            {
                PreWindowManager.Instance.LayersVM.SelectedNodes.Clear();
                PreWindowManager.Instance.LayersVM.RaiseNeedToReloadTree();
            }
            base.RaiseForceToRedraw(null);
        }


        public string ToScript(object parameter)
        {
            if (parameter is IEnumerable<Layer>)
            {
                var layers = parameter as IEnumerable<Layer>;
                // Joins the layer names into one value of the named argument "layers"; for
                // example, layers A and B produce one argument holding both names separated by a
                // comma.
                var arg = new object[]{ 
                            (layers.Select(l => l.Name).ToArray()).ToStringSeparatedByComma(),
                        }.ToStringSeparatedByComma(new string[] { "layers" }, new bool[] { true }, true);

                // The script is named after this class, which pairs it with TryParseScript when it
                // is run.
                return ScriptManager.CreateScript(this.GetType().Name, arg);
            }
            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Exactly one argument, a list of layer names, is accepted; any other count, a failed
            // conversion or names that do not resolve to layers returns false without showing a
            // message.
            if (args.Length == 1)
            {
                string[] layerNames;
                if (!ConvertHelper.TryIronPythonListToStandardArray<string>(
                    args[0],
                    out layerNames,
                    MessageDisplayType.None
                ))
                {
                    return false;
                }

                List<Layer> layers;
                if (!FindHelper.TryFindEntities<Layer>(
                    layerNames,
                    DataCenter.Instance.Layers,
                    out layers,
                    MessageDisplayType.None
                ))
                {
                    return false;
                }

                // The leading true marks the parameter as coming from a script, which DoExecute
                // routes to the script stamp.
                result = new Tuple<bool, IEnumerable<Layer>>(true, layers);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Zvedne vrstvy o jednu úroveň nahoru.
        /// </summary>
        private void moveLayersUp(IEnumerable<Layer> layers, CommandStamp stamp)
        {
            // SCRIPT //
            var script = ToScript(layers);
            // The script is recorded before any layer moves, so it is added even when none of the
            // given layers can move.
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

            // Layers with TreeLevel 0 are filtered out because they have no higher level to move
            // to.
            var sortedByTreeLevelLayers = layers.Where(l => l.TreeLevel > 0).ToArray();
            for (int i = 0; i < sortedByTreeLevelLayers.Length; i++)
            {
                var layer = sortedByTreeLevelLayers[i];

                if (layer.ParentNode != null)
                {
                    Layer parent = layer.ParentNode;
                    // Both old links are captured before the layer is detached from its parent.
                    Layer grandParent = layer.ParentNode.ParentNode;

                    //odeber od parenta, grandParent je null pokud jde o první level
                    parent.RemoveChildNode(layer, stamp);

                    //přidej ke grandParentovi
                    if (grandParent != null)
                    {
                        // The grandparent's child list and the layer's parent reference are both
                        // set, each recorded under the stamp so undo can reverse them.
                        grandParent.AddChildNode(layer, stamp);
                        layer.SetParentNode(grandParent, stamp);
                    }
                    //přidej do kolekce jako první level
                    else
                    {
                        layer.SetParentNode(null, stamp);
                        // The layer becomes a root placed at index count-1 of the first-level
                        // layers; for example, if four layers have TreeLevel 0 at this point, it
                        // receives order index 3.
                        layer.SetOrderIndex(DataCenter.Instance.Layers.Count(l => l.TreeLevel == 0) - 1, stamp);
                    }

                    if (PreWindowManager.Instance.LayersVM != null)
                    {
                        //přidej do viewmodelu
                        LayerNode layerNode = PreWindowManager.Instance.LayersVM.AllNodes.FirstOrDefault(n => n.Layer == layer);
                        // The view model node is moved from its parent node to that node's parent,
                        // mirroring the model change without reloading the tree.
                        LayerNode oldParentNode = layerNode.Parent as LayerNode;
                        LayerNode newParentNode = layerNode.Parent.Parent as LayerNode;

                        oldParentNode.Children.Remove(layerNode);
                        newParentNode.Children.Add(layerNode);
                    }
                }
            }

            // Under the script stamp no undo save is sent here.
            if (stamp != ActiveState.StampOfScriptExecuteCommand)
            {
                SendUndoSaved(this);
            }
        }
    }
}
