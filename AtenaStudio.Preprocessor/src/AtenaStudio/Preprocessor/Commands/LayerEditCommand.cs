/*
 * Sets one property of a layer by reflection as an undoable step, records the edit as a script
 * line and refreshes the layers view and viewports. DoExecute accepts two tuple shapes: one with a
 * property name, which opens a fresh undo stamp, and one with a resolved PropertyInfo, which
 * writes into the script execution stamp. Both paths end in processParams, which snapshots layers
 * into the stamp before writing the new value. ToScript and TryParseScript convert between the
 * tuple and a three-argument script of layer name, property name and value. Undo and Redo restore
 * the stamp across the layer and geometry collections, then reload the layer tree and redraw.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class LayerEditCommand : UndoableCommand, IScriptable
    {
        private static readonly LayerEditCommand _instance;

        /// <summary>
        /// The static constructor creates the single instance; the constructor is private, so
        /// Instance is the only way to reach the command.
        /// </summary>
        static LayerEditCommand()
        {
            _instance = new LayerEditCommand();
        }

        public static LayerEditCommand Instance => _instance;

        private LayerEditCommand() : base("Edit layer")
        {
        }

        protected override void DoExecute(object parameter)
        {
            // Any parameter that is neither tuple shape, including null, ends in the
            // ArgumentException below.
            if (parameter is Tuple<Layer, string, object>)
            {
                ProcessEditParams(parameter as Tuple<Layer, string, object>);
            }
            else if(parameter is Tuple<Layer, PropertyInfo, object>)
            {
                processScriptParams(parameter as Tuple<Layer, PropertyInfo, object>);
            }
            else
            {
                throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            // UndoAndLink receives the layer collection together with every geometry collection,
            // so restoring a stamp covers all seven of them.
            UndoAndLink(stamp, linkedCollections());
            refreshAfterUndoRedo();
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, linkedCollections());
            refreshAfterUndoRedo();
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<Layer, string, object>)
            {
                var paramSet = parameter as Tuple<Layer, string, object>;
                var layer = paramSet.Item1;
                var propertyName = paramSet.Item2;
                var propertyValue = paramSet.Item3;

                // The name is resolved to a PropertyInfo here so that both tuple shapes share the
                // formatting branch below.
                var property = layer.GetType().GetProperty(propertyName);
                parameter = new Tuple<Layer, PropertyInfo, object>(layer, property, propertyValue);
            }

            if (parameter is Tuple<Layer, PropertyInfo, object>)
            {
                var paramSet = parameter as Tuple<Layer, PropertyInfo, object>;

                // Arguments are written in a fixed order of layer name, property name and value
                // text, which is the order TryParseScript reads them back by index.
                string args = ConvertHelper.ToStringSeparatedByComma(new object[] { paramSet.Item1.Name, paramSet.Item2.Name, paramSet.Item3.ToString() },
                                                                     new string[] { "name", "parameter", "value" });

                return ScriptManager.CreateScript(GetType().Name, args);
            }

            throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Only exactly three arguments are accepted; any other count returns false and leaves
            // result null.
            if (args.Length == 3)
            {
                int index = 0;

                // The first argument is looked up by name in the layer collection; if no layer
                // matches, parsing fails.
                if (!FindHelper.TryFindEntity<Layer>(args[index].ToString(), DataCenter.Instance.Layers, out Layer layer))
                {
                    return false;
                }

                index++;
                var propertyName = args[index].ToString();

                var property = layer.GetType().GetProperty(propertyName);
                if (property == null)
                {
                    RegularMessages.ErrorNotFoundProperty(layer.Name, propertyName);
                    return false;
                }

                index++;
                // The value text is converted into the property's declared type, so the tuple
                // carries a typed value ready for SetValue.
                if (!ParserHelper.TryParse(args[index].ToInvariantString(), property.PropertyType, out object propertyValue))
                {
                    return false;
                }
                index++;


                result = new Tuple<Layer, PropertyInfo, object>(layer, property, propertyValue);
                return true;
            }

            return false;
        }



        #region Private methods

        IPreprocessorCollection[] linkedCollections()
        {
            return new IPreprocessorCollection[]
            {
                DataCenter.Instance.Layers,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.GmInterfaces2d,
                DataCenter.Instance.GmInterfaces3d
            };
        }

        void refreshAfterUndoRedo()
        {
            // The layers view model can be null; then selection and tree reload are skipped and
            // only the redraw is raised.
            if (PreWindowManager.Instance.LayersVM != null)
            {
                PreWindowManager.Instance.LayersVM.SelectedNodes.Clear();
                PreWindowManager.Instance.LayersVM.RaiseNeedToReloadTree();
            }

            RaiseForceToRedraw(null);
        }

        void processParams(Layer layer, PropertyInfo property, object propertyValue, CommandStamp stamp)
        {
            // With a null stamp no snapshot is saved, so the edit is applied without anything for
            // Undo to restore.
            if (stamp != null)
            {
                DataCenter.Instance.Layers.Save(layer, stamp, true);

                if (property.Name == nameof(Layer.IsActive))
                {
                    // This runs before the setter, so it finds the layer that is active at that
                    // moment; saving it lets Undo restore that layer's flag too. First throws if
                    // no layer is active.
                    var layerIsActive = DataCenter.Instance.Layers.First(l => l.IsActive);
                    DataCenter.Instance.Layers.Save(layerIsActive, stamp, true);
                }
            }

            // The script is built before the write, from the new value passed in.
            var script = ToScript(new Tuple<Layer, PropertyInfo, object>(layer, property, propertyValue));

            var oldValue = property.GetValue(layer); 
            property.SetValue(layer, propertyValue);

            bool areEqual;
            // The old and new values are compared only for bool, Color and string properties; any
            // other type counts as changed and breaks into an attached debugger.
            if (oldValue is bool)
            {
                areEqual = (bool)oldValue == (bool)property.GetValue(layer);
            }
            else if (oldValue is Color)
            {
                areEqual = (Color)oldValue == (Color)property.GetValue(layer);
            }
            else if (oldValue is string)
            {
                areEqual = (string)oldValue == (string)property.GetValue(layer);
            }
            else
            {
                areEqual = false;
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }

            // When the value did not change, no script is recorded and no refresh happens,
            // although the stamp already holds the snapshot.
            if (!areEqual)
            {
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                // Under unit testing the script is still recorded, but all view model and viewport
                // work is skipped.
                if (ActiveState.UnitTesting)
                {
                    return;
                }

                if (PreWindowManager.Instance.LayersVM != null)
                {
                    // Flags such as IsActive affect several tree nodes, so each gets a bulk
                    // refresh before the single node update below.
                    if (property.Name == nameof(Layer.IsActive))
                    {
                        PreWindowManager.Instance.LayersVM.UpdateAllIsActive();
                    }
                    else if (property.Name == nameof(Layer.IsTransparent))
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

                    var layerNode = PreWindowManager.Instance.LayersVM.AllNodes.FirstOrDefault(n => n.Layer == layer);
                    // Passing null as the property name signals that every property of the node
                    // may have changed.
                    layerNode?.RaisePropertyChanged(null);
                }

                PreWindowManager.Instance.RedrawAllViewports(false, true);
            }
        }

        #endregion

        #region Public methods

        public void ProcessEditParams(Tuple<Layer, string, object> paramSet)
        {
            var layer = paramSet.Item1;
            var property = layer.GetType().GetProperty(paramSet.Item2);
            var propertyValue = paramSet.Item3;

            // The stamp must exist before processParams saves snapshots into it, and SendUndoSaved
            // announces it only after the edit is applied.
            NewStamp();
            processParams(layer, property, propertyValue, Stamp);
            SendUndoSaved(this);
        }

        private void processScriptParams(Tuple<Layer, PropertyInfo, object> paramSet)
        {
            var layer = paramSet.Item1;
            var property = paramSet.Item2;
            var propertyValue = paramSet.Item3;

            // Script replay reuses the stamp of the running script command, so its edits join that
            // undo step and send no undo notification here.
            processParams(layer, property, propertyValue, ActiveState.StampOfScriptExecuteCommand);
        }

        #endregion
    }
}
