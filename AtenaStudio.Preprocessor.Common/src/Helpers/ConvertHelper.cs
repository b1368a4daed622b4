/*
 * Formats arrays of values into one separated display string, packs bool arrays into '0'/'1' masks
 * and back, unwraps IronPython lists into plain object or typed arrays, checks project-entity
 * casts and picks analysis-type icons. Both separated-string methods delegate to ToString, which
 * skips null or empty values and can cut the output at a length limit. The typed list conversion
 * first flattens through the object[] overload and then passes each element to
 * ParserHelper.TryParseArray, so element parse errors are reported by that parser. Failing
 * conversions report through RegularMessages with the caller's display type and return false with
 * a null or default result.
 */
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Messaging;
using System;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.Helpers
{
    public static class ConvertHelper
    {
        /// <summary>
        /// Return one string with all variables separated by ','
        /// </summary>
        public static string ToStringSeparatedByComma<T>(this T[] values, string[] names = null, bool[] isArrays = null, bool encaseByQuotesIfNotArray = true, int maxValuesLength = -1, string format = null) =>
            ToString(values, ',', names, isArrays, encaseByQuotesIfNotArray, maxValuesLength, format);


        /// <summary>
        /// Return one string with all variables separated by ';'
        /// </summary>
        public static string ToStringSeparatedBySemicolon<T>(T[] values,
            string[] names = null, bool[] isArrays = null, bool encaseByQuotesIfNotArray = true, int maxValuesLength = -1, string format = null) =>
            ToString(values, ';', names, isArrays, encaseByQuotesIfNotArray, maxValuesLength, format);


        /// <summary>
        /// Return one string with all variables separated by given symbol 
        /// </summary>
        /// <param name="values"> Values which should be convert to string</param>
        /// <param name="names"> Null or corrensponding name of values</param>
        /// <param name="isArrays"> Null for individual values, if true => "[value]" , if false => "value"</param>
        /// <param name="encaseByQuotesIfNotArray"> If true value is encased by quotes "value"</param>
        /// <param name="maxValuesLength"> Maximal length of string after convert, -1 = unlimited</param>
        public static string ToString<T>(T[] values, char separator,
            string[] names = null, bool[] isArrays = null, bool encaseByQuotesIfNotArray = true, int maxValuesLength = -1, string format = null)
        {
            var sb = new StringBuilder();
            // Names must pair one-to-one with values; a length mismatch gives an empty string
            // rather than a partial list.
            if (names != null && names.Length != values.Length) //if there is not same count of names
                return String.Empty;

            if (values is null || values.Length == 0)
                return String.Empty;

            // Running total of the formatted value lengths only; names, brackets, quotes and
            // separators do not count toward maxValuesLength.
            int lenght = 0;

            bool longerThanMaxValuesLength = false;
            // Example with values {1, 2.5, "a"}, separator ',' and defaults: the loop builds `1,
            // 2.5, "a", ` and the trim after the loop removes the trailing ", ", giving `1, 2.5,
            // "a"`.
            for (int i = 0; i < values.Length; i++)
            {
                // Null values and values whose text is empty are skipped entirely, with their name
                // and separator, so the output can hold fewer items than the array.
                if (values[i] is null) continue;
                var val = format != null ? values[i].ToInvariantString(format) : values[i].ToInvariantString();
                if (String.IsNullOrEmpty(val)) continue; 
                

                lenght += val.Length;
                // Example with values {"ab", "cd", "ef"} and maxValuesLength 5: the totals run 2,
                // 4, 6, so the third value breaks the loop before any of it is appended and the
                // result is `"ab", "cd",...`. A limit of 0 or below means no limit.
                if (maxValuesLength > 0 && lenght > maxValuesLength)
                {
                    longerThanMaxValuesLength = true;
                    break;
                }

                // With names {"x", "y"} and values {1, 2}, each item gets its name prefix and the
                // result is `x = 1, y = 2`.
                if (names != null)
                    sb.Append(names[i].ToString() + " = ");

                // Only int, float and double count as numbers and are never quoted; every other
                // type, such as long, decimal or bool, takes the string branch and is quoted
                // unless it is marked as an array or quoting is turned off.
                if (values[i] is int || values[i] is float || values[i] is double) //is number
                {
                    // isArrays, when given, is read at each value's index, so it needs at least as
                    // many entries as values.
                    if (isArrays != null && isArrays[i])
                        sb.Append("[" + val + "]");
                    else
                        sb.Append(val);
                }
                else //it is string
                {
                    if (isArrays != null && isArrays[i])
                        sb.Append("[" + val + "]");
                    else if (encaseByQuotesIfNotArray)
                        sb.Append("\"" + val + "\"");
                    else
                        sb.Append(val);
                }

                // A space separator is appended alone, and any other separator is followed by a
                // space, which is why the trim below removes one or two characters.
                if (separator == ' ')
                    sb.Append(separator);
                else
                    sb.Append(separator + " ");

            }

            //remove last separator
            if (sb.Length >= 2)
            {
                if (separator == ' ')
                    sb.Remove(sb.Length - 1, 1);
                else
                    sb.Remove(sb.Length - 2, 2);
            }


            // The marker is appended after trimming, so when the first kept value already exceeds
            // the limit the whole result is just the separator followed by "...".
            if (longerThanMaxValuesLength)
                sb.Append(separator + "...");


            return sb.ToString();
        }


        /// <summary>
        /// Create bit mask string, where 1 => true, 0 => false 
        /// </summary>
        public static string ToBitMask(params bool[] values)
        {
            // Example: (true, false, true) gives "101", and an empty argument list gives an empty
            // string.
            var result = String.Empty;

            foreach (var value in values)
                   if (value) result += "1";
                   else result += "0";

            return result;
        }

        /// <summary>
        /// Parse bit mask string, where '0' => false, other => true
        /// </summary>
        public static bool[] ToBoolArray(string bitMask)
        {
            // Null, empty or whitespace-only masks give null instead of an empty array.
            if (String.IsNullOrWhiteSpace(bitMask))
                return null;

            var result = new bool[bitMask.Length];
            // Only the character '0' maps to false; any other character, including letters or
            // spaces, maps to true, so "1x0" gives {true, true, false}.
            for (int i = 0; i < bitMask.Length; i++)
                result[i] = bitMask[i] == '0' ? false : true;

            return result;
        }



        /// <summary>
        /// Returns true if value is python list.
        /// </summary>
        public static bool IsIronPythonList(object value) =>
        value is IronPython.Runtime.PythonList;


        /// <summary>
        /// Converts value to a standard array. If value is of type IronPython.Runtime.PythonList
        /// it stores its members into the array, otherwise it
        /// puts into the array the value itself.
        /// </summary>
        /// <returns>True if conversion has ended successfully.</returns>
        public static bool TryIronPythonListToStandardArray(object value, out object[] result, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter)
        {
            // A PythonList is copied element by element into a new object[], and any other
            // non-null value becomes a one-element array, so callers can handle scalars and lists
            // the same way.
            if (value is IronPython.Runtime.PythonList)
            {
                var pythonValues = value as IronPython.Runtime.PythonList;
                result = pythonValues.ToArray();
                return true;
            }
            else if(value != null)
            {
                result = new object[1] { value };
                return true;
            }
            else
            {
                // Reached only for null input, so the message receives an empty string as the
                // value text.
                RegularMessages.ErrorCannotConvertToPythonArray(value != null ? value.ToString() : string.Empty, errorDisplay);
                result = null;
                return false;
            }
        }

        /// <summary>
        /// Typed version: flattens value through the object[] overload, then converts each element
        /// from its invariant text with ParserHelper.TryParseArray. If any element fails, the whole
        /// call returns false with a null result, even though the parser continues and reports
        /// every bad element. An empty Python list also fails here because TryParseArray rejects
        /// empty input.
        /// </summary>
        public static bool TryIronPythonListToStandardArray<T>(object value, out T[] result, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter)
        {
            // Null is rejected here without a message, unlike the object[] overload, which reports
            // it.
            if (value is null)
            {
                result = null;
                return false;
            }

            if(TryIronPythonListToStandardArray(value, out var arrayResult, errorDisplay))
            {
                var tResult = new T[arrayResult.Length];
                if(ParserHelper.TryParseArray(arrayResult, out tResult, -1, errorDisplay))
                {
                    result = tResult;
                    return true;
                }
            }
            result = null;
            return false;
        }

        /// <summary>
        /// Keeps only those elements of value that are themselves Python lists and drops scalars. A
        /// non-list value first becomes a one-item array, so it yields an empty list and still
        /// returns true; only null returns false.
        /// </summary>
        public static bool TryCompositeIronPythonListToSimpleLists(object value, out System.Collections.Generic.List<IronPython.Runtime.PythonList> result, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter)
        {
            if (value is null)
            {
                result = null;
                return false;
            }
            result = new System.Collections.Generic.List<IronPython.Runtime.PythonList>();
            TryIronPythonListToStandardArray(value, out var parsedArray, errorDisplay);
            foreach (var item in parsedArray)
            {
                if (item is IronPython.Runtime.PythonList)
                    result.Add(item as IronPython.Runtime.PythonList);
            }
            return true;
        }



        /// <summary>
        /// Cast ProjectEntity, show error message if cannot cast.
        /// </summary>
        public static bool TryCast<T, U>(T value, out U resultValue)
            where T : Interfaces.IProjectEntity
            where U : Interfaces.IProjectEntity
        {
            // The error text shows the display strings of the declared types T and U, not the
            // runtime type of value.
            if (!(value is U))
            {
                var message = AttributeHelper.GetClassDisplayString(typeof(T), false);
                var requiredType = AttributeHelper.GetClassDisplayString(typeof(U), false);
                RegularMessages.ErrorNotTypeOf(message, requiredType, MessageDisplayType.MLCenter);
                resultValue = default;
                return false;
            }

            // The cast goes through object because C# does not allow a direct conversion between
            // two unrelated generic type parameters.
            resultValue = (U)(object)value;
            return true;
        }

        /// <summary>
        /// Replace '^2' to '²', '^3' to '³', '^4' to '⁴'
        /// </summary>
        public static string ReplacePowerOfBySpecialChar(this string value) =>
            value.ToString()
            .Replace("^2", "²")
            .Replace("^3", "³")
            .Replace("^4", "⁴")
            .Replace("^-1", "⁻¹");
        /// <summary>
        /// Maps each of the four listed analysis types to a newly created image, loaded from an
        /// icon in this preprocessor assembly's resources through a pack URI; any other value gives
        /// null.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage AnalysisTypeToBitmapImage(AtenaStudio.Common.AnalysisType analysisType) =>
            analysisType switch
            {
                AtenaStudio.Common.AnalysisType.Static => new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/AtenaStudio.Preprocessor;component/Resources/AtenaPre.ico", UriKind.Absolute)),
                AtenaStudio.Common.AnalysisType.Dynamic => new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/AtenaStudio.Preprocessor;component/Resources/AtenaPreD.ico", UriKind.Absolute)),
                AtenaStudio.Common.AnalysisType.Transport => new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/AtenaStudio.Preprocessor;component/Resources/AtenaPreT.ico", UriKind.Absolute)),
                AtenaStudio.Common.AnalysisType.Creep => new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/AtenaStudio.Preprocessor;component/Resources/AtenaPreC.ico", UriKind.Absolute)),
                _ => null,
            };
        /// <summary>
        /// Same mapping as above, but the icons come from the main application assembly's
        /// resources.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage AnalysisTypeToAtenaStudioBitmapImage(AtenaStudio.Common.AnalysisType analysisType) =>
            analysisType switch
            {
                AtenaStudio.Common.AnalysisType.Static => new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/AtenaStudio;component/Resources/AtenaStudio.ico", UriKind.Absolute)),
                AtenaStudio.Common.AnalysisType.Dynamic => new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/AtenaStudio;component/Resources/AtenaStudioD.ico", UriKind.Absolute)),
                AtenaStudio.Common.AnalysisType.Transport => new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/AtenaStudio;component/Resources/AtenaStudioT.ico", UriKind.Absolute)),
                AtenaStudio.Common.AnalysisType.Creep => new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/AtenaStudio;component/Resources/AtenaStudioC.ico", UriKind.Absolute)),
                _ => null,
            };
    }

}
