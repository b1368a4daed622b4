/*
 * Holds a named list of doubles together with its quantity, unit, two monotonicity flags and two
 * optional range rules. The property setters, apart from IsSelected, raise a change notification
 * only when the new value differs from the stored one. IsStandardValid and IsLimitValid test every
 * stored value with Validator.IsContained against their rule, and report true when that rule is
 * null. The copy constructor gives the new series its own list of values.
 */
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Base;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    public class AmFunctionSeries : ObservableObject
    {
        private string _name;
        /// <summary>
        /// Values returns this list itself, so callers can edit it freely, and such edits raise no
        /// change notification.
        /// </summary>
        private List<double> values;
        private bool _mustBeMonotone;
        /// <summary>
        /// This is only a stored flag: nothing in this class derives it from Values, so it holds
        /// whatever the caller last set.
        /// </summary>
        private bool _isMonotone;

        private string _quantity;
        private string _unit;
        private Rule _standardRangesRule;
        private Rule _limitRangesRule;

        /// <summary>
        /// A new series has an empty list, both monotone flags false, and no quantity, unit or
        /// rules, so both validity checks return true.
        /// </summary>
        public AmFunctionSeries(string name)
        {
            _name = name;
            values = new List<double>();
            _isMonotone = false;
            _mustBeMonotone = false;
            IsSelected = false;
        }

        public AmFunctionSeries(AmFunctionSeries series)
        {
            _name = series.Name;
            _quantity = series.Quantity;
            _unit = series.Unit;
            _isMonotone = series.IsMonotone;
            _mustBeMonotone = series.MustBeMonotone;
            _standardRangesRule = series.StandardRangesRule;
            _limitRangesRule = series.LimitRangesRule;
            IsSelected = series.IsSelected;

            values = series.Values.ToList();
        }

        #region Properties

        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        public List<double> Values
        {
            get => values;
        }

        public bool MustBeMonotone
        {
            get => _mustBeMonotone;
            set
            {
                if (_mustBeMonotone != value)
                {
                    _mustBeMonotone = value;
                    RaisePropertyChanged(() => MustBeMonotone);
                }
            }
        }

        public bool IsMonotone
        {
            get => _isMonotone;
            set
            {
                if (_isMonotone != value)
                {
                    _isMonotone = value;
                    RaisePropertyChanged(() => IsMonotone);
                }
            }
        }

        public string Quantity
        {
            get => _quantity;
            set
            {
                if (_quantity != value)
                {
                    _quantity = value;
                    RaisePropertyChanged(() => Quantity);
                }
            }
        }

        public string Unit
        {
            get => _unit;
            set
            {
                if (_unit != value)
                {
                    _unit = value;
                    RaisePropertyChanged(() => Unit);
                }
            }
        }

        public Rule StandardRangesRule
        {
            get => _standardRangesRule;
            set
            {
                if (_standardRangesRule != value)
                {
                    _standardRangesRule = value;
                    RaisePropertyChanged(() => StandardRangesRule);
                }
            }
        }

        public Rule LimitRangesRule
        {
            get => _limitRangesRule;
            set
            {
                if (_limitRangesRule != value)
                {
                    _limitRangesRule = value;
                    RaisePropertyChanged(() => LimitRangesRule);
                }
            }
        }

        /// <summary>
        /// The &amp;= does not short-circuit, so every value is tested, and an empty list gives
        /// true. Example: values 1, 5 and 9, with a rule that IsContained accepts for 1 and 5 but
        /// not for 9, give true, true and false, so the result is false.
        /// </summary>
        public bool IsStandardValid
        {
            get
            {
                if (StandardRangesRule == null) return true;

                bool isValid = true;
                foreach (var value in Values)
                    isValid &= Validator.IsContained(StandardRangesRule, value);

                return isValid;
            }
        }

        /// <summary>
        /// This is computed on each read, and changing Values or the rule raises no notification
        /// for this property.
        /// </summary>
        public bool IsLimitValid
        {
            get
            {
                if (LimitRangesRule == null) return true;

                bool isValid = true;
                foreach (var value in Values)
                    isValid &= Validator.IsContained(LimitRangesRule, value);

                return isValid;
            }
        }

        /// <summary>
        /// Unlike the other properties, setting it raises no change notification.
        /// </summary>
        public bool IsSelected { get; set; }

        #endregion
    }
}
