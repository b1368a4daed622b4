/*
 * Implements an undoable, scriptable command that edits an analysis task either through a dialog
 * or by setting one property from a script. An integer parameter opens the task dialog on the task
 * saved under the command stamp; on confirm it records the undo step, ends the script batch and
 * adds new interval functions, and on cancel it rolls everything back. A tuple of task, property
 * and value sets that property on the task or on its calculation settings and records a script
 * line only when the value actually changed. ToScript and TryParseScript convert between that
 * tuple and a script line with name, parameter and value arguments.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Reflection;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.Base;

namespace AtenaStudio.Preprocessor.Commands
{
	/// <summary>
	/// Command that realize editing task 
	/// For scripting, input should be only Tuple with template <<see cref="AmTask"/>, <see cref="PropertyInfo"/>, <see cref="Object"/>>
	/// Without scripting it can by also integer = id of task
	/// </summary>
	public sealed class TaskEditCommand : UndoableCommand, IScriptable
	{
		private static readonly TaskEditCommand _instance;

		static TaskEditCommand()
		{
			_instance = new TaskEditCommand();
		}

		/// <summary>
		/// The single shared instance, created once in the static constructor; the constructor is
		/// private, so no other instance can be made.
		/// </summary>
		public static TaskEditCommand Instance
		{
			get
			{
				return _instance;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		private TaskEditCommand()
			: base("Edit task")
		{
		}

		/// <summary>
		/// An int opens the edit dialog and a task, property and value tuple applies a scripted
		/// change; any other parameter, including the string-named tuple that ToScript accepts,
		/// throws NotImplementedException.
		/// </summary>
		protected override void DoExecute(object parameter)
		{
			if (parameter is int)
			{
				editExistingTask((int)parameter);
				return;
			}
			if (parameter is Tuple<AmTask, PropertyInfo, object>)
			{
				processScriptParams(parameter as Tuple<AmTask, PropertyInfo, object>);
				return;
			}
			throw new NotImplementedException();
		}

		public override void Undo(CommandStamp stamp)
		{
			// Tasks, functions, element types and load cases are linked on undo and redo because a
			// task edit can touch objects in those collections; conditions and materials are relinked
			// to a function edited inside the task dialog.
			base.UndoAndLink(stamp, DataCenter.Instance.AmTasks, DataCenter.Instance.AmFunctions, DataCenter.Instance.ElementTypes, DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmConditions, DataCenter.Instance.Materials);
		}

		/// <summary>
		/// Relinks the same six collections as Undo, so the two lists have to be kept in step.
		/// </summary>
		public override void Redo(CommandStamp stamp)
		{
			base.RedoAndLink(stamp, DataCenter.Instance.AmTasks, DataCenter.Instance.AmFunctions, DataCenter.Instance.ElementTypes, DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmConditions, DataCenter.Instance.Materials);
		}

		public string ToScript(object parameter)
		{
			// A tuple that names the property by string is turned into a PropertyInfo, looked up
			// on the task first and then on its calculation settings, and then falls through to
			// the branch below.
			if (parameter is Tuple<AmTask, string, object>)
			{
				Tuple<AmTask, string, object> dataModels = parameter as Tuple<AmTask, string, object>;
				AmTask amTask = dataModels.Item1;
				string parameterName = dataModels.Item2;
				object value = dataModels.Item3;
				var propertyInfo = amTask.GetType().GetProperty(parameterName);
				if (propertyInfo == null)
				{
					propertyInfo = amTask.CalculationSettings.GetType().GetProperty(parameterName);
				}
				parameter = new Tuple<AmTask, PropertyInfo, object>(amTask, propertyInfo, value);
			}
			if (parameter is Tuple<AmTask, PropertyInfo, object>)
			{
				Tuple<AmTask, PropertyInfo, object> dataModels = parameter as Tuple<AmTask, PropertyInfo, object>;
				string propName = dataModels.Item2.Name;
				object value = dataModels.Item3;
				// Description is free text, so it goes through ScriptHelper before it is written
				// into the script.
				if (propName == "Description")
				{
					value = ScriptHelper.StringToSafeStringConvert(value.ToString());
				}
				// Each backslash in the invariant-culture value is doubled, for example a\b
				// becomes a\\b; the arguments are labelled name, parameter and value in that
				// order, which is the order TryParseScript reads them back.
				string scriptParameters = ConvertHelper.ToStringSeparatedByComma(new object[] { dataModels.Item1.Name, dataModels.Item2.Name, value.ToInvariantString().Replace("\\", "\\\\") }, new string[] { "name", "parameter", "value" });
				return ScriptManager.CreateScript(GetType().Name, scriptParameters);
			}
			throw new NotImplementedException();
		}

		public bool TryParseScript(object[] args, out object result)
		{
			result = null;
			// Only a call with exactly three arguments is parsed; any other count returns false
			// with a null result.
			if (args.Length == 3)
			{
				int index = 0;
				if (!FindHelper.TryFindEntity<AmTask>(args[index].ToString(), DataCenter.Instance.AmTasks, out AmTask amTask))
				{
					return false;
				}
				index++;
				string parameterName = args[index].ToString();
				// The property is resolved in the same order as in ToScript, task first and then
				// calculation settings; if neither has it, an error is reported and parsing fails.
				PropertyInfo propertyInfo = amTask.GetType().GetProperty(parameterName);
				if (propertyInfo == null)
				{
					propertyInfo = amTask.CalculationSettings.GetType().GetProperty(parameterName);
					if (propertyInfo == null)
					{
						RegularMessages.ErrorNotFoundProperty(amTask.Name, parameterName);
						return false;
					}
				}
				index++;
				// The value text is parsed into the property's own type, and a failure returns
				// false without any message from this method.
				if (!ParserHelper.TryParse(args[index].ToInvariantString(), propertyInfo.PropertyType, out object value))
				{
					return false;
				}
				index++;
				result = new Tuple<AmTask, PropertyInfo, object>(amTask, propertyInfo, value);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets task settings control
		/// </summary>
		/// <param name="analysisType">Type of task for which will by gotten UserControl</param>
		/// <returns>Task settings UserControl, if LinearAnalysis, will be returned null</returns>
		private UserControl getTaskSettingsControl(AnalysisType analysisType)
		{
			// Any analysis type the switch does not list also yields null, so the dialog then
			// shows no extra settings control.
			UserControl userControl = null;
			// Static analyses show no extra settings control and get null.
			switch (analysisType)
			{
				case AnalysisType.Static:
					userControl = null;
					break;

				case AnalysisType.Creep:
					userControl = new TaskCreepUserControl();
					break;

				case AnalysisType.Dynamic:
					userControl = new TaskDynamicUserControl();
					break;

				case AnalysisType.Transport:
					userControl = new TaskTransportUserControl();
					break;

			}
			return userControl;
		}

		private void editExistingTask(int taskId)
		{
			// A missing id does nothing at all, because the lookup is told to show no message.
			if (FindHelper.TryFindEntity(taskId, DataCenter.Instance.AmTasks, out AmTask task, MessageDisplayType.None, false))
			{
				// not use save functions because we don't want remove stamp from undo object
				DataCenter.Instance.AmTasks.Save(task, Stamp, false);

				// Scripts produced while the dialog is open are grouped in one batch, which is
				// ended on confirm and cancelled on cancel.
				ScriptManager.Instance.ScriptHistory.BeginBatchScript();

				// set edited entity
				ActiveState.EditedEntity = task;
				AmTaskViewModel amTaskViewModel = new AmTaskViewModel(task, true);
				PreWindowManager.Instance.ShowDialog(DialogTypes.Task, true, amTaskViewModel, innerControl1: getTaskSettingsControl(PreProject.Instance.AnalysisType));
				// A null DialogResult counts as cancel, the same as false.
				if (amTaskViewModel.DialogResult.GetValueOrDefault())
				{
					SendUndoSaved(this);

					// project need to save
					PreProject.Instance.NeedToSave = true;
					// A new edit has been committed, so any pending redo steps no longer apply and
					// are cleared.
					UndoRedo.Instance.ClearRedo();
					ScriptManager.Instance.ScriptHistory.EndBatchScript();
					amTaskViewModel.Task.ValidateAllAndUpdateHasProperties();
					foreach (AmInterval interval in task.Intervals)
					{
						// save functions to DataCenter if need
						if (interval.TimeDefinitionByFunction && interval.FunctionForTime.Id == 0)
						{
							DataCenter.Instance.AmFunctions.Add(interval.FunctionForTime, true, Stamp);
						}
						if (interval.MultiplierDefinitionByFunction && interval.FunctionForMultiplier.Id == 0)
						{
							DataCenter.Instance.AmFunctions.Add(interval.FunctionForMultiplier, true, Stamp);
						}
						// A cycles function is only needed when the fatigue interval is Automatic;
						// functions with Id 0 are added under the same stamp, so undo removes them
						// together with the task edit.
						if (interval.FatigueInterval == FatigueInterval.Automatic && interval.FunctionForCycles.Id == 0)
						{
							DataCenter.Instance.AmFunctions.Add(interval.FunctionForCycles, true, Stamp);
						}
					}
					// The intervals link to the functions by the ids just given, so a relink keeps them.
					task.UpdateLinkIds();
				}
				else
				{
					// After the rollback the task is read again from AmTasks by its id for
					// validation, rather than through the local task reference.
					UndoAfterCancel(Stamp);
					DataCenter.Instance.AmTasks[taskId].ValidateAllAndUpdateHasProperties();
					ScriptManager.Instance.ScriptHistory.CancelBatchScript();
				}
				// clear edited entity
				ActiveState.EditedEntity = null;
			}
		}

		private void processScriptParams(Tuple<AmTask, PropertyInfo, object> paramSet)
		{
			AmTask task = paramSet.Item1;
			PropertyInfo propertyInfo = paramSet.Item2;
			object value = paramSet.Item3;

			// if multy command, really save
			if (ActiveState.StampOfScriptExecuteCommand != null)
			{
				// Saving only happens inside a multi-command script run, and it uses that run's
				// stamp, not this command's stamp.
				DataCenter.Instance.AmTasks.Save(task, ActiveState.StampOfScriptExecuteCommand, true);
			}
			// The script text is built before the value is set, so it records the requested value.
			string script = ToScript(paramSet);
			// A property declared on the task class is set on the task; any other property is set
			// on its calculation settings.
			object target = propertyInfo.DeclaringType.IsInstanceOfType(task) ? task : task.CalculationSettings;
			object oldValue = propertyInfo.GetValue(target);
			propertyInfo.SetValue(target, value);
			// The value is read back after setting it; if it still equals the old value, for
			// example when the task already held that value, no script is added to the history.
			if (!Equals(propertyInfo.GetValue(target), oldValue))
			{
				ScriptManager.Instance.ScriptHistory.AddScript(script);
			}
		}

		public void AddFunctionToDataCenter(AmFunction function)
		{
			DataCenter.Instance.AmFunctions.Add(function, true, Stamp);
		}

		/// <summary>
		/// Saves the function under this command's current stamp and returns that stamp, so the
		/// function change is undone together with the task edit.
		/// </summary>
		public CommandStamp SaveFunctionInDataCenter(AmFunction function)
		{
			DataCenter.Instance.AmFunctions.Save(function, Stamp, true);
			return Stamp;
		}
	}
}
