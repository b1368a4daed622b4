/*
 * Validates values against rules, given either as Rule objects or as a bare RuleType, and reports
 * each result two ways: as a boolean and as messages in two shared static properties. Every public
 * check calls ClearMessages first, so after a call the properties describe only that call, and
 * they stay null when it passed. On failure, a SendMessage overload or inline code picks a
 * localized format by rule type and error severity, then BuildMessages stores the plain text in
 * ErrorMessage and a tagged copy in ErrorMessageExt. IsErrorMessage, IsWarningMessage and the
 * GetErrorContent helpers later parse that tagged copy back. Because the state is static, the
 * messages should be read right after the check that produced them.
 */
#region Using Directives

using AtenaStudio.Localization;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

#endregion Using Directives

namespace AtenaStudio.Common.Validation
{
    using Validation = AtenaStudio.Localization.Validation;

    /// <summary>
    /// The Class Validator contains validator functions.
    /// </summary>
    public static class Validator
    {
        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public static string ErrorMessage { get; private set; }

        /// <summary>
        /// Gets or sets the error message extension.
        /// </summary>
        /// <value>The error message extension.</value>
        public static string ErrorMessageExt { get; private set; }

        #region Is-valid functions

        #region Rule-based

        /// <summary>
        /// Checks the specified string with the specified rule. Returns true if value is valid.
        /// </summary>
        /// <param name="rule">The specified rule.</param>
        /// <param name="value">The specified value.</param>
        /// <returns>
        /// True, if value is valid for the specified rule.
        /// </returns>
        private static bool IsValidString(Rule rule, string value, ErrorType errorType = ErrorType.Error)
        {
            // Dispatches on the rule's runtime class rather than on its RuleType. It forwards to
            // the RuleType-based IsValid overloads, which apply the matching comparison.
            if (rule is RuleRequired)
            {
                return IsValid(rule.RuleType, value, errorType);
            }
            if (rule is RuleLength || rule is RuleLengthMin || rule is RuleLengthMax)
            {
                // The required length and the rule's own RuleType go to IsValid(RuleType, int,
                // string), where RuleType selects the comparison: equal for Length, at least for
                // LengthMin, at most for LengthMax.
                return IsValid(rule.RuleType, (rule as RuleLength).Length, value, errorType);
            }
            if (rule is RuleLengthRange)
            {
                // Both bounds go to the two-bound overload, which accepts lengths from MinLength
                // to MaxLength inclusive.
                return IsValid(rule.RuleType, (rule as RuleLengthRange).MinLength,
                    (rule as RuleLengthRange).MaxLength, value, errorType);
            }
            // A rule of any other class counts as invalid here, whereas the generic IsValid<T>
            // treats unknown rules as valid.
            return false;
        }

        #endregion Rule-based

        /// <summary>
        /// The clear messages function.
        /// </summary>
        public static void ClearMessages()
        {
            // Clearing both properties keeps a message left by an earlier failed check from being
            // read as this call's result.
            ErrorMessage = null;
            ErrorMessageExt = null;
        }

        /// <summary>
        /// The build messages function.
        /// </summary>
        /// <param name="errorType">The <see cref="ErrorType"/> to construct messages by.</param>
        /// <param name="message">The message to construct messages from.</param>
        public static void BuildMessages(ErrorType errorType, string message)
        {
            // ErrorMessage holds the text meant for display. ErrorMessageExt holds the same text
            // tagged with its severity, so it can be classified later.
            ErrorMessage = message;
            ErrorMessageExt = ExtendMessage(errorType, message);
        }

        /// <summary>
        /// The extend message function.
        /// </summary>
        /// <param name="errorType">The <see cref="ErrorType"/> to construct message with.</param>
        /// <returns><see cref="string"/>.</returns>
        public static string ExtendMessage(ErrorType errorType, string message)
        {
            // For example, ExtendMessage(ErrorType.Warning, "Too long") returns
            // "ErrorType=Warning;; ErrorContent=Too long". Any value other than Error is written
            // as Warning.
            StringBuilder sb = new StringBuilder("ErrorType=");
            if (errorType == ErrorType.Error)
            {
                sb.Append("Error");
            }
            else
            {
                sb.Append("Warning");
            }
            sb.AppendFormat(";; ErrorContent={0}", message);
            return sb.ToString();
        }

        public static bool IsErrorMessage(string message)
        {
            // Recognises only the tagged form built by ExtendMessage; an untagged ErrorMessage
            // returns false, and a null message throws.
            return message.StartsWith("ErrorType=Error;;");
        }

        public static string GetErrorContent(string message)
        {
            // The content is everything after the first "ErrorContent=" marker, so
            // "ErrorType=Error;; ErrorContent=Too long" gives "Too long".
            var idx = message.IndexOf("ErrorContent=");
            // If the marker is missing, IndexOf returns -1 and the cut starts at -1 + 13 = 12,
            // which drops the first twelve characters of the message.
            return message.Substring(idx + "ErrorContent=".Length);
        }

        public static string GetShortenedErrorContent(string message)
        {
            string errorContent = GetErrorContent(message);
            // Both indexes are only tested for existence. The closing position does not limit the
            // result, and text after the last closing bracket is kept.
            int i1 = errorContent.IndexOfAny(new[] { '[', '(' });
            int i2 = errorContent.LastIndexOfAny(new[] { ']', ')' });
            if (i1 >= 0 && i2 >= 0)
            {
                // Keeps the text from the first opening bracket onward, with a leading space. For
                // example, content "Value 12 must lie in (0, 10)" becomes " (0, 10)".
                return " " + errorContent.Substring(i1);
            }
            // Without both an opening and a closing bracket, the full content is returned.
            return errorContent;
        }

        public static bool IsWarningMessage(string message)
        {
            // This is the Warning counterpart of IsErrorMessage, matching the same tagged prefix.
            return message.StartsWith("ErrorType=Warning;;");
        }

        /// <summary>
        /// Sends the error message.
        /// </summary>
        /// <param name="ruleType">Type of the rule.</param>
        /// <param name="errorType">The <see cref="ErrorType"/> to send a message with.</param>
        /// <param name="valueType">Type of the value.</param>
        private static void SendMessage(RuleType ruleType, ErrorType errorType, Type valueType = null)
        {
            // Overload for messages that need no parameter. The four length cases build nothing
            // here, because their texts need limits and come from the numeric overloads.
            switch (ruleType)
            {
                case RuleType.Length:
                    break;

                case RuleType.LengthMax:
                    break;

                case RuleType.LengthMin:
                    break;

                case RuleType.LengthRange:
                    break;

                // NotNull builds its message for any value type, because the value it describes is
                // null.
                case RuleType.NotNull:
                    if (errorType == ErrorType.Error)
                    {
                        BuildMessages(errorType, Validation.NotNullRequired);
                    }
                    else
                    {
                        BuildMessages(errorType, Validation.NotNullRecommended);
                    }
                    break;

                case RuleType.NotEmpty:
                    // NotEmpty and Required produce text only when the value's type is string. For
                    // other types, ErrorMessage stays null after the caller's ClearMessages.
                    if (valueType == typeof(String))
                    {
                        if (errorType == ErrorType.Error)
                        {
                            BuildMessages(errorType, Validation.NotEmptyRequired);
                        }
                        else
                        {
                            BuildMessages(errorType, Validation.NotEmptyRecommended);
                        }
                    }
                    break;

                case RuleType.Required:
                    if (valueType == typeof(String))
                    {
                        if (errorType == ErrorType.Error)
                        {
                            BuildMessages(errorType, Validation.ValueRequired);
                        }
                        else
                        {
                            BuildMessages(errorType, Validation.ValueRecommended);
                        }
                    }
                    break;

                // The Regex message does not include the pattern; it only distinguishes required
                // from recommended.
                case RuleType.Regex:
                    if (errorType == ErrorType.Error)
                    {
                        BuildMessages(errorType, Validation.RegexRequired);
                    }
                    else
                    {
                        BuildMessages(errorType, Validation.RegexRecommended);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Sends the error message.
        /// </summary>
        /// <param name="ruleType">Type of the rule.</param>
        /// <param name="errorType">The <see cref="ErrorType"/> to send a message with.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="valueType">Type of the value.</param>
        private static void SendMessage(RuleType ruleType, ErrorType errorType, int parameter, Type valueType = null)
        {
            // Overload for a single limit. Length, LengthMin and LengthMax insert the limit into
            // their format, again only for string values. LengthRange needs two bounds and goes to
            // the next overload.
            switch (ruleType)
            {
                case RuleType.Length:
                    if (valueType == typeof(String))
                    {
                        if (errorType == ErrorType.Error)
                        {
                            // For example, a Length rule of 8 formats StringLengthRequiredFmt with
                            // 8.
                            BuildMessages(errorType, string.Format(Validation.StringLengthRequiredFmt, parameter));
                        }
                        else
                        {
                            BuildMessages(errorType, string.Format(Validation.StringLengthRecommendedFmt, parameter));
                        }
                    }
                    break;

                case RuleType.LengthMin:
                    if (valueType == typeof(String))
                    {
                        if (errorType == ErrorType.Error)
                        {
                            BuildMessages(errorType, string.Format(Validation.StringLengthMinRequiredFmt, parameter));
                        }
                        else
                        {
                            BuildMessages(errorType, string.Format(Validation.StringLengthMinRecommendedFmt,
                                parameter));
                        }
                    }
                    break;

                case RuleType.LengthMax:
                    if (valueType == typeof(String))
                    {
                        if (errorType == ErrorType.Error)
                        {
                            BuildMessages(errorType, string.Format(Validation.StringLengthMaxRequiredFmt, parameter));
                        }
                        else
                        {
                            BuildMessages(errorType, string.Format(Validation.StringLengthMaxRecommendedFmt,
                                parameter));
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Sends the error message.
        /// </summary>
        /// <param name="ruleType">Type of the rule.</param>
        /// <param name="errorType">The <see cref="ErrorType"/> to send a message with.</param>
        /// <param name="param1">The parameter1.</param>
        /// <param name="param2">The parameter2.</param>
        /// <param name="valueType">Type of the value.</param>
        private static void SendMessage(RuleType ruleType, ErrorType errorType, int param1, int param2,
            Type valueType = null)
        {
            // Only LengthRange on strings produces text here. The minimum and maximum are passed
            // as the first and second format arguments.
            if (ruleType == RuleType.LengthRange)
            {
                if (valueType == typeof(String))
                {
                    if (errorType == ErrorType.Error)
                    {
                        BuildMessages(errorType, string.Format(Validation.StringLengthRangeRequiredFmt, param1, param2));
                    }
                    else
                    {
                        BuildMessages(errorType, string.Format(Validation.StringLengthRangeRecommendedFmt, param1,
                            param2));
                    }
                }
            }
        }

        /// <summary>
        /// Sends the error message.
        /// </summary>
        /// <param name="errorType">The <see cref="ErrorType"/> to send a message with.</param>
        /// <param name="ruleType">Type of the rule.</param>
        /// <param name="parameter">The error message parameter.</param>
        private static void SendMessage(RuleType ruleType, ErrorType errorType, string parameter, string value,
            Type valueType = null)
        {
            // For the interval rules, the checked value is the first format argument and the
            // interval text is the second. ExistsFile passes its two strings the other way round.
            switch (ruleType)
            {
                case RuleType.DistinctIntervals:
                    if (errorType == ErrorType.Error)
                    {
                        BuildMessages(errorType,
                            string.Format(Validation.IntervalsMultiRequiredFmt, value, parameter));
                    }
                    else
                    {
                        BuildMessages(errorType,
                            string.Format(Validation.IntervalsMultiRecommendedFmt, value, parameter));
                    }
                    break;

                case RuleType.Interval:
                    if (errorType == ErrorType.Error)
                    {
                        BuildMessages(errorType,
                            string.Format(Validation.IntervalRequiredFmt, value, parameter));
                    }
                    else
                    {
                        BuildMessages(errorType,
                            string.Format(Validation.IntervalRecommendedFmt, value, parameter));
                    }
                    break;

                case RuleType.ExistsFile:
                    // This case formats with parameter first, then value. The ExistsFile branch of
                    // IsValid<T> calls it with the rule's path as parameter and its initial
                    // directory as value.
                    BuildMessages(errorType, string.Format(Validation.ExistsFileFmt, parameter, value));
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Sends the error message.
        /// </summary>
        /// <param name="errorType">The <see cref="ErrorType"/> to send a message with.</param>
        /// <param name="ruleType">Type of the rule.</param>
        /// <param name="param1">The error message parameter1.</param>
        /// <param name="param2">The error message parameter.</param>
        private static void SendMessage(RuleType ruleType, ErrorType errorType, string param1, string param2,
            string value, Type valueType = null)
        {
            // This overload serves the two-interval form of DistinctIntervals and formats value,
            // first interval and second interval, in that order.
            if (ruleType == RuleType.DistinctIntervals)
            {
                if (errorType == ErrorType.Error)
                {
                    BuildMessages(errorType,
                        string.Format(Validation.IntervalsDistinctRequiredFmt, value, param1, param2));
                }
                else
                {
                    BuildMessages(errorType,
                        string.Format(Validation.IntervalDistinctRecommendedFmt, value, param1, param2));
                }
            }
        }

        /// <summary>
        /// Checks the specified object with the specified rule. Returns true if value is valid.
        /// </summary>
        /// <param name="rule">The specified rule.</param>
        /// <param name="value">The specified value.</param>
        /// <returns>
        /// True, if value is valid for the specified rule.
        /// </returns>
        public static bool IsValid<T>(Rule rule, T value, ErrorType errorType = ErrorType.Error)
        {
            // Clearing first means that a true result always leaves both messages null.
            ClearMessages();
            // A null value passes only LengthMax and MethodCall rules. Every other rule, including
            // NotEmpty, Required and Regex, fails with the NotNull message.
            if (value == null)
            {
                if (rule.RuleType == RuleType.LengthMax)
                {
                    return true;
                }
                if (rule.RuleType == RuleType.MethodCall)
                {
                    return true;
                }
                SendMessage(RuleType.NotNull, errorType);
                return false;
            }
            // The type code decides whether the string branches apply. For a non-string value,
            // every branch below falls through to the final return true, so a Length rule on an
            // int passes.
            Type valueType = value.GetType();
            TypeCode typeCode = Type.GetTypeCode(value.GetType());
            // The value is known to be non-null at this point, so NotNull passes for any type.
            if (rule.RuleType == RuleType.NotNull)
            {
                return true;
            }
            if (rule.RuleType == RuleType.NotEmpty)
            {
                if (typeCode == TypeCode.String)
                {
                    // NotEmpty rejects only "", so "  " passes. Required below uses
                    // IsNullOrWhiteSpace and rejects "  " as well.
                    if (string.IsNullOrEmpty(value as string))
                    {
                        SendMessage(RuleType.NotEmpty, errorType, valueType);
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else if (rule.RuleType == RuleType.Required)
            {
                if (typeCode == TypeCode.String)
                {
                    if (string.IsNullOrWhiteSpace(value as string))
                    {
                        SendMessage(RuleType.Required, errorType, valueType);
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else if (rule.RuleType == RuleType.Length)
            {
                int length = (rule as RuleLength).Length;
                if (typeCode == TypeCode.String)
                {
                    // This is an exact-length check: with Length 5, "abcd" fails and the Length
                    // message is built with 5.
                    if ((value as string).Length != length)
                    {
                        SendMessage(RuleType.Length, errorType, length, valueType);
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else if (rule.RuleType == RuleType.LengthMin)
            {
                int length = (rule as RuleLength).Length;
                if (typeCode == TypeCode.String)
                {
                    // With Length 3, "ab" fails and "abc" passes.
                    if ((value as string).Length < length)
                    {
                        SendMessage(RuleType.LengthMin, errorType, length, valueType);
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else if (rule.RuleType == RuleType.LengthMax)
            {
                int length = (rule as RuleLength).Length;
                if (typeCode == TypeCode.String)
                {
                    // Only over-long strings fail here; null was already accepted above.
                    if ((value as string).Length > length)
                    {
                        SendMessage(RuleType.LengthMax, errorType, length, valueType);
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else if (rule.RuleType == RuleType.LengthRange)
            {
                int minLength = (rule as RuleLengthRange).MinLength;
                int maxLength = (rule as RuleLengthRange).MaxLength;
                if (typeCode == TypeCode.String)
                {
                    // Both bounds are inclusive: with MinLength 2 and MaxLength 4, lengths 2 to 4
                    // pass, while "a" and "abcde" fail.
                    if ((value as string).Length < minLength || (value as string).Length > maxLength)
                    {
                        SendMessage(RuleType.LengthRange, errorType, minLength, maxLength, valueType);
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else if (rule.RuleType == RuleType.Regex)
            {
                if (typeCode == TypeCode.String)
                {
                    string pattern = (rule as RuleRegex).Pattern;
                    // Regex.Match succeeds on a match anywhere in the string unless the pattern is
                    // anchored, so the pattern "\d" accepts "a1b".
                    Match match = Regex.Match(value as string, pattern);
                    if (!match.Success)
                    {
                        SendMessage(RuleType.Regex, errorType, valueType);
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else if (rule.RuleType == RuleType.ExistsFile)
            {
                if (typeCode == TypeCode.String)
                {
                    string path = (rule as RuleExistsFile).Path;
                    string initialDirectory = (rule as RuleExistsFile).InitialDirectory;
                    // The file tested is the rule's Path, not the value; the value only has to be
                    // a non-null string. A relative path is first resolved against the current
                    // working directory.
                    if (System.IO.File.Exists(path))
                    {
                        return true;
                    }
                    // Next, the path is tried under InitialDirectory, joined with a backslash. For
                    // example, directory "dir" and path "a.inp" check "dir\a.inp", and only when
                    // "dir" exists.
                    if (System.IO.Directory.Exists(initialDirectory) &&
                        System.IO.File.Exists(initialDirectory + "\\" + path))
                    {
                        return true;
                    }
                    SendMessage(RuleType.ExistsFile, errorType, path, initialDirectory);
                    return false;
                }
            }
            // Reached for rule types without a branch here, such as Unique or MethodInvoke, and
            // for non-string values in the string-only branches; all of them count as valid.
            return true;
        }

        private static string convertToString(double value)
        {
            // Rounding to 10 decimal places hides floating-point noise, so 0.1 * 3 =
            // 0.30000000000000004 is shown as 0.3. ToString uses the current culture.
            return Math.Round(value, 10).ToString();
        }

        /// <summary>
        /// Checks the specified object with the specified rule. Returns true if value is valid.
        /// </summary>
        /// <param name="rule">The specified rule.</param>
        /// <param name="value">The specified value.</param>
        /// <returns>
        /// True, if value is valid for the specified rule.
        /// </returns>
        public static bool IsContained<T>(Rule rule, T value, ErrorType errorType = ErrorType.Error,
            double intervalMultiplier = 1, string unit = null) where T : struct, IComparable
        {
            ClearMessages();
            if (rule.RuleType == RuleType.Interval)
            {
                // Membership is tested in the original units of T. intervalMultiplier and unit
                // affect only how the interval and the value appear in the message.
                Interval<T> interval = (rule as RuleInterval<T>).Interval;
                if (!interval.Contains(value))
                {
                    // The bounds are converted to double and scaled for display, keeping their
                    // open or closed flags. For example, bounds 0.001 and 0.01 with multiplier
                    // 1000 are shown as 1 and 10.
                    Interval<double> intervalDbl = new Interval<double>(Convert.ToDouble(interval.Min) * 
                        intervalMultiplier, Convert.ToDouble(interval.Max) * 
                        intervalMultiplier, interval.IsLeftOpen, interval.IsRightOpen);
                    string intervalStr = intervalDbl.ToString();
                    if (unit != null)
                    {
                        intervalStr += " " + unit;
                    }
                    double value2 = Convert.ToDouble(value.ToString()) * intervalMultiplier;
                    SendMessage(RuleType.Interval, errorType, intervalStr, convertToString(value2));
                    return false;
                }
                return true;
            }
            if (rule.RuleType == RuleType.DistinctIntervals)
            {
                // When the rule has an Intervals sequence, the value is valid if at least one
                // interval contains it. The counter is only compared with zero.
                IEnumerable<Interval<T>> intervals = (rule as RuleDistinctIntervals<T>).Intervals;
                if (intervals != null)
                {
                    int counter = 0;
                    foreach (var interval in intervals)
                    {
                        if (interval.Contains(value))
                        {
                            counter++;
                        }
                    }
                    // An empty sequence leaves the counter at 0, so every value fails, and the
                    // message shows an empty interval list.
                    if (counter == 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        bool first = true;
                        // The sequence is enumerated a second time to build a comma-separated list
                        // of scaled intervals, with the unit added once at the end.
                        foreach (var interval in intervals)
                        {
                            if (!first)
                            {
                                sb.Append(", ");
                            }
                            Interval<double> intervalDbl = new Interval<double>(Convert.ToDouble(interval.Min) * 
                                intervalMultiplier, Convert.ToDouble(interval.Max) * 
                                intervalMultiplier, interval.IsLeftOpen, interval.IsRightOpen);
                            string intervalStr1 = intervalDbl.ToString();
                            sb.Append(intervalStr1);
                            first = false;
                        }
                        if (unit != null)
                        {
                            sb.Append(" " + unit);
                        }
                        var value2 = Convert.ToDouble(value) * intervalMultiplier;
                        SendMessage(RuleType.DistinctIntervals, errorType, sb.ToString(), convertToString(value2));
                        return false;
                    }
                    return true;
                }
                // Without an Intervals sequence, the rule falls back to its two fixed intervals,
                // and the value must lie in at least one of them.
                var interval1 = (rule as RuleDistinctIntervals<T>).Interval1;
                var interval2 = (rule as RuleDistinctIntervals<T>).Interval2;
                if (!interval1.Contains(value) && !interval2.Contains(value))
                {
                    Interval<double> interval1Dbl = new Interval<double>(Convert.ToDouble(interval1.Min) * 
                        intervalMultiplier, Convert.ToDouble(interval1.Max) * 
                        intervalMultiplier, interval1.IsLeftOpen, interval1.IsRightOpen);
                    Interval<double> interval2Dbl = new Interval<double>(Convert.ToDouble(interval2.Min) * 
                        intervalMultiplier, Convert.ToDouble(interval2.Max) * 
                        intervalMultiplier, interval2.IsLeftOpen, interval2.IsRightOpen);
                    string interval1Str = interval1Dbl.ToString();
                    string interval2Str = interval2Dbl.ToString();
                    if (unit != null)
                    {
                        // The unit is attached to the second interval's text only.
                        interval2Str += " " + unit;
                    }
                    double value2 = Convert.ToDouble(value.ToString()) * intervalMultiplier;
                    // Uses the two-string overload, which fills the distinct-intervals format with
                    // the value, the first interval and the second interval.
                    SendMessage(RuleType.DistinctIntervals, errorType, interval1Str, interval2Str, convertToString(value2));
                    return false;
                }
                return true;
            }
            // Other rule types are not interval rules and count as contained.
            return true;
        }

        public static bool IsValid(RuleType ruleType, object value, ErrorType errorType = ErrorType.Error)
        {
            ClearMessages();
            // For NotEmpty, NotNull and Required, only null fails here. A non-null object is not
            // inspected further, so an empty string passed as object passes.
            switch (ruleType)
            {
                case RuleType.NotEmpty:
                    if (value == null)
                    {
                        if (errorType == ErrorType.Error)
                        {
                            BuildMessages(errorType, Validation.NotEmptyRequired);
                        }
                        else
                        {
                            BuildMessages(errorType, Validation.NotEmptyRecommended);
                        }
                        return false;
                    }
                    break;
                case RuleType.NotNull:
                    if (value == null)
                    {
                        if (errorType == ErrorType.Error)
                        {
                            BuildMessages(errorType, Validation.NotNullRequired);
                        }
                        else
                        {
                            BuildMessages(errorType, Validation.NotNullRecommended);
                        }
                        return false;
                    }
                    break;
                case RuleType.Required:
                    if (value == null)
                    {
                        if (errorType == ErrorType.Error)
                        {
                            BuildMessages(errorType, Validation.ValueRequired);
                        }
                        else
                        {
                            BuildMessages(errorType, Validation.ValueRecommended);
                        }
                        return false;
                    }
                    break;
                case RuleType.IsTrue:
                    // Only an actual bool is examined; any other value, including null, gets no
                    // IsTrue message.
                    if (value is bool bValue)
                    {
                        if (!bValue)
                        {
                            if (errorType == ErrorType.Error)
                            {
                                BuildMessages(errorType, Validation.TrueRequired);
                            }
                            else
                            {
                                BuildMessages(errorType, Validation.TrueRequired);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
            // Reached for non-null values under NotEmpty, NotNull and Required, and for every rule
            // type without a case.
            return true;
        }

        public static bool IsValid(RuleType ruleType, string value, ErrorType errorType = ErrorType.Error)
        {
            ClearMessages();
            switch (ruleType)
            {
                case RuleType.NotEmpty:
                    // NotEmpty and NotNull behave the same for strings: both reject null and "".
                    if (string.IsNullOrEmpty(value))
                    {
                        if (errorType == ErrorType.Error)
                        {
                            BuildMessages(errorType, Validation.NotEmptyRequired);
                        }
                        else
                        {
                            BuildMessages(errorType, Validation.NotEmptyRecommended);
                        }
                        return false;
                    }
                    break;
                case RuleType.NotNull:
                    if (string.IsNullOrEmpty(value))
                    {
                        if (errorType == ErrorType.Error)
                        {
                            BuildMessages(errorType, Validation.NotNullRequired);
                        }
                        else
                        {
                            BuildMessages(errorType, Validation.NotNullRecommended);
                        }
                        return false;
                    }
                    break;
                case RuleType.Required:
                    // Required additionally rejects whitespace-only strings, so "  " fails here
                    // but passes NotEmpty.
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        if (errorType == ErrorType.Error)
                        {
                            BuildMessages(errorType, Validation.ValueRequired);
                        }
                        else
                        {
                            BuildMessages(errorType, Validation.ValueRecommended);
                        }
                        return false;
                    }
                    break;
                default:
                    break;
            }
            return true;
        }

        public static bool IsValid(RuleType ruleType, int length, string value, ErrorType errorType = ErrorType.Error)
        {
            ClearMessages();
            switch (ruleType)
            {
                case RuleType.Length:
                    // Unlike IsValid<T>, null, empty and whitespace-only strings fail every length
                    // rule here, even LengthMax. For example, with LengthMax 3, both "abcd" and "
                    // " fail, although the latter's length is 3.
                    if (string.IsNullOrWhiteSpace(value) || (value != null && value.Length != length))
                    {
                        if (errorType == ErrorType.Error)
                        {
                            BuildMessages(errorType, string.Format(Validation.StringLengthRequiredFmt, length));
                        }
                        else
                        {
                            BuildMessages(errorType, string.Format(Validation.StringLengthRecommendedFmt, length));
                        }
                        return false;
                    }
                    break;
                case RuleType.LengthMax:
                    if (string.IsNullOrWhiteSpace(value) || (value != null && value.Length > length))
                    {
                        if (errorType == ErrorType.Error)
                        {
                            BuildMessages(errorType, string.Format(Validation.StringLengthMaxRequiredFmt, length));
                        }
                        else
                        {
                            BuildMessages(errorType, string.Format(Validation.StringLengthMaxRecommendedFmt, length));
                        }
                        return false;
                    }
                    break;
                case RuleType.LengthMin:
                    // With LengthMin 2, "ab" passes, while "a" and "  " fail.
                    if (string.IsNullOrWhiteSpace(value) || (value != null && value.Length < length))
                    {
                        if (errorType == ErrorType.Error)
                        {
                            BuildMessages(errorType, string.Format(Validation.StringLengthMinRequiredFmt, length));
                        }
                        else
                        {
                            BuildMessages(errorType, string.Format(Validation.StringLengthMinRecommendedFmt, length));
                        }
                        return false;
                    }
                    break;
                // Rule types other than the three length rules are not checked by this overload
                // and return true.
                default:
                    break;
            }
            return true;
        }

        public static bool IsValid(RuleType ruleType, int minLength, int maxLength, string value, 
            ErrorType errorType = ErrorType.Error)
        {
            ClearMessages();
            if (ruleType == RuleType.LengthRange)
            {
                // The range is inclusive, as in IsValid<T>, but whitespace-only input fails even
                // when its length lies inside it. Rule types other than LengthRange return true.
                if (string.IsNullOrWhiteSpace(value) ||
                    (value != null && (value.Length < minLength || value.Length > maxLength)))
                {
                    if (errorType == ErrorType.Error)
                    {
                        BuildMessages(errorType, string.Format(Validation.StringLengthRangeRequiredFmt, minLength, 
                            maxLength));
                    }
                    else
                    {
                        BuildMessages(errorType, string.Format(Validation.StringLengthRangeRecommendedFmt, minLength, 
                            maxLength));
                    }
                    return false;
                }
            }
            return true;
        }

        #endregion Is-valid functions
    }
}
