/*
 * Layout of a B-spline: opened, clamped, or split into Beziers; None is 0.
 */
namespace CALMENO.GeometryLibrary.TinySpline
{
    public enum BSplineType
    {
        None = 0,
        Opened = 1,
        Clamped = 2,
        Beziers = 3
    }
}
