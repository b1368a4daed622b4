// Stands in for GShark (NURBS library): points, vectors, knot vectors, bounding box, enums and
// exception, with only the members the geometry library and the pre-processor call.
using System;
using System.Collections.Generic;

namespace GShark
{
    internal static class NamespaceHolder { }
}

namespace GShark.ExtensionMethods
{
    internal static class NamespaceHolder { }
}

namespace GShark.Interface
{
    internal static class NamespaceHolder { }
}

namespace GShark.Collections
{
    internal static class NamespaceHolder { }
}

namespace GShark.Operation
{
    internal static class NamespaceHolder { }
}

namespace GShark.Enumerations
{
    /// <summary>
    /// Direction of an iso-curve: UDirection holds u fixed, VDirection holds v fixed.
    /// </summary>
    public enum SurfaceDirection
    {
        UDirection,
        VDirection
    }
}

namespace GShark.Exceptions
{
    public class GSharkException : Exception
    {
        public GSharkException(string message) : base(message)
        {
        }
    }
}

namespace GShark.Core
{
    /// <summary>
    /// Full (clamped) knot vector: degree + control point count + 1 values.
    /// </summary>
    public class KnotVector : List<double>
    {
        public KnotVector()
        {
        }

        public KnotVector(int capacity) : base(capacity)
        {
        }

        public KnotVector(IEnumerable<double> knots) : base(knots)
        {
        }

        /// <summary>
        /// Index of the span [k_i, k_i+1) that holds t, for the given degree and control point count.
        /// </summary>
        internal int Span(int degree, int controlPointsCount, double t)
        {
            int n = controlPointsCount - 1;
            if (t >= this[n + 1])
            {
                return n;
            }
            if (t <= this[degree])
            {
                return degree;
            }
            int low = degree, high = n + 1;
            int mid = (low + high) / 2;
            while (t < this[mid] || t >= this[mid + 1])
            {
                if (t < this[mid])
                {
                    high = mid;
                }
                else
                {
                    low = mid;
                }
                mid = (low + high) / 2;
            }
            return mid;
        }

        /// <summary>
        /// Non-zero basis functions N(span-degree..span) at t.
        /// </summary>
        internal double[] Basis(int span, int degree, double t)
        {
            var n = new double[degree + 1];
            var left = new double[degree + 1];
            var right = new double[degree + 1];
            n[0] = 1.0;
            for (int j = 1; j <= degree; j++)
            {
                left[j] = t - this[span + 1 - j];
                right[j] = this[span + j] - t;
                double saved = 0.0;
                for (int r = 0; r < j; r++)
                {
                    double denominator = right[r + 1] + left[j - r];
                    double temp = denominator == 0.0 ? 0.0 : n[r] / denominator;
                    n[r] = saved + right[r + 1] * temp;
                    saved = left[j - r] * temp;
                }
                n[j] = saved;
            }
            return n;
        }
    }
}

namespace GShark.Geometry
{
    public struct Vector3
    {
        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator *(Vector3 a, double s) => new Vector3(a.X * s, a.Y * s, a.Z * s);
        public static double operator *(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
    }

    public struct Point3
    {
        public Point3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public double DistanceTo(Point3 other) => (this - other).Length;

        public static Vector3 operator -(Point3 a, Point3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3 operator +(Point3 a, Vector3 b) => new Point3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static implicit operator Vector3(Point3 p) => new Vector3(p.X, p.Y, p.Z);
        public override string ToString() => $"{X},{Y},{Z}";
    }

    /// <summary>
    /// Control point: location X, Y, Z (not multiplied by the weight) and weight W.
    /// </summary>
    public struct Point4
    {
        public Point4(double x, double y, double z, double w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double W { get; set; }

        internal static double[] ToHomogeneous(Point4 p) => new[] { p.X * p.W, p.Y * p.W, p.Z * p.W, p.W };

        internal static Point4 FromHomogeneous(double[] h)
        {
            double w = h[3] == 0.0 ? 1.0 : h[3];
            return new Point4(h[0] / w, h[1] / w, h[2] / w, h[3]);
        }
    }

    public struct BoundingBox
    {
        public BoundingBox(Point3 min, Point3 max)
        {
            Min = min;
            Max = max;
        }

        public Point3 Min { get; }
        public Point3 Max { get; }
    }
}
