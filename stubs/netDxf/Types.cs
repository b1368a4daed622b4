// Stands in for netDxf 3.x: vectors, colours, layers, version and the document's collections.
using System;
using System.Collections;
using System.Collections.Generic;
using netDxf.Entities;
using netDxf.Tables;

namespace netDxf
{
    public struct Vector2
    {
        public Vector2(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Vector3
    {
        public Vector3(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public static Vector3 UnitZ => new Vector3(0, 0, 1);
    }

    /// <summary>AutoCAD colour index (ACI) or true colour, given as RGB.</summary>
    public class AciColor
    {
        public AciColor(short index)
        {
            Index = index;
            double[] rgb = FromIndex(Math.Abs(index));
            R = (byte)Math.Round(rgb[0]); G = (byte)Math.Round(rgb[1]); B = (byte)Math.Round(rgb[2]);
        }
        public AciColor(byte r, byte g, byte b) { R = r; G = g; B = b; }
        public short Index { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        // Indices 1-9 are named colours; 10-249 run in hues of 15 degrees, each with five shades,
        // odd indices at half saturation; 250-255 are greys.
        private static double[] FromIndex(int index)
        {
            switch (index)
            {
                case 1: return new double[] { 255, 0, 0 };
                case 2: return new double[] { 255, 255, 0 };
                case 3: return new double[] { 0, 255, 0 };
                case 4: return new double[] { 0, 255, 255 };
                case 5: return new double[] { 0, 0, 255 };
                case 6: return new double[] { 255, 0, 255 };
                case 8: return new double[] { 128, 128, 128 };
                case 9: return new double[] { 192, 192, 192 };
            }
            if (index >= 250 && index <= 255)
            {
                double g = new double[] { 51, 80, 105, 130, 190, 255 }[index - 250];
                return new double[] { g, g, g };
            }
            if (index < 10 || index > 255)
            {
                return new double[] { 255, 255, 255 };
            }
            double hue = (index / 10 - 1) * 15.0;
            double v = new double[] { 255, 165, 127, 76, 38 }[(index % 10) / 2];
            double s = index % 2 == 0 ? 1.0 : 0.5;
            double c = v * s, x = c * (1 - Math.Abs(hue / 60 % 2 - 1)), m = v - c;
            double r, gr, b;
            if (hue < 60) { r = c; gr = x; b = 0; }
            else if (hue < 120) { r = x; gr = c; b = 0; }
            else if (hue < 180) { r = 0; gr = c; b = x; }
            else if (hue < 240) { r = 0; gr = x; b = c; }
            else if (hue < 300) { r = x; gr = 0; b = c; }
            else { r = c; gr = 0; b = x; }
            return new double[] { r + m, gr + m, b + m };
        }
    }

    public sealed partial class DxfDocument
    {
        private readonly Dictionary<string, Layer> _layers = new Dictionary<string, Layer>(StringComparer.OrdinalIgnoreCase);
        private readonly Collections.Layers _layerOrder = new Collections.Layers();

        public DxfDocument()
        {
            Entities = new DrawingEntities();
            GetLayer("0");
        }

        public Collections.Layers Layers => _layerOrder;

        public DrawingEntities Entities { get; }

        internal Layer GetLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) name = "0";
            if (!_layers.TryGetValue(name, out Layer layer))
            {
                layer = new Layer(name);
                _layers.Add(name, layer);
                _layerOrder.Add(layer);
            }
            return layer;
        }
    }

    /// <summary>The model-space entities of a document, by kind.</summary>
    public sealed class DrawingEntities
    {
        internal readonly List<EntityObject> all = new List<EntityObject>();
        public IEnumerable<EntityObject> All => all;
        public IEnumerable<Point> Points => Of<Point>();
        public IEnumerable<Line> Lines => Of<Line>();
        public IEnumerable<Polyline2D> Polylines2D => Of<Polyline2D>();
        public IEnumerable<Polyline3D> Polylines3D => Of<Polyline3D>();
        public IEnumerable<Circle> Circles => Of<Circle>();
        public IEnumerable<Arc> Arcs => Of<Arc>();
        public IEnumerable<Spline> Splines => Of<Spline>();
        public IEnumerable<Face3D> Faces3D => Of<Face3D>();
        public IEnumerable<Text> Texts => Of<Text>();
        public IEnumerable<Solid> Solids => Of<Solid>();
        public IEnumerable<Shape> Shapes => Of<Shape>();
        public IEnumerable<Ray> Rays => Of<Ray>();
        public IEnumerable<Dimension> Dimensions => Of<Dimension>();

        private IEnumerable<T> Of<T>() where T : EntityObject
        {
            foreach (EntityObject e in all)
            {
                if (e is T t) yield return t;
            }
        }
    }
}

namespace netDxf.Header
{
    public enum DxfVersion
    {
        Unknown = 0,
        AutoCad12,
        AutoCad2000,
        AutoCad2004,
        AutoCad2007,
        AutoCad2010,
        AutoCad2013,
        AutoCad2018
    }
}

namespace netDxf.Tables
{
    public class Layer
    {
        public Layer(string name) { Name = name; Color = new AciColor(7); IsVisible = true; }
        public string Name { get; set; }
        public AciColor Color { get; set; }
        public bool IsVisible { get; set; }
        public bool IsLocked { get; set; }
        public bool IsFrozen { get; set; }
    }
}

namespace netDxf.Collections
{
    /// <summary>The layer table of a document, in file order.</summary>
    public sealed class Layers : IEnumerable<Layer>
    {
        private readonly List<Layer> _items = new List<Layer>();
        internal void Add(Layer layer) => _items.Add(layer);
        public int Count => _items.Count;
        public IEnumerator<Layer> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }
}
