// Stands in for netDxf 3.x entities (netDxf.Entities): the kinds the DXF importer reads or counts.
// Coordinates are in world coordinates, except the vertexes of Polyline2D (object coordinates,
// with Normal and Elevation).
using System.Collections.Generic;
using netDxf.Tables;

namespace netDxf.Entities
{
    public abstract class EntityObject
    {
        public Layer Layer { get; set; }
        public Vector3 Normal { get; set; } = Vector3.UnitZ;
    }

    public class Point : EntityObject
    {
        public Vector3 Position { get; set; }
    }

    public class Line : EntityObject
    {
        public Vector3 StartPoint { get; set; }
        public Vector3 EndPoint { get; set; }
    }

    public class Polyline2DVertex
    {
        public Polyline2DVertex(Vector2 position, double bulge) { Position = position; Bulge = bulge; }
        public Vector2 Position { get; set; }
        public double Bulge { get; set; }
    }

    public class Polyline2D : EntityObject
    {
        public List<Polyline2DVertex> Vertexes { get; } = new List<Polyline2DVertex>();
        public double Elevation { get; set; }
        public bool IsClosed { get; set; }
    }

    public class Polyline3D : EntityObject
    {
        public List<Vector3> Vertexes { get; } = new List<Vector3>();
        public bool IsClosed { get; set; }
    }

    public class Circle : EntityObject
    {
        public Vector3 Center { get; set; }
        public double Radius { get; set; }
    }

    public class Arc : EntityObject
    {
        public Vector3 Center { get; set; }
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
    }

    public class Spline : EntityObject
    {
        public short Degree { get; set; }
        public Vector3[] ControlPoints { get; set; }
        public double[] Weights { get; set; }
        public double[] Knots { get; set; }
    }

    public class Face3D : EntityObject
    {
        public Vector3 FirstVertex { get; set; }
        public Vector3 SecondVertex { get; set; }
        public Vector3 ThirdVertex { get; set; }
        public Vector3 FourthVertex { get; set; }
    }

    public class Text : EntityObject { }
    public class Solid : EntityObject { }
    public class Shape : EntityObject { }
    public class Ray : EntityObject { }
    public class Dimension : EntityObject { }

    /// <summary>Any other entity kind; counted in All only.</summary>
    internal sealed class OtherEntity : EntityObject { }
}
