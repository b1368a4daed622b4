/*
 * Holds a free-text comment as a template parameter value, with grid rows kept as GridTemplateCell
 * entries. GetValue, SetValue and GetValueToInp all go through the Comment property. That property
 * turns escaped \n and \r sequences into real line breaks before it raises a change notification.
 * Template loading goes through DeserializeFromTemplate, which reuses or builds an instance and
 * fills it between StartDeserializing and EndDeserializing: shared fields first, then the Comment
 * attribute. Project loading runs the same two readers on an existing instance.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    [SerializeName("CommentParameter")]
    public sealed class CommentTemplateParameter<T> : TemplateParameter<T> where T : IProjectEntity, ITemplated<T>
    {
        #region Attributes

        /// <summary>
        /// Never null: both constructors store a string, and the setter dereferences the incoming
        /// value before storing it.
        /// </summary>
        private string comment;

        #endregion

        #region Constructor

        public CommentTemplateParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen) : 
            base(name, key, parentObject, parentGenOrSubGen)
        {
            this.comment = string.Empty;
        }

        public CommentTemplateParameter(CommentTemplateParameter<T> parameter, string newName, T newParentObject,
            TemplateGenerator<T> newParentGenOrSubGen) :
            base(parameter, newName, newParentObject, newParentGenOrSubGen)
        {
            this.comment = parameter.Comment;
        }

        #endregion

        #region Properties

        public string Comment
        {
            get => this.comment;
            set
            {
                // The comparison uses the raw incoming text, before its escape sequences are
                // expanded.
                if (this.comment != value)
                {
                    // Expands the two-character sequences backslash-n and backslash-r. For
                    // example, an attribute holding a, backslash, n, b is stored as a, line feed,
                    // b.
                    this.comment = value.Replace("\\n", "\n");
                    this.comment = this.comment.Replace("\\r", "\r");
                    RaisePropertyChanged(nameof(Comment), true);
                }
            }
        }

        #endregion

        #region Methods

        public override TemplateParameter<T> Clone(string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
        {
            return new CommentTemplateParameter<T>(this, newName, newParentObject, newParentGenOrSubGen);
        }

        #region GetValue and SetValue

        public override object GetValue()
        {
            return Comment;
        }

        public override void SetValue(object value)
        {
            // Any object is accepted and stored as its ToString text.
            Comment = value.ToString();
        }

        public override string GetValueToInp()
        {
            return Comment;
        }

        /// <summary>
        /// Writes into an existing row cell; when CanSetValue rejects the index, nothing changes.
        /// </summary>
        public override void SetValue(object value, int index, bool isBaseValue = true)
        {
            if (!CanSetValue(index))
            {
                return;
            }
            // The cell stores the text, notifies, and calls back into this parameter's change
            // hooks for that row.
            GridValues[index].SetValue(value.ToString());
        }

        public override void InsertValue(object value, int index)
        {
            if (!CanInsertValue(index))
            {
                return;
            }
            // The list is created lazily, so the first insert works on a parameter that has no
            // grid rows yet.
            if (GridValues == null)
            {
                GridValues = new System.Collections.Generic.List<GridTemplateCell<T>>();
            }
            // OnParameterChanged receives the inserted value's text as its first argument, or an
            // empty string for null.
            string oldValue = string.Empty;
            if (value != null)
            {
                oldValue = value.ToString();
            }

            // Inserting shifts every later cell down one row, because a cell's RowIndex is its
            // position in this list.
            GridTemplateCell<T> gridValue = new GridTemplateCell<T>(this, value);
            GridValues.Insert(index, gridValue);
            OnParameterChanged(oldValue, null);
            RaisePropertyChanged(() => GridValues);
        }

        #endregion

        #region Serialization and deserialization

        public override void Serialize(XmlWriter writer)
        {
            // The element name comes from the SerializeName attribute on the runtime type, here
            // CommentParameter.
            SerializeNameAttribute attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attribute.Name);

            base.Serialize(writer);

            writer.WriteEndElement();
        }

        public static CommentTemplateParameter<T> DeserializeFromTemplate(XElement element, T parentObject,
            TemplateGenerator<T> parentGenOrSubGen)
        {
            // A false result from the base reader returns null. Otherwise m, when set, is filled
            // instead of a new instance built from name and key.
            if (!DeserializeFromTemplate(element, parentObject, parentGenOrSubGen, out string name, out string key,
                out CommentTemplateParameter<T> m))
            {
                return null;
            }

            CommentTemplateParameter<T> parameter = null;
            if (m != null)
            {
                parameter = m;
            }
            else
            {
                parameter = new CommentTemplateParameter<T>(name, key, parentObject, parentGenOrSubGen);
            }

            parameter.StartDeserializing();

            // Shared parameter fields are read first, then the Comment attribute.
            DeserializeCommon(element, parameter);
            deserializeCommon(element, parameter);

            parameter.EndDeserializing();

            return parameter;
        }

        public static void DeserializeFromProject(XElement element, CommentTemplateParameter<T> parameter)
        {
            DeserializeCommon(element, parameter);
            deserializeCommon(element, parameter);
        }

        private static void deserializeCommon(XElement element, CommentTemplateParameter<T> parameter)
        {
            // A missing Comment attribute leaves the current comment untouched. A present one goes
            // through the setter, so its escape sequences are expanded.
            XAttribute attribute = element.Attribute("Comment");
            if (attribute != null)
            {
                parameter.Comment = attribute.Value;
            }
        }

        #endregion

        #endregion
    }
}
