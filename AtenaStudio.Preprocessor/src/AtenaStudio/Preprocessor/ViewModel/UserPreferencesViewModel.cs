/*
 * Backs a user-preferences dialog made of one settings page view model per preference group. The
 * constructor builds every page, lists them in an array and then runs the base rule, label and
 * validation steps. Validation, error and warning aggregation, applying changes and disposal all
 * loop over that array. Restoring defaults resets UserPreferences and rebuilds every page, so the
 * properties and the array then point to fresh instances. Applying writes each page's changes and
 * then saves the preferences to file once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Extends PreDialogViewModel and overrides its validation, errors, warnings, labels and
    /// disposal so that they cover every settings page as well as the dialog itself.
    /// </summary>
    public class UserPreferencesViewModel : PreDialogViewModel
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public UserPreferencesViewModel(bool calledFromViewport, string selectedTabName = null)
        {
            // Kept so the view can open on a given tab. Null means no tab was requested.
            SelectedTabName = selectedTabName;
            // The referenced model view is looked up only when the dialog was opened from a
            // viewport; otherwise the field stays null.
            _viewport = calledFromViewport ? PreWindowManager.Instance.GetReferencedModelViewVM() : null;
            // Must run before ValidateAll, because ValidateAll, Errors and Warnings all loop over
            // the viewModels array that this call fills; the array is null until then.
            initializeViewModels();
            _restoreDefaultCommand = new RelayCommand(restoreDefaultExecute);

            // Rules and labels are set after the pages exist and before the first validation, so
            // the first result already reflects the dialog's own rules.
            SetRules();
            SetLabels();
            ValidateAll();
        }

        /// <summary>
        /// The setter is private, so the tab is fixed at construction.
        /// </summary>
        public string SelectedTabName { get; private set; }

        /// <summary>
        /// Holds the model view found at construction, or null when the dialog was not opened from
        /// a viewport.
        /// </summary>
        private ModelViewViewModel _viewport;

        /// <summary>
        /// Every page in one array, in the order used for applying, validating, collecting messages
        /// and disposing. A page left out of this array is neither saved nor validated.
        /// </summary>
        private SharedSettingsAbstractViewModel[] viewModels;

        /// <summary>
        /// Título de la ventana.
        /// </summary>
        public string Title
        {
            get
            {
                // A fixed English title that does not depend on settings.
                return "User preferences";
            }
        }

        #region Property(ApplicationGeneralUSViewModel)

        /// <summary>
        /// Backing field.
        /// </summary>
        private ApplicationGeneralUSViewModel _applicationGeneralUSViewModel;

        /// <summary>
        /// Viewmodel de la ApplicationGeneralUserSettings.
        /// </summary>
        public ApplicationGeneralUSViewModel ApplicationGeneralUSViewModel
        {
            get
            {
                return _applicationGeneralUSViewModel;
            }
            private set
            {
                // Set only from initializeViewModels, which runs again after a restore to
                // defaults.
                SetProperty(ref _applicationGeneralUSViewModel, value);
            }
        }
        #endregion //Property(ApplicationGeneralUSViewModel)

        #region Property(ProjectAutoSaveUSViewModel)

        /// <summary>
        /// Backing field.
        /// </summary>
        private ProjectAutoSaveUSViewModel _projectAutoSaveUSViewModel;

        /// <summary>
        /// Viewmodel de la ProjectAutoSaveUserSettings.
        /// </summary>
        public ProjectAutoSaveUSViewModel ProjectAutoSaveUSViewModel
        {
            get
            {
                return _projectAutoSaveUSViewModel;
            }
            private set
            {
                SetProperty(ref _projectAutoSaveUSViewModel, value);
            }
        }
        #endregion //Property(ProjectAutoSaveUSViewModel)

        #region Property(ProjectTextFormatsUSViewModel)

        /// <summary>
        /// Backing field.
        /// </summary>
        private ProjectTextFormatsUSViewModel _projectTextFormatsUSViewModel;

        /// <summary>
        /// Viewmodel de la ProjectTextFormatsUserSettings.
        /// </summary>
        public ProjectTextFormatsUSViewModel ProjectTextFormatsUSViewModel
        {
            get
            {
                return _projectTextFormatsUSViewModel;
            }
            private set
            {
                SetProperty(ref _projectTextFormatsUSViewModel, value);
            }
        }
        #endregion //Property(ProjectTextFormatsUSViewModel)

        #region Property(ModellingGeneralUSViewModel)

        /// <summary>
        /// Backing field.
        /// </summary>
        private ModellingGeneralUSViewModel _modellingGeneralUSViewModel;

        /// <summary>
        /// Viewmodel de la ModellingGeneralUserSettings.
        /// </summary>
        public ModellingGeneralUSViewModel ModellingGeneralUSViewModel
        {
            get
            {
                return _modellingGeneralUSViewModel;
            }
            private set
            {
                SetProperty(ref _modellingGeneralUSViewModel, value);
            }
        }
        #endregion //Property(ModellingGeneralUSViewModel)

        #region Property(ModellingTolerancesUSViewModel)

        /// <summary>
        /// Backing field.
        /// </summary>
        private ModellingTolerancesUSViewModel _modellingTolerancesUSViewModel;

        /// <summary>
        /// Viewmodel de la ModellingTolerancesUserSettings.
        /// </summary>
        public ModellingTolerancesUSViewModel ModellingTolerancesUSViewModel
        {
            get
            {
                return _modellingTolerancesUSViewModel;
            }
            private set
            {
                SetProperty(ref _modellingTolerancesUSViewModel, value);
            }
        }
        #endregion //Property(ModellingTolerancesUSViewModel)


        #region Property(ModellingSnapsUSViewModel)

        /// <summary>
        /// Backing field.
        /// </summary>
        private ModellingSnapsUSViewModel _modellingSnapsUSViewModel;

        /// <summary>
        /// Viewmodel de la ModellingSnapsUserSettings.
        /// </summary>
        public ModellingSnapsUSViewModel ModellingSnapsUSViewModel
        {
            get
            {
                return _modellingSnapsUSViewModel;
            }
            private set
            {
                SetProperty(ref _modellingSnapsUSViewModel, value);
            }
        }
        #endregion //Property(ModellingSnapsUSViewModel)

        #region Property(ViewportsGeneralUSViewModel)

        /// <summary>
        /// Backing field.
        /// </summary>
        private ViewportsGeneralUSViewModel _viewportsGeneralUSViewModel;

        /// <summary>
        /// Viewmodel de la ViewportsGeneralUserSettings.
        /// </summary>
        public ViewportsGeneralUSViewModel ViewportsGeneralUSViewModel
        {
            get
            {
                return _viewportsGeneralUSViewModel;
            }
            private set
            {
                SetProperty(ref _viewportsGeneralUSViewModel, value);
            }
        }
        #endregion //Property(ViewportsGeneralUSViewModel)

        #region Property(UndoRedoGeneralUSViewModel)

        /// <summary>
        /// Backing field.
        /// </summary>
        private UndoRedoGeneralUSViewModel _undoRedoGeneralUSViewModel;

        /// <summary>
        /// Viewmodel de la UndoRedoGeneralUserSettings.
        /// </summary>
        public UndoRedoGeneralUSViewModel UndoRedoGeneralUSViewModel
        {
            get
            {
                return _undoRedoGeneralUSViewModel;
            }
            private set
            {
                SetProperty(ref _undoRedoGeneralUSViewModel, value);
            }
        }
        #endregion //Property(UndoRedoGeneralUSViewModel)

        #region Property(AmConditionsGeneralUSViewModel)

        /// <summary>
        /// Backing field.
        /// </summary>
        private AmConditionsGeneralUSViewModel _amConditionsGeneralUSViewModel;

        /// <summary>
        /// Viewmodel de la AmConditionsGeneralUserSettings.
        /// </summary>
        public AmConditionsGeneralUSViewModel AmConditionsGeneralUSViewModel
        {
            get
            {
                return _amConditionsGeneralUSViewModel;
            }
            private set
            {
                SetProperty(ref _amConditionsGeneralUSViewModel, value);
            }
        }
        #endregion //Property(AmConditionsGeneralUSViewModel)

        #region Property(AmConditionsFixedContactsUSViewModel)

        /// <summary>
        /// Backing field.
        /// </summary>
        private AmConditionsFixedContactsUSViewModel _amConditionsFixedContactsUSViewModel;

        /// <summary>
        /// Viewmodel de la AmConditionsFixedContactsUserSettings.
        /// </summary>
        public AmConditionsFixedContactsUSViewModel AmConditionsFixedContactsUSViewModel
        {
            get
            {
                return _amConditionsFixedContactsUSViewModel;
            }
            private set
            {
                SetProperty(ref _amConditionsFixedContactsUSViewModel, value);
            }
        }
        #endregion //Property(AmConditionsFixedContactsUSViewModel)

        #region Property(AmConditionsFixed1d2dContactsUSViewModel)

        /// <summary>
        /// Backing field.
        /// </summary>
        private AmConditionsFixed1d2dContactsUSViewModel _amConditionsFixed1d2dContactsUSViewModel;

        /// <summary>
        /// Viewmodel de la AmConditionsFixed1d2dContactsUserSettings.
        /// </summary>
        public AmConditionsFixed1d2dContactsUSViewModel AmConditionsFixed1d2dContactsUSViewModel
        {
            get
            {
                return _amConditionsFixed1d2dContactsUSViewModel;
            }
            private set
            {
                SetProperty(ref _amConditionsFixed1d2dContactsUSViewModel, value);
            }
        }
        #endregion //Property(AmConditionsFixed1d2dContactsUSViewModel)

        #region Property(ImportGeneralUSViewModel)

        /// <summary>
        /// Backing field.
        /// </summary>
        private ImportGeneralUSViewModel _importGeneralUSViewModel;

        /// <summary>
        /// Viewmodel de la ImportGeneralUserSettings.
        /// </summary>
        public ImportGeneralUSViewModel ImportGeneralUSViewModel
        {
            get
            {
                return _importGeneralUSViewModel;
            }
            private set
            {
                SetProperty(ref _importGeneralUSViewModel, value);
            }
        }
        #endregion //Property(ImportGeneralUSViewModel)

        #region Property(ImportIFCUSViewModel)

        /// <summary>
        /// Backing field.
        /// </summary>
        private ImportIFCUSViewModel _importIFCUSViewModel;

        /// <summary>
        /// Viewmodel de la ImportIFCUserSettings.
        /// </summary>
        public ImportIFCUSViewModel ImportIFCUSViewModel
        {
            get
            {
                return _importIFCUSViewModel;
            }
            private set
            {
                SetProperty(ref _importIFCUSViewModel, value);
            }
        }
        #endregion //Property(ImportIFCUSViewModel)

        #region Property(Printer3dGeneralUSViewModel)

        /// <summary>
        /// Backing field.
        /// </summary>
        private Printer3dGeneralUSViewModel _printer3DGeneralUSViewModel;

        /// <summary>
        /// Viewmodel de la Printer3dGeneralUserSettings.
        /// </summary>
        public Printer3dGeneralUSViewModel Printer3dGeneralUSViewModel
        {
            get
            {
                return _printer3DGeneralUSViewModel;
            }
            private set
            {
                SetProperty(ref _printer3DGeneralUSViewModel, value);
            }
        }
        #endregion //Property(Printer3dGeneralUSViewModel)

        #region Property(CalculationSettingsUSViewModel)

		/// <summary>
        /// Backing field.
        /// </summary>
        private CalculationSettingsUSViewModel _calculationSettingsUSViewModel;

        /// <summary>
        /// Viewmodel de la CalculationSettingsUserSettings.
        /// </summary>
        public CalculationSettingsUSViewModel CalculationSettingsUSViewModel
        {
            get
            {
                return _calculationSettingsUSViewModel;
            }
            private set
            {
                SetProperty(ref _calculationSettingsUSViewModel, value);
            }
        }
        #endregion //Property(CalculationSettingsUSViewModel)

        #region Property(RestoreDefaultCommand)

        /// <summary>
        /// Comando que restaura los valores por defecto.
        /// </summary>
        public ICommand RestoreDefaultCommand
        {
            get
            {
                return _restoreDefaultCommand;
            }
        }

        private RelayCommand _restoreDefaultCommand;

        #endregion

        #region Initializers
        private void initializeViewModels()
        {
            // Each page is built with true as its first argument; the pages read their values when
            // constructed, so rebuilding them picks up the current preference values.
            ApplicationGeneralUSViewModel = new ApplicationGeneralUSViewModel(true);
            ProjectAutoSaveUSViewModel = new ProjectAutoSaveUSViewModel(true);
            ProjectTextFormatsUSViewModel = new ProjectTextFormatsUSViewModel(true);
            ModellingGeneralUSViewModel = new ModellingGeneralUSViewModel(true);
            ModellingSnapsUSViewModel = new ModellingSnapsUSViewModel(true);
            ModellingTolerancesUSViewModel = new ModellingTolerancesUSViewModel(true);
            // The page edits a copy of the preferred printer settings, which its ApplyChanges stores.
            Printer3dGeneralUSViewModel = new Printer3dGeneralUSViewModel(true, new Printer3dSettings(UserPreferences.Instance.Printer3dSettings), false);
            // The viewports page gets null as its second argument.
            ViewportsGeneralUSViewModel = new ViewportsGeneralUSViewModel(true, null);
            UndoRedoGeneralUSViewModel = new UndoRedoGeneralUSViewModel(true);
            AmConditionsGeneralUSViewModel = new AmConditionsGeneralUSViewModel(true);
            AmConditionsFixedContactsUSViewModel = new AmConditionsFixedContactsUSViewModel(true);
            AmConditionsFixed1d2dContactsUSViewModel = new AmConditionsFixed1d2dContactsUSViewModel(true);
            CalculationSettingsUSViewModel = new CalculationSettingsUSViewModel(true);
            ImportGeneralUSViewModel = new ImportGeneralUSViewModel(true);
            ImportIFCUSViewModel = new ImportIFCUSViewModel(true);
            

            // The order differs from the construction order above: tolerances comes before snaps
            // here. This array order is the one that ApplyChanges and the error and warning lists
            // follow.
            viewModels = new SharedSettingsAbstractViewModel[] {
                ApplicationGeneralUSViewModel,
                ProjectAutoSaveUSViewModel,
                ProjectTextFormatsUSViewModel,
                ModellingGeneralUSViewModel,
                ModellingTolerancesUSViewModel,
                ModellingSnapsUSViewModel,
                Printer3dGeneralUSViewModel,
                ViewportsGeneralUSViewModel,
                UndoRedoGeneralUSViewModel,
                AmConditionsGeneralUSViewModel,
                AmConditionsFixedContactsUSViewModel,
                AmConditionsFixed1d2dContactsUSViewModel,
                CalculationSettingsUSViewModel,
                ImportGeneralUSViewModel,
                ImportIFCUSViewModel,};
        }
        #endregion //Initializers

        /// <summary>
        /// Método que realiza la acción asociada al comando restoreDefaultCommand.
        /// </summary>
        /// <param name="param">NULL.</param>
        private void restoreDefaultExecute(object param)
        {
            // Asks for confirmation first. Any answer other than OK leaves the preferences and
            // pages untouched.
            MessageBoxResult res = MessageBoxStd.Show(MessageType.Question, "Loss of user preferences changes", "User preferences values will be replaced by default values.\nDo you want it?", MessageBoxButton.OKCancel);

            if (res == MessageBoxResult.OK)
            {
                // Resets the shared preferences to their defaults; the false argument is passed
                // through as is.
                UserPreferences.Instance.SetDefault(false);
                // Rebuilding the pages is needed so they show the reset values instead of the
                // values they were built with. It also replaces every property and the array.
                initializeViewModels();
            }
        }
        #region Methods

        /// <summary>
        /// Guardar cambios de las UserPreferences.
        /// </summary>
        public void ApplyChanges()
        {
            // Each page writes its own edits, in array order, before anything is saved.
            foreach (var vm in viewModels)
            {
                vm.ApplyChanges();
            }

            // Saved once, after every page has applied, so the file gets all groups together.
            UserPreferences.Instance.SaveToFile();
        }

        public override bool ValidateAll()
        {
            // The dialog's own validation runs first, and its result seeds the combined flag.
            var valid = base.ValidateAll();
            foreach (var item in viewModels)
            {
                // The combined result is true only when the base check and every page report
                // valid.
                valid = valid && item.ValidateAll();
            }

            return valid;
        }

        public override IEnumerable<string> Errors
        {
            get
            {
                // A new list on every read: the dialog's own errors first, then each page's in
                // array order.
                var list = new List<string>();

                list.AddRange(base.Errors);

                foreach (var item in viewModels)
                {
                    list.AddRange(item.Errors);
                }

                return list;

            }
        }

        public override IEnumerable<string> Warnings
        {
            get
            {
                // Built the same way as Errors: base warnings first, then each page's warnings in
                // array order.
                var list = new List<string>();

                list.AddRange(base.Warnings);

                foreach (var item in viewModels)
                {
                    list.AddRange(item.Warnings);
                }

                return list;
            }
        }

        public override bool HasTrueErrors
        {
            get
            {
                // True when the combined list has any entry from the dialog or any page. The whole
                // list is rebuilt on each read.
                return Errors.Count() > 0;
            }
        }

        public override bool HasWarnings
        {
            get
            {
                // Same rule as HasTrueErrors, applied to the combined warnings.
                return Warnings.Count() > 0;
            }
        }
        #endregion

        #region Overrides

        protected override void SetLabels()
        {
            // Labels come from the project settings, not from the user preferences.
            _propertyLabels = ProjectSettings.Instance.PropertyLabels;
        }

        /// <summary>
        /// Libera recursos.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the pages in the current array before the base class disposes itself.
            foreach (var item in viewModels)
            {
                item.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion //Overrides
    }
}
