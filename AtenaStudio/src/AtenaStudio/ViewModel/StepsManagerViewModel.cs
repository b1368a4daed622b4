using AtenaStudio.Graphics;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace AtenaStudio.ViewModel
{
	/// <summary>
	/// UI logic for manager window.
	/// </summary>
	public class StepsManagerViewModel : DialogViewModel
	{
		/// <summary>
		/// When true, deleting or clearing steps also removes their result files from disk.
		/// </summary>
		public static readonly bool DeleteResultFileAfterRemoveStep = true;

		/// <summary>
		/// Information about analysis step displayed in steps manager window.
		/// Contains additional flag indicating whether step is checked.
		/// </summary>
		public class AnalysisStepView : INotifyPropertyChanged , IDisposable
		{
			/// <summary>
			/// A view wraps one step and forwards that step's PropertyChanged events as its own. It
			/// must be disposed to unsubscribe from the step.
			/// </summary>
			private AnalysisStep step;
			private bool isChecked;
            /// <summary>
            /// Constructor stores the analysis step
            /// and subscribes to its property changed event
            /// </summary>
            /// <param name="step"></param>
			public AnalysisStepView(AnalysisStep step)
			{
				this.step = step;

				// This subscription keeps the view reachable from the step until Dispose is
				// called.
				step.PropertyChanged += step_PropertyChanged;
			}
			/// <summary>
			/// Forwards property changes of the step with this view as sender.
			/// </summary>
			/// <param name="sender"></param>
			/// <param name="e"></param>
			private void step_PropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				if (PropertyChanged != null)
					PropertyChanged(this, e);
			}

            /// <summary>
            /// Analysis step
            /// </summary>
			public AnalysisStep Step
			{
				get { return step; }
			}
			/// <summary>
			/// Checked or not checked flag of step
			/// </summary>
			public bool IsChecked
			{
				get { return isChecked; }
				set
				{
					if (isChecked != value)
					{
						isChecked = value;
						if (PropertyChanged != null)
							PropertyChanged(this, new PropertyChangedEventArgs("IsChecked"));
					}
				}
			}

			/// <summary>
			/// Returns a number of a step
			/// </summary>
			public int Number
			{
				get { return step.Number; }
			}

			/// <summary>
			/// Returns a text value  of the number of a step
			/// </summary>
			public string NumberText
			{
				get { return step.NumberText; }
			}

			/// <summary>
			/// Returns a number of iterations of a step
			/// </summary>
			public int? Iterations
			{
				get { return step.Iterations; }
			}

            /// <summary>
            /// The returned value is true if the step has a result file, otherwise false.
            /// </summary>
			public bool HasResultFile
			{
				get { return step.HasResultFile; }
			}

            /// <summary>
            /// Returns the result file of the step
            /// </summary>
			public string ResultFile
			{
				get { return step.ResultFile; }
			}

			/// <summary>
			/// State of step
			/// </summary>
			public AnalysisStepState State
			{
				get { return step.State; }
			}

			/// <summary>
			/// Indicates do we need to keep model of step in memory when step is being processed.
			/// </summary>
			public bool KeepModelInMemory
			{
				get { return step.KeepModelInMemory; }
				set
				{
					if (step.KeepModelInMemory != value)
					{
						// The flag is written through to the step. The step's own change event may
						// already forward a notification, so listeners can receive two.
						step.KeepModelInMemory = value;

						if (PropertyChanged != null)
							PropertyChanged(this, new PropertyChangedEventArgs("KeepModelInMemory"));
					}
				}
			}

			/// <summary>
			/// Returns true if loaded model of step is stored in memory.
			/// </summary>
			public bool ModelInMemory
			{
				get { return step.ModelInMemory; }
			}

            /// <summary>
            /// The returned value is true if the required step is active, otherwise false.
            /// </summary>
			public bool IsActive
			{
				get { return step.IsActive; }
			}

			public event PropertyChangedEventHandler PropertyChanged;
            
			public void Dispose()
			{
				step.PropertyChanged -= step_PropertyChanged;
			}

		}

		#region Commands

		RelayCommand refreshStepsCommand;
		RelayCommand addStepsCommand;
		RelayCommand clearCommand;
		RelayCommand deleteSelectedCommand;
		RelayCommand activateStepCommand;
		RelayCommand saveSelectedStepCommand;
		RelayCommand invertSelectedStepsCommand;
		RelayCommand createAnimationCommand;
        RelayCommand createReportCommand;

		#endregion

		#region Data

		/// <summary>
		/// Flag to check or uncheck all steps.
		/// </summary>
		bool? checkUncheckAll;

		/// <summary>
		/// Collection of selected steps.
		/// </summary>
		ObservableCollection<AnalysisStepView> selectedSteps;

		/// <summary>
		/// Collection of all available steps of analysis.
		/// </summary>
		ObservableCollection<AnalysisStepView> availableSteps;

		/// <summary>
		/// Steps that are currently checked.
		/// </summary>
		HashSet<AnalysisStepView> checkedSteps;

		bool updatingCheckState;

		bool updatingCheckUncheckAll;

		#endregion

		#region Creators and destroyers

		/// <summary>
		/// Searches the project directory for result files with another project ID
		/// and offers to load them (switching the project ID).
		/// </summary>
		public static void TryFindResultFilesWithOtherProjectID()
		{
			var results = Analysis.Current.ParentProject.FindAllResultFilesInProjectDirectory();

			if (results.Keys.Count > 0)
			{
				// Only the first project ID found is looked at. Any other IDs in the result are
				// ignored.
				if (results.First().Value.Count > 0)
				{
					var listOfResultFiles = results.First().Value;

					string text;
					string message =
						"No result files were found.\n\n";

					if (listOfResultFiles.Count > 1)
					{
						// With several files, the text shows the first file and the extension of
						// the last one, with its leading dot cut off by Substring(1).
						text = listOfResultFiles.First() + " - " + Path.GetExtension(listOfResultFiles.Last()).Substring(1);

						message += String.Format("Results with other project ID were found ({0}).\n\n" +
							"Do you want to load them (and switch the project ID)?", text);
					}
					else
					{
						text = listOfResultFiles.First();

						message += String.Format("A result with other project ID was found ({0}).\n\n" +
							"Do you want to load it (and switch the project ID)?", text);
					}

					if (MessageBoxResult.OK == WindowManager.ReportMessage(message,
						"Load result files from other project", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, MessageBoxResult.OK))
					{
						// The project GUID is switched before reloading, so that
						// LoadAllAnalysisSteps picks up the files stored under the adopted ID.
						Analysis.Current.ParentProject.Guid = results.First().Key;
						Analysis.Current.LoadAllAnalysisSteps();
					}
				}
			}
		}

		public StepsManagerViewModel(bool checkAllStepsFlag)
		{
			refreshStepsCommand = new RelayCommand(refreshStepsExecute);
			addStepsCommand = new RelayCommand(addStepsExecute);
			clearCommand = new RelayCommand(clearExecute);
			deleteSelectedCommand = new RelayCommand(deleteSelectedExecute, deleteSelectedCanExecute);
			activateStepCommand = new RelayCommand(activateStepExecute, activateStepCanExecute);
			saveSelectedStepCommand = new RelayCommand(saveSelectedStepExecute, saveSelectedStepCanExecute);
			invertSelectedStepsCommand = new RelayCommand(invertSelectedStepsExecute);
			createAnimationCommand = new RelayCommand(createAnimationExecute, createAnimationCanExecute);
            createReportCommand = new RelayCommand(createReportExecute, createReportCanExecute);

            selectedSteps = new ObservableCollection<AnalysisStepView>();
			checkedSteps = new HashSet<AnalysisStepView>();
			availableSteps = new ObservableCollection<AnalysisStepView>();

			if (Analysis.Current != null)
			{
				addAllAvailableSteps();
				// Any change to the analysis steps rebuilds every view, so the check state is lost
				// on each change.
				Analysis.Current.Steps.CollectionChanged += AnalysisSteps_CollectionChanged;
			}

			// This is set after the list is filled, so the initial flag reaches every step.
			CheckUncheckAll = checkAllStepsFlag;
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Setting of user's selection change
		/// </summary>
		public bool UserIsChangingSelection { get; set; }

		/// <summary>
		/// Yes/No/Undefined depending of are all steps selected or unselected.
		/// </summary>
		public bool? CheckUncheckAll
		{
			get
			{
				return checkUncheckAll;
			}
			set
			{
				if (checkUncheckAll != value)
				{
					checkUncheckAll = value;
					// This flag stops the per-step IsChecked handler from recomputing the flag
					// while the loop runs. A null value unchecks every step, through
					// GetValueOrDefault.
					if (!updatingCheckUncheckAll)
					{
						updatingCheckUncheckAll = true;
						if (AvailableSteps != null)
						{
							foreach (var step in AvailableSteps)
								step.IsChecked = checkUncheckAll.GetValueOrDefault();
						}
						updatingCheckUncheckAll = false;
					}
					OnPropertyChanged("CheckUncheckAll");
				}
			}
		}

		/// <summary>
		/// Steps that are currently checked.
		/// </summary>
		public HashSet<AnalysisStepView> CheckedSteps
		{
			get { return checkedSteps; }
		}

		/// <summary>
		/// Collection of available steps in analysis.
		/// </summary>
		public ObservableCollection<AnalysisStepView> AvailableSteps
		{
			get { return availableSteps; }
		}

		/// <summary>
		/// Collection of selected steps in main window.
		/// </summary>
		public ObservableCollection<AnalysisStepView> SelectedSteps
		{
			get { return selectedSteps; }
		}

		/// <summary>
		/// Data binding between button Add in StepsManagerView.xaml and this command.
		/// </summary>
		public ICommand AddStepsCommand
		{
			get { return addStepsCommand; }
		}

		/// <summary>
		/// Data binding between button Clear in StepsManagerView.xaml and this command.
		/// </summary>
		public ICommand ClearCommand
		{
			get { return clearCommand; }
		}

		/// <summary>
		/// Data binding between button Refresh results in StepsManagerView.xaml and this command.
		/// </summary>
		public ICommand RefreshStepsCommand
		{
			get { return refreshStepsCommand; }
		}

		/// <summary>
		/// Data binding between button Activate in StepsManagerView.xaml and this command.
		/// </summary>
		public ICommand ActivateStepCommand
		{
			get { return activateStepCommand; }
		}

		/// <summary>
		/// Data binding between button Delete selected in StepsManagerView.xaml and this command.
		/// </summary>
		public ICommand DeleteSelectedCommand
		{
			get { return deleteSelectedCommand; }
		}

		/// <summary>
		/// Data binding between button Save to file in StepsManagerView.xaml and this command.
		/// </summary>
		public ICommand SaveSelectedStepCommand
		{
			get { return saveSelectedStepCommand; }
		}

		/// <summary>
		/// Data binding between button Create animation in StepsManagerView.xaml and this command.
		/// </summary>
		public ICommand CreateAnimationCommand
		{
			get { return createAnimationCommand; }
		}

		/// <summary>
		/// Data binding between button Create report in StepsManagerWindow.xaml and this command.
		/// </summary>
		public ICommand CreateReportCommand
		{
			get { return createReportCommand; }
		}

        /// <summary>
        /// Data binding between button inverted selected steps in StepsManagerView.xaml and this command.
        /// </summary>
        public ICommand InvertSelectedStepsCommand
		{
			get { return invertSelectedStepsCommand; }
		}

		/// <summary>
		/// Changes in analysis steps.
		/// </summary>
		void AnalysisSteps_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			//free resources
			clearAllAvailableSteps();
			//create new collection
			addAllAvailableSteps();
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Clears all available steps.
		/// </summary>
		void clearAllAvailableSteps()
		{
			if (availableSteps != null)
			{
				//free resources
				foreach (var sv in availableSteps)
				{
					// Unchecking first lets step_PropertyChanged remove the view from
					// checkedSteps, so the old views leave the set before the list is rebuilt.
					sv.IsChecked = false;
					// Detached from this handler before disposal, so a disposed view can no longer
					// add itself to checkedSteps.
					sv.PropertyChanged -= step_PropertyChanged;
					sv.Dispose();
				}
				//clear collections
				availableSteps.Clear();
				selectedSteps.Clear();
			}
		}

		/// <summary>
		/// Adds all available steps. If exist.
		/// </summary>
		void addAllAvailableSteps()
		{
			if (availableSteps != null && Analysis.Current != null)
			{
				foreach (var step in Analysis.Current.Steps)
				{
					var stepView = new AnalysisStepView(step);
					stepView.PropertyChanged += step_PropertyChanged;
					availableSteps.Add(stepView);
				}
			}
		}

		/// <summary>
		/// Updates the check/uncheck all flag according to checked steps.
		/// No checked step gives no, all checked steps give yes,
		/// otherwise undefined.
		/// </summary>
		void updateSelectDeselectCheckbox()
		{
			if (checkedSteps == null || checkedSteps.Count == 0 || AvailableSteps == null)
				checkUncheckAll = false;
			else
				if (checkedSteps.Count == AvailableSteps.Count)
					checkUncheckAll = true;
				else
					checkUncheckAll = null;
			OnPropertyChanged(() => CheckUncheckAll);
		}

		/// <summary>
		/// Synchronizes IsChecked / KeepModelInMemory among selected step views
		/// and keeps the set of checked steps up to date.
		/// </summary>
		void step_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			AnalysisStepView stepView = sender as AnalysisStepView;
			if (stepView != null)
			{
				if (e.PropertyName == "IsChecked")
				{
					if (stepView.IsChecked)
						checkedSteps.Add(stepView);
					else
						checkedSteps.Remove(stepView);

					if (!updatingCheckState)
					{
						if (SelectedSteps.Contains(stepView))
						{
							// The guard stops the loop from re-entering itself. Each IsChecked set
							// on another selected view raises this handler again, and without the
							// flag every one of them would walk the whole selection again.
							updatingCheckState = true;
							foreach (AnalysisStepView s in SelectedSteps)
								if (stepView != s)
									s.IsChecked = stepView.IsChecked;
							updatingCheckState = false;
						}
					}
					// During a CheckUncheckAll bulk update the tri-state flag is not recomputed
					// per step. The setter has already stored the final value.
					if (!updatingCheckUncheckAll)
						updateSelectDeselectCheckbox();
				}
				else
					if (e.PropertyName == "KeepModelInMemory")
					{
						if (!updatingCheckState)
						{
							if (SelectedSteps.Contains(stepView))
							{
								updatingCheckState = true;
								foreach (AnalysisStepView s in SelectedSteps)
									if (stepView != s)
										s.KeepModelInMemory = stepView.KeepModelInMemory;
								updatingCheckState = false;
							}
						}
					}
			}
		}

		#region Command methods

		/// <summary>
		/// Searches for result files in the project directory to load new analysis steps related to the project GUID.
		/// </summary>
		void refreshStepsExecute(object param)
		{
			if (Analysis.Current != null)
			{
				Analysis.Current.ParentProject.ClearResultFiles();
				Analysis.Current.LoadAllAnalysisSteps();

				// When the reload finds nothing for the current ID, the user is offered results
				// saved under another project ID.
				if (!Analysis.Current.ParentProject.HasResultFiles)
				{
					TryFindResultFilesWithOtherProjectID();
				}
			}
		}

		/// <summary>
		/// Adds steps
		/// </summary>
		void addStepsExecute(object param)
		{
			if (Analysis.Current != null)
			{
				OpenFileDialog ofd = new OpenFileDialog();
				ofd.Filter = "All files (*.*)|*.*";
				ofd.Multiselect = true;

				bool? result = ofd.ShowDialog();
				if (result != null && result == true)
					Analysis.Current.LoadAnalysisSteps(ofd.FileNames);
			}
		}

		/// <summary>
		/// Clear all existing analysis steps in a tree which excludes active.
		/// </summary>
		void clearExecute(object param)
		{
			if (Analysis.Current != null)
			{
				if (MessageBoxResult.Yes != WindowManager.ReportMessage("Are you sure you want to permanently delete all result files except active?",
					"Delete all result files", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
					return;

				using (new WaitCursor())
				{
					// The paths are collected before the steps are removed, because once the steps
					// are cleared they can no longer be queried. The active step's file is always
					// kept.
					string[] filesToDelete =
						Analysis.Current.Steps.Where(step => !step.IsActive && step.HasResultFile).Select(step => step.ResultFile)
						.ToArray();
					Analysis.Current.ClearAllStepsExceptActive();

					if (DeleteResultFileAfterRemoveStep)
						deleteFiles(filesToDelete);
				}
			}
		}

		/// <summary>
		/// Delete all existing and selected analysis steps in a tree 
		/// </summary>
		void deleteSelectedExecute(object param)
		{
			if (Analysis.Current != null)
			{
				if (MessageBoxResult.Yes != WindowManager.ReportMessage("Are you sure you want to permanently delete selected result files?",
					"Delete selected result files", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
					return;

				using (new WaitCursor())
				{
					if (CheckedSteps != null)
					{
						// The file list is built before the steps are deleted, for the same reason
						// as in clearExecute. Active steps and steps without a result file add
						// nothing.
						string[] filesToDelete =
							CheckedSteps.Where(step => !step.IsActive && step.HasResultFile).Select(step => step.ResultFile)
							.ToArray();

						// The steps are copied before deletion starts. Removing steps from the
						// analysis raises CollectionChanged, and that handler rebuilds the views
						// and edits checkedSteps.
						Analysis.Current.DeleteStepsExceptActive(CheckedSteps.Select(s => s.Step).ToArray());

						if (DeleteResultFileAfterRemoveStep)
							deleteFiles(filesToDelete);
					}
				}
			}
		}

		/// <summary>
		/// Delete all files which exists.
		/// </summary>
		void deleteFiles(string[] filesToDelete)
		{
			foreach (string file in filesToDelete)
				if (File.Exists(file))
					File.Delete(file);
		}

		/// <summary>
		/// Deleting is possible only if some steps are checked and none of them is active.
		/// </summary>
		bool deleteSelectedCanExecute(object param)
		{
			if (CheckedSteps != null && CheckedSteps.Count > 0)
			{
				return !CheckedSteps.Any(s => s.IsActive);
			}

			return false;
		}

		/// <summary>
		/// Activates the checked step but only if analysis exists and activation is possible
		/// </summary>
		void activateStepExecute(object param)
		{
			// The can-execute rule is checked again here, because the command can be invoked
			// without the UI's own check.
			if (Analysis.Current != null && activateStepCanExecute(null))
				Analysis.Current.ActiveStep = CheckedSteps.First().Step;
		}

		/// <summary>
		/// Determines whether it is possible to execute a method.
		/// Exactly one step has to be checked and it must not be active.
		/// </summary>
		bool activateStepCanExecute(object param)
		{
			return
				CheckedSteps != null
				&& CheckedSteps.Count == 1
				&& !CheckedSteps.First().IsActive;
		}

		/// <summary>
		/// Saves selected step to file.
		/// </summary>
		void saveSelectedStepExecute(object param)
		{
			if (Analysis.Current != null && saveSelectedStepCanExecute(null))
			{
				AnalysisStep step = CheckedSteps.First().Step;

				//use save file dialog to select result file
				SaveFileDialog sfd = new SaveFileDialog();

				// The step number is padded to three digits, so step 7 gives "007" and step 42
				// gives "042". Numbers above 999 give more digits.
				string extension = step.Number.ToString("D3");	//extension has 3 digits (step number)
				string resultFileOld = step.ResultFile;	//for storing information about previous result file

				sfd.InitialDirectory = Analysis.Current.ParentProject.ProjectDirectory;

				if (step.HasResultFile) //if result file exists - show file name
					sfd.FileName = step.ResultFile;
				else //else create generic new result file name
					sfd.FileName = (step.TaskName ?? Analysis.Current.ParentProject.Name ?? "taskName")
						 + "." + extension;

				if (sfd.ShowDialog().GetValueOrDefault()) //confirmation was pressed
				{
					// The result file is assigned before SaveModel runs, presumably because the
					// save writes to it. It is restored if the save fails, so the step never
					// points at a file that was not written.
					step.ResultFile = sfd.FileName;
					if (step.SaveModel()) //if file save is successful change step state
						step.State = AnalysisStepState.AnalysedAndSaved;
					else //return previous result file name in case of file save error
					{
						step.ResultFile = resultFileOld;
						WindowManager.ReportMessage("Can not save result file.", "File save error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
					}
				}
			}
		}

		/// <summary>
		/// Determines whether it is possible to execute a method 
		/// </summary>
		bool saveSelectedStepCanExecute(object param)
		{
			return
				CheckedSteps != null
				&& CheckedSteps.Count == 1
				&& CheckedSteps.First().ModelInMemory;
		}

		/// <summary>
		/// Inverts the IsChecked flag of all selected steps.
		/// </summary>
		void invertSelectedStepsExecute(object param)
		{
			// Inversion must touch each selected view on its own. Without the flag the first flip
			// would be copied to the rest of the selection by step_PropertyChanged, and the others
			// would not be inverted.
			updatingCheckState = true;
			foreach (AnalysisStepView stepView in SelectedSteps)
				stepView.IsChecked = !stepView.IsChecked;
			updatingCheckState = false;
		}

		/// <summary>
		/// Opens the animation creator for checked steps
		/// </summary>
		/// <param name="param"></param>
		void createAnimationExecute(object param)
		{
			if (CheckedSteps != null)
			{
				SceneControl sceneControl = null;

				//try to find active window that contains structure
				if (WindowManager.CurrentInstance != null)
				{
                    //structureWindow is acquired
					StructureWindow structureWindow = WindowManager.CurrentInstance.StructureWindows.FirstOrDefault(sw => sw.IsActiveDocument);

					//If not available, the first structure window is taken
					if (structureWindow == null)
						structureWindow = WindowManager.CurrentInstance.StructureWindows.FirstOrDefault();

                    //If structureWindow is null, a warning is reported
					if (structureWindow == null)
					{
						WindowManager.ReportMessage("There is no view window." + Environment.NewLine +
							"Please open some window with structure before creating animation.",
							"Can not create animation", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
						return;
					}

					// If there is no WindowManager instance, sceneControl stays null and is passed
					// to the animation view model as null.
					// Without a result model the window has no post-process settings to animate.
					if (structureWindow.Scene.PostProcessObject == null)
					{
						WindowManager.ReportMessage("The structure window shows no result model: there is nothing to animate.",
							"Can not create animation", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
						return;
					}

					sceneControl = structureWindow.structureView.SceneControl;
				}
                //Sorting steps in ascending order
				AnalysisStep[] steps = CheckedSteps.OrderBy(s => s.Number).Select(s => s.Step).ToArray();

                //Creates a new dialog window
				AnimationCreatorDialog dialog = new AnimationCreatorDialog();
				//Creates AnimationCreatorViewModel
				AnimationCreatorViewModel acvm = new AnimationCreatorViewModel(steps, sceneControl, dialog.Dispatcher);
				dialog.DataContext = acvm;
				dialog.ShowDialog();
			}
		}

		/// <summary>
		/// Determines whether it is possible to execute a method 
		/// </summary>
		bool createAnimationCanExecute(object param)
		{
			// At least two checked steps are needed for an animation, while a report accepts a
			// single step.
			return CheckedSteps != null && CheckedSteps.Count > 1;
		}

        /// <summary>
        /// Generates reports
        /// </summary>
        /// <param name="param"></param>
        void createReportExecute(object param)
        {
            if (CheckedSteps != null)
            {
                //Collects all structural windows into an array
				StructureWindow[] structureWindows = WindowManager.CurrentInstance.StructureWindows.ToArray();
				
				//Sorts the steps by number in ascending order.
				AnalysisStep[] steps = CheckedSteps.OrderBy(s => s.Number).Select(s => s.Step).ToArray();

                //Call Report Creator Dialog and ReportCreatorViewModel with parameters
				ReportCreatorDialog dialog = new ReportCreatorDialog();
				ReportCreatorViewModel rcvm = new ReportCreatorViewModel(steps, structureWindows, dialog.Dispatcher);
				dialog.DataContext = rcvm;
				dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Determines whether it is possible to execute a method 
        /// </summary>
        bool createReportCanExecute(object param)
        {
            return CheckedSteps != null && CheckedSteps.Count > 0;
        }

        #endregion

        protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			// This does not clear checkedSteps. It detaches
			// AnalysisSteps_CollectionChanged from Analysis.Current.Steps.
			if (Analysis.Current != null)
				Analysis.Current.Steps.CollectionChanged -= AnalysisSteps_CollectionChanged;
			if (availableSteps != null)
			{
				//free resources
				foreach (var sv in availableSteps)
				{
					sv.PropertyChanged -= step_PropertyChanged;
					sv.Dispose();
				}
			}
		}
		#endregion

	}
}
