/*
 * Creates a new top-level layer and makes it the active one, as a singleton undoable command that
 * can also be replayed from scripts. A null parameter runs under the command's own Stamp, while a
 * string parameter is a layer name from a script and runs under the script-execution stamp. The
 * stamp decides the ending: under a stamp other than the script one, the command calls
 * SendUndoSaved, and under the script stamp it appends a script line built from the new layer.
 * Undo and redo restore the layers collection and, when the layers view model exists, clear its
 * selection and reload its tree.
 */
using System;
using System.Linq;

using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.UserInterface;

using MessageDisplayType = AtenaStudio.Preprocessor.Messaging.MessageDisplayType;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class RootLayerAddCommand : UndoableCommand, IScriptable
    {
        private static readonly RootLayerAddCommand _instance;

        static RootLayerAddCommand()
        {
            _instance = new RootLayerAddCommand();
        }
        public static RootLayerAddCommand Instance => _instance;

        private RootLayerAddCommand() : base(string.Empty) { }

        protected override void DoExecute(object parameter)
        {
            // The null and string branches differ only in the stamp and in whether a name is
            // supplied; any other parameter type throws.
            if(parameter == null)
            {
                createRootLayer(Stamp);
            }
            else if(parameter is string)
            {
                createRootLayer(Settings.ActiveState.StampOfScriptExecuteCommand, parameter as string);
            }
            else
            {
                throw new NotImplementedException();
            }
        }
        protected override void EndCommand()
        {
            base.EndCommand();
        }
        public override void Undo(CommandStamp stamp)
        {
            base.UndoAndLink(stamp, DataCenter.Instance.Layers);
            var layers = PreWindowManager.Instance.LayersVM;
            if(layers != null)
            {
                var selNodesSc = layers.SelectedNodes;

                // The selection is cleared and the tree reloaded so the view matches the restored
                // layers collection. With no layers view model, only the data is restored.
                selNodesSc.Clear();
                layers.RaiseNeedToReloadTree();
            }
        }
        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp, DataCenter.Instance.Layers);
            var layers = PreWindowManager.Instance.LayersVM;
            if(layers != null)
            {
                var selNodesSc = layers.SelectedNodes;

                selNodesSc.Clear();
                layers.RaiseNeedToReloadTree();
            }
        }

        public string ToScript(object parameter)
        {
            // Takes the created Layer, not the name string DoExecute receives. Only the name is
            // written, and TryParseScript hands it back as the string parameter.
            if(parameter is Layer)
            {
                string name = (parameter as Layer).Name;
                string parama = new object[] { name }.ToStringSeparatedByComma(new string[] { "name" });

                return ScriptManager.CreateScript(GetType().Name, parama);
            }
            throw new NotImplementedException();
        }
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if(args.Length == 1)
            {
                string name = null;

                if(args[0] != null)
                {
                    name = args[0].ToString();
                }

                // A null, empty or whitespace name is replaced by one generated from
                // Layer.LayerName that avoids existing names. An explicit name already in use
                // fails with an error that cites the conflicting entity's Id.
                if(String.IsNullOrWhiteSpace(name))
                {
                    name = NamesHelper.GetSuitableName(Layer.LayerName, DataCenter.Instance.Layers.Select(l => l.Name));
                }
                else if(DataCenter.Instance.Layers.ExistsSameNameAs(name, out IProjectEntity conflPrjEnt))
                {
                    RegularMessages.ErrorNameAlreadyExists(name, conflPrjEnt.Id);
                    return false;
                }

                result = name;
                return true;
            }
            else
            {
                return false;
            }
        }

        private void createRootLayer(CommandStamp stamp, string layerName = null)
        {
            Layer activeLayer = DataCenter.Instance.Layers.FirstOrDefault(l => l.IsActive);

            // The current active layer is saved under the stamp before the new layer, which is
            // created active, is added. With no stamp or no active layer, nothing is saved.
            if(stamp != null && activeLayer != null)
            {
                DataCenter.Instance.Layers.Save(activeLayer, stamp);
            }

            string name = layerName ?? NamesHelper.GetSuitableName(Layer.LayerName, DataCenter.Instance.Layers.Select(l => l.Name));
            Layer newLayer = new Layer() { Name = name, IsActive = true };
            // The order index is the current count of root layers (TreeLevel 0); with three root
            // layers the new one gets 3.
            newLayer.SetOrderIndex(DataCenter.Instance.Layers.Count(l => l.TreeLevel == 0));
            DataCenter.Instance.Layers.Add(newLayer, true, stamp);

            // Comparing stamps separates a scripted run from any other, so each run either calls
            // SendUndoSaved or logs a script, never both.
            if(stamp != Settings.ActiveState.StampOfScriptExecuteCommand)
            {
                SendUndoSaved(this);
            }
            else
            {
                string script = ToScript(newLayer);

                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
        }
    }
}
