/*
 * Describes the reinforcement kind of material. Its two flags read the "Type of reinforcement"
 * parameter to tell bars from tendons. CreateClone copies the material into another
 * ReinforcementMaterial through the copy constructor. Serialize wraps the base class output in an
 * XML element whose name comes from the SerializeName attribute.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using System.Xml;

namespace AtenaStudio.Preprocessor.Data.Materials
{
    [SerializeName("ReinforcementMaterial")]
    [ClassDisplayString("Reinforcement material")]
    public sealed class ReinforcementMaterial : Material
    {
        public ReinforcementMaterial(string name, bool isMine = false) : base(MaterialType.Reinforcement, name, isMine)
        {
        }

        public ReinforcementMaterial(ReinforcementMaterial reinforcement, CloneTypes cloneType)
            : base(reinforcement, cloneType)
        {
        }

        /// <summary>
        /// True only when the parameter exists, is an EnumTemplateParameter&lt;Material&gt;, and
        /// its value text in lower case is "bar". For example "Bar" gives true; a missing parameter
        /// or another parameter type gives false.
        /// </summary>
        public bool IsReinforcement
        {
            get
            {
                if (Parameters.ContainsKey("Type of reinforcement"))
                {
                    if (Parameters["Type of reinforcement"] is EnumTemplateParameter<Material> reinforcementTypeParameter &&
                        reinforcementTypeParameter.GetValue().ToString().ToLower() == "bar")
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Same test against "tendon", so at most one of the two flags is true, and both are false
        /// for any other value.
        /// </summary>
        public bool IsTendon
        {
            get
            {
                if (Parameters.ContainsKey("Type of reinforcement"))
                {
                    if (Parameters["Type of reinforcement"] is EnumTemplateParameter<Material> reinforcementTypeParameter &&
                        reinforcementTypeParameter.GetValue().ToString().ToLower() == "tendon")
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public override Material CreateClone(CloneTypes cloneType)
        {
            return new ReinforcementMaterial(this, cloneType);
        }

        /// <summary>
        /// The attribute is looked up on the runtime type, and the base class writes its content
        /// inside this element.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            var attr = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attr.Name);

            base.Serialize(writer);

            writer.WriteEndElement();
        }
    }
}
