using System.ComponentModel;
using System.Text.Json.Serialization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Represents a three-dimensional regular prism in 3D space.
    /// A regular prism has all its basal sides of equal length and all its basal interior angles equal.
    /// The prism is defined by its local placement, circumradius, number of sides, and height.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [TypeConverter(typeof(StructJsonTypeConverter<CcRegularPrism>))]
#if NET5_0_OR_GREATER
    [JsonConverter(typeof(StructJsonConverter<CcRegularPrism>))]
#endif
    public struct CcRegularPrism
    {
        internal CcLocalPlacement _placement;
        internal double _circumradius;
        internal int _numSides;
        internal double _height;

        /// <summary>
        /// Initializes a new instance of the <see cref="CcRegularPrism"/> struct.
        /// </summary>
        /// <param name="circumradius">Circumradius of the Regular Prism.</param>
        /// <param name="numSides">Number of basal sides of the Regular Prism.</param>
        /// <param name="height">Height of the Regular Prism.</param>
        public CcRegularPrism(double circumradius, int numSides, double height)
        {
            _placement = CcLocalPlacement.World;
            _circumradius = circumradius;
            _numSides = numSides;
            _height = height;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcRegularPrism"/> struct.
        /// </summary>
        /// <param name="polygon">The bottom polygon of the <see cref="CcRegularPrism"/>.</param>
        /// <param name="height">Height of the Regular Prism.</param>
        public CcRegularPrism(CcRegularPolygon polygon, double height)
        {
            _placement = polygon._plane;
            _circumradius = polygon._circumradius;
            _numSides = polygon._numSides;
            _height = height;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcRegularPrism"/> struct.
        /// </summary>
        /// <param name="placement">Placement of the Regular Prism.</param>
        /// <param name="circumradius">Circumradius of the Regular Prism.</param>
        /// <param name="numSides">Number of basal sides of the Regular Prism.</param>
        /// <param name="height">Height of the Regular Prism.</param>
        public CcRegularPrism(CcLocalPlacement placement, double circumradius, int numSides, double height)
        {
            _placement = placement;
            _circumradius = circumradius;
            _numSides = numSides;
            _height = height;
        }
    }
}
