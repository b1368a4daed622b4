/*
 * An Edge ties a geometry-library curve to its two end vertices, with an ID and an optional line
 * number. TryConvertEdgeToLineCurve swaps the curve for a CcLineCurve only when the curve reports
 * IsLine and is not already a CcLineCurve. It returns false otherwise. The new curve runs from
 * V1.Point to V2.Point and keeps the old curve's Id and Parents.
 */
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Iges
{
    public sealed class Edge
    {
        public Edge(int id, CcSimpleCurve curve, Vertex v1, Vertex v2, int? lineNumber)
        {
            ID = id;
            Curve = curve;
            V1 = v1;
            V2 = v2;
            LineNumber = lineNumber;
        }

        public CcSimpleCurve Curve { get; private set; }
        public Vertex V1 { get; private set; }
        public Vertex V2 { get; private set; }

        public int ID { get; private set; }
        public int? LineNumber { get; private set; }
        public string Name { get; set; }

        public bool TryConvertEdgeToLineCurve()
        {
            if ((Curve as CcLineCurve) == null && Curve.IsLine)
            {
                // Both endpoint points drop the old curve through RemoveParent before the
                // replacement is built on those same points.
                V1.Point.RemoveParent(Curve);
                V2.Point.RemoveParent(Curve);
                Curve = new CcLineCurve(V1.Point, V2.Point, Curve.Id, Curve.Parents);
                return true;
            }
            return false;
        }

        public override string ToString()
        {
            return string.Format("ID: {0} V1: {1} V2: {2}", ID, V1.ID, V2.ID);
        }
    }
}
