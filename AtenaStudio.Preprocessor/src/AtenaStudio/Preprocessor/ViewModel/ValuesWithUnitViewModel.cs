/*
 * Backs a combo box that shows one numeric value converted into every unit available for its
 * physical quantity, one entry per unit. Value is taken to be in the quantity's default unit.
 * Setting Value, Unit or Quantity rebuilds AvailableValuesWithUnit through
 * UpdateAvailableValuesWithUnit, which also reselects the entry matching Unit. Picking an entry
 * through ValueWithUnit writes its unit back to both this view model and the owning combo box.
 * Quantity, available units and default unit come from UnitsConverter and are cached in fields.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class ValuesWithUnitViewModel : ObservableObject
    {
        #region Private fields

        private ValuesWithUnitComboBox _parentComboBox;
        private string _defaultUnit;
        private double _value;
        private string[] _availableUnits;
        private string _quantity;
        private string _unit;
        private ValueWithUnit _valueWithUnit;

        #endregion

        #region Constructor

        public ValuesWithUnitViewModel(ValuesWithUnitComboBox comboBox)
        {
            _parentComboBox = comboBox;

            // _unit has not been assigned yet, so this passes null. If no quantity comes back, the
            // Value and Unit setters repeat the lookup later.
            _quantity = UnitsConverter.GetQuantityFor(Unit);
            _availableUnits = UnitsConverter.GetAvailableUnitsForQuantity(_quantity);
            _defaultUnit = UnitsConverter.GetDefaultUnitsFor(_quantity);

            UpdateAvailableValuesWithUnit();
        }

        #endregion

        #region Public properties

        public double Value
        {
            get { return _value; }
            set
            {
                // Exact double comparison, so any change, however small, rebuilds the list.
                if (_value != value)
                {
                    _value = value;

                    // Resolves the quantity here when the constructor could not determine it.
                    if(_quantity == null)
                    {
                        _quantity = UnitsConverter.GetQuantityFor(Unit);
                        _availableUnits = UnitsConverter.GetAvailableUnitsForQuantity(_quantity);
                        _defaultUnit = UnitsConverter.GetDefaultUnitsFor(_quantity);
                    }

                    UpdateAvailableValuesWithUnit();
                    RaisePropertyChanged();
                }
            }
        }

        public string Unit
        {
            get { return _unit; }
            set
            {
                if (_unit != value)
                {
                    _unit = value;

                    // The first known Unit goes through the Quantity setter, which refreshes the
                    // unit list and rebuilds. Later unit changes keep the quantity and only
                    // rebuild to reselect the entry.
                    if (Quantity == null)
                        Quantity = UnitsConverter.GetQuantityFor(Unit);
                    else
                        UpdateAvailableValuesWithUnit();

                    RaisePropertyChanged();
                }
            }
        }

        public string Quantity
        {
            get { return _quantity; }
            set
            {
                if (_quantity != value)
                {
                    _quantity = value;

                    _availableUnits = UnitsConverter.GetAvailableUnitsForQuantity(_quantity);
                    _defaultUnit = UnitsConverter.GetDefaultUnitsFor(_quantity);

                    UpdateAvailableValuesWithUnit();
                    RaisePropertyChanged();
                }
            }
        }

        public ObservableCollection<ValueWithUnit> AvailableValuesWithUnit { get; private set; }

        public ValueWithUnit ValueWithUnit
        {
            get
            {
                return _valueWithUnit;
            }
            set
            {
                if (_valueWithUnit != value)
                {
                    _valueWithUnit = value;

                    // A null selection leaves Unit untouched. Setting Unit can trigger a rebuild
                    // that reassigns _valueWithUnit to the matching entry of the new list.
                    if (value != null)
                    {
                        Unit = value.Unit;
                        _parentComboBox.Unit = value.Unit;
                    }

                    RaisePropertyChanged();
                }
            }
        }

        #endregion
        
        #region Private methods

        private void UpdateAvailableValuesWithUnit()
        {
            // Nothing is built until a quantity with at least one unit is known. Any earlier list
            // stays as it was.
            if (string.IsNullOrEmpty(_quantity) ||
                _availableUnits == null || _availableUnits.Length == 0)
                return;

            if (AvailableValuesWithUnit == null)
                AvailableValuesWithUnit = new ObservableCollection<ValueWithUnit>();

            // Tracks whether every conversion gave the same number. For example, converted values
            // 0, 0, 0 leave it true, so each entry's number is Collapsed and only the units show.
            bool equalUnitValues = true;
            double equalValue = 0;
            AvailableValuesWithUnit.Clear();
            for (int i = 0; i < _availableUnits.Length; i++)
            {
                // Value is converted from the default unit to each available unit in turn.
                double unitValue = UnitsConverter.Convert(_quantity, _defaultUnit, _availableUnits[i], Value, null);
                string unitUnit = _availableUnits[i];

                if (i > 0)
                {
                    // Comparing each value only with the previous one is enough to tell whether
                    // all are exactly equal.
                    if (equalValue != unitValue)
                        equalUnitValues = false;
                }

                equalValue = unitValue;

                AvailableValuesWithUnit.Add(new ValueWithUnit(unitValue, unitUnit));
            }

            // The widest unit label in pixels, truncated to int, is applied to every entry so all
            // reserve the same width.
            int maxUnitWidth = 0;
            foreach (var item in _availableUnits)
                maxUnitWidth = Math.Max(maxUnitWidth, (int)WpfHelper.MeasureString(item).Width);

            // The decimal count is the largest, over all entries, of the first significant decimal
            // index plus two, with a floor of 1.
            int maxDecimalsCount = 1;
            foreach (var item in AvailableValuesWithUnit)
                maxDecimalsCount = Math.Max(maxDecimalsCount, CcMathHelper.GetIndexOfFirstValidDecimal(item.Value) + 2);
            foreach (var item in AvailableValuesWithUnit)
            {
                item.MaxUnitWidth = maxUnitWidth;
                item.MaxDecimalsCount = maxDecimalsCount;
                item.ValueVisibility = equalUnitValues ? Visibility.Collapsed : Visibility.Visible;
            }

            // Assigned to the field rather than the property, so reselecting does not push the
            // unit back into Unit or the combo box. It is null when no entry matches Unit.
            _valueWithUnit = AvailableValuesWithUnit.FirstOrDefault(v => v.Unit == Unit);

            // Raised by name because the field was set directly, and the list's contents were
            // replaced in place.
            RaisePropertyChanged("ValueWithUnit");
            RaisePropertyChanged("AvailableValuesWithUnit");
        }

        #endregion
    }
}
