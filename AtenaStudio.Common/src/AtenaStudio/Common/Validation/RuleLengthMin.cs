using AtenaStudio.Localization;
using System;

namespace AtenaStudio.Common.Validation
{
	/// <summary>
	/// A rule which describes that the string parameter length has to be greater or equal to the specified parameter value.
	/// </summary>
	public sealed class RuleLengthMin : RuleLength
	{
		#region constructor

		/// <summary>
		/// Rule constructor. Rule type is set to LengthMin.
		/// </summary>
		/// <param name="minLength">The minimal length of the string.</param>
		public RuleLengthMin(int minLength, Func<ErrorType, object, bool> condition = null) : base(RuleType.LengthMin, minLength, condition) { }
		#endregion
	}
}
