using System;
using System.Xml;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using CALMENO.GeometryLibrary;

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
        /// Writes the profile under the SerializeName of its runtime type, with the radius of a
        /// circle and the origin and angle (degrees) of its position, as "profile" scripts give them.
        /// </summary>
        public virtual void Serialize(XmlWriter writer)
        {
            var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attribute.Name);
            writer.WriteAttributeString(nameof(Id), Id.ToString());
            writer.WriteAttributeString(nameof(Name), Name);
            writer.WriteAttributeString(nameof(ResultingType), ResultingType.ToString());
            if (ProfileDef is CcCircleProfile circle)
            {
                writer.WriteAttributeString("Radius", circle.Radius.ToInvariantString());
            }
            var position = ProfileDef.Position;
            writer.WriteAttributeString("Origin", new double[] { position.OriginX, position.OriginY }.ToStringSeparatedByComma());
            writer.WriteAttributeString("Angle", (Math.Atan2(position.XAxis.Y, position.XAxis.X) * 180.0 / Math.PI).ToInvariantString());
            writer.WriteEndElement();
        }
    }
}
