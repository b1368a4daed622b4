namespace RennoVex
{
    /// <summary>
    /// The rest of ColorScaleSettings: reading and writing the scale of the native post-process
    /// object (stubs/RennoVex.Native). Without one, a scale read from it gets the default layout
    /// and colours, and writing it fails.
    /// </summary>
    public partial class ColorScaleSettings
    {
        private const int defaultNumberOfThresholds = 10;

        public unsafe ColorScaleSettings(CCPostProcess* postProcess, ColorScaleTypes colorScaleType, bool drawIsoAreas, ResultType resultType)
            : this(postProcess, resultType)
        {
            this.colorScaleType = colorScaleType;
            this.drawIsoAreas = drawIsoAreas;
        }

        private unsafe void initCommonProperties(CCPostProcess* postProcess, bool ignorePostProcessSettings)
        {
            valueAlignType = ValueAlignTypes.Left;
            valueFormatType = ValueFormatTypes.Automatic;
            precision = 2;
            autoPrecision = true;
            highlightControlValues = true;
        }

        /// <summary>No thresholds can be read without the native object: the default count, all checked.</summary>
        private unsafe void loadCurrentThresholds(CCPostProcess* postProcess)
        {
            numberOfThresholds = defaultNumberOfThresholds;
            AllocateArrays();
            CheckAllValues(true);
        }

        /// <summary>
        /// Spreads the colours from blue over green to red across the thresholds, or takes the
        /// default thresholds where they are set for the same count.
        /// </summary>
        private void setupDefaultColors()
        {
            for (int i = 0; i < numberOfThresholds; i++)
            {
                if (defaultRedThresholds != null && defaultRedThresholds.Length == numberOfThresholds)
                {
                    redThresholds[i] = defaultRedThresholds[i];
                    greenThresholds[i] = defaultGreenThresholds[i];
                    blueThresholds[i] = defaultBlueThresholds[i];
                }
                else
                {
                    double t = numberOfThresholds > 1 ? (double)i / (numberOfThresholds - 1) : 0;
                    redThresholds[i] = t < 0.5 ? 0 : 2 * t - 1;
                    greenThresholds[i] = t < 0.5 ? 2 * t : 2 - 2 * t;
                    blueThresholds[i] = t < 0.5 ? 1 - 2 * t : 0;
                }
                colorThresholdsCheck[i] = true;
            }
            redAbsMax = greenAbsMax = blueAbsMax = 1;
            redAbsMin = greenAbsMin = blueAbsMin = 0;
        }

        internal unsafe bool SetColorScaleInPostProcessObject(CCPostProcess* postProcess)
        {
            return false;
        }
    }
}
