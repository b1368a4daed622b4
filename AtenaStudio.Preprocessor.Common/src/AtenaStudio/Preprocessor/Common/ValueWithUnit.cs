/*
 * Holds a read-only number and unit together with display settings, and formats the number as
 * invariant-culture text with at most MaxDecimalsCount decimals.
 */
using AtenaStudio.Preprocessor.Base;
using System.Windows;
namespace AtenaStudio.Preprocessor.Common
{
	public class ValueWithUnit
	{
		private string unit;
		private double value;

		public ValueWithUnit(double value, string unit)
		{
			this.value = value;
			this.unit = unit;
			this.MaxDecimalsCount = 0;
			this.MaxUnitWidth = 0;
			this.ValueVisibility = Visibility.Visible;
		}

		public string Unit {get { return unit;}}
		public double Value {get { return value;}}

		/// <summary>
		/// Builds a format such as "{0:0.##}" for MaxDecimalsCount 2, so 3.14159 becomes "3.14" and
		/// 2.0 becomes "2", because the # places drop trailing zeros.
		/// </summary>
		public string ValueAsText
		{
			get 
			{
				string val = "{0:0.";
				for (int x = 0; x < this.MaxDecimalsCount; x++)
				{
					val += "#";
				}
				val += "}";

				return string.Format(System.Globalization.CultureInfo.InvariantCulture, val, this.Value);
			}
		}

		public Visibility ValueVisibility { get; set; }
		public int MaxDecimalsCount { get; set; }
		public double MaxUnitWidth { get; set; }

	}
}
