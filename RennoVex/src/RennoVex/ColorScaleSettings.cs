/*
 * Holds how one result type is drawn as a colour scale. It keeps a threshold count with a value,
 * two check flags and red, green and blue parts per threshold, plus absolute colour limits,
 * highlight colours and number formatting. An instance is built by copying another, from a native
 * post-processing object, or from a threshold count with formatting defaults. All three paths size
 * the per-threshold arrays from numberOfThresholds, and copying, checking and comparing loop over
 * that count, so the arrays must stay that long. Class-wide default colours live in static fields
 * that the static constructor fills once.
 */
namespace RennoVex
{
	public partial class ColorScaleSettings
	{
		private ResultType resultType;

		/// <summary>
		/// The six per-threshold arrays are all created by AllocateArrays with numberOfThresholds
		/// elements, and index i in each of them describes the same threshold.
		/// </summary>
		private bool[] valueThresholdsCheck;

		private bool[] colorThresholdsCheck;

		private double[] valueThresholds;

		private double[] redThresholds;

		private double[] greenThresholds;

		private double[] blueThresholds;

		private ColorScaleTypes colorScaleType;

		private bool drawIsoAreas;

		/// <summary>
		/// This is the length of every per-threshold array, but setting NumberOfThresholds does not
		/// resize them, so AllocateArrays must follow, and that clears every entry.
		/// </summary>
		private int numberOfThresholds;

		private ValueFormatTypes valueFormatType;

		private ValueAlignTypes valueAlignType;

		private int maxValueLength;

		private int precision;

		private bool autoPrecision;

		private double valueTrueMin;

		private double valueTrueMax;

		private double redAbsMax;

		private double greenAbsMax;

		private double blueAbsMax;

		private double redAbsMin;

		private double greenAbsMin;

		private double blueAbsMin;

		private double redHighlightValue;

		private double greenHighlightValue;

		private double blueHighlightValue;

		private bool highlightControlValues;

		/// <summary>
		/// These are shared by every instance: the static constructor fills the three colour arrays
		/// and sets the maxima to 1, while the minima keep the default 0.
		/// </summary>
		private static double[] defaultRedThresholds;

		private static double[] defaultGreenThresholds;

		private static double[] defaultBlueThresholds;

		private static double defaultRedAbsMax;

		private static double defaultGreenAbsMax;

		private static double defaultBlueAbsMax;

		private static double defaultRedAbsMin;

		private static double defaultGreenAbsMin;

		private static double defaultBlueAbsMin;

		public ResultType ResultsType => resultType;

		public ColorScaleTypes ColorScaleType
		{
			get
			{
				return colorScaleType;
			}
			set
			{
				colorScaleType = value;
			}
		}

		public bool DrawIsoAreas
		{
			get
			{
				return drawIsoAreas;
			}
			set
			{
				drawIsoAreas = value;
			}
		}

		public int VersionId => 3;

		/// <summary>
		/// The array properties return the stored arrays themselves, so callers can edit entries in
		/// place but cannot change the length.
		/// </summary>
		public bool[] ColorThresholdsCheck => colorThresholdsCheck;

		public bool[] ValueThresholdsCheck => valueThresholdsCheck;

		public double[] ValueThresholds => valueThresholds;

		public double[] RedThresholds => redThresholds;

		public double[] GreenThresholds => greenThresholds;

		public double[] BlueThresholds => blueThresholds;

		public int NumberOfThresholds
		{
			get
			{
				return numberOfThresholds;
			}
			set
			{
				numberOfThresholds = value;
			}
		}

		public ValueFormatTypes ValueFormatType
		{
			get
			{
				return valueFormatType;
			}
			set
			{
				valueFormatType = value;
			}
		}

		public ValueAlignTypes ValueAlignType
		{
			get
			{
				return valueAlignType;
			}
			set
			{
				valueAlignType = value;
			}
		}

		public int MaxValueLength
		{
			get
			{
				return maxValueLength;
			}
			set
			{
				maxValueLength = value;
			}
		}

		public int Precision
		{
			get
			{
				return precision;
			}
			set
			{
				precision = value;
			}
		}

		public bool AutoPrecision
		{
			get
			{
				return autoPrecision;
			}
			set
			{
				autoPrecision = value;
			}
		}

		public double ValueTrueMin
		{
			get
			{
				return valueTrueMin;
			}
			set
			{
				valueTrueMin = value;
			}
		}

		public double ValueTrueMax
		{
			get
			{
				return valueTrueMax;
			}
			set
			{
				valueTrueMax = value;
			}
		}

		public double RedAbsMax
		{
			get
			{
				return redAbsMax;
			}
			set
			{
				redAbsMax = value;
			}
		}

		public double GreenAbsMax
		{
			get
			{
				return greenAbsMax;
			}
			set
			{
				greenAbsMax = value;
			}
		}

		public double BlueAbsMax
		{
			get
			{
				return blueAbsMax;
			}
			set
			{
				blueAbsMax = value;
			}
		}

		public double RedAbsMin
		{
			get
			{
				return redAbsMin;
			}
			set
			{
				redAbsMin = value;
			}
		}

		public double GreenAbsMin
		{
			get
			{
				return greenAbsMin;
			}
			set
			{
				greenAbsMin = value;
			}
		}

		public double BlueAbsMin
		{
			get
			{
				return blueAbsMin;
			}
			set
			{
				blueAbsMin = value;
			}
		}

		public double RedHighlightValue
		{
			get
			{
				return redHighlightValue;
			}
			set
			{
				redHighlightValue = value;
			}
		}

		public double GreenHighlightValue
		{
			get
			{
				return greenHighlightValue;
			}
			set
			{
				greenHighlightValue = value;
			}
		}

		public double BlueHighlightValue
		{
			get
			{
				return blueHighlightValue;
			}
			set
			{
				blueHighlightValue = value;
			}
		}

		public bool HighlightControlValues
		{
			get
			{
				return highlightControlValues;
			}
			set
			{
				highlightControlValues = value;
			}
		}

		/// <summary>
		/// These return the shared static arrays, so writing into them changes the defaults that
		/// every instance sees.
		/// </summary>
		public static double[] DefaultRedThresholds => defaultRedThresholds;

		public static double[] DefaultGreenThresholds => defaultGreenThresholds;

		public static double[] DefaultBlueThresholds => defaultBlueThresholds;

		public static double DefaultRedAbsMax
		{
			get
			{
				return defaultRedAbsMax;
			}
			set
			{
				defaultRedAbsMax = value;
			}
		}

		public static double DefaultGreenAbsMax
		{
			get
			{
				return defaultGreenAbsMax;
			}
			set
			{
				defaultGreenAbsMax = value;
			}
		}

		public static double DefaultBlueAbsMax
		{
			get
			{
				return defaultBlueAbsMax;
			}
			set
			{
				defaultBlueAbsMax = value;
			}
		}

		public static double DefaultRedAbsMin
		{
			get
			{
				return defaultRedAbsMin;
			}
			set
			{
				defaultRedAbsMin = value;
			}
		}

		public static double DefaultGreenAbsMin
		{
			get
			{
				return defaultGreenAbsMin;
			}
			set
			{
				defaultGreenAbsMin = value;
			}
		}

		public static double DefaultBlueAbsMin
		{
			get
			{
				return defaultBlueAbsMin;
			}
			set
			{
				defaultBlueAbsMin = value;
			}
		}

		/// <summary>
		/// Copies setting by setting into new arrays filled element by element, so later edits to
		/// the arrays of one instance do not reach the other. The source's arrays must be at least
		/// as long as its numberOfThresholds.
		/// </summary>
		public ColorScaleSettings(ColorScaleSettings colorScale)
		{
			resultType = colorScale.resultType;
			numberOfThresholds = colorScale.numberOfThresholds;
			// This must come after the count is copied, because AllocateArrays sizes the arrays
			// from numberOfThresholds.
			AllocateArrays();
			for (int i = 0; i < colorScale.numberOfThresholds; i++)
			{
				valueThresholds[i] = colorScale.valueThresholds[i];
				valueThresholdsCheck[i] = colorScale.valueThresholdsCheck[i];
				colorThresholdsCheck[i] = colorScale.colorThresholdsCheck[i];
				redThresholds[i] = colorScale.redThresholds[i];
				greenThresholds[i] = colorScale.greenThresholds[i];
				blueThresholds[i] = colorScale.blueThresholds[i];
			}
			drawIsoAreas = colorScale.drawIsoAreas;
			colorScaleType = colorScale.colorScaleType;
			redAbsMax = colorScale.redAbsMax;
			greenAbsMax = colorScale.greenAbsMax;
			blueAbsMax = colorScale.blueAbsMax;
			redAbsMin = colorScale.redAbsMin;
			greenAbsMin = colorScale.greenAbsMin;
			blueAbsMin = colorScale.blueAbsMin;
			valueTrueMin = colorScale.valueTrueMin;
			valueTrueMax = colorScale.valueTrueMax;
			valueFormatType = colorScale.valueFormatType;
			valueAlignType = colorScale.valueAlignType;
			precision = colorScale.precision;
			autoPrecision = colorScale.autoPrecision;
			redHighlightValue = colorScale.redHighlightValue;
			greenHighlightValue = colorScale.greenHighlightValue;
			blueHighlightValue = colorScale.blueHighlightValue;
		}

		public unsafe ColorScaleSettings(CCPostProcess* postProcess, ResultType resultType)
		{
			// The result type is stored before the helper calls below, so they run with it in
			// place.
			this.resultType = resultType;
			initCommonProperties(postProcess, ignorePostProcessSettings: false);
			loadCurrentThresholds(postProcess);
			setupDefaultColors();
		}

		/// <summary>
		/// Refines a coarse scale by splitting each of the numberOfThresholds - 1 gaps into
		/// subIntervals parts and adding the end point back. For example, 10 thresholds with 4
		/// subintervals give (10 - 1) * 4 + 1 = 37, and 1 subinterval keeps 10.
		/// </summary>
		public ColorScaleSettings(int numberOfThresholds, int subIntervals, ResultType resultType)
			: this((numberOfThresholds - 1) * subIntervals + 1, resultType)
		{
		}

		public ColorScaleSettings(int numberOfThresholds, ResultType resultType)
		{
			this.resultType = resultType;
			this.numberOfThresholds = numberOfThresholds;
			AllocateArrays();
			valueAlignType = ValueAlignTypes.Left;
			valueFormatType = ValueFormatTypes.Automatic;
			precision = 2;
			highlightControlValues = true;
			drawIsoAreas = false;
			autoPrecision = true;
			// Threshold values and flags stay zero and false here, and setupDefaultColors runs
			// last, once the arrays exist.
			setupDefaultColors();
		}

		/// <summary>
		/// Replaces all six arrays with new ones of numberOfThresholds elements and drops the
		/// earlier contents. A count of 0 gives empty arrays, and a negative count throws
		/// OverflowException.
		/// </summary>
		public void AllocateArrays()
		{
			valueThresholds = new double[numberOfThresholds];
			valueThresholdsCheck = new bool[numberOfThresholds];
			colorThresholdsCheck = new bool[numberOfThresholds];
			redThresholds = new double[numberOfThresholds];
			greenThresholds = new double[numberOfThresholds];
			blueThresholds = new double[numberOfThresholds];
		}

		/// <summary>
		/// Only the value check flags are set; the colour check flags stay as they were.
		/// </summary>
		public void CheckAllValues(bool isChecked)
		{
			for (int i = 0; i < numberOfThresholds; i++)
			{
				valueThresholdsCheck[i] = isChecked;
			}
		}

		/// <summary>
		/// Full equality runs the comparison that ignores values first, then compares each
		/// threshold value with exact floating-point !=. So 0.1 + 0.2 against 0.3 counts as
		/// different, and a NaN value never equals anything, not even itself.
		/// </summary>
		public bool IsEqualTo(ColorScaleSettings other)
		{
			if (!IsEqualToExceptValues(other))
			{
				return false;
			}
			if (numberOfThresholds != other.numberOfThresholds)
			{
				return false;
			}
			for (int i = 0; i < numberOfThresholds; i++)
			{
				if (valueThresholds[i] != other.valueThresholds[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Compares the count, both check flags and the three colour parts per threshold, then the
		/// six absolute colour limits, and returns false at the first difference. It does not
		/// compare threshold values, the true min and max, formatting, highlight colours, scale
		/// type or iso-area drawing. other must be non-null, and the indices stay in range only
		/// while both instances' arrays match their counts.
		/// </summary>
		public bool IsEqualToExceptValues(ColorScaleSettings other)
		{
			if (numberOfThresholds != other.numberOfThresholds)
			{
				return false;
			}
			for (int i = 0; i < numberOfThresholds; i++)
			{
				if (valueThresholdsCheck[i] != other.valueThresholdsCheck[i])
				{
					return false;
				}
				if (colorThresholdsCheck[i] != other.colorThresholdsCheck[i])
				{
					return false;
				}
				if (redThresholds[i] != other.redThresholds[i])
				{
					return false;
				}
				if (greenThresholds[i] != other.greenThresholds[i])
				{
					return false;
				}
				if (blueThresholds[i] != other.blueThresholds[i])
				{
					return false;
				}
			}
			if (redAbsMax != other.redAbsMax)
			{
				return false;
			}
			if (greenAbsMax != other.greenAbsMax)
			{
				return false;
			}
			if (blueAbsMax != other.blueAbsMax)
			{
				return false;
			}
			if (redAbsMin != other.redAbsMin)
			{
				return false;
			}
			if (greenAbsMin != other.greenAbsMin)
			{
				return false;
			}
			if (blueAbsMin != other.blueAbsMin)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Default colours of ten thresholds, bottom to top from blue over green to red; white
		/// above the maximum, black below the minimum.
		/// </summary>
		static ColorScaleSettings()
		{
			// Index 0 is pure blue (0, 0, 1) and index 9 is pure red (1, 0, 0). In between, red
			// and blue step by 2/9, and green rises to 8/9 at indices 4 and 5 and falls back, so
			// index 5 is (1/9, 8/9, 0).
			defaultRedThresholds = new double[] { 0, 0, 0, 0, 0, 1.0 / 9, 3.0 / 9, 5.0 / 9, 7.0 / 9, 1 };
			defaultGreenThresholds = new double[] { 0, 2.0 / 9, 4.0 / 9, 6.0 / 9, 8.0 / 9, 8.0 / 9, 6.0 / 9, 4.0 / 9, 2.0 / 9, 0 };
			defaultBlueThresholds = new double[] { 1, 7.0 / 9, 5.0 / 9, 3.0 / 9, 1.0 / 9, 0, 0, 0, 0, 0 };
			// Only the maxima are set here; the default absolute minima stay 0.
			defaultRedAbsMax = defaultGreenAbsMax = defaultBlueAbsMax = 1;
		}
	}
}
