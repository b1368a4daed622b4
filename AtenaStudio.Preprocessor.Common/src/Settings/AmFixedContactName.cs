/*
 * Holds one editable record (a name, a nearest-node flag, three numeric values and a unit string)
 * whose properties are validated one by one as they change. Setters route through SetProperty.
 * Both constructors attach OnPropertyChanged, which hands the changed property's name to Validate.
 * The rules checked are the ones SetRules adds, the same set used by AmFixed1d2dContactName.
 */
using System.ComponentModel;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;

namespace AtenaStudio.Preprocessor.Settings
{
    public class AmFixedContactName : ValidatedObject
    {
        #region Private Fields
        private string _name;
        private bool _onlyNearestNode;
        private double _distance;
        private double _radius;
        private double _outsideElement;
        private string _fixedContactUnit;
        #endregion Private Fields

        #region Constructor
        /// <summary>
        /// Fields are assigned before the handler is attached, so construction does not validate
        /// through the handler. OnlyNearestNode is not passed in and keeps its default of false.
        /// </summary>
        public AmFixedContactName(string name, double distance, double radius, double outsideElement, string unit)
        {
            _name = name;
            _distance = distance;
            _radius = radius;
            _outsideElement = outsideElement;
            _fixedContactUnit = unit;

            PropertyChanged += OnPropertyChanged;
            SetRules();
            SetLabels();
        }

        /// <summary>
        /// Copies all six values, including OnlyNearestNode, from the source's getters. The copy
        /// gets its own handler, rules and labels, so later edits on it are validated by the copy
        /// itself.
        /// </summary>
        public AmFixedContactName(AmFixedContactName contact)
        {
            _name = contact.Name;
            _onlyNearestNode = contact.OnlyNearestNode;
            _distance = contact.Distance;
            _radius = contact.Radius;
            _outsideElement = contact.OutsideElement;
            _fixedContactUnit = contact.FixedContactUnit;

            PropertyChanged += OnPropertyChanged;
            SetRules();
            SetLabels();
        }
        #endregion Constructor

        #region Public Fields 
        #region Pubplic Properties
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool OnlyNearestNode
        {
            get => _onlyNearestNode;
            set => SetProperty(ref _onlyNearestNode, value);
        }

        public double Distance
        {
            get => _distance;
            set => SetProperty(ref _distance, value);
        }

        public double Radius
        {
            get => _radius;
            set => SetProperty(ref _radius, value);
        }

        public double OutsideElement
        {
            get => _outsideElement;
            set => SetProperty(ref _outsideElement, value);
        }
        public string FixedContactUnit
        {
            get => _fixedContactUnit;
            set => SetProperty(ref _fixedContactUnit, value);
        }
        /// <summary>
        /// Uses the project-wide ProjectSettings.Instance.AmFixedContactsUnit rather than this
        /// record's FixedContactUnit, so all records share one conversion unit.
        /// </summary>
        public double ConvertedDistance
        {
            get
            {
                return UnitsConverter.ConvertToUserUnits(ProjectSettings.Instance.AmFixedContactsUnit, Distance);
            }
        }

        /// <summary>
        /// Four significant digits in .NET general format, e.g. 1234.567 is shown as 1235.
        /// </summary>
        public string StringFormat
        {
            get { return "G4"; }
        }
        #endregion Pubplic Properties
        #endregion Public Fields

        #region Protected Methods
        /// <summary>
        /// Base rules first, then the shared fixed-contact data-grid rules.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(ProjectSettingsConstants.DataGridFixedContactsRules
                );
        }
        protected override void SetLabels()
        {
            base.SetLabels();
        }
        #region Events
        /// <summary>
        /// Ignores HasErrors notifications, so a change in error state that validation may raise
        /// doesn't trigger validation again.
        /// </summary>
        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(HasErrors))
                return;

            Validate(e.PropertyName);
        }
        #endregion Events
        #endregion Protected Methods
    }
}
