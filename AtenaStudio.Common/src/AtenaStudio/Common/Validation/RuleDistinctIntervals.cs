using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using AtenaStudio.Localization;

namespace AtenaStudio.Common.Validation
{
	/// <summary>
	/// A rule for the parameter with a MyComparable type T value to be inside at least one from a collection of given intervals.
	/// </summary>
	/// <typeparam name="T">MyComparable type.</typeparam>
	public sealed class RuleDistinctIntervals<T> : Rule where T : struct, IComparable
	{
		#region constructor

		/// <summary>
		/// Rule constructor for initializing its two intervals. RuleType is set to DistinctIntervals.
		/// </summary>
		/// <param name="interval1">A generic interval for intervals collection.</param>
		/// <param name="interval2">A generic interval for intervals collection.</param>
		public RuleDistinctIntervals(Interval<T> interval1, Interval<T> interval2, Func<ErrorType, object, bool> condition = null) : base(RuleType.DistinctIntervals, condition)
		{
			// This constructor leaves Intervals null; Dump uses that null to tell which
			// constructor built the rule.
			this.ValidationMethod = ValidationMethod.IsContained;
			this.Interval1 = interval1;
			this.Interval2 = interval2;
		}
		#endregion
		#region properties
		/// <summary>
		/// The first of the intervals collection.
		/// </summary>
		public Interval<T> Interval1 { get; private set; }
		/// <summary>
		/// The second of the intervals collection.
		/// </summary>
		public Interval<T> Interval2 { get; private set; }
		#endregion
		#region constructor

		/// <summary>
		/// Rule constructor which takes an IEnumerable collection of intervals as a parameter. Its rule type is set to DistinctIntervals.
		/// </summary>
		/// <param name="intervals">Intervals collection.</param>
		public RuleDistinctIntervals(IEnumerable<Interval<T>> intervals, Func<ErrorType, object, bool> condition = null) : base(RuleType.DistinctIntervals, condition)
		{
			if (intervals == null)
				throw new ArgumentNullException("Intervals cannot be null.");
			// Count enumerates the sequence; the same sequence is kept and enumerated again later,
			// so a lazy query is re-evaluated each time.
			if (intervals.Count() < 2)
				throw new ArgumentException("There must be at least 2 intervals.");

			this.ValidationMethod = ValidationMethod.IsContained;
			// Interval1 and Interval2 stay null in this form, so only Intervals holds the ranges.
			this.Intervals = intervals;
		}
		#endregion

		#region properties

		/// <summary>
		/// Intervals collection.
		/// </summary>
		public IEnumerable<Interval<T>> Intervals { get; private set; }
		#endregion

		#region methods
		public override string Dump()
		{
			if(this.Intervals == null)
			{
				System.Type[] gtype = Interval1.GetType().GetGenericArguments();
				return base.Dump() + string.Format("  {0,-20}  {1,-20}  {2}", gtype[0].Name, Interval1.ToString(), Interval2.ToString());
			}

			// The constructor guarantees at least two intervals, so First does not fail on an
			// empty sequence here.
			System.Type[] gType = Intervals.First().GetType().GetGenericArguments();
			StringBuilder bld = new StringBuilder(base.Dump() + string.Format("  {0,-20}", gType[0].Name));
			foreach (Interval<T> i in Intervals)
			{
				bld.AppendFormat("  {0,-20}", i.ToString());
			}

			return bld.ToString();
		}
		#endregion
	}
}
