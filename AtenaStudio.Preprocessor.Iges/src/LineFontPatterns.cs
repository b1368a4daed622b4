/*
 * Names line font codes; Default, zero, is what Entity.LineFontPattern holds until set.
 */
namespace AtenaStudio.Preprocessor.Iges
{
    public enum LineFontPatterns
    {
        Default = 0,
        Solid = 1,
        Dashed = 2,
        Phantom = 3,
        Centerline = 4,
        Dotted = 5
    }
}
