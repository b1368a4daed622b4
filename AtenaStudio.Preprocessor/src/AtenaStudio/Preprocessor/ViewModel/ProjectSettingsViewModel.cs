/*
 * Backs the project settings dialog by holding thirteen settings sub-view-models, each created
 * against project settings rather than user preferences, and by combining their validation,
 * errors, warnings and disposal. The constructor builds the children first, then wires two
 * commands, sets rules and labels, and validates, because validation walks the child array.
 * ApplyChanges is the commit path. On an analysis or space type change it may delete entities that
 * no longer fit, then it pushes every child's values, adjusts working plane grids when units
 * switch between imperial and non-imperial, rebuilds render objects and redraws. The two commands
 * copy settings between project and user preferences in either direction after a confirmation box.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using ICSharpCode.TreeView;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.WorkingPlane;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class ProjectSettingsViewModel : PreDialogViewModel, IDisposable
    {
        private ModelViewViewModel _viewport;
        #region commands

        private RelayCommand _setAsDefaultCommand;
        private RelayCommand _loadFromUserPreferencesCommand;

        #endregion

        #region viewmodels

        /// <summary>
        /// Holds the same instances as the typed properties, in a fixed order, and is rebuilt each
        /// time initializeViewModels runs. ApplyChanges, validation, Errors, Warnings and Dispose
        /// all iterate it, so a child missing here is neither applied nor validated.
        /// </summary>
        private SharedSettingsAbstractViewModel[] viewModels;

        // General
        private ProjectGeneralUSViewModel _projectGeneralUSViewModel;
        private ProjectAutoSaveUSViewModel _projectAutoSaveUSViewModel;
        private ProjectTextFormatsUSViewModel _projectTextFormatsUSViewModel;

        // Modelling
        private ModellingGeneralUSViewModel _modellingGeneralUSViewModel;
        private ModellingTolerancesUSViewModel _modellingTolerancesUSViewModel;
        private ModellingSnapsUSViewModel _modellingSnapsUSViewModel;

        // Viewports
        private ViewportsGeneralUSViewModel _viewportsGeneralUSViewModel;

        // Undo redo
        private UndoRedoGeneralUSViewModel _undoRedoGeneralUSViewModel;


        // Analytic model
        private AmConditionsGeneralUSViewModel _amConditionsGeneralUSViewModel;
        private AmConditionsFixedContactsUSViewModel _amConditionsFixedContactsUSViewModel;
        private AmConditionsFixed1d2dContactsUSViewModel _amConditionsFixed1d2dContactsUSViewModel;

        // Importing
        private ImportGeneralUSViewModel _importGeneralUSViewModel;
        private ImportIFCUSViewModel _importIFCUSViewModel;
        #endregion

        #region Constructor

        /// <summary>
        /// Both arguments are optional. initializeViewModels must run before ValidateAll, because
        /// ValidateAll iterates viewModels, which is null until the children exist.
        /// </summary>
        public ProjectSettingsViewModel(string selectedTabName = null, ModelViewViewModel viewport = null)
        {
            this.SelectedTabName = selectedTabName;

            this._viewport = viewport;

            initializeViewModels();

            this._setAsDefaultCommand = new RelayCommand(setAsDefaultExecute);
            this._loadFromUserPreferencesCommand = new RelayCommand(loadFromUserPreferencesExecute);

            SetRules();
            SetLabels();
            ValidateAll();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set only from the constructor argument and may be null when the caller does not choose a
        /// tab.
        /// </summary>
        public string SelectedTabName { get; private set; }

        public string Title => "Project settings";

        #region viewmodels

        public ProjectGeneralUSViewModel ProjectGeneralUSViewModel
        {
            get { return _projectGeneralUSViewModel; }
            // Every typed child property has a private setter, so only initializeViewModels can
            // replace a child.
            private set { SetProperty(ref _projectGeneralUSViewModel, value); }
        }

        public ProjectAutoSaveUSViewModel ProjectAutoSaveUSViewModel
        {
            get { return _projectAutoSaveUSViewModel; }
            private set { SetProperty(ref _projectAutoSaveUSViewModel, value); }
        }

        public ProjectTextFormatsUSViewModel ProjectTextFormatsUSViewModel
        {
            get { return _projectTextFormatsUSViewModel; }
            private set { SetProperty(ref _projectTextFormatsUSViewModel, value); }
        }

        public ModellingGeneralUSViewModel ModellingGeneralUSViewModel
        {
            get { return _modellingGeneralUSViewModel; }
            private set { SetProperty(ref _modellingGeneralUSViewModel, value); }
        }

        public ModellingTolerancesUSViewModel ModellingTolerancesUSViewModel
        {
            get { return _modellingTolerancesUSViewModel; }
            private set { SetProperty(ref _modellingTolerancesUSViewModel, value); }
        }

        public ModellingSnapsUSViewModel ModellingSnapsUSViewModel
        {
            get { return _modellingSnapsUSViewModel; }
            private set { SetProperty(ref _modellingSnapsUSViewModel, value); }
        }

        public ViewportsGeneralUSViewModel ViewportsGeneralUSViewModel
        {
            get { return _viewportsGeneralUSViewModel; }
            private set { SetProperty(ref _viewportsGeneralUSViewModel, value); }
        }

        public UndoRedoGeneralUSViewModel UndoRedoGeneralUSViewModel
        {
            get { return _undoRedoGeneralUSViewModel; }
            private set { SetProperty(ref _undoRedoGeneralUSViewModel, value); }
        }


        public AmConditionsGeneralUSViewModel AmConditionsGeneralUSViewModel
        {
            get { return _amConditionsGeneralUSViewModel; }
            private set { SetProperty(ref _amConditionsGeneralUSViewModel, value); }
        }

        public AmConditionsFixedContactsUSViewModel AmConditionsFixedContactsUSViewModel
        {
            get { return _amConditionsFixedContactsUSViewModel; }
            private set { SetProperty(ref _amConditionsFixedContactsUSViewModel, value); }
        }

        public AmConditionsFixed1d2dContactsUSViewModel AmConditionsFixed1d2dContactsUSViewModel 
        {
            get { return _amConditionsFixed1d2dContactsUSViewModel; }
            private set { SetProperty(ref _amConditionsFixed1d2dContactsUSViewModel, value); }
        }
        public ImportGeneralUSViewModel ImportGeneralUSViewModel
        {
            get { return _importGeneralUSViewModel; }
            private set { SetProperty(ref _importGeneralUSViewModel, value); }
        }

        public ImportIFCUSViewModel ImportIFCUSViewModel
        {
            get { return _importIFCUSViewModel; }
            private set { SetProperty(ref _importIFCUSViewModel, value); }
        }
        #endregion

        #region Commands

        public System.Windows.Input.ICommand SetAsDefaultCommand
        {
            get { return this._setAsDefaultCommand; }
        }

        public System.Windows.Input.ICommand LoadFromUserPreferencesCommand
        {
            get { return this._loadFromUserPreferencesCommand; }
        }

        #endregion

        #endregion

        #region Methods

        private void initializeViewModels()
        {
            // isUserPreferences: false makes each child edit project settings rather than user
            // preferences.
            this.ProjectGeneralUSViewModel = new ProjectGeneralUSViewModel(isUserPreferences: false);
            this.ProjectAutoSaveUSViewModel = new ProjectAutoSaveUSViewModel(isUserPreferences: false);
            this.ProjectTextFormatsUSViewModel = new ProjectTextFormatsUSViewModel(isUserPreferences: false);


            this.ModellingGeneralUSViewModel = new ModellingGeneralUSViewModel(isUserPreferences: false);
            this.ModellingSnapsUSViewModel = new ModellingSnapsUSViewModel(isUserPreferences: false);
            this.ModellingTolerancesUSViewModel = new ModellingTolerancesUSViewModel(isUserPreferences: false);

            // Uses the referenced model view's scene settings when a view is available and falls
            // back to the user preferences' viewport settings otherwise.
            var viewport = PreWindowManager.Instance.GetReferencedModelViewVM();
            var viewportSettings = (viewport != null) ? viewport.PreScene.Settings : UserPreferences.Instance.ViewportSettings;
            this.ViewportsGeneralUSViewModel = new ViewportsGeneralUSViewModel(isUserPreferences: false, viewport: viewportSettings);

            this.UndoRedoGeneralUSViewModel = new UndoRedoGeneralUSViewModel(isUserPreferences: false);


            this.AmConditionsGeneralUSViewModel = new AmConditionsGeneralUSViewModel(isUserPreferences: false);
            this.AmConditionsFixedContactsUSViewModel = new AmConditionsFixedContactsUSViewModel(isUserPreferences: false);
            this.AmConditionsFixed1d2dContactsUSViewModel = new AmConditionsFixed1d2dContactsUSViewModel(isUserPreferences: false);

            this.ImportGeneralUSViewModel = new ImportGeneralUSViewModel(isUserPreferences: false);
            this.ImportIFCUSViewModel = new ImportIFCUSViewModel(isUserPreferences: false);

            // ApplyChanges applies children in this order. Its First lookup needs exactly one
            // ProjectGeneralUSViewModel here, or it throws.
            this.viewModels = new SharedSettingsAbstractViewModel[]
                {
                    this.ProjectGeneralUSViewModel,
                    this.ProjectAutoSaveUSViewModel,
                    this.ProjectTextFormatsUSViewModel,
                    this.ModellingGeneralUSViewModel,
                    this.ModellingTolerancesUSViewModel,
                    this.ModellingSnapsUSViewModel,
                    this.ViewportsGeneralUSViewModel,
                    this.UndoRedoGeneralUSViewModel,
                    this.AmConditionsGeneralUSViewModel,
                    this.AmConditionsFixedContactsUSViewModel,
                    this.AmConditionsFixed1d2dContactsUSViewModel,
                    this.ImportGeneralUSViewModel,
                    this.ImportIFCUSViewModel
                };
        }

        // Set all user settings (as viewport settings too)
        private void setAsDefaultExecute(object param)
        {
            // Only OK continues. ApplyChanges writes the dialog's values into the project first,
            // and then the viewport child's settings are handed to the user preferences and saved
            // to file.
            var result = MessageBoxStd.Show(MessageType.Question, "Loss of user preferences changes", "User preferences values will be replaced by project settings values.\nDo you want it?", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                this.ApplyChanges();
                UserPreferences.Instance.SetUserSettings(this.ViewportsGeneralUSViewModel.Settings);
                UserPreferences.Instance.SaveToFile();
            }
        }

        // Reset all project settings (as viewport settings too)
        private void loadFromUserPreferencesExecute(object param)
        {
            var result = MessageBoxStd.Show(MessageType.Question, 
                "Loss of project settings changes", "Project settings values will be replaced by user preferences values.\nDo you want it?", MessageBoxButton.OKCancel);
            
            if (result == MessageBoxResult.OK)
            {
                // Resets the project settings and overwrites the shared viewport settings object
                // with the user preference values. The children are then rebuilt so that they read
                // the reset values.
                ProjectSettings.Instance.SetDefault(false);
                this.ViewportsGeneralUSViewModel.Settings.SetViewportSettings(UserPreferences.Instance.ViewportSettings);
                // Rebuilding replaces both the typed properties and the viewModels array, so later
                // apply, validate and dispose calls act on the new instances.
                this.initializeViewModels();
            }
        }

        #region Methods
        /// <summary>
        /// Lists the entities that converting to the target analysis and space would remove, using
        /// each enum's display string and the group's entity count. Cancel is the default button,
        /// so the method returns true only when the user explicitly chooses OK.
        /// </summary>
        private bool askToDeleteEntities(EntitiesGroup group, AnalysisType targetAnalysisType, SpaceType targetSpaceType)
        {
            string title = "Delete entities";

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("If you want to convert a project to the analysis \"{0}\" and the space \"{1}\","
                + " undo/redo history will be cleared and following {2} entities will be deleted:\n\n",
                AttributeHelper.GetFieldDisplayString(typeof(AnalysisType), targetAnalysisType.ToString()),
                AttributeHelper.GetFieldDisplayString(typeof(SpaceType), targetSpaceType.ToString()),
                group.EntitiesCount);
            group.ToStringAppend(sb, 100);
            sb.AppendLine("\nDo you really want to delete these entities to convert a project?");
            var msgResult = MessageBoxStd.ShowBox(MessageType.Question, title, sb.ToString(), MessageBoxButton.OKCancel, MessageBoxDefaultButton.Cancel, null);

            return msgResult == MessageBoxResult.OK;
        }
        #endregion

        /// <summary>
        /// Returns false only when entities would have to be deleted and the user declines; in that
        /// case no child's changes are applied at all. In every other case it returns true.
        /// </summary>
        public bool ApplyChanges()
        {
            // The analysis and space type are compared against the live project before any child
            // writes its values, so the conversion is detected while the project still holds the
            // old types.
            var projectGeneralVM = this.viewModels.First(v => v is ProjectGeneralUSViewModel) as ProjectGeneralUSViewModel;
            if (projectGeneralVM.AnalysisType != PreProject.Instance.AnalysisType
                || projectGeneralVM.SpaceType != PreProject.Instance.SpaceType)
            {
                TemplatesManager.LoadAllTemplates();
                var entitiesGroup = EntitiesDeleteHelper_New.GetEntitiesToDelete(PreProject.Instance.AnalysisType, PreProject.Instance.SpaceType,
                    projectGeneralVM.AnalysisType, projectGeneralVM.SpaceType);

                if (entitiesGroup.EntitiesCount > 0)
                {
                    bool deleteEntities = false;
                    // if is only one load case and is locked, deleting of all group entities is allowed
                    if (entitiesGroup.EntitiesCount == 1 && entitiesGroup.LoadCases != null && entitiesGroup.LoadCases.Any() && entitiesGroup.LoadCases.All(l => l.IsLocked))
                        deleteEntities = true;
                    else
                        deleteEntities = askToDeleteEntities(entitiesGroup, projectGeneralVM.AnalysisType, projectGeneralVM.SpaceType);

                    if (deleteEntities)
                    {
                        // Once entities are deleted, the undo/redo history is cleared, as the
                        // confirmation text announces.
                        EntitiesDeleteHelper_New.DeleteEntities(entitiesGroup, null);
                        Application.Current.MainWindow.Focus();// because messageBox disables main window and it doesn't get focused
                        AtenaStudio.Preprocessor.Commands.UndoRedo.Instance.ClearAll();
                    }
                    else return false;
                }

                // next, set the projection according to the space
                if (projectGeneralVM.SpaceType != PreProject.Instance.SpaceType)
                {
                    // The projection is set before the children's ApplyChanges runs below, so the
                    // viewport child commits it together with its other values. Atena3D gets the
                    // IsoSW view, and every other space type gets Top.
                    if (projectGeneralVM.SpaceType == SpaceType.Atena3D)
                    {
                        this.ViewportsGeneralUSViewModel.Projection = CcPredefinedProjection.IsoSW;
                    }
                    else
                    {
                        this.ViewportsGeneralUSViewModel.Projection = CcPredefinedProjection.Top;
                    }
                }
            }

            // The unit base system is read before and after the children apply, and both values
            // are lowercased so that the "imperial" substring tests below ignore case.
            string unitBaseSystemOld = ProjectSettings.Instance.UnitsBaseSystem.ToLower();

            foreach (var vm in viewModels)
                vm.ApplyChanges();

            string unitBaseSystemNew = ProjectSettings.Instance.UnitsBaseSystem.ToLower();

            if (unitBaseSystemOld != unitBaseSystemNew)
            {
                // Only a crossing of the "imperial" boundary counts. For example, a change between
                // two non-imperial systems leaves both flags false and the grids untouched.
                bool fromSiSdToImperial = !unitBaseSystemOld.Contains("imperial") && unitBaseSystemNew.Contains("imperial");
                bool fromImperialToSiSd = unitBaseSystemOld.Contains("imperial") && !unitBaseSystemNew.Contains("imperial");

                if (fromSiSdToImperial || fromImperialToSiSd)
                {
                    foreach (var vm in PreWindowManager.Instance.AllViewports)
                    {
                        GridPlane workingPlane = vm.PreScene.Settings.WorkingPlane;
                        // Only grids still at 10 minor lines per major line are switched. In that
                        // case a metric grid becomes 12 per major with spacing 1f, and a grid set
                        // to any other count, such as 5, keeps its setup.
                        if (fromSiSdToImperial && workingPlane.MajorLinesEveryMinorCount == 10)
                        {
                            workingPlane.MajorLinesEveryMinorCount = 12;
                            workingPlane.GridLinesDistance = 1f;
                        }
                        else if (fromImperialToSiSd && workingPlane.MajorLinesEveryMinorCount == 12)
                        {
                            // This is the reverse case: an imperial grid at 12 per major returns
                            // to 10 with spacing 0.1f.
                            workingPlane.MajorLinesEveryMinorCount = 10;
                            workingPlane.GridLinesDistance = 0.1f;
                        }
                    }
                }
            }

            // Render objects are rebuilt once when any child asks for it. The flags are then
            // cleared on every child so that the next apply does not rebuild again without a new
            // request.
            if (this.viewModels.Any(vm => vm.NeedToUpdateRBOs))
            {
                ProjectEditCommand.Instance.CreateAllRBOs();
                for (int i = 0; i < this.viewModels.Length; i++)
                    this.viewModels[i].NeedToUpdateRBOs = false;
            }

            // Runs on every apply, whether or not any child flagged a rebuild.
            ProjectEditCommand.Instance.CreateAllAxiRBOs();

            // Marks the project as needing a save on every successful apply, even when no value
            // actually changed.
            PreProject.Instance.NeedToSave = true;
            PreWindowManager.Instance.UpdateModelViewToolbars();
            PreWindowManager.Instance.UpdateSnapSettings();
            PreWindowManager.Instance.RedrawAllViewports(false, true);

            return true;
        }

        #region Implements validation

        /// <summary>
        /// Because of the &amp;&amp; short-circuit, once the base or any child fails, the remaining
        /// children's ValidateAll is not called, so their own state may not be refreshed.
        /// </summary>
        public override bool ValidateAll()
        {
            bool result = base.ValidateAll();

            foreach (var vm in this.viewModels)
                result = result && vm.ValidateAll();

            return result;
        }

        /// <summary>
        /// Builds a new list on each access, with the base errors first and then each child's
        /// errors in array order.
        /// </summary>
        public override IEnumerable<string> Errors
        {
            get
            {
                List<string> rawErrors = new List<string>();
                rawErrors.AddRange(base.Errors);
                foreach (var vm in this.viewModels)
                    rawErrors.AddRange(vm.Errors);
                return rawErrors;
            }
        }

        public override IEnumerable<string> Warnings
        {
            get
            {
                List<string> raws = new List<string>();
                raws.AddRange(base.Warnings);
                foreach (var vm in this.viewModels)
                    raws.AddRange(vm.Warnings);
                return raws;
            }
        }

        /// <summary>
        /// Each call rebuilds the full Errors list just to test whether it is empty.
        /// </summary>
        public override bool HasTrueErrors
        {
            get { return this.Errors.Count() > 0; }
        }

        public override bool HasWarnings
        {
            // Each call rebuilds the full Warnings list just to test whether it is empty.
            get { return this.Warnings.Count() > 0; }
        }

        #endregion

        #region Overriding methods

        protected override void SetLabels()
        {
            // Labels are taken from ProjectSettings rather than defined here, so the label text
            // matches the project settings' own property labels.
            this._propertyLabels = ProjectSettings.Instance.PropertyLabels;
        }

        /// <summary>
        /// Disposes only the children currently in viewModels before the base cleanup. After a
        /// reload from user preferences, these are the rebuilt instances.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (var vm in this.viewModels)
                vm.Dispose();

            base.Dispose(disposing);
        }

        #endregion

        #endregion
    }
}
