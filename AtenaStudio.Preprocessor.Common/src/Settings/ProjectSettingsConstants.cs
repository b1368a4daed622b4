/*
 * Holds two validation rule collections for fixed contacts with identical ranges for distance,
 * radius and outside element. One is keyed by SharedSettingsObject property names, the other by
 * AmFixedContactName property names. Each key has an Error record with a wide interval and a
 * Warning record with a narrower one. For example, a distance of 5 lies inside the error range (0,
 * 100) but outside the warning range (0.001, 1). No callbacks are involved.
 */
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Settings {
	/// <summary>
	/// The two collections mirror each other, so a range changed in only one lets the shared
	/// settings and the grid entries accept different values.
	/// </summary>
	public class ProjectSettingsConstants {
		// Declaration of constants for validation rules
		public static RulesCollection CommonFixedContactsRules = new RulesCollection {
			{ nameof(SharedSettingsObject.AmFixedContactsDistance),
				new System.Collections.Generic.HashSet<RuleRecord> {
					Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.LeftOpen(0, 100))),
					Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.LeftOpen(0.001, 1)))
				}
			},
			{ nameof(SharedSettingsObject.AmFixedContactsRadius),
				new System.Collections.Generic.HashSet<RuleRecord> {
					Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.LeftOpen(0, 1000))),
					Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.LeftOpen(0.1, 10)))
				}
			},
			{ nameof(SharedSettingsObject.AmFixedContactsOutsideElement),
				new System.Collections.Generic.HashSet<RuleRecord> {
					Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.LeftOpen(0, 100))),
					Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.LeftOpen(0.001, 1)))
				}
			}
		};

		/// <summary>
		/// The keys come from AmFixedContactName member names, so each grid entry's Distance,
		/// Radius and OutsideElement face the same bounds as the AmFixedContacts properties above.
		/// </summary>
		public static RulesCollection DataGridFixedContactsRules = new RulesCollection {
			{ nameof(AmFixedContactName.Distance),
				new System.Collections.Generic.HashSet<RuleRecord> {
					Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.LeftOpen(0, 100))),
					Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.LeftOpen(0.001, 1)))
				}
			},
			{ nameof(AmFixedContactName.Radius),
				new System.Collections.Generic.HashSet<RuleRecord> {
					Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.LeftOpen(0, 1000))),
					Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.LeftOpen(0.1, 10)))
				}
			},
			{ nameof(AmFixedContactName.OutsideElement),
				new System.Collections.Generic.HashSet<RuleRecord> {
					Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.LeftOpen(0, 100))),
					Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.LeftOpen(0.001, 1)))
				}
			}
		};
	}
}
