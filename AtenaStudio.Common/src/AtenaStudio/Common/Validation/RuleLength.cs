using System;

using AtenaStudio.Localization;

namespace AtenaStudio.Common.Validation
{
	/// <summary>
	/// A rule that describes length of a <string> parameter value. 
	/// This length is compared with (the shortest, the longest, or none at all) the given length, depending on the rule type.
	/// </summary>
	public class RuleLength : Rule
	{
		#region constructor

		/// <summary>
		/// Rule constructor setting the given rule type and initializing the length.
		/// </summary>
		/// <param name="ruleType">RuleTyp is set by the inheriting class, RuleLength explicitly.</param>
		/// <param name="length">Length of string.</param>
		protected RuleLength(RuleType ruleType, int length, Func<ErrorType, object, bool> condition = null) : base(ruleType, condition)
		{
			// Derived length rules pass their own RuleType so one Length property serves exact,
			// minimum and maximum checks.
			this.Length = length;
		}

		/// <summary>
		/// Rule constructor. Rule type is set to Length.
		/// </summary>
		/// <param name="length"></param>
		public RuleLength(int length, Func<ErrorType, object, bool> condition = null) : this(RuleType.Length, length, condition) { }
		#endregion
		#region properties

		/// <summary>
		/// Length of string.
		/// </summary>
		public int Length { get; private set; }
		#endregion
		#region methods
		public override string Dump()
		{
			// The length is padded to 8 characters so it lines up with the columns of
			// RuleLengthRange.
			return base.Dump() + string.Format("  {0,-8}", Length);
		}
		#endregion
	}
}
