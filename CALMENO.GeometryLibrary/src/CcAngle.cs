using System;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Represents a collection of definitions of an angle and constants that help the user 
    /// to work with angles such as with those represented by floating point numbers under radians.
    /// </summary>
    public static class CcAngle
    {
        /// <summary>
        /// The smallest angle to percept.
        /// </summary>
        internal const double MinimalAngleDegrees = 1.0;

        /// <summary> The smallest angle to percept. </summary>
        internal const double MinimalAngle = 0.017453292519943295;

        /// <summary> The smallest angle to percept. </summary>
        public const double AngleTolerance = 1e-5;

        /// <summary>Universal unit circle and sine-cosine constant.</summary>
        public const double PI = 3.1415926535897932384626433832795;

        /// <summary>Returns a double multiple of PI.</summary>
        public const double DoublePI = 6.283185307179586476925286766559;

        /// <summary> Returns a double used in calculus of radians to degrees and vice-versa. </summary>
        public const double RadiansToDegreesFactor = 180 / PI;

        /// <summary> Returns a double used in calculus of degrees to radians and vice-versa.   </summary>
        public const double DegreesToRadiansFactor = PI / 180;

        /// <summary> Π/6 </summary>
        public const double Deg30 = Deg60 / 2;
        /// <summary> Π/4 </summary>
        public const double Deg45 = Deg90 / 2;
        /// <summary> Π/3 </summary>
        public const double Deg60 = 1.0471975511965976;
        /// <summary> Π/2 </summary>
        public const double Deg90 = Deg180 / 2;
        /// <summary> 2Π/3 </summary>
        public const double Deg120 = 2.0943951023931957;
        /// <summary> 3Π/4 </summary>
        public const double Deg135 = 2.356194490192345;
        /// <summary> 5Π/6 </summary>
        public const double Deg150 = 2.6179938779914944;
        /// <summary> Π </summary>
        public const double Deg180 = PI;

        /// <summary> 7Π/6 </summary>
        public const double Deg210 = 3.665191429188092;
        /// <summary> 5Π/4 </summary>
        public const double Deg225 = 3.9269908169872414;
        /// <summary> 4Π/3 </summary>
        public const double Deg240 = 4.1887902047863905;

        /// <summary> 3Π/2 </summary>
        public const double Deg270 = 4.71238898038469;
        /// <summary> 5Π/3 </summary>
        public const double Deg300 = 5.235987755982989;
        /// <summary> 7Π/4 </summary>
        public const double Deg315 = 5.497787143782138;
        /// <summary> 11Π/6 </summary>
        public const double Deg330 = 5.759586531581287;
        /// <summary> 2Π </summary>
        public const double Deg360 = DoublePI;

        /// <summary> Returns the number of radians equivalent to an angle represented by degrees. </summary>
        public static double ToRadians(double degrees)
        {
            return degrees * DegreesToRadiansFactor;
        }

        public static double ToDegrees(double radians)
        {
            return radians * RadiansToDegreesFactor;
        }

        /// <summary>
        /// Determines if the value given is below 2Π (six and half and something radians).
        /// </summary>
        public static bool IsValid(double angle)
        {
            if (!CcMath.IsValidDouble(angle))
            {
                return false;
            }
            // Accepts values from about -2π to 2π, with ZeroTolerance of slack at both ends.
            return (angle + CcSettings.ZeroTolerance >= -DoublePI) && (angle - CcSettings.ZeroTolerance <= DoublePI);
        }

        public static bool IsValidArcAngle(double angle)
        {
            if (!CcMath.IsValidDouble(angle))
            {
                return false;
            }
            return (angle >= -DoublePI - CcSettings.ZeroTolerance) && (angle <= DoublePI + CcSettings.ZeroTolerance);
        }

        /// <summary>
        /// Corrects the value by subtracting 2Π as times as it needs.
        /// </summary>
        public static double Correct(double angle)
        {
            // Angles already within ±2π, including exactly ±2π, are returned unchanged, so a value
            // of 2π is not wrapped to 0.
            if (angle >= -DoublePI && angle <= DoublePI)
            {
                return angle;
            }

            double result = Math.Abs(angle);
            int i = (int)(result / DoublePI);
            // Keeps the sign while removing whole turns. For example, -7.0 becomes -(7.0 - 2π) ≈
            // -0.717.
            result -= i * DoublePI;
            return Math.Sign(angle) * result;
        }

        /// <summary>
        /// Corrects the value by subtracting 360 as times as it needs.
        /// </summary>
        public static double CorrectDegrees(double angle)
        {
            // Works like Correct, but in degrees. For example, 370 becomes 10 and -725 becomes -5.
            if (angle >= -360 && angle <= 360)
            {
                return angle;
            }

            double result = Math.Abs(angle);
            int i = (int)(result / 360);
            result -= i * 360;
            return Math.Sign(angle) * result;
        }

        /// <summary>
        /// Determines if the angle is zero.
        /// </summary>
        /// <returns>True if the angle is zero, false otherwise.</returns>
        public static bool IsZero(double angle)
        {
            // Uses an exact comparison. A value of exactly 2π is not wrapped, so it does not count
            // as zero.
            return Math.Abs(Correct(angle)) == 0;
        }

        /// <summary>
        /// Determines if the angle is zero.
        /// </summary>
        /// <returns>True if the angle is zero, false otherwise.</returns>
        public static bool IsZero(double angle, double tolerance)
        {
            return Math.Abs(Correct(angle)) <= tolerance;
        }

        /// <summary>
        /// Determines if the angle is acute.
        /// </summary>
        /// <returns>True if the angle is acute, false otherwise.</returns>
        public static bool IsAcute(double angle)
        {
            return Math.Abs(Correct(angle)) < Deg90;
        }

        /// <summary>
        /// Determines if the angle is right.
        /// </summary>
        /// <returns>True if the angle is right, false otherwise.</returns>
        public static bool IsRight(double angle)
        {
            // The exact comparisons here hold only for the bit-exact constant. Use the tolerance
            // overload for computed angles.
            return Math.Abs(Correct(angle)) == Deg90;
        }
        
        /// <summary>
        /// Determines if the angle is right.
        /// </summary>
        /// <returns>True if the angle is right, false otherwise.</returns>
        public static bool IsRight(double angle, double tolerance)
        {
            // Correct keeps the sign of the angle, so its magnitude is compared, and -π/2 is seen as a right angle here.
            return Math.Abs(Math.Abs(Correct(angle)) - Deg90) <= tolerance;
        }

        /// <summary>
        /// Determines if the angle is obtuse.
        /// </summary>
        /// <returns>True if the angle is obtuse, false otherwise.</returns>
        public static bool IsObtuse(double angle)
        {
            var result = Math.Abs(Correct(angle));
            return result > Deg90 && result < Deg180;
        }

        /// <summary>
        /// Determines if the angle is straight.
        /// </summary>
        /// <returns>True if the angle is straight, false otherwise.</returns>
        public static bool IsStraight(double angle)
        {
            return Math.Abs(Correct(angle)) == Deg180;
        }

        /// <summary>
        /// Determines if the angle is straight.
        /// </summary>
        /// <returns>True if the angle is straight, false otherwise.</returns>
        public static bool IsStraight(double angle, double tolerance)
        {
            return Math.Abs(Math.Abs(Correct(angle)) - Deg180) <= tolerance;
        }

        /// <summary>
        /// Determines if the angle is reflex.
        /// </summary>
        /// <returns>True if the angle is reflex, false otherwise.</returns>
        public static bool IsReflex(double angle)
        {
            var result = Math.Abs(Correct(angle));
            // Because Correct keeps angles within ±2π, a full turn of 2π falls outside this range.
            return result > Deg180 && result < Deg360;
        }

        /// <summary>
        /// Determines if the angle is right-reflex.
        /// </summary>
        /// <returns>True if the angle is right-reflex, false otherwise.</returns>
        public static bool IsRightReflex(double angle)
        {
            return Math.Abs(Correct(angle)) == Deg270;
        }

        /// <summary>
        /// Determines if the angle is right-reflex.
        /// </summary>
        /// <returns>True if the angle is right-reflex, false otherwise.</returns>
        public static bool IsRightReflex(double angle, double tolerance)
        {
            return Math.Abs(Math.Abs(Correct(angle)) - Deg270) <= tolerance;
        }

        /// <summary>
        /// Determines if the angle is full.
        /// </summary>
        /// <returns>True if the angle is full, false otherwise.</returns>
        public static bool IsFull(double angle)
        {
            return Math.Abs(Correct(angle)) == Deg360;
        }

        /// <summary>
        /// Determines if the angle is full.
        /// </summary>
        /// <returns>True if the angle is full, false otherwise.</returns>
        public static bool IsFull(double angle, double tolerance)
        {
            return Math.Abs(Math.Abs(Correct(angle)) - Deg360) <= tolerance;
        }

        /// <summary>
        /// Determines if the angle is obligue. An obligue angle is an angle different from 
        /// zero, right, straight, right-reflex and full.
        /// </summary>
        /// <returns>True if the angle is obligue, false otherwise.</returns>
        public static bool IsObligue(double angle)
        {
            var result = Math.Abs(Correct(angle));

            // Every check uses exact equality, so angles that are only close to these values still
            // count as oblique.
            if (result == 0) return false;
            if (result == Deg90) return false;
            if (result == Deg180) return false;
            if (result == Deg270) return false;
            if (result == Deg360) return false;

            return true;
        }
    }
}
