/*
 * Changes one property of a 3D printer settings object through reflection, as a command that can
 * be undone and replayed from a script. The property may sit on the settings object itself, on its
 * CommonProperties or on its FEMeshProperties, and each lookup tries them in that order. DoExecute
 * takes a (settings, PropertyInfo, value) tuple. processScriptParams saves the owning solid when a
 * script stamp is active, sets the value, and adds a script line only if the value really changed.
 * ToScript also accepts a (settings, property name, value) tuple and converts it first, while
 * TryParseScript reverses the script text back into the executable tuple.
 */
#region Using Directives

using System;
using System.Linq;
using System.Linq.Expressions;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

#endregion // Using Directives

namespace AtenaStudio.Preprocessor.Commands {
    public sealed class Printer3dEditCommand : UndoableCommand, IScriptable {

        #region Static Fields

        private static readonly Printer3dEditCommand _instance;

        public static Printer3dEditCommand Instance => _instance;

        #endregion // Static Fields

        #region Class Specific Constructors

        static Printer3dEditCommand() {
            _instance = new Printer3dEditCommand();
        }

        /// <summary>
        /// This text labels the command's entries in the undo and redo history.
        /// </summary>
        private Printer3dEditCommand()
            : base(undoRedoText: "Printer 3d settings edit") {
        }

        #endregion // Class Specific Constructors

        #region BaseCommand Implementation

        protected override void DoExecute(object parameter) {
            // Only the PropertyInfo form is executed. The form that names the property with a
            // string is accepted by ToScript alone.
            if ( parameter is Tuple<Printer3dSettings, System.Reflection.PropertyInfo, object> ) {
                this.processScriptParams((Tuple<Printer3dSettings, System.Reflection.PropertyInfo, object>)parameter);
            }
            else {
                throw new NotSupportedException();
            }
        }

        #endregion // BaseCommand Implementation

        #region UndoableCommand Implementation

        public override void Undo(CommandStamp stamp) {
            // Undo and Redo hand the same nine DataCenter collections to the base class, so a
            // collection added to one list should be added to the other as well.
            base.UndoAndLink(stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.ElementTypes,
                DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmLoadCases,
                DataCenter.Instance.AmMonitors,
                DataCenter.Instance.AmSelections);
        }

        public override void Redo(CommandStamp stamp) {
            base.RedoAndLink(stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.ElementTypes,
                DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmLoadCases,
                DataCenter.Instance.AmMonitors,
                DataCenter.Instance.AmSelections);
        }

        #endregion // UndoableCommand Implementation

        #region IScriptable Implementation

        public string ToScript(object parameter) {
            if ( parameter is Tuple<Printer3dSettings, string, object> ) {
                Tuple<Printer3dSettings, string, object> param = parameter as Tuple<Printer3dSettings, string, object>;

                var settings = param.Item1;
                var paramName = param.Item2;
                var paramValue = param.Item3;

                // Resolves the name in the same order used everywhere else in this class: the
                // settings type first, then CommonProperties, then FEMeshProperties.
                System.Reflection.PropertyInfo paramProperty = settings.GetType().GetProperty(paramName);
                if ( paramProperty == default(System.Reflection.PropertyInfo) ) {
                    paramProperty = settings.CommonProperties.GetType().GetProperty(paramName);
                }
                if ( paramProperty == default(System.Reflection.PropertyInfo) ) {
                    paramProperty = settings.FEMeshProperties.GetType().GetProperty(paramName);
                }

                parameter = new Tuple<Printer3dSettings, System.Reflection.PropertyInfo, object>(
                    settings,
                    paramProperty,
                    paramValue);
            }

            // Both input forms reach this branch once the name form has been converted; any other
            // type throws NotSupportedException.
            if ( parameter is Tuple<Printer3dSettings, System.Reflection.PropertyInfo, object> ) {
                Tuple<Printer3dSettings, System.Reflection.PropertyInfo, object> param = parameter as Tuple<Printer3dSettings, System.Reflection.PropertyInfo, object>;

                var settings = param.Item1;
                var paramProperty = param.Item2;
                var paramValue = param.Item3;

                var paramName = paramProperty.Name;

                // TryParseScript reverses this doubling. For example, a value of a\b is written as
                // a\\b and read back as a\b.
                string paramValueString = paramValue.ToInvariantString().Replace("\\", "\\\\"); // every \ (backslash) is in a separate string, so add one more \ (backslash) in each string

                string paramsString;
                // The settings name, property name and value are written in the order
                // TryParseScript reads them as args[0] to args[2].
                paramsString = ConvertHelper.ToStringSeparatedByComma(
                        new object[] { settings.Name, paramName, paramValueString },
                        new string[] { "name", "parameter", "value" });

                return ScriptManager.CreateScript(GetType().Name, paramsString);
            }
            else {
                throw new NotSupportedException();
            }
        }

        public bool TryParseScript(object[] args, out object result) {
            result = null;

            if ( args.Length == 3 ) {
                int i = 0;

                string settingsName = args[i].ToString();
                Printer3dSettings settings = null;
                // The settings are matched by Name, first among macro-element solids, where the
                // first match wins, and only then against the active state's settings. A solid's
                // settings with the same name therefore take precedence.
                foreach ( GmMacroElementSolid solid in DataCenter.Instance.GmSolids.OfType<GmMacroElementSolid>() ) {
                    if ( solid.Printer3dSettings.Name == settingsName ) {
                        settings = solid.Printer3dSettings;
                        break;
                    }
                }
                if ( settings == null && ActiveState.Printer3dSettings.Name == settingsName ) {
                    settings = ActiveState.Printer3dSettings;
                }
                if ( settings == null ) {
                    RegularMessages.ErrorNotFoundEntity(nameof(Printer3dSettings), settingsName);
                    return false;
                }
                ++i;

                string paramName = args[i].ToString();
                // Uses the same three-step lookup as ToScript, so any property that ToScript can
                // write can also be found again here.
                var paramProperty = settings.GetType().GetProperty(paramName);
                if ( paramProperty == null ) {
                    paramProperty = settings.CommonProperties.GetType().GetProperty(paramName);
                }
                if ( paramProperty == null ) {
                    paramProperty = settings.FEMeshProperties.GetType().GetProperty(paramName);
                }
                if ( paramProperty == default(System.Reflection.PropertyInfo) ) {
                    RegularMessages.ErrorNotFoundProperty(settings.Name, paramName);
                    return false;
                }
                ++i;

                string paramValueString = args[i].ToInvariantString().Replace("\\\\", "\\");
                object paramValue;
                // The text is converted to the property's own type. A value that cannot be parsed
                // rejects the whole script line.
                if ( ParserHelper.TryParse(
                        paramValueString,
                        paramProperty.PropertyType,
                        out paramValue,
                        MessageDisplayType.MLCenter,
                        true )
                    == false ) {
                    return false;
                }
                ++i;

                result = new Tuple<Printer3dSettings, System.Reflection.PropertyInfo, object>(settings, paramProperty, paramValue);
                return true;
            }

            return false;
        }

        #endregion // IScriptable Implementation

        private void processScriptParams(Tuple<Printer3dSettings, System.Reflection.PropertyInfo, object> paramSet) {
            var settings = paramSet.Item1;
            var paramProperty = paramSet.Item2;
            var paramValue = paramSet.Item3;

            // While a script is running, the macro-element solid that owns these settings is saved
            // under that script's stamp before the value changes. Settings not owned by any solid,
            // such as the active state's, are not saved.
            if ( ActiveState.StampOfScriptExecuteCommand != null ) {
                GmSolid solid = null;
                foreach ( var solidTemp in DataCenter.Instance.GmSolids.OfType<GmMacroElementSolid>() ) {
                    if ( solidTemp.Printer3dSettings == settings ) {
                        solid = solidTemp;
                        break;
                    }
                }
                if ( solid != null ) {
                    DataCenter.Instance.GmSolids.Save(solid, ActiveState.StampOfScriptExecuteCommand);
                }
            }

            // which is the parent object of the property
            object parentObj = null;
            // Finds the object that actually holds the property, using the same lookup order. A
            // property found in none of the three throws ArgumentException before anything
            // changes.
            if ( settings.GetType().GetProperty(paramProperty.Name) != default(System.Reflection.PropertyInfo) ) {
                parentObj = settings;
            }
            else if ( settings.CommonProperties.GetType().GetProperty(paramProperty.Name) != default(System.Reflection.PropertyInfo) ) {
                parentObj = settings.CommonProperties;
            }
            else if ( settings.FEMeshProperties.GetType().GetProperty(paramProperty.Name) != default(System.Reflection.PropertyInfo) ) {
                parentObj = settings.FEMeshProperties;
            }
            else {
                throw new ArgumentException();
            }

            // convert param to script before the change for better output
            string paramScriptCode = ToScript(paramSet);

            // change value
            object oldValue = paramProperty.GetValue(parentObj);
            paramProperty.SetValue(parentObj, paramValue);
            // The old value is compared with the value read back after setting, using
            // object.Equals, so boxed numbers compare by value. For example, setting 5 on a
            // property that already holds 5 adds no script line.
            if ( !Equals(paramProperty.GetValue(parentObj), oldValue) ) {
                ScriptManager.Instance.ScriptHistory.AddScript(paramScriptCode);
            }
        }

    }
}
