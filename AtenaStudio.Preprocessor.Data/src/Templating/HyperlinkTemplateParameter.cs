/*
 * Defines a template parameter that holds a comment with an attached link, and uses the comment
 * text as both its value and its solver input. Template loading either reuses the clone that the
 * base lookup returns or creates a new instance. It then applies the common attributes and then
 * the Comment and Link attributes, all inside deserialization mode. Project loading runs the same
 * two attribute passes on an existing instance. Every assignment through Comment, including
 * SetValue and XML loading, converts escaped line breaks.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    [SerializeName("HyperlinkParameter")]
    public sealed class HyperlinkTemplateParameter<T> : TemplateParameter<T> where T : IProjectEntity, ITemplated<T>
    {
        #region Fields
        /// <summary>
        /// Backing text for GetValue, GetValueToInp and SetValue; it holds the converted text, not
        /// the escaped original.
        /// </summary>
        private string _comment;
        private string _link;
        #endregion
        #region Constructors
        public HyperlinkTemplateParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen) : base(name, key, parentObject, parentGenOrSubGen)
        {
            // Both fields start empty rather than null.
            _comment = string.Empty;
            _link = string.Empty;
        }

        public HyperlinkTemplateParameter(HyperlinkTemplateParameter<T> parameter, string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen) : base(parameter, newName, newParentObject, newParentGenOrSubGen)
        {
            // Assigns the fields directly, so the source's already converted comment is copied
            // without another conversion and without change notifications.
            _comment = parameter.Comment;
            _link = parameter.Link;
        }
        #endregion
        #region Properties
        public string Comment
        {
            get => _comment;
            set
            {
                // The check compares the stored converted text with the raw incoming value, so
                // setting escaped text a second time still counts as a change and raises a
                // notification again.
                if (_comment != value)
                {
                    // Literal backslash-n and backslash-r sequences from XML attributes become
                    // real line breaks; e.g. "a\nb" as typed becomes two lines. Throws on a null
                    // value that differs from the current one.
                    _comment = value.Replace(@"\n", "\n");
                    _comment = _comment.Replace(@"\r", "\r");
                    RaisePropertyChanged(nameof(Comment));
                }
            }
        }

        public string Link
        {
            get => _link;
            set
            {
                // Unlike Comment, the link is stored exactly as given with no escape conversion.
                if (_link != value)
                {
                    _link = value;
                    RaisePropertyChanged(nameof(Link));
                }
            }
        }
        #endregion
        #region Methods
        public override TemplateParameter<T> Clone(string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
        {
            return new HyperlinkTemplateParameter<T>(this, newName, newParentObject, newParentGenOrSubGen);
        }

        public override object GetValue()
        {
            return Comment;
        }

        public override void SetValue(object value)
        {
            Comment = value.ToString();
        }

        public override string GetValueToInp()
        {
            // The comment text itself becomes the solver input.
            return Comment;
        }

        public override void SetValue(object value, int index, bool isBaseValue = true)
        {
            // A rejected index leaves the grid unchanged and raises no notification.
            if (!CanSetValue(index))
            {
                return;
            }
            // Grid cell values are stored as their string form.
            GridValues[index].SetValue(value.ToString());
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
            // A null value gives an empty string for the change notification, but the cell itself
            // still receives the raw value.
            var stringValue = string.Empty;
            if (value != null)
            {
                stringValue = value.ToString();
            }
            // The list is created lazily on first insert.
            GridTemplateCell<T> newCell = new GridTemplateCell<T>(this, value);

            GridValues.Insert(index, newCell);
            // The parameter change carries the string form first, then the GridValues property
            // change follows.
            OnParameterChanged(stringValue, null);
            RaisePropertyChanged(() => GridValues);
        }



        public override void Serialize(XmlWriter writer)
        {
            // The element name comes from the SerializeName attribute on the runtime type, and the
            // base writes its content inside that element.
            var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attribute.Name);

            base.Serialize(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Comment is set before Link; both are optional and keep their empty defaults when absent.
        /// </summary>
        private static void deserializeCommon(XElement element, HyperlinkTemplateParameter<T> parameter)
        {
            var attribute = element.Attribute("Comment");
            if (attribute != null)
            {
                parameter.Comment = attribute.Value;
            }
            attribute = element.Attribute("Link");
            if (attribute != null)
            {
                parameter.Link = attribute.Value;
            }
        }

        public static HyperlinkTemplateParameter<T> DeserializeFromTemplate(XElement element, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
        {
            if (!DeserializeFromTemplate(element, parentObject, parentGenOrSubGen, out var name, out var key, out HyperlinkTemplateParameter<T> clone))
            {
                return null;
            }

            HyperlinkTemplateParameter<T> parameter = null;

            if (clone != null)
            {
                parameter = clone;
            }
            else
            {
                parameter = new HyperlinkTemplateParameter<T>(name, key, parentObject, parentGenOrSubGen);
            }

            // Deserialization mode wraps both attribute passes, so the Comment and Link setters
            // run while it is active.
            parameter.StartDeserializing();

            DeserializeCommon(element, parameter);

            deserializeCommon(element, parameter);
            parameter.EndDeserializing();

            return parameter;
        }

        public static void DeserializeFromProject(XElement element, HyperlinkTemplateParameter<T> parameter)
        {
            // Unlike template loading, no deserialization mode is entered around these two passes.
            DeserializeCommon(element, parameter);
            deserializeCommon(element, parameter);
        }
        #endregion
    }
}
