/*
 * Orders a set of unordered, arbitrarily oriented simple curves into one connected chain and wraps
 * the chain as a compound curve. CcCompoundCurveCreator.Create makes a new CcCompoundCurveAnalyzer
 * for each call and runs AnalyzeCurves. It reads the analyzer's internal fields only when
 * Succeeded is true. AnalyzeCurves screens the input. Analyze rejects closed or duplicate members,
 * and SortCurves walks the chain from a free end, filling the sorted curve, orientation and vertex
 * lists in step. A chain made only of CcLineCurve parts becomes a CcPolylineCurve, and any other
 * chain a CcPolyCurve. Some failures are logged to CcMessageLog, and every failure yields null.
 */
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// This class is used for single call (non-flexible) analyzing and creating compound curves
    /// </summary>
    public sealed class CcCompoundCurveAnalyzer
    {
        #region PRIVATE PROPERTIES
        /// <summary>
        /// Copy of the caller's sequence; GivenVertices gets each end vertex once, with duplicates
        /// dropped through List.Contains.
        /// </summary>
        private List<CcSimpleCurve> GivenCurves;
        private List<CcPoint> GivenVertices;

        // information filled up while analyzing curve topologies
        private List<int> ClosedCurvesIdx = new List<int>();
        private List<int> InvalidCurvesIdx = new List<int>();
        private List<int> NullCurvesIdx = new List<int>();
        private Dictionary<int, int> DuplicateCurvesIdx = new Dictionary<int, int>();
        private Dictionary<int, int> SameCurvesIdx = new Dictionary<int, int>();
        #endregion

        #region PUBLIC PROPERTIES
        /// <summary>
        /// Parallel results of SortCurves. Entry i of SortedCurvesOrientations is true when
        /// SortedCurves[i] is walked from its VertexAtStart. SortedVertices holds one more entry
        /// than SortedCurves and lists the chain's vertices in walk order.
        /// </summary>
        internal List<CcSimpleCurve> SortedCurves = new List<CcSimpleCurve>();
        internal List<bool> SortedCurvesOrientations = new List<bool>();
        internal List<CcPoint> SortedVertices = new List<CcPoint>();
        internal CcPolyline Polyline;
        /// <summary>
        /// Set from the first and last entries of SortedVertices; when the walk closes a loop, the
        /// last vertex reached is the first one again.
        /// </summary>
        internal CcPoint StartVertex;
        internal CcPoint EndVertex;
        internal int CurveId;
        internal CcCurveType CompoundCurveType;
        /// <summary>
        /// Stays false unless Analyze runs to its last line; the creator returns null whenever it
        /// is false.
        /// </summary>
        public bool Succeeded;
        #endregion

        public CcCompoundCurveAnalyzer()
        {
            // This tool scope pairs with the EndTool call at the end of AnalyzeCurves, which runs
            // on every path through that method.
            CcMessageLog.StartTool("CcCompoundCurveAnalyzer");
        }

        public void AnalyzeCurves(IEnumerable<CcSimpleCurve> curves)
        {
            // Null, empty, null-member and invalid inputs fall straight through to EndTool without
            // setting Succeeded, so they end as a null result.
            if (CcValidator.ListNullOrEmpty(curves))
            {
                // error
            }
            else
            {
                GivenCurves = curves.ToList();

                // do not analyze closes curves or invalid curves or prepare for it

                if (CcValidator.IncludesNulls(GivenCurves))
                {
                    // error
                }
                else
                {
                    if (CcValidator.IncludesInvalids(GivenCurves))
                    {
                        // error
                    }
                    else
                    {
                        // A chain needs at least two curves; a single curve is only logged, and
                        // only when logging is active.
                        if (GivenCurves.Count == 1)
                        {
                            if (CcMessageLog.Active)
                            {
                                CcMessageLog.Init("AnalyzeCurves");
                                CcMessageLog.AddError("Cannot create compound curve from one curve");
                            }
                        }
                        else
                        {
                            GivenVertices = new List<CcPoint>();
                            foreach (var curve in GivenCurves)
                            {
                                if (!GivenVertices.Contains(curve.VertexAtStart))
                                    GivenVertices.Add(curve.VertexAtStart);

                                if (!GivenVertices.Contains(curve.VertexAtEnd))
                                    GivenVertices.Add(curve.VertexAtEnd);
                            }
                            Analyze();
                        }
                    }
                }
            }
            CcMessageLog.EndTool();
        }

        #region PRIVATE METHODS        
        void Analyze()
        {
            /// chained curves cannot be closed and cannot be duplicate
            if (CcValidator.IncludesClosedCurves(GivenCurves))
                return;

            if (CcValidator.IncludesDuplicates(GivenCurves))
                return;

            // SortCurves returns false after logging a separated or branching vertex; the sorted
            // lists may be partly filled then, but Succeeded stays false.
            if (!SortCurves())
                return;

            CurveId = CcGlobals.NewEdgeId();

            // Only an all-line chain gets a CcPolyline, built from the sorted vertex sequence.
            if (SortedCurves.All(c => c is CcLineCurve))
            {
                CompoundCurveType = CcCurveType.Polyline;
                Polyline = new CcPolyline(SortedVertices);
            }
            else
            {
                CompoundCurveType = CcCurveType.Polycurve;
            }

            Succeeded = true;
        }

        bool SortCurves()
        {
            /// isClosedLoop is very important for where does the chain start
            /// closed loop is only one where each vertex is shares by exactly 2 curves
            /// open chain is the opposite (with 1 + n*2 dead end vertices)
            List<CcSimpleCurve> tempSortedCurves = GivenCurves.ToList();
            CcSimpleCurve firstCurve = null;
            bool isClosedLoop = true;

            // Looks for a curve with a free end. Each flag records whether any other curve shares
            // that vertex, compared with ==. Because of the else-if, a curve that meets the same
            // other curve at both ends counts only as connected at its start, so in a two-curve
            // loop the first curve is picked here.
            foreach (var curveOne in GivenCurves)
            {
                bool connectedAtStart = false;
                bool connectedAtEnd = false;

                foreach (var curveTwo in GivenCurves)
                {
                    if (curveOne != curveTwo)
                    {
                        if (curveOne.VertexAtStart == curveTwo.VertexAtStart || curveOne.VertexAtStart == curveTwo.VertexAtEnd)
                        {
                            connectedAtStart = true;
                        }
                        else if (curveOne.VertexAtEnd == curveTwo.VertexAtStart || curveOne.VertexAtEnd == curveTwo.VertexAtEnd)
                        {
                            connectedAtEnd = true;
                        }
                    }
                }

                // A curve free at its start is walked forward from its start, and isClosedLoop
                // stays true. A curve connected at its start but free at its end is walked
                // reversed, from its end. The search stops at the first such curve.
                if (!connectedAtStart || !connectedAtEnd)
                {
                    firstCurve = curveOne;
                    if (!connectedAtStart)
                        break;
                    else
                    {
                        isClosedLoop = false;
                        break;
                    }
                }
            }

            // No curve has a free end, so the input is walked as a loop, forward from the first
            // given curve; isCurveFirstDetected relaxes the neighbour check for the first step
            // only.
            bool isCurveFirstDetected = false;
            if (firstCurve == null)
            {
                firstCurve = GivenCurves.First();
                isCurveFirstDetected = true;
            }

            SortedCurves.Clear();
            SortedCurvesOrientations.Clear();
            SortedVertices.Clear();

            SortedCurves.Add(firstCurve);

            if (isClosedLoop)
            {
                SortedVertices.Add(firstCurve.VertexAtStart);
                SortedVertices.Add(firstCurve.VertexAtEnd);
                SortedCurvesOrientations.Add(true);
            }
            else
            {
                SortedVertices.Add(firstCurve.VertexAtEnd);
                SortedVertices.Add(firstCurve.VertexAtStart);
                SortedCurvesOrientations.Add(false);
            }

            tempSortedCurves.Remove(firstCurve);

            // Each pass extends the chain from its last vertex. Example: A(P0→P1), B(P2→P1),
            // C(P2→P3). A is free at P0, so the vertices start as [P0,P1] with orientation true.
            // At P1 only B remains attached, and B starts at P2, so P2 is appended with false. C
            // starts at P2, so P3 is appended with true. The result is [P0,P1,P2,P3] with
            // orientations [true,false,true].
            while (tempSortedCurves.Count > 0)
            {
                var checkedVertex = SortedVertices[SortedVertices.Count - 1];
                // nextCurves is a deferred query; Count() and First() both evaluate it before
                // sCurve is removed, so they see the same remaining curves.
                var nextCurves = tempSortedCurves.Where(c => c.VertexAtStart == checkedVertex || c.VertexAtEnd == checkedVertex);
                var nextCount = nextCurves.Count();

                ///  error - separate groups or group enclosure
                if (nextCount == 0)
                {
                    // No remaining curve touches the chain's end while curves are left, so the
                    // input falls into more than one group; the vertex is logged and highlighted.
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(0, CcObjectType.Surface, "SortCurves");
                        CcMessageLog.AddError(string.Format("Curves are separated at highlighted vertex Id = {0}.", checkedVertex.Id));
                        HighlightBOData data = new HighlightBOData { PointsVertices = new OpenTK.Vector3[] { checkedVertex.Location.ToVector3() } };
                        CcMessageLog.ErrorBOData.Add(data);
                    }
                    return false;
                }
                /// or error - more than one curve connected    
                /// special condition for first curve connection connected into closed loop
                if ((nextCount > 1 && !isCurveFirstDetected)
                    || (isCurveFirstDetected && nextCount != 2 && nextCount != 1))
                {
                    // Reached at a branching vertex. After the first step, more than one candidate
                    // fails. On the loop fallback's first step, one or two candidates pass.
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(0, CcObjectType.Surface, "SortCurves");
                        CcMessageLog.AddError(string.Format("Vertex Id = {0} is joined by more than two curves (see highlighted vertex)", checkedVertex.Id));
                        HighlightBOData data = new HighlightBOData { PointsVertices = new OpenTK.Vector3[] { checkedVertex.Location.ToVector3() } };
                        CcMessageLog.ErrorBOData.Add(data);
                    }
                    return false;
                }

                isCurveFirstDetected = false;

                // When two candidates are allowed, First() takes whichever comes first in the
                // given order.
                var sCurve = nextCurves.First();

                // The far vertex of sCurve becomes the next checked vertex, and the orientation
                // records which of its ends that was.
                if (checkedVertex == sCurve.VertexAtStart)
                {
                    SortedVertices.Add(sCurve.VertexAtEnd);
                    SortedCurvesOrientations.Add(true);
                }
                else
                {
                    SortedVertices.Add(sCurve.VertexAtStart);
                    SortedCurvesOrientations.Add(false);
                }

                SortedCurves.Add(sCurve);
                tempSortedCurves.Remove(sCurve);
            }

            StartVertex = SortedVertices.First();
            EndVertex = SortedVertices.Last();

            return true;
        }
        #endregion
    }


    /// <summary>
    /// This class enables creation of Polylines, PolyCurve or Polygon (depending on the shape of the curves)
    /// </summary>
    public static class CcCompoundCurveCreator
    {
        /// <summary>
        /// Creates a compound curve from the given curves
        /// </summary>
        /// <param name="curves">curves without any order and without any orientation</param>
        /// <returns></returns>
        public static CcCompoundCurve Create(params CcSimpleCurve[] curves)
        {
            // A null array is passed on as null, so the IEnumerable overload and the analyzer
            // handle it.
            return Create(curves != null ? curves.ToList() : null);
        }

        public static CcCompoundCurve Create(IEnumerable<CcSimpleCurve> curves)
        {
            // A new analyzer per call keeps the sorted lists of separate calls apart.
            var analyzer = new CcCompoundCurveAnalyzer();
            analyzer.AnalyzeCurves(curves);

            if (!analyzer.Succeeded)
            {
                return null;
            }

            return CreateCompoundCurve(analyzer);
        }

        private static CcCompoundCurve CreateCompoundCurve(CcCompoundCurveAnalyzer analyzer)
        {
            // Each result gets an id from a new CcGlobals.NewEdgeId call. RoundedPolyline and any
            // unlisted type return null.
            switch (analyzer.CompoundCurveType)
            {
                case CcCurveType.Polycurve:
                    return new CcPolyCurve(analyzer.StartVertex,
                                            analyzer.EndVertex,
                                            analyzer.SortedCurves,
                                            analyzer.SortedCurvesOrientations,
                                            analyzer.SortedVertices,
                                            CcGlobals.NewEdgeId());
                case CcCurveType.Polyline:
                    return new CcPolylineCurve(analyzer.StartVertex,
                                            analyzer.EndVertex,
                                            analyzer.SortedCurves,
                                            analyzer.SortedCurvesOrientations,
                                            analyzer.SortedVertices,
                                            analyzer.Polyline,
                                            CcGlobals.NewEdgeId());
                case CcCurveType.RoundedPolyline:
                    break;
            }
            
            return null;
        }
    }
}
