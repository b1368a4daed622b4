/*
 * Changes one property of a shell reinforcement layer, named in the script, to a new value and
 * records the change as a script line. TryParseScript takes the element type name, layer Id,
 * property name and value text. It resolves a material by name when the property is "material" and
 * otherwise converts the text to the type of the named property through reflection. DoExecute
 * hands the resulting tuple to processScriptParams, which sets the property by reflection and logs
 * a script only if the value actually changed. ToScript expects the layer's Id rather than the
 * layer itself.
 */
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Linq;
using System.Reflection;

namespace AtenaStudio.Preprocessor.Commands
{
	public sealed class ElementGeometryReinfLayerEditCommand : BaseCommand, IScriptable
	{
		private static readonly ElementGeometryReinfLayerEditCommand _instance;
		public static ElementGeometryReinfLayerEditCommand Instance { get => _instance; }
		static ElementGeometryReinfLayerEditCommand() => _instance = new ElementGeometryReinfLayerEditCommand();

		private ElementGeometryReinfLayerEditCommand() { }

		protected override void DoExecute(object parameter)
		{
			if (parameter is Tuple<GeometryShell, ShellReinfLayer, string, object>)
			{
				var p = parameter as Tuple<GeometryShell, ShellReinfLayer, string, object>;
				processScriptParams(p.Item1, p.Item2, p.Item3, p.Item4);
			}
			else throw new System.NotImplementedException();
		}

		public string ToScript(object parameter)
		{
			if (parameter is Tuple<GeometryShell, int, string, object>)
			{
				var p = parameter as Tuple<GeometryShell, int, string, object>;
				var shell = p.Item1;
				var id = p.Item2;
				var par = p.Item3;
				var value = p.Item4;

				// Material values are written by name, which TryParseScript looks up again for the
				// "material" parameter; all other values go through ToInvariantString.
				string valueString = value is Material ? (value as Material).Name : value.ToInvariantString();
				string args = ConvertHelper.ToStringSeparatedByComma(new object[] { shell.ElementType.Name, id.ToString(), par.ToString(), valueString }, new[] { "name", "id", "parameter", "value" });
				return ScriptManager.CreateScript(GetType().Name, args);
			}
			else throw new System.NotImplementedException();
		}

		public bool TryParseScript(object[] args, out object result)
		{
			result = null;
			if (args.Length == 4)
			{
				if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.ElementTypes, out ElementType el)) return false;
				if (!(el.Geometry is GeometryShell geom))
				{
					RegularMessages.ErrorNotTypeOf($"{el.Name}-geometry", "shell");
					return false;
				}

				if (!ParserHelper.TryParse(args[1].ToString(), out int id)) return false;
				var layer = geom.ReinforcementLayers.FirstOrDefault(l => l.Id == id);
				if (layer is null)
				{
					RegularMessages.ErrorNotFoundEntity("Reinforcement layer of \"" + el.Name + "\"", id);
					return false;
				}

				string parameter = args[2].ToString();
				object value = null;
				// The "material" check ignores case, so "Material" and "MATERIAL" also take this
				// branch.
				if (parameter.ToLower() == "material")
				{
					if (!FindHelper.TryFindEntity(args[3].ToString(), DataCenter.Instance.Materials, out Material mat)) return false;
					value = mat;
				}
				else
				{
					// This lookup uses the exact case of the name, unlike the case-insensitive
					// lookup in processScriptParams, so a name that differs only in case is
					// rejected here.
					var propertyInfo = layer.GetType().GetProperty($"{parameter}");
					if (propertyInfo == null)
					{
						RegularMessages.ErrorNotFoundProperty("reinforcement layer", parameter);
						return false;
					}
					// The value text is converted to the property's own type, so the tuple carries
					// a typed value ready for SetValue.
					if (!ParserHelper.TryParse(args[3].ToInvariantString(), propertyInfo.PropertyType, out object pValue)) return false;
					value = pValue;
				}

				result = new Tuple<GeometryShell, ShellReinfLayer, string, object>(geom, layer, parameter, value);
				return true;
			}
			return false;
		}

		private void processScriptParams(GeometryShell geometryShell, ShellReinfLayer layer, string parameter, object value)
		{
			if (ActiveState.StampOfScriptExecuteCommand is not null)
				DataCenter.Instance.ElementTypes.Save(geometryShell.ElementType, ActiveState.StampOfScriptExecuteCommand);

			// Uses the same property name as the parse step, restricted to public instance
			// properties and matched regardless of case.
			PropertyInfo propertyInfo = layer.GetType().GetProperty(parameter, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
			// The value before the change is kept so that the code can tell afterwards whether
			// anything changed.
			object valueBefore = propertyInfo.GetValue(layer);
			propertyInfo.SetValue(layer, value);

			// This is the static object.Equals, which treats two nulls as equal and compares
			// values rather than references for boxed types; setting a property to its current
			// value logs no script.
			if (!Equals(valueBefore, propertyInfo.GetValue(layer)))
			{
				string script = ToScript(new Tuple<GeometryShell, int, string, object>(geometryShell, layer.Id, parameter, value));
				ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
			}
		}
	}
}
