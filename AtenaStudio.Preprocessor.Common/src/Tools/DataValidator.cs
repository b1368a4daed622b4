/*
 * Static checks for numeric ranges, string lengths and e-mail format; each returns a bool instead
 * of throwing.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Tools
{
    public static class DataValidator
    {
        /// <summary>
        /// include chooses closed or open bounds: InRange(0, 10, 10) is true, while InRange(0, 10,
        /// 10, false) is false.
        /// </summary>
        public static bool InRange(int min, int max, int value, bool include = true)
        {
            if (include)
            {
                return value >= min && value <= max ? true : false;
            }
            else
            {
                return value > min && value < max ? true : false;
            }
        }

        public static bool InRange(double min, double max, double value, bool include = true)
        {
            if (include)
            {
                return value >= min && value <= max ? true : false;
            }
            else
            {
                return value > min && value < max ? true : false;
            }
        }

        /// <summary>
        /// Widens both bounds by tolerance and always includes them: InRange(0.0, 1.0, 1.05, 0.1)
        /// is true because 1.05 &lt;= 1.1.
        /// </summary>
        public static bool InRange(double min, double max, double value, double tolerance)
        {
            return value >= min - tolerance && value <= max + tolerance;
        }

        /// <summary>
        /// A null string passes exactly when min is 0, whatever max and include are.
        /// </summary>
        public static bool LengthValid(int min, int max, string value, bool include = true)
        {
            if (value == null)
            {
                return min == 0;
            }

            if (include)
            {
                return value.Length >= min && value.Length <= max ? true : false;
            }
            else
            {
                return value.Length > min && value.Length < max ? true : false;
            }
        }

        /// <summary>
        /// As with LengthValid, a null string passes only for a minimum of 0.
        /// </summary>
        public static bool MinLengthValid(int min, string value, bool include = true)
        {
            if (value == null)
            {
                return min == 0;
            }

            if (include)
            {
                return value.Length >= min;
            }
            else
            {
                return value.Length > min;
            }
        }

        /// <summary>
        /// A null string passes only when max is 0, whatever include says.
        /// </summary>
        public static bool MaxLengthValid(int max, string value, bool include = true)
        {
            if (value == null)
            {
                return max == 0;
            }

            if (include)
            {
                return value.Length <= max;
            }
            else
            {
                return value.Length < max;
            }
        }

        /// <summary>
        /// Hands the check to the DataAnnotations EmailAddressAttribute, creating a new attribute
        /// on each call.
        /// </summary>
        public static bool EmailValid(string email)
        {
            var emailValidator = new EmailAddressAttribute();
            return emailValidator.IsValid(email);
        }
    }
}
