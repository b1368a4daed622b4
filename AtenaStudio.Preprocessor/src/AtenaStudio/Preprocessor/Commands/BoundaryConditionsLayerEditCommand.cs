/*
 * Changes one named property of an insulating layer on a moisture-temperature boundary condition,
 * driven by script arguments. TryParseScript resolves four arguments (boundary name, layer id,
 * property name, value) into a tuple of boundary, layer object, property name and value. DoExecute
 * passes that tuple to processScriptParams, which saves the boundary under the active script stamp
 * if there is one, writes the property by reflection and records a script line built by ToScript.
 * ToScript takes the layer by its integer id rather than the layer object, so the execute tuple
 * and the script tuple differ in their second item.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor;
using System;
using System.Linq;
using System.Reflection;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class BoundaryConditionsLayerEditCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// Single shared instance; the private constructor keeps Instance the only way to reach the
        /// command.
        /// </summary>
        private static readonly BoundaryConditionsLayerEditCommand _instance = new BoundaryConditionsLayerEditCommand();
        public static BoundaryConditionsLayerEditCommand Instance
        {
            get { return _instance; }
        }

        private BoundaryConditionsLayerEditCommand() { }

        protected override void DoExecute(object parameter)
        {
            // Only the tuple shape produced by TryParseScript is accepted; any other parameter,
            // null included, throws NotImplementedException.
            if (parameter is Tuple<AmMoistureTemperatureBoundary, InsulatingLayer, String, object> rp)
            {
                processScriptParams(rp.Item1, rp.Item2, rp.Item3, rp.Item4);
                return;
            }
            throw new NotImplementedException();
        }

        public String ToScript(Object parameter)
        {
            if (parameter is Tuple<AmMoistureTemperatureBoundary, int, String, object> p)
            {
                AmMoistureTemperatureBoundary mtBoundary = p.Item1;
                int layerId = p.Item2;
                String parameterName = p.Item3;
                object value = p.Item4;
                // Materials are written by name, which is the form TryParseScript accepts for the
                // "material" parameter; every other value goes through ToInvariantString.
                String strValue = value is Material ? (value as Material).Name : value.ToInvariantString();
                // Values and labels pair by position: boundary name with "name", layer id with
                // "id", property name with "parameter", text value with "value".
                String mmmScriptParams = ConvertHelper.ToStringSeparatedByComma(new Object[] { mtBoundary.Name, layerId.ToString(), parameterName.ToString(), strValue }, new[] { "name", "id", "parameter", "value" });
                return ScriptManager.CreateScript(GetType().Name, mmmScriptParams);
            }
            throw new NotImplementedException();
        }

        public bool TryParseScript(Object[] args, out Object result)
        {
            result = null;
            // Any argument count other than four is rejected without a message.
            if (args.Length == 4)
            {
                AmCondition amCondition;
                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmConditions, out amCondition))
                    return false;
                AmMoistureTemperatureBoundary mtBoundary = amCondition as AmMoistureTemperatureBoundary;
                // A condition that exists under the given name but is another kind of condition is
                // reported as an error rather than skipped.
                if (mtBoundary == null)
                {
                    RegularMessages.ErrorNotTypeOf(amCondition.Name ?? "", "moisture temperature boundary");
                    return false;
                }

                int layerId;
                if (!ParserHelper.TryParse(args[1].ToString(), out layerId, MessageDisplayType.MLCenter, true))
                    return false;

                // Layer ids are matched only among this boundary's own insulating layers, taking
                // the first match.
                InsulatingLayer layer = mtBoundary.InsulatingLayers.FirstOrDefault(l => l.Id == layerId);
                if (layer == null)
                {
                    RegularMessages.ErrorNotFoundEntity("Insulating layer of \"" + amCondition.Name + "\"", layerId, MessageDisplayType.MLCenter);
                    return false;
                }

                String parameter = args[2].ToString();
                object value = null;
                // "material" is matched case-insensitively, and its value is kept as the raw
                // argument string instead of being parsed to a property type.
                if (parameter.ToLower() == "material")
                {
                    value = args[3].ToString();
                }
                else
                {
                    // This lookup is case-sensitive, and the found property's type decides how the
                    // fourth argument is parsed.
                    PropertyInfo propertyInfo = layer.GetType().GetProperty(parameter);
                    if (propertyInfo == null)
                    {
                        RegularMessages.ErrorNotFoundProperty("insulating layer", parameter);
                        return false;
                    }
                    object parsedProperty;
                    if (!ParserHelper.TryParse(args[3].ToInvariantString(), propertyInfo.PropertyType, out parsedProperty))
                        return false;
                    value = parsedProperty;
                }

                result = new Tuple<AmMoistureTemperatureBoundary, InsulatingLayer, String, object>(mtBoundary, layer, parameter, value);
                return true;
            }
            return false;
        }

        private void processScriptParams(AmMoistureTemperatureBoundary moistTempeBoundary, InsulatingLayer layer, String parameter, object value)
        {
            // The boundary is saved under the script stamp only when one is active; without a
            // stamp, no save happens before the change.
            if (Settings.ActiveState.StampOfScriptExecuteCommand != null)
            {
                DataCenter.Instance.AmConditions.Save(moistTempeBoundary, Settings.ActiveState.StampOfScriptExecuteCommand, true);
            }

            // This lookup ignores case, so a parameter such as "material" resolves to a property
            // whose name differs only in case.
            PropertyInfo propertyInfo = layer.GetType().GetProperty(parameter, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
            object propertValue = propertyInfo.GetValue(layer);
            propertyInfo.SetValue(layer, value);
            if (propertValue != propertyInfo.GetValue(layer))
            {
                // The recorded script refers to the layer by id, which is how TryParseScript finds
                // it again.
                String mmmScript = ToScript(new Tuple<AmMoistureTemperatureBoundary, int, String, object>(moistTempeBoundary, layer.Id, parameter, value));
                ScriptManager.Instance.ScriptHistory.AddScript(mmmScript, true, true);
            }
        }
    }
}
