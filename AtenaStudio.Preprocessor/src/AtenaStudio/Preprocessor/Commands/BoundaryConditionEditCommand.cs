/*
 * Edits a boundary condition in one of two ways, chosen by the parameter type. An int ID opens the
 * boundary-condition dialog on that condition. A (condition, PropertyInfo, value) tuple, as
 * produced by TryParseScript during script replay, sets one property by reflection. On
 * confirmation the dialog path either puts a different condition object in place of the original
 * under the same ID, moving its load case and geometry across, or only updates the load case. On
 * cancel it calls UndoAfterCancel. Undo and Redo restore the same set of data collections and then
 * request a redraw.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Messaging;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AtenaStudio.Preprocessor.Commands
{
	/// <summary>
	/// Command to edit data of boundary condition.
	/// Parameter format is "int",
	/// where int is existing condition's ID.
	/// </summary>
	public sealed class BoundaryConditionEditCommand : UndoableCommand, IScriptable
	{
		/// <summary>
		/// Single shared instance. The private constructor forces every caller through Instance, so
		/// the viewModel field below is shared by all runs.
		/// </summary>
		private static readonly BoundaryConditionEditCommand _instance;
		static BoundaryConditionEditCommand()
		{
			_instance = new BoundaryConditionEditCommand();
		}

		/// <summary>
		/// Gets the instance.
		/// </summary>
		public static BoundaryConditionEditCommand Instance
		{
			get
			{
				return _instance;
			}
		}

		private BoundaryConditionEditCommand() : base("Edit boundary condition")
		{
		}

		/// <summary>
		/// Dialog state for the current run only. DoExecute resets it at the start of each run.
		/// </summary>
		private AmConditionsViewModel viewModel;

		/// <summary>
		/// Performs the command.
		/// </summary>
		/// <param name="parameter">Parameters of command.</param>
		protected override void DoExecute(object parameter)
		{
			// Cleared so that a script-path run does not keep the view model from an earlier
			// dialog.
			viewModel = null;
			// An int comes from the interactive edit, and a tuple comes from TryParseScript. Any
			// other type, including null, throws.
			if (parameter is int)
			{
				int id = (int)parameter;
				editExistingCondition(id);
			}
			else if (parameter is Tuple<AmCondition, PropertyInfo, object>)
			{
				processScriptParams(parameter as Tuple<AmCondition, PropertyInfo, object>);
			}
			else
				throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
		}

		/// <summary>
		/// Determines whether the command can execute in the environment.
		/// </summary>
		/// <param name="parameter">Parameters of command.</param>
		/// <returns>True if command can execute, false otherwise.</returns>
		public override bool CanExecute(object parameter)
		{
			// Editing is refused while the geometry-assignment command is the active interactive
			// command.
			return ActiveState.ActiveInteractiveCommand != BoundaryConditionToGeometryAssignCommand.Instance
				&& base.CanExecute(parameter);
		}

		/// <summary>
		/// Undoes the command.
		/// </summary>
		/// <param name="stamp">Command link.</param>
		public override void Undo(CommandStamp stamp)
		{
			// The dialog path can touch load cases, activated functions and geometry assignments
			// as well as conditions, so all these collections are restored together.
			UndoAndLink(stamp,
				DataCenter.Instance.AmConditions,
				DataCenter.Instance.AmLoadCases,
				DataCenter.Instance.AmTasks,
				DataCenter.Instance.AmFunctions,
				DataCenter.Instance.Materials,
				DataCenter.Instance.GmPoints,
				DataCenter.Instance.GmCurves,
				DataCenter.Instance.GmSurfaces,
				DataCenter.Instance.GmSolids,
				DataCenter.Instance.ElementTypes);

			RaiseForceToRedraw();
		}

		/// <summary>
		/// Redoes the command.
		/// </summary>
		/// <param name="stamp">Command link.</param>
		public override void Redo(CommandStamp stamp)
		{
			RedoAndLink(stamp,
				DataCenter.Instance.AmConditions,
				DataCenter.Instance.AmLoadCases,
				DataCenter.Instance.AmTasks,
				DataCenter.Instance.AmFunctions,
				DataCenter.Instance.Materials,
				DataCenter.Instance.GmPoints,
				DataCenter.Instance.GmCurves,
				DataCenter.Instance.GmSurfaces,
				DataCenter.Instance.GmSolids,
				DataCenter.Instance.ElementTypes);

			RaiseForceToRedraw();
		}

		/// <summary>
		/// Converts the supplied parameter of command performed to its script representation.
		/// </summary>
		/// <param name="parameter">Parameter of command to convert to script.</param>
		/// <returns>Script string.</returns>
		public string ToScript(object parameter)
		{
			// Also accepts the property as a name string, which is resolved to a PropertyInfo on
			// the condition's runtime type before the common path below.
			if (parameter is Tuple<AmCondition, string, object>)
			{
				var unscripted = parameter as Tuple<AmCondition, string, object>;

				var c = unscripted.Item1;
				var p = unscripted.Item2;
				var v = unscripted.Item3;

				PropertyInfo info = c.GetType().GetProperty(p);
				parameter = new Tuple<AmCondition, PropertyInfo, object>(c, info, v);
			}

			if (parameter is Tuple<AmCondition, PropertyInfo, object>)
			{
				var tuple = parameter as Tuple<AmCondition, PropertyInfo, object>;

				var prop = tuple.Item2.Name;

				object value = tuple.Item3;
				// Description is free text, so it is converted with StringToSafeStringConvert
				// before being written into the script line.
				if (prop == nameof(AmCondition.Description))
				{
					value = ScriptHelper.StringToSafeStringConvert(value.ToString());
				}

				// Arguments are labelled name, parameter and value. The value is in invariant form
				// with each backslash doubled, so a\b is written as a\\b.
				var parameters =
					new object[]
					{
						tuple.Item1.Name,
						tuple.Item2.Name,
						value.ToInvariantString().Replace("\\", "\\\\"),
					}.ToStringSeparatedByComma(
					new string[]
					{
						"name",
						"parameter",
						"value",
					});

				// The script command name is the class name, which lets a replayed line be matched
				// back to this command.
				return ScriptManager.CreateScript(GetType().Name, parameters, "");
			}
			else
				throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
		}

		/// <summary>
		/// Tries to parse the specified parameters and converts them to the parameter of command.
		/// </summary>
		/// <param name="args">Parameter set to convert.</param>
		/// <param name="result">Parsed result.</param>
		/// <returns>True if successful, false otherwise.</returns>
		public bool TryParseScript(object[] args, out object result)
		{
			result = null;
			// Exactly three arguments are expected: condition name, property name and value. Any
			// other count returns false with a null result.
			if (args.Length == 3)
			{
				int i = 0;
				AmCondition c;
				if (!FindHelper.TryFindEntity(args[i].ToString(), DataCenter.Instance.AmConditions, out c))
					return false;

				i++;
				string prop = args[i].ToString();

				PropertyInfo info = c.GetType().GetProperty(prop);
				// An unknown property name is reported through RegularMessages, and parsing fails.
				if (info == null)
				{
					RegularMessages.ErrorNotFoundProperty(c.Name, prop);
					return false;
				}

				i++;
				// The value is parsed to the property's declared type, so processScriptParams can
				// assign it by reflection without conversion.
				if (!ParserHelper.TryParse(args[i].ToInvariantString(), info.PropertyType, out object value))
					return false;
				i++;

				result = new Tuple<AmCondition, PropertyInfo, object>(c, info, value);
				return true;
			}

			return false;
		}

		/// <summary>
		/// If no condition has this ID, nothing happens: no dialog is shown and no batch is opened.
		/// </summary>
		private void editExistingCondition(int id)
		{
			if (FindHelper.TryFindEntity(
				id,
				DataCenter.Instance.AmConditions,
				out AmCondition conditionViewed))
			{
				// The condition is saved under this command's Stamp before the dialog can change
				// anything. Both outcome branches below work against that Stamp.
				DataCenter.Instance.AmConditions.Save(conditionViewed, Stamp, false);

				// Opens a script batch that is closed by EndBatchScript on confirmation and by
				// CancelBatchScript on cancel.
				ScriptManager.Instance.ScriptHistory.BeginBatchScript();

				var oldLC = conditionViewed;
				ActiveState.EditedEntity = conditionViewed;
				viewModel = new AmConditionsViewModel(conditionViewed, true);

				PreWindowManager.Instance.ShowDialog(DialogTypes.BoundaryConditions, true, viewModel);

				// A null DialogResult counts as cancel, because GetValueOrDefault yields false.
				if (viewModel.DialogResult.GetValueOrDefault())
				{
					BoundaryConditionCreateCommand.AddActivatedFunctionsToDatabase(viewModel.Condition, Stamp);

					// Reference inequality means the dialog returned a different condition object.
					// That object takes over the old one's ID, load case and geometry.
					if (oldLC != viewModel.Condition)
					{
						// SetId is bracketed by raising and then releasing IdLock. The same
						// pattern appears in the type-change command.
						viewModel.Condition.IdLock = AccessLocks.EntityIdLock;
						viewModel.Condition.SetId(id);
						viewModel.Condition.IdLock = 0;


						oldLC.LoadCase.RemoveCondition(oldLC, false, Stamp);

						// The geometry list is copied before RemoveAllGeometrySubjects empties
						// AssignedGeometry, so it can be re-attached to the replacement
						// afterwards.
						List<GmObject> oldGeom = oldLC.AssignedGeometry.ToList();
						oldLC.RemoveAllGeometrySubjects(true, Stamp);

						viewModel.Condition.SetLoadCase(viewModel.LoadCase, true, true, Stamp);

						// Remove and Add use the same ID, so the collection keeps one entry for
						// it. The second argument is true only when a Stamp exists.
						DataCenter.Instance.AmConditions.Remove(oldLC.Id, Stamp != null, Stamp);
						DataCenter.Instance.AmConditions.Add(viewModel.Condition.Id, viewModel.Condition, Stamp != null, Stamp);

						foreach (var geom in oldGeom)
						{
							viewModel.Condition.AddGeometrySubject(geom, true, Stamp);
						}

						PreWindowManager.Instance.RedrawAllViewports(false, true);
					}
					else if (viewModel.LoadCase != conditionViewed.LoadCase)
						conditionViewed.SetLoadCase(viewModel.LoadCase, true, true, Stamp);

					// Both confirm branches revalidate whichever object now holds the edited data.
					viewModel.Condition.ValidateAllAndUpdateHasProperties();

					// A confirmed edit is a new action, so the redo history is cleared after the
					// undo point is sent.
					SendUndoSaved(this);
					UndoRedo.Instance.ClearRedo();

					ScriptManager.Instance.ScriptHistory.EndBatchScript();
				}
				else if (!viewModel.DialogResult.GetValueOrDefault())
				{
					UndoAfterCancel(Stamp);

					// After the undo, the condition is read back from the collection by ID rather
					// than through the local reference, and then revalidated.
					DataCenter.Instance.AmConditions[id].ValidateAllAndUpdateHasProperties();

					ScriptManager.Instance.ScriptHistory.CancelBatchScript();
				}

				// Cleared after both the confirm and cancel branches.
				ActiveState.EditedEntity = null;
			}
		}

		/// <summary>
		/// Applies one scripted property change. A script line is recorded and functions are added
		/// only when the stored value actually changed.
		/// </summary>
		private void processScriptParams(Tuple<AmCondition, PropertyInfo, object> paramSet)
		{
			AmCondition condition = paramSet.Item1;
			PropertyInfo info = paramSet.Item2;
			object newValue = paramSet.Item3;

			// The save is recorded only when running under a script-execution stamp.
			if (ActiveState.StampOfScriptExecuteCommand != null)
				DataCenter.Instance.AmConditions.Save(condition, ActiveState.StampOfScriptExecuteCommand, true);

			// The script line is built from the tuple before assignment, so it reflects the
			// requested value.
			var z = ToScript(paramSet);

			object oldValue = info.GetValue(condition);

			info.SetValue(condition, newValue);

			// Re-reads the property instead of comparing with newValue. If the setter leaves the
			// value as it was, or the value was already equal, no line is recorded.
			if (!Equals(oldValue, info.GetValue(condition)))
			{
				ScriptManager.Instance.ScriptHistory.AddScript(z, true, true);

				BoundaryConditionCreateCommand.AddActivatedFunctionsToDatabase(condition, ActiveState.StampOfScriptExecuteCommand);
			}
		}
	}
}
