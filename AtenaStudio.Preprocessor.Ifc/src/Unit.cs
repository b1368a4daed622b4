/*
 * Unit name and symbol, with a conversion factor (1.0 by default) and an offset.
 */
namespace AtenaStudio.Preprocessor.Ifc.Import {
	public class Unit {
		public string Name;
		public string Symbol;
		public double ConversionFactor = 1.0;
		public double ConversionOffset;
	}
}
