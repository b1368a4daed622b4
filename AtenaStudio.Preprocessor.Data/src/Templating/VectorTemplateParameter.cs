/*
 * A template parameter that holds a 3D vector, either as a single Value or as a list of grid rows
 * in GridValues. Validation goes through a Rule delegate built by setupRule. It rejects zero
 * vectors only when CanBeZeroVector is false, and it writes its messages through Validator, which
 * the error indexer then reads. The XML form uses a "Value" attribute for the single vector, or
 * "Values" for grid rows written as "(x,y,z)" groups. DeserializeFromTemplate wraps the parse in
 * StartDeserializing/EndDeserializing, so setting Value while reading does not fire change
 * handlers or on-change functions.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    [SerializeName("VectorParameter")]
    public sealed class VectorTemplateParameter<T> : TemplateParameter<T> where T : IProjectEntity, ITemplated<T>
    {
        #region Istanze

        private CcVector3d _value;

        #endregion

        #region Costruttori

        /// <summary>
        /// Used only by DeserializeFromTemplate. _value keeps its default until the XML is read.
        /// </summary>
        private VectorTemplateParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
            : base(name, key, parentObject, parentGenOrSubGen)
        {
            CanBeZeroVector = true;

            setupRule();
        }

        public VectorTemplateParameter(string name, string key, CcVector3d vector, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
            : base(name, key, parentObject, parentGenOrSubGen)
        {
            _value = vector;
            CanBeZeroVector = true;

            setupRule();
        }

        public VectorTemplateParameter(VectorTemplateParameter<T> parameter, string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
            : base(parameter, newName, newParentObject, newParentGenOrSubGen)
        {
            _value = parameter.Value;
            CanBeZeroVector = parameter.CanBeZeroVector;
            // The rule is rebuilt so that isValidVector and Name refer to this instance, and the
            // clone uses its own CanBeZeroVector and name in messages.
            setupRule();
        }

        #endregion

        #region Proprietà

        public CcVector3d Value
        {
            get { return _value; }
            set
            {
                // Assigning an equal vector does nothing at all, not even a property-changed
                // event.
                if (_value != value)
                {
                    _value = value;
                    // While Deserializing is set, only the property-changed event is raised. The
                    // parameter-changed notification and the on-change function are skipped.
                    if (!Deserializing)
                    {
                        OnParameterChanged(_value, null);

                        this.ExecuteOnChangeFunction();
                    }
                    this.RaisePropertyChanged(() => Value);
                }
            }
        }

        /// <summary>
        /// Set only by the constructors and by deserializeCommon.
        /// </summary>
        public bool CanBeZeroVector { get; private set; }

        #endregion

        /// <summary>
        /// Returns null when the parameter is collapsed. Both "Value" and "Values" are checked. The
        /// Error-level rule runs first, and the Warning-level rule runs only if it passes. Each
        /// failing rule fills Validator before its ErrorMessageExt is read.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string error = null;

                if (Visibility == Visibility.Collapsed)
                    return error;

                switch (columnName)
                {
                    case "Value":
                    case "Values":
                        {
                            if (!IsValid)
                            {
                                error = Validator.ErrorMessageExt;
                            }
                            else if (!IsStandardValid)
                            {
                                error = Validator.ErrorMessageExt;
                            }
                            break;
                        }
                }
                return error;
            }
        }

        /// <summary>
        /// Built by setupRule in every constructor, so it is never null after construction.
        /// </summary>
        public RuleMethodCall Rule { get; private set; }

        public override bool IsValid
        {
            // The error type is passed through to the rule, so the same check reports either as an
            // error here or as a warning in IsStandardValid.
            get { return Rule.Call(ErrorType.Error, this); }
        }

        public override bool IsStandardValid
        {
            get { return Rule.Call(ErrorType.Warning, this); }
        }

        #region TemplateParameter

        public override TemplateParameter<T> Clone(string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
        {
            return new VectorTemplateParameter<T>(this, newName, newParentObject, newParentGenOrSubGen);
        }

        public override Object GetValue()
        {
            return Value;
        }

        public override string GetValueToInp()
        {
            // Components are separated by spaces and formatted with the project's INP number
            // format.
            return string.Format("{0} {1} {2}", Value.X.ToInvariantString(ProjectSettings.Instance.InpValuesFormat), Value.Y.ToInvariantString(ProjectSettings.Instance.InpValuesFormat), Value.Z.ToInvariantString(ProjectSettings.Instance.InpValuesFormat));
        }

        public override void SetValue(Object value)
        {
            CcVector3d val;
            // Input that cannot be parsed as a vector is ignored, and Value keeps its old content.
            if (ParserHelper.TryParseVector3d(value, out val))
            {
                Value = val;
                this.RaisePropertyChanged(() => Value);
            }
        }

        public override void SetValue(object value, int rowIndex, bool isBaseValue = true)
        {
            // Values that are already CcVector3d are stored directly. Anything else must parse, or
            // the cell is left unchanged.
            if (!this.CanSetValue(rowIndex)) return;

            if (value is CcVector3d)
                GridValues[rowIndex].SetValue((CcVector3d)value);
            else
            {
                CcVector3d val;
                if (ParserHelper.TryParseVector3d(value, out val))
                    GridValues[rowIndex].SetValue(val);
            }

        }

        public override void InsertValue(object value, int index)
        {
            if (!CanInsertValue(index)) return;

            if (GridValues == null)
            {
                GridValues = new System.Collections.Generic.List<GridTemplateCell<T>>();
            }

            // The starting value is DefaultValue when one is set, otherwise the zero vector. A
            // null or unparsable value therefore inserts that default.
            CcVector3d val = DefaultValue != null ? (CcVector3d)DefaultValue : CcVector3d.Zero;

            double[] values;
            // For example, "1,0,0" inserts (1,0,0). "1,0" reports a count of 2 where 3 were
            // expected, and inserts nothing.
            if (value != null && ParserHelper.TryParseArraySeparatedByComma(value.ToString(), out values))
            {
                if(values.Length != 3)
                {
                    RegularMessages.ErrorWrongNumberOfValues(values.Length, 3);
                    return;
                }

                val = new CcVector3d(values[0], values[1], values[2]);
            }
            
            GridValues.Insert(index, new GridTemplateCell<T>(this, val));
            this.RaisePropertyChanged(() => GridValues);
        }

        public override bool IsValidAt(int index)
        {
            // An index out of range, a missing grid, or a cell that cannot be validated all count
            // as valid.
            if (GridValues == null || index < 0 || index >= GridValues.Count || !GridValues[index].CanBeValidated) return true;

            // L'eccezione è successiva alla validazione quindi non serve il controllo, basta che il tipo sia CcVector3d
            var val = (CcVector3d)this.GridValues[index].Value;

            // The message passed here is the raw format string, without the parameter name.
            bool result = isValidVector(val);

            if (!result)
                Validator.BuildMessages(ErrorType.Error, Validation.NoZeroVector);

            return result;
        }

        public override bool IsStandardValidAt(int index)
        {
            // Grid cells have no warning-level check.
            return true;
        }

        #endregion

        #region Metodi per la validazione

        private void setupRule()
        {
            // In grid mode the rule stops at the first validatable cell that is invalid, and it
            // does not look at visibility. In single-value mode a collapsed or disabled parameter
            // always passes. Name is read from this instance when the rule runs.
            Rule = new RuleMethodCall((errorType, par) =>
                {
                    var vector = par as VectorTemplateParameter<T>;

                    if (vector.GridValues != null)
                    {
                        foreach (var item in vector.GridValues)
                        {
                            if (item.CanBeValidated && !isValidVector((CcVector3d)item.Value))
                            {
                                Validator.BuildMessages(errorType, string.Format(Validation.NoZeroVector, Name));
                                return false;
                            }
                        }
                    }
                    else
                    {
                        if (vector.Visibility == Visibility.Collapsed || !vector.IsEnabled)
                            return true;

                        if (!isValidVector(vector.Value))
                        {
                            Validator.BuildMessages(errorType, string.Format(Validation.NoZeroVector, Name));
                            return false;
                        }
                    }

                    return true;
                }
            );
        }

        private bool isValidVector(CcVector3d vector)
        {
            // Only an exact match with CcVector3d.Zero fails, and only when CanBeZeroVector is
            // false.
            return CanBeZeroVector || vector != CcVector3d.Zero;
        }

        #endregion

        #region IO

        public override void Serialize(XmlWriter writer)
        {
            // The element name comes from the SerializeName attribute on the class, here
            // "VectorParameter".
            SerializeNameAttribute serializeAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType());
            writer.WriteStartElement(serializeAttribute.Name);

            base.Serialize(writer);

            // A null grid writes the single "Value". An empty grid writes neither attribute.
            if (GridValues == null)
            {
                writer.WriteAttributeString("Value", string.Format("{0}", ConvertHelper.ToStringSeparatedByComma(new double[] { Value.X, Value.Y, Value.Z }, null, null, true)));
            }
            else if (GridValues.Count > 0)
            {
                var strValues = new System.Collections.Generic.List<string>();

                // Cells whose value is not a CcVector3d are skipped.
                foreach (var item in GridValues.Select(g => g.Value).OfType<CcVector3d>())
                {
                    strValues.Add(string.Format("({0})", ConvertHelper.ToStringSeparatedByComma(new double[] { item.X, item.Y, item.Z }, null, null, false)));
                }

                writer.WriteAttributeString("Values", ConvertHelper.ToStringSeparatedByComma(strValues.ToArray()));
            }

            writer.WriteEndElement();
        }

        private static void deserializeCommon(XElement element, VectorTemplateParameter<T> parameter)
        {
            // When both attributes are present, "Values" wins and "Value" is ignored.
            var valuesAttribute = element.Attribute("Values");
            var valueAttribute = element.Attribute("Value");

            if (valuesAttribute != null)
            {
                double[] values;
                // Parentheses are removed before parsing, so "(1,0,0),(0,1,0)" becomes six numbers
                // and then two cells. Seven numbers give mod 1; the error reports 9 expected, and
                // GridValues is left as it was.
                if (ParserHelper.TryParseArraySeparatedByComma(valuesAttribute.Value.Replace("(", "").Replace(")", ""), out values))
                {
                    int mod = values.Length % 3;

                    if (mod != 0)
                    {
                        RegularMessages.ErrorWrongNumberOfValues(values.Length, values.Length + 3 - mod);
                    }
                    else
                    {
                        parameter.GridValues = new System.Collections.Generic.List<GridTemplateCell<T>>();

                        for (int i = 0; i < values.Length; i += 3)
                        {
                            parameter.GridValues.Add(new GridTemplateCell<T>(parameter, new CcVector3d(values[i], values[i + 1], values[i + 2])));
                        }
                    }
                }
            }
            else
            {
                double[] values;
                if (valueAttribute != null && ParserHelper.TryParseArraySeparatedByComma(valueAttribute.Value, out values))
                {
                    if(values.Length != 3)
                    {
                        RegularMessages.ErrorWrongNumberOfValues(values.Length, 3);
                    }
                    else
                    {
                        // Goes through the Value setter, so whether change handlers fire depends
                        // on the Deserializing flag at that moment.
                        parameter.Value = new CcVector3d(values[0], values[1], values[2]);
                    }
                }
            }

            XAttribute canBeZeroVectorAttribute = element.Attribute("CanBeZeroVector");
            if (canBeZeroVectorAttribute != null)
            {
                bool result;
                // A malformed flag is reported to the message log and leaves the value as it is.
                // The constructors' default of true holds only when the attribute is absent.
                if (ParserHelper.TryParse(canBeZeroVectorAttribute.Value, out result))
                {
                    parameter.CanBeZeroVector = result;
                }
            }

            // Expects exactly three numbers. A wrong count reports an error and leaves
            // DefaultValue unchanged.
            XAttribute defaultValueAttribute = element.Attribute("DefaultValue");
            if (defaultValueAttribute != null)
            {
                double[] values;
                if (ParserHelper.TryParseArraySeparatedByComma(defaultValueAttribute.Value, out values))
                {
                    if (values.Length != 3)
                    {
                        RegularMessages.ErrorWrongNumberOfValues(values.Length, 3);
                        return;
                    }
                    parameter.DefaultValue = new CcVector3d(values[0], values[1], values[2]);
                }
            }
        }

        /// <summary>
        /// If the base overload returns false, the result is null. An existing parameter returned
        /// by the base overload is reused; otherwise a new one is created. The base fields are read
        /// before the vector fields.
        /// </summary>
        public static VectorTemplateParameter<T> DeserializeFromTemplate(XElement element, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
        {
            string name, key;
            VectorTemplateParameter<T> parameter;
            if (!DeserializeFromTemplate(element, parentObject, parentGenOrSubGen, out name, out key, out parameter)) return null;

            VectorTemplateParameter<T> result = null;
            if (parameter != null)
            {
                result = parameter;
            }
            else
            {
                result = new VectorTemplateParameter<T>(name, key, parentObject, parentGenOrSubGen);
            }

            result.StartDeserializing();
            TemplateParameter<T>.DeserializeCommon(element, result);
            deserializeCommon(element, result);
            result.EndDeserializing();
            return result;
        }

        /// <summary>
        /// This path does not call StartDeserializing itself. The base fields are read first, then
        /// the vector attributes.
        /// </summary>
        public static void DeserializeFromProject(XElement element, VectorTemplateParameter<T> parameter)
        {
            DeserializeCommon(element, parameter);
            deserializeCommon(element, parameter);
        }

        #endregion
    }
}
