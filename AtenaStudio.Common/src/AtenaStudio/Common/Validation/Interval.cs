/*
 * A generic interval with a min, a max and a separate open flag for each end, compared through an
 * IComparer<T> that defaults to Comparer<T>.Default. Membership tests compare against each bound
 * and allow a small relative tolerance for double and float. Static factories build the common
 * shapes and the sign-based ranges, the latter read through reflection from MinValue and MaxValue.
 * Other helpers test intervals for overlap, list the members of an enum interval, and convert to
 * and from text in which intervals are separated by '|'.
 */
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace AtenaStudio.Common.Validation
{
    // http://en.wikipedia.org/wiki/Interval_(mathematics)
    public struct Interval<T> where T : struct, IComparable
    {
        public Interval(T min, T max)
            : this(
                   min,
                   max,
                   false,
                   false,
                   Comparer<T>.Default
                   )
        { }

        public Interval(T min, T max, bool open)
            : this(
                   min,
                   max,
                   open,
                   open,
                   Comparer<T>.Default
                   )
        { }

        public Interval(T min, T max, bool leftOpen, bool rightOpen)
            : this(
                   min,
                   max,
                   leftOpen,
                   rightOpen,
                   Comparer<T>.Default
                   )
        { }

        /// <summary>
        /// Every shorter constructor lands here; a null comparer falls back to
        /// Comparer&lt;T&gt;.Default, so Comparer is never null. Min is not checked against Max.
        /// </summary>
        public Interval(T min, T max, bool leftOpen, bool rightOpen, IComparer<T> comparer)
        {
            GenericType = typeof(T);
            Min = min;
            Max = max;
            IsLeftOpen = leftOpen;
            IsRightOpen = rightOpen;
            Comparer = comparer ?? Comparer<T>.Default;
        }

        public Type GenericType { get; private set; }
        public IComparer<T> Comparer { get; private set; }
        public bool IsLeftOpen { get; private set; }
        public bool IsRightOpen { get; private set; }
        /// <summary>
        /// True when Min and Max compare equal; for example [2;2] holds only 2, while (2;2] holds
        /// nothing.
        /// </summary>
        public bool IsDegenerate
        {
            get { return Comparer.Compare(Min, Max) == 0; }
        }

        public T Min { get; private set; }
        public T Max { get; private set; }

        /// <summary>
        /// The bound checks come first, so a value equal to Min is decided only by IsLeftOpen, even
        /// when Min equals Max. Otherwise the value must lie strictly between the bounds, and
        /// double and float get one more chance to count as a bound within a relative tolerance.
        /// </summary>
        private bool ContainsValue(T value)
        {
            var minComparer = Comparer.Compare(value, Min);
            if (minComparer == 0)
            {
                if (IsLeftOpen)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            var maxComparer = Comparer.Compare(value, Max);
            if (maxComparer == 0)
            {
                if (IsRightOpen)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            // Integral, decimal and enum values take this branch and need an exact strict
            // comparison.
            if (!(value is float) && !(value is double))
            {
                return (minComparer > 0 && maxComparer < 0);
            }
            else if (value is double)
            {
                double currentValueAsDoulble = Convert.ToDouble(value);
                // The tolerance is relative to the value itself; for 1.0 it is 1e-14, so a Min of
                // 1.0 + 5e-15 is treated as equal to the value, while a value of 0 gets a zero
                // tolerance and needs exact equality.
                double delta = Math.Abs(currentValueAsDoulble * 1e-14);

                double minDelta = Math.Abs(Convert.ToDouble(Min) - currentValueAsDoulble);
                double maxDelta = Math.Abs(Convert.ToDouble(Max) - currentValueAsDoulble);

                if (minDelta <= delta)
                {
                    if (IsLeftOpen)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else if (maxDelta <= delta)
                {
                    if (IsRightOpen)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return (minComparer > 0 && maxComparer < 0);
                }
            }

            else if (value is float)
            {
                float currentValueAsSingle = Convert.ToSingle(value);
                // The float tolerance is 1e-6 of the value; for 100f a bound within 0.0001 counts
                // as reached, and its open flag decides the result.
                float delta = Math.Abs(currentValueAsSingle * 1e-06f);

                float minDelta = Math.Abs(Convert.ToSingle(Min) - currentValueAsSingle);
                float maxDelta = Math.Abs(Convert.ToSingle(Max) - currentValueAsSingle);

                if (minDelta <= delta)
                {
                    if (IsLeftOpen)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else if (maxDelta <= delta)
                {
                    if (IsRightOpen)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return (minComparer > 0 && maxComparer < 0);
                }
            }
            return false;
        }

        /// <summary>
        /// A value of another type is first converted with Convert.ChangeType, so an int 3 is
        /// tested against an Interval&lt;double&gt; as 3.0; a null or unconvertible value ends in
        /// the catch and yields false.
        /// </summary>
        public bool Contains(object value)
        {
            if (value is T)
            {
                return ContainsValue((T)value);
            }
            try
            {
                var tempValue = Convert.ChangeType(value, GenericType);
                return ContainsValue((T)tempValue);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Works only when T is an enum. It walks the values in the order Enum.GetValues returns
        /// them, starts yielding at Min and stops after Max, and leaves out an end that is open.
        /// Because this is an iterator, the exception for other types is raised only when the
        /// sequence is first enumerated.
        /// </summary>
        public IEnumerable<T> GetValues()
        {
            if (GenericType.IsEnum)
            {
                var isStartFound = false;
                foreach (T current in Enum.GetValues(GenericType))
                {
                    if (Object.Equals(current, Min))
                        isStartFound = true;

                    if (isStartFound)
                    {
                        if (Object.Equals(current, Min))
                        {
                            if (!IsLeftOpen)
                                yield return current;
                        }
                        else if (Object.Equals(current, Max))
                        {
                            if (!IsRightOpen)
                                yield return current;
                        }
                        else
                        { yield return current; }
                    }
                    // The loop stops at Max even before Min has been seen, so an interval whose
                    // Max comes before Min in that order yields nothing.
                    if (Object.Equals(current, Max))
                        break;
                }
            }
            else
            {
                throw new NotImplementedException(String.Format(Messages.NotImplementedForTypeFmt, MethodBase.GetCurrentMethod().Name, typeof(T).Name));
            }
        }

        #region Statics

        public static Interval<T> Degenerate(T value)
        {
            return new Interval<T>(value, value, false, false);
        }

        public static Interval<T> Closed(T min, T max)
        {
            return new Interval<T>(min, max, false, false);
        }

        public static Interval<T> Open(T min, T max)
        {
            return new Interval<T>(min, max, true, true);
        }

        public static Interval<T> LeftOpen(T min, T max)
        {
            return new Interval<T>(min, max, true, false);
        }

        public static Interval<T> RightOpen(T min, T max)
        {
            return new Interval<T>(min, max, false, true);
        }

        /// <summary>
        /// Reads the public static MaxValue field by reflection and returns (0;MaxValue]; types
        /// without that field, such as enums, raise NotImplementedException.
        /// </summary>
        public static Interval<T> Positives()
        {
            var valueMaxField = typeof(T).GetField("MaxValue");
            if (valueMaxField != null)
            {
                T valueMax = (T)valueMaxField.GetValue(null);
                return new Interval<T>(default(T), valueMax, true, false);
            }
            throw new NotImplementedException(String.Format(Messages.NotImplementedForTypeFmt, MethodBase.GetCurrentMethod().Name, typeof(T).Name));
        }

        /// <summary>
        /// The closed form [0;MaxValue], which includes zero.
        /// </summary>
        public static Interval<T> NonNegatives()
        {
            var valueMaxField = typeof(T).GetField("MaxValue");
            if (valueMaxField != null)
            {
                T valueMax = (T)valueMaxField.GetValue(null);
                return new Interval<T>(default(T), valueMax);
            }
            throw new NotImplementedException(String.Format(Messages.NotImplementedForTypeFmt, MethodBase.GetCurrentMethod().Name, typeof(T).Name));
        }

        /// <summary>
        /// Returns [MinValue;0) and requires MinValue to be below zero, so unsigned types such as
        /// uint raise NotImplementedException as well.
        /// </summary>
        public static Interval<T> Negatives()
        {
            var valueMinField = typeof(T).GetField("MinValue");
            if (valueMinField != null)
            {
                T valueMin = (T)valueMinField.GetValue(null);
                if (valueMin.CompareTo(default(T)) < 0)
                {
                    return new Interval<T>(valueMin, default(T), false, true);
                }
            }
            throw new NotImplementedException(String.Format(Messages.NotImplementedForTypeFmt, MethodBase.GetCurrentMethod().Name, typeof(T).Name));
        }

        /// <summary>
        /// The closed form [MinValue;0], with the same signed-type requirement.
        /// </summary>
        public static Interval<T> NonPositives()
        {
            var valueMinField = typeof(T).GetField("MinValue");
            if (valueMinField != null)
            {
                T valueMin = (T)valueMinField.GetValue(null);
                if (valueMin.CompareTo(default(T)) < 0)
                {
                    return new Interval<T>(valueMin, default(T));
                }
            }
            throw new NotImplementedException(String.Format(Messages.NotImplementedForTypeFmt, MethodBase.GetCurrentMethod().Name, typeof(T).Name));
        }

        /// <summary>
        /// Two intervals overlap when either holds a bound of the other or their interiors meet, so
        /// touching closed ends such as [0;1] and [1;2] count as overlapping.
        /// </summary>
        public static bool Overlap(ref Interval<T> interval1, ref Interval<T> interval2)
        {
            // The last test uses interval1's comparer and catches equal open intervals: (0;2)
            // against (0;2) holds none of the other's bounds, yet 0 < 2 on both sides, so they
            // overlap. For (0;1) and (1;2) every test fails.
            if (interval1.Contains(interval2.Min) || interval1.Contains(interval2.Max) || interval2.Contains(interval1.Min) || interval2.Contains(interval1.Max)
                || (interval1.Comparer.Compare(interval1.Min, interval2.Max) < 0 && interval1.Comparer.Compare(interval2.Min, interval1.Max) < 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The by-value overload copies both structs and forwards to the ref version.
        /// </summary>
        public static bool Overlap(Interval<T> interval1, Interval<T> interval2)
        {
            return Interval<T>.Overlap(ref interval1, ref interval2);
        }

        /// <summary>
        /// Tests every pair once, so the cost grows with the square of the count; fewer than two
        /// intervals give false, and the first overlapping pair returns true.
        /// </summary>
        public static bool Overlap(IEnumerable<Interval<T>> intervals)
        {
            var intervalsArray = intervals.ToArray();
            for (int i = 0; i < intervalsArray.Length - 1; i++)
            {
                for (int j = i + 1; j < intervalsArray.Length; j++)
                {
                    if (Interval<T>.Overlap(intervalsArray[i], intervalsArray[j]) == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Always produces double intervals, whatever T is. Blank text gives null, not an empty
        /// list, and the first segment that does not parse raises ArgumentException from
        /// ParseInterval.
        /// </summary>
        public static List<Interval<double>> ParseIntervals(string text)
        {
            if (String.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            List<Interval<double>> result = new List<Interval<double>>();
            // Empty segments such as those in "[0;1]||[2;3]" are dropped, but a segment made only
            // of spaces is kept and then fails to parse.
            var intervals = text.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var interval in intervals)
            {
                var i = RegexHelper.ParseInterval<double>(interval);
                result.Add(i);
            }
            return result;
        }

        /// <summary>
        /// For example [0;1] and a right-open (2;3) give "[0;1] | [2;3" followed by the round right
        /// bracket, with " | " between items and none after the last. The sequence is counted again
        /// on each step, so it is enumerated several times.
        /// </summary>
        public static string ToStringIntervals(IEnumerable<Interval<T>> intervals, string format = null)
        {
            string result = string.Empty;
            int i = 0;
            foreach (var current in intervals)
            {
                result += current.ToString(OpenBrackets.Round, format);
                if (i != intervals.Count() - 1)
                {
                    result += " | ";
                }
                i++;
            }
            return result;
        }

        #endregion

        public override string ToString()
        {
            return this.ToString(OpenBrackets.Round);
        }

        public string ToString(OpenBrackets brackets)
        {
            return this.ToString(brackets, null);
        }

        /// <summary>
        /// The OpenBrackets value is cast to int and used as an index into two-element arrays, so
        /// it must be 0 or 1; a closed end always prints '[' or ']'.
        /// </summary>
        public string ToString(OpenBrackets brackets, string valueFormat)
        {
            char[] leftOpenBrackets = new[] { '(', ']' };
            char leftOpenBracket = this.IsLeftOpen ? leftOpenBrackets[(int)brackets] : '[';
            char[] rightOpenBrackets = new[] { ')', '[' };
            char rightOpenBracket = this.IsRightOpen ? rightOpenBrackets[(int)brackets] : ']';

            // A format such as "F2" becomes ":F2" inside each bound's placeholder, making the
            // pattern "{0}{1:F2};{2:F2}{3}".
            var valueFormatString = valueFormat != null ? ":" + valueFormat : string.Empty;

            // The invariant culture keeps '.' as the decimal separator and ';' as the bound
            // separator, which matches what ParseInterval accepts.
            return String.Format(CultureInfo.InvariantCulture, "{0}{1" + valueFormatString + "};{2" + valueFormatString + "}{3}", leftOpenBracket, this.Min, this.Max, rightOpenBracket);
        }
    }
}
