/*
 * Edits one property of a solid cell in a beam geometry, chosen by property name through
 * reflection, and records the edit as a script line. TryParseScript turns element type name, cell
 * id, property name and value into a tuple of geometry, cell, name and value. DoExecute passes
 * that tuple to processScriptParams, which saves the element type when a stamp is active, sets the
 * property and reads it back. Only a changed value leads to a script, built from the cell's id,
 * being appended to the history. The execute tuple holds a BeamCell where the script tuple holds
 * an int, so mixing the two shapes throws NotImplementedException.
 */
using System;
using System.Linq;
using System.Reflection;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ElementGeometrySolidCoordsEditCommand : BaseCommand, IScriptable
    {
        #region Singleton

        private static readonly ElementGeometrySolidCoordsEditCommand _instance = new ElementGeometrySolidCoordsEditCommand();
        public static ElementGeometrySolidCoordsEditCommand Instance { get { return _instance; } }

        private ElementGeometrySolidCoordsEditCommand() { }

        #endregion

        #region Methods

        /// <summary>
        /// Accepts only the four-item tuple with a BeamCell that TryParseScript builds; anything
        /// else throws.
        /// </summary>
        protected override void DoExecute(object parameter) {
            if (parameter is Tuple<GeometryBeam, BeamCell, string, object>) {
                var item = parameter as Tuple<GeometryBeam, BeamCell, string, object>;
                processScriptParams(item.Item1, item.Item2, item.Item3, item.Item4);
            }
            else throw new NotImplementedException();
        }

        #endregion

        #region Script

        /// <summary>
        /// A Material value is written as its Name so that parsing can look it up again. Other
        /// values are written in invariant-culture form, which keeps number formatting independent
        /// of the user's locale.
        /// </summary>
        public string ToScript(object parameter) {
            if (parameter is Tuple<GeometryBeam, int, string, object>) {
                var item = parameter as Tuple<GeometryBeam, int, string, object>;
                GeometryBeam geometryBeam = item.Item1;
                int solidCellId = item.Item2;
                string parameterString = item.Item3;
                object valueObj = item.Item4;
                string valueStr = valueObj is Material ? 
                    (valueObj as Material).Name : valueObj.ToInvariantString();

                var args = new[] { geometryBeam.ElementType.Name, solidCellId.ToString(), 
                    parameterString.ToString(), valueStr };
                var parameterNames = new[] { "name", "id", "parameter", "value" };
                string arguments = ConvertHelper.ToStringSeparatedByComma(args, parameterNames);
                return ScriptManager.CreateScript(GetType().Name, arguments, string.Empty);
            }
            else throw new NotImplementedException();
        }

        /// <summary>
        /// Any count other than four arguments returns false. A missing element type, a non-beam
        /// geometry, a bad id, a missing cell, an unknown property or an unparsable value each
        /// return false with result null.
        /// </summary>
        public bool TryParseScript(object[] args, out object result) {
            result = null;
            if (args.Length == 4) {
                string name = args[0].ToString();
                if (!FindHelper.TryFindEntity(name, DataCenter.Instance.ElementTypes, out ElementType elementType))
                    return false;
                if (!(elementType.Geometry is GeometryBeam geometryBeam)) {
                    RegularMessages.ErrorNotTypeOf(elementType.Name + "-geometry", "beam");
                    return false;
                }

                if (!ParserHelper.TryParse(args[1].ToString(), out int id))
                    return false;
                string parameter = args[2].ToString();
                object value = null;

                // If cell ids repeat, the first cell with a matching Id is the one edited.
                var solidCell = geometryBeam.SolidCell.FirstOrDefault(b => b.Id == id);
                if (solidCell == null) {
                    RegularMessages.ErrorNotFoundEntity("Fiber solid of \"" + elementType.Name + "\"", id);
                    return false;
                }

                // The name "material" is matched in any case, and its value is looked up by name
                // among the DataCenter materials. Any other name must exactly match a public
                // property of the cell's runtime type.
                if (parameter.ToLower() == "material") {
                    if (!FindHelper.TryFindEntity(args[3].ToString(), DataCenter.Instance.Materials, out Material material))
                        return false; 
                    value = material;
                }
                else {
                    var property = solidCell.GetType().GetProperty(parameter);
                    if (property == null) {
                        RegularMessages.ErrorNotFoundProperty("Fiber solid of \"" + elementType.Name + "\"", parameter);
                        return false;
                    }
                    // The text is parsed into the property's declared type, so that SetValue later
                    // receives a value of that type.
                    if (!ParserHelper.TryParse(args[3].ToInvariantString(), property.PropertyType, out object valueObj))
                        return false;
                    value = valueObj;
                }

                result = new Tuple<GeometryBeam, BeamCell, string, object>(geometryBeam, solidCell, parameter, value);
                return true;
            }
            return false;
        }

        private void processScriptParams(GeometryBeam geometryBeam, BeamCell solidCell, string parameter, object value) {
            // The element type is saved under the active stamp before the edit, and only when a
            // stamp is set.
            if (Settings.ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.ElementTypes.Save(geometryBeam.ElementType, Settings.ActiveState.StampOfScriptExecuteCommand);

            // This lookup ignores case, unlike the one in TryParseScript, so a name that differs
            // only in letter case still finds the property.
            var solidProperty = solidCell.GetType().GetProperty(parameter, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            var oldValue = solidProperty.GetValue(solidCell);
            solidProperty.SetValue(solidCell, value);
            // The old value is compared with what the property returns after the set. A set that
            // leaves the stored value equal to the old one adds nothing to the script history.
            if (!Equals(oldValue, solidProperty.GetValue(solidCell))) {
                var script = ToScript(new Tuple<GeometryBeam, int, string, object>(geometryBeam, 
                    solidCell.Id, parameter, value));
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
        }

        #endregion
    }
}
