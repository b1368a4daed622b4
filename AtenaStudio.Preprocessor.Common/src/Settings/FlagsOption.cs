using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Reflection;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Globalization;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Setting backed by a flags enum. It keeps the combined bits in _intValue and one bool per
    /// enum member in Selected. Index i in Selected matches the i-th member returned by
    /// Enum.GetValues.
    /// </summary>
    public sealed class FlagsOption<T> : SettingsOption<T> where T : struct, IConvertible, IComparable, IFormattable
    {
        private int _defaultIntValue = 0;
        private int _intValue = 0;

        public FlagsOption(T defaultValue, string itemLabel, string itemHelp)
            : base(defaultValue, itemLabel, itemHelp)
        {
            // The default is converted to an int bit mask once, so IsDefault and SetDefault
            // compare and restore plain integers.
            _defaultIntValue = defaultValue.ToInt32(CultureInfo.InvariantCulture);
            _intValue = _defaultIntValue;
                        
            Initialize();
            // The handler is attached only after InitializeSelected, so filling the list does not
            // rebuild _intValue.
            Selected.ListChanged += new ListChangedEventHandler(Selected_ListChanged);
        }

        /// <summary>
        /// Rebuilds the mask from the check boxes. For example, members 1, 2 and 4 with the first
        /// and third checked give 1 | 4 = 5.
        /// </summary>
        void Selected_ListChanged(object sender, ListChangedEventArgs e)
        {
            _intValue = 0;

            Array values = Enum.GetValues(typeof(T));
            int i = 0;

            foreach (var item in values)
            {
                if (Selected[i])
                {
                    _intValue |= (int) item;
                }
                i++;
            }
        }

        public int IntValue
        {
            get
            {
                return _intValue;
            }
            set
            {
                // Assigning the current mask again does nothing, which avoids rewriting every
                // entry in Selected.
                if (_intValue != value)
                {
                    _intValue = value;
                    updateSelected();
                }
            }
        }

        private void updateSelected()
        {
            // The handler is detached while the list is updated, so writing each entry does not
            // rebuild _intValue halfway through. Removing it with a new delegate works because
            // delegates with the same target and method compare equal.
            Selected.ListChanged -= new ListChangedEventHandler(Selected_ListChanged);

            Array values = Enum.GetValues(typeof(T));
            int i = 0;

            foreach (var item in values)
	        {
                // A member is checked when any of its bits is set in the mask. A zero-valued
                // member is therefore never checked.
                if ((_intValue & (int)item) != 0)
                {
                    Selected[i] = true;
                }
                else
                {
                    Selected[i] = false;
                }
                i++;
            }

            Selected.ListChanged += new ListChangedEventHandler(Selected_ListChanged);
        }

        public List<string> ItemLabels { get; set; }

        public BindingList<bool> Selected { get; set; } = null;

        public override T Value
        {
            get
            {
                return (T)Enum.ToObject(typeof(T), _intValue);
            }
        }
        
        public override bool IsDefault
        {
            get { return _intValue == _defaultIntValue; }
        }

        public override void SetDefault()
        {
            // The mask is restored before the base reset runs, so Selected already shows the
            // default bits by then.
            IntValue = _defaultIntValue;

            base.SetDefault();
        }
        private void Initialize()
        {
            InitializeItemNames();
            InitializeSelected();
        }

        private void InitializeItemNames()
        {
            ItemLabels = new List<string>();
            var values = Enum.GetValues(typeof(T));

            foreach (var item in values)
            {
                var name = item.ToString();
                // A non-empty DisplayAttribute Name replaces the member name as the label.
                // Otherwise the member name is used.
                var display = item.GetType().GetField(name).GetCustomAttributes(false).OfType<DisplayAttribute>().FirstOrDefault();
                if (display != null && !string.IsNullOrEmpty(display.Name))
                {
                    name = display.Name;
                }
                ItemLabels.Add(name);

            }
        }

        private void InitializeSelected()
        {
            Selected = new BindingList<bool>();

            var names = Enum.GetNames(typeof(T));

            foreach (var item in names)
            {
                // A member is checked at start when any of its bits is set in the default mask.
                if (((int)Enum.Parse(typeof(T), item) & _defaultIntValue) != 0)
                {
                    Selected.Add(true);
                }
                else
                {
                    Selected.Add(false);
                }
            }
        }
    }
}
