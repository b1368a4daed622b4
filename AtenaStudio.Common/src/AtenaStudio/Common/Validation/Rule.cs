/*
 * Validation rules and the records that pair each rule with an error type. Static factories on
 * Rule and Rule<T> build the concrete rules, passing along an optional condition that decides
 * whether a rule applies. Several helpers wrap a delegate in a method-call rule and can swap in a
 * custom failure message. DeserializeFromIntervals and ToString convert interval rules for doubles
 * to and from the bar-separated interval text.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using System;
using System.Collections.Generic;
using System.Windows;

namespace AtenaStudio.Common.Validation
{
    /// <summary>
    /// Factories for the interval-based rules, generic over the interval's value type; they only
    /// forward to the rule constructors.
    /// </summary>
    public static class Rule<T> where T : struct, IComparable
    {
        public static RuleInterval<T> Interval(Interval<T> interval, Func<ErrorType, object, bool> condition = null)
        {
            return new RuleInterval<T>(interval, condition);
        }

        public static RuleInterval<T> ClosedInterval(T min, T max, Func<ErrorType, object, bool> condition = null)
        {
            return new RuleInterval<T>(Common.Validation.Interval<T>.Closed(min, max), condition);
        }

        public static RuleInterval<T> OpenInterval(T min, T max, Func<ErrorType, object, bool> condition = null)
        {
            return new RuleInterval<T>(Common.Validation.Interval<T>.Open(min, max), condition);
        }

        public static RuleInterval<T> LeftOpenInterval(T min, T max, Func<ErrorType, object, bool> condition = null)
        {
            return new RuleInterval<T>(Common.Validation.Interval<T>.LeftOpen(min, max), condition);
        }

        public static RuleInterval<T> RightOpenInterval(T min, T max, Func<ErrorType, object, bool> condition = null)
        {
            return new RuleInterval<T>(Common.Validation.Interval<T>.RightOpen(min, max), condition);
        }

        public static RuleDistinctIntervals<T> DistinctIntervals(Interval<T> interval1, Interval<T> interval2, Func<ErrorType, object, bool> condition = null)
        {
            return new RuleDistinctIntervals<T>(interval1, interval2, condition);
        }

        public static RuleDistinctIntervals<T> DistinctIntervals(IEnumerable<Interval<T>> intervals, Func<ErrorType, object, bool> condition = null)
        {
            return new RuleDistinctIntervals<T>(intervals, condition);
        }
    }

    public abstract class Rule
    {
        /// <summary>
        /// Every rule starts with ValidationMethod set to IsValid; subclasses may change it through
        /// the protected setter.
        /// </summary>
        protected Rule(RuleType ruleType, Func<ErrorType, object, bool> condition = null)
        {
            this.RuleType = ruleType;
            this.ValidationMethod = ValidationMethod.IsValid;
            this.CanValidateCondition = condition;
        }

        public RuleType RuleType { get; protected set; }
        public ValidationMethod ValidationMethod { get; protected set; }
        public Func<ErrorType, object, bool> CanValidateCondition { get; protected set; }

        /// <summary>
        /// A rule with no condition always applies; otherwise the condition gets the error type and
        /// the parameter and decides.
        /// </summary>
        public bool CallCanValidateCondition(ErrorType errorType, object param)
        {
            if (this.CanValidateCondition == null)
            {
                return true;
            }

            return this.CanValidateCondition(errorType, param);
        }

        public virtual string Dump()
        {
            // Fixed-width columns of 20 and 18 characters, left-aligned, so dumped rules line up
            // below each other.
            return String.Format("{0,-20}  {1,-18}", this.RuleType, this.ValidationMethod);
        }

        #region Statics

        public static RuleNotNull NotNull(Func<ErrorType, object, bool> condition = null)
        {
            return new RuleNotNull(condition);
        }

        public static RuleNotEmpty NotEmpty(Func<ErrorType, object, bool> condition = null)
        {
            return new RuleNotEmpty(condition);
        }

        public static RuleRequired Required(Func<ErrorType, object, bool> condition = null)
        {
            return new RuleRequired(condition);
        }

        public static RuleLength LengthExact(int length, Func<ErrorType, object, bool> condition = null)
        {
            return new RuleLength(length, condition);
        }

        public static RuleLengthMin LengthMin(int length, Func<ErrorType, object, bool> condition = null)
        {
            return new RuleLengthMin(length, condition);
        }

        public static RuleLengthMax LengthMax(int length, Func<ErrorType, object, bool> condition = null)
        {
            return new RuleLengthMax(length, condition);
        }

        public static RuleLengthRange LengthRange(int min, int max, Func<ErrorType, object, bool> condition = null)
        {
            return new RuleLengthRange(min, max, condition);
        }

        public static RuleRegex Regex(string pattern, Func<ErrorType, object, bool> condition = null)
        {
            return new RuleRegex(pattern, condition);
        }

        public static RuleMethodCall MethodCall(Func<ErrorType, object, bool> method, Func<ErrorType, object, bool> condition = null)
        {
            return new RuleMethodCall(method, condition);
        }

        public static RuleMethodInvoke MethodInvoke(Type classType, string methodName, Func<ErrorType, object, bool> condition = null)
        {
            return new RuleMethodInvoke(classType, methodName, condition);
        }

        /// <summary>
        /// These two factories take no condition argument and always pass null.
        /// </summary>
        public static RuleIsTrue IsTrue(bool flag)
        {
            return new RuleIsTrue(flag, null);
        }

        public static RuleExistsFile ExistsFile(string path, string initialDirectory)
        {
            return new RuleExistsFile(path, initialDirectory, null);
        }

        public static RuleRecord Record(ErrorType errorType, Rule rule)
        {
            return new RuleRecord(errorType, rule);
        }

        /// <summary>
        /// A record of a method-call rule; when the method fails and a message is given, the
        /// message replaces whatever the method reported.
        /// </summary>
        public static RuleRecord RecordMethodCall(ErrorType errorType, Func<ErrorType, object, bool> method, string message, Func<ErrorType, object, bool> condition = null)
        {
            if (message == null)
            {
                return Record(errorType, MethodCall(method, condition));
            }

            // The wrapper keeps the caller's method and condition. Only on failure does it pass
            // the error type and custom message to Validator.BuildMessages before it returns
            // false.
            return Record(errorType, MethodCall((t, p) =>
            {
                if (method(t, p))
                {
                    return true;
                }
                Validator.BuildMessages(t, message);
                return false;
            }, condition));
        }

        /// <summary>
        /// A record whose rule passes only for a value equal to the given one.
        /// </summary>
        public static RuleRecord RecordEqual<T>(ErrorType errorType, T value, string message, Func<ErrorType, object, bool> condition = null)
        {
            // The static object.Equals compares the boxed values, so the types must match exactly:
            // an int 5 against a long 5 fails. A null message falls back to the localized
            // ValueValid text.
            return RecordMethodCall(errorType, (t, p) => Equals(p, value), message ?? Localization.Validation.ValueValid, condition);
        }

        /// <summary>
        /// A not-null record: an error when isError is set, else a warning; the message, if
        /// given, replaces the validator's own.
        /// </summary>
        public static RuleRecord IsNull(bool isError, Func<ErrorType, object, bool> condition, string message)
        {
            var errorType = isError ? ErrorType.Error : ErrorType.Warning;
            if (message == null)
            {
                // Without a message the plain NotNull rule is used; with one, an equivalent p !=
                // null method call carries the custom message.
                return Record(errorType, NotNull(condition));
            }

            return RecordMethodCall(errorType, (t, p) => p != null, message, condition);
        }

        /// <summary>
        /// An error record that validates an object value at once through its own IsValid
        /// property; a null value, or one without a boolean IsValid, passes.
        /// </summary>
        public static RuleRecord CallValidImmediate()
        {
            // No condition is passed, so this rule always applies.
            return Record(ErrorType.Error, MethodCall((t, p) =>
                !(p?.GetType().GetProperty("IsValid")?.GetValue(p) is bool valid) || valid));
        }

        /// <summary>
        /// Blank text gives null, as does text with only empty segments such as "||". One interval
        /// gives a RuleInterval&lt;double&gt;, and two or more give a
        /// RuleDistinctIntervals&lt;double&gt;; for example "[0;1] | (2;3)" gives the latter. Parse
        /// errors propagate as ArgumentException.
        /// </summary>
        public static Rule DeserializeFromIntervals(string intervals)
        {
            Rule rule = null;
            var listIntervals = Interval<double>.ParseIntervals(intervals);
            if (listIntervals == null)
            {
                return rule;
            }
            if (listIntervals.Count >= 2)
            {
                rule = new RuleDistinctIntervals<double>(listIntervals, null);
            }
            else if (listIntervals.Count == 1)
            {
                rule = new RuleInterval<double>(listIntervals[0], null);
            }
            return rule;
        }

        #endregion

        public override string ToString()
        {
            // Only the double interval rules print as interval text, in the same bar-separated
            // form DeserializeFromIntervals reads; every other rule falls back to the default
            // object text.
            if (this is RuleDistinctIntervals<double>)
            {
                return Interval<double>.ToStringIntervals((this as RuleDistinctIntervals<double>).Intervals);
            }
            else if (this is RuleInterval<double>)
            {
                return (this as RuleInterval<double>).Interval.ToString();
            }

            return base.ToString();
        }
    }

    /// <summary>
    /// Pairs an error type with a rule; both are fixed once built.
    /// </summary>
    public sealed class RuleRecord
    {
        private int _hashCode;

        public RuleRecord(ErrorType errorType, Rule rule)
        {
            this.ErrorType = errorType;
            this.Rule = rule;
            // A random salt is drawn once per record from a generator seeded with the current
            // millisecond, so a record's hash stays the same for its whole lifetime.
            _hashCode = new Random(DateTime.Now.Millisecond).Next(Int32.MaxValue);
        }

        public ErrorType ErrorType { get; private set; }
        public Rule Rule { get; private set; }

        public string Dump()
        {
            return String.Format("{0,-10}  ", this.ErrorType) + this.Rule.Dump();
        }

        public override int GetHashCode()
        {
            // Mixes the salt into object's reference-based hash; Equals is not overridden, so
            // equality stays reference equality.
            return base.GetHashCode() ^ _hashCode;
        }
    }
}
