using System;

using AtenaStudio.Localization;

namespace AtenaStudio.Common.Validation
{
	/// <summary>
	/// A rule which describes that the string parameter length has to be between two values, both included.
	/// </summary>
	public sealed class RuleLengthRange : Rule
	{
		#region constructor

		/// <summary>
		/// Rule constructor. Rule type is set to LengthRange.
		/// </summary>
		/// <param name="minLength">Minimum string length.</param>
		/// <param name="maxLength">Maximum string length.</param>
		public RuleLengthRange(int minLength, int maxLength, Func<ErrorType, object, bool> condition = null) : base(RuleType.LengthRange, condition)
		{
			// Bounds are stored as given; the order of minLength and maxLength is not checked, so
			// a reversed pair is kept as it is.
			MinLength = minLength;
			MaxLength = maxLength;
		}
		#endregion
		#region properties

		/// <summary>
		/// Minimal length of the string parameter.
		/// </summary>
		public int MinLength { get; private set; }
		/// <summary>
		/// Maximal length of the string parameter.
		/// </summary>
		public int MaxLength { get; private set; }
		#endregion

		#region methods
		public override string Dump()
		{
			return base.Dump() + string.Format("  {0,-8} {1,-8}", MinLength, MaxLength);
		}
		#endregion
	}
}
