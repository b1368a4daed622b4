/*
 * Removes one reinforcement layer, chosen by its Id, from a shell element geometry and records the
 * removal as a script line. TryParseScript resolves the element type name and layer Id into a
 * shell-and-layer tuple. DoExecute passes that tuple to processScriptParams, and DeleteRebar does
 * the removal. The script is built from the shell and the layer's Id rather than the layer object,
 * so ToScript takes a Tuple<GeometryShell, int>, a different shape from what DoExecute accepts.
 */
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
	public sealed class ElementGeometryReinfLayerDeleteCommand : BaseCommand, IScriptable
	{
		private static readonly ElementGeometryReinfLayerDeleteCommand _instance;
		public static ElementGeometryReinfLayerDeleteCommand Instance { get => _instance; }
		static ElementGeometryReinfLayerDeleteCommand() => _instance = new ElementGeometryReinfLayerDeleteCommand();

		private ElementGeometryReinfLayerDeleteCommand() { }

		protected override void DoExecute(object parameter)
		{
			if (parameter is Tuple<GeometryShell, ShellReinfLayer>)
			{
				var p = parameter as Tuple<GeometryShell, ShellReinfLayer>;
				processScriptParams(p.Item1, p.Item2);
			}
			else throw new System.NotImplementedException();
		}

		public string ToScript(object parameter)
		{
			// Only the shell-and-integer-Id tuple is accepted; passing the shell-and-layer tuple
			// used by DoExecute throws.
			if (parameter is Tuple<GeometryShell, int>)
			{
				var p = parameter as Tuple<GeometryShell, int>;
				var element = p.Item1;
				var id = p.Item2;

				string args = ConvertHelper.ToStringSeparatedByComma(new object[] { element.ElementType.Name, id.ToString() }, new[] { "name", "id" });
				return ScriptManager.CreateScript(GetType().Name, args);
			}
			else throw new System.NotImplementedException();
		}

		public bool TryParseScript(object[] args, out object result)
		{
			result = null;
			if (args.Length == 2)
			{
				if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.ElementTypes, out ElementType el)) return false;
				if (!(el.Geometry is GeometryShell geom))
				{
					RegularMessages.ErrorNotTypeOf($"{el.Name}-geometry", "shell");
					return false;
				}

				if (!ParserHelper.TryParse(args[1].ToString(), out int id)) return false;
				// Ids are matched exactly and the first layer with that Id is taken; a missing
				// layer is reported together with the requested Id.
				var layer = geom.ReinforcementLayers.FirstOrDefault(l => l.Id == id);
				if (layer is null)
				{
					RegularMessages.ErrorNotFoundEntity("Reinforcement layer of \"" + el.Name + "\"", id);
					return false;
				}

				result = new Tuple<GeometryShell, ShellReinfLayer>(geom, layer);
				return true;
			}
			return false;
		}

		private void processScriptParams(GeometryShell geometryShell, ShellReinfLayer layer)
		{
			// The save happens before DeleteRebar and runs even if no layer ends up being removed.
			if (ActiveState.StampOfScriptExecuteCommand is not null)
				DataCenter.Instance.ElementTypes.Save(geometryShell.ElementType, ActiveState.StampOfScriptExecuteCommand);

			// The script is logged only when a layer was actually removed.
			if (DeleteRebar(geometryShell, layer.Id))
			{
				string script = ToScript(new Tuple<GeometryShell, int>(geometryShell, layer.Id));
				ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
			}
		}

		public bool DeleteRebar(GeometryShell shell, int id)
		{
			// Returns false without changing the list when no layer has the Id; otherwise it
			// removes the first match and returns true.
			var removeLayer = shell.ReinforcementLayers.FirstOrDefault(b => b.Id == id);
			if (removeLayer is null) return false;
			else
			{
				shell.ReinforcementLayers.Remove(removeLayer);
				return true;
			}
		}
	}
}
