using System.Xml;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Data.Profiles
{
    /// <summary>
    /// Cloning and writing of profiles, shared by every profile kind.
    /// </summary>
    public abstract partial class Profile
    {
        /// <summary>
        /// Profiles hold no links to other entities, so every clone type gives the same copy.
        /// </summary>
        public virtual Profile CreateClone(CloneTypes cloneType)
        {
            return (Profile)MemberwiseClone();
        }

        /// <summary>
        /// Writes the profile under the SerializeName of its runtime type.
        /// </summary>
        public virtual void Serialize(XmlWriter writer)
        {
            var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attribute.Name);
            writer.WriteAttributeString(nameof(Id), Id.ToString());
            writer.WriteAttributeString(nameof(Name), Name);
            writer.WriteAttributeString(nameof(ResultingType), ResultingType.ToString());
            writer.WriteEndElement();
        }
    }
}
