using System;

using AtenaStudio.Localization;

namespace AtenaStudio.Common.Validation
{
	/// <summary>
	/// A rule to describe that parameter value can't be null.
	/// </summary>
	public sealed class RuleNotNull : Rule
	{
		#region constructor

		/// <summary>
		/// Rule constructor. The RuleType is sef to NotNull.
		/// </summary>
		public RuleNotNull(Func<ErrorType, object, bool> condition = null) : base(RuleType.NotNull, condition) { }
		#endregion
	}
}
