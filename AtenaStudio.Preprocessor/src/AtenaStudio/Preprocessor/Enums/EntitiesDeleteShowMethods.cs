/*
 * Options for which geometry is shown while entities are deleted.
 */
namespace AtenaStudio.Preprocessor.Enums
{
    public enum EntitiesDeleteShowMethods
    {
        OriginalView      = 0, 
        OnlySelected      = 1,
        RemainingGeometry = 2,
        GeometryToDelete  = 3,
    }
}
