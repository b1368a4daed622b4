/*
 * Holds a text template parameter that is either a single Text value or, as a grid column, a list
 * of cells that can be numbered automatically. When AutoPrefix is set, UpdateRowPrefixes rewrites
 * every cell as the prefix followed by the row number, and serialization then stores only the row
 * count so the values can be regenerated on load. Deserialization reads either the Text attribute
 * or the grid attributes, and template reading is bracketed by Start/EndDeserializing so the
 * setter's change handlers stay quiet.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Common.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    [SerializeName("TextParameter")]
    public sealed class TextTemplateParameter<T> : TemplateParameter<T>
        where T : IProjectEntity, ITemplated<T>
    {
        #region Fields

        /// <summary>
        /// Stored with the escape sequences already converted to real line breaks.
        /// </summary>
        private string _text;

        #endregion

        #region Constructors

        public TextTemplateParameter(string name, string key, T parentObject,
                                    TemplateGenerator<T> parentGenOrSubGen)
            : base(name, key, parentObject, parentGenOrSubGen) 
        {
            _text = string.Empty;

            // Null means no automatic numbering; an empty string numbers rows without a prefix.
            this.AutoPrefix = null;
        }

        public TextTemplateParameter(TextTemplateParameter<T> parameter, string newName, T newParentObject,
                                     TemplateGenerator<T> newParentGenOrSubGen)
            : base(parameter, newName, newParentObject, newParentGenOrSubGen)
        {
            // Copied into the field directly, so no change handlers run on clone.
            _text = parameter.Text;

            this.AutoPrefix = parameter.AutoPrefix;
        }

        #endregion

        #region Properties

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    // Turns the two-character sequences backslash-n and backslash-r into real
                    // newline and carriage-return characters; the change notification below
                    // receives the incoming value from before this conversion.
                    _text = value.Replace("\\n", "\n");
                    _text = _text.Replace("\\r", "\r");
                    if (!this.Deserializing)
                    {
                        this.OnParameterChanged(value, null);
                        this.ExecuteOnChangeFunction();
                    }
                    this.RaisePropertyChanged(() => this.Text);
                }
            }
        }

        public string AutoPrefix { get; set; }

        /// <summary>
        /// True for any non-null prefix, including the empty one.
        /// </summary>
        public bool IsUsedAutoPrefix
        {
            get { return this.AutoPrefix != null; }
        }

        #endregion

        #region Methods

        public override TemplateParameter<T> Clone(string newName, T newParentObject,
                                                          TemplateGenerator<T> newParentGenOrSubGen)
        {
            return new TextTemplateParameter<T>(this, newName, newParentObject, newParentGenOrSubGen);
        }

        public override object GetValue()
        {
            return this.Text;
        }

        public override void SetValue(object value)
        {
            this.Text = value.ToString();
        }

        public override string GetValueToInp()
        {
            return this.Text;
        }

        public override void SetValue(object value, int index, bool isBaseValue = true)
        {
            // The index check is left to the base CanSetValue; unlike the Text setter, no change
            // function runs here.
            if (!this.CanSetValue(index))
                return;

            this.GridValues[index].SetValue(value.ToString());
        }

        public override void InsertValue(object value, int index)
        {
            // CanInsertValue decides whether the index is allowed; the list is created here when
            // missing so the first insert works.
            if (!this.CanInsertValue(index))
                return;

            if (this.GridValues == null)
                this.GridValues = new List<GridTemplateCell<T>>();

            // OnParameterChanged gets the string form, or empty for null, while the cell itself
            // gets the original object.
            string oldVal = string.Empty;
            if (value != null)
                oldVal = value.ToString();

            GridTemplateCell<T> cell = new GridTemplateCell<T>(this, value);
            this.GridValues.Insert(index, cell);

            this.OnParameterChanged(oldVal, null);
            this.RaisePropertyChanged(() => this.GridValues);
        }

        /// <summary>
        /// Renumbers from 1 in list order, e.g. prefix "P" with three rows gives P1, P2, P3 and an
        /// empty prefix gives 1, 2, 3; with no prefix set nothing changes.
        /// </summary>
        public void UpdateRowPrefixes()
        {
            if (this.IsUsedAutoPrefix)
            {
                int i = 1;

                if (this.AutoPrefix != string.Empty)
                {
                    foreach (GridTemplateCell<T> gc in this.GridValues)
                    {
                        gc.SetValue(string.Format("{0}{1}", this.AutoPrefix, i));
                        ++i;
                    }
                }
                else
                {
                    foreach (GridTemplateCell<T> gc in this.GridValues)
                    {
                        gc.SetValue(i.ToString());
                        ++i;
                    }
                }
            }
        }

        #region Serialization

        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute sna = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
            writer.WriteStartElement(sna.Name);
            base.Serialize(writer);

            // Grid data wins over Text: auto-numbered columns store only the count because the
            // values are regenerated, and other columns store their cell values comma-separated.
            if (this.GridValues != null)
            {
                if (this.IsUsedAutoPrefix)
                {
                    writer.WriteAttributeString("ValuesCount", this.GridValues.Count.ToString());
                }
                else
                {
                    writer.WriteAttributeString("Values", ConvertHelper.ToStringSeparatedByComma(this.GridValues.Select(g => g.Value).ToArray()));
                }
            }
            else if (!string.IsNullOrEmpty(this.Text))
            {
                // Text is written only when there is no grid list and it is not empty.
                writer.WriteAttributeString("Text", this.Text);
            }

            writer.WriteEndElement();
        }

        private static void deserializeCommon(XElement element, TextTemplateParameter<T> parameter)
        {
            // A Text attribute ends reading; grid attributes are considered only when the element
            // has no Key attribute.
            XAttribute attr = element.Attribute("Text");
            if (attr != null)
            {
                parameter.Text = attr.Value;
                return;
            }
            else if (element.Attribute("Key") == null)
            {
                bool setGridRowOrderNumber;

                attr = element.Attribute("SetGridRowOrderNumber");
                if (attr != null && ParserHelper.TryParse(attr.Value, out setGridRowOrderNumber) && setGridRowOrderNumber)
                {
                    // The older SetGridRowOrderNumber flag turns on plain numbering when it
                    // parses as true.
                    parameter.AutoPrefix = string.Empty;
                }

                // AutoPrefix, or its alternate name, overrides what the flag above set.
                attr = element.Attribute("AutoPrefix") ?? element.Attribute("PrefixOfGridRowNumber");
                if (attr != null)
                {
                    parameter.AutoPrefix = attr.Value;
                }

                // Values takes precedence over ValuesCount; a list that fails to parse leaves
                // GridValues unchanged.
                attr = element.Attribute("Values");
                if (attr != null && attr.Value != null)
                {
                    string[] arr;
                    if (ParserHelper.TryParseArraySeparatedByComma(attr.Value, out arr))
                    {
                        parameter.GridValues = new List<GridTemplateCell<T>>();
                        foreach (string val in arr)
                            parameter.GridValues.Add(new GridTemplateCell<T>(parameter, val));
                    }
                }
                else
                {
                    attr = element.Attribute("ValuesCount");
                    int count;
                    if (attr != null && ParserHelper.TryParse(attr.Value, out count))
                    {
                        parameter.GridValues = new List<GridTemplateCell<T>>();
                        // Creates placeholder cells and then numbers them, e.g. ValuesCount 3 with
                        // AutoPrefix "P" gives P1, P2, P3; with no prefix set, the placeholders
                        // remain.
                        for (int i=0; i<count; i++)
                            parameter.GridValues.Add(new GridTemplateCell<T>(parameter, 0));
                        parameter.UpdateRowPrefixes();
                    }
                }
            }
        }

        public static TextTemplateParameter<T> DeserializeFromTemplate(XElement element, T parentObject,
                                                                               TemplateGenerator<T> parentGenOrSubGen)
        {
            string name, key;
            TextTemplateParameter<T> param;

            if (!DeserializeFromTemplate(element, parentObject, parentGenOrSubGen, out name, out key, out param))
                return null;

            TextTemplateParameter<T> returnParam = null;
            if (param != null)
                returnParam = param;
            else
                returnParam = new TextTemplateParameter<T>(name, key, parentObject, parentGenOrSubGen);

            // Suppresses the Text setter's change handlers while the attributes are applied.
            returnParam.StartDeserializing();

            DeserializeCommon(element, returnParam);
            deserializeCommon(element, returnParam);

            returnParam.EndDeserializing();

            return returnParam;
        }

        /// <summary>
        /// Applied to an existing parameter without Start/EndDeserializing, so a changed Text runs
        /// its change handlers.
        /// </summary>
        public static void DeserializeFromProject(XElement element, TextTemplateParameter<T> parameter)
        {
            DeserializeCommon(element, parameter);
            deserializeCommon(element, parameter);
        }

        #endregion // Serialization

        #endregion // Methods

    }
}
