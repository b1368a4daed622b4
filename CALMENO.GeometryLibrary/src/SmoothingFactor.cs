/*
 * Maps a SmoothingQuality to three numeric settings through parallel switch tables; unlisted enum
 * values get the Normal row in each, so the three methods agree for any input.
 */
namespace CALMENO.GeometryLibrary
{
    public static class SmoothingFactor
    {
        public static int ConstantCurvature(SmoothingQuality smoothingQuality)
        {
            // From Reinforcement to Finest the result climbs 12, 24, 48, 72, 96, 120; any value
            // not matched returns 72, as Normal does.
            switch (smoothingQuality)
            {
                case SmoothingQuality.Reinforcement:
                    return 12;
                case SmoothingQuality.Rawest:
                    return 24;
                case SmoothingQuality.Raw:
                    return 48;
                case SmoothingQuality.Normal:
                    return 72;
                case SmoothingQuality.Fine:
                    return 96;
                case SmoothingQuality.Finest:
                    return 120;
                default:
                    return 72;
            }
        }

        public static double VariableCurvature(SmoothingQuality smoothingQuality)
        {
            // This table runs the other way, falling from 30.0 to 3.0 as quality rises; Normal's
            // literal 5 is an int widened to double, equal to the 5.0 default.
            switch (smoothingQuality)
            {
                case SmoothingQuality.Reinforcement:
                    return 30.0;
                case SmoothingQuality.Rawest:
                    return 15.0;
                case SmoothingQuality.Raw:
                    return 7.5;
                case SmoothingQuality.Normal:
                    return 5;
                case SmoothingQuality.Fine:
                    return 3.75;
                case SmoothingQuality.Finest:
                    return 3.0;
                default:
                    return 5.0;
            }
        }

        public static int ControlPoints(SmoothingQuality smoothingQuality)
        {
            // Counts rise from 3 to 18 with quality, and the default of 10 again equals Normal.
            switch (smoothingQuality)
            {
                case SmoothingQuality.Reinforcement:
                    return 3;
                case SmoothingQuality.Rawest:
                    return 5;
                case SmoothingQuality.Raw:
                    return 7;
                case SmoothingQuality.Normal:
                    return 10;
                case SmoothingQuality.Fine:
                    return 12;
                case SmoothingQuality.Finest:
                    return 18;
                default:
                    return 10;
            }
        }
    }
}
