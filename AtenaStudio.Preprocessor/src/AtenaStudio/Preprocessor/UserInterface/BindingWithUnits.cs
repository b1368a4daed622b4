/*
 * A markup extension that places a value binding, and an optional unit binding, inside a
 * MultiBinding. The MultiBinding's converter shows the value in user units and converts typed text
 * back. ProvideValue builds a new MultiBinding and a new InternalConverter each time it is used.
 * Convert remembers the last unit string it saw, and ConvertBack depends on that memory, so a
 * value must have been displayed before an edit can be converted back to default units. Without a
 * Unit binding, the value is passed through unchanged and edits are only parsed.
 */
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Primary XAML Binding to display value with specified property of units.
    /// </summary>
    public class BindingWithUnits : MarkupExtension
    {
        private readonly Binding binding = new Binding();

        /// <summary>
        /// The default is read from project settings when each instance is created.
        /// </summary>
        public string StringFormat { get; set; } = ProjectSettings.Instance.ViewValuesFormat;

        private Binding _unit;

        /// <summary>
        /// Initializes a new instance of the <see cref="BindingWithUnits"/> class.
        /// </summary>
        public BindingWithUnits()
        {
            // Only the inner value binding is set to report data errors from its source; the
            // MultiBinding built in ProvideValue gets no such flags.
            binding.NotifyOnValidationError = true;
            binding.ValidatesOnNotifyDataErrors = true;
        }

        public BindingWithUnits(PropertyPath path) : this()
        {
            Path = path;
        }

        public PropertyPath Path
        {
            get
            {
                return binding.Path;
            }
            set
            {
                binding.Path = value;
            }
        }

        public Binding Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                _unit = value;
            }
        }

        private class InternalConverter : IMultiValueConverter
        {
            private readonly BindingWithUnits binding;
            private IValueConverter lastConverter = null;
            /// <summary>
            /// Holds the unit string from the last Convert call, which ConvertBack uses to turn an
            /// edit back into default units; it stays null until Convert receives a string unit.
            /// </summary>
            private object lastConverterParameter = null;

            public InternalConverter(BindingWithUnits binding)
            {
                this.binding = binding;
            }

            // Called by the source to convert
            public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
            {
                lastConverter = new ValueWithUnitConverter();

                // values[1] exists only when a Unit binding was added, and a non-string unit falls
                // through so the raw value is shown. In the string case values[0] must be a
                // double, or the cast throws.
                if (values.Length > 1 && values[1] is string)
                {
                    lastConverterParameter = values[1];
                    double bindingUnit = UnitsConverter.ConvertToUserUnits(values[1].ToString(), (double)values[0], null);

                    return bindingUnit;
                }
                else
                {
                    return values[0];
                }
            }

            // Called by the source to convert back
            public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
            {
                // Commas are replaced with dots before parsing with the invariant culture, so
                // "1,5" and "1.5" both give 1.5. Text that cannot be parsed returns null.
                if (double.TryParse(value.ToString().Replace(",", "."), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double convertedValue ))
                {
                    if (lastConverterParameter != null)
                    {
                        double valueInDefaultUnit = UnitsConverter.ConvertToDefaultUnits(lastConverterParameter.ToString(), convertedValue, null);

                        // Binding.DoNothing in the second slot leaves the unit source untouched,
                        // so only the value binding is written back.
                        return new object[] { valueInDefaultUnit, Binding.DoNothing };
                    }
                    else
                    {
                        return new object[] { convertedValue, Binding.DoNothing };
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var mb = new MultiBinding();


            // The source is updated when the control loses focus, not on every keystroke.
            mb.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            mb.ConverterCulture = binding.ConverterCulture;
            mb.Converter = new BindingWithUnits.InternalConverter(this);
            mb.ConverterParameter = Unit;
            mb.StringFormat = StringFormat;
            mb.Bindings.Add(binding);

            // Without a Unit, the MultiBinding has one child, so Convert receives a single value
            // and returns it unchanged.
            if (Unit != null)
            {
                mb.Bindings.Add(Unit);
            }

            // With no service provider, as when this is called from code, the MultiBinding itself
            // is returned for the caller to apply; otherwise it produces the value for the XAML
            // target.
            if (serviceProvider != null)
            {
                return mb.ProvideValue(serviceProvider);
            }
            else
            {
                return mb;
            }
        }
    }
}
