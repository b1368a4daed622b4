/*
 * Supplies the default values and validation rules for the common macro element settings, both
 * keyed by the property names of MacroElementCommonProperties. Each numeric rule pairs an Error
 * record with a wide interval and a Warning record with a narrower one inside it. For example, a
 * LayerWidth of 5000 lies inside the error range (0, 1000000) but outside the warning range (0,
 * 1000). The private static methods are callbacks that the rule records reference. They read or
 * write the shared Validator message state, and most of them take the object under check from
 * ActiveState.ValidatedObject rather than from their param, so that object must be set before the
 * rules run.
 */
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using CALMENO.GeometryLibrary;
using System.Collections.Generic;
using System.IO;

namespace AtenaStudio.Preprocessor.Settings {
	// Declaration of constants for default values and validation rules
	/// <summary>
	/// Represents a set of constants for default values and validation rules for common macro element settings.
	/// </summary>
	public sealed class MacroElementCommonConstants {
		// Declaration of constants for default values
		/// <summary>
		/// Represents a collection of default values for various macro element common properties.
		/// </summary>
		public static Dictionary<string, object> DefaultValues = new Dictionary<string, object> {
			[nameof(MacroElementCommonProperties.TrajectoryDefinition)] = TrajectoryDefinition.GCode,
			[nameof(MacroElementCommonProperties.LayerWidth)] = 0.02,
			[nameof(MacroElementCommonProperties.LayerWidthUnit)] = "cm",
			[nameof(MacroElementCommonProperties.LayerThickness)] = 0.01,
			[nameof(MacroElementCommonProperties.LayerThicknessUnit)] = "cm",
			[nameof(MacroElementCommonProperties.MaxRelativeHeight)] = 0.01,
			[nameof(MacroElementCommonProperties.MaxRelativeHeightUnit)] = "cm",
			[nameof(MacroElementCommonProperties.MinRelativeHeight)] = 0,
			[nameof(MacroElementCommonProperties.MinRelativeHeightUnit)] = "cm",
			[nameof(MacroElementCommonProperties.PrintingDirectionType)] = Printer3dDirectionType.Z,
			[nameof(MacroElementCommonProperties.CanSimplifyVerticalDirection)] = false,
			[nameof(MacroElementCommonProperties.CanSimplifyHorizontalDirection)] = false,
			[nameof(MacroElementCommonProperties.SimplifyHorizontalDirection)] = 0.5,
			[nameof(MacroElementCommonProperties.SimplifyHorizontalDirectionUnit)] = "cm",
			[nameof(MacroElementCommonProperties.SimplifyVerticalDirection)] = 0.5,
			[nameof(MacroElementCommonProperties.SimplifyVerticalDirectionUnit)] = "cm",
			[nameof(MacroElementCommonProperties.IsVariableThickness)] = false,
			[nameof(MacroElementCommonProperties.VariableThicknessMinAngle)] = CcAngle.ToRadians(45.572996),
			[nameof(MacroElementCommonProperties.VariableThicknessMinAngleUnit)] = "deg",
			[nameof(MacroElementCommonProperties.VariableThicknessMinCoefficient)] = 0.5,
			[nameof(MacroElementCommonProperties.VariableThicknessMaxCoefficient)] = 1.5,
			[nameof(MacroElementCommonProperties.IsVariableThicknessConstantVolume)] = false
		};

		// Declaration of constants for validation rules
		/// <summary>
		/// Represents a collection of validation rules for common macro element properties.
		/// </summary>
		public static RulesCollection Rules = new RulesCollection {
			{ nameof(MacroElementCommonProperties.MaxRelativeHeight),
				new HashSet<RuleRecord> {
					Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.LeftOpen(0, 1000000))),
					Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.LeftOpen(0, 1000)))
				}
			},
			{ nameof(MacroElementCommonProperties.LayerThickness),
				new HashSet<RuleRecord> {
					Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.LeftOpen(0, 1000000))),
					Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.LeftOpen(0, 1000)))
				}
			},
			{ nameof(MacroElementCommonProperties.LayerWidth),
				new HashSet<RuleRecord> {
					Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.LeftOpen(0, 1000000))),
					Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.LeftOpen(0, 1000)))
				}
			},
			{ nameof(MacroElementCommonProperties.SimplifyHorizontalDirection),
				new HashSet<RuleRecord> {
					Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.LeftOpen(0, 1000), IsSimplifyHorizontalDirection)),
					Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.LeftOpen(0, 10), IsSimplifyHorizontalDirection))
				}
			},
			{ nameof(MacroElementCommonProperties.SimplifyVerticalDirection),
				new HashSet<RuleRecord> {
					Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.LeftOpen(0, 1000),IsSimplifyVerticalDirection)),
					Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.LeftOpen(0, 10),IsSimplifyVerticalDirection))
				}
			},
			{ nameof(MacroElementCommonProperties.TrajectoryPath),
				new HashSet<RuleRecord> {
					Rule.Record(ErrorType.Error, Rule.MethodCall(ValidateFile))
				}
			},
			{ nameof(MacroElementCommonProperties.PrintingDirection),
				new HashSet<RuleRecord> {
					Rule.Record(ErrorType.Error, Rule.MethodCall(ValidateDirection, IsActivePrintingDirectionByVector))
				}
			}
		};

		/// <summary>
		/// Fails with the NoZeroCoefficients message at the given severity when the printing
		/// direction vector is zero, and passes for any other vector. Its record also carries
		/// IsActivePrintingDirectionByVector.
		/// </summary>
		private static bool ValidateDirection(ErrorType errorType, object param) {
			// A direct cast, so a param of any other type throws instead of failing validation.
			var direction = (CcVector3d)param;
			if (direction.IsZero) {
				Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reports the CanSimplifyHorizontalDirection flag of the object under validation. Both
		/// interval records of SimplifyHorizontalDirection receive this callback next to their
		/// ranges.
		/// </summary>
		private static bool IsSimplifyHorizontalDirection(ErrorType errorType, object param) {
			// Starts from an empty message list, since this callback only returns a flag and
			// builds no message of its own.
			Validator.ClearMessages();

			// The object comes from shared static state, not from param, so ActiveState must point
			// at the settings being validated.
			var properties = ActiveState.ValidatedObject as MacroElementCommonProperties;
			return properties.CanSimplifyHorizontalDirection;
		}

		/// <summary>
		/// Vertical counterpart of IsSimplifyHorizontalDirection, reading
		/// CanSimplifyVerticalDirection for the SimplifyVerticalDirection records.
		/// </summary>
		private static bool IsSimplifyVerticalDirection(ErrorType errorType, object param) {
			Validator.ClearMessages();

			var properties = ActiveState.ValidatedObject as MacroElementCommonProperties;
			return properties.CanSimplifyVerticalDirection;
		}

		/// <summary>
		/// Returns true only when PrintingDirectionType is Vector. With the default type Z it
		/// returns false.
		/// </summary>
		private static bool IsActivePrintingDirectionByVector(ErrorType errorType, object param) {
			Validator.ClearMessages();

			var properties = ActiveState.ValidatedObject as MacroElementCommonProperties;
			return properties.PrintingDirectionType == Printer3dDirectionType.Vector;
		}

		/// <summary>
		/// Checks that the trajectory file exists. It uses AbsoluteTrajectoryPath of the validated
		/// object even though the rule is keyed by TrajectoryPath.
		/// </summary>
		private static bool ValidateFile(ErrorType errorType, object param) {
			Validator.ClearMessages();

			var properties = ActiveState.ValidatedObject as MacroElementCommonProperties;

			// When the validated object is not a MacroElementCommonProperties, the check passes
			// without a message.
			if (properties == null)
				return true;

			var filePath = properties.AbsoluteTrajectoryPath;
			// An empty or whitespace path formats FileNotFound with an empty file name and the
			// project directory, so the message points at the project folder.
			if (string.IsNullOrWhiteSpace(filePath)) {
				Validator.BuildMessages(errorType, string.Format(Validation.FileNotFound, "", ProjectSettings.Instance.ProjectDirectoryPath));
				return false;
			}

			// File.Exists is false for a directory or a missing file. For a path like
			// /data/part.gcode the message receives part.gcode and /data.
			if (!File.Exists(filePath)) {
				Validator.BuildMessages(errorType, string.Format(Validation.FileNotFound, Path.GetFileName(filePath), Path.GetDirectoryName(filePath)));
				return false;
			}
			return true;
		}
	}
}
