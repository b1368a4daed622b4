/*
 * Holds the shared default values and validation rules for construction-process properties.
 * DefaultValues maps property names to initial values and their unit strings. Rules maps property
 * names to sets of interval checks, where a value outside the wider range is an error and one
 * outside a narrower range is only a warning.
 */
using AtenaStudio.Common.Validation;
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
	public static class AmConstructionProcessConstants
	{
		public static readonly Dictionary<string, object> DefaultValues = new Dictionary<string, object>
		{
			{ "Velocity", 0.12D },
			{ "VelocityUnit", "m/min" },
			{ "TimeBetweenLayers", 0 },
			{ "TimeBetweenLayersUnit", "sec" },
			{ "InterfaceThickness", 0.001D },
			{ "InterfaceThicknessUnit", "mm"},
			{ "AssignableToMacroElement", true },
			{ "OverwriteMacroElementProperties", false }
		};

		/// <summary>
		/// Each set pairs an Error rule on a wide closed interval with, for Velocity, a Warning
		/// rule on a narrower one. For example, a Velocity of 500 passes the error range [0, 10000]
		/// but fails the warning range [0, 100], so it yields a warning.
		/// </summary>
		public static RulesCollection Rules = new RulesCollection
		{
			{ 
				"Velocity", 
				new HashSet<RuleRecord>()
				{
					Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.Closed(0, 10000))),
					Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.Closed(0, 100))),
				}
			},
			{
				"StartTime",
				new HashSet<RuleRecord>()
				{
					Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.Closed(0, 100000000))),
				}
			},
			{
				"TimeBetweenLayers",
				new HashSet<RuleRecord>()
				{
					Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.Closed(0, 100000000))),
				}
			}
		};
	}
}
