/*
 * Converts numeric values between units of physical quantities using a table that the static
 * constructor loads once from unitsTable.xml in the roaming templates folder. Each unit has a
 * coefficient and an optional constant, each quantity has a default unit, and named units base
 * systems map quantities to units and are tied to analysis types. Convert is the core routine: the
 * other overloads first resolve the missing unit names, and ConvertToDouble splits strings such as
 * "25kN" into a number and a unit. Lookup failures are reported, and the input is returned
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Common
{
	public static class UnitsConverter
	{
		/// <summary>
		/// Public tables filled by parseUnitsTable: quantity to default unit, quantity to hidden
		/// units, analysis type to default base system, analysis type to allowed base systems,
		/// quantity to unit to (Coeff, Const), and base system to quantity to unit.
		/// </summary>
		public static Dictionary<string, string> defaultUnits;
		public static Dictionary<string, List<string>> hiddenUnits;
		public static Dictionary<AnalysisType, string> defaultUnitsBaseSystems;
		public static Dictionary<AnalysisType, List<string>> unitsBaseSystemModules;
		public static Dictionary<string, Dictionary<string, Tuple<double, double>>> quantityUnitsCoefficients;
		public static Dictionary<string, Dictionary<string, string>> unitsBaseSystems;
		
		/// <summary>
		/// Runs on first use of the class; any exception from loading or parsing the XML, such as a
		/// missing file or attribute, surfaces as TypeInitializationException and makes every later
		/// use of the class fail too.
		/// </summary>
		static UnitsConverter()
		{
			parseUnitsTable();
		}

		private static void parseUnitsTable()
		{
			defaultUnits = new Dictionary<string, string>();
			hiddenUnits = new Dictionary<string, List<string>>();
			defaultUnitsBaseSystems = new Dictionary<AnalysisType, string>();
			quantityUnitsCoefficients = new Dictionary<string, Dictionary<string, Tuple<double, double>>>();
			unitsBaseSystems = new Dictionary<string, Dictionary<string, string>>();
			unitsBaseSystemModules = new Dictionary<AnalysisType, List<string>>();
			string globalPath = AppFoldersHelper.PreprocessorTemplatesRoamingFolder + "\\unitsTable.xml";
			var xml = XElement.Load(globalPath);

			foreach (var quantity in xml.Element("QuantityConversions").Elements("Quantity"))
			{
				var quantityName = quantity.Attribute("Name").Value;
				var quantityUnits = quantityUnitsCoefficients[quantityName] = new Dictionary<string, Tuple<double, double>>();

				foreach (var unit in quantity.Elements("Unit"))
				{
					var unitName = unit.Attribute("Name").Value;
					// Coeff is required, and the explicit XAttribute cast throws when it is
					// missing, whereas a missing Const defaults to 0.
					double coeff = (double)unit.Attribute("Coeff");
					var @const = unit.Attribute("Const");
					double constNum = 0;

					if (@const != null) constNum = (double)@const;

					quantityUnits[unitName] = new Tuple<double, double>(coeff, constNum);

					var _default = unit.Attribute("Default");

					// If several units of one quantity are marked Default, the last one read wins.
					if (_default != null && (bool)_default == true)
					{
						defaultUnits[quantityName] = unitName;
					}

					var hidden = unit.Attribute("Hidden");

					if (hidden != null && (bool)hidden == true)
					{
						if (!hiddenUnits.ContainsKey(quantityName))
						{
							hiddenUnits[quantityName] = new List<string>();
						}

						hiddenUnits[quantityName].Add(unitName);
					}
				}
			}

			foreach (var unitsBaseSystem in xml.Element("UnitsBaseSystems").Elements("UnitsBaseSystem"))
			{
				var unitsBaseSystemName = unitsBaseSystem.Attribute("Name").Value;

				var unitsSystem = unitsBaseSystems[unitsBaseSystemName] = new Dictionary<string, string>();

				foreach (var quantity in unitsBaseSystem.Elements("Quantity"))
				{
					var quantityName = quantity.Attribute("Name").Value;
					var quantityDefaultUnit = quantity.Attribute("Unit").Value;

					unitsSystem[quantityName] = quantityDefaultUnit;
				}

				var _default = unitsBaseSystem.Attribute("Default");

				if (_default != null)
				{
					// Default and AnalysisType hold analysis type names separated by commas,
					// semicolons or spaces; empty pieces are dropped.
					foreach (string value in _default.Value.Split(new char[] { ',', ';', ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
					{
						AnalysisType _analysisType;
						
						bool parsed = Enum.TryParse(value, out _analysisType);
						
						if (!parsed)
						{
							RegularMessages.ErrorNotTypeOf(value, "AnalysisType");
							
							// An unparsable name ends parseUnitsTable at once, so this system's
							// analysis type list and all following systems are not loaded.
							return;
						}

						// A later system that lists the same analysis type as Default replaces the
						// earlier one.
						defaultUnitsBaseSystems[_analysisType] = unitsBaseSystemName;
					}
				}
				
				var analysisType = unitsBaseSystem.Attribute("AnalysisType").Value;

				foreach (string v in analysisType.Split(new char[] { ',', ';', ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
				{
					AnalysisType _analysisType;
					
					bool parsed = Enum.TryParse(v, out _analysisType);
					
					if (!parsed)
					{
						RegularMessages.ErrorNotTypeOf(v, "AnalysisType");
						
						return;
					}

					if (!unitsBaseSystemModules.ContainsKey(_analysisType))
					{
						unitsBaseSystemModules[_analysisType] = new List<string>();
					}

					unitsBaseSystemModules[_analysisType].Add(unitsBaseSystemName);
				}
			}
		}

		/// <summary>
		/// Returns value unchanged on every early exit: an empty quantity or source unit, identical
		/// units, or an unknown quantity or unit. Unknown names are reported to the log when
		/// ActiveState.Logging is set and to the message center otherwise, with " in
		/// &lt;callerName&gt;" appended when a caller name is given.
		/// </summary>
		public static double Convert(string quantity, string fromUnits, string toUnits, double value, string callerName = null)
		{
			if (string.IsNullOrEmpty(quantity) || string.IsNullOrEmpty(fromUnits))
				return value;

			if (fromUnits == toUnits)
				return value;

			// Zero maps to zero under a pure ratio, so it is skipped, but temperature units carry
			// offsets and must still go through the conversion.
			if (value == 0 && quantity != "UNIT_TEMPERATURE") // special case for zero Celsius degrees
				return value;

			callerName = callerName == null ? "" : " in " + callerName;

			Dictionary<string, Tuple<double, double>> units;
			Tuple<double, double> fromConvCoeffs;
			Tuple<double, double> toConvCoeffs;

			if (!quantityUnitsCoefficients.TryGetValue(quantity, out units))
			{
				var message = string.Format("Unknown quantity {0}{1}", quantity, callerName);

				if (ActiveState.Logging)
					ActiveState.Log.Error(message);
				else
					MessageCenter.Instance.ErrorMessage(message);

				return value;
			}
			
			if (!units.TryGetValue(fromUnits, out fromConvCoeffs))
			{
				var message = string.Format("Unknown units {0}{1}", fromUnits, callerName); 

				if (ActiveState.Logging)
					ActiveState.Log.Error(message);
				else
					MessageCenter.Instance.ErrorMessage(message);
			
				return value;
			}

			if (!units.TryGetValue(toUnits, out toConvCoeffs))
			{
				var message = string.Format("Unknown units {0}{1}", toUnits, callerName);

				if (ActiveState.Logging)
					ActiveState.Log.Error(message);
				else
					MessageCenter.Instance.ErrorMessage(message);
			
				return value;
			}

			if (quantity == "UNIT_TEMPERATURE")
			{
				// For temperature, the value is scaled by the source Coeff and shifted back by the
				// source Const. That result is returned as is for any target other than K and °F;
				// K only adds its Const, and °F applies its Coeff and then its Const.
				double condensedValue = value * fromConvCoeffs.Item1 - fromConvCoeffs.Item2;
				if (toUnits == "K")
				{
					return condensedValue + toConvCoeffs.Item2;
				}
				else if (toUnits == "°F")
				{
					return condensedValue * toConvCoeffs.Item1 + toConvCoeffs.Item2;
				}
				return condensedValue;
			}
			// Other quantities ignore Const: result = value × toCoeff / fromCoeff, rounded to 15
			// decimals; for example, 2.5 with fromCoeff 1 and toCoeff 1000 gives 2500.
			return Math.Round(value * toConvCoeffs.Item1 / fromConvCoeffs.Item1, 15);
		}

		/// <summary>
		/// Parses a number with an optional trailing unit and returns it in the default units of
		/// that unit's quantity. A number without a unit is returned as is, and 0 is returned when
		/// no number can be parsed.
		/// </summary>
		public static double ConvertToDouble(string value)
		{
            double number;
            if (ParserHelper.TryParse(ExtractNumber(value), out number))
            {
                string unit = ExtractUnit(value);

                if (unit == "")
                {
                    return number;
                }

                return ConvertToDefaultUnits(unit, number);
            }
            
            return 0;
		}

		public static string ExtractNumber(string value)
		{
			// Returns the first match or an empty string; the exponent class [e,E] also accepts a
			// comma, and the integer part is optional, so ".5" matches.
			return Regex.Match(value, @"[-+]?[\d]*\.?[\d]+([e,E][-+]?[\d]+)?").Value;
		}

		public static string ExtractUnit(string value)
		{
			string number = ExtractNumber(value);
			// Drops as many leading characters as the matched number has, so the number must stand
			// at the very start of value; for "20C" this leaves "C", which becomes "°C" below.
			string unit = value.Remove(0, number.Length);
			// Only the first C, or failing that the first F, gets a degree sign, and only when no
			// degree sign is present yet.
			if (unit.Contains('C') && !unit.Contains('°'))
			{
				unit = unit.Insert(unit.IndexOf('C'), "°");
			}
			else if(unit.Contains('F') && !unit.Contains('°'))
			{
				unit = unit.Insert(unit.IndexOf('F'), "°");
			}
			return unit;
		}

		/// <summary>
		/// Converts user units to destination units (default units in this class) 
		/// </summary>
		/// <param name="userUnits">Input units.</param>
		/// <param name="userValue">Input value.</param>
		/// <param name="quantity">Desired quantity. If not define it's taken value from userUnits variable.</param>
		/// <returns>Return value in default units converted from user unit.</returns>
		public static double ConvertToDefaultUnits(string userUnits, double userValue, string quantity = null)
		{
			// With unrecognised units, GetQuantityFor reports an error and yields null,
			// GetDefaultUnitsFor(null) yields null, and Convert then returns userValue unchanged.
			quantity = quantity ?? GetQuantityFor(userUnits); // this method will return and error in case of wrong input
			string toUnit = GetDefaultUnitsFor(quantity); // also this method will return and error in case of wrong input
			return Convert(quantity, userUnits, toUnit, userValue);
		}

		/// <summary>
		/// Converts standard units to user units.
		/// </summary>
		/// <param name="userUnits">Destination units.</param>
		/// <param name="valueInDefaultUnits">Input value.</param>
		/// <param name="quantity">Desired quantity. If not define it's taken value from userUnits variable.</param>
		/// <returns>Value recalculate from default (preprocessor internal) units and converted to user units.</returns>
		public static double ConvertToUserUnits(string userUnits, double valueInDefaultUnits, string quantity = null)
		{
			quantity = quantity ?? GetQuantityFor(userUnits); // also this method will return and error in case of wrong input
			string fromUnit = GetDefaultUnitsFor(quantity); // this method will return and error in case of wrong input
			return Convert(quantity, fromUnit, userUnits, valueInDefaultUnits);
		}

		/// <summary>
		/// Rebuilds distinct-interval and single-interval rules over doubles with every bound
		/// converted; any other rule is returned as the same object.
		/// </summary>
		public static Rule Convert(string quantity, string fromUnits, string toUnits, Rule rule)
		{
			var ruleIntDistint = rule as RuleDistinctIntervals<double>;

			if (ruleIntDistint != null)
			{
				return new RuleDistinctIntervals<double>(Convert(quantity, fromUnits, toUnits, ruleIntDistint.Intervals));
			}

			var ruleInt = rule as RuleInterval<double>;

			if (ruleInt != null)
			{
				return new RuleInterval<double>(Convert(quantity, fromUnits, toUnits, ruleInt.Interval));
			}

			return rule;
		}

		/// <summary>
		/// Targets the unit that the named base system assigns to the quantity instead of the
		/// quantity's default unit.
		/// </summary>
		public static double Convert(string quantity, string fromUnits, double value, string unitsBaseSystem)
		{
			string toUnits = GetDefaultUnitsFor(quantity, unitsBaseSystem);
			
			return Convert(quantity, fromUnits, toUnits, value);
		}

		public static double ConvertToInp(string quantity, double value)
		{
			string fromUnits = GetDefaultUnitsFor(quantity);
			return Convert(quantity, fromUnits, value, PreProject.Instance.UnitsBaseSystem);
		}
		
		public static Interval<double> Convert(string quantity, string fromUnits, string toUnits, Interval<double> interval)
		{
			double min = Convert(quantity, fromUnits, toUnits, interval.Min);
			double max = Convert(quantity, fromUnits, toUnits, interval.Max);
			return new Interval<double>(min, max, interval.IsLeftOpen, interval.IsRightOpen);
		}

		public static List<Interval<double>> Convert(string quantity, string fromUnits, string toUnits, IEnumerable<Interval<double>> intervals)
		{
			var convertedIntervals = new List<Interval<double>>();

			foreach (var interval in intervals)
			{
				Interval<double> convInterval = Convert(quantity, fromUnits, toUnits, interval);
				convertedIntervals.Add(convInterval);
			}
			
			return convertedIntervals;
		}

		public static string[] GetAvailableUnitsForQuantity(string quantity, bool hidden = false)
		{
			Dictionary<string, Tuple<double, double>> units;

			if (!string.IsNullOrEmpty(quantity) && quantityUnitsCoefficients.TryGetValue(quantity, out units))
			{
				// Hidden units are left out unless hidden is true; an unknown or empty quantity
				// yields an empty array.
				if (hiddenUnits.ContainsKey(quantity) && !hidden)
				{
					return units.Keys.Except(hiddenUnits[quantity]).ToArray();
				}
				
				return units.Keys.ToArray();
			}

			return new string[0];
		}
		
		public static string[] GetAvailableQuantitiesFor(string unitsBaseSystem)
		{
			if (string.IsNullOrEmpty(unitsBaseSystem) || !unitsBaseSystems.ContainsKey(unitsBaseSystem))
			{
				return null;
			}
			
			return unitsBaseSystems[unitsBaseSystem].Select(ub => ub.Key).ToArray();
		}

		public static string GetDefaultUnitsFor(string quantity)
		{
			string defUnits;
			
			if (!string.IsNullOrEmpty(quantity) && defaultUnits.TryGetValue(quantity, out defUnits))
			{
				return defUnits;
			}

			return null;
		}

		public static string GetDefaultUnitsFor(string quantity, string unitsBaseSystem)
		{
			if (string.IsNullOrEmpty(quantity) || string.IsNullOrEmpty(unitsBaseSystem))
				return null;

			if (unitsBaseSystems.ContainsKey(unitsBaseSystem) && unitsBaseSystems[unitsBaseSystem].ContainsKey(quantity))
				return unitsBaseSystems[unitsBaseSystem][quantity];
			
			return null;
		}

		/// <summary>
		/// Linear search over every quantity for a unit with exactly this name, compared
		/// case-sensitively; if several quantities share the name, the first one found wins. A miss
		/// is reported in the same way as Convert's errors and returns null.
		/// </summary>
		public static string GetQuantityFor(string units)
		{
			if (string.IsNullOrEmpty(units))
				return null;

			string quantity = null;

			foreach (var item in quantityUnitsCoefficients)
			{
				foreach (var unitCoefficient in item.Value)
				{
					if (string.Compare(unitCoefficient.Key, units, false) == 0)
					{
						quantity = item.Key;
						break;
					}
				}
					
				if (quantity != null)
					break;
			}

			if (quantity == null) {
				var message = string.Format("Not found quantity for units: {0}", units);

				if (ActiveState.Logging)
					ActiveState.Log.Error(message);
				else
					MessageCenter.Instance.ErrorMessage(message);
			}

			return quantity;
		}

		public static double GetRatioBetweenGivenAndDefaultUnits(string units)
		{
			string quant = GetQuantityFor(units);
			
			string defaultUnits = GetDefaultUnitsFor(quant);

			if (units == defaultUnits)
				return 1.0;

			// Gives how many of the given units equal one default unit, computed as Convert of 1.0
			// from the default unit; for example, a unit with Coeff 1000 against a default with
			// Coeff 1 gives 1000. Unknown units leave quant null, so Convert returns 1.0.
			return Convert(quant, defaultUnits, units, 1.0);
		}

		public static List<string> GetAvailableUnitsBaseSystems(AnalysisType analysisType)
		{
			List<string> unitsBaseSystemsModules = null;

			// Returns the stored list itself, so changes made by a caller alter the shared table;
			// returns null when the analysis type has no systems.
			if (unitsBaseSystemModules.TryGetValue(analysisType, out unitsBaseSystemsModules))
			{
				return unitsBaseSystemsModules;
			}

			return null;
		}

		public static string GetDefaultUnitsBaseSystem(AnalysisType analysisType)
		{
			if (!defaultUnitsBaseSystems.ContainsKey(analysisType))
			{
				return null;
			}

			return defaultUnitsBaseSystems[analysisType];
		}

		public static string GetInpUnitSet(string myUnitsBaseSystem)
		{
			var inpUnitsSystem = new StringBuilder();
			// The indexers throw KeyNotFoundException if the system or any of the five quantities
			// is missing; each line pads the label to 11 characters, left-aligned, and quotes the
			// unit.
			inpUnitsSystem.FormatAppendLine("   {0,-11} \"{1}\" ", "force", unitsBaseSystems[myUnitsBaseSystem]["FORCE"] );                               
			inpUnitsSystem.FormatAppendLine("   {0,-11} \"{1}\" ", "length", unitsBaseSystems[myUnitsBaseSystem]["LENGTH"] );
			inpUnitsSystem.FormatAppendLine("   {0,-11} \"{1}\" ", "mass", unitsBaseSystems[myUnitsBaseSystem]["MASS"] );                                   
			inpUnitsSystem.FormatAppendLine("   {0,-11} \"{1}\" ", "time", unitsBaseSystems[myUnitsBaseSystem]["TIME"] );                                 
			// Trim strips the degree sign only at either end of the unit name, so "°C" becomes
			// "C".
			inpUnitsSystem.FormatAppendLine("   {0,-11} \"{1}\" ", "temperature", unitsBaseSystems[myUnitsBaseSystem]["UNIT_TEMPERATURE"].Trim('°' ));
			
			return inpUnitsSystem.ToString();
		}
		/// <summary>
		/// Maps these six system names onto longer names that add a mass unit and °C; any other
		/// name, including an already mapped one, is returned unchanged.
		/// </summary>
		public static string GetNewUnitBaseSystem(string system)
		{
			switch (system)
			{
				case "SI_MN_m_sec":
					return "SI_MN_m_kton_sec_°C";
					
				case "SI_MN_m_day":
					return "SI_MN_m_kton_day_°C";
					
				case "SI_kN_m_sec":
					return "SI_kN_m_ton_sec_°C";
					
				case "SI_kN_m_day":
					return "SI_kN_m_ton_day_°C";
					
				case "SI_N_m_sec":
					return "SI_N_m_kg_sec_°C";
					
				case "SI_N_m_day":
					return "SI_N_m_kg_day_°C";
					
				default:
					return system;
			}
		}
	}
}
