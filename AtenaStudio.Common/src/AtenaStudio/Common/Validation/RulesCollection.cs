using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using CALMENO.GeometryLibrary;

using AtenaStudio.Localization;

namespace AtenaStudio.Common.Validation
{
	/// <summary>
	/// Rules are keyed by property name and kept sorted by that name, so Dump lists properties
	/// alphabetically; a null set marks a property that is known but has no rules assigned.
	/// </summary>
	public sealed class RulesCollection : SortedList<string, HashSet<RuleRecord>>
	{
		#region methods

		public IEnumerable<string> RecommendedNames
		{
			get
			{
				// A property counts here if it has at least one Warning rule, even when it also
				// has Error rules.
				return from i in this
					   where i.Value != null &&
							 (from r in i.Value
							  where r.ErrorType == ErrorType.Warning
							  select r).Count() > 0
					   select i.Key;
			}
		}

		public IEnumerable<string> RequiredNames
		{
			get
			{
				// A property counts here if it has at least one Error rule; a null rule set is
				// never reported.
				return from i in this
					   where i.Value != null &&
							 (from r in i.Value
							  where r.ErrorType == ErrorType.Error
							  select r).Count() > 0
					   select i.Key;
			}
		}

		public IEnumerable<string> UnassignedNames
		{
			get
			{
				// Only keys whose rule set is null are returned; a key with an empty set appears
				// in none of the three lists.
				return from i in this
					   where i.Value == null
					   select i.Key;
			}
		}

		/// <summary>
		/// Checks if the value satisfies the rules inside with the key property name.
		/// </summary>
		/// <typeparam name="T">An implicimtis type of MyComparable.</typeparam>
		/// <param name="propertyName">The name of the property in which we check the rule.</param>
		/// <param name="value">The value of the type T which we are checking.</param>
		/// <param name="runIsRecommended">Whether or not to validate the value with the probably existing warning rules (treated as optional rules).</param>
		/// <returns>If all rules are passed true, on first false, turns false.</returns>
		public bool IsValid<T>(string propertyName, T value, bool runIsRecommended = false, double intervalMultiplier = 1, string intervalUnit = null)
			where T : struct, IComparable
		{
			// Stays false only while no Error rule has been seen; an unknown name, a null set or a
			// set with no Error rules falls through to return true.
			bool ret = false;
			if (this.ContainsKey(propertyName) && this[propertyName] != null)
			{
				foreach (var item in from r in this[propertyName]
									 where r.ErrorType == ErrorType.Error
									 select r)
				{
					// A rule whose condition declines to validate counts as passed, so the result
					// is reset before each rule.
					ret = true;
					if (item.Rule.CallCanValidateCondition(ErrorType.Error, value))
					{
						if (item.Rule.ValidationMethod == ValidationMethod.IsValid)
						{
							ret = Validator.IsValid(item.Rule, value, item.ErrorType);
						} 
						else if (item.Rule.ValidationMethod == ValidationMethod.IsContained)
						{
							ret = Validator.IsContained<T>(item.Rule, value, item.ErrorType, intervalMultiplier, intervalUnit);
						}
						else if (item.Rule.ValidationMethod == ValidationMethod.StaticMethodInvoke)
						{
							// The cast assumes StaticMethodInvoke is set only by RuleMethodInvoke;
							// any other rule type with this method would give null here.
							ret = (item.Rule as RuleMethodInvoke).Invoke(ErrorType.Error, value);
						}
						else if (item.Rule.ValidationMethod == ValidationMethod.StaticMethodCall)
						{
							ret = (item.Rule as RuleMethodCall).Call(ErrorType.Error, value);
						}
					}

					// Evaluation stops at the first failing Error rule, so later rules in the set,
					// and the warnings, are not run.
					if (ret == false)
						return false;
				}

				// Warnings are only checked after every Error rule has passed; the multiplier and
				// unit are forwarded, so warning intervals use the same scaled bounds.
				if (runIsRecommended == true)
					return IsRecommended<T>(propertyName, value, intervalMultiplier, intervalUnit);
			}

			return true;
		}

		/// <summary>
		/// Checks if the value satisfies the rules inside with the key property name.
		/// </summary>
		/// <param name="propertyName">The name of the property in which we check the rule.</param>
		/// <param name="value">The value of the object (all rules are not necessarily passible) which we are checking.</param>
		/// <param name="runIsRecommended">Whether or not to validate the value with the probably existing warning rules (treated as optional rules).</param>
		/// <returns>If all rules are passed true, on first false, turns false.</returns>
		public bool IsValid(string propertyName, object value, bool runIsRecommended = false, double intervalMultiplier = 1, string intervalUnit = null)
		{
			// Boxed value types are unboxed to their exact type so the generic overload can run
			// the IsContained interval rules, which this path does not handle.
			if (value?.GetType().IsValueType == true)
				return IsValidGeneric(propertyName, value, runIsRecommended, intervalMultiplier, intervalUnit);

			bool ret = false;

			if (this.ContainsKey(propertyName) && this[propertyName] != null)
			{
				foreach (var item in from r in this[propertyName]
									 where r.ErrorType == ErrorType.Error
									 select r)
				{
					ret = true;
					if (item.Rule.CallCanValidateCondition(ErrorType.Error, value))
					{
						if (item.Rule.ValidationMethod == ValidationMethod.IsValid)
						{
							// Interval rules are skipped here because IsContained has no branch in
							// this overload, so they leave the result true.
							ret = Validator.IsValid(item.Rule, value, item.ErrorType);
						} 
						else if (item.Rule.ValidationMethod == ValidationMethod.StaticMethodInvoke)
						{
							ret = (item.Rule as RuleMethodInvoke).Invoke(ErrorType.Error, value);
						}
						else if (item.Rule.ValidationMethod == ValidationMethod.StaticMethodCall)
						{
							ret = (item.Rule as RuleMethodCall).Call(ErrorType.Error, value);
						}
					}

					if (ret == false)
						return false;
				}

				if (runIsRecommended == true)
					return IsRecommended(propertyName, value);
			}

			return true;
		}


		private bool IsValidGeneric(string propertyName, object value, bool runIsRecommended, double intervalMultiplier, string intervalUnit) 
		{
			// Only exact type matches are handled; an enum, nullable-wrapped or any other struct
			// reaches the NotSupportedException.
			if (value.GetType() == typeof(char))
				return IsValid(propertyName, (char)value, runIsRecommended, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(byte))
				return IsValid(propertyName, (byte)value, runIsRecommended, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(ushort))
				return IsValid(propertyName, (ushort)value, runIsRecommended, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(uint))
				return IsValid(propertyName, (uint)value, runIsRecommended, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(ulong))
				return IsValid(propertyName, (ulong)value, runIsRecommended, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(sbyte))
				return IsValid(propertyName, (sbyte)value, runIsRecommended, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(short))
				return IsValid(propertyName, (short)value, runIsRecommended, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(int))
				return IsValid(propertyName, (int)value, runIsRecommended, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(long))
				return IsValid(propertyName, (long)value, runIsRecommended, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(float))
				return IsValid(propertyName, (float)value, runIsRecommended, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(double))
				return IsValid(propertyName, (double)value, runIsRecommended, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(decimal))
				return IsValid(propertyName, (decimal)value, runIsRecommended, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(CcVector3d))
				return IsValid(propertyName, (CcVector3d)value, runIsRecommended, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(bool))
				return IsValid(propertyName, (bool)value, runIsRecommended, intervalMultiplier, intervalUnit);

			throw new NotSupportedException();
		}

		/// <summary>
		/// Checks if the value satisfies the rules inside with the key property name.
		/// </summary>
		/// <typeparam name="T">An implicimtis type of MyComparable.</typeparam>
		/// <param name="propertyName">The name of the property in which we check the rule.</param>
		/// <param name="value">The value of the type T which we are checking.</param>
		/// <param name="intervalMultiplier">A value to multiply the interval bounds if the rule is Interval and ValidationMethod is isContained.</param>
		/// <returns>If all rules are passed true, on first false, turns false.</returns>
		public bool IsRecommended<T>(string propertyName, T value, double intervalMultiplier = 1, string intervalUnit = null) 
			where T : struct, IComparable
		{
			// An unknown name or a null set has no warnings to fail, so the result is true.
			bool ret = true;
			if (this.ContainsKey(propertyName) && this[propertyName] != null)
			{
				
				foreach (var item in from r in this[propertyName]
									 where r.ErrorType == ErrorType.Warning
									 select r)
				{
					ret = true;
					if (item.Rule.CallCanValidateCondition(ErrorType.Warning, value))
					{
						if (item.Rule.ValidationMethod == ValidationMethod.IsValid)
						{
							ret = Validator.IsValid(item.Rule, value, item.ErrorType);
						}
						else if (item.Rule.ValidationMethod == ValidationMethod.IsContained)
						{
							ret = Validator.IsContained<T>(item.Rule, value, item.ErrorType, intervalMultiplier, intervalUnit);
						}
					}

					if (ret == false)
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Checks if the value satisfies the rules inside with the key property name.
		/// </summary>
		/// <param name="propertyName">The name of the property in which we check the rule.</param>
		/// <param name="value">The value of the object (all rules are not necessarily passible) which we are checking.</param>
		/// <param name="intervalMultiplier">A value to multiply the interval bounds if the rule is Interval and ValidationMethod is isContained.</param>
		/// <returns>If all rules are passed true, on first false, turns false.</returns>
		public bool IsRecommended(string propertyName, object value, double intervalMultiplier = 1, string intervalUnit = null)
		{
			if(value?.GetType().IsValueType == true)
				return IsRecommendedGeneric(propertyName, value, intervalMultiplier, intervalUnit);

			bool ret = true;
			if (this.ContainsKey(propertyName) && this[propertyName] != null)
			{
				foreach (var item in from r in this[propertyName]
									 where r.ErrorType == ErrorType.Warning
									 select r)
				{
					ret = true;
					if (item.Rule.CallCanValidateCondition(ErrorType.Warning, value))
					{
						// Unlike the generic overload, any method other than the two delegate
						// kinds, including IsContained, goes to Validator.IsValid.
						if (item.Rule.ValidationMethod == ValidationMethod.StaticMethodInvoke)
						{
							ret = (item.Rule as RuleMethodInvoke).Invoke(ErrorType.Warning, value);
						}
						else if (item.Rule.ValidationMethod == ValidationMethod.StaticMethodCall)
						{
							ret = (item.Rule as RuleMethodCall).Call(ErrorType.Warning, value);
						}
						else
						{
							ret = Validator.IsValid(item.Rule, value, item.ErrorType);
						}
					}

					if (ret == false)
						return false;
				}
			}

			return true;
		}

		private bool IsRecommendedGeneric(string propertyName, object value, double intervalMultiplier = 1, string intervalUnit = null) 
		{
			if (value.GetType() == typeof(char))
				return IsRecommended(propertyName, (char)value, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(byte))
				return IsRecommended(propertyName, (byte)value, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(ushort))
				return IsRecommended(propertyName, (ushort)value, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(uint))
				return IsRecommended(propertyName, (uint)value, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(ulong))
				return IsRecommended(propertyName, (ulong)value, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(sbyte))
				return IsRecommended(propertyName, (sbyte)value, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(short))
				return IsRecommended(propertyName, (short)value, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(int))
				return IsRecommended(propertyName, (int)value, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(long))
				return IsRecommended(propertyName, (long)value, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(float))
				return IsRecommended(propertyName, (float)value, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(double))
				return IsRecommended(propertyName, (double)value, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(decimal))
				return IsRecommended(propertyName, (decimal)value, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(CcVector3d))
				return IsRecommended(propertyName, (CcVector3d)value, intervalMultiplier, intervalUnit);
			if (value.GetType() == typeof(bool))
				return IsRecommended(propertyName, (bool)value, intervalMultiplier, intervalUnit);

			throw new NotSupportedException();
		}

		/// <summary>
		/// Adds a required-value rule for the property: an empty value fails with the input
		/// prompt followed by the description of the accepted value.
		/// </summary>
		public void Add(string propertyName, string prompt, string acceptedValue)
		{
			this.Add(propertyName, new HashSet<RuleRecord>() {
				Rule.RecordMethodCall(ErrorType.Error, (t, p) => !string.IsNullOrEmpty(p?.ToString()), prompt + " " + acceptedValue)
			});
		}

		/// <summary>
		/// Appends the input rules collection to the existing collection without replacing the equal rules.
		/// </summary>
		/// <param name="second">RulesCollection that contains the second set of the rules.</param>
		public void Append(RulesCollection second)
		{
			// Existing keys win: a key already present keeps its own set and the incoming set is
			// not merged into it. Incoming sets are added by reference, not copied.
			foreach(var item in second)
			{
				if(ContainsKey(item.Key) == false)
					this.Add(item.Key, item.Value);
			}
		}

		public string Dump(string className, string collectionName)
		{
			StringBuilder bld = new StringBuilder();

			// The timestamp is written in UTC in the "u" format, for example "2000-01-31
			// 13:05:00Z".
			bld.AppendFormat("DUMP of {0} -- {1}.{2} -- {3}",
				MethodInfo.GetCurrentMethod().ReflectedType.Name,
				className,
				collectionName,
				DateTime.Now.ToUniversalTime().ToString("u"));
			bld.AppendLine();
			bld.Append(Dump());

			return bld.ToString();
		}

		public string Dump()
		{
			StringBuilder bld = new StringBuilder();

			bld.AppendLine(new string('-', 160));
			// Column widths 40, 12, 22 and 20 must match the padding used by RuleRecord.Dump and
			// the property name column below.
			bld.AppendFormat("{0,-40}{1,-12}{2,-22}{3,-20}{4}", "Property name", "Error type", "Rule type", "Validation method", "Rule parameters");
			bld.AppendLine();
			bld.AppendLine(new string('-', 160));
			foreach (var item in this)
			{
				bool firstRecord = true;
				// A null rule set prints no rows, only the blank separator line.
				foreach(RuleRecord record in item.Value ?? new HashSet<RuleRecord>())
				{
					if (firstRecord)
					{
						bld.AppendFormat("{0,-40}", item.Key);
						firstRecord = false;
					} else
					{
						// Only the first rule of a property shows its name; following rows are
						// padded to keep the columns aligned.
						bld.AppendFormat("{0,-40}", "");
					}

					bld.AppendLine(record.Dump());
				}
				bld.AppendLine();
			}

			return bld.ToString();
		}
		#endregion

	}
}
