using System;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Represents a collection of math constants, methods and double and int extensions that help the user to work with the geometry objects.
    /// such as vectors, points, local coordinate systems, curves, surfaces, edges, fields, meshes (FEMs), volumes, interfaces, joints or solids.
    /// </summary>
    public static class CcMath
    {
        /// <summary>
        /// The smallest length to percept.
        /// </summary>
        internal const double MinimalLength = 0.001;

        /// <summary> The smallest length to percept under real conditions. Safe tolerance to 
        /// avoid math exceptions when comparing doubles. It can be understanded as something irrelevant
        /// at the time of being making a calculus with points, curves or solids.</summary>
        public const double CoordinateTolerance = 0.0005;
        /// <summary> The smallest factor to percept under real conditions. </summary>
        public const double FractionalTolerance = 1e-5;

        /// <summary> The smallest length to percept under real conditions as an available safe distance between a planar 
        /// point coordinate or vector calculation and the plane.</summary>
        public const double PlanarityTolerance = 0.0005;

        /// <summary>
        /// Infinite.
        /// </summary>
        internal const double HugeLength = 1E+20;

        /// <summary>
        /// Safe tolerance to avoid math exceptions when comparing doubles. It can be understanded as 0.
        /// </summary>
        public const double ZeroTolerance = 2.328306436538696289E-10;

        /// <summary>
        /// Rounding error tolerance.
        /// </summary>
        public const double RoundingErrorTolerance = 1E-15;

        /// <summary>
        /// Min positive value for double.
        /// </summary>
        public const double PositiveDoubleMinValue = 2.2250738585072014E-308;

        /// <summary>
        /// Square root epsilon.
        /// </summary>
        public const double SqrtEpsilon = 1.490116119385E-08;

        /// <summary> Unset int value. </summary>
        public const int UnsetInt = -1234321012;

        /// <summary> Unset double value. </summary>
        public const double UnsetDouble = -1.23432101234321E+308;

        /// <summary> Unset float value. </summary>
        public const float UnsetFloat = -1.234321E+38F;

        /// <summary> Unset float value. </summary>
        public const float UnsetSingle = -1.234321E+38F;

        /// <summary>
        /// NaN never compares equal, even to NaN. An infinity is equal only to an infinity of the
        /// same sign.
        /// </summary>
        public static bool EpsilonEquals(this double x, double y, double epsilon)
        {
            if (double.IsNaN(x) || double.IsNaN(y))
                return false;
            if (double.IsPositiveInfinity(x))
                return double.IsPositiveInfinity(y);
            if (double.IsNegativeInfinity(x))
                return double.IsNegativeInfinity(y);
            // When both values are within epsilon of zero, the difference test is strict, which
            // makes it slightly tighter than the general branch.
            if (Math.Abs(x) < epsilon && Math.Abs(y) < epsilon)
                return Math.Abs(x - y) < epsilon;
            return x >= (y - epsilon) && x <= (y + epsilon);
        }

        /// <summary>
        /// This is the single-precision counterpart of the double overload, with the same rules.
        /// </summary>
        public static bool EpsilonEquals(this Single x, Single y, Single epsilon)
        {
            if (Single.IsNaN(x) || Single.IsNaN(y))
                return false;
            if (Single.IsPositiveInfinity(x))
                return Single.IsPositiveInfinity(y);
            if (Single.IsNegativeInfinity(x))
                return Single.IsNegativeInfinity(y);
            if (Math.Abs(x) < epsilon && Math.Abs(y) < epsilon)
                return Math.Abs(x - y) < epsilon;
            return x >= (y - epsilon) && x <= (y + epsilon);
        }

        /// <summary>
        /// Determines whether or not the value of the int variable is different from the global UnsetInt value.
        /// </summary>
        /// <returns>true if the value of parameter value is different from the UnsetInt value, 
        /// false otherwise.</returns>
        public static bool IsValidInt(int value)
        {
            return (value != UnsetInt);
        }

        /// <summary>
        /// Determines whether or not the value of the double variable amount is different from the global UnsetDoubleValue property.
        /// </summary>
        /// <returns>true if the value of parameter amount is different from the UnsetDouble value and is finite, 
        /// false otherwise.</returns>
        public static bool IsValidDouble(this double value)
        {
            // Treats the UnsetDouble sentinel, NaN and both infinities as invalid.
            return (value != UnsetDouble) && !double.IsInfinity(value) && !double.IsNaN(value);
        }

        /// <summary>
        /// Determines whether or not the value of the double variable amount is different 
        /// from the global UnsetDoubleValue and have non-negative value property.
        /// </summary>
        /// <returns>
        /// true if the value of the double is a non-negative value other than UnsetDouble,
        /// false otherwise.
        /// </returns>
        public static bool IsValidNonNegativeDouble(this double value)
        {
            if ((value == UnsetDouble) || double.IsInfinity(value) || double.IsNaN(value))
            {
                return false;
            }
            return (value >= 0);
        }

        /// <summary>
        /// Determines whether or not the value of the double variable amount is different 
        /// from the global UnsetDoubleValue and have positive value property.
        /// </summary>
        /// <returns>
        /// true if the value of the double is a positive value other than UnsetDouble and different,
        /// false otherwise.
        /// </returns>
        public static bool IsValidPositiveDouble(this double value)
        {
            if ((value == UnsetDouble) || double.IsInfinity(value) || double.IsNaN(value))
            {
                return false;
            }
            // Positive here means greater than double.Epsilon, so the smallest subnormal value is
            // rejected.
            return (value > double.Epsilon);
        }

        /// <summary>
        /// Determines whether or not the value of the float variable is different from the global UnsetFloat value.
        /// </summary>
        /// <returns>true if the value of parameter value is different from the UnsetFloat value (-1.234321E+38), 
        /// false otherwise.</returns>
        public static bool IsValidFloat(float value)
        {
            return (value != UnsetFloat) && !float.IsInfinity(value) && !float.IsNaN(value);
        }

        /// <summary>
        /// Determines whether or not the value of the float variable is different from the global UnsetSingle value.
        /// </summary>
        /// <returns>true if the value of parameter value is different from the UnsetSingle value (-1.234321E+38), 
        /// false otherwise.</returns>
        public static bool IsValidSingle(float value)
        {
            return (value != UnsetSingle) && !float.IsInfinity(value) && !float.IsNaN(value);
        }

        /// <summary>
        /// Computes sqrt(a²+b²) without squaring the larger value, which avoids overflow. For a=3
        /// and b=4, this gives 4·sqrt(1+0.5625) = 5.
        /// </summary>
        public static double SafeHypotenuse(double a, double b)
        {
            a = Math.Abs(a);
            b = Math.Abs(b);

            double temp;
            if (b > a)
            {
                temp = a;
                a = b;
                b = temp;
            }
            // Below double.Epsilon, dividing by a is avoided. Both inputs are then tiny, and the
            // larger one is returned.
            if (a > double.Epsilon)
            {
                temp = 1 / a;
                b *= temp;
                return a * Math.Sqrt(1 + b * b);
            }

            return (a > 0) && (!double.IsInfinity(a)) ? a : 0;
        }



        /// <summary>
        /// Clamps a value from above and from below.
        /// </summary>
        /// <param name="value">The value to clamp.</param>
        /// <param name="bound1">One of the bounds.</param>
        /// <param name="bound2">The other bound.</param>
        /// <returns> If value is greater than the higher bound, the latter. 
        /// If value is less than the lower bound, the latter. Otherwise, value.</returns>
        public static int Clamp(int value, int bound1, int bound2)
        {
            int low = bound1, high = bound2;
            // The bounds may be given in either order.
            if (bound1 > bound2)
            {
                low = bound2;
                high = bound1;
            }
            if (value > high) value = high;
            if (value < low) value = low;
            return value;
        }

        /// <summary>
        /// Clamps a value from above and from below.
        /// </summary>
        /// <param name="value">The value to clamp.</param>
        /// <param name="bound1">One of the bounds.</param>
        /// <param name="bound2">The other bound.</param>
        /// <returns> If value is greater than the higher bound, the latter. 
        /// If value is less than the lower bound, the latter. Otherwise, value.</returns>
        public static double Clamp(double value, double bound1, double bound2)
        {
            double low = bound1, high = bound2;
            if (bound1 > bound2)
            {
                low = bound2;
                high = bound1;
            }
            if (value > high) value = high;
            if (value < low) value = low;

            return value;
        }

        /// <summary>
        /// Determines if the value is divisible by 2.
        /// </summary>
        /// <returns>True if it is, false otherwise.</returns>
        public static bool IsEven(this int value)
        {
            return value % 2 == 0;
        }

        /// <summary>
        /// Determines if the value is not divisible by 2.
        /// </summary>
        /// <returns>True if it isn't, false otherwise.</returns>
        public static bool IsOdd(this int value)
        {
            return value % 2 != 0;
        }

        /// <summary>
        /// Decreases to closest even value if the value is not 
        /// divisible by 2.
        /// </summary>
        public static int DecreaseToEven(this int value)
        {
            if (value % 2 == 0) return value;
            // Because the value is odd, int.MinValue is even and could never reach this line.
            if (value == int.MinValue) return value;
            return (value - 1);
        }

        /// <summary>
        /// Increases to closest even value if the value is not 
        /// divisible by 2.
        /// </summary>
        public static int IncreaseToEven(this int value)
        {
            if (value % 2 == 0) return value;
            // Keeps int.MaxValue, which is odd, from overflowing. This leaves it odd.
            if (value == int.MaxValue) return value;
            return (value + 1);
        }

        /// <summary>
        /// Decreases to closest odd value if the value is 
        /// divisible by 2.
        /// </summary>
        public static int DecreaseToOdd(this int value)
        {
            if (value % 2 != 0) return value;
            // Keeps int.MinValue from wrapping around on subtraction. This leaves it even.
            if (value == int.MinValue) return value;
            return (value - 1);
        }
        /// <summary>
        /// Increases to closest odd value if the value is 
        /// divisible by 2.
        /// </summary>
        public static int IncreaseToOdd(this int value)
        {
            if (value % 2 != 0) return value;
            // Since int.MaxValue is odd, the check above already returns it.
            if (value == int.MaxValue) return value;
            return (value + 1);
        }

        public static bool IsZero(double value, double tolerance = ZeroTolerance)
        {
            // A zero or negative tolerance is raised to double.Epsilon, so an exact zero always
            // passes.
            tolerance = Math.Max(tolerance, double.Epsilon);
            return Math.Abs(value) <= tolerance ? true : false;
        }
        public static bool IsZero(float value, double tolerance = ZeroTolerance)
        {
            // For the float overload, the tolerance floor is float.Epsilon instead.
            tolerance = Math.Max(tolerance, float.Epsilon);
            return Math.Abs(value) <= tolerance ? true : false;
        }


    }
}
