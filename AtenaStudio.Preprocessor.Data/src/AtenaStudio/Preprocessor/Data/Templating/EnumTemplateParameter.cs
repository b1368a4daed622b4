/*
 * Holds a string choice from a list of allowed values, with optional image paths and tooltips that
 * are picked by the value's position in that list. The value can be set directly, per grid cell,
 * or indirectly by SetAvailableValues, which takes an IronPython list, replaces the options, falls
 * back to the first option when the current value is no longer listed, and raises
 * AvailableValuesChanged for each grid parameter of the parent that has this parameter as a
 * column. Deserialization reads Value or grid Values, then ValueRange, ImageRange and
 * ImageToolTipsRange; each image name is prefixed with a directory chosen by T and by the owner's
 * IsMine flag. This class's Serialize adds only Value or Values, not the ranges.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    [SerializeName("EnumParameter")]
    public sealed class EnumTemplateParameter<T> : TemplateParameter<T> where T : IProjectEntity, ITemplated<T>
    {
        /// <summary>
        /// Raised by SetAvailableValues once per grid parameter of the parent that holds this
        /// parameter in its Columns.
        /// </summary>
        public event Action<EnumTemplateParameter<T>, GridTemplateParameter<T>> AvailableValuesChanged;

        /// <summary>
        /// Leaves the value and all lists null for deserializeCommon to fill.
        /// </summary>
        private EnumTemplateParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
            : base(name, key, parentObject, parentGenOrSubGen)
        { }

        public EnumTemplateParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen,
                                     string value, string[] availableValues)
            : base(name, key, parentObject, parentGenOrSubGen)
        {
            _value = value;
            AvailableValues = availableValues;
        }

        /// <summary>
        /// The copy shares the source's arrays, so replacing an element in one array is seen by
        /// both parameters.
        /// </summary>
        public EnumTemplateParameter(EnumTemplateParameter<T> parameter, string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
            : base(parameter, newName, newParentObject, newParentGenOrSubGen)
        {
            _value = parameter._value;
            AvailableValues = parameter.AvailableValues;
            AvailableImages = parameter.AvailableImages;
            AvailableImageToolTips = parameter.AvailableImageToolTips;
        }

        private string _value;

        public string Value
        {
            get { return _value; }
            set
            {
                // Strings compare by content; SelectedImage and SelectedImageToolTip are raised
                // too because both are derived from the value.
                if (_value != value)
                {
                    _value = value;
                    RaisePropertyChanged(() => Value);
                    RaisePropertyChanged(() => SelectedImage);
                    RaisePropertyChanged(() => SelectedImageToolTip);
                    // Property notifications above fire even while deserializing; only the
                    // parameter-changed event and the on-change function are skipped.
                    if (!Deserializing)
                    {
                        OnParameterChanged(Value, null);
                        ExecuteOnChangeFunction();
                    }
                }
            }
        }

        public string[] AvailableValues { get; set; }

        /// <summary>
        /// With one option or none, there is nothing to change to.
        /// </summary>
        public bool CanChangeValue { get => AvailableValues != null && AvailableValues.Length > 1; }

        public string[] AvailableImages { get; set; }

        public string SelectedImage
        {
            get
            {
                if (AvailableImages != null && AvailableValues != null)
                {
                    // The value's index selects the image at the same position; e.g. options
                    // {A,B,C} with value B give index 1, the second image, so the two arrays are
                    // kept parallel.
                    var index = AvailableValues.ToList().IndexOf(_value);
                    if (index > -1)
                        return AvailableImages.ElementAt(index);
                }
                return null;
            }
        }

        public string[] AvailableImageToolTips { get; set; }

        public string SelectedImageToolTip
        {
            get
            {
                if (AvailableImageToolTips != null && AvailableValues != null)
                {
                    var index = AvailableValues.ToList().IndexOf(_value);
                    if (index > -1)
                        return AvailableImageToolTips.ElementAt(index);
                }
                return null;
            }
        }

        public override TemplateParameter<T> Clone(string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
        {
            return new EnumTemplateParameter<T>(this, newName, newParentObject, newParentGenOrSubGen);
        }

        public override void SetValue(object value)
        {
            // Any object is stored as its string form, with no check against AvailableValues.
            Value = value.ToString();
        }

        public override object GetValue()
        {
            return _value;
        }

        public override object[] GetAvailableValues()
        {
            return AvailableValues;
        }

        public override string GetValueToInp()
        {
            // The input form is the raw option string.
            return _value.ToString();
        }

        public override void SetValue(object value, int index, bool isBaseValue = true)
        {
            if (!CanSetValue(index)) return;
            // The cell takes the string without checking AvailableValues, and no GridValues change
            // is raised.
            GridValues[index].SetValue(value.ToString());
        }

        public override void InsertValue(object value, int index)
        {
            if (!CanInsertValue(index)) return;
            if (GridValues == null)
                GridValues = new List<GridTemplateCell<T>>();

            string strValue;
            // Null picks DefaultValue only when it is one of the options, else the first option,
            // or null when the option list is empty.
            if (value == null)
                strValue = DefaultValue != null && AvailableValues.Contains(DefaultValue.ToString()) ? DefaultValue.ToString() : AvailableValues.FirstOrDefault();
            else
                strValue = value.ToString();
            // Explicit values are inserted without checking them against AvailableValues.
            GridValues.Insert(index, new GridTemplateCell<T>(this, strValue));

            RaisePropertyChanged(() => GridValues);
        }

        public void SetAvailableValues(object pyList)
        {
            // Input that cannot be converted leaves options and value unchanged.
            if (ConvertHelper.TryIronPythonListToStandardArray(pyList, out var rows))
            {
                AvailableValues = rows.Select(r => r.ToString()).ToArray();
                // Writes the field, not Value, so no parameter-changed event or on-change function
                // runs; e.g. value "C" with new options {A,B} becomes "A", and an empty list gives
                // null.
                if (!AvailableValues.Contains(Value))
                    _value = AvailableValues.FirstOrDefault();
                if (ParentObject is IHasTemplateParameters<T>)
                {
                    foreach (var param in (ParentObject as IHasTemplateParameters<T>).Parameters.Values.OfType<GridTemplateParameter<T>>())
                    {
                        // Notifies only grid parameters that use this parameter as one of their
                        // columns.
                        if (param.Columns.IndexOf(this) > -1)
                            AvailableValuesChanged?.Invoke(this, param);
                    }
                }

                RaisePropertyChanged(() => Value);
                RaisePropertyChanged(() => AvailableValues);
                RaisePropertyChanged(() => Value);
            }
        }

        public void SetAvailableImages(object pyList)
        {
            if (ConvertHelper.TryIronPythonListToStandardArray(pyList, out var rows))
            {
                // The images replace the old list as given, and SelectedImage is raised so it is
                // read again by index.
                AvailableImages = rows.Select(r => r.ToString()).ToArray();
                RaisePropertyChanged(() => SelectedImage);
            }
        }

        public override void Serialize(XmlWriter writer)
        {
            var att = GetType().GetAttribute<SerializeNameAttribute>(true);
            writer.WriteStartElement(att.Name);
            base.Serialize(writer);
            if (GridValues != null)
            {
                if (GridValues.Count > 0)
                    writer.WriteAttributeString("Values", GridValues.Select(g => g.Value).ToArray().ToStringSeparatedByComma());
            }
            else
                writer.WriteAttributeString("Value", Value.ToString());
            writer.WriteEndElement();
        }

        static void deserializeCommon(XElement element, EnumTemplateParameter<T> parameter)
        {
            XAttribute att;
            // When a Value attribute exists it is set directly, and Values and DefaultValue are
            // not read.
            if ((att = element.Attribute("Value")) != null)
                parameter.Value = att.Value;
            else
            {
                // Grid Values are read only from elements that have no Key attribute.
                if (element.Attribute("Key") == null)
                {
                    att = element.Attribute("Values");
                    if (att != null && ParserHelper.TryParseArraySeparatedByComma(att.Value, out string[] result))
                    {
                        parameter.GridValues = new List<GridTemplateCell<T>>();
                        foreach (var r in result)
                            parameter.GridValues.Add(new GridTemplateCell<T>(parameter, r));
                    }
                }
                att = element.Attribute("DefaultValue");
                // A blank or whitespace DefaultValue is ignored.
                if (att != null && !string.IsNullOrWhiteSpace(att.Value))
                    parameter.DefaultValue = att.Value;
            }

            //Valori disponibili
            att = element.Attribute("ValueRange");
            if (att != null)
                parameter.AvailableValues = att.Value.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.TrimStart(' ')).ToArray();

            //Immagini disponibili
            att = element.Attribute("ImageRange");
            if (att != null)
            {
                var images = att.Value.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.TrimStart(' ')).ToArray();
                var values = new List<string>();

                // The IsMine flag comes from the first non-null of the parent generator, the
                // parent sub-generator and the parent object, and is false when all are null.
                bool isMy = false;
                if (parameter.ParentGenerator != null)
                    isMy = parameter.ParentGenerator.IsMine;
                else if (parameter.ParentSubGenerator != null)
                    isMy = parameter.ParentSubGenerator.IsMine;
                else if (parameter.ParentObject != null)
                    isMy = parameter.ParentObject.IsMine;

                foreach (var img in images)
                {
                    string path;
                    // T picks the image directory and the name is appended straight to it; a T
                    // other than Material, ElementType or Plugin throws NotImplementedException.
                    if (typeof(T) == typeof(Material))
                         path = TemplatesManager.GetMaterialImageDirectoryPath(isMy) + img;
                    else if (typeof(T) == typeof(ElementType))
                        path = TemplatesManager.GetElementTypeImageDirectoryPath(isMy) + img;
                    else if (typeof(T) == typeof(Plugin))
                         path = TemplatesManager.GetPluginImageDirectoryPath(isMy) + img;
                    else
                        throw new NotImplementedException();

                    values.Add(path);
                }
                parameter.AvailableImages = values.ToArray();
            }

            //Tooltips immagini disponibili
            att = element.Attribute("ImageToolTipsRange");
            if (att != null)
                parameter.AvailableImageToolTips = att.Value.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.TrimStart(' ')).ToArray();
        }

        public static EnumTemplateParameter<T> DeserializeFromTemplate(XElement element, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
        {
            if (!DeserializeFromTemplate(element, parentObject, parentGenOrSubGen, out var name, out var key, out EnumTemplateParameter<T> existingParameter))
                return null;

            EnumTemplateParameter<T> parameter = null;
            if (existingParameter != null)
                parameter = existingParameter;
            else
                parameter = new EnumTemplateParameter<T>(name, key, parentObject, parentGenOrSubGen);

            parameter.StartDeserializing();
            // Base fields are read before the enum fields, inside the deserializing bracket, so
            // setting Value here raises no parameter-changed event and runs no on-change function.
            DeserializeCommon(element, parameter);
            deserializeCommon(element, parameter);
            parameter.EndDeserializing();
            return parameter;
        }

        public static void DeserializeFromProject(XElement element, EnumTemplateParameter<T> parameter)
        {
            // Project loading fills the given parameter in the same order but without the
            // StartDeserializing/EndDeserializing bracket.
            DeserializeCommon(element, parameter);
            deserializeCommon(element, parameter);
        }
    }
}
