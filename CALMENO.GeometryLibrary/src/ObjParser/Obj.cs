using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CALMENO.GeometryLibrary.ObjParser.Types;

namespace CALMENO.GeometryLibrary.ObjParser
{
    /// <summary>
    /// Wavefront OBJ file read into positions (v), normals (vn), faces (f) and lines (l). Face and
    /// line indices are kept zero-based, so they index VertexList and NormalList directly.
    /// </summary>
    public class Obj
    {
        public List<Vertex> VertexList { get; } = new List<Vertex>();
        public List<Vertex> NormalList { get; } = new List<Vertex>();
        public List<Face> FaceList { get; } = new List<Face>();
        public List<Line> LineList { get; } = new List<Line>();
        public Extent Size { get; private set; } = new Extent();

        public Obj(string path)
        {
            // The whole file is read into memory before parsing. A missing path throws from
            // File.ReadAllLines.
            LoadObj(File.ReadAllLines(path));
        }

        void LoadObj(IEnumerable<string> lines)
        {
            foreach (var line in lines)
            {
                // Runs of spaces and tabs count as one separator, so blank lines give no parts and
                // are skipped.
                var parts = line.Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                    continue;
                // Any other keyword, such as "vt", "o" or "#", yields null and the line is
                // ignored.
                IType item = parts[0] switch
                {
                    "v" => Add(VertexList, new Vertex()),
                    "vn" => Add(NormalList, new Vertex()),
                    "f" => Add(FaceList, new Face()),
                    "l" => Add(LineList, new Line()),
                    _ => null
                };
                item?.LoadFromStringArray(parts);
            }
            // With no vertices, Size keeps its default Extent.
            if (VertexList.Count > 0)
            {
                Size = new Extent
                {
                    XMin = VertexList.Min(v => v.X), XMax = VertexList.Max(v => v.X),
                    YMin = VertexList.Min(v => v.Y), YMax = VertexList.Max(v => v.Y),
                    ZMin = VertexList.Min(v => v.Z), ZMax = VertexList.Max(v => v.Z)
                };
            }
        }

        static T Add<T>(List<T> list, T item)
        {
            list.Add(item);
            return item;
        }

        /// <summary>One-based OBJ index to a zero-based one.</summary>
        internal static int ToIndex(string token)
        {
            // Example: token "1" gives 0 and "12" gives 11, so results index the lists directly.
            return int.Parse(token, CultureInfo.InvariantCulture) - 1;
        }
    }
}
