/*
 * Edits five modelling tolerances for either user preferences or project settings, with the choice
 * made through the isUserPreferences flag passed to the base class. Values are copied from the
 * settings object into local fields at construction and written back only in ApplyChanges, which
 * captures the old values first and then writes a script for the changed ones. For project
 * settings, applying also copies the coordinate tolerance into the T3d user-defined epsilon when
 * that option is not enabled, and records whether RBOs need updating. Unit labels are computed on
 * each read and re-notified when the units base system changes.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class ModellingTolerancesUSViewModel : SharedSettingsAbstractViewModel
    {
        private double _zeroTolerance;
        private double _angleTolerance;
        private double _planarityTolerance;
        private double _coordinateTolerance;
        private double _roundingErrorTolerance;

        #region Constructor

        public ModellingTolerancesUSViewModel(bool isUserPreferences) : base(isUserPreferences)
        {
            setupProperties();

            // A static event, unsubscribed in Dispose.
            SharedSettingsObject.UnitsBaseSystemChanged += unitsBaseSystemChanged;
        }

        #endregion Constructor

        #region Properties

        public double ZeroTolerance
        {
            get => _zeroTolerance;
            set => SetProperty(ref _zeroTolerance, value, nameof(ZeroTolerance));
        }

        /// <summary>
        /// The unit is read from user preferences or from project settings to match the object
        /// being edited, and is wrapped in square brackets.
        /// </summary>
        public string AngleToleranceUnit
        {
            get => IsUserPreferences ?
                $"[{Common.UnitsConverter.GetDefaultUnitsFor("ANGLE", UserPreferences.Instance.UnitsBaseSystem)}]" :
                $"[{Common.UnitsConverter.GetDefaultUnitsFor("ANGLE", ProjectSettings.Instance.UnitsBaseSystem)}]";
        }

        public double AngleTolerance
        {
            get => _angleTolerance;
            set => SetProperty(ref _angleTolerance, value, nameof(AngleTolerance));
        }

        public double PlanarityTolerance
        {
            get => _planarityTolerance;
            set => SetProperty(ref _planarityTolerance, value, nameof(PlanarityTolerance));
        }

        public string LengthToleranceUnit
        {
            get => IsUserPreferences ?
                $"[{Common.UnitsConverter.GetDefaultUnitsFor("LENGTH", UserPreferences.Instance.UnitsBaseSystem)}]" :
                $"[{Common.UnitsConverter.GetDefaultUnitsFor("LENGTH", ProjectSettings.Instance.UnitsBaseSystem)}]";
        }

        public double CoordinateTolerance
        {
            get => _coordinateTolerance;
            set => SetProperty(ref _coordinateTolerance, value, nameof(CoordinateTolerance));
        }

        public double RoundingErrorTolerance
        {
            get => _roundingErrorTolerance;
            set => SetProperty(ref _roundingErrorTolerance, value, nameof(RoundingErrorTolerance));
        }

        #endregion Properties

        #region Public methods

        public override void ApplyChanges()
        {
            var propertyNames = new string[]
            {
                nameof(ZeroTolerance), nameof(PlanarityTolerance),
                nameof(CoordinateTolerance), nameof(AngleTolerance),
                nameof(RoundingErrorTolerance),
            };

            // Old values must be captured before the settings object is written below, so that
            // writeScriptForChangedValues can compare them with the new values.
            saveValues(propertyNames, out object[] oldValues);

            if (_settingsObject is ProjectSettings)
            {
                // The epsilon is overwritten only while the user-defined epsilon option is not
                // enabled. The T3d options view model is notified only when both the window
                // manager and that view model exist.
                if (!Data.T3d.T3dGlobalOptions.Instance.UserDefinedEpsilon.IsEnabled)
                {
                    Data.T3d.T3dGlobalOptions.Instance.UserDefinedEpsilon.Value = CoordinateTolerance;
                    if (UserInterface.PreWindowManager.Instance != null && UserInterface.PreWindowManager.Instance.T3dGlobalOptionsVM != null)
                        UserInterface.PreWindowManager.Instance.T3dGlobalOptionsVM.RaisePropertyChanged(() => UserInterface.PreWindowManager.Instance.T3dGlobalOptionsVM.UserDefinedEpsilon);
                }

                // These comparisons must run before the assignments below, or they would always be
                // false. Only planarity, coordinate and angle tolerances count; zero and
                // rounding-error tolerances never set the flag. The doubles are compared exactly.
                NeedToUpdateRBOs = _settingsObject.PlanarityTolerance != PlanarityTolerance ||
                                   _settingsObject.CoordinateTolerance != CoordinateTolerance ||
                                   _settingsObject.AngleTolerance != AngleTolerance;
            }

            _settingsObject.ZeroTolerance = ZeroTolerance;
            _settingsObject.PlanarityTolerance = PlanarityTolerance;
            _settingsObject.CoordinateTolerance = CoordinateTolerance;
            _settingsObject.AngleTolerance = AngleTolerance;
            _settingsObject.RoundingErrorTolerance = RoundingErrorTolerance;

            writeScriptForChangedValues(propertyNames, oldValues);
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Reloads only the two length-based values from the settings object, which discards any
        /// unapplied edits to them. The angle value keeps its local value, and only its unit label
        /// is refreshed.
        /// </summary>
        private void unitsBaseSystemChanged(object sender, EventArgs e)
        {
            CoordinateTolerance = _settingsObject.CoordinateTolerance;
            PlanarityTolerance = _settingsObject.PlanarityTolerance;
            RaisePropertyChanged(() => AngleToleranceUnit);
            RaisePropertyChanged(() => LengthToleranceUnit);
        }

        /// <summary>
        /// Called from the constructor. Each assignment goes through SetProperty, so a value that
        /// differs from the field's default raises a change notification.
        /// </summary>
        protected override void setupProperties()
        {
            ZeroTolerance = _settingsObject.ZeroTolerance;
            AngleTolerance = _settingsObject.AngleTolerance;
            PlanarityTolerance = _settingsObject.PlanarityTolerance;
            CoordinateTolerance = _settingsObject.CoordinateTolerance;
            RoundingErrorTolerance = _settingsObject.RoundingErrorTolerance;
        }

        protected override void Dispose(bool disposing)
        {
            SharedSettingsObject.UnitsBaseSystemChanged -= unitsBaseSystemChanged;

            base.Dispose(disposing);
        }

        #endregion Private methods


    }
}
