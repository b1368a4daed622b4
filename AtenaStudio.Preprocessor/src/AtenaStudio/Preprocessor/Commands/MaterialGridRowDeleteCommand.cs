/*
 * Deletes one row from a material's grid parameter. DoExecute expects a tuple of the grid
 * parameter and a row index. It forwards the tuple unchanged to
 * TemplateGridRowDeleteCommand<Material> and records a script line only when that command did not
 * report failure. ToScript writes the material name, parameter name and index. TryParseScript
 * reverses this: it resolves the names through DataCenter.Instance.Materials and parses the index
 * to rebuild the same tuple. Undo and Redo replay the stamp against the materials and AmFunctions
 * collections.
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

#endregion

namespace AtenaStudio.Preprocessor.Commands
{
	public sealed class MaterialGridRowDeleteCommand : UndoableCommand, IScriptable
	{
		#region Constructors

		#region Singleton


		static readonly MaterialGridRowDeleteCommand _instance;
		MaterialGridRowDeleteCommand()
			: base(string.Empty)
		{
		}

		static MaterialGridRowDeleteCommand()
		{
			_instance = new MaterialGridRowDeleteCommand();
		}

		public static MaterialGridRowDeleteCommand Instance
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
			// The tuple type must match exactly; a bare grid parameter, as the add command takes,
			// falls into the NotImplementedException branch.
			if (parameter is Tuple<GridTemplateParameter<Material>, int>)
			{
				TemplateGridRowDeleteCommand<Material>.Instance.Execute(parameter);

				// Recording is skipped only when the inner command explicitly reports false.
				if (TemplateGridRowDeleteCommand<Material>.Instance.ExecuteSuccess != false)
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
			if (parameter is Tuple<GridTemplateParameter<Material>, int>)
			{
				var data = parameter as Tuple<GridTemplateParameter<Material>, int>;

				var p = data.Item1;
				var rowIndex = data.Item2;
				// Example: deleting row 3 of grid "Curve" on material "Steel" gives the values
				// Steel, Curve, 3 under the keys name, parameter, index.
				var args = ConvertHelper.ToStringSeparatedByComma(new object[] { p.ParentObject.Name, p.Name, rowIndex },
					new[] { "name", "parameter", "index" });

				return ScriptManager.CreateScript(GetType().Name, args);
			}
			else
				throw new NotImplementedException();
		}

		public bool TryParseScript(object[] args, out object result)
		{
			result = null;

			// Three arguments are expected, in the order ToScript writes them; any other count
			// returns false.
			if (args.Length == 3)
			{
				var matName = args[0].ToString();
				var paramName = args[1].ToString();

				Material entity;
				if (!FindHelper.TryFindEntity(matName, DataCenter.Instance.Materials, out entity))
					return false;

				TemplateParameter<Material> gridParameter;
				if (!FindHelper.TryFindEntity(paramName, entity.Parameters, out gridParameter))
					return false;

				if (!(gridParameter is GridTemplateParameter<Material>))
				{
					RegularMessages.ErrorNotTypeOf(gridParameter.Name, "GridTemplateParameter");
					return false;
				}

				int row;
				// The index is parsed from its text form and is not range-checked here, so bounds
				// are left to the delete command.
				if (!ParserHelper.TryParse(args[2].ToString(), out row))
					return false;

				// The as-cast cannot yield null here because the type test above already passed.
				result = new Tuple<GridTemplateParameter<Material>, int>(gridParameter as GridTemplateParameter<Material>, row);

				return true;
			}
			return false;
		}

		#endregion

		#endregion
	}
}
