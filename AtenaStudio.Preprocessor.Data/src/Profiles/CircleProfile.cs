/*
 * A circle profile and its project loader. The loader needs four attributes. It builds the profile
 * through ProfileCreateCommand.CreateCircleProfile. It then uses the inherited DeserializeFrom to
 * apply the remaining stored state to the new object.
 */
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.Profiles
{
    [SerializeName("CircleProfile")]
    [ClassDisplayString("Circle profile")]
    public class CircleProfile : ParametrizedProfile
    {
        #region Constructors
        public CircleProfile(CcCircleProfile profileDef, CcProfileResultingType resultingType, string name = null, CommandStamp stamp = null) : base(profileDef, resultingType, name)
        {
        }
        #endregion

        /// <summary>
        /// Reads back what Profile.Serialize writes: id, name, resulting type, radius, origin and
        /// angle. A missing value is reported and the profile is skipped.
        /// </summary>
        public static CircleProfile DeserializeFromProject(XElement element)
        {
            // The || chain stops at the first attribute that cannot be loaded. The origin is read
            // as an array with the count argument 2, and its first two entries become x and y
            // below.
            if (!element.TryLoadAttribProperty(nameof(ResultingType), out CcProfileResultingType resultingType, true)
                || !element.TryLoadAttribProperty("Radius", out double radius, true)
                || !element.TryLoadArrayAttribProperty("Origin", out double[] origin, true, 2)
                || !element.TryLoadAttribProperty("Angle", out double angle, true))
            {
                return null;
            }
            // The Name attribute is optional, and null is passed when it is absent. The cast
            // relies on the command returning a CircleProfile.
            var profile = (CircleProfile)ProfileCreateCommand.CreateCircleProfile(element.Attribute(nameof(Name))?.Value,
                resultingType, radius, origin[0], origin[1], angle);
            // This runs after construction, so stored state such as the id lands on the finished
            // profile.
            profile.DeserializeFrom(element);
            return profile;
        }
    }
}
