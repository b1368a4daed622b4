/*
 * Parses interval text such as "[0;5)" into an Interval<T> for the built-in integral and
 * floating-point types. The type of T picks one of three anchored patterns. The pattern's bracket
 * and bound groups are turned into the open flags and into bounds read through the type's
 * TypeDescriptor converter with the invariant culture. Text that does not match, or does not
 * convert, raises ArgumentException. Any other T raises NotImplementedException.
 */
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Text.RegularExpressions;

namespace AtenaStudio.Common
{
    // http://msdn.microsoft.com/en-us/library/ms998267.aspx
    public static class RegexHelper
    {
        /// <summary>
        /// The three plain patterns accept only ASCII letters, digits, or both, and need at least
        /// one character.
        /// </summary>
        public static readonly string LettersOnlyPattern = @"^[a-zA-Z]+$";
        public static readonly string DigitsOnlyPattern = @"^[0-9]+$";
        public static readonly string LettersAndDigitsPattern = @"^[a-zA-Z0-9]+$";
        /// <summary>
        /// Groups are left bracket, min, separator (';' or ','), max and right bracket; spaces are
        /// allowed around each part, and the bounds may carry a sign.
        /// </summary>
        public static readonly string IntervalOfSignedPattern = @"^\s*([\(\[\]])\s*([-+]?[0-9]+)\s*(;|,)\s*([-+]?[0-9]+)\s*([\[\]\)])\s*$";
        /// <summary>
        /// The same as the signed form, except that a bound may carry only '+', so "[-1;5]" does
        /// not match.
        /// </summary>
        public static readonly string IntervalOfUnsignedPattern = @"^\s*([\(\[\]])\s*(\+?[0-9]+)\s*(;|,)\s*(\+?[0-9]+)\s*([\[\]\)])\s*$";
        /// <summary>
        /// Each bound keeps its own exponent group, so the max moves to group 5 and the right
        /// bracket to group 7; an exponent has one or two digits and no leading zero, so "1e5"
        /// matches but "1e05" does not.
        /// </summary>
        public static readonly string IntervalOfFloatingPointPattern = @"^\s*([\(\[\]])\s*([-+]?[0-9]*\.?[0-9]*([eE][-+]?[1-9][0-9]?)?)\s*(;|,)\s*([-+]?[0-9]*\.?[0-9]*([eE][-+]?[1-9][0-9]?)?)\s*([\[\]\)])\s*$";

        /// <summary>
        /// For example ParseInterval&lt;int&gt;(" [ -3 , 7 ) ") gives Min -3, Max 7, a closed left
        /// end and an open right end, while ParseInterval&lt;byte&gt;("[0;300]") matches the
        /// pattern but fails to convert 300 and so raises ArgumentException.
        /// </summary>
        public static Interval<T> ParseInterval<T>(string interval) where T : struct, IComparable
        {
            var genericType = typeof(T);
            string pattern = null;
            bool isHandle = true;
            // Six is the match's group count for the integral patterns (whole match plus five
            // groups); the floating-point pattern adds two exponent groups, so it sets eight.
            int matchResultsCount = 6;
            if (genericType == typeof(byte) || genericType == typeof(ushort) || genericType == typeof(uint) || genericType == typeof(ulong))
            {
                pattern = IntervalOfUnsignedPattern;
            }
            else if (genericType == typeof(sbyte) || genericType == typeof(short) || genericType == typeof(int) || genericType == typeof(long))
            {
                pattern = IntervalOfSignedPattern;
            }
            else if (genericType == typeof(float) || genericType == typeof(double) || genericType == typeof(decimal))
            {
                pattern = IntervalOfFloatingPointPattern;
                matchResultsCount = 8;
            }
            else
            {
                isHandle = false;
            }

            if (isHandle)
            {
                bool isError = true;
                // The pattern is applied to the whole input, so stray text before or after the
                // interval makes the match fail.
                var match = Regex.Match(interval, pattern);
                if (match.Success && match.Groups.Count == matchResultsCount)
                {
                    try
                    {
                        // '(' and a reversed ']' both mark the left end as open; for the right end
                        // ')' and a reversed '[' do the same.
                        bool leftOpen = "(]".Contains(match.Groups[1].Value);
                        bool rightOpen = ")[".Contains(match.Groups[matchResultsCount - 1].Value);
                        var converter = TypeDescriptor.GetConverter(genericType);
                        // An empty or out-of-range bound makes the conversion throw; the empty
                        // catch swallows that, isError stays true, and the ArgumentException below
                        // is raised instead.
                        var min = (T)converter.ConvertFromInvariantString(match.Groups[2].Value);
                        // The max bound sits in group 4 of the integral patterns and group 5 of
                        // the floating-point pattern.
                        var max = (T)converter.ConvertFromInvariantString(match.Groups[matchResultsCount == 6 ? 4 : 5].Value);
                        isError = false;
                        return new Interval<T>(min, max, leftOpen, rightOpen);
                    }
                    catch
                    {
                    }
                }

                if (isError)
                {
                    throw new ArgumentException(String.Format(Messages.InvalidIntervalStringFmt, interval, MethodBase.GetCurrentMethod().Name));
                }
            }
            // Reached only when T is not one of the supported numeric types, because every
            // supported path either returns or raises ArgumentException first.
            throw new NotImplementedException(String.Format(Messages.NotImplementedForTypeFmt, MethodBase.GetCurrentMethod().Name, genericType.Name));
        }
    }
}
