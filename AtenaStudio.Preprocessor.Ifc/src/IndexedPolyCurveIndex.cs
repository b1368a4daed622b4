/*
 * Segment descriptors read by IndexedPolyCurve: a type tag plus indices into the curve's point
 * list.
 */
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Ifc.Import {
	public abstract class IndexedPolyCurveIndex {
		public IndexedPolyCurveIndexType IndexType;
		public List<int> Indices;
	}
	public class IndexedPolyCurveArcIndex : IndexedPolyCurveIndex {
		public IndexedPolyCurveArcIndex() {
			IndexType = IndexedPolyCurveIndexType.Arc;
			// Capacity three matches the start, mid and end indices IndexedPolyCurve reads; the
			// list starts empty.
			Indices = new List<int>(3);
		}
	}
	public class IndexedPolyCurveLineIndex : IndexedPolyCurveIndex {
		public IndexedPolyCurveLineIndex() {
			IndexType = IndexedPolyCurveIndexType.Line;
			Indices = new List<int>();
		}
	}
}
