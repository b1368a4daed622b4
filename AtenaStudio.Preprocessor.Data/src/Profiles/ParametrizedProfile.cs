using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;

namespace AtenaStudio.Preprocessor.Data.Profiles
{
    /// <summary>
    ///     Profile defined by parameters.
    /// </summary>
    [ClassDisplayString("Parametrized profile")]
    [SerializeName("ParametrizedProfile")]
    public abstract class ParametrizedProfile : Profile
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        protected ParametrizedProfile(CcProfile profileDef, CcProfileResultingType resultingType, string name)
            : base(profileDef, resultingType, name) { }
    }
}
