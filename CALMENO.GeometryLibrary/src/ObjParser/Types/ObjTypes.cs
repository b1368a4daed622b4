using System.Globalization;
using System.Linq;

namespace CALMENO.GeometryLibrary.ObjParser.Types
{
    /// <summary>A position (v) or normal (vn) line.</summary>
    public class Vertex : IType
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public void LoadFromStringArray(string[] data)
        {
            X = double.Parse(data[1], CultureInfo.InvariantCulture);
            Y = double.Parse(data[2], CultureInfo.InvariantCulture);
            Z = data.Length > 3 ? double.Parse(data[3], CultureInfo.InvariantCulture) : 0.0;
        }
    }

    /// <summary>A face (f) line: per corner a position index and, when given, a normal index.</summary>
    public class Face : IType
    {
        public int[] VertexIndexList { get; private set; } = new int[0];
        public int[] NormalIndexList { get; private set; } = new int[0];

        public void LoadFromStringArray(string[] data)
        {
            // Corners are "v", "v/vt", "v//vn" or "v/vt/vn"; indices are stored zero-based.
            var corners = data.Skip(1).Select(c => c.Split('/')).ToArray();
            VertexIndexList = corners.Select(c => Obj.ToIndex(c[0])).ToArray();
            NormalIndexList = corners.Select(c => c.Length > 2 && c[2].Length > 0 ? Obj.ToIndex(c[2]) : -1).ToArray();
        }
    }

    /// <summary>A line (l) with its first and last position index, zero-based.</summary>
    public class Line : IType
    {
        public int StartVertexIndex { get; private set; }
        public int EndVertexIndex { get; private set; }

        public void LoadFromStringArray(string[] data)
        {
            StartVertexIndex = Obj.ToIndex(data[1].Split('/')[0]);
            EndVertexIndex = Obj.ToIndex(data[data.Length - 1].Split('/')[0]);
        }
    }

    /// <summary>Bounding extent of the positions.</summary>
    public class Extent
    {
        public double XMin { get; set; }
        public double XMax { get; set; }
        public double YMin { get; set; }
        public double YMax { get; set; }
        public double ZMin { get; set; }
        public double ZMax { get; set; }
    }
}
