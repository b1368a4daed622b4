/*
 * Edits the value of a parameter in one of a plugin's sub-generators and records the edit as a
 * replayable script line. DoExecute passes the tuple of sub-generator, parameter, value and unit
 * to the generic TemplateSubGeneratorEditCommand for Plugin, then logs ToScript's output in the
 * script history. ToScript and TryParseScript are the two directions of that script. ToScript
 * writes out the names of plugin, sub-generator, parameter, value, unit and an optional group
 * parameter, and TryParseScript resolves them back into the same tuple type.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Scripting;
using System;
using System.Collections.Generic;
using AtenaStudio.Preprocessor.Data.Storage;
using System.Linq;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
	public sealed class PluginSubGeneratorEditCommand : BaseCommand, IScriptable
	{
		private static readonly PluginSubGeneratorEditCommand _instance;

		///<summary>Initializes a new instance of the <see cref="PluginSubGeneratorEditCommand"/> class.</summary>
		static PluginSubGeneratorEditCommand()
		{
			_instance = new PluginSubGeneratorEditCommand();
		}

		/// <summary>Instance of <see cref="PluginSubGeneratorEditCommand"/>.</summary>		
		public static PluginSubGeneratorEditCommand Instance
		{
			get { return _instance; }
		}

		///<summary>Initializes a new instance of the <see cref="PluginSubGeneratorEditCommand"/> class.</summary>
		private PluginSubGeneratorEditCommand()
			: base()
		{ }

		protected override void DoExecute(Object parameter)
		{
			if (parameter is Tuple<TemplateGenerator<Plugin>, TemplateParameter<Plugin>, String, String>)
			{
				// The edit itself is done by the generic template command; this command only adds
				// the script entry afterwards.
				TemplateSubGeneratorEditCommand<Plugin>.Instance.Execute(parameter);
				var script = this.ToScript(parameter);
				ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
			}
			else
			{
				throw new NotImplementedException();
			}
		}

		public String ToScript(object parameter)
		{
			if (parameter is Tuple<TemplateGenerator<Plugin>, TemplateParameter<Plugin>, String, String>)
			{
				var tupleParam = parameter as Tuple<TemplateGenerator<Plugin>, TemplateParameter<Plugin>, String, String>;

				// Arguments are written as named pairs in a fixed order that TryParseScript reads
				// back by position: the plugin taken from the sub-generator's parent object, then
				// sub-generator, parameter, value and unit.
				var arguments = ConvertHelper.ToStringSeparatedByComma(new object[] {
					tupleParam.Item1.ParentObject.Name,
					tupleParam.Item1.Name,
					tupleParam.Item2.Name,
					tupleParam.Item3,
					tupleParam.Item4 },
					new String[] { "plugin", "subGenerator", "parameter", "value", "unit" });

				// A parameter inside a group carries its group's name as a sixth groupParameter
				// argument, so on replay the parameter is looked up within that group.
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

			// Expects six positional arguments; the sixth, the group name, may be null for a
			// parameter that belongs to no group.
			if (args.Length == 6)
			{
				var pluginName = args[0].ToString();
				var groupParameterName = args[5] != null ? args[5].ToString() : null;

				var plugin = DataCenter.Instance.Plugins.FirstOrDefault(m => m.Name == pluginName);
				if (plugin == null)
				{
					// A plugin not found by name falls back to the object currently being
					// templated, if that object is a Plugin.
					plugin = ActiveState.TemplatedObject as Plugin;
				}

				if (plugin == null)
				{
					// This lookup cannot succeed at this point; it runs so that FindHelper shows
					// its not-found message box before false is returned.
					FindHelper.TryFindEntity(pluginName, DataCenter.Instance.Plugins, out plugin, MessageDisplayType.Box);
					return false;
				}

				var actionSubGeneratorName = args[1].ToString();
				TemplateGenerator<Plugin> counterMeasureGenerator;
				if (FindHelper.TryFindEntity(TemplatesManager.GetGenOrSubGenKey(plugin.Prototype, actionSubGeneratorName), plugin.SubGenerators, out counterMeasureGenerator, MessageDisplayType.Box))
				{
					var counterMeasureParameterName = args[2].ToString();
					TemplateParameter<Plugin> counterMeasureParameter = null;
					Dictionary<String, TemplateParameter<Plugin>> parameters;
					if (!ScriptHelper.TryGetPluginParameters(counterMeasureGenerator.Parameters, groupParameterName, out parameters))
					{
						return false;
					}
					// Columns of grid parameters are searched first, so a column name takes
					// precedence over a top-level parameter of the same name; the break after the
					// inner loop stops at the first grid with a match.
					foreach (var gridParam in parameters.Values.OfType<GridTemplateParameter<Plugin>>())
					{
						foreach (var column in gridParam.Columns)
						{
							if (column.Name == counterMeasureParameterName)
							{
								counterMeasureParameter = column;
								break;
							}
						}
						if (counterMeasureParameter != null)
						{
							break;
						}
					}

					if (counterMeasureParameter == null)
					{
						if (!FindHelper.TryFindEntity(counterMeasureParameterName, parameters, out counterMeasureParameter, MessageDisplayType.Box))
						{
							return false;
						}
					}

					var counterMeasureValue = args[3].ToInvariantString();
					// A null unit stays null rather than being turned into text.
					var counterMeasureUnit = args[4] != null ? args[4].ToString() : null;

					result = new Tuple<TemplateGenerator<Plugin>, TemplateParameter<Plugin>, String, String>(counterMeasureGenerator, counterMeasureParameter, counterMeasureValue, counterMeasureUnit);
					return true;
				}
			}

			return false;
		}

	}
}
