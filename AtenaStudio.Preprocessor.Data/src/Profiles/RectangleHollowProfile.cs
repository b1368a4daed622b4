/*
 * A sealed hollow rectangle profile that adds no members of its own. It passes its definition,
 * resulting type, name and stamp on to the rectangle profile.
 */
using AtenaStudio.Preprocessor.Attributes;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.Profiles
{
    [SerializeName("RectangleHollowProfile")]
    [ClassDisplayString("Rectangle hollow profile")]
    public sealed class RectangleHollowProfile : RectangleProfile
    {
        #region Constructors
        /// <summary>
        /// A CcRectangleHollowProfile is accepted here and passed on as the rectangle definition
        /// that the base constructor takes.
        /// </summary>
        public RectangleHollowProfile(CcRectangleHollowProfile profileDef, CcProfileResultingType resultingType, string name = null, Commands.CommandStamp stamp = null) : base(profileDef, resultingType, name, stamp)
        {
        }
        #endregion
    }
}
