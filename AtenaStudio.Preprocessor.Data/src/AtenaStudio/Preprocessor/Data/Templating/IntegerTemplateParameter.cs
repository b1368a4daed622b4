/*
 * Holds an integer template value, either as a single Value or as a list of grid cells, one per
 * row. When CollectionText names a collection, a value is valid only if some IProjectEntity in
 * that collection, fetched from DataCenter, has that Id. Every constructor builds the Rule that
 * IsValid and IsStandardValid run with Error and Warning severity. The indexer then reports the
 * message that run left in Validator. Serialize writes Value when there is no grid and a comma
 * list Values otherwise, and deserialization reads Values first and falls back to Value. Template
 * loading applies these inside Start/EndDeserializing, so the Value setter fires no change
 * callbacks.
 */
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    /// <summary>
    /// The XML element name, looked up by reflection in Serialize.
    /// </summary>
    [SerializeName("IntegerParameter")]
    public sealed class IntegerTemplateParameter<T> : TemplateParameter<T>
        where T : IProjectEntity, ITemplated<T>
    {
        #region Fields

        /// <summary>
        /// Collection converts this text through CollectionDataTypesMap; blank text or a name
        /// mapping to None turns the Id check off.
        /// </summary>
        private string _collectionText;
        /// <summary>
        /// Constructors write this field directly, so setting the initial value raises no change
        /// callbacks.
        /// </summary>
        private int _value;

		#endregion

		#region Constructors
		/// <summary>
		/// Sets up the rule without assigning a value.
		/// </summary>
		private IntegerTemplateParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
            : base(name, key, parentObject, parentGenOrSubGen)
        {
            // Value stays 0 until deserializeCommon reads the element.
            setupRule();
        }

        public IntegerTemplateParameter(string name, string key, int value, T parentObject, TemplateGenerator<T> parentGenOrSubGen) : base(name, key, parentObject, parentGenOrSubGen)
        {
			_value = value;
            setupRule();
        }

        /// <summary>
        /// Copies Value and CollectionText, then builds a fresh Rule whose lambda uses the clone's
        /// own Collection and lookup rather than the source's.
        /// </summary>
        public IntegerTemplateParameter(IntegerTemplateParameter<T> parameter, string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
            : base(parameter, newName, newParentObject, newParentGenOrSubGen)
        {
            _value = parameter.Value;
            _collectionText = parameter.CollectionText;
            setupRule();
        }

		#endregion

		#region Properties

		public string CollectionText
		{
			get => _collectionText;
			set
			{
				// Notification is raised only on an actual change, so setting the same text twice
				// is a no-op.
				if (_collectionText != value)
				{
					_collectionText = value;
					RaisePropertyChanged(() => CollectionText);
				}
			}
		}

        /// <summary>
        /// Each read repeats the lookup: the text is converted, that single collection type is
        /// requested from DataCenter, and the first result is cast. A result that is not an
        /// ICollection also gives null.
        /// </summary>
        public ICollection Collection
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_collectionText))
                    return null;

                var collectionEnum = CollectionDataTypesMap.Convert(_collectionText);
                if (collectionEnum == CollectionDataTypes.None)
                    return null;

                return DataCenter.Instance.GetCollections(new[] { collectionEnum }).First() as ICollection;
            }
        }

		public int Value
		{
			get => _value;
			set
			{
				// Assigning the current value does nothing. Outside deserialization,
				// OnParameterChanged and the on-change function run before PropertyChanged; while
				// deserializing, only PropertyChanged is raised.
				if (_value != value)
				{
					_value = value;
					if (!Deserializing)
					{
						OnParameterChanged(_value, null);
						ExecuteOnChangeFunction();
					}

					RaisePropertyChanged(() => Value);
				}
			}
		}

		#endregion

		/// <summary>
		/// Returns error text per column: a collapsed parameter reports none, and only the "Value"
		/// and "Values" columns are checked.
		/// </summary>
		public override string this[string columnName]
        {
            get
            {
                string res = null;

                if (Visibility == System.Windows.Visibility.Collapsed)
                    return res;

                if (columnName == "Value" || columnName == "Values")
                {
                    // IsValid runs the rule, which calls Validator.BuildMessages on failure, so
                    // ErrorMessageExt must be read after it to reflect this check.
                    if (!IsValid)
                        res = Validator.ErrorMessageExt;
                }

                return res;
            }
        }

        public RuleMethodCall Rule { get; private set; }

        public override bool IsValid
        {
            get
            {
                if (Rule == null)
                    return true;

                return Rule.Call(ErrorType.Error, this);
            }
        }

        /// <summary>
        /// Same rule as IsValid, run at Warning severity.
        /// </summary>
        public override bool IsStandardValid
        {
            get
            {
                if (Rule == null)
                    return true;

                return Rule.Call(ErrorType.Warning, this);
            }
        }

        public override TemplateParameter<T> Clone(string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
        {
            return new IntegerTemplateParameter<T>(this, newName, newParentObject, newParentGenOrSubGen);
        }

        public override object GetValue()
        {
            return Value;
        }

        /// <summary>
        /// The input is turned into an invariant-culture string and parsed, so a string "42" sets
        /// Value to 42; input that does not parse leaves Value unchanged.
        /// </summary>
        public override void SetValue(object value)
        {
            if (ParserHelper.TryParse(value.ToInvariantString(), out int val, MessageDisplayType.None))
            {
                Value = val;
                RaisePropertyChanged(() => Value);
            }
        }

        /// <summary>
        /// A boxed int goes straight into the cell; anything else is parsed and ignored if parsing
        /// fails. CanSetValue guards the row index.
        /// </summary>
        public override void SetValue(object value, int rowIndex, bool isBaseValue = true)
        {
            if (!CanSetValue(rowIndex))
                return;

            if (value is int)
            {
                GridValues[rowIndex].SetValue((int)value);
            }
            else if (ParserHelper.TryParse(value.ToInvariantString(), out int val, MessageDisplayType.None))
            {
                GridValues[rowIndex].SetValue(val);
            }
        }

        /// <summary>
        /// The grid list is created on first insert. The fallback value is DefaultValue, or 0
        /// without one, and a parsable value wins: with DefaultValue 7, null inserts 7 and "3"
        /// inserts 3.
        /// </summary>
        public override void InsertValue(object value, int index)
        {
            if (!CanInsertValue(index))
                return;

            if (GridValues == null)
                GridValues = new List<GridTemplateCell<T>>();

            int val = DefaultValue != null ? (int)DefaultValue : 0;

            if (value != null && ParserHelper.TryParse(value.ToString(), out int val2, MessageDisplayType.None))
                val = val2;

            GridValues.Insert(index, new GridTemplateCell<T>(this, val));

            RaisePropertyChanged(() => GridValues);
        }

        public override bool IsValidAt(int index)
        {
            // A missing list or an out-of-range index counts as valid, as do cells whose
            // CanBeValidated is false.
            if (GridValues == null || index < 0 || index >= GridValues.Count)
                return true;

            if (!GridValues[index].CanBeValidated)
                return true;

            var v = (int)GridValues[index].Value;
            bool valid = isValidValue(v);
            if (!valid)
                Validator.BuildMessages(ErrorType.Error, Validation.NoZeroVector);

            return valid;
        }

        /// <summary>
        /// Warning-level checks per row always pass.
        /// </summary>
        public override bool IsStandardValidAt(int index)
        {
            return true;
        }

        public override string GetValueToInp()
        {
            return Value.ToString();
        }

        private void setupRule()
        {
            // Without a collection every value passes. With grid cells, the first cell whose Id is
            // absent builds a message with that number and the lowercased collection display name,
            // then fails. Without cells, a collapsed or disabled parameter passes. For example,
            // Ids {1,2} and Value 3 give false.
            Rule = new RuleMethodCall((errorType, par) =>
            {
                var param = par as IntegerTemplateParameter<T>;

                var collection = Collection;
                if (collection == null)
                    return true;

                if (param.GridValues != null)
                {
                    foreach (var item in param.GridValues)
                    {
                        if (!item.CanBeValidated)
                            continue;

                        if (!isValidValue((int)item.Value))
                        {
                            Validator.BuildMessages(errorType
                                , string.Format(Validation.NotFoundId, (int)item.Value, AttributeHelper.GetClassDisplayString(collection.GetType(), false).ToLower()));
                            return false;
                        }
                    }
                }
                else
                {
                    if (param.Visibility == System.Windows.Visibility.Collapsed || !param.IsEnabled)
                        return true;

                    if (!isValidValue(param.Value))
                    {
                        Validator.BuildMessages(errorType
                            , string.Format(Validation.NotFoundId, param.Value, AttributeHelper.GetClassDisplayString(collection.GetType(), false).ToLower()));
                        return false;
                    }
                }

                return true;
            });
        }

        /// <summary>
        /// Scans the collection linearly and ignores items that are not IProjectEntity; without a
        /// collection any integer is accepted.
        /// </summary>
        private bool isValidValue(int vector)
        {
            var collection = Collection;
            if (collection == null)
                return true;

            bool exists = false;
            foreach (var item in collection.OfType<IProjectEntity>())
            {
                if (item.Id == vector)
                {
                    exists = true;
                    break;
                }
            }

            return exists;
        }

        #region Serialization

        #region Serialize

        public override void Serialize(XmlWriter writer)
        {
            var serializeName = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
            writer.WriteStartElement(serializeName.Name);

            base.Serialize(writer);

            // No grid writes Value, a non-empty grid writes Values, and an empty grid list writes
            // neither.
            if (GridValues == null)
                writer.WriteAttributeString("Value", Value.ToInvariantString());
            else if (GridValues.Count > 0)
                writer.WriteAttributeString("Values", ConvertHelper.ToStringSeparatedByComma(GridValues.Select(v => v.Value).ToArray()));

            writer.WriteEndElement();
        }
        #endregion

        #region Deserialize

        private static void deserializeCommon(XElement element, IntegerTemplateParameter<T> parameter)
        {
            // Values takes precedence: when it parses, GridValues is replaced by a new list and
            // any Value attribute is ignored.
            var attr = element.Attribute("Values");
            if (attr != null && ParserHelper.TryParseArraySeparatedByComma(attr.Value, out int[] intVal, MessageDisplayType.None))
            {
                parameter.GridValues = new List<GridTemplateCell<T>>(); 

                foreach (var item in intVal)
                    parameter.GridValues.Add(new GridTemplateCell<T>(parameter, item));
            }
            else
            {
                attr = element.Attribute("Value");
                if (attr != null && ParserHelper.TryParse(attr.Value, out int intVal1, MessageDisplayType.None))
                    parameter.Value = intVal1;
            }

            // CollectionText is taken verbatim; DefaultValue is set only when it parses as an
            // integer.
            attr = element.Attribute("Collection");
            if (attr != null)
                parameter.CollectionText = attr.Value;

            attr = element.Attribute("DefaultValue");
            if (attr != null && ParserHelper.TryParse(attr.Value, out int v, MessageDisplayType.None))
                parameter.DefaultValue = v;
        }

        // KEY IDEA: to create parameters, if is exist, take it Parameters property, and return it, if not create a new 
        public static IntegerTemplateParameter<T> DeserializeFromTemplate(XElement element, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
        {
            // When the base helper rejects the element, no parameter is produced and null is
            // returned.
            if (!DeserializeFromTemplate<IntegerTemplateParameter<T>>(element, parentObject, parentGenOrSubGen, out var name, out var key, out var existingParameter))
                return null;

            IntegerTemplateParameter<T> parameter = null;
            if (existingParameter != null)
                parameter = existingParameter;
            else
                parameter = new IntegerTemplateParameter<T>(name, key, parentObject, parentGenOrSubGen);

            // With Deserializing set, the Value assignment in deserializeCommon skips
            // OnParameterChanged and the on-change function.
            parameter.StartDeserializing();

            DeserializeCommon(element, parameter);

            deserializeCommon(element, parameter);

            parameter.EndDeserializing();

            return parameter;
        }

        /// <summary>
        /// Without the Start/EndDeserializing bracket, a changed Value here fires the change
        /// callbacks unless the caller has already started deserializing.
        /// </summary>
        public static void DeserializeFromProject(XElement element, IntegerTemplateParameter<T> parameter)
        {
            DeserializeCommon(element, parameter);

            deserializeCommon(element, parameter);
        }

        #endregion
        #endregion
    }
}
