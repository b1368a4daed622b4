/*
 * Holds a boolean template parameter as either one Value or a list of grid cells, and moves it to
 * and from XML and a "1"/"0" input text. Setting Value raises the parameter-changed event and runs
 * the on-change function unless the object is deserializing, and also notifies a Material that is
 * the active templated object. Loading from a template reuses an existing parameter when the base
 * lookup returns one, wraps the reads in StartDeserializing/EndDeserializing, and runs the base
 * DeserializeCommon before the local deserializeCommon. Serialize writes either Values or Value,
 * never both.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    [SerializeName("BoolParameter")]
    public sealed class BoolTemplateParameter<T> : TemplateParameter<T> where T : IProjectEntity, ITemplated<T>
    {
        /// <summary>
        /// Used only by DeserializeFromTemplate; false is a starting value that the XML read may
        /// overwrite.
        /// </summary>
        private BoolTemplateParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
            : base(name, key, parentObject, parentGenOrSubGen)
        {
            _value = false;
        }

        public BoolTemplateParameter(string name, string key, bool value, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
            : base(name, key, parentObject, parentGenOrSubGen)
        {
            _value = value;
        }

        public BoolTemplateParameter(BoolTemplateParameter<T> parameter, string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
            : base(parameter, newName, newParentObject, newParentGenOrSubGen)
        {
            _value = parameter.Value;
        }

        private bool _value;

        public bool Value
        {
            get { return _value; }
            set
            {
                // Assigning the current value does nothing, so it raises no events and does not
                // run the on-change function.
                if (_value != value)
                {
                    _value = value;
                    // While deserializing, only the parameter-changed event and the on-change
                    // function are skipped; the Material notice and the Value property change
                    // below still fire.
                    if (!Deserializing)
                    {
                        OnParameterChanged(this.Value, null);
                        ExecuteOnChangeFunction();
                    }
                    // When the active templated object is a Material, a change of its
                    // BaseParameters is raised as well.
                    var material = ActiveState.TemplatedObject as Material;
                    if (material != null)
                        material.RaisePropertyChanged(() => material.BaseParameters);

                    RaisePropertyChanged(nameof(Value), true);
                }
            }
        }

        public override TemplateParameter<T> Clone(string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
        {
            return new BoolTemplateParameter<T>(this, newName, newParentObject, newParentGenOrSubGen);
        }

        public override void SetValue(object value)
        {
            // "1" and "0" go through Convert.ToInt32 because Convert.ToBoolean on a string accepts
            // only forms like "True"/"False"; e.g. "1" becomes 1, then true.
            if (value.ToString() == "1" || value.ToString() == "0")
            {
                Value = Convert.ToBoolean(Convert.ToInt32(value));
                return;
            }
            Value = Convert.ToBoolean(value);
        }

        public override object GetValue()
        {
            return _value;
        }

        public override string GetValueToInp()
        {
            // Gives the numeric form that SetValue(object) also accepts.
            return _value ? "1" : "0";
        }

        public override void SetValue(object value, int index, bool isBaseValue = true)
        {
            if (!CanSetValue(index)) return;
            // Text that does not parse leaves the cell unchanged, but the GridValues change is
            // still raised.
            if (ParserHelper.TryParse(value.ToString(), out bool result))
                GridValues[index].SetValue(result);
            RaisePropertyChanged(() => GridValues);
        }

        public override void InsertValue(object value, int index)
        {
            if (!CanInsertValue(index)) return;
            if (GridValues == null)
                GridValues = new System.Collections.Generic.List<GridTemplateCell<T>>();

            // A null value inserts DefaultValue cast to bool, or false when there is no default.
            if (value == null)
            {
                var defVal = DefaultValue != null ? (bool)DefaultValue : false;
                GridValues.Insert(index, new GridTemplateCell<T>(this, defVal));
            }
            else
            {
                // Only a parsed value runs the on-change function; text that does not parse
                // inserts no cell.
                if (ParserHelper.TryParse(value.ToString(), out bool result))
                {
                    GridValues.Insert(index, new GridTemplateCell<T>(this, result));
                    ExecuteOnChangeFunction();
                }
            }
            RaisePropertyChanged(() => GridValues);
        }

        public override void Serialize(XmlWriter writer)
        {
            var att = GetType().GetAttribute<SerializeNameAttribute>(true);
            writer.WriteStartElement(att.Name);
            base.Serialize(writer);
            // A non-null but empty grid list writes neither Values nor Value.
            if (GridValues != null)
            {
                if (GridValues.Count > 0)
                    writer.WriteAttributeString("Values", GridValues.Select(c => c.Value).ToArray().ToStringSeparatedByComma());
            }
            else
                writer.WriteAttributeString("Value", Value.ToString());
            writer.WriteEndElement();
        }

        static void deserializeCommon(XElement element, BoolTemplateParameter<T> parameter)
        {
            // A parsable Value attribute wins and returns at once, so Values and DefaultValue are
            // then not read.
            XAttribute att = element.Attribute("Value");
            if (att != null && ParserHelper.TryParse(att.Value, out bool result))
            {
                parameter.Value = result;
                return;
            }

            // Grid Values are read only from elements that have no Key attribute.
            if (element.Attribute("Key") == null)
            {
                att = element.Attribute("Values");
                if (att != null)
                {
                    if (ParserHelper.TryParseArraySeparatedByComma(att.Value, out bool[] rows))
                    {
                        // Replaces any existing grid list rather than adding to it.
                        parameter.GridValues = new System.Collections.Generic.List<GridTemplateCell<T>>();
                        foreach (var row in rows)
                            parameter.GridValues.Add(new GridTemplateCell<T>(parameter, row));
                    }
                }
            }
            att = element.Attribute("DefaultValue");
            if (att != null && ParserHelper.TryParse(att.Value, out bool val))
                parameter.DefaultValue = val;
        }

        public static void DeserializeFromProject(XElement element, BoolTemplateParameter<T> parameter)
        {
            // Fills the given parameter without a StartDeserializing/EndDeserializing bracket,
            // base fields first, then the boolean fields.
            DeserializeCommon(element, parameter);
            deserializeCommon(element, parameter);
        }

        public static BoolTemplateParameter<T> DeserializeFromTemplate(XElement element, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
        {
            // A false result from the base lookup means nothing is built and null is returned.
            if (!DeserializeFromTemplate(element, parentObject, parentGenOrSubGen, out var name, out var key, out BoolTemplateParameter<T> existingParameter))
                return null;

            BoolTemplateParameter<T> parameter = null;
            if (existingParameter != null)
                parameter = existingParameter;
            else
                parameter = new BoolTemplateParameter<T>(name, key, parentObject, parentGenOrSubGen);

            // The bracket lets Value be set from XML without the parameter-changed event or the
            // on-change function.
            parameter.StartDeserializing();
            DeserializeCommon(element, parameter);
            deserializeCommon(element, parameter);
            parameter.EndDeserializing();
            return parameter;
        }
    }
}
