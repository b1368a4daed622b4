using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Intersect;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Curves centerline profile, can be used for linear structural members, truss, wall profiles
    /// </summary>
    public sealed class CcCenterLineProfile : CcArbitraryOpenProfile
    {
        #region Constructors

        /// <summary>
        /// Profile made from a 2D centre curve that is widened by Thickness, half on each side.
        /// </summary>
        public CcCenterLineProfile(CcProfileResultingType resultingType, string name = null) :
            base(resultingType, name)
        { }
        #endregion Constructors


        #region Properties

        /// <summary>
        /// Width of the centreline profile in W axis, perpendicular to the curve.
        /// </summary>
        public double Thickness { get; set; }

        public override CcProfileType ProfileType { get { return CcProfileType.CenterLine; } }

        /// <summary>
        /// True if may create surface
        /// </summary>
        public override bool IsValid
        {
            // Thickness must be more than twice the coordinate tolerance, so that each offset of
            // Thickness/2 is above tolerance.
            get
            {
                return Curve != null &&
                       Curve.IsValid &&
                       Thickness > (2 * CcSettings.CoordinateTolerance);               
            }
        }
        #endregion Properties


        #region Public methods

        /// <summary>
        /// Creates a surface to be associated to building element.
        /// Starting point is the origin.
        /// </summary>
        public override CcSurface CreateSurface(CcLocalPlacement placement, out string errors)
        {
            errors = string.Empty;

            if (!IsValid) return null;

            CcTMatrix tMatrix = placement.ToTMatrix();
            return CreateSurface(ref tMatrix, out errors);
        }

        /// <summary>
        /// Creates a surface to be associated to building element.
        /// Starting point is the origin, updated with the given transformation matrix.
        /// </summary>
        public override CcSurface CreateSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;

            // CreateEdges can return null for a curve that is not 2D or not supported; whether
            // Create accepts null is up to CcSurfaceCreator.
            CcSurface newSurface = CcSurfaceCreator.Create(this.CreateEdges());

            if (newSurface == null) return null;
            // A pure translation uses Translate instead of a full matrix transform.
            if (tMatrix != CcTMatrix.Identity)
            {
                if (tMatrix.IsPureTranslation)
                {
                    CcVector3d v = tMatrix.TranslationVector;
                    newSurface.Translate(v);
                }
                else newSurface.Transform(ref tMatrix);
            }

            //Polygonal surface created. That means that the edges are linear only.
            if (newSurface.SurfaceType == CcSurfaceType.Polygonal)
            {
                // Only polygonal surfaces get ProfilePlane set; other surface types keep their
                // existing value.
                newSurface.ProfilePlane = newSurface.Plane; 
            }

            return newSurface;
        }

        /// <summary>
        /// Builds a closed boundary: one side, a closing segment, the other side, and a second
        /// closing segment. Returns null when the curve is not 2D, when the offsets fail, or when
        /// the curve type is not supported.
        /// </summary>
        private IEnumerable<CcSimpleCurve> CreateEdges()
        {
            if (!Curve.Is2d)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                return null;
            }

            if (Curve is CcSimpleCurve)
            {
                CcSimpleCurve inner = Curve.Offset(-(Thickness / 2d)) as CcSimpleCurve;
                CcSimpleCurve outer = Curve.Offset(Thickness / 2d) as CcSimpleCurve;

                if ((inner != null) && (outer != null) &&
                    (inner.IsValid) && (outer.IsValid))
                {
                    // Closing segments run from inner end to outer end and from outer start to
                    // inner start. Both offsets run the curve's way, and the segments share their
                    // end vertices, so sorting the edges joins them into a loop, outer side reversed.
                    CcLineCurve connectEnd = CcLineCurve.Create(inner.VertexAtEnd, outer.VertexAtEnd);
                    CcLineCurve connectStart = CcLineCurve.Create(outer.VertexAtStart, inner.VertexAtStart);

                    return new[] { inner, connectEnd, outer, connectStart };
                }
            }
            else if (Curve is CcPolylineCurve)
            {
                double t = Thickness / 2d;

                List<CcLineSegment> segments = (Curve as CcPolylineCurve).Polyline.GetSegments().ToList();
                List<CcLineSegment> segments1 = new List<CcLineSegment>(segments.Count);
                List<CcLineSegment> segments2 = new List<CcLineSegment>(segments.Count);
                foreach (CcLineSegment lineSegment in segments)
                {
                    CcLineSegment newLine1 = lineSegment.Offset(-t);
                    segments1.Add(newLine1);

                    CcLineSegment newLine2 = lineSegment.Offset(t);
                    segments2.Add(newLine2);
                }

                // Neighbouring offset segments are trimmed to their shared corner, so n segments
                // give n + 1 points.
                List<CcPoint> intersectionMids = CreateIntersections(segments1);
                List<CcPoint> intersectionExts = CreateIntersections(segments2);

                // One chain is reversed so that the boundary goes out along one side and back
                // along the other.
                intersectionMids.Reverse();

                var lineCurves = new List<CcLineCurve>();

                for (int i = 1; i < intersectionExts.Count; i++)
                {
                    lineCurves.Add(CcLineCurve.Create(intersectionExts[i - 1], intersectionExts[i]));
                }
                lineCurves.Add(CcLineCurve.Create(intersectionExts.Last(), intersectionMids.First()));

                for (int i = 1; i < intersectionMids.Count; i++)
                {
                    lineCurves.Add(CcLineCurve.Create(intersectionMids[i - 1], intersectionMids[i]));
                }
                lineCurves.Add(CcLineCurve.Create(intersectionMids.Last(), intersectionExts.First()));

                return lineCurves;
            }

            return null;
        }

        /// <summary>
        /// Returns the first segment's start, the corner between each pair of neighbours, and the
        /// last segment's end. Parallel neighbours add a null entry, so the list length stays at
        /// segments.Count + 1.
        /// </summary>
        private List<CcPoint> CreateIntersections(List<CcLineSegment> segments)
        {
            var intersections = new List<CcPoint>(segments.Count + 1) { new CcPoint(segments[0].StartPoint) };

            for (int i = 1; i < segments.Count; i++)
            {
                // Corners come from infinite-line intersection; only the parameter on the first
                // line is used for the point.
                if (Intersection.LineLine((Rhino.Geometry.Line)segments[i - 1], (Rhino.Geometry.Line)segments[i], out double a, out double b))
                {
                    var pta = segments[i - 1].PointAt(a);
                    var ptb = segments[i].PointAt(b);
                    intersections.Add(new CcPoint(pta));
                }
                else
                {
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                    intersections.Add(null);
                }
            }
            intersections.Add(new CcPoint(segments.Last().EndPoint));

            return intersections;
        }

        #endregion Public methods
    }
}
