/*
 * Error codes for spline operations: zero means success and every failure is negative, so a caller
 * can test for a value below zero.
 */
namespace CALMENO.GeometryLibrary.TinySpline
{
    public enum TsError
    {
        Success = 0,
        Malloc = -1,
        DimensionZero = -2,
        DegGENCtrlp = -3,
        UUndefined = -4,
        KnotMultiplicity = -5,
        KnotDecreasing = -6,
        UnexpectedKnotsCount = -7,
        Underivable = -8
    }
}
