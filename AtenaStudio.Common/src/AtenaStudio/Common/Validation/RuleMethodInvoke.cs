using System;

using AtenaStudio.Localization;

namespace AtenaStudio.Common.Validation
{
	/// <summary>
	/// A rule which invokes inner methods.
	/// </summary>
	public sealed class RuleMethodInvoke : Rule
	{
		#region constructor

		/// <summary>
		/// Rule constructor. Sets the method name to invoke and it's class. Rule type is set to MethodInvoke.
		/// </summary>
		/// <param name="classType">The class of the method to invoke.</param>
		/// <param name="methodName">The name of the method invoked.</param>
		public RuleMethodInvoke(Type classType, string methodName, Func<ErrorType, object, bool> condition = null) : base(RuleType.MethodInvoke, condition)
		{
			// StaticMethodInvoke makes the collection route this rule to Invoke.
			this.ValidationMethod = ValidationMethod.StaticMethodInvoke;
			this.ClassType = classType;
			this.InvokableMethodName = methodName;
		}
		#endregion

		#region properties

		/// <summary>
		/// The class name of the method to invoke.
		/// </summary>
		public Type ClassType { get; private set; }
		/// <summary>
		/// The name of the method to invoke.
		/// </summary>
		public string InvokableMethodName { get; private set; }
		#endregion

		#region methods
		/// <summary>
		///  Invokes the described method by using Reflection.
		/// </summary>
		/// <param name="errorType">MyErrorType to send to the invoked method.</param>
		/// <param name="param">A value of the parameter to forward to the invoked method.</param>
		/// <returns>Boolean value. True means the parameter is valid, false means it isn't.</returns>
		public bool Invoke(ErrorType errorType, object param)
		{
			object[] parameters = { errorType, param };
			// Validator messages are cleared before each call, so only messages from the latest
			// invoked method remain.
			Validator.ClearMessages();
			// Only public static methods are found; the method takes (ErrorType, object) and
			// returns bool. A missing name makes GetMethod return null and the call throw.
			object result = ClassType.GetMethod(InvokableMethodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Invoke(null, parameters);

			// The cast throws if the invoked method returns anything other than a bool.
			return (bool)result;
		}

		public override string Dump()
		{
			return base.Dump() + string.Format("  {0,-30}  {1}",
				ClassType.Name,
				InvokableMethodName);
		}
		#endregion
	}
}
