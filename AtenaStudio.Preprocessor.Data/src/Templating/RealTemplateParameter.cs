using CALMENO.GeometryLibrary;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Rule = AtenaStudio.Common.Validation.Rule;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;
using System.Text;
using System.Windows;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Data.Materials;
using Xceed.Wpf.Toolkit.Panels;
using AtenaStudio.Preprocessor.Common;

namespace AtenaStudio.Preprocessor.Data.Templating
{
	[SerializeName("RealParameter")]
	public sealed class RealTemplateParameter<T> : TemplateParameter<T> where T : IProjectEntity, ITemplated<T>
	{
		private double _value;
		private string _unit;
		private double _convertedValue;
		private string _quantity;
		private string _refFunction;

		private Rule limitRangesRule;
		private Rule standardRangesRule;

		ValueWithUnit selectedValueWithUnit;

		private RealTemplateParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen) : base(name, key, parentObject, parentGenOrSubGen)
		{
		}

		public RealTemplateParameter(string name, string key, double convertedValue, string unit, string quantity,
			List<Interval<double>> standardRanges, List<Interval<double>> limitRanges,
			T parentObject, TemplateGenerator<T> parentGenOrSubGen)
			: base(name, key, parentObject, parentGenOrSubGen)
		{
			_convertedValue = convertedValue;
			_unit = unit;
			// Quantity must be set before _value is derived below, because the conversion to
			// default units depends on it. _convertedValue and _unit are assigned first because
			// the Quantity setter rebuilds the value-with-unit list from them.
			Quantity = quantity ?? UnitsConverter.GetQuantityFor(Unit);

			// Limit ranges.
			if (limitRanges != null)
			{
				// Two or more intervals become a distinct-intervals rule and one becomes a
				// single-interval rule. A null or empty list leaves no rule, and validation then
				// always passes.
				if (limitRanges.Count >= 2)
				{
					limitRangesRule = new RuleDistinctIntervals<double>(limitRanges);
				}
				else if (limitRanges.Count == 1)
				{
					limitRangesRule = new RuleInterval<double>(limitRanges[0]);
				}
			}

			// Standard ranges.
			if (standardRanges != null)
			{
				if (standardRanges.Count >= 2)
				{
					standardRangesRule = new RuleDistinctIntervals<double>(standardRanges);
				}
				else if (standardRanges.Count == 1)
				{
					standardRangesRule = new RuleInterval<double>(standardRanges[0]);
				}
			}

			// The base value is derived once from the user value. For example, with a factor of
			// 1000 between the user and default unit, 250 in the user unit gives 0.25.
			_value = UnitsConverter.ConvertToDefaultUnits(unit, _convertedValue, Quantity);
		}

		/// <summary>
		/// Copy constructor used by Clone. The range rules are shared by reference with the source,
		/// not rebuilt.
		/// </summary>
		public RealTemplateParameter(RealTemplateParameter<T> parameter, string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
			: base(parameter, newName, newParentObject, newParentGenOrSubGen)
		{
			// The fields are copied directly so that no change callbacks or function updates fire
			// while cloning.
			_convertedValue = parameter.ConvertedValue;
			_value = parameter.Value;
			_unit = parameter.Unit;
			Quantity = parameter.Quantity;
			_refFunction = parameter.RefFunction;
			LimitRangesRule = parameter.LimitRangesRule;
			StandardRangesRule = parameter.StandardRangesRule;

			UpdateAvailableValuesWithUnit();
		}

		/// <summary>
		/// Gets or sets the real value of the parameter in the default units.
		/// </summary>
		public double Value
		{
			get => _value;

			set
			{
				if (_value != value)
				{
					_value = value;
					// This goes through the ConvertedValue setter, so _value is recomputed from
					// the converted value and the change handlers run. The round trip can leave
					// _value slightly different from what was assigned.
					ConvertedValue = UnitsConverter.ConvertToUserUnits(_unit, _value, _quantity);
					RaisePropertyChanged(() => Value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the unit of measurement of the parameter.
		/// </summary>
		public string Unit
		{
			get => _unit;

			set
			{
				// The old unit is captured before assignment so the ranges can be converted from
				// it.
				string oldUnit = _unit;

				if (_unit != value)
				{
					_unit = value;
					// Range rules are held in the user unit, because validation compares them with
					// converted values, so they must follow every unit change.
					RecalculateRanges(oldUnit, _unit);

					// Grid cells store default-unit values, so a unit change only needs the
					// displayed converted list refreshed. The single value is instead re-expressed
					// in the new unit.
					if (GridValues == null)
					{
						ConvertedValue = UnitsConverter.ConvertToUserUnits(_unit, _value, _quantity);
					}
					else
					{
						RaisePropertyChanged(() => GridValues);
						RaisePropertyChanged(() => ConvertedValues);
					}

					Material m = ParentObject as Material;
					if(m != null)
                    {
						m.RaisePropertyChanged(()=> m.BaseParameters);
                    }

					RaisePropertyChanged(() => Unit);
				}
			}
		}

		/// <summary>
		/// Gets or sets the converted value of the parameter in the custom units.
		/// </summary>
		public double ConvertedValue
		{
			get => _convertedValue;

			set
			{
				if (_convertedValue != value)
				{
					_convertedValue = value;
					// The user value is the source here and _value is rederived from it, the
					// reverse of the Value setter.
					_value = UnitsConverter.ConvertToDefaultUnits(_unit, _convertedValue, _quantity);
					// While deserializing, the parameter-changed and on-change function hooks are
					// suppressed. Material updates and the unit list still refresh.
					if (!Deserializing)
					{
						OnParameterChanged(ConvertedValue, Unit);
						ExecuteOnChangeFunction();
					}

					Material m = ParentObject as Material;
					if (m != null)
					{
						// A material parent pushes this value, in default units, into the
						// referenced function's constant.
						UpdateFunctionConstant(m);
						m.RaisePropertyChanged(() => m.BaseParameters);
					}

					UpdateAvailableValuesWithUnit();
					RaisePropertyChanged(() => ConvertedValue);
				}
			}
		}

		/// <summary>
		/// Gets or sets the quantity of the parameter.
		/// </summary>
		/// <remarks>This is a high-level type like <i>Length</i> and <i>Moment</i>, to which a parameter belongs, independently from the units of measurement.</remarks>
		public string Quantity
		{
			get => _quantity;

			set
			{
				if (_quantity != value)
				{
					_quantity = value;
					// Changing the quantity replaces the set of offered units. The value-with-unit
					// list is rebuilt against them.
					AvailableUnits = UnitsConverter.GetAvailableUnitsForQuantity(value);

					UpdateAvailableValuesWithUnit();

					RaisePropertyChanged(() => Quantity);
				}
			}
		}

		/// <summary>
		/// Gets or sets the key of the referenced function parameter that receives this value as its constant.
		/// </summary>
		public string RefFunction
		{
			get => _refFunction;

			set => SetProperty(ref _refFunction, value);
		}

		/// <summary>
		/// Gets or sets the limit ranges that constrain the parameter.
		/// </summary>
		public Rule LimitRangesRule
		{
			get => limitRangesRule;

			set
			{
				if (limitRangesRule != value)
				{
					limitRangesRule = value;
					RaisePropertyChanged(() => LimitRangesRule);
				}
			}
		}

		/// <summary>
		/// Gets or sets the standard ranges that constrain the parameter.
		/// </summary>
		public Rule StandardRangesRule
		{
			get => standardRangesRule;

			set
			{
				if (standardRangesRule != value)
				{
					standardRangesRule = value;
					RaisePropertyChanged(() => StandardRangesRule);
				}
			}
		}

        /// <summary>
        /// Gets the available units of measurement of the parameter.
        /// </summary>
        public string[] AvailableUnits { get; private set; }

		/// <summary>
		/// Gets the collection of {value;unit} pairs.
		/// </summary>
		public ObservableCollection<ValueWithUnit> ValuesWithUnitCollection { get; private set; }

		/// <summary>
		/// Gets or sets the selected {value:unit}.
		/// </summary>
		public ValueWithUnit SelectedValueWithUnit
		{
			get => selectedValueWithUnit;
			set 
			{ 
				if( selectedValueWithUnit != value)
                {
					selectedValueWithUnit = value;
					if(value != null)
                    {
						// Picking an entry switches the parameter's unit. The shown value is then
						// re-expressed through the Unit setter.
						this.Unit = value.Unit;
                    }
					RaisePropertyChanged(() => SelectedValueWithUnit);
				}
			}
		}

		/// <summary>
		/// Gets the converted values (in user units). It is <c>null</c> if <see cref="GridValues"/> is null or empty.
		/// </summary>
		public double[] ConvertedValues
		{
			get
			{
				// Null, not an empty array, is returned for an empty grid. Callers and Serialize
				// rely on that distinction.
				if (GridValues == null || GridValues.Count == 0)
				{
					return null;
				}

				double[] result = new double[GridValues.Count];

				for (int i = 0; i < GridValues.Count; i++)
				{
					// A cell that fails to parse leaves 0 at its position rather than being
					// skipped, so indexes stay aligned with GridValues.
					if (ParserHelper.TryParse(GridValues[i].Value.ToInvariantString(), out double tmpValue))
					{
						result[i] = UnitsConverter.ConvertToUserUnits(Unit, tmpValue, Quantity);
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the error message (if present) in a column.
		/// </summary>
		/// <param name="columnName">Name of the column.</param>
		/// <returns><c>null</c> if there is no error message.</returns>
		public override string this[string columnName]
		{
			get
			{
				string validationResult = null;

				// Hidden parameters never report errors.
				if (Visibility == Visibility.Collapsed)
					return validationResult;

                if (columnName == nameof(ConvertedValue) || columnName == "Values")
				{
					if (!IsValid)
					{
						// Both branches return the message left on Validator by the last
						// containment check that ran.
						validationResult = Validator.ErrorMessageExt;
					}
					else if (!IsStandardValid)
					{
						validationResult = Validator.ErrorMessageExt;
					}
				}

				return validationResult;
			}
		}

		/// <summary>
		/// Returns <c>true</c> if the limit ranges are specified and the value is contained between them, or ranges are <c>null</c>.
		/// </summary>
		/// <remarks>Null ranges are considered valid.</remarks>
		public override bool IsValid
		{
			get
			{
				if (limitRangesRule == null)
				{
					return true;
				}

				// The single value is checked when there is no grid. An empty grid counts as
				// valid.
				if (GridValues == null)
				{
					return Validator.IsContained(limitRangesRule, ConvertedValue, ErrorType.Error, 1, Unit);
				}

				bool result = true;
				if (ConvertedValues != null)
				{
					foreach (double val in ConvertedValues)
					{
						// The && short-circuits, so checking stops at the first value outside the
						// ranges.
						result = result && Validator.IsContained(limitRangesRule, val, ErrorType.Error, 1, Unit);
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Returns <c>true</c> if the standard limit ranges are specified and the value is contained between them, or ranges are <c>null</c>.
		/// <para>
		/// Standard values represent the optimal scenario, for example following a regulation.
		/// All off-standard values are yellow flagged to the user in the form.
		/// </para>
		/// </summary>
		/// <remarks>Null ranges are considered valid.</remarks>
		public override bool IsStandardValid
		{
			get
			{
				if (standardRangesRule == null)
				{
					return true;
				}

				if (GridValues == null)
				{
					return Validator.IsContained(standardRangesRule, ConvertedValue, ErrorType.Warning, 1, Unit);
				}

				bool result = true;
				if (ConvertedValues != null)
				{
					foreach (double val in ConvertedValues)
					{
						result = result && Validator.IsContained(standardRangesRule, val, ErrorType.Warning, 1, Unit);
					}
				}

				return result;
			}
		}

        public override TemplateParameter<T> Clone(string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
		{
			return new RealTemplateParameter<T>(this, newName, newParentObject, newParentGenOrSubGen);
		}

        public override void SetValue(object value)
        {
            // The input is taken as a default-unit value and expressed in the user unit. The
            // ConvertedValue setter then converts it back.
            if (ParserHelper.TryParse(value.ToInvariantString(), out double realValue))
            {
                ConvertedValue = UnitsConverter.ConvertToUserUnits(_unit, realValue, _quantity);
            }
        }

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <returns>Actually the <see cref="Value"/>.</returns>
        public override object GetValue()
        {
            return Value;
        }

        public string GetValueAsString()
        {
            return Value.ToInvariantString();
        }
		/// <summary>
		/// Publishes the current default-unit value as a global parameter under this parameter's
		/// name. An existing global with that name is left as it is, yet Value is still returned.
		/// </summary>
		public double CreateGlobalValue()
        {
            string realValue = Value.ToInvariantString();
            ExpressionObject expressionObject = new ExpressionObject(realValue, MessageDisplayType.MLCenter);
            GlobalParameter globalParameter = new GlobalParameter(Name, expressionObject, Unit, false, null);
            // Avoid overwriting
            if(!DataCenter.Instance.GlobalParameters.ExistsParameterName(Name))
            {
                DataCenter.Instance.GlobalParameters.Add(globalParameter);
            }
            return Value;
        }

		public override void SetValue(object value, int index, bool isBaseValue = true)
		{
            if (!CanSetValue(index))
            {
                return;
            }

            if (ParserHelper.TryParse(value.ToInvariantString(), out double realValue))
            {
				// isBaseValue means the input is already in default units. Otherwise it is in the
				// current user unit and gets converted, because cells always hold default-unit
				// values.
				if (isBaseValue)
					GridValues[index].SetValue(realValue);
				else
                {
					double defValue = UnitsConverter.ConvertToDefaultUnits(Unit, realValue, Quantity);
					GridValues[index].SetValue(defValue);
				}
            }
            RaisePropertyChanged(() => GridValues);
        }

		public override void InsertValue(object value, int index)
		{
            if (!CanInsertValue(index))
            {
                return;
            }

			if (GridValues == null)
			{
				GridValues = new List<GridTemplateCell<T>>();
			}

            // When value is null, TryParse is skipped and the default value, or 0, is inserted.
            // When parsing fails, nothing is inserted but listeners are still notified.
            double realValue = DefaultValue != null ? (double)DefaultValue : 0;
			if (value == null || ParserHelper.TryParse(value.ToString(), out realValue))
			{
				GridValues.Insert(index, new GridTemplateCell<T>(this, realValue));
			}

			RaisePropertyChanged(() => GridValues);
		}

		/// <summary>
		/// Returns <c>true</c> if the limit ranges are specified and the value is contained between them, or ranges are <c>null</c>,
		/// at a specific grid position (represented by the zero-based index).
		/// </summary>
		/// <param name="index">The zero-based index.</param>
		/// <returns><c>false</c> if one (or more) of the limit ranges doesn't contain the specified value.</returns>
		/// <remarks>Null ranges are considered valid.</remarks>
		public override bool IsValidAt(int index)
		{
			if (limitRangesRule == null || GridValues == null || index < 0 || index >= GridValues.Count)
			{
				return true;
			}

			// The whole converted array is rebuilt for each index checked.
			double tmpValue = ConvertedValues[index];

			return Validator.IsContained(limitRangesRule, tmpValue, ErrorType.Error, 1, Unit);
		}

		/// <summary>
		/// Returns <c>true</c> if the standard limit ranges are specified and the value is contained between them, or ranges are <c>null</c>,
		/// at a specific grid position (represented by the zero-based index).
		/// </summary>
		/// <param name="index">The zero-based index.</param>
		/// <returns><c>false</c> if one (or more) of the standard limit ranges doesn't contain the specified value.</returns>
		/// <remarks>Null ranges are considered valid.</remarks>
		public override bool IsStandardValidAt(int index)
		{
			if (standardRangesRule == null || GridValues == null || index < 0 || index >= GridValues.Count)
			{
				return true;
			}

			double tmpValue = ConvertedValues[index];

			return Validator.IsContained(standardRangesRule, tmpValue, ErrorType.Warning, 1, Unit);
		}

		/// <summary>
		/// Sets the value of the parameter from a specific unit of measurement.
		/// </summary>
		/// <param name="convertedValue">The value (converted).</param>
		/// <param name="unit">The unit of measurement.</param>
		public void SetValueInUnit(double convertedValue, string unit)
		{
			// The value arrives in any unit of the quantity and is re-expressed in the current
			// user unit before being assigned.
			ConvertedValue = UnitsConverter.Convert(Quantity, unit, _unit, convertedValue, Name);
		}

		/// <summary>
		/// Gets the value translated into a specific unit of measurement.
		/// </summary>
		/// <param name="unit">The unit of measurement.</param>
		/// <returns>The value converted to the required unit of measurement.</returns>
		public double GetValueInUnit(string unit)
		{
			return  UnitsConverter.Convert(Quantity, UnitsConverter.GetDefaultUnitsFor(Quantity), unit, _value);
		}

		/// <summary>
		/// Gets the value translated into the PRE settings unit of measurement.
		/// </summary>
		/// <returns>The value converted to the required unit of measurement.</returns>
		public double GetValueInInpUnit()
		{
			// Uses the project's base unit system, independent of the user unit.
			return UnitsConverter.Convert(Quantity, Unit, ConvertedValue, PreProject.Instance.UnitsBaseSystem);
		}

		public override string GetValueToInp()
		{
			return GetValueInInpUnit().ToInvariantString(ProjectSettings.Instance.InpValuesFormat);
		}

		/// <summary>
		/// Sets the value of the parameter from a specific unit of measurement at a specific grid position.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="unit">The unit of measurement.</param>
		/// <param name="index">The zero-based index.</param>
		public void SetValueInUnit(object value, string unit, int index)
		{
            if (!CanSetValue(index))
            {
                return;
            }

            if (ParserHelper.TryParse(value.ToInvariantString(), out double tmpValue))
			{
				GridValues[index].SetValue(UnitsConverter.ConvertToDefaultUnits(unit, tmpValue, Quantity));
			}

			RaisePropertyChanged(() => GridValues);
		}

		/// <summary>
		/// Inserts a value from a specific unit of measurement at a specific grid position.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="unit">The unit of measurement.</param>
		/// <param name="index">The zero-based index.</param>
		public void InsertValueInUnit(object value, string unit, int index)
		{
            if (!CanInsertValue(index))
            {
                return;
            }

            if (GridValues == null)
			{
				GridValues = new List<GridTemplateCell<T>>();
			}

			if (ParserHelper.TryParse(value.ToString(), out double tmpValue))
			{
				double convertedValue = UnitsConverter.ConvertToDefaultUnits(unit, tmpValue, Quantity);
				GridValues.Insert(index, new GridTemplateCell<T>(this, convertedValue));
			}

			RaisePropertyChanged(() => GridValues);
		}

		public object GetValueInUnit(string unit, int index)
		{
			if (GridValues == null || index < 0 || index >= GridValues.Count)
			{
				return null;
			}

			// Cells are assumed to hold a double in default units.
			double tmpValue = (double)GridValues[index].Value;

			return UnitsConverter.ConvertToUserUnits(unit, tmpValue, Quantity);
		}

		/// <summary>
		/// Recalculates the ranges converting them from one unit of measurement to another.
		/// </summary>
		/// <param name="fromUnit">From this unit.</param>
		/// <param name="toUnit">To this unit.</param>
		public void RecalculateRanges(string fromUnit, string toUnit)
		{
			// Conversion is skipped if either unit or the quantity is blank, for example on the
			// first unit assignment after the private constructor, when the old unit is null.
			if (!string.IsNullOrWhiteSpace(fromUnit) && !string.IsNullOrWhiteSpace(Quantity) && !string.IsNullOrWhiteSpace(toUnit))
			{
				LimitRangesRule = UnitsConverter.Convert(Quantity, fromUnit, toUnit, LimitRangesRule);
				StandardRangesRule = UnitsConverter.Convert(Quantity, fromUnit, toUnit, StandardRangesRule);
			}
		}

		public void UpdateFunctionConstant(Material material)
		{
			if (RefFunction != null && material.Parameters.TryGetValue(RefFunction, out TemplateParameter<Material> tp))
			{
				if (tp is FunctionTemplateParameter<Material> ftp)
				{
					ftp.Function.FunctionConstant = Value;
					ftp.Function.FunctionConstantUnit = Unit;
				}
			}
		}
        
		/// <summary>
		/// Updates the available values with unit
		/// </summary>
        public void UpdateAvailableValuesWithUnit()
        {
            // Without a quantity or any units, the list is left as it was.
            if (string.IsNullOrEmpty(Quantity) || AvailableUnits == null || AvailableUnits.Length == 0)
            {
                return;
            }

			if (ValuesWithUnitCollection == null)
			{
				ValuesWithUnitCollection = new ObservableCollection<ValueWithUnit>();
			}

			ValuesWithUnitCollection.Clear();

            for (int i = 0; i < AvailableUnits.Length; i++)
            {
                double newValue = UnitsConverter.Convert(Quantity, Unit, AvailableUnits[i], ConvertedValue);
                string newUnit = AvailableUnits[i];

				ValuesWithUnitCollection.Add(new ValueWithUnit(newValue, newUnit));
            }

            // Text measuring is skipped during import and deserialization. Widths then keep
            // whatever the new entries default to.
            if(!ActiveState.Importing && !ActiveState.Deserializing)
            {
                int maxWidth = 0;
                foreach(string str in AvailableUnits)
                {
                    maxWidth = Math.Max(maxWidth, (int)WpfHelper.MeasureString(str).Width);
                }
                foreach(ValueWithUnit vup in ValuesWithUnitCollection)
                {
                    vup.MaxUnitWidth = maxWidth;
                }
            }

            // Every entry shares one decimal count, at least 1, taken from the entry needing the
            // most. For example, a first-valid-decimal index of 2 gives 4.
            int maxDecimalsCount = 1;
            foreach (ValueWithUnit vup in ValuesWithUnitCollection)
            {
                maxDecimalsCount = Math.Max(maxDecimalsCount, CcMathHelper.GetIndexOfFirstValidDecimal(vup.Value) + 2);
            }

            foreach (ValueWithUnit vup in ValuesWithUnitCollection)
            {
                vup.MaxDecimalsCount = maxDecimalsCount;
            }

			// The backing field is set directly so that the Unit setter, and with it another
			// rebuild, is not triggered.
			selectedValueWithUnit = ValuesWithUnitCollection.FirstOrDefault(v => v.Unit == Unit);

			RaisePropertyChanged("SelectedValueWithUnit",true);
			RaisePropertyChanged("ValuesWithUnitCollection", true);
        }

		public override void Serialize(XmlWriter writer)
		{
			SerializeNameAttribute realParameterAttr = typeof(RealTemplateParameter<T>).GetAttribute<SerializeNameAttribute>(true);

			writer.WriteStartElement(realParameterAttr.Name);
			base.Serialize(writer);

			// Values are written in the user unit, together with Unit, so that reading can convert
			// them back. An empty grid writes neither attribute.
			if (GridValues == null)
			{
				writer.WriteAttributeString("Value", ConvertedValue.ToInvariantString());
			}
			else if (GridValues.Count > 0)
			{
				writer.WriteAttributeString("Values", ConvertedValues.ToStringSeparatedByComma());
			}

			if (!string.IsNullOrWhiteSpace(Unit))
			{
				writer.WriteAttributeString("Unit", Unit.ToString());
			}

			writer.WriteEndElement();
		}
        /// <summary>
        /// The order matters. Quantity comes before Unit so that conversions resolve. The ranges
        /// are read before Unit because the Unit setter converts them from the previous unit.
        /// </summary>
        private static void deserializeCommon(XElement element, RealTemplateParameter<T> parameter)
        {
            XAttribute attr = element.Attribute("Quantity");
            if (attr != null)
            {
                parameter.Quantity = attr.Value;
            }

            attr = element.Attribute("RefFunction");
            if (attr != null)
            {
                parameter.RefFunction = attr.Value;
            }

            attr = element.Attribute("LimitRange");
            if (attr != null)
            {
                parameter.LimitRangesRule = Rule.DeserializeFromIntervals(attr.Value);
            }

            attr = element.Attribute("StandardRange");
            if (attr != null)
            {
                parameter.StandardRangesRule = Rule.DeserializeFromIntervals(attr.Value);
            }

            // RangeUnit names the unit the stored ranges are written in. They are converted to the
            // parameter's unit after it is known.
            string oldUnit = null;
            attr = element.Attribute("RangeUnit");
            if (attr != null)
            {
                oldUnit = attr.Value;
            }

            attr = element.Attribute("Unit");
            if (attr != null)
            {
                parameter.Unit = attr.Value;
                if (string.IsNullOrEmpty(parameter.Quantity))
                {
                    parameter.Quantity = UnitsConverter.GetQuantityFor(parameter.Unit);
                }
            }

            if (!string.IsNullOrEmpty(oldUnit) && !string.IsNullOrEmpty(parameter.Unit))
            {
                parameter.RecalculateRanges(oldUnit, parameter.Unit);
            }

            //Deserialize values
            attr = element.Attribute("Values");
            bool converted = false;
            if (attr != null)
            {
                // Stored grid values are in the user unit and become default-unit cells. This
                // needs Unit and Quantity already set. An unparsable list falls back to the single
                // value.
                if (ParserHelper.TryParseArraySeparatedByComma(attr.Value, out double[] tmpValues))
                {
                        //deserialize Grid User values
                        List<double> internalValues = new List<double>();
                        foreach (double val in tmpValues)
                        {
                            internalValues.Add(UnitsConverter.ConvertToDefaultUnits(parameter.Unit, val, parameter.Quantity));
                        }
                        parameter.GridValues = new List<GridTemplateCell<T>>();
                        foreach (double val in internalValues)
                        {
                            parameter.GridValues.Add(new GridTemplateCell<T>(parameter, val));
                        }
                        converted = true;
                }
            }
            if (!converted)
            {
                // ValueInUnit takes precedence over Value when both are present.
                attr = element.Attribute("ValueInUnit") ?? element.Attribute("Value");
                if (attr != null && ParserHelper.TryParse(attr.Value, out double realValue))
                {
                    parameter.ConvertedValue = realValue;
                }
            }

            // Deserialize also the default value
            attr = element.Attribute("DefaultValue");
            if (attr != null && ParserHelper.TryParse(attr.Value, out double defValue))
            {
                // The default value is kept in default units, matching what InsertValue places
                // into cells.
                parameter.DefaultValue = !string.IsNullOrEmpty(parameter.Unit) ? UnitsConverter.ConvertToDefaultUnits(parameter.Unit, defValue) : defValue;
            }
        }

        public static RealTemplateParameter<T> DeserializeFromTemplate(XElement element, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
		{
			if (!DeserializeFromTemplate(element, parentObject, parentGenOrSubGen, out string parameterName, out string key, out RealTemplateParameter<T> customParameter))
			{
				return null;
			}

			RealTemplateParameter<T> result = null;
			if (customParameter != null)
			{
				result = customParameter;
			}
			else
			{
				result = new RealTemplateParameter<T>(parameterName, key, parentObject, parentGenOrSubGen);
			}
			// The Start/End bracket keeps the ConvertedValue setter from running the change hooks
			// while attributes are applied.
			result.StartDeserializing();

			// The base attributes are read first, then the real-specific ones.
			DeserializeCommon(element, result);
            deserializeCommon(element, result);

            result.EndDeserializing();

			return result;
		}

		public static void DeserializeFromProject(XElement element, RealTemplateParameter<T> parameter)
		{
			DeserializeCommon(element, parameter);
            deserializeCommon(element, parameter);
		}
    }
}
