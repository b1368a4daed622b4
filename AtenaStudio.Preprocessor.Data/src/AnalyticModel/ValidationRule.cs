using System;
using System.Collections.Generic;
using AtenaStudio.Common.Validation;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
	/// <summary>
	/// The rule set of one property that a single validation method checks as an error; the method
	/// builds its own messages, Message describes the rule.
	/// </summary>
	public sealed class ValidationRule : HashSet<RuleRecord>
	{
		public ValidationRule(Func<ErrorType, object, bool> method, string message)
		{
			Message = message;
			Add(Rule.Record(ErrorType.Error, Rule.MethodCall(method)));
		}

		public string Message { get; }
	}
}
