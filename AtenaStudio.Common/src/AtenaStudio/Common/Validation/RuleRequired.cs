using System;

using AtenaStudio.Localization;

namespace AtenaStudio.Common.Validation
{
	/// <summary>
	/// A rule which describes an optional property (means, we don't know about it) in a class that requires the 
	/// property to be accessed for class functionality
	/// (if it's read by code, it will throw their respective errors described with the errorType parameter).
	/// </summary>
	public sealed class RuleRequired : Rule
	{
		#region constructor

		/// <summary>
		/// Rule constructor, error type is always error (MyErrorType.Error).
		/// </summary>
		public RuleRequired(Func<ErrorType, object, bool> condition = null) : base(RuleType.Required, condition) { }
		#endregion
	}
}
