using System;

using AtenaStudio.Localization;

namespace AtenaStudio.Common.Validation
{
	/// <summary>
	/// A rule which checks if the bool parameter value is false (IsTrue rule containing false) 
	/// or is true (IsTrue rule containing true).
	/// </summary>
	public class RuleIsTrue : Rule
	{
		#region constructor

		/// <summary>
		/// Rule contructor which sets the true or false flag.
		/// </summary>
		/// <param name="flag">Boolean parameters flag. True means it checks if IsTrue is true, false checks if IsTrue is false.</param>
		public RuleIsTrue(bool flag, Func<ErrorType, object, bool> condition = null) : base(RuleType.IsTrue, condition)
		{
			// With flag false the rule passes for a false value, so one class covers both required
			// states.
			this.Flag = flag;
		}
		#endregion
		#region properties

		/// <summary>
		/// Boolean parameters flag. True means it checks if IsTrue is true, false checks if IsTrue is false.
		/// </summary>
		public bool Flag { get; private set; }
		#endregion

		#region methods
		public override string Dump()
		{
			// Flag.ToString gives "True" or "False", which are printed inside quotes.
			return base.Dump() + "  \"" + Flag.ToString() + "\"";
		}
		#endregion
	}
}
