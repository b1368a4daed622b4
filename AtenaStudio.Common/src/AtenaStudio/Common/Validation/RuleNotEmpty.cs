using System;

using AtenaStudio.Localization;

namespace AtenaStudio.Common.Validation
{
	/// <summary>
	/// A rule which describes that a string parameter cannot be empty.
	/// </summary>
	public sealed class RuleNotEmpty : Rule
	{
		/// <summary>
		/// Unlike most rule types this has no Dump override, so only the base columns are printed.
		/// </summary>
		public RuleNotEmpty(Func<ErrorType, object, bool> condition = null) : base(RuleType.NotEmpty, condition) { }
	}
}
