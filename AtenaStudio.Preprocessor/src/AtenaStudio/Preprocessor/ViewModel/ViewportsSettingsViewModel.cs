/*
 * Backs the viewport settings dialog for one ViewportSettings object. It delegates the editable
 * fields to an array of child shared-settings view models, here one general view model, and merges
 * their validation, errors and warnings with the base dialog's. ApplyChanges pushes each child's
 * edits, rebuilds geometry RBOs in DataCenter when a child asks for it, and always calls
 * CreateAxiRBO. It then marks the project as needing a save and refreshes toolbars, snap settings
 * and all viewports. Two commands copy settings between this viewport and the user preferences
 * after an OK/Cancel confirmation.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class ViewportsSettingsViewModel : PreDialogViewModel
    {
        #region Fields

        private ViewportSettings _viewport;
        private RelayCommand _setAsDefaultCommand;
        private RelayCommand _loadFromUserPreferencesCommand;

        /// <summary>
        /// ApplyChanges, ValidateAll, Errors and Warnings all walk this array, so a new settings
        /// page must be added here to be applied and validated.
        /// </summary>
        private SharedSettingsAbstractViewModel[] viewModels;
        private ViewportsGeneralUSViewModel _viewportsGeneralUSViewModel;
        #endregion

        #region Constructors

        /// <summary>
        /// Order matters: the child view models must exist before ValidateAll runs, because the
        /// override below iterates viewModels, which stays null until initializeViewModels is
        /// called.
        /// </summary>
        public ViewportsSettingsViewModel(ViewportSettings viewport, string selectedTabName = null)
        {
            _viewport = viewport;
            this.SelectedTabName = selectedTabName;

            initializeViewModels();

            _setAsDefaultCommand            = new RelayCommand(setAsDefaultExecute);
            _loadFromUserPreferencesCommand = new RelayCommand(loadFromUserPreferencesExecute);

            this.SetRules();
            SetLabels();
            ValidateAll();
        }

        public string SelectedTabName { get; private set; }

        #endregion

        #region Properties

        public string Title { get { return "Viewport settings"; } }

        public ViewportsGeneralUSViewModel ViewportsGeneralUSViewModel
        {
            get { return _viewportsGeneralUSViewModel; }
            private set { if (_viewportsGeneralUSViewModel != value) { _viewportsGeneralUSViewModel = value; RaisePropertyChanged("ViewportsGeneralUSViewModel"); } }
        }

        #region Commands

        public ICommand SetAsDefaultCommand { get { return _setAsDefaultCommand; } }
        public ICommand LoadFromUserPreferencesCommand { get { return _loadFromUserPreferencesCommand; } }

        #endregion

        #endregion

        #region Methods

        private void initializeViewModels()
        {
            ViewportsGeneralUSViewModel = new ViewportsGeneralUSViewModel(false, _viewport);

            viewModels = new SharedSettingsAbstractViewModel[] { ViewportsGeneralUSViewModel };
        }

        /// <summary>
        /// Applies the pending edits to _viewport first, so the preferences receive the values on
        /// screen. On Cancel nothing changes.
        /// </summary>
        private void setAsDefaultExecute(object param)
        {
            MessageBoxResult result = MessageBoxStd.Show(MessageType.Question, "Loss of user preferences changes", "User preferences viewport settings will be replaced by this viewport settings.\n\nDo you want it?", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                ApplyChanges();
                UserPreferences.Instance.SetViewportSettings(this._viewport);
            }
        }

        /// <summary>
        /// Overwrites _viewport without calling ApplyChanges, then rebuilds the child view models
        /// so the dialog shows the loaded values. Edits held by the old children are discarded.
        /// </summary>
        private void loadFromUserPreferencesExecute(object param)
        {
            MessageBoxResult result = MessageBoxStd.Show(MessageType.Question, "Loss of viewport settings changes", "Viewport settings values will be replaced by user preferences values.\n\nDo you want it?", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                _viewport.SetViewportSettings(UserPreferences.Instance.ViewportSettings);
                initializeViewModels();
            }
        }

        /// <summary>
        /// Always returns true. If any child sets NeedToUpdateRBOs, curves, surfaces and solids are
        /// rebuilt once and every flag is reset, so the next apply skips that rebuild. CreateAxiRBO
        /// runs for points, curves and surfaces on every call, but not for solids.
        /// </summary>
        public bool ApplyChanges()
        {
            foreach (var vm in viewModels)
                vm.ApplyChanges();

            if (viewModels.Any(vm => vm.NeedToUpdateRBOs))
            {
                foreach (var curve in DataCenter.Instance.GmCurves)
                    curve.CreateRBO(true);

                foreach (var surface in DataCenter.Instance.GmSurfaces)
                    surface.CreateRBO(true);

                foreach (var solid in DataCenter.Instance.GmSolids)
                    solid.CreateRBO(true);

                for (int i = 0; i < viewModels.Length; i++)
                    viewModels[i].NeedToUpdateRBOs = false;
            }

            foreach (var item in DataCenter.Instance.GmPoints)
                item.CreateAxiRBO(true);

            foreach (var item in DataCenter.Instance.GmCurves)
                item.CreateAxiRBO(true);

            foreach (var item in DataCenter.Instance.GmSurfaces)
                item.CreateAxiRBO(true);

            PreProject.Instance.NeedToSave = true;
            PreWindowManager.Instance.UpdateModelViewToolbars();
            PreWindowManager.Instance.UpdateSnapSettings();
            PreWindowManager.Instance.RedrawAllViewports(false, true);
            return true;
        }

        /// <summary>
        /// Because of &amp;&amp;, once the result is false the remaining children's ValidateAll is
        /// not called. The result is true only if the base and every child pass.
        /// </summary>
        public override bool ValidateAll()
        {
            var dataErrorResult = base.ValidateAll();

            foreach (var vm in viewModels)
                dataErrorResult = dataErrorResult && vm.ValidateAll();

            return dataErrorResult;
        }

        /// <summary>
        /// Built fresh on each read: the base errors come first, then each child's errors in array
        /// order.
        /// </summary>
        public override IEnumerable<string> Errors
        {
            get
            {
                var errors = new List<string>();
                errors.AddRange(base.Errors);
                foreach (var vm in viewModels)
                    errors.AddRange(vm.Errors);

                return errors;
            }
        }

        public override IEnumerable<string> Warnings
        {
            get
            {
                var warnings = new List<string>();
                warnings.AddRange(base.Warnings);
                foreach (var vm in viewModels)
                    warnings.AddRange(vm.Warnings);

                return warnings;
            }
        }

        /// <summary>
        /// Each read rebuilds the full list through the getters above and is true for one or more
        /// entries.
        /// </summary>
        public override bool HasTrueErrors { get { return Errors.Count() > 0; } }

        public override bool HasWarnings { get { return Warnings.Count() > 0; } }

        #endregion
    }
}
