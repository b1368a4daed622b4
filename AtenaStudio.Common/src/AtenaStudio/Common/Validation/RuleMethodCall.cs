using System;
using System.Reflection;

using AtenaStudio.Localization;

namespace AtenaStudio.Common.Validation
{
	/// <summary>
	/// A rule which calls outer method as a delegate.
	/// </summary>
	public sealed class RuleMethodCall : Rule
	{
		#region constructor

		/// <summary>
		/// Rule constructor which sets the method to invoke.
		/// </summary>
		/// <param name="method">Delegate method  to invoke, the method has to have the same parameters as RuleMethodInvoke.Invoke method.</param>
		public RuleMethodCall(Func<ErrorType, object, bool> method, Func<ErrorType, object, bool> condition = null) : base(RuleType.MethodCall, condition)
		{
			this.Method = method;
			// StaticMethodCall makes the collection call the delegate directly without reflection.
			this.ValidationMethod = ValidationMethod.StaticMethodCall;
		}
		#endregion
		#region properties

		/// <summary>
		/// A delegate containing all the code used to validate the value (method the RuleMethodCall calls).
		/// </summary>
		public Func<ErrorType, object, bool> Method { get; private set; }
		/// <summary>
		/// Invokable method call.
		/// </summary>
		/// <param name="errorType">MyErrorType to send to the invoked method.</param>
		/// <param name="param">Parameter value to send to the invoked method.</param>
		/// <returns>A boolean. True means the rules allowed us to use the value (is valid), false isn't valid.</returns>
		public bool Call(ErrorType errorType, object param)
		{
			// The delegate receives the same error type the collection passes, Error or Warning,
			// so one method can serve both groups.
			return Method.Invoke(errorType, param);
		}
		#endregion
		#region methods
		public override string Dump()
		{
			// For a lambda this prints the compiler-generated method name.
			return base.Dump() + string.Format("  {0}",
				Method.GetMethodInfo().Name);
		}
		#endregion
	}
}
