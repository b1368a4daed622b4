/*
 * Extension methods for any entity that has template parameters. They run the entity's on-change
 * script together with each parameter's on-change function, check whether a tab section is
 * visible, and read bool or real parameters as text. Real values are shortened to five significant
 * digits before they are returned.
 */
using System.Linq;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Scripting;
using AtenaStudio.Preprocessor.Helpers;
using System.Windows;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    public static class TemplateExtensions
    {
        public static void ExecuteOnChangeFunctions<T>(this IHasTemplateParameters<T> entity) where T : IProjectEntity, ITemplated<T>
        {
            // Function parameters are left out, and the names are made distinct, so a function
            // shared by several parameters runs once. For example, the names "a", "a", "b" append
            // "\na()\n\nb()\n" to the script.
            var functions = entity.Parameters.Values.Where(p => !(p is FunctionTemplateParameter<T>)).Select(p => p.OnChangeFunction).Distinct();
            var script = entity.OnChangeScript;
            
            // When there are no function names, nothing is executed, not even the entity's own
            // OnChangeScript.
            if (functions.Count() > 0)
            {
                if (script == null)
                    script = string.Empty;

                foreach (var f in functions)
                {
                    script += "\n" + f + "()\n";
                }

                object result;
                // The script result is discarded.
                ScriptingEngine.Instance.Execute(script, false, out result);
            }
        }

        public static bool IsVisibleTabSection<T>(this IHasTemplateParameters<T> entity, string tabSectionName) where T : IProjectEntity, ITemplated<T>
        {
            // A missing section name gives false instead of throwing.
            return entity.TabSections.ContainsKey(tabSectionName) && entity.TabSections[tabSectionName].Visibility == Visibility.Visible;
        }

        public static bool GetBoolParameter<T>(this IHasTemplateParameters<T> entity, string name) where T : IProjectEntity, ITemplated<T>
        {
            // A missing name gives false, because the && stops before the cast.
            return entity.Parameters.ContainsKey(name) && ((entity.Parameters[name]) as BoolTemplateParameter<T>).Value;
        }

        public static string GetRealParameter<T>(this IHasTemplateParameters<T> entity, string name) where T : IProjectEntity, ITemplated<T>
        {
            if (entity.Parameters.ContainsKey(name))
            {
                // "G5" keeps up to five significant digits, so 3.14159265 becomes "3.1416". A
                // missing name returns null.
                return ((entity.Parameters[name]) as RealTemplateParameter<T>).ConvertedValue.ToString("G5");
            }
            return null;
        }

        public static string GetRealParameterWithUnit<T>(this IHasTemplateParameters<T> entity, string name) where T : IProjectEntity, ITemplated<T>
        {
            if (entity.Parameters.ContainsKey(name))
            {
                var parameter = (entity.Parameters[name]) as RealTemplateParameter<T>;
                if (parameter != null)
                {
                    // Unit text goes through ReplacePowerOfBySpecialChar, so 1234.5678 with unit
                    // "m" gives "1234.6 m". Null is returned when the name is missing or the
                    // parameter is not a real parameter.
                    return $"{parameter.ConvertedValue.ToString("G5")} {ConvertHelper.ReplacePowerOfBySpecialChar(parameter.Unit)}";
                }
            }
            return null;
        }
    }
}
