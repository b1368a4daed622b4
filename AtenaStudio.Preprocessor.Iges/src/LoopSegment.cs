/*
 * Describes one entry of a loop. _listPointer is the key of a vertex-list or edge-list entity in
 * the shared entity map, and _listIndex is a position within that list. The segment also keeps an
 * orientation flag and any underlying curve entities. Vertex and Edge resolve on every read, so
 * the keyed entity's ModelEntity must already be a VertexList or EdgeList. If the key is absent,
 * the Dictionary indexer throws. If ModelEntity is the other list type, the cast yields null and
 * the indexer then throws NullReferenceException.
 */
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Iges
{
    public sealed class LoopSegment
    {
        private Dictionary<int, Entity> _entityPointers = null;
        private int _listIndex;
        private int _listPointer;
        private List<Entity> _underlyingCurves;
        private List<bool> _isoparametricCurveFlags;

        public LoopSegment(int listPointer, int listIndex, Dictionary<int, Entity> entityPointers, bool orientationFlag, bool isSetEdge)
        {
            _listPointer = listPointer;
            _listIndex = listIndex;
            _entityPointers = entityPointers;
            IsSetEdge = isSetEdge;
            RespectsOrientation = orientationFlag;
            initLists();
        }

        public Vertex Vertex { get { return (_entityPointers[_listPointer].ModelEntity as VertexList)[_listIndex]; } }
        public Edge Edge { get { return (_entityPointers[_listPointer].ModelEntity as EdgeList)[_listIndex]; } }
        public bool RespectsOrientation { get; private set; }
        public IEnumerable<Entity> UnderlyingCurves { get { return _underlyingCurves; } }
        public int UnderlyingCurvesCount { get { return _underlyingCurves.Count; } }
        public IEnumerable<bool> IsoparametricCurveFlags { get { return _isoparametricCurveFlags; } }
        public bool IsSetEdge { get; private set; }

        private void initLists()
        {
            _underlyingCurves = new List<Entity>();
            _isoparametricCurveFlags = new List<bool>();
        }

        /// <summary>
        /// Appends to both lists together, so a curve and its isoparametric flag always share the
        /// same index.
        /// </summary>
        public void AddCurve(Entity curve, bool isIsoparametric)
        {
            _underlyingCurves.Add(curve);
            _isoparametricCurveFlags.Add(isIsoparametric);
        }
    }
}
