using System;
using System.Reflection;

using AtenaStudio.Localization;

namespace AtenaStudio.Common.Validation
{
	/// <summary>
	/// A rule describing that a parameter with a MyComparable type T value needs to lie inside a provided interval.
	/// </summary>
	/// <typeparam name="T">MyComparable type.</typeparam>
	public sealed class RuleInterval<T> : Rule where T : struct, IComparable
	{
		#region constructor

		/// <summary>
		/// Rule constructor initializing its interval. Rule type is set to Interval.
		/// </summary>
		/// <param name="interval">A generic interval in which the value of the type T must lie.</param>
		public RuleInterval(Interval<T> interval, Func<ErrorType, object, bool> condition = null) : base(RuleType.Interval, condition)
		{
			// Interval rules are checked by containment, which only the generic IsValid and
			// IsRecommended overloads run.
			this.ValidationMethod = ValidationMethod.IsContained;
			Interval = interval;
		}
		#endregion

		#region properties

		/// <summary>
		/// Recommended or required interval in which the value must lie.
		/// </summary>
		public Interval<T> Interval { get; private set;  }
		#endregion

		#region methods
		public override string Dump()
		{
			// The type name comes from the interval's generic argument, so a null Interval throws
			// here.
			System.Type[] gtype = Interval.GetType().GetGenericArguments();

			if (CanValidateCondition == null)
			{
				return base.Dump() + string.Format("  {0,-20}  {1,-20}", gtype[0].Name, Interval.ToString());
			}
			else
			{
				// The condition delegate's method name is appended so conditional rules can be
				// told apart in the table.
				return base.Dump() + string.Format("  {0,-20}  {1,-20} {2}", gtype[0].Name, Interval.ToString(), CanValidateCondition.GetMethodInfo().Name);
			}
		}
		#endregion
	}
}
