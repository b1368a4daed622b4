using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace SARA_Science.Utils
{
    public static class EnumUtils
    {
        /// <summary>
        /// The comma-separated names of a value's Description, one per language.
        /// </summary>
        static string[] DescriptionValues(Enum value)
        {
            var attribute = value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>();
            return attribute == null ? new[] { value.ToString() } : attribute.Description.Split(',');
        }

        /// <summary>
        /// The value whose Description holds the text in any language; null where none does.
        /// </summary>
        public static T? FindEnumByDescirption<T>(string description) where T : struct, Enum
        {
            foreach (T value in Enum.GetValues(typeof(T)))
                if (DescriptionValues(value).Any(d => d.Trim() == description))
                    return value;
            return null;
        }

        /// <summary>
        /// The value's name in the language at the index.
        /// </summary>
        public static string GetDescriptionValueByIndex(Enum value, int index)
        {
            return DescriptionValues(value)[index].Trim();
        }
    }
}
