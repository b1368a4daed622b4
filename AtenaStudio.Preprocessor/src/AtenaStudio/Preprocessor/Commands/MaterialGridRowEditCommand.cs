/*
 * Sets one cell of a material's grid parameter. The execute argument is a tuple of a column
 * parameter, a row index, a value string and a unit string. DoExecute passes it unchanged to
 * TemplateGridRowEditCommand<Material> and records a script line unless that command reports
 * failure. The column carries both its owning material and its parent grid, so ToScript can name
 * the material, grid and column from it alone. TryParseScript walks from material to grid
 * parameter to column by name to rebuild the tuple. Undo and Redo replay stamps over the materials
 * and AmFunctions collections.
 */
#region Using directives

using System;

using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Extensions;

#endregion

namespace AtenaStudio.Preprocessor.Commands
{
	public sealed class MaterialGridRowEditCommand : UndoableCommand, IScriptable
	{
		#region Constructors

		#region Singleton


		static readonly MaterialGridRowEditCommand _instance;
		MaterialGridRowEditCommand()
			: base(string.Empty)
		{
		}

		static MaterialGridRowEditCommand()
		{
			_instance = new MaterialGridRowEditCommand();
		}

		public static MaterialGridRowEditCommand Instance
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
			// Item1 is a column of the grid, not the grid itself; ToScript reads the grid from the
			// column's ParentGridParameter.
			if (parameter is Tuple<TemplateParameter<Material>, int, string, string>)
			{
				TemplateGridRowEditCommand<Material>.Instance.Execute(parameter);

				if (TemplateGridRowEditCommand<Material>.Instance.ExecuteSuccess != false)
				{
					var script = ToScript(parameter);
					ScriptManager.Instance.ScriptHistory.AddScript(script);
				}
			}
			else
				throw new NotImplementedException();
		}

		public override void Undo(CommandStamp stamp)
		{
			UndoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions);
		}

		public override void Redo(CommandStamp stamp)
		{
			RedoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions);
		}

		#region Scripting

		public string ToScript(object parameter)
		{
			if (parameter is Tuple<TemplateParameter<Material>, int, string, string>)
			{
				var data = parameter as Tuple<TemplateParameter<Material>, int, string, string>;

				var matName = data.Item1.ParentObject.Name;
				var parName = data.Item1.ParentGridParameter.Name;
				var colName = data.Item1.Name;
				var index = data.Item2;
				var val = data.Item3;
				var unit = data.Item4;

				// Example: setting row 2 of column "E" in grid "Curve" on material "Steel" to
				// "210" with unit "GPa" produces the six values Steel, Curve, E, 2, 210, GPa; the
				// unit may be null.
				var args = ConvertHelper.ToStringSeparatedByComma(new object[] { matName, parName, colName, index, val, unit },
					new[] { "name", "parameter", "column", "index", "value", "unit" });
				return ScriptManager.CreateScript(GetType().Name, args);
			}
			else
				throw new NotImplementedException();
		}

		public bool TryParseScript(object[] args, out object result)
		{
			result = null;

			// Six arguments are expected, in ToScript's order; any other count returns false.
			if (args.Length == 6)
			{
				var matName = args[0].ToString();
				var paramName = args[1].ToString();
				var colName = args[2].ToString();
				string indexString = args[3].ToString();
				// Only the value goes through the ToInvariantString extension instead of ToString;
				// the resulting text is passed on as is.
				string valueString = args[4].ToInvariantString();

				// Only the unit may be null; the other arguments are dereferenced directly.
				string unit = args[5] != null ? args[5].ToString() : null;

				Material entity;
				if (!FindHelper.TryFindEntity(matName, DataCenter.Instance.Materials, out entity))
					return false;

				TemplateParameter<Material> gridParameter;
				if (!FindHelper.TryFindEntity(paramName, entity.Parameters, out gridParameter))
					return false;
				if (!(gridParameter is GridTemplateParameter<Material>))
				{
					RegularMessages.ErrorNotTypeOf(gridParameter.Name, typeof(GridTemplateParameter<Material>).ToString());
					return false;
				}

				var gridCast = (gridParameter as GridTemplateParameter<Material>);

				// Columns are matched by exact, case-sensitive name with ==, and the first match
				// wins, so with duplicate column names the earlier one is edited.
				TemplateParameter<Material> column = null;
				foreach (var c in gridCast.Columns)
					if (c.Name == colName)
					{
						column = c;
						break;
					}

				// No column has that name, so an error labelled "Material column" is reported.
				if (column == null)
				{
					RegularMessages.ErrorNotFoundEntity("Material column", colName);
					return false;
				}

				int index;
				// The index is parsed only after every lookup has succeeded; a parse failure
				// returns false.
				if (!ParserHelper.TryParse(indexString, out index))
					return false;

				result = new Tuple<TemplateParameter<Material>, int, string, string>(column, index, valueString, unit);

				return true;
			}
			return false;
		}

		#endregion

		#endregion
	}
}
