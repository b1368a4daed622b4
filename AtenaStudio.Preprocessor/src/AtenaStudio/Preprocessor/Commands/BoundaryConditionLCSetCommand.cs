using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Messaging;

using System;

namespace AtenaStudio.Preprocessor.Commands
{
	/// <summary>
	/// Command to set load case to boundary condition.
	/// </summary>
	public sealed class BoundaryConditionLCSetCommand : UndoableCommand, IScriptable
	{
		/// <summary>
		/// Single shared instance; the command keeps no per-call state.
		/// </summary>
		private static readonly BoundaryConditionLCSetCommand _instance;
		static BoundaryConditionLCSetCommand()
		{
			_instance = new BoundaryConditionLCSetCommand();
		}

		/// <summary>
		/// Gets the instance.
		/// </summary>
		public static BoundaryConditionLCSetCommand Instance
		{
			get
			{
				return _instance;
			}
		}

		private BoundaryConditionLCSetCommand() : base("Set load case to boundary condition")
		{
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="parameter">Parameters of command.</param>
		protected override void DoExecute(object parameter)
		{
			if (parameter is Tuple<AmCondition, AmLoadCase>)
			{
				var paramSet = parameter as Tuple<AmCondition, AmLoadCase>;
				AmCondition boundaryCondition = paramSet.Item1;
				AmLoadCase loadCase = paramSet.Item2;

				// A null load case is passed through unchanged, and the condition then takes a
				// null load case.
				boundaryCondition.SetLoadCase(loadCase, true, true, ActiveState.StampOfScriptExecuteCommand);

				// The script is written only after the load case has been set, so a failing
				// SetLoadCase records no line.
				var s = ToScript(parameter);
				ScriptManager.Instance.ScriptHistory.AddScript(s, true, true);
			}
			else
				throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
		}

		/// <summary>
		/// Undo the command.
		/// </summary>
		/// <param name="stamp">Command link inside a command list.</param>
		public override void Undo(CommandStamp stamp)
		{
			// Load cases are restored together with conditions because SetLoadCase changes both
			// sides of the link.
			UndoAndLink(stamp, DataCenter.Instance.AmConditions, DataCenter.Instance.AmLoadCases);
		}

		/// <summary>
		/// Redoes the command.
		/// </summary>
		/// <param name="stamp">Command link inside a command list.</param>
		public override void Redo(CommandStamp stamp)
		{
			RedoAndLink(stamp, DataCenter.Instance.AmConditions, DataCenter.Instance.AmLoadCases);
		}

		/// <summary>
		/// Converts the supplied parameter of command performed to its script representation.
		/// </summary>
		/// <param name="parameter">Parameter of command to convert to script.</param>
		/// <returns>Script string representation.</returns>
		public string ToScript(object parameter)
		{
			if (parameter is Tuple<AmCondition, AmLoadCase>)
			{
				var tuple = parameter as Tuple<AmCondition, AmLoadCase>;

				var parameters =
					new object[]
					{
						tuple.Item1.Name,
						tuple.Item2?.Name,
					}.ToStringSeparatedByComma(
					new string[]
					{
						"name",
						"loadCase",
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
			// Exactly two arguments are required: the condition name and the load case name, both
			// resolved by name.
			if (args.Length == 2)
			{
				AmCondition boundaryCondition;
				if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmConditions, out boundaryCondition))
					return false;

				// A missing load case is the line written for a cleared load case.
				AmLoadCase loadCase = null;
				if (args[1] != null && !FindHelper.TryFindEntity(args[1].ToString(), DataCenter.Instance.AmLoadCases, out loadCase))
					return false;

				result = new Tuple<AmCondition, AmLoadCase>(boundaryCondition, loadCase);
				return true;
			}

			return false;
		}
	}
}
