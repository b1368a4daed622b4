/*
 * Holds a distance value and its unit for general conditions, each setter raising a change
 * notification only when the value actually changes. The constructor calls setupProperties, and
 * both it and ApplyChanges have empty bodies, so these values are neither loaded from nor written
 * to the settings object.
 */
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class AmConditionsGeneralUSViewModel : SharedSettingsAbstractViewModel
    {
        #region Konstruktory
        public AmConditionsGeneralUSViewModel(bool isUserPreferences)
            : base(isUserPreferences)
        {
            setupProperties();
        }
        #endregion

        #region Properties Interface
        #region Private variables
        private double _distance;
        private string _distanceUnit;
        #endregion

        public double Distance
        {
            get
            {
                return _distance;
            }
            set
            {
                if (_distance != value)
                {
                    _distance = value;
                    RaisePropertyChanged(nameof(Distance), true);
                }
            }
        }

        public string DistanceUnit
        {
            get
            {
                return _distanceUnit;
            }
            set
            {
                if (_distanceUnit != value)
                {
                    _distanceUnit = value;
                    RaisePropertyChanged(nameof(DistanceUnit), true);
                }
            }
        }

        /// <summary>
        /// Formatovaci retezec pouzivany ve vlastnostech a ulozeny v property StringFormat.
        /// </summary>
        public string StringFormat
        {
            get
            {
                // "G4" is the .NET general format with at most four significant digits, so
                // 1234.5678 is shown as "1235".
                return @"G4";
            }
        }
        #endregion

        public override void ApplyChanges()
        {
        }

        protected override void setupProperties()
        {
        }
    }
}
