/*
 * Two enums with the same five members, naming point, curve, surface, solid and highlight
 * categories.
 */
namespace CALMENO.GeometryLibrary
{
    public enum BODataTypes
    {
        Point,
        Curve,
        Surface,
        Solid,
        Highlight
    }

    public enum BOTypes
    {
        Point,
        Curve,
        Surface,
        Solid,
        Highlight
    }
}
