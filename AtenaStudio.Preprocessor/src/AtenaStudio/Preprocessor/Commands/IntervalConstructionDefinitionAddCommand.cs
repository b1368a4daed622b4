/*
 * Adds a construction definition, tied to a base construction process, to an interval and records
 * the action as a script line. DoExecute takes an interval and process tuple, appends a new
 * definition to the interval, then writes ToScript's output to the script history. TryParseScript
 * turns a script's three names back into that same tuple type, so a recorded line can be passed to
 * DoExecute again.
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
	public sealed class IntervalConstructionDefinitionAddCommand : BaseCommand, IScriptable
	{
		#region Singleton

		/// <summary>
		/// Single shared instance created by the static constructor; the private constructor keeps
		/// other code from creating more.
		/// </summary>
		private static readonly IntervalConstructionDefinitionAddCommand _instance;

		static IntervalConstructionDefinitionAddCommand()
		{
			_instance = new IntervalConstructionDefinitionAddCommand();
		}

		public static IntervalConstructionDefinitionAddCommand Instance
		{
			get
			{
				return _instance;
			}
		}

		private IntervalConstructionDefinitionAddCommand()
		{
		}

		#endregion

		#region ICommand

		protected override void DoExecute(object parameter)
		{

			// Any other parameter shape, including null, goes to the NotImplementedException
			// branch.
			if (parameter is Tuple<AmInterval, AmConstructionProcess>)
			{
				var tuple = parameter as Tuple<AmInterval, AmConstructionProcess>;
				AmInterval Interval = tuple.Item1;
				AmConstructionProcess BaseConstructionProcess = tuple.Item2;

				// When a script is running with a stamp, the interval's owning task is saved under
				// that stamp before the definition is added, so the save sees the task without it.
				if (ActiveState.StampOfScriptExecuteCommand != null)
				{
					DataCenter.Instance.AmTasks.Save(Interval.Task, ActiveState.StampOfScriptExecuteCommand);
				}

				AmIntervalConstructionDefinition constructionDefinition = new AmIntervalConstructionDefinition(Interval, BaseConstructionProcess);
				Interval.ConstructionDefinitions.Add(constructionDefinition);

				// The script is built from the new definition after it has been added, then pushed
				// to the history.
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
				var constructionInterval = parameter as AmIntervalConstructionDefinition;

				// Arguments are task name, interval name and base process name, in the order
				// TryParseScript reads them back; no id of the definition itself is written.
				string arguments = ConvertHelper.ToStringSeparatedByComma(new object[] { constructionInterval.Interval.Task.Name, constructionInterval.Interval.Name, constructionInterval.BaseConstructionProcess.Name },
						["task", "interval", "baseConstructionProcess"]);

				string script = ScriptManager.CreateScript(GetType().Name, arguments);

				return script;
			}

			throw new NotImplementedException();
		}

		public bool TryParseScript(object[] args, out object result)
		{
			result = null;
			// Exactly three arguments are required. The task is found first, the interval only
			// among that task's intervals, and the process among all processes; any failed lookup
			// returns false with result left null.
			if (args.Length == 3)
			{
				int index = 0;

				if (!FindHelper.TryFindEntity(args[index].ToString(), DataCenter.Instance.AmTasks, out var task)) return false;
				index++;

				if (!FindHelper.TryFindEntity(args[index].ToString(), task.Intervals, out var Interval)) return false;
				index++;

				if (!FindHelper.TryFindEntity(args[index].ToString(), DataCenter.Instance.AmConstructionProcesses, out var BaseConstructionProcess)) return false;
				
				result = new Tuple<AmInterval, AmConstructionProcess>(Interval, BaseConstructionProcess);
				return true;
			}
			return false;
		}

		#endregion
	}
}
