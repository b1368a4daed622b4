/*
 * Replaces a boundary condition with a newly created one of another ConditionType, carrying over
 * its ID, automatic name, description, load case and assigned geometry. The replacement takes the
 * new name and is stored through Update. The (condition, type, name) tuple is both what
 * TryParseScript builds from a three-argument script line and what ToScript writes back, so a
 * replayed script repeats the same change. Changes are recorded against
 * ActiveState.StampOfScriptExecuteCommand, and Undo and Redo restore only the conditions
 * collection.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Messaging;

using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
	/// <summary>
	/// Command to change type of boundary condition.
	/// </summary>
	public sealed class BoundaryConditionTypeChangeCommand : UndoableCommand, IScriptable
	{
		/// <summary>
		/// Single shared instance, reachable only through Instance because the constructor is
		/// private.
		/// </summary>
		private static readonly BoundaryConditionTypeChangeCommand _instance;
		static BoundaryConditionTypeChangeCommand()
		{
			_instance = new BoundaryConditionTypeChangeCommand();
		}

		/// <summary>
		/// Gets the instance.
		/// </summary>
		public static BoundaryConditionTypeChangeCommand Instance
		{
			get
			{
				return _instance;
			}
		}

		private BoundaryConditionTypeChangeCommand() : base("Change type of boundary condition")
		{
		}

		/// <summary>
		/// Performs the command.
		/// </summary>
		/// <param name="parameter">Parameters of command.</param>
		protected override void DoExecute(object parameter)
		{
			// This tuple is the only accepted parameter type; anything else throws.
			if (parameter is Tuple<AmCondition, ConditionType, string>)
			{
				Tuple<AmCondition, ConditionType, string> paramSet = parameter as Tuple<AmCondition, ConditionType, string>;
				AmCondition boundaryCondition = paramSet.Item1;
				ConditionType newType = paramSet.Item2;
				string newName = paramSet.Item3;

				// The old condition is saved only when a script-execution stamp exists.
				if (ActiveState.StampOfScriptExecuteCommand != null)
					DataCenter.Instance.AmConditions.Save(boundaryCondition, ActiveState.StampOfScriptExecuteCommand, true);

				// Holds the old condition while the swap runs and is reset to null once the
				// replacement is stored.
				ActiveState.BoundaryCondition = boundaryCondition;
				// The new condition keeps the old SubjectType, so the geometry moved below is of
				// the same subject kind.
				AmCondition newBoundaryCondition = AmConditionHelper.CreateCondition(newType, boundaryCondition.SubjectType);
				// The ID is set under the entity lock, which is then released. Because the new
				// condition carries the old ID, the Update call below targets the old entry's ID.
				newBoundaryCondition.IdLock = AccessLocks.EntityIdLock;
				newBoundaryCondition.SetId(boundaryCondition.Id);
				newBoundaryCondition.IdLock = 0;
				// AutomaticName and Description are copied, but Name comes from the command
				// argument.
				newBoundaryCondition.AutomaticName = boundaryCondition.AutomaticName;
				newBoundaryCondition.Name = newName;
				newBoundaryCondition.Description = boundaryCondition.Description;
				// The old load case is read and given to the new condition before the old
				// condition's load case is cleared on the next line.
				newBoundaryCondition.SetLoadCase(boundaryCondition.LoadCase, false, true, ActiveState.StampOfScriptExecuteCommand);
				
				boundaryCondition.SetLoadCase(null, true, false, ActiveState.StampOfScriptExecuteCommand);

				// Copied first because RemoveAllGeometrySubjects empties AssignedGeometry, and the
				// copy is then iterated to re-attach each object.
				List<GmObject> geOld = boundaryCondition.AssignedGeometry.ToList();
				boundaryCondition.RemoveAllGeometrySubjects(true, ActiveState.StampOfScriptExecuteCommand);

				foreach (var geom in geOld)
				{
					newBoundaryCondition.AddGeometrySubject(geom, true, ActiveState.StampOfScriptExecuteCommand);
				}

				// Registers the functions activated by the new condition type.
				BoundaryConditionCreateCommand.AddActivatedFunctionsToDatabase(newBoundaryCondition, ActiveState.StampOfScriptExecuteCommand);

				DataCenter.Instance.AmConditions.Update(newBoundaryCondition);

				ActiveState.BoundaryCondition = null;

				// The script is built from the original tuple, so its name argument is the old
				// condition's name, which a replay looks up before the rename.
				var z = ToScript(parameter);
				ScriptManager.Instance.ScriptHistory.AddScript(z, true, true);
			}
			else
				throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
		}

		/// <summary>
		/// Undoes the command.
		/// </summary>
		/// <param name="stamp">Command link.</param>
		public override void Undo(CommandStamp stamp)
		{
			UndoAndLink(stamp, DataCenter.Instance.AmConditions);
		}

		/// <summary>
		/// Redoes the command.
		/// </summary>
		/// <param name="stamp">Command link.</param>
		public override void Redo(CommandStamp stamp)
		{
			RedoAndLink(stamp, DataCenter.Instance.AmConditions);
		}

		/// <summary>
		/// Converts the supplied parameter of command performed to its script representation.
		/// </summary>
		/// <param name="parameter">Parameter of command to convert to script.</param>
		/// <returns>Script string.</returns>
		public string ToScript(object parameter)
		{
			if (parameter is Tuple<AmCondition, ConditionType, string>)
			{
				var tuple = parameter as Tuple<AmCondition, ConditionType, string>;

				var parameters =
					new object[]
					{
						tuple.Item1.Name,
						tuple.Item2.ToString(),
						tuple.Item3,
					}.ToStringSeparatedByComma(
					new string[]
					{
						"name",
						"newType",
						"newName",
					});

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
			// Exactly three arguments are expected. Any other count returns false.
			if (args.Length == 3)
			{
				AmCondition boundaryCondition;
				if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmConditions, out boundaryCondition))
					return false;

				ConditionType newType;
				// The type text must parse to a ConditionType, or parsing fails.
				if (!ParserHelper.TryParse(args[1].ToString(), out newType))
					return false;

				// The new name is taken as written, with no check.
				string newName = args[2].ToString();

				result = new Tuple<AmCondition, ConditionType, string>(boundaryCondition, newType, newName);
				return true;
			}

			return false;
		}
	}
}
