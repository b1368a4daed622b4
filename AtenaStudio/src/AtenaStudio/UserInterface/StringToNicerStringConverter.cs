/*
 * Provides WPF value converters that turn bound values into display values and, for some, back
 * again. Each converter is reached through its static Instance field and holds no other state, so
 * one shared instance can serve many bindings. They reformat identifier text, double underscores,
 * map modules to icons and element groups to labels, format doubles, map booleans to visibility,
 * scale fractions to percentages, AND several booleans, and copy GDI+ bitmaps into frozen images.
 * Converters whose ConvertBack throws NotImplementedException suit only one-way bindings, while
 * DecimalConverter's ConvertBack holds back half-typed numbers.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Globalization;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Turns words split by underscores, spaces or tabs into words joined by single spaces in title
    /// case, with one- and two-letter words cased by their position.
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class StringToNicerStringConverter : IValueConverter
    {
        public static readonly StringToNicerStringConverter Instance = new StringToNicerStringConverter();

        private StringToNicerStringConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value, null included, or a non-string target type gives null here,
            // whereas the string overload turns null into an empty string.
            if (!(value is string)) return null;
            if (targetType != typeof(string)) return null;

            return Convert((string)value);
        }

        /// <summary>
        /// Worked example: "MAX_load  of_BEAM" splits into MAX, load, of, BEAM, since empty pieces
        /// from doubled separators are dropped, and becomes "Max Load of Beam"; "x_value_id"
        /// becomes "X Value ID". Text made only of separators gives an empty string.
        /// </summary>
        public string Convert(string value)
        {
            if (value == null) return string.Empty;
            string[] words = value.Split(new[] { '_', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            System.Text.StringBuilder nicerString = new System.Text.StringBuilder();
            for (int i = 0; i < words.Length; i++)
            {
                string word = words[i];
                // Lowercasing first matters because TextInfo.ToTitleCase leaves all-uppercase
                // words unchanged; both steps use the current culture, so output can vary with the
                // user's culture.
                if (word.Length > 2) nicerString.Append(CultureInfo.CurrentCulture.TextInfo.ToTitleCase(word.ToLower()));
                else
                {
                    // A lone short word is both first and last, so "id" by itself becomes "ID".
                    if (i == 0 || i == words.Length - 1) word = word.ToUpper();

                    else word = word.ToLower();
                    nicerString.Append(word);
                }
                // Spaces go only between words, so there is no leading or trailing space.
                if (i < words.Length - 1) nicerString.Append(' ');
            }
            return nicerString.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Uppercases the first character and each one after whitespace, lowercasing the rest and
        /// keeping whitespace as is: "hELLO  wORLD" becomes "Hello  World", and "a_b" becomes "A_b"
        /// because underscores are not word breaks here. Null throws ArgumentNullException; empty
        /// text is returned unchanged.
        /// </summary>
        public static string CapitalizeWords(string value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            if (value.Length == 0)
                return value;
            StringBuilder builder = new StringBuilder(value);
            builder[0] = char.ToUpper(builder[0]);
            for (int i = 1; i < builder.Length; i++)
            {
                if (char.IsWhiteSpace(builder[i - 1]))
                    builder[i] = char.ToUpper(builder[i]);
                else
                    builder[i] = char.ToLower(builder[i]);
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// In WPF content such as a Label, one underscore marks an access key and two show a literal
    /// underscore.
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class DoubleUnderscoresInStringConverter : IValueConverter
    {
        public static readonly DoubleUnderscoresInStringConverter Instance = new DoubleUnderscoresInStringConverter();

        private DoubleUnderscoresInStringConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string)) return null;

            return AddUnderscoresTo((string)value);
        }

        /// <summary>
        /// Example: "A_B__C" becomes "A__B__C", and "_A_B_" becomes "A__B" because edge underscores
        /// are dropped. With fewer than two words the input is returned unchanged, so "_A" stays
        /// "_A". str must not be null; Convert checks this first.
        /// </summary>
        public static string AddUnderscoresTo(string str)
        {
            string[] words = str.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length <= 1) return str;
            System.Text.StringBuilder newString = new System.Text.StringBuilder(words[0]);
            for (int i = 1; i < words.Length; i++)
            {
                newString.Append("__");
                newString.Append(words[i]);
            }

            return newString.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Same algorithm as StringToNicerStringConverter.CapitalizeWords.
        /// </summary>
        public static string CapitalizeWords(string value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            if (value.Length == 0)
                return value;
            StringBuilder builder = new StringBuilder(value);
            builder[0] = char.ToUpper(builder[0]);
            for (int i = 1; i < builder.Length; i++)
            {
                if (char.IsWhiteSpace(builder[i - 1]))
                    builder[i] = char.ToUpper(builder[i]);
                else
                    builder[i] = char.ToLower(builder[i]);
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// Labels a group as Type, ID in parentheses, then the material name if set: Type Beam, ID 3,
    /// material Steel gives "Beam (3) Steel", or "Beam (3)" without material. Anything that is not
    /// an element group, null included, gives null.
    /// </summary>
    [ValueConversion(typeof(RennoVex.ElementGroup), typeof(string))]
    public class ElementGroupToStringConverter : IValueConverter
    {
        public static readonly ElementGroupToStringConverter Instance = new ElementGroupToStringConverter();

        private ElementGroupToStringConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RennoVex.ElementGroup group = value as RennoVex.ElementGroup;
            if (group == null) return null;
            string result = group.Type + " (" + group.ID + ")";
            if (!string.IsNullOrEmpty(group.MaterialName)) result += " " + group.MaterialName;
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(ObjectModel.AtenaModule), typeof(System.Windows.Media.ImageSource))]
    public class AtenaModuleToImageSourceConverter : IValueConverter
    {
        public static readonly AtenaModuleToImageSourceConverter Instance = new AtenaModuleToImageSourceConverter();

        private AtenaModuleToImageSourceConverter() { }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing throws NullReferenceException on null and InvalidCastException on another
            // type; enum values other than the four listed give null. Each call loads a new
            // BitmapImage from the application's resources.
            switch ((ObjectModel.AtenaModule)value)
            {
                case ObjectModel.AtenaModule.Statics:
                    return new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/AtenaStudio.ico", UriKind.Absolute));
                case ObjectModel.AtenaModule.Dynamics:
                    return new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/AtenaStudioD.ico", UriKind.Absolute));
                case ObjectModel.AtenaModule.Transport:
                    return new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/AtenaStudioT.ico", UriKind.Absolute));
                case ObjectModel.AtenaModule.Creep:
                    return new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/AtenaStudioC.ico", UriKind.Absolute));
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Same four icons, wrapped in a 16 by 16 Image element instead of returned as an image source.
    /// </summary>
    [ValueConversion(typeof(ObjectModel.AtenaModule), typeof(System.Windows.Controls.Image))]
    public class AtenaModuleToSmallImageConverter : IValueConverter
    {
        public static readonly AtenaModuleToSmallImageConverter Instance = new AtenaModuleToSmallImageConverter();

        private AtenaModuleToSmallImageConverter() { }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ObjectModel.AtenaModule mod = (ObjectModel.AtenaModule)value;
            System.Windows.Media.ImageSource imgSrc = null;
            switch (mod)
            {
                case ObjectModel.AtenaModule.Statics:
                    imgSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/AtenaStudio.ico", UriKind.Absolute));
                    break;
                case ObjectModel.AtenaModule.Dynamics:
                    imgSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/AtenaStudioD.ico", UriKind.Absolute));
                    break;
                case ObjectModel.AtenaModule.Transport:
                    imgSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/AtenaStudioT.ico", UriKind.Absolute));
                    break;
                case ObjectModel.AtenaModule.Creep:
                    imgSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/AtenaStudioC.ico", UriKind.Absolute));
                    break;
            }
            if (imgSrc == null) return null;
            // A new Image per call is needed because a WPF element can have only one logical
            // parent.
            return new System.Windows.Controls.Image()
            {
                Source = imgSrc,
                Width = 16,
                Height = 16
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(double), typeof(string))]
    public class DoubleToNiceStringConverter : IValueConverter
    {
        public static readonly DoubleToNiceStringConverter Instance = new DoubleToNiceStringConverter();

        private DoubleToNiceStringConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            double dValue = (double)value;
            // Whole numbers below 10 in magnitude get two decimals: 3 gives "3.00", -7 gives
            // "-7.00". Others use four significant digits: 12 gives "12", 3.14159 gives "3.142",
            // 123456 gives "1.235E+05". Invariant culture keeps a point as decimal mark; a boxed
            // non-double throws at the cast.
            if (dValue % 1 == 0 && Math.Abs(dValue) < 10)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0:0.00}", dValue);
            }

            return string.Format(CultureInfo.InvariantCulture, "{0:G4}", dValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            // NumberStyles.Any accepts signs, parentheses, exponents and thousands commas, so
            // "1,234" parses as 1234; unparseable text gives null.
            if (double.TryParse(value.ToString(), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
            {
                return result;
            }

            return null;
        }
    }

    /// <summary>
    /// "c" or any other parameter shows on true and collapses on false, "h" hides instead, and "ic"
    /// and "ih" invert these. A non-bool value, null included, counts as false. It has no private
    /// constructor, so further instances can be made.
    /// </summary>
    [ValueConversion(typeof(Boolean), typeof(System.Windows.Visibility))]
    public sealed class BoolToVisibilityConverter : IValueConverter
    {
        public static readonly BoolToVisibilityConverter Instance = new BoolToVisibilityConverter();

        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (parameter?.ToString() == "c")
            {
                return (value is bool && (bool)value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
            if (parameter?.ToString() == "ic")
            {
                return (value is bool && (bool)value) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
            if (parameter?.ToString() == "h")
            {
                return (value is bool && (bool)value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
            if (parameter?.ToString() == "ih")
            {
                return (value is bool && (bool)value) ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
            }

            return (value is bool && (bool)value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Gives true for Visible and false otherwise, inverted for parameters "ic" and "ih",
            // matching the Convert mapping.
            bool isVisible = ((value is System.Windows.Visibility) && ((System.Windows.Visibility)value)
                == System.Windows.Visibility.Visible);
            return (parameter?.ToString() == "ic" || parameter?.ToString() == "ih") ? !isVisible : isVisible;
        }
    }

    /// <summary>
    /// Scales a fraction to a percentage and back: 0.25 shows as 25, and 25 returns as 0.25. Both
    /// directions parse value.ToString() with the invariant culture; a null value throws there, and
    /// unparseable text throws NotImplementedException.
    /// </summary>
    public sealed class DecimalToProcentsConverter : IValueConverter
    {
        public static readonly DecimalToProcentsConverter Instance = new DecimalToProcentsConverter();

        private DecimalToProcentsConverter() { }

        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (double.TryParse(value.ToString(), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
            {
                return result * 100;
            }
            throw new NotImplementedException();
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (double.TryParse(value.ToString(), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
            {
                return result / 100;
            }
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// ANDs all values: [true, false, true] gives false, and an empty array gives true.
    /// </summary>
    public sealed class BooleanANDMultiConverter : IMultiValueConverter
    {
        public static readonly BooleanANDMultiConverter Instance = new BooleanANDMultiConverter();

        private BooleanANDMultiConverter() { }

        public object Convert(
           object[] values,
           Type targetType,
           object parameter,
           System.Globalization.CultureInfo culture)
        {
            bool result = true;
            foreach (object item in values)
            {
                // A non-bool item makes the cast throw, except after an earlier false, since &&
                // then skips the cast.
                result = result && (bool)item;
            }

            return result;
        }

        public object[] ConvertBack(
            object values,
            Type[] targetTypes,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Convert passes non-null values through; ConvertBack returns Binding.DoNothing, leaving the
    /// source unchanged, for blank or unfinished numeric text.
    /// </summary>
    public sealed class DecimalConverter : IValueConverter
    {
        public static readonly DecimalConverter Instance = new DecimalConverter();

        private DecimalConverter() { }

        public System.Object Convert(System.Object value, System.Type targetType,
                                     System.Object parameter,
                                     System.Globalization.CultureInfo culture)
        {
            if (value != null)
                return value;
            return Binding.DoNothing; //don't pass value to source
        }


        public System.Object ConvertBack(System.Object value, System.Type targetType,
                                         System.Object parameter,
                                         System.Globalization.CultureInfo culture)
        {
            string s = value as String;
            if (string.IsNullOrWhiteSpace(s))
            {
                return Binding.DoNothing;
            }
            if (!string.IsNullOrEmpty(s))
            {
                // Text with no digit, such as "-", is held back.
                if (!s.Any(c => Char.IsNumber(c)))
                    return Binding.DoNothing;
                // Input still being typed, such as "1." or "2e", is held back.
                if (s.EndsWith(".") || s.EndsWith("e") || s.EndsWith("E"))
                    return Binding.DoNothing;


                bool isInScientificNotation = s.Contains("e") || s.Contains("E");
                // Outside scientific notation, "1.50" or "2.0" is held back, while "1.5" passes.
                if (!isInScientificNotation && s.Contains(".") && s.EndsWith("0"))
                    return Binding.DoNothing;

                if (isInScientificNotation)
                {
                    // The exponent is the text after the first lowercase e, else after the first
                    // E. Exponents of only zeros and signs are held back: "2.5E+00" and "1e-" are,
                    // "1e5" passes.
                    int indexOfScientific = s.IndexOf("e");
                    if (indexOfScientific < 0)
                        indexOfScientific = s.IndexOf("E");
                    string s2 = s.Substring(indexOfScientific + 1, s.Length - indexOfScientific - 1);
                    if (string.IsNullOrEmpty(s2) || s2.All(c => c == '0' || c == '+' || c == '-'))
                        return Binding.DoNothing;
                }

                // Parsing uses the binding's culture, while the checks above look for a literal
                // point. On success the original string, not the parsed double, goes to the
                // source; digit text that fails to parse, like "1a", is held back.
                if (double.TryParse(s, NumberStyles.Any, culture, out double d))
                {
                    return s;
                }
            }
            return Binding.DoNothing; //don't pass value to source
        }
    }

    public sealed class OutputDomainTypeToBooleanConverter : IValueConverter
    {
        public static readonly OutputDomainTypeToBooleanConverter Instance = new OutputDomainTypeToBooleanConverter();

        private OutputDomainTypeToBooleanConverter() { }

        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // True when the bound value equals the parameter; both are unboxed, so null or another
            // type throws.
            return ((ViewModel.OutputDomainType)parameter == (ViewModel.OutputDomainType)value);
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Used for radio buttons: checking one writes back its own domain type; unchecking
            // writes nothing.
            return (value is bool && (bool)value) ? parameter : Binding.DoNothing;
        }
    }

    /// <summary>
    /// Shows a GDI+ bitmap (the animation's frame preview) in an Image: the bitmap is copied into a
    /// frozen bitmap image, so the source may change the bitmap afterwards.
    /// </summary>
    [ValueConversion(typeof(System.Drawing.Bitmap), typeof(System.Windows.Media.ImageSource))]
    public class BitmapToImageSourceConverter : IValueConverter
    {
        public static readonly BitmapToImageSourceConverter Instance = new BitmapToImageSourceConverter();

        private BitmapToImageSourceConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var bitmap = value as System.Drawing.Bitmap;
            if (bitmap == null) return null;
            var stream = new System.IO.MemoryStream();
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
            // Save leaves the stream at its end, so it is rewound before decoding.
            stream.Position = 0;
            var image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            // OnLoad reads all pixels during EndInit, so the image no longer needs the stream.
            image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            image.StreamSource = stream;
            image.EndInit();
            // Freezing makes the image read-only and usable from other threads.
            image.Freeze();
            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
