// Stands in for Xbim Essentials 6 (Xbim.Common.Geometry): the vector and matrix values the IFC importer converts.
namespace Xbim.Common.Geometry
{
    public struct XbimVector3D
    {
        public XbimVector3D(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    /// <summary>Row-major 4x4 transform; the translation is in the fourth row (OffsetX/Y/Z).</summary>
    public struct XbimMatrix3D
    {
        public double M11 { get; set; }
        public double M12 { get; set; }
        public double M13 { get; set; }
        public double M14 { get; set; }
        public double M21 { get; set; }
        public double M22 { get; set; }
        public double M23 { get; set; }
        public double M24 { get; set; }
        public double M31 { get; set; }
        public double M32 { get; set; }
        public double M33 { get; set; }
        public double M34 { get; set; }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
        public double OffsetZ { get; set; }
        public double M44 { get; set; }
    }
}
