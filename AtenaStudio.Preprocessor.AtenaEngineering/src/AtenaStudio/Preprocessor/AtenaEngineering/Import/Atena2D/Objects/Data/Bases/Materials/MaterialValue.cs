/*
 * Writes one imported value and its visibility into a named template parameter of a material, and
 * returns whether the value was applied.
 */
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Templating;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases.Materials
{
	internal class MaterialValue
	{
		public static bool Set(Material material, string type, object value, bool visibility = true, bool deserializing = true)
		{
			// The boolean is turned into a visibility string: true gives "normal" and false gives
			// "hide".
			return Set(material, type, value, visibility ? "normal" : "hide", deserializing);
		}
		public static bool Set(Material material, string type, object value, string visibility, bool deserializing)
		{
			double val;
			// Only values whose text parses as a number are checked here, and a parsed NaN is
			// rejected. Strings and booleans do not parse as numbers, so they skip this check.
			if (double.TryParse(value.ToString(), out val))
				if (double.IsNaN(val)) return false;
			if (!material.Parameters.ContainsKey(type)) return false;
			TemplateParameter<Material> templateParameter = material.Parameters[type];
			templateParameter.SetValue(value);
			templateParameter.SetVisibility(visibility);
			return true;
		}
	}
}
