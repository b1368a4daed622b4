/*
 * Edits one property of a reinforcement bar in a beam geometry, chosen by property name through
 * reflection, and records the edit as a script line. TryParseScript turns four script arguments
 * (element type name, bar id, property name, value) into a tuple of geometry, bar, name and value.
 * DoExecute hands that tuple to processScriptParams, which saves the element type when a stamp is
 * active and then sets the property. When the value read back differs, it passes the bar's id
 * rather than the bar to ToScript and appends the result to the script history. The execute tuple
 * carries a BeamCell where the script tuple carries an int, so handing one shape to the other
 * method throws NotImplementedException.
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
    public sealed class ElementGeometryRebarCoordsEditCommand : BaseCommand, IScriptable
    {
        #region Singleton

        /// <summary>
        /// One shared instance, created when the class is first used; the private constructor
        /// leaves Instance as the only way to reach it.
        /// </summary>
        private static readonly ElementGeometryRebarCoordsEditCommand _instance = new ElementGeometryRebarCoordsEditCommand();
        public static ElementGeometryRebarCoordsEditCommand Instance { get { return _instance; } }

        private ElementGeometryRebarCoordsEditCommand() { }

        #endregion

        #region Methods

        /// <summary>
        /// Accepts only the tuple of GeometryBeam, BeamCell, property name and value that
        /// TryParseScript builds; any other parameter throws.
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
        /// A Material value is written as its Name, so TryParseScript can resolve it again among
        /// the materials. Any other value is written through ToInvariantString, which keeps number
        /// formatting independent of the current culture.
        /// </summary>
        public string ToScript(object parameter) {
            if (parameter is Tuple<GeometryBeam, int, string, object>) {
                var item = parameter as Tuple<GeometryBeam, int, string, object>;
                GeometryBeam geometryBeam = item.Item1;
                int rebarId = item.Item2;
                string parameterString = item.Item3;
                object valueObj = item.Item4;
                string valueStr = valueObj is Material ? 
                    (valueObj as Material).Name : valueObj.ToInvariantString();
               
                var args = new[] { geometryBeam.ElementType.Name, rebarId.ToString(), 
                    parameterString.ToString(), valueStr };
                // These names pair with the values in args by position when ConvertHelper joins
                // them into the argument string.
                var parameterNames = new[] { "name", "id", "parameter", "value" };
                string arguments = ConvertHelper.ToStringSeparatedByComma(args, parameterNames);
                return ScriptManager.CreateScript(GetType().Name, arguments, string.Empty);
            }
            else throw new NotImplementedException();
        }

        /// <summary>
        /// Any argument count other than four returns false. Each failed lookup or parse also
        /// returns false and leaves result null, and the wrong-geometry and missing-bar cases also
        /// post an error message.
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

                // If bar ids repeat, the first bar with a matching Id is the one edited.
                var rebar = geometryBeam.ReinforcementBars.FirstOrDefault(b => b.Id == id);
                if (rebar == null) {
                    RegularMessages.ErrorNotFoundEntity("Reinforcement bar of \"" + elementType.Name + "\"", id);
                    return false;
                }
                string parameter = args[2].ToString();
                object value = null;
                // The name "material" is matched in any case, and its value is looked up by name
                // among the DataCenter materials. Every other name must match a public property of
                // the bar's runtime type, and this lookup is case-sensitive.
                if (parameter.ToLower() == "material") {
                    if (!FindHelper.TryFindEntity(args[3].ToString(), DataCenter.Instance.Materials, out Material material))
                        return false;
                    value = material;
                }
                else {
                    var property = rebar.GetType().GetProperty(parameter);
                    if(property == null) {
                        RegularMessages.ErrorNotFoundProperty("Reinforcement bar of \"" + elementType.Name + "\"", parameter);
                        return false;
                    }
                    // The value text is parsed into the found property's declared type, so the
                    // object in the result tuple already has the type that SetValue will need.
                    if (!ParserHelper.TryParse(args[3].ToInvariantString(), property.PropertyType, out object valueObj))
                        return false;
                    value = valueObj;
                }

                result = new Tuple<GeometryBeam, BeamCell, string, object>(geometryBeam, rebar, parameter, value);
                return true;
            }
            return false;
        }

        private void processScriptParams(GeometryBeam geometryBeam, BeamCell rebar, 
            string parameter, object value) {
            // The element type is saved under the active stamp before anything changes, and only
            // when a stamp is set.
            if (Settings.ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.ElementTypes.Save(geometryBeam.ElementType, Settings.ActiveState.StampOfScriptExecuteCommand);
            // This lookup ignores case, unlike the one in TryParseScript, so a parameter name that
            // differs only in letter case still reaches the property.
            var rebarProperty = rebar.GetType().GetProperty(parameter, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            var oldValue = rebarProperty.GetValue(rebar);
            rebarProperty.SetValue(rebar, value);
            // The old value is compared with what the property returns after the set, not with the
            // value passed in. An edit that leaves the stored value the same therefore adds no
            // history entry.
            if (!Equals(oldValue, rebarProperty.GetValue(rebar))) {
                var script = ToScript(new Tuple<GeometryBeam, int, string, object>(geometryBeam, rebar.Id, parameter, value));
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
        }

        #endregion
    }
}
