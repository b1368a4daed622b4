/*
 * Adds a row to a grid parameter of a plugin's sub-generator as an undoable command and records it
 * as a script line. DoExecute hands the grid to the generic TemplateGridRowAddCommand for Plugin
 * and writes the script unless that command reports failure. Undo and Redo rely on the base
 * class's stamp handling, passing the plugin and AmFunctions collections. ToScript writes plugin,
 * sub-generator, grid parameter and an optional group name, and TryParseScript resolves those four
 * arguments back into the sub-generator and grid tuple.
 */
using System;
using System.Collections.Generic;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
	public sealed class PluginSubGeneratorGridRowAddCommand : UndoableCommand, IScriptable
	{
		private static readonly PluginSubGeneratorGridRowAddCommand _instance;

		///<summary>Initializes a new instance of the <see cref="PluginSubGeneratorGridRowAddCommand"/> class.</summary>
		static PluginSubGeneratorGridRowAddCommand()
		{
			_instance = new PluginSubGeneratorGridRowAddCommand();
		}

		// Instance of PluginSubGeneratorGridRowAddCommand
		public static PluginSubGeneratorGridRowAddCommand Instance { get { return _instance; } }

		///<summary>Initializes a new instance of the <see cref="PluginSubGeneratorGridRowAddCommand"/> class.</summary>
		private PluginSubGeneratorGridRowAddCommand()
			: base(string.Empty)
		{ }

		protected override void DoExecute(Object parameter)
		{
			if (parameter is Tuple<TemplateGenerator<Plugin>, GridTemplateParameter<Plugin>>)
			{
				var templateGrid = parameter as Tuple<TemplateGenerator<Plugin>, GridTemplateParameter<Plugin>>;

				// Add a row to the template grid
				TemplateGridRowAddCommand<Plugin>.Instance.Execute(templateGrid.Item2);

				// The test is != false rather than == true, so only a false ExecuteSuccess from
				// the inner command suppresses the script entry.
				if(TemplateGridRowAddCommand<Plugin>.Instance.ExecuteSuccess != false)
				{
					var script = this.ToScript(parameter);
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
				}
			}
			else
			{
				throw new NotImplementedException();
			}
		}

		public override void Undo(CommandStamp stamp)
		{
			// Undo and Redo pass the same pair of collections, plugins and AmFunctions, to the
			// base class helpers; the two calls must stay in step.
			UndoAndLink(stamp, DataCenter.Instance.Plugins, DataCenter.Instance.AmFunctions);
		}

		public override void Redo(CommandStamp stamp)
		{
			RedoAndLink(stamp, DataCenter.Instance.Plugins, DataCenter.Instance.AmFunctions);
		}

		public String ToScript(object parameter)
		{
			if (parameter is Tuple<TemplateGenerator<Plugin>, GridTemplateParameter<Plugin>>)
			{
				var tupleParam = parameter as Tuple<TemplateGenerator<Plugin>, GridTemplateParameter<Plugin>>;

				// The argument order plugin, subGenerator, parameter is the positional order that
				// TryParseScript reads back.
				var arguments = ConvertHelper.ToStringSeparatedByComma(new object[] {
					tupleParam.Item1.ParentObject.Name,
					tupleParam.Item1.Name,
					tupleParam.Item2.Name},
					new String[] { "plugin", "subGenerator", "parameter" });

				// The group name is appended only for a grid inside a group parameter, which makes
				// the fourth argument optional.
				if (tupleParam.Item2.ParentGroupParameter != null)
				{
					var gridName = tupleParam.Item2.ParentGroupParameter.Name;
					arguments += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] { gridName }, new String[] { "groupParameter" });
				}

				return ScriptManager.CreateScript(GetType().Name, arguments);
			}
			throw new NotImplementedException();
		}

		public bool TryParseScript(object[] args, out object result)
		{
			result = null;

			// Four arguments are required; the fourth may be null when the grid is not in a group.
			if (args.Length == 4)
			{
				var pluginName = args[0].ToString();
				var actionSubGeneratorName = args[1].ToString();
				var actionParameterName = args[2].ToString();
				var groupParameterName = args[3] != null ? args[3].ToString() : null;

				Plugin plugin;
				// Each lookup below shows its own message box on failure, so returning false needs
				// no further reporting. Unlike the edit command, a missing plugin has no fallback
				// to the active templated object.
				if (!FindHelper.TryFindEntity(pluginName, DataCenter.Instance.Plugins, out plugin, MessageDisplayType.Box))
				{
					return false;
				}
				TemplateGenerator<Plugin> actionSubGenerator;
				if (!FindHelper.TryFindEntity(TemplatesManager.GetGenOrSubGenKey(plugin.Prototype, actionSubGeneratorName), plugin.SubGenerators, out actionSubGenerator, MessageDisplayType.Box))
				{
					return false;
				}

				Dictionary<String, TemplateParameter<Plugin>> parameters;
				if (!ScriptHelper.TryGetPluginParameters(actionSubGenerator.Parameters, groupParameterName, out parameters))
				{
					return false;
				}
				TemplateParameter<Plugin> actionParameter;
				if (!FindHelper.TryFindEntity(actionParameterName, parameters, out actionParameter, MessageDisplayType.Box))
				{
					return false;
				}
				// The named parameter must be a grid because the row-add command works on grids;
				// anything else is reported as a type error.
				if (!(actionParameter is GridTemplateParameter<Plugin>))
				{
					RegularMessages.ErrorNotTypeOf(actionParameter.Name, "GridTemplateParameter", MessageDisplayType.Box);
					return false;
				}
				
				result = new Tuple<TemplateGenerator<Plugin>, GridTemplateParameter<Plugin>>(actionSubGenerator, actionParameter as GridTemplateParameter<Plugin>);
				return true;
			}

			return false;
		}
	}
}
