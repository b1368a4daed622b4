/*
 * A rectangle profile that adds no behaviour to the parametrized profile base. It only binds the
 * type to its serialized name and display string.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Commands;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.Profiles
{
    [SerializeName("RectangleProfile")]
    [ClassDisplayString("Rectangle profile")]
    public class RectangleProfile : ParametrizedProfile
    {
        #region Constructors
        /// <summary>
        /// Only the definition, resulting type and name reach the parametrized base. The hollow
        /// rectangle also builds through this constructor.
        /// </summary>
        public RectangleProfile(CcRectangleProfile profileDef, CcProfileResultingType resultingType, string name = null, CommandStamp stamp = null) : base(profileDef, resultingType, name)
        {
        }
        #endregion
    }
}
