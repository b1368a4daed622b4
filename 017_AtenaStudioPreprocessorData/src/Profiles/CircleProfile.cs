using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Commands;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.Profiles
{
    [SerializeName("CircleProfile")]
    [ClassDisplayString("Circle profile")]
    public class CircleProfile : ParametrizedProfile
    {
        #region Constructors
        /// <summary>
        /// The stamp argument is accepted but never forwarded to the base constructor.
        /// </summary>
        public CircleProfile(CcCircleProfile profileDef, CcProfileResultingType resultingType, string name = null, CommandStamp stamp = null) : base(profileDef, resultingType, name)
        {
        }
        #endregion
    }
}
