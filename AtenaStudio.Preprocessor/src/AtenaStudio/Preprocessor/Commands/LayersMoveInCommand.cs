/*
 * Moves a set of layers, together with their subtrees, under a chosen parent layer as a single
 * shared, undoable and scriptable command. DoExecute accepts either an interactive tuple recorded
 * under the command's own Stamp, or the script tuple from TryParseScript recorded under the shared
 * script stamp. The scripting flag decides whether a rejected move is logged or shown in a message
 * box. moveLayersToLayer first searches the moved subtrees for the target, so a layer cannot be
 * placed inside itself. It then detaches each layer from its old parent and attaches it to the new
 * one, records both links under the stamp and mirrors the change in the layers view model. Undo
 * and Redo replay the stamp and rebuild the tree.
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
    public sealed class LayersMoveInCommand : UndoableCommand
                                                        , IScriptable
    {
        /// <summary>
        /// Single instance built by the static constructor and exposed through Instance.
        /// </summary>
        private static readonly LayersMoveInCommand _instance;


        static LayersMoveInCommand()
        {
            _instance = new LayersMoveInCommand();
        }

        public static LayersMoveInCommand Instance
        {
            get { return _instance; }
        }


        private LayersMoveInCommand() : base(String.Empty)
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<IEnumerable<Layer>, Layer>)
            {
                var tuple = parameter as Tuple<IEnumerable<Layer>, Layer>;
                // Interactive path: own Stamp, and a rejected move is reported in a message box.
                moveLayersToLayer(tuple.Item1, tuple.Item2, Stamp, false);
            }
            else if (parameter is Tuple<bool, IEnumerable<Layer>, Layer>)
            {
                var tuple = parameter as Tuple<bool, IEnumerable<Layer>, Layer>;
                // Script path: the leading bool is not read, the script stamp is used and a
                // rejected move goes to the message log.
                moveLayersToLayer(tuple.Item2, tuple.Item3, ActiveState.StampOfScriptExecuteCommand, true);
            }
            else
            {
                throw new NotImplementedException();
            }
        }


        public override void Undo(CommandStamp stamp)
        {
            // After the recorded link changes are reverted, the view model no longer matches, so
            // its selection is cleared and the tree reloaded.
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
            if (parameter is Tuple<IEnumerable<Layer>, Layer>)
            {
                var tuple = parameter as Tuple<IEnumerable<Layer>, Layer>;
                // Two named arguments: "layers" with the moved names joined by commas, and
                // "parentLayer" with the target's name; moving A and B into P yields both names
                // under layers and P under parentLayer.
                var arg = new object[]{ 
                            (tuple.Item1.Select(l => l.Name).ToArray()).ToStringSeparatedByComma(),
                            tuple.Item2.Name, 
                        }.ToStringSeparatedByComma(new string[] { "layers", "parentLayer" }, new bool[] { true, false }, true);

                return ScriptManager.CreateScript(this.GetType().Name, arg);
            }
            throw new NotImplementedException();
        }
        
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Accepts exactly two arguments: a list of layer names and a parent layer name taken
            // through ToString; any failure returns false silently.
            if (args.Length == 2)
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

                Layer parentLayer;
                if (!FindHelper.TryFindEntity<Layer>(
                    args[1].ToString(),
                    DataCenter.Instance.Layers,
                    out parentLayer,
                    MessageDisplayType.None
                ))
                {
                    return false;
                }

                // The true marker lets DoExecute tell a parsed script call apart from an
                // interactive one.
                result = new Tuple<bool, IEnumerable<Layer>, Layer>(true, layers, parentLayer);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Menee vrstvy(jejich podstromy) do parentLayer
        /// </summary>
        private void moveLayersToLayer(IEnumerable<Layer> layers, Layer parentLayer, CommandStamp stamp, bool scripting)
        {
            // Depth-first search seeded with the moved layers: each popped layer pushes its
            // children, so every descendant is visited. For example, moving A into C where A→B→C:
            // pop A, push B, pop B, push C, pop C equals the target, so the move is refused.
            bool isParentLayerAChild = false;
            Stack<Layer> todoStack = new Stack<Layer>(layers);

            while (todoStack.Count > 0)
            {
                Layer layer = todoStack.Pop();
                if (layer == parentLayer)
                {
                    isParentLayerAChild = true;
                    break;
                }

                foreach (Layer child in layer.ChildNodes)
                {
                    todoStack.Push(child);
                }
            }

            // A refused move changes nothing and returns before any script line or undo save is
            // produced.
            if (isParentLayerAChild)
            {
                //vrstvu nelze šoupnout do sebe
                if (scripting)
                {
                    MessageLoggingCenter.Instance.ErrorMessage("Cannot move layer to its self or to child layers");
                }
                else
                {
                    MessageBoxStd.Show(
                        MessageType.Information,
                        "Cannot move layer",
                        "Cannot move layer to its self or to child layers.",
                        MessageBoxButton.OK
                    );
                }
                return;
            }

            foreach (Layer layer in layers)
            {
                if (layer != parentLayer)
                {
                    //odeber z aktuálního parentu
                    if (layer.ParentNode != null)
                    {
                        // Root layers have no parent to detach from; only their parent reference
                        // is set below.
                        layer.ParentNode.RemoveChildNode(layer, stamp);
                    }

                    if (PreWindowManager.Instance.LayersVM != null)
                    {
                        //odeber z viewmodelu
                        LayerNode node = PreWindowManager.Instance.LayersVM.AllNodes.FirstOrDefault(n => n.Layer == layer);

                        // The old view model node is removed from its parent node when it has one.
                        if (node.Parent != null)
                        {
                            node.Parent.Children.Remove(node);
                        }
                    }

                    //přidej k parentovi
                    layer.SetParentNode(parentLayer, stamp);
                    // The layer's parent reference and the parent's child list are both set, and
                    // each change is recorded under the stamp.
                    parentLayer.AddChildNode(layer, stamp);

                    if (PreWindowManager.Instance.LayersVM != null)
                    {
                        // A new LayerNode is created for the layer and added under the target's
                        // node instead of reusing the removed node.
                        LayerNode node = new LayerNode(layer);

                        PreWindowManager.Instance.LayersVM.AllNodes.FirstOrDefault(n => n.Layer == parentLayer).Children.Add(node);
                    }
                }
            }


            // SCRIPT //
            var script = ToScript(new Tuple<IEnumerable<Layer>, Layer>(layers, parentLayer));
            // The script is recorded only after the moves have been applied.
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            if (stamp != ActiveState.StampOfScriptExecuteCommand)
            {
                // This is skipped under the script stamp, so script runs send no undo save of
                // their own.
                SendUndoSaved(this);
            }
        }
    }
}
