/*
 * Removes a construction definition from its interval and records the removal as a script line.
 * DoExecute takes the definition itself, saves the owning task when a script stamp is set, removes
 * the definition from the interval and adds ToScript's output to the history. TryParseScript
 * resolves a task name, interval name and numeric id back to the definition object that DoExecute
 * expects.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Threading.Tasks;

namespace AtenaStudio.Preprocessor.Commands
{
	public sealed class IntervalConstructionDefinitionDeleteCommand : BaseCommand, IScriptable
	{
		#region Singleton

		private static readonly IntervalConstructionDefinitionDeleteCommand _instance;

		static IntervalConstructionDefinitionDeleteCommand()
		{
			_instance = new IntervalConstructionDefinitionDeleteCommand();
		}

		public static IntervalConstructionDefinitionDeleteCommand Instance
		{
			get
			{
				return _instance;
			}
		}

		private IntervalConstructionDefinitionDeleteCommand()
		{
		}

		#endregion

		#region ICommand

		protected override void DoExecute(object parameter)
		{

			// Any parameter that is not a construction definition, including null, throws
			// NotImplementedException.
			if (parameter is AmIntervalConstructionDefinition)
			{
				var constructionDefinition = parameter as AmIntervalConstructionDefinition;

				// The save happens before Remove, so under a running script the task is saved
				// while the definition is still in the interval.
				if (ActiveState.StampOfScriptExecuteCommand != null)
				{
					DataCenter.Instance.AmTasks.Save(constructionDefinition.Interval.Task, ActiveState.StampOfScriptExecuteCommand);
				}

				constructionDefinition.Interval.ConstructionDefinitions.Remove(constructionDefinition);

				// The script is built after Remove, from the definition object that was passed in.
				var script = ToScript(constructionDefinition);
				ScriptManager.Instance.ScriptHistory.AddScript(script);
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
			if (parameter is AmIntervalConstructionDefinition)
			{
				var constructionDefinition = parameter as AmIntervalConstructionDefinition;

				// The definition is written by its Id rather than by a name; TryParseScript parses
				// it back to an int and looks it up only within the named interval.
				string arguments = ConvertHelper.ToStringSeparatedByComma(new object[] { constructionDefinition.Interval.Task.Name, constructionDefinition.Interval.Name, constructionDefinition.Id },
						["task", "interval", "constructionDefinition"]);

				string script = ScriptManager.CreateScript(GetType().Name, arguments);

				return script;
			}

			throw new NotImplementedException();
		}

		public bool TryParseScript(object[] args, out object result)
		{
			result = null;
			// Three arguments are required; a missing task or interval, a third argument that is
			// not an integer, or an id absent from that interval all make parsing return false
			// with result null.
			if (args.Length == 3)
			{
				int index = 0;

				if (!FindHelper.TryFindEntity(args[index].ToString(), DataCenter.Instance.AmTasks, out var task)) return false;
				index++;
				if (!FindHelper.TryFindEntity(args[index].ToString(), task.Intervals, out var Interval)) return false;
				index++;
				if (!ParserHelper.TryParse(args[index].ToString(), out int id)) return false;
				if (!FindHelper.TryFindEntity(id, Interval.ConstructionDefinitions, out var constructionDefinition)) return false;
				index++;

				result = constructionDefinition;
				return true;
			}
			return false;
		}

		#endregion
	}
}
