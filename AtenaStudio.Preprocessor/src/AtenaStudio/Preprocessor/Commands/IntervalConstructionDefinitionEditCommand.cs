/*
 * Changes one property of an interval construction definition through reflection and records the
 * change as a script line. DoExecute accepts a definition, PropertyInfo and value tuple and hands
 * it to processScriptParams. That method builds the script, saves the owning task when a script
 * stamp is set, sets the property, and adds the script to history only when the value read back
 * differs from the old one. ToScript also accepts the property by name, and TryParseScript
 * rebuilds the PropertyInfo tuple from five script arguments.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace AtenaStudio.Preprocessor.Commands
{
	public sealed class IntervalConstructionDefinitionEditCommand : BaseCommand, IScriptable
	{
		#region Singleton

		private static readonly IntervalConstructionDefinitionEditCommand _instance;

		static IntervalConstructionDefinitionEditCommand()
		{
			_instance = new IntervalConstructionDefinitionEditCommand();
		}

		public static IntervalConstructionDefinitionEditCommand Instance
		{
			get
			{
				return _instance;
			}
		}

		private IntervalConstructionDefinitionEditCommand()
		{
		}

		#endregion

		#region ICommand

		protected override void DoExecute(object parameter)
		{
			// Only the PropertyInfo form of the tuple is executed; the string-named form is
			// accepted by ToScript alone.
			if (parameter is Tuple<AmIntervalConstructionDefinition, PropertyInfo, object>)
			{
				processScriptParams(parameter as Tuple<AmIntervalConstructionDefinition, PropertyInfo, object>);
			}
			else
			{
				throw new NotImplementedException();
			}
		}

		#endregion

		#region IScriptable

		public string ToScript(object parameter)
		{
			// A tuple naming the property by string is first turned into the PropertyInfo form, so
			// the next branch handles both shapes; GetProperty returns null for an unknown name.
			if (parameter is Tuple<AmIntervalConstructionDefinition, string, object>)
			{
				var tuple = parameter as Tuple<AmIntervalConstructionDefinition, string, object>;
				AmIntervalConstructionDefinition constructionDefinition = tuple.Item1;
				string propertyName = tuple.Item2;

				object newValue = tuple.Item3;
				PropertyInfo property = constructionDefinition.GetType().GetProperty(propertyName);

				parameter = new Tuple<AmIntervalConstructionDefinition, PropertyInfo, object>(constructionDefinition, property, newValue);
			}

			if (parameter is Tuple<AmIntervalConstructionDefinition, PropertyInfo, object>)
			{
				var tuple = parameter as Tuple<AmIntervalConstructionDefinition, PropertyInfo, object>;
				AmIntervalConstructionDefinition constructionDefinition = tuple.Item1;
				PropertyInfo property = tuple.Item2;

				// A construction process is written by its Name, matching the lookup
				// TryParseScript does for BaseConstructionProcess; any other value is written as
				// it is.
				object newPropertyValue = tuple.Item3 is AmConstructionProcess ? (tuple.Item3 as AmConstructionProcess).Name : tuple.Item3;

				// newPropertyValue.ToInvariantString() throws when the new value is null.
				string arguments = ConvertHelper.ToStringSeparatedByComma(new object[] { constructionDefinition.Interval.Task.Name, constructionDefinition.Interval.Name, constructionDefinition.Id, property.Name, newPropertyValue.ToInvariantString() },
						["task", "interval", "constructionDefinition", "parameter", "value"]);

				string script = ScriptManager.CreateScript(GetType().Name, arguments);

				return script;
			}

			throw new NotImplementedException();
		}

		public bool TryParseScript(object[] args, out object result)
		{
			result = null;
			// Five arguments are required, read in this order: task name, interval name,
			// definition id, property name and value.
			if (args.Length == 5)
			{
				int index = 0;

				if (!FindHelper.TryFindEntity(args[index].ToString(), DataCenter.Instance.AmTasks, out var task)) return false;
				index++;
				if (!FindHelper.TryFindEntity(args[index].ToString(), task.Intervals, out var Interval)) return false;
				index++;
				if (!ParserHelper.TryParse(args[index].ToString(), out int id)) return false;
				if (!FindHelper.TryFindEntity(id, Interval.ConstructionDefinitions, out var constructionDefinition)) return false;
				index++;
				string propertyName = args[index].ToString();
				PropertyInfo property = constructionDefinition.GetType().GetProperty(propertyName);
				// An unknown property name reports an error naming the task, interval, definition
				// id and property before returning false.
				if (property == null)
				{
					RegularMessages.ErrorNotFoundProperty(task.Name, Interval.Name, constructionDefinition.Id.ToString(), propertyName);
					return false;
				}
				index++;

				object value;
				// BaseConstructionProcess is resolved by name among all construction processes
				// instead of being parsed, since ToScript writes the process's name; every other
				// property value is parsed to the property's declared type, and a failed parse
				// returns false.
				if(propertyName=="BaseConstructionProcess")
				{
					if (!FindHelper.TryFindEntity(args[index].ToString(), DataCenter.Instance.AmConstructionProcesses, out AmConstructionProcess cp)) return false;
					value = cp;
				}
				else
				{
					if (!ParserHelper.TryParse(args[index].ToInvariantString(), property.PropertyType, out value)) return false;
				}
				index++;

				result = new Tuple<AmIntervalConstructionDefinition, PropertyInfo, object>(constructionDefinition, property, value);
				return true;
			}
			return false;
		}

		#endregion


		#region Private Methods

		private void processScriptParams(Tuple<AmIntervalConstructionDefinition, PropertyInfo, object> paramSet)
		{
			AmIntervalConstructionDefinition constructionDefinition = paramSet.Item1;
			PropertyInfo property = paramSet.Item2;
			object newValue = paramSet.Item3;

			// The script is built before the property is set, from the new value passed in.
			string script = ToScript(paramSet);
			var oldValue = property.GetValue(constructionDefinition);
			// The task save happens before SetValue, so it sees the definition still holding its
			// old value.
			if (ActiveState.StampOfScriptExecuteCommand != null)
			{
				DataCenter.Instance.AmTasks.Save(constructionDefinition.Interval.Task, ActiveState.StampOfScriptExecuteCommand);
			}
			property.SetValue(constructionDefinition, newValue);

			// The history gets the script only when the value read back after SetValue is not
			// equal to oldValue under the != operator on object.
			if (property.GetValue(constructionDefinition) != oldValue)
			{
				ScriptManager.Instance.ScriptHistory.AddScript(script);
			}
		}
		#endregion
	}
}
