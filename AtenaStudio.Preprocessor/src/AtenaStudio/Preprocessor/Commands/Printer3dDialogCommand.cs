/*
 * Opens the 3D-printer settings dialog for new settings or a macro-element solid's existing
 * settings, or applies settings from a replayed script. Script lines are recorded for new and
 * replayed settings by name. DoExecute first checks the 3D-printing licence flag and that the
 * analysis type is static, then dispatches on the parameter type. showPrinter3dProperties wraps
 * the dialog in a batch script that is ended on OK, after which the settings are stored in
 * ActiveState and passed to Printer3dRunCommand; otherwise the batch is cancelled. Only the
 * settings name goes into the script, so TryParseScript rebuilds the rest from the user
 * preferences.
 */
using System;
using System.Collections.Generic;
using AtenaStudio.Preprocessor.Data.Scripting;
using System.Linq;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Interfaces;

namespace AtenaStudio.Preprocessor.Commands
{
	public sealed class Printer3dDialogCommand : BaseCommand, IScriptable
	{
		private static readonly Printer3dDialogCommand _instance;

		///<summary>Initializes a new instance of the <see cref="Printer3dDialogCommand"/> class.</summary>
		static Printer3dDialogCommand()
		{
			_instance = new Printer3dDialogCommand();
		}

		///<summary>Initializes a new instance of the <see cref="Printer3dDialogCommand"/> class.</summary>
		private Printer3dDialogCommand()
			: base()
		{ }

		///<summary>Instance of <see cref="Printer3dDialogCommand"/>.</summary>		
		public static Printer3dDialogCommand Instance
		{
			get { return _instance; }
		}

		protected override void DoExecute(Object parameter)
		{
			// Both checks run before the parameter is examined, so script replay is refused under
			// the same licence and analysis-type conditions as the dialog.
			if (!ActiveState.IsAvailable3dPrinting)
			{
				MessageBoxStd.Error
					("Your licence doesn't support a 3D printing module.\nPlease, contact us to get more information about new licence.");
				return;
			}

			if (ProjectSettings.Instance.AnalysisType != AtenaStudio.Common.AnalysisType.Static)
			{
				MessageBoxStd.Error
					("Creating a printer 3d model is supported only in the static analysis.");
				return;
			}

			if (parameter == null)
			{
				showPrinter3dProperties(null);
				return;
			}

			var parameterSettings = parameter as Printer3dSettings;
			if (parameterSettings != null)
			{
				showPrinter3dProperties(parameterSettings);
			}
			else if (parameter is Int32)
			{
				// An integer is taken as a solid id. Only a macro-element solid carries printer
				// settings, so for any other solid, or an id that is not found, nothing is opened.
				Int32 gmSolidId = (Int32)parameter;
				GmSolid gmSolid;
				var gmSolidFound = FindHelper.TryFindEntity(gmSolidId, DataCenter.Instance.GmSolids, out gmSolid, MessageDisplayType.Box);
				if (gmSolidFound)
				{
					var gmMaELement = gmSolid as GmMacroElementSolid;
					if (gmMaELement != null)
					{
						showPrinter3dProperties(gmMaELement.Printer3dSettings);
						return;
					}
				}
			}
			else
			{
				// The tuple form is what TryParseScript produces, so this is the script-replay
				// path.
				var parameterTuple = parameter as Tuple<Printer3dSettings, bool>;
				if (parameterTuple != null)
				{
					processScript(parameterTuple);
					return;
				}

				throw new NotImplementedException();
			}
		}

		private void showPrinter3dProperties(Printer3dSettings editSettings)
		{
			bool isEditMode = editSettings != null;
			var dialog = new Printer3dSettingsDialog();
			// The names of all existing macro-element printer settings are gathered so that
			// GetSuitableName can propose a name derived from RootName against them.
			var allName4 = DataCenter.Instance.GmSolids.OfType<GmMacroElementSolid>().Select( s => s.Printer3dSettings.Name );

			var proposedName = NamesHelper.GetSuitableName(Printer3dSettings.RootName, allName4);
			var viewModel = new Printer3dSettingsViewModel(
				editSettings ?? new Printer3dSettings(UserPreferences.Instance.Printer3dSettings, proposedName), 
				isEditMode);
			dialog.DataContext = viewModel;

			// The batch opens before the default-settings script is added, so that script belongs
			// to the batch that is later either ended or cancelled.
			ScriptManager.Instance.ScriptHistory.BeginBatchScript();

			if (!isEditMode)
			{
				// Show default 3d printer properties
				string script = this.ToScript(viewModel.Printer3dGeneralUSViewModel.Model);
				ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
			}

			dialog.ShowDialog();
			if (viewModel.DialogResult.GetValueOrDefault())
			{
				ScriptManager.Instance.ScriptHistory.EndBatchScript();
				ActiveState.Printer3dSettings = viewModel.Printer3dGeneralUSViewModel.Model;
				Printer3dRunCommand.Instance.Execute(viewModel.Printer3dGeneralUSViewModel.Model);
			}
			else
			{
				ScriptManager.Instance.ScriptHistory.CancelBatchScript();
			}
			
		}

		protected override void processScript<T>(T parameter)
		{
			var parameterSettings = parameter as Tuple<Printer3dSettings, bool>;

			// Replay stores the settings and records the script, but it neither shows the dialog
			// nor starts Printer3dRunCommand.
			ActiveState.Printer3dSettings = parameterSettings.Item1;

			var script = ToScript(parameterSettings.Item1);
			ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
		}

		public String ToScript(object parameter)
		{
			Printer3dSettings engineeringPack = parameter as Printer3dSettings;
			if (engineeringPack != null)
			{
				var arguments = ConvertHelper.ToStringSeparatedByComma(new object[] { engineeringPack.Name }, new String[] { "name" });
				return ScriptManager.CreateScript(GetType().Name, arguments);
			}
			throw new NotImplementedException();
		}

		public bool TryParseScript(object[] args, out object result)
		{
			if (args.Length == 1)
			{
				string name = args[0].ToString();

				// Every setting except the name comes from the current user preferences, so replay
				// reproduces the name but not necessarily the other values from the session that
				// wrote the script.
				var settings = new Printer3dSettings(UserPreferences.Instance.Printer3dSettings, name);
				result = new Tuple<Printer3dSettings, Boolean>(settings, true);
				return true;
			}

			result = null;
			return false;
		}
	}
}
