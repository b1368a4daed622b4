/*
 * Adds a row to a material's grid parameter. DoExecute hands a GridTemplateParameter<Material> to
 * the generic TemplateGridRowAddCommand<Material> singleton. If that command did not report
 * failure, it records the line built by ToScript in the script history. TryParseScript works the
 * other way: it resolves a material name and a parameter name through
 * DataCenter.Instance.Materials back into the same grid parameter object that DoExecute accepts.
 * Undo and Redo pass to the base UndoAndLink/RedoAndLink helpers over the materials and
 * AmFunctions collections.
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
	public sealed class MaterialGridRowAddCommand : UndoableCommand, IScriptable
	{
		#region Constructors

		#region Singleton


		/// <summary>
		/// Single shared instance, created once by the static constructor; the instance constructor
		/// is private, so callers reach it through Instance.
		/// </summary>
		static readonly MaterialGridRowAddCommand _instance;
		MaterialGridRowAddCommand()
			: base(string.Empty)
		{
		}

		static MaterialGridRowAddCommand()
		{
			_instance = new MaterialGridRowAddCommand();
		}

		public static MaterialGridRowAddCommand Instance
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
			if (parameter is GridTemplateParameter<Material>)
			{
				TemplateGridRowAddCommand<Material>.Instance.Execute(parameter);

				// Only an explicit false from the inner command skips recording; otherwise the
				// script line is logged.
				if (TemplateGridRowAddCommand<Material>.Instance.ExecuteSuccess != false)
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
			// The stamp is replayed against both the material list and the AmFunctions list; Redo
			// passes the same pair, so the two calls must stay in step if either changes.
			UndoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions);
		}

		public override void Redo(CommandStamp stamp)
		{
			RedoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions);
		}

		#region Scripting

		public string ToScript(object parameter)
		{
			if (parameter is GridTemplateParameter<Material>)
			{
				var data = parameter as GridTemplateParameter<Material>;

				var p = data as TemplateParameter<Material>;
				// Example: a material "Steel" with grid "Curve" yields the values Steel and Curve
				// under the keys name and parameter; TryParseScript reads them back in this order.
				var args = ConvertHelper.ToStringSeparatedByComma(new object[] { p.ParentObject.Name, p.Name },
					new[] { "name", "parameter" });

				return ScriptManager.CreateScript(GetType().Name, args);
			}
			else
				throw new NotImplementedException();
		}

		public bool TryParseScript(object[] args, out object result)
		{
			result = null;

			// Exactly two arguments are needed, matching ToScript; any other count returns false
			// with result left null.
			if (args.Length == 2)
			{
				var matName = args[0].ToString();
				var paramName = args[1].ToString();

				Material entity;
				if (!FindHelper.TryFindEntity(matName, DataCenter.Instance.Materials, out entity))
					return false;

				TemplateParameter<Material> gridParameter;
				if (!FindHelper.TryFindEntity(paramName, entity.Parameters, out gridParameter))
					return false;

				// The parameter exists but is not a grid, so an error naming it is reported before
				// failing.
				if (!(gridParameter is GridTemplateParameter<Material>))
				{
					RegularMessages.ErrorNotTypeOf(gridParameter.Name, "GridTemplateParameter");
					return false;
				}

				// The parameter object itself becomes the execute argument, the same type
				// DoExecute tests for.
				result = gridParameter;

				return true;
			}
			return false;
		}

		#endregion

		#endregion
	}
}
