/*
 * Wraps an IFC indexed poly curve as a point list plus optional segment descriptors, and builds a
 * geometry library curve from them. The constructor reads the points and, for IFC4, IFC4x1 and
 * IFC4x3 schemas, the segment indices. Any other schema leaves IndexList null, so the curve is
 * treated as bare points. ToCcCurve optionally transforms the points, then picks a line, polyline
 * or compound curve by whether segments exist and whether any of them is an arc.
 */
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.GeometryResource;
using Xbim.Common.Step21;

namespace AtenaStudio.Preprocessor.Ifc.Import {
	public class IndexedPolyCurve {
		public CcPointList Points {
			get; private set;
		}
		public List<IndexedPolyCurveIndex> IndexList {
			get; private set;
		}
		public bool HasArcs {
			get {
				if (IndexList == null) return false;
				return IndexList.OfType<IndexedPolyCurveArcIndex>().Any();
			}
		}
		/// <summary>
		/// True for exactly two points, whatever IndexList holds.
		/// </summary>
		public bool IsLine {
			get {
				if (Points != null && Points.Count == 2) return true;
				return false;
			}
		}
		/// <summary>
		/// A missing IndexList counts as a polyline, and so does a list holding only line segments.
		/// </summary>
		public bool IsPolyline {
			get {
				if (IndexList == null) return true;
				if (HasArcs == false) return true;
				return false;
			}
		}
		public IndexedPolyCurve(IIfcIndexedPolyCurve ifcIndexedPolyCurve) {
			Points = ifcIndexedPolyCurve.ToCcPointList();
			if (IfcImportParams.IfcSchemaVersion == XbimSchemaVersion.Ifc4) {
				IndexList = Ifc4.IndexedPolyCurveStatic.GetIndices(ifcIndexedPolyCurve);
			}
			else if(IfcImportParams.IfcSchemaVersion == XbimSchemaVersion.Ifc4x1) {
				IndexList = Ifc4.IndexedPolyCurveStatic.GetIndices(ifcIndexedPolyCurve);
			}
			else if (IfcImportParams.IfcSchemaVersion == XbimSchemaVersion.Ifc4x3) {
				IndexList = Ifc4x3.IndexedPolyCurveStatic.GetIndices(ifcIndexedPolyCurve);
			}
		}
		public CcCurve ToCcCurve() {
			CcTMatrix tMatrix = CcTMatrix.Identity;
			return ToCcCurve(ref tMatrix);
		}
		public CcCurve ToCcCurve(ref CcTMatrix tMatrix) {
			CcPointList points;
			// The identity case reuses Points directly; otherwise a new list built from Points is
			// transformed instead.
			if (tMatrix != CcTMatrix.Identity) {
				points = new CcPointList(Points);
				points.Transform(ref tMatrix);
			}
			else {
				points = Points;
			}
			if (IndexList == null) {
				// Only points and no indexes are given
				if (points.Count == 2) {
					return CcLineCurve.Create(points[0], points[1]);
				}
				else return CcPolylineCurve.Create(new CcPolyline(points));
			}
			else {
				if (HasArcs) {
					// Indices are used directly as positions in this list, so they must be
					// zero-based.
					List<CcPoint> ccPoints = new List<CcPoint>(points.Count);
					foreach (var v in points) {
						ccPoints.Add(new CcPoint(v));
					}
					List<CcSimpleCurve> cloneSimpleCurves = new List<CcSimpleCurve>();
					foreach (var item in IndexList) {
						if (item.IndexType == IndexedPolyCurveIndexType.Arc) {
							var start = ccPoints[item.Indices[0]];
							var mid = ccPoints[item.Indices[1]];
							var end = ccPoints[item.Indices[2]];
							CcCircularArcCurve arc = CcCircularArcCurve.Create(start, mid.Location, end);
							cloneSimpleCurves.Add(arc);
						}
						else {
							for (int i = 1; i < item.Indices.Count; i++) {
								var start = ccPoints[item.Indices[i - 1]];
								var end = ccPoints[item.Indices[i]];
								CcLineCurve line = CcLineCurve.Create(start, end);
								cloneSimpleCurves.Add(line);
							}
						}
					}
					return CcCompoundCurveCreator.Create(cloneSimpleCurves);
				}
				else {
					// not arc
					if (IndexList.Count == 0) {
						return CcPolylineCurve.Create(new CcPolyline(points));
					}
					else if (IndexList.Count == 1 && IndexList[0].Indices.Count == 2) {
						// A single line segment with exactly two indices becomes a straight line;
						// longer segments are built as a polyline below.
						var e = IndexList[0].Indices;
						int i1 = e[0];
						int i2 = e[1];
						return CcLineCurve.Create(points[i1], points[i2]);

					}
					else {
						// Segments are chained into one index run, skipping an index equal to the
						// previous one so that shared endpoints appear once: [0,1,2] and [2,3]
						// give 0,1,2,3.
						List<int> mainIndices = new List<int>();
						foreach(var v in IndexList) {
							foreach(var m in v.Indices) {
								if(mainIndices.Count == 0 || m != mainIndices.Last()) {
									mainIndices.Add(m);
								}
							}
						}
						CcPolyline ccPoints = new CcPolyline();
						foreach(var item in mainIndices) {
							ccPoints.Add(points[item]);
						}
						return CcPolylineCurve.Create(ccPoints);
					}
				}
			}
		}
	}
}
