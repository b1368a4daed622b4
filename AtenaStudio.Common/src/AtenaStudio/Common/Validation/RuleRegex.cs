using System;

using AtenaStudio.Localization;

namespace AtenaStudio.Common.Validation
{
	/// <summary>
	/// A rule which verifies if a string parameter value suits a given pattern. 
	/// </summary>
	public class RuleRegex : Rule
	{
		#region constructor

		/// <summary>
		/// Rule constructor setting its pattern. RuleType is set to Regex.
		/// </summary>
		/// <param name="pattern">The pattern that a string parameter must suit.</param>
		public RuleRegex(string pattern, Func<ErrorType, object, bool> condition = null) : base(RuleType.Regex, condition)
		{
			this.Pattern = pattern;
		}
		#endregion
		#region properties

		/// <summary>
		/// The pattern that a string parameter must suit.
		/// </summary>
		public string Pattern { get; private set; }
		#endregion
		#region methods
		public override string Dump()
		{
			// The pattern is quoted so leading or trailing spaces remain visible in the table.
			return base.Dump() + "  \"" + Pattern + "\"";
		}
		#endregion
	}
}
