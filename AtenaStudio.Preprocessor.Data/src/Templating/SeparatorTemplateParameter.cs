/*
 * Defines a template parameter that carries only the state held by its base class. Cloning goes
 * through the copy constructor, which passes everything to the base. Saving writes one element
 * with just the base attributes. Loading from a template either reuses the parameter found by the
 * base lookup or builds a new one, then applies the shared attributes between StartDeserializing
 * and EndDeserializing. Each value accessor overridden here throws NotImplementedException.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using System;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    /// <summary>
    /// Template field used only as a visual divider; it holds no value and stores only the common
    /// attributes.
    /// </summary>
    [SerializeName("SeparatorParameter")]
    public sealed class SeparatorTemplateParameter<T> : TemplateParameter<T>
        where T : IProjectEntity, ITemplated<T>
    {
        #region Constructors

        public SeparatorTemplateParameter(string name, string key, T parentObject,
                                          TemplateGenerator<T> parentGenOrSubGen)
            : base(name, key, parentObject, parentGenOrSubGen) { }

        /// <summary>
        /// The class has no fields of its own, so the base copy is the whole copy.
        /// </summary>
        public SeparatorTemplateParameter(SeparatorTemplateParameter<T> parameter, string newName, T newParentObject,
                                          TemplateGenerator<T> newParentGenOrSubGen)
            : base(parameter, newName, newParentObject, newParentGenOrSubGen) { }

        #endregion

        #region Methods

        /// <summary>
        /// The clone takes the new name, parent object and generator, so it can be attached
        /// elsewhere without sharing this instance.
        /// </summary>
        public override TemplateParameter<T> Clone(string newName, T newParentObject,
                                                          TemplateGenerator<T> newParentGenOrSubGen)
        {
            return new SeparatorTemplateParameter<T>(this, newName, newParentObject, newParentGenOrSubGen);
        }

        /// <summary>
        /// A separator has no value, so the value accessors are not meant to be called on it.
        /// </summary>
        public override object GetValue()
        {
            throw new NotImplementedException();
        }

        public override void SetValue(object value)
        {
            throw new NotImplementedException();
        }

        public override string GetValueToInp()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Row-indexed writes and inserts throw as well, so a separator cannot hold per-row values.
        /// </summary>
        public override void SetValue(object value, int index, bool isBaseValue = true)
        {
            throw new NotImplementedException();
        }

        public override void InsertValue(object value, int index)
        {
            throw new NotImplementedException();
        }

        #region Serialization

        /// <summary>
        /// The element name comes from the class's SerializeName attribute. Only base.Serialize
        /// adds content, so the element has no attributes or children of its own.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute sna = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
            writer.WriteStartElement(sna.Name);
            base.Serialize(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Empty, because a separator has no attributes of its own; it keeps the same shape as the
        /// other parameter types.
        /// </summary>
        private static void deserializeCommon(XElement element, SeparatorTemplateParameter<T> parameter) {}

        public static SeparatorTemplateParameter<T> DeserializeFromTemplate(XElement element, T parentObject,
                                                                            TemplateGenerator<T> parentGenOrSubGen)
        {
            string name, key;
            SeparatorTemplateParameter<T> param;

            // A false result rejects the element and null is returned. A non-null param is an
            // existing parameter, which is filled in place of a new one.
            if (!DeserializeFromTemplate(element, parentObject, parentGenOrSubGen, out name, out key, out param))
                return null;

            SeparatorTemplateParameter<T> returnParam = null;
            if (param != null)
                returnParam = param;
            else
                returnParam = new SeparatorTemplateParameter<T>(name, key, parentObject, parentGenOrSubGen);

            // Loading follows the same sequence as the other parameter types so the shared
            // DeserializeCommon runs in deserializing mode.
            returnParam.StartDeserializing();

            // The shared attributes are read first and the class-specific step second, the same
            // order as the other parameter types.
            DeserializeCommon(element, returnParam);
            deserializeCommon(element, returnParam);

            returnParam.EndDeserializing();

            return returnParam;
        }

        /// <summary>
        /// Unlike the template path, this applies the attributes to an already built parameter
        /// without calling StartDeserializing or EndDeserializing.
        /// </summary>
        public static void DeserializeFromProject(XElement element, SeparatorTemplateParameter<T> parameter)
        {
            DeserializeCommon(element, parameter);
            deserializeCommon(element, parameter);
        }

        #endregion // Serialization

        #endregion // Methods
    }
}
