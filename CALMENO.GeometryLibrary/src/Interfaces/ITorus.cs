/*
 * Internal contract exposing a torus's minor, major and outer radii.
 */
using Rhino.Geometry;

// ReSharper disable once CheckNamespace

namespace CALMENO.GeometryLibrary.Interfaces
{
    internal interface ITorus
    {
        double MinorRadius { get; }
        double MajorRadius { get; }

        double OuterRadius { get; }
    }
}
