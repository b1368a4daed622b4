// Stands in for the Clipper (version 6) classes of ClipperLib that CcTrimHoleTool calls: Clipper,
// IntPoint, PolyTree and PolyNode, on top of the served Clipper2 package (Clipper2Lib).
using System.Collections.Generic;
using System.Linq;

namespace ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;

        /// <summary>
        /// Rounds each coordinate to the nearest whole number, with halves going to the even
        /// neighbour, and drops z; for example (2.5, -1.4) becomes (2, -1).
        /// </summary>
        public IntPoint(double x, double y, double z = 0)
        {
            X = (long)System.Math.Round(x);
            Y = (long)System.Math.Round(y);
        }
    }

    /// <summary>
    /// Node of a clipping result: Contour holds one polygon's points, Childs the polygons nested
    /// directly inside it, and IsHole whether that polygon is a hole.
    /// </summary>
    public class PolyNode
    {
        public List<IntPoint> Contour { get; } = new List<IntPoint>();
        public List<PolyNode> Childs { get; } = new List<PolyNode>();
        public int ChildCount => Childs.Count;
        public bool IsHole { get; internal set; }
    }

    public class PolyTree : PolyNode
    {
    }

    public class Clipper
    {
        /// <summary>
        /// Paths are collected here by AddPath and are not cleared, so every Execute clips all
        /// paths added so far.
        /// </summary>
        readonly Clipper2Lib.Paths64 _subjects = new Clipper2Lib.Paths64();
        readonly Clipper2Lib.Paths64 _clips = new Clipper2Lib.Paths64();

        public bool AddPath(List<IntPoint> path, PolyType polyType, bool closed)
        {
            var p = new Clipper2Lib.Path64(path.Select(ip => new Clipper2Lib.Point64(ip.X, ip.Y)));
            (polyType == PolyType.ptSubject ? _subjects : _clips).Add(p);
            // The path is stored whatever the count; the result is true only for more than two
            // points.
            return path.Count > 2;
        }

        /// <summary>
        /// Builds a new Clipper2 clipper from all stored paths, runs it with the subject fill rule,
        /// and then rebuilds the children of polytree from the result.
        /// </summary>
        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            var clipper = new Clipper2Lib.Clipper64();
            clipper.AddSubject(_subjects);
            clipper.AddClip(_clips);
            var tree = new Clipper2Lib.PolyTree64();
            // ClipperLib has no NoClip, so its values are one below Clipper2's; the fill rules match.
            bool ok = clipper.Execute((Clipper2Lib.ClipType)((int)clipType + 1), (Clipper2Lib.FillRule)(int)subjFillType, tree);
            // Clearing first drops any earlier result, even when the run fails.
            polytree.Childs.Clear();
            if (ok)
                AddChildren(tree, polytree);
            return ok;
        }

        /// <summary>
        /// Copies the Clipper2 tree depth first, keeping each node's hole flag, contour and
        /// nesting.
        /// </summary>
        static void AddChildren(Clipper2Lib.PolyPath64 from, PolyNode to)
        {
            for (int i = 0; i < from.Count; i++)
            {
                var child = from.Child(i);
                var node = new PolyNode { IsHole = child.IsHole };
                node.Contour.AddRange(child.Polygon.Select(p => new IntPoint(p.X, p.Y)));
                to.Childs.Add(node);
                AddChildren(child, node);
            }
        }

        /// <summary>
        /// Signed area of the polygon computed by Clipper2; its sign follows the order of the
        /// points.
        /// </summary>
        public static double Area(List<IntPoint> poly)
        {
            return Clipper2Lib.Clipper.Area(new Clipper2Lib.Path64(poly.Select(ip => new Clipper2Lib.Point64(ip.X, ip.Y))));
        }
    }
}
