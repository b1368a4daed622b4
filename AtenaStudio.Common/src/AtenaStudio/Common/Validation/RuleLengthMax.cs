using AtenaStudio.Localization;
using System;

namespace AtenaStudio.Common.Validation
{
	/// <summary>
	/// A rule which describes that the string parameter length has to be smaller or equal to the specified parameter value.
	/// </summary>
	public sealed class RuleLengthMax : RuleLength
	{
		#region constructor

		/// <summary>
		/// Rule constructor. Rule type is set to LengthMax.
		/// </summary>
		/// <param name="maxLength">The maximum length of the string.</param>
		public RuleLengthMax(int maxLength, Func<ErrorType, object, bool> condition = null) : base(RuleType.LengthMax, maxLength, condition) { }
		#endregion
	}
}
