/*
 * Base for profiles placed on a plane: the plane defaults to world XY, and the second constructor
 * ties validity to the plane it is given.
 */
namespace CALMENO.GeometryLibrary;

public abstract class CcParametrizedProfile : CcProfile
{
    #region Properties and variables

    public CcPlane Position { get; set; } = CcPlane.WorldXY;

    #endregion

    protected CcParametrizedProfile(CcProfileResultingType resultingType, string name) : base(resultingType, name) { }

    protected CcParametrizedProfile(CcProfileResultingType resultingType, CcPlane position, string name) : base(resultingType, name)
    {
        Position = position;
        // An invalid position plane marks the whole profile invalid.
        IsValid = position.IsValid;
    }
}
