/*
 * Steps of a rotation, in order: selecting geometry, then locating three points one after another.
 */
namespace AtenaStudio.Preprocessor.Enums
{
    /// <summary>
    /// Phases of entities rotation.
    /// </summary>
    public enum EntitiesRotatePhases
    {
        None                       = 0,
        SelectingGeometry          = 1,
        LocatingFirstPoint         = 2,
        LocatingSecondPoint        = 3,
        LocatingThirdPoint         = 4,   
    }
}
