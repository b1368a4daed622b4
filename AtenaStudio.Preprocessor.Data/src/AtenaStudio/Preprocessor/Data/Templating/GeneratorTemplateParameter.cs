/*
 * Stores a generator name as a template parameter value, next to a sub-name given when the
 * parameter is built. SetValue accepts only strings and puts them into GeneratorName, which is
 * also what GetValue and GetValueToInp return. Serialization writes both names as attributes of a
 * GeneratorParameter element. Template and project loading both read them back through the same
 * private reader. The constructor without a sub-name is private and is used by template loading
 * when the base reader supplies no instance.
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
    [SerializeName("GeneratorParameter")]
    public sealed class GeneratorTemplateParameter<T> : TemplateParameter<T> where T : IProjectEntity, ITemplated<T>
    {
        #region Constructor

        /// <summary>
        /// Leaves both names null; it can be called only from inside this class.
        /// </summary>
        GeneratorTemplateParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen) :
            base(name, key, parentObject, parentGenOrSubGen)
        {
            this.GeneratorSubName = null;
            this.GeneratorName = null;
        }

        public GeneratorTemplateParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen, string generatorSubName) :
            base(name, key, parentObject, parentGenOrSubGen)
        {
            this.GeneratorSubName = generatorSubName;
            this.GeneratorName = null;
        }

        /// <summary>
        /// The base gets the given parent generator.
        /// </summary>
        public GeneratorTemplateParameter(GeneratorTemplateParameter<T> parameter, string newName, T newParentObject,
            TemplateGenerator<T> newParentGenOrSubGen) : 
            base(parameter, newName, newParentObject, newParentGenOrSubGen)
        {
            // Both names are copied, so a clone reports the same generator as its source.
            this.GeneratorSubName = parameter.GeneratorSubName;
            this.GeneratorName = parameter.GeneratorName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set by the public constructor or from XML; GetValue does not return it.
        /// </summary>
        public string GeneratorSubName { get; set; }

        public string GeneratorName { get; set; }

        #endregion

        #region Methods

        public override TemplateParameter<T> Clone(string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
        {
            return new GeneratorTemplateParameter<T>(this, newName, newParentObject, newParentGenOrSubGen);
        }

        /// <summary>
        /// Null and non-string values are ignored, and the previous name is kept.
        /// </summary>
        public override void SetValue(object value)
        {
            if (value != null && (value is string))
            {
                this.GeneratorName = value as string;
            }   
        }

        public override object GetValue()
        {
            return this.GeneratorName;
        }

        public override string GetValueToInp()
        {
            return this.GeneratorName;
        }

        #region Serialization and deserialization

        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attribute.Name);

            base.Serialize(writer);
            // GeneratorName is written under the attribute name SubGenerator, and
            // deserializeCommon reads that same attribute back into GeneratorName.
            writer.WriteAttributeString("SubGenerator", this.GeneratorName);
            writer.WriteAttributeString("GeneratorSubName", this.GeneratorSubName);

            writer.WriteEndElement();
        }

        public static GeneratorTemplateParameter<T> DeserializeFromTemplate(XElement element, T parentObject,
            TemplateGenerator<T> parentGenOrSubGen)
        {
            // A false result from the base reader returns null. An instance supplied through m is
            // filled instead of a new one.
            if (!DeserializeFromTemplate(element, parentObject, parentGenOrSubGen, out string name, out string key,
                out GeneratorTemplateParameter<T> m))
            {
                return null;
            }

            GeneratorTemplateParameter<T> parameter = null;
            if (m != null)
            {
                parameter = m;
            }
            else
            {
                parameter = new GeneratorTemplateParameter<T>(name, key, parentObject, parentGenOrSubGen);
            }

            parameter.StartDeserializing();

            DeserializeCommon(element, parameter);
            deserializeCommon(element, parameter);

            parameter.EndDeserializing();

            return parameter;
        }

        public static void DeserializeFromProject(XElement element, GeneratorTemplateParameter<T> parameter)
        {
            DeserializeCommon(element, parameter);
            deserializeCommon(element, parameter);
        }

        private static void deserializeCommon(XElement element, GeneratorTemplateParameter<T> parameter)
        {
            // Each attribute is optional; a missing one leaves that name unchanged.
            XAttribute attribute = element.Attribute("GeneratorSubName");
            if (attribute != null)
            {
                parameter.GeneratorSubName = attribute.Value;
            }

            attribute = element.Attribute("SubGenerator");
            if (attribute != null)
            {
                parameter.GeneratorName = attribute.Value;
            }
        }

        #endregion

        #endregion
    }
}
