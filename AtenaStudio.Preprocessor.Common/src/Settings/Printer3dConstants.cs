using System.Collections.Generic;
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Settings {
	// Declaration of constants for default values and validation rules
	/// <summary>
	/// Represents a set of constants for default values and validation rules for 3D printer settings.
	/// </summary>
	public sealed class Printer3dConstants {
		// Declaration of constants for default values
		/// <summary>
		/// Represents a collection of default values for various 3D printer properties.
		/// </summary>
		public static Dictionary<string, object> DefaultValues = new Dictionary<string, object> {};
		/// <summary>
		/// Both collections are empty, so printer settings add no defaults or rules of their own;
		/// the nested common and mesh properties carry theirs.
		/// </summary>
		public static RulesCollection Rules = new RulesCollection {};
	}
}
