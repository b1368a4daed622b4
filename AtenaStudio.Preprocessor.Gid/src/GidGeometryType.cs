/*
 * Integer codes for geometry entity kinds. The explicit values let a code read from input be cast
 * straight to a member, and an unlisted code such as 7 casts to an unnamed value.
 */
namespace AtenaStudio.Preprocessor.Gid
{
    public enum GidGeometryType
    {
        None = 0,
        Point = 1,
        StraightLine = 2,
        Arc = 3,
        Polyline = 4,
        PlanarSurface = 5,
        CoonsSurface = 6,
        ContactSurface = 8,
        Volume = 9,
        NURBSCurve = 11,
        ContactVolume = 12,
        NURBSSurface = 14
    }
}
