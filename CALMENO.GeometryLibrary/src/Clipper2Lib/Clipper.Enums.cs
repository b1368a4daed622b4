/*
 * Enumerations for the Clipper2 polygon clipping and offsetting library: the public ones pick the
 * boolean operation, the path role, offset joins and ends, and the fill rule, while the internal
 * ones track vertex and edge state during clipping.
 */
using System;

namespace Clipper2Lib
{
    public enum ClipType
    {
        NoClip,
        Intersection,
        Union,
        Difference,
        Xor
    }

    public enum PathType
    {
        Subject,
        Clip
    }

    public enum JoinType
    {
        Miter,
        Square,
        Bevel,
        Round
    }

    public enum EndType
    {
        Polygon,
        Joined,
        Butt,
        Square,
        Round
    }

    public enum FillRule
    {
        EvenOdd,
        NonZero,
        Positive,
        Negative
    }

    [Flags]
    public enum PointInPolygonResult
    {
        IsOn,
        IsInside,
        IsOutside
    }

    /// <summary>
    /// Bit flags, so one vertex can hold several states at once; for example OpenStart | LocalMin
    /// is 9.
    /// </summary>
    [Flags]
    enum VertexFlags
    {
        None = 0,
        OpenStart = 1,
        OpenEnd = 2,
        LocalMax = 4,
        LocalMin = 8
    }

    enum HorzPosition
    {
        Bottom,
        Middle,
        Top
    }

    enum JoinWith
    {
        None,
        Left,
        Right
    }

    enum PipResult
    {
        Inside,
        Outside,
        OnEdge
    }
}
