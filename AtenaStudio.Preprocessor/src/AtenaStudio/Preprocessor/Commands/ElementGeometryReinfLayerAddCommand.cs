/*
 * Adds a reinforcement layer with a given material to a shell element geometry and records the
 * addition as a script line. TryParseScript resolves two arguments, element type name and material
 * name, into a shell-and-material tuple and rejects non-shell geometry. DoExecute passes that
 * tuple to processScriptParams, which saves the element type when a stamp is set, appends the
 * layer through AddReinfLayer and logs the script built by ToScript. AddReinfLayer is public and
 * does no saving or logging of its own.
 */
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
	public sealed class ElementGeometryReinfLayerAddCommand : BaseCommand, IScriptable
	{
		private static readonly ElementGeometryReinfLayerAddCommand _instance;
		public static ElementGeometryReinfLayerAddCommand Instance { get => _instance; }
		static ElementGeometryReinfLayerAddCommand() => _instance = new ElementGeometryReinfLayerAddCommand();

		private ElementGeometryReinfLayerAddCommand() { }

		protected override void DoExecute(object parameter)
		{
			if (parameter is Tuple<GeometryShell, Material>)
			{
				var p = parameter as Tuple<GeometryShell, Material>;
				processScriptParams(p.Item1, p.Item2);
			}
			else throw new System.NotImplementedException();
		}

		public string ToScript(object parameter)
		{
			// The material must be non-null here, because its name is read directly;
			// TryParseScript only yields materials it found by name.
			if (parameter is Tuple<GeometryShell, Material>)
			{
				var p = parameter as Tuple<GeometryShell, Material>;
				var element = p.Item1;
				var mat = p.Item2;

				string args = ConvertHelper.ToStringSeparatedByComma(new object[] { element.ElementType.Name, mat.Name.ToString() }, new[] { "name", "material" });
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
				// Only shell geometry carries reinforcement layers for this command, so any other
				// geometry type is reported and rejected.
				if (!(el.Geometry is GeometryShell geom))
				{
					RegularMessages.ErrorNotTypeOf($"{el.Name}-geometry", "shell");
					return false;
				}

				if (!FindHelper.TryFindEntity(args[1].ToString(), DataCenter.Instance.Materials, out Material mat)) return false;

				result = new Tuple<GeometryShell, Material>(geom, mat);
				return true;
			}
			return false;
		}

		private void processScriptParams(GeometryShell geometryShell, Material material)
		{
			// The save under the stamp comes before AddReinfLayer, so the stored copy does not
			// contain the new layer.
			if (ActiveState.StampOfScriptExecuteCommand is not null)
				DataCenter.Instance.ElementTypes.Save(geometryShell.ElementType, ActiveState.StampOfScriptExecuteCommand);

			AddReinfLayer(geometryShell, material);

			string script = ToScript(new Tuple<GeometryShell, Material>(geometryShell, material));
			ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
		}

		public void AddReinfLayer(GeometryShell geometryShell, Material material)
		{
			// The new Id is the largest existing Id plus one, for example 4 when layers 1, 2, 3
			// exist, so Ids stay unique after a deletion.
			int nextId = 0;
			// Because nextId starts at 0, a shell with no layers gets Id 1 for its first layer.
			foreach (var layer in geometryShell.ReinforcementLayers)
				if (layer.Id > nextId) nextId = layer.Id;
			geometryShell.ReinforcementLayers.Add(new ShellReinfLayer(geometry: geometryShell, id: nextId + 1, material: material));
		}
	}
}
