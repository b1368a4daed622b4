/*
 * A vertex pairs an ID and an optional line number with a geometry-library CcPoint; X, Y and Z
 * read through Point.Location. The CcPoint3d and coordinate constructors wrap the location in a
 * new CcPoint. The CcPoint constructor stores the given instance itself, so that point stays
 * shared with its other holders. Sharing matters because Edge builds line curves directly on
 * V1.Point and V2.Point.
 */
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Iges
{
    public sealed class Vertex
    {
        public Vertex(int id, CcPoint3d location, int? lineNumber)
        {
            ID = id;
            Point = new CcPoint(location);
            LineNumber = lineNumber;
        }

        public Vertex(int id, CcPoint location, int? lineNumber)
        {
            ID = id;
            Point = location;
            LineNumber = lineNumber;
        }

        public Vertex(int id, double x, double y, double z, int? lineNumber) : this(id, new CcPoint(new CcPoint3d(x, y, z)), lineNumber) { }

        public int? LineNumber { get; private set; }
        public CcPoint Point { get; set; }
        public int ID { get; private set; }
        public string Name { get; set; }

        public double X { get { return Point.Location.X; } }
        public double Y { get { return Point.Location.Y; } }
        public double Z { get { return Point.Location.Z; } }

        public override string ToString()
        {
            return string.Format("ID {0}", ID);
        }
    }
}
