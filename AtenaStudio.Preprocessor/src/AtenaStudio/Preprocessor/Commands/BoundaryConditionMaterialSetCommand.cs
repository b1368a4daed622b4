using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Messaging;

using System;

namespace AtenaStudio.Preprocessor.Commands
{
	/// <summary>
	/// Command to set material to selected boundary condition.
	/// </summary>
	public sealed class BoundaryConditionMaterialSetCommand : UndoableCommand, IScriptable
	{
		/// <summary>
		/// Single shared instance; this command is used only through undo and redo.
		/// </summary>
		private static readonly BoundaryConditionMaterialSetCommand _instance;
		static BoundaryConditionMaterialSetCommand()
		{
			_instance = new BoundaryConditionMaterialSetCommand();
		}

		/// <summary>
		/// Gets the instance.
		/// </summary>
		public static BoundaryConditionMaterialSetCommand Instance
		{
			get
			{
				return _instance;
			}
		}

		private BoundaryConditionMaterialSetCommand() : base("Set material to boundary condition")
		{
		}

		/// <summary>
		/// Performs the command.
		/// </summary>
		/// <param name="parameter">Parameters of command.</param>
		protected override void DoExecute(object parameter)
		{
			// Direct execution is not supported; the command only gives undo and redo over
			// conditions and materials.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Undo the command.
		/// </summary>
		/// <param name="stamp">Command link inside a command list.</param>
		public override void Undo(CommandStamp stamp)
		{
			// Conditions and materials are restored together because the material link is held on
			// both sides.
			UndoAndLink(stamp, DataCenter.Instance.AmConditions, DataCenter.Instance.Materials);
		}

		/// <summary>
		/// Redoes the command.
		/// </summary>
		/// <param name="stamp">Command link inside a command list.</param>
		public override void Redo(CommandStamp stamp)
		{
			RedoAndLink(stamp, DataCenter.Instance.AmConditions, DataCenter.Instance.Materials);
		}

		/// <summary>
		/// Converts the supplied parameter of command performed to its script representation.
		/// </summary>
		/// <param name="parameter">Parameter of command to convert to script.</param>
		/// <returns>Script string.</returns>
		public string ToScript(object parameter)
		{
			// No script form exists, so this command is never written to the script history.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Tries to parse the specified parameters and converts them to the parameter of command.
		/// </summary>
		/// <param name="args">Parameter set to convert.</param>
		/// <param name="result">Parsed result.</param>
		/// <returns>True if successful, false otherwise.</returns>
		public bool TryParseScript(object[] args, out object result)
		{
			// Parsing always fails, so a script line can never replay this command.
			result = null;
			return false;
		}
	}
}
