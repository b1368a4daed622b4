/*
 * Parses user-entered text into typed values, arrays, project entities, visibility settings and 2D
 * or 3D coordinates, and reports each failure through RegularMessages with the caller's
 * MessageDisplayType. The non-generic TryParse is the core: it handles enums by reflection and a
 * fixed set of scalar and color types through a table of parsing actions. Nearly every other
 * method ends up in it, either directly or through the array parsers. Coordinate and vector
 * parsing reads the current space type from PreProject.Instance, so the expected number of
 * components follows that shared project state.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using OpenTK;
using OpenTK.Graphics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.Helpers
{
    /// <summary>
    /// Contains helper functions for parsing strings.
    /// </summary>
    public static class ParserHelper
    {
        /// <summary>
        /// Type labels inserted into the error message when text cannot be read as that type.
        /// </summary>
        private static readonly string _doubleNumberText = "real number";
        private static readonly string _floatNumberText = "floating number";
        private static readonly string _intNumberText = "integer number";
        private static readonly string _colorText = "color";
        private static readonly string _boolText = "boolean";

        public static readonly char StartForRelativeCoordinatesEntering = '@';
        /// <summary>
        /// Splits '{length}&lt;{angle}' text in TryParseLengthAndAngle, and its presence is checked
        /// first by the relative-coordinates parser.
        /// </summary>
        public static readonly char SeparatorForRelativeCoordinatesEntering = '<';

        /// <summary>
        /// Try parse visibility from text.
        /// </summary>
        public static bool TryParseVisibility(string visibilityString, out System.Windows.Visibility visibility, out bool isEnabled, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter)
        {
            // Matching ignores case, so "Hide" and "HIDE" both collapse the control; "read" keeps
            // it visible but disabled.
            switch (visibilityString.ToLower())
            {
                case "normal":
                    visibility = System.Windows.Visibility.Visible;
                    isEnabled = true;
                    return true;
                case "read":
                    visibility = System.Windows.Visibility.Visible;
                    isEnabled = false;
                    return true;
                case "hide":
                    visibility = System.Windows.Visibility.Collapsed;
                    isEnabled = true;
                    return true;
                default:
                    {
                        // On unknown text the outputs fall back to visible and enabled, so callers
                        // that ignore the result still get a usable state.
                        RegularMessages.ErrorCannotParseVisibility(visibilityString, errorDisplay);
                        visibility = System.Windows.Visibility.Visible;
                        isEnabled = true;
                        return false;
                    }
            }
        }

        /// <summary>
        /// Try parse value of type T
        /// </summary>
        public static bool TryParse<T>(this string text, out T value, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter, bool showErrorMessage = true)
        {
            object objectValue;

            // Delegates to the non-generic overload with typeof(T). On success the boxed result is
            // unboxed to T; on failure value is default(T).
            var success = TryParse(text, typeof(T), out objectValue, errorDisplay, showErrorMessage);

            if (success)
            {
                value = (T)objectValue;
                return success;
            }
            else
            {
                value = default;
                return success;
            }
        }


        /// <summary>
        /// Try parse value of given type 
        /// </summary>
        public static bool TryParse(string text, Type type, out object resultValue, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter, bool showErrorMessage = true)
        {
            resultValue = null;

            string errorType = null;
            object val = null;

            // Built on every call. Each action closes over text, val and errorType, writing the
            // parsed value to val on success or a type label to errorType on failure, and the code
            // after the lookup reads whichever one was set.
            var conversions = new Dictionary<Type, System.Action>
            {
                {
                    typeof(int),
                    () => {
                        int parsed;
                        // NumberStyles.Any with the invariant culture accepts group separators and
                        // surrounding whitespace, so " 1,000 " gives 1000.
                        if (int.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out parsed))
                            val = parsed;
                        else
                            errorType = _intNumberText;
                    }
                },
                {
                    typeof(uint),
                    () => {
                        uint parsed;
                        // A negative input such as "-1" fails here and is reported with the
                        // integer label.
                        if (uint.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out parsed))
                            val = parsed;
                        else
                            errorType = _intNumberText;
                    }
                },
                {
                    typeof(double),
                    () => {
                        double parsed;
                        // The invariant culture fixes '.' as the decimal point whatever the user's
                        // locale is.
                        if (double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out parsed))
                            val = parsed;
                        else
                            errorType = _doubleNumberText;
                    }
                },
                {
                    typeof(float),
                    () => {
                        float parsed;
                        if (float.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out parsed))
                            val = parsed;
                        else
                            errorType = _floatNumberText;
                    }
                },
                {
                    typeof(bool),
                    () => {
                        bool parsed;
                        // bool.TryParse accepts "true" or "false" in any case; only when that
                        // fails is the whitespace-stripped text compared with "0" and "1".
                        if (bool.TryParse(text, out parsed))
                            val = parsed;
                        else
                        {
                            // try special cases with numbers 0, 1
                            text = text.RemoveWhitespace();
                            // text is the captured method parameter, so after RemoveWhitespace the
                            // error message below shows the stripped text rather than the
                            // original.
                            if (text == "0")
                                val = false;
                            else if (text == "1")
                                val = true;
                            else
                                errorType = _boolText;
                        }
                    }
                },
                {
                    typeof(string),
                    () => val = text
                },
                {
                    typeof(Color),
                    () => {
                        // ColorConverter.ConvertFromString throws FormatException on unrecognised
                        // text instead of returning null, so that exception is caught and treated
                        // as a parse error.
                        object parsed;
                        try { parsed = ColorConverter.ConvertFromString(text); }
                        catch (FormatException) { parsed = null; }
                        if (parsed is null)
                            errorType = _colorText;
                        else
                            val = (Color)parsed;
                    }
                },
                {
                    typeof(Color4),
                    () => {
                        object parsed;
                        try { parsed = ColorConverter.ConvertFromString(text); }
                        catch (FormatException) { parsed = null; }
                        // Color4 is parsed exactly like Color and then converted with
                        // ColorsHelper, so it accepts the same text forms.
                        if (parsed is null)
                            errorType = _colorText;
                        else
                            val = ColorsHelper.Color4FromMediaColor((Color)parsed);
                    }
                }
            };

            var isEnum = type.IsEnum;

            if (isEnum)
            {
                // Enums are handled before the table: the cached generic Enum.TryParse is closed
                // over the runtime type and invoked with ignoreCase false, so enum names must
                // match in case exactly.
                var enumTryParseMethod = enumTryParse.MakeGenericMethod(type);
                // Enum.ToObject(type, 0) only fills the out slot with a value of the right type;
                // after Invoke, reflection writes the parsed enum back into args[2].
                var args = new object[] { text, false, Enum.ToObject(type, 0) };
                var success = (bool)enumTryParseMethod.Invoke(null, args);
                if(success)
                {
                    val = args[2];
                }
                else
                {
                    // For enums the error label is the type's full name.
                    errorType = type.ToString();
                }

            }
            else if(conversions.ContainsKey(type))
            {
                conversions[type].Invoke();
            }
            else
            {
                // A type that is neither an enum nor in the table throws instead of returning
                // false, and no message is shown.
                throw new NotImplementedException();
            }


            // The message appears only when showErrorMessage is set; the method returns false
            // either way, and resultValue stays null.
            if (errorType != null)
            {
                if (showErrorMessage)
                    RegularMessages.ErrorCannotParseAs(text, errorType, errorDisplay);

                return false;
            }

            resultValue = val;
            return true;
        }


        // Check https://stackoverflow.com/questions/793761/c-sharp-parsing-enums-on-a-generic-way
        private static MethodInfo enumTryParse = typeof(Enum).GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.Name == "TryParse" && m.IsGenericMethodDefinition && m.GetParameters().Length == 3 && m.GetParameters()[0].ParameterType == typeof(string)).First();

        /// <summary>
        /// Try parse array 
        /// </summary>
        /// <param name="args"> object[] array</param>
        /// <param name="output"> should be non-instantiaded</param>
        public static bool TryParseArray<T>(object[] args, out T[] output, int countToParse = -1, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter)
        {
            output = null;
            if (args == null || args.Length < 1)
            {
                RegularMessages.ErrorCannotParseEmptyArray(errorDisplay);
                return false;
            }

            // countToParse limits the count only when it is positive and smaller than the array:
            // with 5 args, 3 parses the first 3, while -1 or 10 parse all 5.
            var countToUse = countToParse > 0 && countToParse < args.Length ? countToParse : args.Length;

            output = new T[countToUse];
            var notExceptedParse = true;
            // Parsing continues past failures so every bad element gets its own message; failed
            // slots keep default(T) and the method returns false.
            for (int i = 0; i < countToUse; i++)
            {
                // Each element is converted to its invariant text and parsed again, so numeric
                // objects follow the same text rules as typed input.
                if (TryParse<T>(args[i].ToInvariantString(), out var parsed, errorDisplay))
                {
                    output[i] = parsed;
                }
                else
                {
                    notExceptedParse = false;
                }
            }

            return notExceptedParse;
        }

        /// <summary>
        /// Try parse array from string with data separated by ',' 
        /// </summary>
        public static bool TryParseArraySeparatedByComma<T>(this string text, out T[] result, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter) =>
            TryParseArray<T>(text, ',', out result, errorDisplay);

        /// <summary>
        /// Try parse array from string with data separated by ';' 
        /// </summary>
        public static bool TryParseArraySeparatedBySemicolon<T>(string text, out T[] result, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter) =>
            TryParseArray<T>(text, ';', out result, errorDisplay);


        /// <summary>
        /// Try parse array of given type with given separator  
        /// </summary>
        public static bool TryParseArray<T>(string text, char separator, out T[] result, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter)
        {
            result = null;
            if (String.IsNullOrWhiteSpace(text))
            {
                RegularMessages.ErrorCannotParseEmptyArray(errorDisplay);
                return false;
            }

            // try to parse 'array string' that is surround by '[', ']' or '{', '}'
            text = string.Join("", text.Split('[', ']', '{', '}'));

            // Brackets and braces are removed anywhere in the text, not only at the ends, so "[1,
            // 2], {3}" flattens to three items. Empty entries between separators are dropped, so
            // "1,,2" gives two items, but a part made only of spaces is kept and, after trimming,
            // fails for numeric types.
            var textParts = text.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);

            // Text made only of brackets or separators, such as "[]" or ",,", leaves no parts and
            // is reported as an empty array.
            if (textParts.Length == 0)
            {
                RegularMessages.ErrorCannotParseEmptyArray(errorDisplay);
                return false;
            }

            result = new T[textParts.Length];

            int i = 0;
            bool noError = true;
            foreach (var part in textParts)
            {
                // Each part is trimmed before parsing; a part that fails leaves default(T) in its
                // slot and the loop continues.
                if (TryParse<T>(part.Trim(), out var parsedValue, errorDisplay))
                {
                    result[i] = parsedValue;
                }
                else
                {
                    noError = false;
                }

                i++;
            }

            return noError;
        }


        /// <summary>
        /// Try to parse entity by its id
        /// </summary>
        public static bool TryParseEntityFromId<T>(string textId, PreprocessorCollection<T> collection,
            out T entity, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter) where T : IProjectEntity, ISerializableObject, ICreateClone<T>
        {
            // The id must parse as an int before the collection is searched. Because &&
            // short-circuits, a bad id never reaches FindHelper, and entity stays default on any
            // failure.
            entity = default;
            return TryParse<int>(textId, out var id, errorDisplay) &&
                FindHelper.TryFindEntity(id, collection, out entity, errorDisplay, false);
        }


        /// <summary>
        /// Try parse coordinates as CcPoint3d, text is {x,y} or {x,y,z}
        /// </summary>
        public static bool TryParseCoordinates(string text, out CcPoint3d location, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter)
        {
            location = CcPoint3d.Unset;

            // Example in a 2D project: "{1.5, 2}" loses its braces, splits into 1.5 and 2, and
            // becomes (1.5, 2, 0).
            if (!TryParseArraySeparatedByComma<double>(text, out var values, errorDisplay))
                return false;

            // The expected count follows the project's current space type: 2D and axisymmetric
            // projects take two values with z set to 0, and every other space type takes three.
            if (PreProject.Instance.SpaceType == SpaceType.Atena2D || PreProject.Instance.SpaceType == SpaceType.Axisymmetric)
            {
                if (values.Length != 2)
                {
                    RegularMessages.ErrorWrongNumberOfValues(values.Length, 2, errorDisplay);
                    return false;
                }

                // In an axisymmetric project the first coordinate must not be negative, so "{-1,
                // 2}" is rejected with a message.
                if (PreProject.Instance.SpaceType == SpaceType.Axisymmetric && values[0] < 0)
                {
                    RegularMessages.ErrorCannotBeNegativeValue(values[0], errorDisplay);
                    return false;
                }

                location = new CcPoint3d(values[0], values[1], 0);
            }
            else
            {
                if (values.Length != 3)
                {
                    RegularMessages.ErrorWrongNumberOfValues(values.Length, 3, errorDisplay);
                    return false;
                }

                location = new CcPoint3d(values[0], values[1], values[2]);
            }


            return true;
        }


        /// <summary>
        /// Try parse ID or location from given text
        /// </summary>
        public static bool TryParseIdOrLocation(string text, out int id, out CcPoint3d location, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter)
        {
            id = 0;
            location = CcPoint3d.Unset;

            // A single non-empty comma part means an id, so "7" and "7," both give id 7; two or
            // more parts send the whole original text to TryParseCoordinates. Brackets are not
            // stripped on the id path, so "[7]" fails as an integer.
            var stringParts = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (stringParts.Length == 1)
                return TryParse<int>(stringParts[0], out id, errorDisplay);
            else
                return TryParseCoordinates(text, out location, errorDisplay);
        }


        /// <summary>
        /// Try parse length and angle for relative location entering, text is '{length}<{angle}' 
        /// </summary>
        public static bool TryParseLengthAndAngle(string text, out double length, out double angle, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter)
        {
            length = 0;
            angle = 0;

            // Example: "5<30" gives length 5 and angle 30. Empty entries are dropped, so "<30" or
            // "5<" leave one part and fail the count check, and "1<2<3" fails it as well.
            var textParts = text.Split(new char[] { SeparatorForRelativeCoordinatesEntering }, StringSplitOptions.RemoveEmptyEntries);

            if (textParts.Length != 2)
            {
                RegularMessages.ErrorWrongNumberOfParameters("parameters", textParts.Length, 2, errorDisplay);
                return false;
            }

            // The out variables make this TryParse<double>, and the number style allows
            // surrounding whitespace, so "5 < 30" is accepted.
            if (!TryParse(textParts[0], out length, errorDisplay))
                return false;


            if (!TryParse(textParts[1], out angle, errorDisplay))
                return false;

            return true;

        }

        /// <summary>
        /// Computes a point from previousLocation plus an offset entered as '{length}&lt;{angle}'.
        /// The offset starts as (length, 0, 0), is rotated by RotateInPlane using gridPlane, the
        /// angle and matrixToWorld, and is then added to the previous location.
        /// </summary>
        public static bool TryParseCoordinatesRelativelyToPrevious(string text, CcPlane gridPlane,
            Matrix4d matrixToWorld, CcPoint3d previousLocation, out CcPoint3d resultLocation, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter)
        {
            resultLocation = CcPoint3d.Unset;

            // An unset previous location is treated as the origin, so a first relative entry is
            // measured from zero.
            if (previousLocation == CcPoint3d.Unset)
                previousLocation = CcPoint3d.Zero;

            // first check if there is a char in text that represents separator for relative coordinates entering
            if (!text.Contains(SeparatorForRelativeCoordinatesEntering))
            {
                RegularMessages.ErrorNoSeparatorForRelativeCoordinatesEntering(text, errorDisplay);
                return false;
            }

            if (!TryParseLengthAndAngle(text, out var length, out var angle, errorDisplay))
                return false;

            var relativeLocation = new CcPoint3d(length, 0, 0);
            // If the rotation reports failure, resultLocation stays Unset and no message is shown
            // here.
            if (!relativeLocation.RotateInPlane(gridPlane, angle, matrixToWorld))
                return false;

            resultLocation = relativeLocation + previousLocation;

            return true;
        }

        /// <summary>
        /// Converts to a CcVector3d related to current simulation type. Default value is CcVector3d.Zero.
        /// </summary>
        public static bool TryParseVector3d(object value, out CcVector3d resultVector)
        {
            resultVector = CcVector3d.Zero;

            // value is converted to invariant text and parsed as comma-separated doubles, so
            // brackets or braces around it are allowed. Element errors use the default display,
            // while the count errors below always use a message box.
            var parseSuccessful = TryParseArraySeparatedByComma(value.ToInvariantString(), out double[] doubles);

            if (parseSuccessful)
            {
                // Only Atena3D expects three components; every other space type expects two with z
                // set to 0, so "3, 4" gives (3, 4, 0).
                if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                {
                    if (doubles.Length == 3)
                    {
                        resultVector = new CcVector3d(doubles[0], doubles[1], doubles[2]);
                        return true;
                    }
                    else
                    {
                        RegularMessages.ErrorWrongNumberOfValues(doubles.Length, 3, MessageDisplayType.Box);
                        return false;
                    }
                }
                else
                {
                    if (doubles.Length == 2)
                    {
                        resultVector = new CcVector3d(doubles[0], doubles[1], 0);
                        return true;
                    }
                    else
                    {
                        RegularMessages.ErrorWrongNumberOfValues(doubles.Length, 2, MessageDisplayType.Box);
                        return false;
                    }
                }
            }

            // Reached when the text did not parse; resultVector stays Zero.
            return false;
        }

    }
}
