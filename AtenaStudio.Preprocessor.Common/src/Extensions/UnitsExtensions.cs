/*
 * Parses a user-entered value, accepting commas as decimal points, and converts it from the given
 * unit to the default unit of that unit's quantity.
 */
using System;

using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Extensions
{
	public static class UnitsExtensions
	{
		public static double ToBaseUnit(this object value, string userUnit, MessageDisplayType errorDisplay)
		{
			// Every comma becomes a dot first, so "1,5" is parsed as "1.5". On failure, whatever
			// TryParse left in resultValue is returned unconverted.
			if(!ParserHelper.TryParse(value.ToString().Replace(",", "."), out double resultValue, errorDisplay, true)) return resultValue;

			string quantity = UnitsConverter.GetQuantityFor(userUnit);

			string defUnits = UnitsConverter.GetDefaultUnitsFor(quantity);

			double baseValue = UnitsConverter.Convert(quantity, userUnit, defUnits, resultValue);

			return baseValue;
		}
	}
}
