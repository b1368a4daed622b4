/*
 * Plot axis settings with a copy constructor that duplicates all four values; new instances
 * default to Resolution 10 and Auto on, with Min and Max zero.
 */
using System;

namespace SARA_Science.CommonModels
{
    [Serializable]
    public class PlotPreferences
    {
        public PlotPreferences()
        {
        }

        public PlotPreferences(PlotPreferences plotPreferences)
        {
            Min = plotPreferences.Min;
            Max = plotPreferences.Max;
            Resolution = plotPreferences.Resolution;
            Auto = plotPreferences.Auto;
        }

        public double Min { get; set; }
        public double Max { get; set; }
        public int Resolution { get; set; } = 10;
        public bool Auto { get; set; } = true;
    }
}
