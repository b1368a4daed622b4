/*
 * Assigns a material, or none, to one indexed slot of the SolidMaterialIds list on a beam or shell
 * element geometry, and records each assignment as a script line. TryParseScript turns three
 * script arguments (element type name, slot index, material name or "null") into a beam or shell
 * tuple. DoExecute dispatches that tuple to the matching processScriptParams overload. That
 * overload writes the id and then calls ToScript to rebuild the same three arguments for the
 * script history. The single instance is created in the static constructor and exposed through
 * Instance.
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

namespace AtenaStudio.Preprocessor.Commands
{
	public sealed class ElementGeometryMaterialToCellAssignCommand : BaseCommand, IScriptable
	{
		private static readonly ElementGeometryMaterialToCellAssignCommand _instance;
		public static ElementGeometryMaterialToCellAssignCommand Instance { get => _instance; }
		static ElementGeometryMaterialToCellAssignCommand() => _instance = new ElementGeometryMaterialToCellAssignCommand();
		private ElementGeometryMaterialToCellAssignCommand() { }

		protected override void DoExecute(object parameter)
		{
			// Only beam and shell tuples are accepted. The int is the slot index, which is already
			// range-checked when the tuple comes from TryParseScript, and a null Material clears
			// the slot.
			if (parameter is Tuple<GeometryBeam, int, Material>)
			{
				var p = parameter as Tuple<GeometryBeam, int, Material>;
				processScriptParams(p.Item1, p.Item2, p.Item3);
			}
			else if (parameter is Tuple<GeometryShell, int, Material>)
			{
				var p = parameter as Tuple<GeometryShell, int, Material>;
				processScriptParams(p.Item1, p.Item2, p.Item3);
			}
			else throw new System.NotImplementedException();
		}

		public string ToScript(object parameter)
		{
			// Beam and shell tuples are rewrapped as Tuple<ElementGeometry, int, Material> so that
			// one branch builds the script for both; a tuple already of that type passes straight
			// through.
			if (parameter is Tuple<GeometryBeam, int, Material>)
			{
				var g = parameter as Tuple<GeometryBeam, int, Material>;
				parameter = new Tuple<ElementGeometry, int, Material>(g.Item1, g.Item2, g.Item3);
			}
			else if (parameter is Tuple<GeometryShell, int, Material>)
			{
				var g = parameter as Tuple<GeometryShell, int, Material>;
				parameter = new Tuple<ElementGeometry, int, Material>(g.Item1, g.Item2, g.Item3);
			}

			if (parameter is Tuple<ElementGeometry, int, Material>)
			{
				var p = parameter as Tuple<ElementGeometry, int, Material>;
				var geometry = p.Item1;
				var index = p.Item2;
				var material = p.Item3;

				// A null material is written as the literal "null", the same text TryParseScript
				// checks for, so a cleared slot round-trips through the script.
				string args = ConvertHelper.ToStringSeparatedByComma(new object[] { geometry.ElementType.Name, index.ToString(), material?.Name.ToString() ?? "null" }, new[] { "name", "index", "material" });
				return ScriptManager.CreateScript(GetType().Name, args);
			}
			else throw new System.NotImplementedException();
		}

		public bool TryParseScript(object[] args, out object result)
		{
			result = null;
			if (args.Length == 3)
			{
				// Fails when no element type has the given name.
				if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.ElementTypes, out ElementType el)) return false;

				var beam = el.Geometry as GeometryBeam;
				var shell = el.Geometry as GeometryShell;
				// If neither cast succeeds, the geometry is neither a beam nor a shell, and this
				// command cannot edit it.
				if (beam is null && shell is null)
				{
					RegularMessages.ErrorNotTypesOf($"{el.Name}-geometry", new string[] { "beam", "shell" });
					return false;
				}
				if (!ParserHelper.TryParse(args[1].ToString(), out int index)) return false;

				if (beam is not null)
				{
					// Valid indices run from 0 to Count - 1; for a list of 3 ids, index 3 or -1 is
					// rejected and the message reports the range 0 to 2.
					if (index < 0 || index >= beam.SolidMaterialIds.Count)
					{
						RegularMessages.ErrorIndexIsOutOfRange($"{el.Name}-geometry", index, 0, beam.SolidMaterialIds.Count - 1);
						return false;
					}
				}
				if (shell is not null)
				{
					if (index < 0 || index >= shell.SolidMaterialIds.Count)
					{
						RegularMessages.ErrorIndexIsOutOfRange($"{el.Name}-geometry", index, 0, shell.SolidMaterialIds.Count - 1);
						return false;
					}
				}

				Material mat;
				// The exact text "null" means no material; any other text must name an existing
				// material or parsing fails.
				if (args[2].ToString() == "null") mat = null;
				else if (!FindHelper.TryFindEntity(args[2].ToString(), DataCenter.Instance.Materials, out mat)) return false;

				// The tuple type chosen here decides which processScriptParams overload DoExecute
				// reaches.
				if (beam is not null) result = new Tuple<GeometryBeam, int, Material>(beam, index, mat);
				else result = new Tuple<GeometryShell, int, Material>(shell, index, mat);

				return true;
			}
			return false;
		}

		private void processScriptParams(GeometryBeam geometryBeam, int index, Material material)
		{
			// When a script-execution stamp is set, the element type is saved under it before the
			// list is changed, so the saved copy holds the state before the assignment.
			if (ActiveState.StampOfScriptExecuteCommand is not null)
				DataCenter.Instance.ElementTypes.Save(geometryBeam.ElementType, ActiveState.StampOfScriptExecuteCommand);

			// A null material is stored as id 0, and the script is recorded even when the new id
			// equals the old one.
			if (material is null)
				geometryBeam.SolidMaterialIds[index] = 0;
			else
				geometryBeam.SolidMaterialIds[index] = material.Id;

			string script = ToScript(new Tuple<GeometryBeam, int, Material>(geometryBeam, index, material));
			ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
		}

		/// <summary>
		/// Same steps as the beam overload, applied to a shell geometry.
		/// </summary>
		private void processScriptParams(GeometryShell geometryShell, int index, Material material)
		{
			if (ActiveState.StampOfScriptExecuteCommand is not null)
				DataCenter.Instance.ElementTypes.Save(geometryShell.ElementType, ActiveState.StampOfScriptExecuteCommand);

			if (material is null)
				geometryShell.SolidMaterialIds[index] = 0;
			else
				geometryShell.SolidMaterialIds[index] = material.Id;

			string script = ToScript(new Tuple<GeometryShell, int, Material>(geometryShell, index, material));
			ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
		}
	}
}
