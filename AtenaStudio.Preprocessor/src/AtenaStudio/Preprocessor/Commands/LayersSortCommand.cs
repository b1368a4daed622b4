/*
 * Sorts the whole layer tree by name, ascending or descending, by rewriting every layer's order
 * index as a single shared, undoable and scriptable command. DoExecute takes a bool from the
 * interface, recorded under the command's own Stamp, or the tuple built by TryParseScript,
 * recorded under the script stamp. sortLayers numbers each group of siblings from zero, using a
 * stack of name-ordered sibling sequences that starts with the first-level layers. It then reloads
 * the tree view model, records a script line and sends the undo save. Undo and Redo replay the
 * recorded order-index changes and rebuild the tree.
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
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Extensions;
using ICSharpCode.TreeView;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class LayersSortCommand : UndoableCommand
                                                        , IScriptable
    {
        private static readonly LayersSortCommand _instance;


        static LayersSortCommand()
        {
            _instance = new LayersSortCommand();
        }

        public static LayersSortCommand Instance
        {
            get { return _instance; }
        }


        private LayersSortCommand() : base(String.Empty)
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is bool)
            {
                // Interactive path: the bool is the ascending flag.
                sortLayers((bool)parameter, Stamp);
            }
            else if (parameter is Tuple<bool, bool>)
            {
                var tuple = parameter as Tuple<bool, bool>;
                // Script path: Item2 holds the ascending flag; Item1 only marks the script origin.
                sortLayers(tuple.Item2, ActiveState.StampOfScriptExecuteCommand);
            }
            else
            {
                throw new NotImplementedException();
            }
        }


        public override void Undo(CommandStamp stamp)
        {
            // Restores the recorded order indices; the tree must be reloaded to show the old
            // order.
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
            if (parameter is bool)
            {
                var ascending = (bool)parameter;
                // The flag becomes the single named argument "ascending".
                var arg = new object[]{ 
                            ascending,
                        }.ToStringSeparatedByComma(new string[] { "ascending" }, new bool[] { false }, true);

                return ScriptManager.CreateScript(this.GetType().Name, arg);
            }
            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Exactly one argument is accepted and must parse as a bool; otherwise false is
            // returned without a message.
            if (args.Length == 1)
            {
                bool ascending;
                if (!ParserHelper.TryParse(
                    args[0].ToString(),
                    out ascending,
                    MessageDisplayType.None
                ))
                {
                    return false;
                }

                result = new Tuple<bool, bool>(true, ascending);
                return true;
            }
            return false;
        }


        private void sortLayers(bool ascending, CommandStamp stamp)
        {
            // Only the roots start the walk; children are reached through each layer's ChildNodes.
            // These LINQ queries are deferred and run only when enumerated.
            var firstLevelLayers = from l in DataCenter.Instance.Layers
                                   where l.TreeLevel == 0
                                   select l;
            var sortedFirstLevelLayers = ascending ?
                                         from l in firstLevelLayers orderby l.Name select l :
                                         from l in firstLevelLayers orderby l.Name descending select l;

            // Each stack entry is one group of siblings already ordered by name, and every group
            // is numbered from 0 on its own. For example, roots B, A, C sorted ascending get A=0,
            // B=1, C=2, and A's children y, x get x=0, y=1.
            Stack<IEnumerable<Layer>> stackSorting = new Stack<IEnumerable<Layer>>();
            stackSorting.Push(sortedFirstLevelLayers);
            while (stackSorting.Count > 0)
            {
                IEnumerable<Layer> layers = stackSorting.Pop();
                int orderIndex = 0;
                foreach (Layer layer in layers)
                {
                    layer.SetOrderIndex(orderIndex, stamp);
                    orderIndex++;
                    if (layer.HasChildNodes)
                    {
                        var sortedChildren = ascending ?
                                             from l in layer.ChildNodes orderby l.Name select l :
                                             from l in layer.ChildNodes orderby l.Name descending select l;
                        // The children are ordered in the same direction and numbered later; the
                        // order in which groups are popped does not matter because each group
                        // restarts at 0.
                        stackSorting.Push(sortedChildren);
                    }
                }
            }

            // Under unit testing the method ends once the indices are set, skipping the tree
            // reload, the script history and the undo save.
            if (ActiveState.UnitTesting)
            {
                return;
            }

            if (PreWindowManager.Instance.LayersVM != null)
            {
                // The tree is reloaded so the view model shows the new order.
                PreWindowManager.Instance.LayersVM.RaiseNeedToReloadTree();
            }

            // SCRIPT //
            var script = ToScript(ascending);
            // The script is recorded after sorting; the unit-testing path never reaches this line.
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            // Script runs use the shared stamp and send no undo save from here.
            if (stamp != ActiveState.StampOfScriptExecuteCommand)
            {
                SendUndoSaved(this);
            }
        }
    }
}
