/*
 * Bit-flag helpers for enums that convert through boxed int values: Append sets the bits of value
 * and Remove clears them. Has needs all of those bits, and HasAny needs at least one.
 */
using System;
namespace AtenaStudio.Utils
{
    public static class EnumExtensions
    {
        public static T Append<T>(this Enum type, T value)
        {
            return (T)((object)((int)(object)type | (int)(object)value));
        }
        public static T Remove<T>(this Enum type, T value)
        {
            return (T)(object)((int)(object)type & ~(int)(object)value);
        }
        public static bool Has<T>(this Enum type, T value)
        {
            // For a value of 0, Has is always true and HasAny is always false.
            return ((int)(object)type & (int)(object)value) == (int)(object)value;
        }
        public static bool HasAny<T>(this Enum type, T value)
        {
            return ((int)(object)type & (int)(object)value) != 0;
        }
    }
}
