/*
 * Exposes the active plugin (ActiveState.PluginObject) to scripts through dynamic member access
 * and calls. TryGetMember goes to the base proxy first. It then returns a value directly, or
 * records a parameter, sub-generator or tab-section collection, or an action name, and returns the
 * proxy so that the next call reaches TryInvoke. TryInvoke tries the collection lookups first and
 * the named actions after them. These cover registering and deleting analytic-model functions,
 * saving inside an undoable command, and a per-plugin store of named Python object texts.
 * LoadJSONFile fills SectionDatabase with numeric tables from the plugin databases folder.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
	public class PluginProxy : AbstractCommonProxy
	{
		#region Constructors

		public PluginProxy() { }

		#endregion
		public Dictionary<string, Dictionary<string, double>> SectionDatabase { get; set; }

		/// <summary>
		/// The file must hold a JSON object whose values are objects of numbers; the parsed result
		/// goes to SectionDatabase and the raw text is returned.
		/// </summary>
		public string LoadJSONFile(string fileName)
		{
			var allText = File.ReadAllText(AppFoldersHelper.PreprocessorTemplatesRoamingFolder + @"Plugins\Files\Databases\" + fileName);
			var profiles = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, double>>>(allText);
			SectionDatabase = profiles;
			return allText;
		}

		#region Methods

		public override bool TryGetMember(GetMemberBinder binder, out object result)
		{
			var xres = base.TryGetMember(binder, out result);
			if (xres) return true;

			result = this;

			var plugin = ActiveState.PluginObject as Plugin;

			// Clearing everything matters because TryInvoke tries the collections before the
			// actions. A leftover _parameters would otherwise catch a one-argument AddFunction or
			// GetPythonObject call.
			_parameters = null;
			_subGenerators = null;
			_tabSections = null;
			_memberName = null;

			switch (binder.Name)
			{
				case "Parameters":
					_parameters = plugin.Parameters;
					return true;
				case "SubGeneratorParameters":
					_subGenerators = plugin.SubGenerators;
					return true;
				case "TabSections":
					_tabSections = plugin.TabSections;
					return true;
				case "PluginId":
					result = plugin.Id;
					return true;
				case "Name":
					result = plugin.Name;
					return true;
				case "Prototype":
					result = plugin.Prototype;
					return true;
				case "IsValid":
					result = plugin.IsValid;
					return true;
				case "GetFilesPath":
					result = TemplatesManager.GetPluginFileDirectoryPath(plugin.IsMine);
					return true;
				case "GetPluginId":
					// Uses the same rule as the AddFunction name prefix, so a script can predict
					// the registered name: Id 0 means not yet saved and gives DataCenter's next
					// plugin id.
					result = plugin.Id == 0 ? DataCenter.Instance.Plugins.NextId : plugin.Id;
					return true;
				case "SavePlugin":
					_memberName = binder.Name;
					return true;
				case "AddFunction":
					_memberName = binder.Name;
					return true;
				case "DeleteFunction":
					_memberName = binder.Name;
					return true;
				case "Deserializing":
					result = ActiveState.Deserializing;
					return true;
				case "GetPythonObject":
				case "SavePythonObject":
				case "SetSerializeFormat":
				case "ClearPythonObjects":
					this._memberName = binder.Name;
					return true;
				case "SerializeFormat":
					result = plugin.SavedPythonObjectsFormat;
					return true;
				default:
					return false;
			}
		}

		public override bool TryInvoke(InvokeBinder binder, object[] args, out object result)
		{
			var xres = base.TryInvoke(binder, args, out result);
			if (xres) return true;

			result = null;

			// A parameter is found by dictionary key first, then by each parameter's Key property.
			// If neither matches, the call still succeeds, with a null result.
			if (_parameters != null && _parameters.Count > 0 && args.Length == 1)
			{
				string parameterKey = args[0] as string;
				if (_parameters.ContainsKey(parameterKey))
				{
					result = _parameters[parameterKey];
					return true;
				}
				else
				{
					result = _parameters.Values.FirstOrDefault((param) => param.Key == parameterKey);
					return true;
				}
			}

			if (_subGenerators != null && args.Length == 2)
			{
				string generatorKey = args[0] as string;
				string parameterKey = args[1] as string;

				var plugin = ActiveState.PluginObject as Plugin;

				if (plugin == null) return false;
				// The generator key is combined with the plugin's Prototype. A null or unknown
				// full key returns false.
				var fullKey = TemplatesManager.GetGenOrSubGenKey(plugin.Prototype, generatorKey);

				if (fullKey == null || !_subGenerators.ContainsKey(fullKey)) return false;

				TemplateGenerator<Plugin> template = _subGenerators[fullKey];
				// A null template or one without parameters falls through. Because _memberName was
				// cleared when the sub-generators were selected, the call then ends with false.
				if (template != null && template.Parameters.Count > 0)
				{
					result = template.Parameters[parameterKey];
					return true;
				}
			}
			if (_tabSections != null && _tabSections.Count > 0 && args.Length == 1)
			{
				string tabSectionKey = args[0] as string;
				result = _tabSections[tabSectionKey];
				return true;
			}

			if (args.Length == 1 && _memberName == "AddFunction")
			{
				var name = args[0].ToString();
				if (!(ActiveState.PluginObject is Plugin plugin))
				{
					//in python delegate execution
					return false;
				}

				if (plugin.Parameters.TryGetValue(name, out var param) && param is FunctionTemplateParameter<Plugin> parameter)
				{
					var id = plugin.Id == 0 ? DataCenter.Instance.Plugins.NextId : plugin.Id;

					var func = parameter.Function;

					var functionName = id.ToString() + "_" + param.Name;

					//check for duplicated name
					if (DataCenter.Instance.AmFunctions.Values.FirstOrDefault((f) => f.Name == functionName) != null)
					{
						functionName = NamesHelper.GetSuitableName(functionName, DataCenter.Instance.AmFunctions.Values.Select((f) => f.Name));
					}

					// A new function (Id 0) is added as is. A stored one missing from AmFunctions
					// is cloned with links, renamed and added, and the parameter is rebound to the
					// clone; this happens only when a template plugin of the same name has that
					// function parameter.
					if (func.Id == 0)
					{
						func.Name = functionName;
						DataCenter.Instance.AmFunctions.Add(func);
					}
					else if (!DataCenter.Instance.AmFunctions.Contains(func)) //generator may be duplicated
					{
						var newPlugin = TemplatesManager.Plugins.FirstOrDefault((p) => p.Name == plugin.Name);
						if (newPlugin != null && newPlugin.Parameters.TryGetValue(param.Name, out var newparam) && newparam is FunctionTemplateParameter<Plugin>)
						{
							var newfunc = func.CreateClone(Base.CloneTypes.WithLinks);
							newfunc.Name = functionName;

							DataCenter.Instance.AmFunctions.Add(newfunc);

							(param as FunctionTemplateParameter<Plugin>).SetFunction(newfunc);
						}
					}
					return true;
				}
			}

			// Removes the first function with the given name and breaks out at once after the
			// removal. The call succeeds even without a match.
			if (args.Length == 1 && _memberName == "DeleteFunction")
			{
				var name = args[0].ToString();
				foreach (var item in DataCenter.Instance.AmFunctions)
				{
					if (item.Name == name)
					{
						DataCenter.Instance.AmFunctions.Remove(item.Id);
						break;
					}
				}
				return true;
			}
			//Python interaction
			if (args.Length == 0 && _memberName == "SavePlugin")
			{
				// Only a stored plugin (Id above 0) inside an undoable command gets a callback,
				// registered with the command's stamp, that saves the current plugin under the
				// stamp it receives.
				if (ActiveState.ExecutingCommand is Commands.UndoableCommand command && (ActiveState.PluginObject as Plugin).Id > 0)
				{
					//Reload the saved version of the plugin
					Action<Commands.CommandStamp> undoCastling = (s) =>
					{
						DataCenter.Instance.Plugins.Save(ActiveState.PluginObject as Plugin, s);
					};
					command.ReplaceCloneAfterCancel(command.Stamp, undoCastling);
				}
				return true;
			}

			// Stored texts are keyed by name and overwritten on reuse. GetPythonObject fails for
			// an unknown name, and SetSerializeFormat sets what SerializeFormat returns.
			if (args.Length == 2 && _memberName == "SavePythonObject")
			{
				var name = args[0].ToString();
				var content = args[1].ToString();


				(ActiveState.PluginObject as Plugin).SavedPythonObjects[name] = content;

				return true;
			}
			if (args.Length == 1 && _memberName == "GetPythonObject")
			{
				var name = args[0].ToString();

				if (!(ActiveState.PluginObject as Plugin).SavedPythonObjects.ContainsKey(name))
				{
					return false;
				}
				result = (ActiveState.PluginObject as Plugin).SavedPythonObjects[name];
				return true;
			}

			if (args.Length == 0 && _memberName == "ClearPythonObjects")
			{
				(ActiveState.PluginObject as Plugin).SavedPythonObjects.Clear();
				return true;
			}

			if (args.Length == 1 && _memberName == "SetSerializeFormat")
			{

				(ActiveState.PluginObject as Plugin).SavedPythonObjectsFormat = args[0].ToString();
				return true;
			}

			return false;
		}

		#endregion

		#region Data members

		/// <summary>
		/// Collections chosen by the latest member lookup; at most one is non-null at a time.
		/// </summary>
		private Dictionary<string, TemplateParameter<Plugin>> _parameters;
		private Dictionary<string, TemplateGenerator<Plugin>> _subGenerators;
		private Dictionary<string, RichVisibility> _tabSections;

		#endregion
	}
}
