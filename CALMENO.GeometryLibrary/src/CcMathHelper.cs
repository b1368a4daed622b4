/*
 * Rounding helpers for doubles, points and vectors. Round rounds each coordinate in place to a
 * fixed number of fractional digits. RoundToSignificantDecimals instead keeps a given number of
 * digits counted from the first nonzero decimal for values between -1 and 1, and uses
 * GetIndexOfFirstValidDecimal to find that digit. ApplyRoundingErrorTolerance rounds to the digit
 * count held in CcSettings. Values below CcSettings.ZeroTolerance become zero in
 * RoundToSignificantDecimals always, and in ApplyRoundingErrorTolerance only on request.
 */
using System;
using System.Globalization;

namespace CALMENO.GeometryLibrary
{
    public static class CcMathHelper
    {
        #region Rounding

        /// <summary>
        /// Both overloads round each component in place through ref. Math.Round with a digit count
        /// uses round-half-to-even by default.
        /// </summary>
        public static void Round(ref OpenTK.Vector3d vector, int decimals)
        {
            vector.X = Math.Round(vector.X, decimals);
            vector.Y = Math.Round(vector.Y, decimals);
            vector.Z = Math.Round(vector.Z, decimals);
        }
        public static void Round(ref CcPoint3d point, int decimals)
        {
            point.X = Math.Round(point.X, decimals);
            point.Y = Math.Round(point.Y, decimals);
            point.Z = Math.Round(point.Z, decimals);
        }

        public static double RoundToSignificantDecimals(double value, int significantDecimals)
        {
            if (System.Math.Abs(value) < CcSettings.ZeroTolerance)
                return 0.0;

            // Values of magnitude 1 or more count digits from the decimal point, so 12.3456 with 2
            // gives 12.35.
            if (value >= 1.0 ||
                value <= -1.0)
                return Math.Round(value, significantDecimals);

            // Smaller values count from the first nonzero decimal. For 0.000123456 with 2, the
            // index is 3, so the value is rounded to 5 decimals, giving 0.00012.
            var index = GetIndexOfFirstValidDecimal(value);

            // A digit count of 15 or more leaves the value unrounded, which keeps within the 0 to
            // 15 range that Math.Round accepts.
            if (index + significantDecimals < _maxNumberOfRoundingDecimals)
            {
                return Math.Round(value, index + significantDecimals);
            }

            return value;
        }
        public static void RoundToSignificantDecimals(ref CcPoint3d point, int significantDecimals)
        {
            point.X = RoundToSignificantDecimals(point.X, significantDecimals);
            point.Y = RoundToSignificantDecimals(point.Y, significantDecimals);
            point.Z = RoundToSignificantDecimals(point.Z, significantDecimals);
        }
        
        
        /// <summary>
        /// Gets a filtered value according to relative rounding error tolerance.
        /// The value is rounded with the fractional digits defined in CcSettings.RoundingErrorTolerance_FractionalDigits global variable.
        /// </summary>
        /// <param name="value">The value that has a rounding error.</param>
        /// <param name="applyZeroTolerance">if set to <c>true</c> [apply zero tolerance].</param>
        /// <returns>The input value possibly rounded.</returns>
        public static double ApplyRoundingErrorTolerance(double value, bool applyZeroTolerance = false)
        {
            if (applyZeroTolerance && Math.Abs(value) < CcSettings.ZeroTolerance)
            {
                return 0;
            }

            // A negative digit count switches the rounding off, since Math.Round rejects negative
            // digit counts.
            if (CcSettings.RoundingErrorTolerance_FractionalDigits < 0)
            {
                return value;
            }

            return Math.Round(value, CcSettings.RoundingErrorTolerance_FractionalDigits);
        }
        #endregion

        #region PRIVATE
        private static readonly int _maxNumberOfRoundingDecimals = 15;
        #endregion
        /// <summary>
        /// Returns the base-10 exponent of a positive value: 123.4 gives 2 and 0.05 gives -2.
        /// </summary>
        public static int GetNumberOfIntegers(double value)
        {
            return (int)Math.Floor(Math.Log10(value));
        }

        /// <summary>
        /// Formats the value as a decimal in invariant culture, so the separator is '.' and no
        /// exponent notation appears. It then returns the zero-based position of the first nonzero
        /// digit after the separator, so 0.0042 gives 2. It returns -1 when there is no separator
        /// or every decimal is zero.
        /// </summary>
        public static int GetIndexOfFirstValidDecimal(double value)
        {
            var str = Convert.ToDecimal(value).ToString(CultureInfo.InvariantCulture);
            var separator = NumberFormatInfo.InvariantInfo.NumberDecimalSeparator;

            var sepIndex = str.IndexOf(separator);
            if (sepIndex >= 0)
            {
                for (int i = sepIndex + 1; i < str.Length; i++)
                {
                    if (Char.IsDigit(str[i]) && str[i] != '0')
                    {
                        return i - sepIndex - 1;
                    }
                }
            }

            return -1;
        }
    }
}
