/*
 * Sets one Layer property to the same value on every layer, as an undoable and scriptable command.
 * DoExecute accepts either a property name with a value, as sent by the editor, or a PropertyInfo
 * with a value, as produced by TryParseScript. Both forms go through processParams, which records
 * a script line, saves each layer into a stamp when one is given, assigns the value and refreshes
 * the layers view. ToScript and TryParseScript convert between the PropertyInfo tuple and a
 * two-argument script. Undo and Redo restore the layers from the stamp and reload the layer tree.
 */
using System;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System.Reflection;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Data.Scripting;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class LayersAllEditCommand : UndoableCommand, IScriptable
    {
        private static readonly LayersAllEditCommand _instance;

        static LayersAllEditCommand()
        {
            _instance = new LayersAllEditCommand();
        }

        #region Public Properties

        public static LayersAllEditCommand Instance => _instance;

        #endregion

        #region Ctor

        private LayersAllEditCommand() : base("Edit all layers")
        {

        }
        #endregion Ctor

        protected override void DoExecute(object parameter)
        {
            // A string tuple comes from editing and uses this command's own Stamp; a PropertyInfo
            // tuple comes from script execution.
            if (parameter is System.Tuple<string, object> paramSet1)
            {
                processEditParams(paramSet1);
            }
            else if (parameter is System.Tuple<PropertyInfo, object> paramSet2)
            {
                processScriptParams(paramSet2);
            }
            else
            {
                // Any other parameter shape throws.
                throw new System.NotImplementedException();
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            // The layer tree is reloaded only when the layers view exists; the viewports are
            // redrawn in every case.
            base.UndoAndLink(stamp, DataCenter.Instance.Layers);

            if (PreWindowManager.Instance.LayersVM != null)
            {
                PreWindowManager.Instance.LayersVM.SelectedNodes.Clear();
                PreWindowManager.Instance.LayersVM.RaiseNeedToReloadTree();
            }

            RaiseForceToRedraw();
        }
        public override void Redo(CommandStamp stamp)
        {
            // Mirrors Undo: after the layers are re-applied, the tree selection is cleared and the
            // tree reloaded.
            base.RedoAndLink(stamp, DataCenter.Instance.Layers);

            if (PreWindowManager.Instance.LayersVM != null)
            {
                PreWindowManager.Instance.LayersVM.SelectedNodes.Clear();
                PreWindowManager.Instance.LayersVM.RaiseNeedToReloadTree();
            }

            RaiseForceToRedraw();
        }

        /// <summary>
        /// A name tuple is first turned into a PropertyInfo on Layer, so that both shapes produce
        /// the same script.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is System.Tuple<string, object> paramSet1)
            {
                var propertyName = paramSet1.Item1;
                var propertyValue = paramSet1.Item2;
                parameter = new System.Tuple<PropertyInfo, object>(typeof(Layer).GetProperty(propertyName), propertyValue);
            }

            // The script holds two arguments, the property name and then the value in invariant
            // form.
            if (parameter is System.Tuple<PropertyInfo, object> paramSet2)
            {
                // The value is written in invariant form, and TryParseScript parses it back with the
                // property's type.
                string lst = new object[] {
                    paramSet2.Item1.Name,
                    paramSet2.Item2.ToInvariantString(),
                }.ToStringSeparatedByComma(new string[] {
                        nameof(parameter), "value",
                    });
                return ScriptManager.CreateScript(GetType().Name, lst);
            }
            else
            {
                throw new System.NotImplementedException();
            }
        }
        /// <summary>
        /// Needs exactly two arguments. Any other count, an unknown property name, or a value that
        /// does not parse returns false with a null result; only the unknown-name case reports an
        /// error message.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 2)
            {
                int cnt = 0;
                var propertyName = args[cnt].ToString();
                var property = typeof(Layer).GetProperty(propertyName);

                if (property == null)
                {
                    RegularMessages.ErrorNotFoundProperty("layer", propertyName);
                    return false;
                }
                cnt++;

                // The value is parsed to the property's own type; for example, the text true for
                // IsVisible becomes a bool.
                if (!ParserHelper.TryParse(args[cnt].ToInvariantString(), property.PropertyType, out object value))
                {
                    return false;
                }
                cnt++;

                result = new System.Tuple<PropertyInfo, object>(property, value);
                return true;
            }

            return false;
        }

        private void processScriptParams(System.Tuple<PropertyInfo, object> paramSet)
        {
            var property = paramSet.Item1;
            var propertyValue = paramSet.Item2;

            // The script path saves into ActiveState.StampOfScriptExecuteCommand instead of this
            // command's Stamp.
            processParams(property, propertyValue, ActiveState.StampOfScriptExecuteCommand);
        }

        private void processEditParams(System.Tuple<string, object> paramSet)
        {
            var property = typeof(Layer).GetProperty(paramSet.Item1);
            var propertyValue = paramSet.Item2;

            processParams(property, propertyValue, Stamp);

            // Only the edit path announces the saved undo step; the script path leaves that to the
            // code running the script.
            SendUndoSaved(this);
        }

        private void processParams(PropertyInfo property, object propertyValue, CommandStamp stamp)
        {
            // Both paths add the script line to the history before any layer changes.
            var lst = ToScript(new System.Tuple<PropertyInfo, object>(property, propertyValue));
            ScriptManager.Instance.ScriptHistory.AddScript(lst);

            foreach (Layer item in DataCenter.Instance.Layers)
            {
                // With a null stamp the layers are changed without being saved for undo.
                if (stamp != null)
                    DataCenter.Instance.Layers.Save(item, stamp);

                var v = property.GetValue(item);
                property.SetValue(item, propertyValue);
            }

            // Under unit testing the data changes still apply, but all view refresh and redraw is
            // skipped.
            if (ActiveState.UnitTesting)
                return;

            if (PreWindowManager.Instance.LayersVM != null)
            {
                foreach (var item in PreWindowManager.Instance.LayersVM.AllNodes)
                {
                    item.RaisePropertyChanged(string.Empty);
                }
                // Besides the generic per-node refresh, IsTransparent, IsVisible and IsFrozen each
                // trigger a matching update across all nodes.
                if (property.Name == nameof(Layer.IsTransparent))
                {
                    PreWindowManager.Instance.LayersVM.UpdateIsTransparentAll();
                }
                else if (property.Name == nameof(Layer.IsVisible))
                {
                    PreWindowManager.Instance.LayersVM.UpdateIsShownAll();
                }
                else if (property.Name == nameof(Layer.IsFrozen))
                {
                    PreWindowManager.Instance.LayersVM.UpdateIsFrozenAll();
                }
            }

            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }

    }
}
