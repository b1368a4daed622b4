/*
 * Edits a grid cell that belongs to a sub-generator of a material rather than to the material
 * itself. The execute argument is a five-part tuple headed by the generator. DoExecute drops the
 * generator and passes the remaining column, index, value and unit tuple to
 * TemplateGridRowEditCommand<Material>, the same inner command the material grid edit uses. The
 * generator is kept only so that ToScript can write the material and sub-generator names.
 * TryParseScript resolves material, sub-generator, grid and column by name. Unlike the other
 * grid-row commands, this class derives from BaseCommand and defines no Undo or Redo.
 */
#region Using directives

using System;

using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;

using System.Linq;
using AtenaStudio.Preprocessor.Extensions;

#endregion

namespace AtenaStudio.Preprocessor.Commands
{
	public sealed class MaterialSubGeneratorGridRowEditCommand : BaseCommand, IScriptable
	{
		#region Constructors

		#region Singleton


		static readonly MaterialSubGeneratorGridRowEditCommand _instance;
		MaterialSubGeneratorGridRowEditCommand()
		{
		}

		static MaterialSubGeneratorGridRowEditCommand()
		{
			_instance = new MaterialSubGeneratorGridRowEditCommand();
		}

		public static MaterialSubGeneratorGridRowEditCommand Instance
		{
			get
			{
				return _instance;
			}
		}

		#endregion

		#endregion

		#region Methods

		protected override void DoExecute(object parameter)
		{
			if (parameter is Tuple<TemplateGenerator<Material>, TemplateParameter<Material>, int, string, string>)
			{
				var data = parameter as Tuple<TemplateGenerator<Material>, TemplateParameter<Material>, int, string, string>;
				// The inner command accepts only the four-part column tuple, so the generator is
				// stripped out; the column alone still reaches its grid through
				// ParentGridParameter.
				var parType = new Tuple<TemplateParameter<Material>, int, string, string>(data.Item2, data.Item3, data.Item4, data.Item5);

				TemplateGridRowEditCommand<Material>.Instance.Execute(parType);
				// No ExecuteSuccess check comes before this line, so the script is added whenever
				// the inner call returns.
				var script = ToScript(parameter);
				ScriptManager.Instance.ScriptHistory.AddScript(script);
			}
			else
				throw new NotImplementedException();
		}

		#region Scripting

		public string ToScript(object parameter)
		{
			if (parameter is Tuple<TemplateGenerator<Material>, TemplateParameter<Material>, int, string, string>)
			{
				var data = parameter as Tuple<TemplateGenerator<Material>, TemplateParameter<Material>, int, string, string>;

				var matName = data.Item1.ParentObject.Name;
				var genName = data.Item1.Name;
				var parName = data.Item2.ParentGridParameter.Name;
				var colName = data.Item2.Name;
				var index = data.Item3;
				var val = data.Item4;
				var unit = data.Item5;

				// Example: material Steel, sub-generator G1, grid Curve, column E, row 0, value
				// 210 and a null unit give seven values under the keys material, subGenerator,
				// parameter, column, index, value, unit.
				var args = ConvertHelper.ToStringSeparatedByComma(new object[] { matName, genName, parName, colName, index, val, unit },
					new[] { "material", "subGenerator", "parameter", "column", "index", "value", "unit" });
				return ScriptManager.CreateScript(GetType().Name, args);
			}
			else
				throw new NotImplementedException();
		}

		public bool TryParseScript(object[] args, out object result)
		{
			result = null;
			if (args.Length == 7)
			{
				var materialName = args[0].ToString();
				// The material is first looked up directly by exact name; if that misses, the
				// active state's templated object is used when it is a Material.
				var oldMat = DataCenter.Instance.Materials.FirstOrDefault(m => m.Name == materialName);


				if (oldMat == null)
					oldMat = Settings.ActiveState.TemplatedObject as Material;

				// Neither source gave a material; TryFindEntity is called again on the same name,
				// its result is ignored, and the method returns false either way.
				if (oldMat == null)
				{
					FindHelper.TryFindEntity(materialName, DataCenter.Instance.Materials, out oldMat);

					return false;
				}

				var genName = args[1].ToString();

				TemplateGenerator<Material> generator;
				// The sub-generator is found by a key that TemplatesManager.GetGenOrSubGenKey
				// builds from the material's prototype and the script's generator name, not by the
				// raw name.
				if (!FindHelper.TryFindEntity(TemplatesManager.GetGenOrSubGenKey(oldMat.Prototype, genName), oldMat.SubGenerators, out generator))
					return false;

				var paramName = args[2].ToString();

				TemplateParameter<Material> gridParameter;
				// The grid is searched among the generator's parameters, not the material's.
				if (!FindHelper.TryFindEntity(paramName, generator.Parameters, out gridParameter))
					return false;

				if (!(gridParameter is GridTemplateParameter<Material>))
				{
					RegularMessages.ErrorNotTypeOf(gridParameter.Name, typeof(GridTemplateParameter<Material>).ToString());
					return false;
				}

				var colName = args[3].ToString();
				var gridCast = (gridParameter as GridTemplateParameter<Material>);

				TemplateParameter<Material> column = null;
				// First exact-name match wins, as in the material grid edit command.
				foreach (var c in gridCast.Columns)
					if (c.Name == colName)
					{
						column = c;
						break;
					}

				if (column == null)
				{
					RegularMessages.ErrorNotFoundEntity("Material subgenerator column", colName);
					return false;
				}

				int index;
				if (!ParserHelper.TryParse(args[4].ToString(), out index))
					return false;

				// Value and unit are read last and handled as in the material grid edit: the value
				// goes through ToInvariantString, and the unit may be null.
				var value = args[5].ToInvariantString();
				var unit = args[6] != null ? args[6].ToString() : null;

				result = new Tuple<TemplateGenerator<Material>, TemplateParameter<Material>, int, string, string>(generator, column, index, value, unit);

				return true;
			}
			return false;
		}

		#endregion

		#endregion
	}
}
