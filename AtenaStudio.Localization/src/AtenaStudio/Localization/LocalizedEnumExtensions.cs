using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace AtenaStudio.Localization
{
    /// <summary>
    /// Builds the localized choice lists of enum values from the Display attributes of their members.
    /// </summary>
    public static class LocalizedEnumExtensions
    {
        /// <summary>
        /// All values of the enum type, in declaration order.
        /// </summary>
        public static IEnumerable<LocalizedEnumItem> GetLocalized(this Type enumType)
        {
            return enumType.GetFields(BindingFlags.Public | BindingFlags.Static).Select(createItem);
        }

        /// <summary>
        /// The values of the enum type that the filter holds (as enum values or their numbers), in
        /// declaration order.
        /// </summary>
        public static IEnumerable<LocalizedEnumItem> GetLocalized<T>(this Type enumType, IEnumerable<T> filter)
        {
            var numbers = new HashSet<long>(filter.Select(f => Convert.ToInt64(f)));
            return enumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => numbers.Contains(Convert.ToInt64(f.GetValue(null))))
                .Select(createItem);
        }

        /// <summary>
        /// One item for each of the given values, in their order.
        /// </summary>
        public static IEnumerable<LocalizedEnumItem> GetLocalized<T>(this IEnumerable<T> values) where T : Enum
        {
            return values.Select(v => createItem(typeof(T).GetField(v.ToString())));
        }

        private static LocalizedEnumItem createItem(FieldInfo field)
        {
            var display = field.GetCustomAttribute<DisplayAttribute>(false);
            var name = display?.GetName() ?? field.Name;
            return new LocalizedEnumItem((Enum)field.GetValue(null), name, display?.GetDescription());
        }
    }
}
