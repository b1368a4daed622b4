/*
 * Reads one NURBS surface record, either from a binary stream or from text lines, and turns it
 * into a CC geometry object. ReadBinary and ReadASCII both store the boundary curve ids and
 * orientations first and pass them to GetNURBSBoundaryCurves, which splits the referenced curves
 * into an outer loop and inner loops. They then read the trimmed flag, control point grid,
 * degrees, knot vectors and optional weights into fields. CreateNURBSSurface uses those fields to
 * build a boundary surface, a planar surface, or a NURBS surface that is trimmed or holed, after
 * distinguishOuterBoundaryAndHoles moves extra closed loops out of the outer boundary. Because the
 * data lives in fields, each read call overwrites the previous one's data.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CC = CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Gid
{
	public class GidNURBSSurface : GidGeometry
	{
		/// <summary>
		/// Filled by ReadBinary or ReadASCII. NumBoundaryLines, CurveIds and CurveOrientations must
		/// be set before GetNURBSBoundaryCurves runs, and the rest before CreateNURBSSurface, which
		/// can also switch IsTrimmed to true.
		/// </summary>
		private int NumBoundaryLines;
		private int[] CurveIds;
		private bool[] CurveOrientations;
		private bool IsTrimmed;
		private int NumControlPointsU;
		private int NumControlPointsV;
		private int DegreeU;
		private int DegreeV;
		private CC.CcControlPoint[] ControlPoints;
		private double[] KnotVectorU;
		private double[] KnotVectorV;
		private bool IsRational;
		private double[] Weights;

		public GidNURBSSurface(GidGeometryHeader header) : base()
		{
			this.geometryHeader = header;
		}

		/// <summary>
		/// Reads the fields in file order and adds 4 to byteNumber for each Int32 and 8 for each
		/// double, including the two 24-byte skips, so the caller's count keeps pace with the
		/// stream position.
		/// </summary>
		public override CC.CcGeometryBase ReadBinary(GeometryAndConditionImporter importer, ref int byteNumber)
		{
			NumBoundaryLines = importer.binary.ReadInt32(); byteNumber += 4;

			CurveIds = new int[NumBoundaryLines];
			for (int i = 0; i < NumBoundaryLines; i++) {
				CurveIds[i] = importer.binary.ReadInt32(); byteNumber += 4;
			}

			CurveOrientations = new bool[NumBoundaryLines];
			for (int i = 0; i < NumBoundaryLines; i++) {
				// Only the value 1 gives true; any other integer reads as false.
				CurveOrientations[i] = importer.binary.ReadInt32() == 1; byteNumber += 4;
			}

			// Called before the surface data is read because it needs only the ids and
			// orientations just read. The importer's curve and polyline dictionaries must already
			// hold those ids, or the outer boundary comes back null.
			List<CC.CcSimpleCurve> outerBoundary = GetNURBSBoundaryCurves(importer, out List<List<CC.CcSimpleCurve>> innerBoundaries);

			importer.binary.BaseStream.Position += 24; byteNumber += 24;   // skip bounding box coordinates
			importer.binary.BaseStream.Position += 24; byteNumber += 24;   // skip axes values

			IsTrimmed = importer.binary.ReadInt32() == 1; byteNumber += 4;

			NumControlPointsU = importer.binary.ReadInt32(); byteNumber += 4;
			NumControlPointsV = importer.binary.ReadInt32(); byteNumber += 4;

			DegreeU = importer.binary.ReadInt32(); byteNumber += 4;
			DegreeV = importer.binary.ReadInt32(); byteNumber += 4;

			// The grid has U count times V count points, e.g. 4 by 3 gives 12 points, each read as
			// x, y, z doubles.
			int numControlPoints = NumControlPointsU * NumControlPointsV;

			ControlPoints = new CC.CcControlPoint[numControlPoints];
			for (int i = 0; i < numControlPoints; i++) {
				double x = importer.binary.ReadDouble(); byteNumber += 8;
				double y = importer.binary.ReadDouble(); byteNumber += 8;
				double z = importer.binary.ReadDouble(); byteNumber += 8;
				ControlPoints[i] = new CC.CcControlPoint(x, y, z);
			}

			// The length is derived as count + degree + 1, e.g. 4 control points of degree 3 give
			// 8 knots.
			KnotVectorU = new double[NumControlPointsU + DegreeU + 1];
			for (int i = 0; i < KnotVectorU.Length; i++) {
				KnotVectorU[i] = importer.binary.ReadDouble(); byteNumber += 8;
			}

			KnotVectorV = new double[NumControlPointsV + DegreeV + 1];
			for (int i = 0; i < KnotVectorV.Length; i++) {
				KnotVectorV[i] = importer.binary.ReadDouble(); byteNumber += 8;
			}

			IsRational = importer.binary.ReadInt32() == 1; byteNumber += 4;
			// Weights follow the knots only when the flag is 1. Each weight rebuilds the control
			// point with the same index at the same location.
			if (IsRational) {
				Weights = new double[numControlPoints];
				for (int i = 0; i < numControlPoints; i++) {
					Weights[i] = importer.binary.ReadDouble(); byteNumber += 8;
					ControlPoints[i] = new CC.CcControlPoint(ControlPoints[i].Location, Weights[i]);
				}
			}

			return CreateNURBSSurface(importer, outerBoundary, innerBoundaries);
		}

		/// <summary>
		/// Reads the same record as ReadBinary, one field group per line with values separated by
		/// single spaces. lineNumber counts every line consumed, skipped ones included. Doubles are
		/// parsed with the invariant culture.
		/// </summary>
		public override CC.CcGeometryBase ReadASCII(GeometryAndConditionImporter importer, ref int lineNumber)
		{
			NumBoundaryLines = int.Parse(importer.stream.ReadLine());
			lineNumber++;

			string[] curveIdsString = importer.stream.ReadLine().Trim().Split(' ');
			string[] orientationsString = importer.stream.ReadLine().Trim().Split(' ');
			lineNumber += 2;

			// Both arrays take their length from the tokens on the line, not from
			// NumBoundaryLines. An orientation is true only for the exact token 1.
			CurveIds = Array.ConvertAll(curveIdsString, int.Parse);
			CurveOrientations = Array.ConvertAll(orientationsString, s => s == "1");

			List<CC.CcSimpleCurve> outerBoundary = GetNURBSBoundaryCurves(importer, out List<List<CC.CcSimpleCurve>> innerBoundaries);

			importer.stream.ReadLine(); lineNumber++;   // skip bounding box coordinates
			importer.stream.ReadLine(); lineNumber++;   // skip axes values

			// One line holds the trimmed flag, the U and V control point counts, and the U and V
			// degrees, in that order.
			string[] attributes = importer.stream.ReadLine().Trim().Split(' '); lineNumber++;

			IsTrimmed = attributes[0] == "1" ? true : false;
			NumControlPointsU = int.Parse(attributes[1]);
			NumControlPointsV = int.Parse(attributes[2]);
			DegreeU = int.Parse(attributes[3]);
			DegreeV = int.Parse(attributes[4]);

			int numControlPoints = NumControlPointsU * NumControlPointsV;

			ControlPoints = new CC.CcControlPoint[numControlPoints];
			for (int i = 0; i < numControlPoints; i++) {
				string[] values = importer.stream.ReadLine().Trim().Split(' '); lineNumber++;
				double x = double.Parse(values[0], CultureInfo.InvariantCulture);
				double y = double.Parse(values[1], CultureInfo.InvariantCulture);
				double z = double.Parse(values[2], CultureInfo.InvariantCulture);
				ControlPoints[i] = new CC.CcControlPoint(x, y, z);
			}

			// Unlike the binary reader, the knot vector lengths come from the token count on each
			// line.
			string[] knotsU = importer.stream.ReadLine().Trim().Split(' '); lineNumber++;
			KnotVectorU = new double[knotsU.Length];
			for (int i = 0; i < KnotVectorU.Length; i++) {
				KnotVectorU[i] = double.Parse(knotsU[i], CultureInfo.InvariantCulture);
			}

			string[] knotsV = importer.stream.ReadLine().Trim().Split(' '); lineNumber++;
			KnotVectorV = new double[knotsV.Length];
			for (int i = 0; i < KnotVectorV.Length; i++) {
				KnotVectorV[i] = double.Parse(knotsV[i], CultureInfo.InvariantCulture);
			}

			// The first token is the rational flag and the rest are weights, e.g. "1 1 0.5 1 ...".
			// On a non-rational line the extra tokens are ignored.
			string[] weights = importer.stream.ReadLine().Trim().Split(' '); lineNumber++;

			IsRational = weights[0] == "1" ? true : false;
			if (IsRational) {
				Weights = Array.ConvertAll(weights, w => double.Parse(w, CultureInfo.InvariantCulture));
				Weights = Weights.Skip(1).ToArray();

				// A weight count that differs from U count times V count ends the read with null.
				if (Weights.Count() != numControlPoints) {
					return null;
				}

				for (int i = 0; i < numControlPoints; i++) {
					ControlPoints[i] = new CC.CcControlPoint(ControlPoints[i].Location, Weights[i]);
				}
			}

			return CreateNURBSSurface(importer, outerBoundary, innerBoundaries);
		}

		/// <summary>
		/// Walks consecutive curve pairs of outerBoundary to find closed loops chained one after
		/// another. For each pair sharing a vertex, lastPoint keeps the free end of the chain's
		/// first curve and endLoopPoint the free end of the second curve. A loop closes when the
		/// two are equal, and the loops after the first are appended to holesBoundaries.
		/// </summary>
		private void distinguishOuterBoundaryAndHoles(List<CC.CcSimpleCurve> outerBoundary, List<List<CC.CcSimpleCurve>> holesBoundaries)
		{
			List<List<CC.CcSimpleCurve>> extraCurves = new List<List<CC.CcSimpleCurve>>();

			CC.CcPoint lastPoint = null;
			CC.CcPoint endLoopPoint = null;
			bool endLoopPointFound = false;
			int endLoopPointIndex = -1;
			List<CC.CcSimpleCurve> currentCurves = null;

			for (int i = 0; i < outerBoundary.Count - 1; i++) {
				CC.CcSimpleCurve e1 = outerBoundary[i];
				CC.CcSimpleCurve e2 = outerBoundary[i + 1];

				// The list stays null until the first loop closes, so the first loop's curves are
				// never collected. After that, the second curve of each pair is added, starting
				// with the next loop's first curve.
				if (currentCurves != null) {
					currentCurves.Add(e2);
				}

				if (e1.VertexAtEnd == e2.VertexAtStart || e1.VertexAtEnd == e2.VertexAtEnd) {
					if (lastPoint == null) {
						lastPoint = e1.VertexAtStart;
					}

					if (e1.VertexAtEnd == e2.VertexAtStart) {
						endLoopPoint = e2.VertexAtEnd;
					} else {
						endLoopPoint = e2.VertexAtStart;
					}
				} else if (e1.VertexAtStart == e2.VertexAtStart || e1.VertexAtStart == e2.VertexAtEnd) {
					if (lastPoint == null) {
						lastPoint = e1.VertexAtEnd;
					}

					if (e1.VertexAtStart == e2.VertexAtStart) {
						endLoopPoint = e2.VertexAtEnd;
					} else {
						endLoopPoint = e2.VertexAtStart;
					}
				}

				if (lastPoint != null && endLoopPoint == lastPoint) {
					if (!endLoopPointFound) {
						endLoopPointFound = true;
						// Counts the curves in the first loop. A loop closing at pair i ends at
						// curve i + 1, e.g. four curves close at i = 2, giving 4.
						endLoopPointIndex = i + 2;
					}

					if (currentCurves != null) {
						// Only loops that close are collected; a trailing chain that never closes
						// is not added as a hole.
						extraCurves.Add(currentCurves);
					};

					lastPoint = null;
					currentCurves = new List<CC.CcSimpleCurve>();
				}
			}

			if (extraCurves.Count > 0) {
				if (holesBoundaries == null) {
					holesBoundaries = new List<List<CC.CcSimpleCurve>>(extraCurves);
				} else {
					holesBoundaries.AddRange(extraCurves);
				}

				// Removes endLoopPointIndex curves counted from the end of the list. For example,
				// eight curves forming two four-curve loops leave the first four.
				outerBoundary.RemoveRange(outerBoundary.Count - endLoopPointIndex, endLoopPointIndex);
			}
		}

		/// <summary>
		/// Builds the surface in one of several ways and returns null for a frozen layer, a missing
		/// outer boundary, an invalid base surface or a trim that throws. Most failures are logged
		/// through ActiveState.Log.
		/// </summary>
		private CC.CcGeometryBase CreateNURBSSurface(GeometryAndConditionImporter importer, List<CC.CcSimpleCurve> outerBoundary, List<List<CC.CcSimpleCurve>> holesBoundaries)
		{
			CC.CcTrimSurface direct_hole_surface = default(CC.CcTrimSurface), hole_surface = default(CC.CcTrimSurface);

			// Geometry on a frozen layer is skipped without a log entry. A layer id that is absent
			// from importer.Layers does not cause a skip.
			if (importer.Layers.TryGetValue(geometryHeader.LayerId, out Layer layer) && layer.IsFrozen) {
				return null;
			}

			if (outerBoundary == null) {
				ActiveState.Log.Error("Create NURBS surface error", $"Unable to create NURBS surface (id={geometryHeader.ImportedId}) because the outer curves are not complete.");
				return null;
			}

			// Runs before hasHoles is computed because it can move extra closed loops from
			// outerBoundary into the holes list.
			distinguishOuterBoundaryAndHoles(outerBoundary, holesBoundaries);
			bool hasHoles = (holesBoundaries != null && holesBoundaries.Count > 0);

			// Four untrimmed boundary curves with no holes and degree 1 in either direction go
			// straight to CcSurfaceCreator. The read control points and knots are not used in this
			// case.
			if ((DegreeU == 1 || DegreeV == 1) && !IsTrimmed && !hasHoles && outerBoundary.Count == 4) {

				// Create a planar surface
				CC.CcSurface s = CC.CcSurfaceCreator.Create(outerBoundary);
				if (s == null) {
					ActiveState.Log.Error("Create NURBS surface error", $"Unable to create NURBS surface (id={geometryHeader.ImportedId}) from the outer curves: {ConvertHelper.ToStringSeparatedByComma((from c in outerBoundary select c.Id).OrderBy(id => id).ToArray())}");
					return null;
				}

				return s;
			} else {

				// Create a NURBS surface
				double[] knotVectorU = KnotVectorU.Skip(1).Take(KnotVectorU.Length - 2).ToArray();
				double[] knotVectorV = KnotVectorV.Skip(1).Take(KnotVectorV.Length - 2).ToArray();

				knotVectorU = CC.CcNurbsCurve.FixToleranceErrorsInKnotVector(knotVectorU);
				knotVectorV = CC.CcNurbsCurve.FixToleranceErrorsInKnotVector(knotVectorV);

				// Orders are degree + 1, and every V argument comes before its U counterpart, the
				// knot vectors included.
				CC.CcNurbsSurface surface = CC.CcNurbsSurface.Create(IsRational, DegreeV + 1, DegreeU + 1, NumControlPointsV, NumControlPointsU, ControlPoints, knotVectorV, knotVectorU);

				if (!surface.IsValidBaseSurface) {
					return null;
				}

				if (surface.GetIsPlanar()) {
					// A single non-planar outer curve is usable only if it is a CcNurbsCurve,
					// whose control points are moved to surface.Plane. Any other curve type ends
					// with null.
					if (outerBoundary.Count == 1 && !outerBoundary[0].IsPlanar()) {
						if (outerBoundary[0] is CC.CcNurbsCurve) {
							(outerBoundary[0] as CC.CcNurbsCurve).TranslateControlPointsToPlane(surface.Plane);
						} else {
							ActiveState.Log.Error("Create planar surface error", $"Unable to create planar surface (id={geometryHeader.ImportedId}) from the non-planar outer curve: {ConvertHelper.ToStringSeparatedByComma((from c in outerBoundary select c.Id).OrderBy(id => id).ToArray())}");
							return null;
						}
					}

					// Create a planar surface
					CC.CcSurface s = CC.CcSurfaceCreator.Create(outerBoundary);
					if (s == null) {
						ActiveState.Log.Error("Create planar surface error", $"Unable to create planar surface (id={geometryHeader.ImportedId}) from the outer curves: {ConvertHelper.ToStringSeparatedByComma((from c in outerBoundary select c.Id).OrderBy(id => id).ToArray())}");
						return null;
					}

					if (hasHoles) {
						// The out surface is not used further. Errors are logged, but the planar
						// surface is returned either way.
						s.Hole(holesBoundaries, CC.CcSurfaceMeshLevel.Triangles, out direct_hole_surface);

						if (CC.CcMessageLog.HasErrors) {
							ActiveState.Log.Error("Hole planar surface error", $"Unable to hole planar surface (id={geometryHeader.ImportedId}) because:\n{ CC.CcMessageLog.ErrorDetails() }");
						}
					}

					return s;
				}

				// For an untrimmed four-sided boundary, each imported curve replaces the surface
				// edge it matches. The edge orientation is kept for a direct match and flipped for
				// a reversed match.
				if (!IsTrimmed && outerBoundary.Count == 4) {
					// Replace the surface edges by the matching imported curves
					foreach (CC.CcSimpleCurve curve in outerBoundary) {
						int edgeIndex = 0;
						bool edgeFound = false;
						foreach (CC.CcSimpleCurve edge in surface.SurfaceBrep.OuterBoundary.Edges) {
							if (edge.IsGeometricallySameAs(curve, false)) {
								surface.ReplaceOuterBoundaryEdge(curve, edgeIndex, surface.SurfaceBrep.OuterBoundary.EdgesOrientations[edgeIndex]);
								edgeFound = true;
							} else if (edge.IsGeometricallySameAs(curve, true)) {
								surface.ReplaceOuterBoundaryEdge(curve, edgeIndex, !surface.SurfaceBrep.OuterBoundary.EdgesOrientations[edgeIndex]);
								edgeFound = true;
							}

							if (edgeFound) {
								break;
							}

							edgeIndex++;
						}

						// A curve that matches no edge marks the surface as trimmed, which sends
						// it into the trimming branch below. IsTrimmed stays changed on this
						// object.
						if (!edgeFound) {
							IsTrimmed = true;
							break;
						}
					}
				}

				if (IsTrimmed || outerBoundary.Count != 4) {

					// Create a trimmed surface
					if (!hasHoles && outerBoundary.Count == 4) {
						// Try to create a cylindrical/spherical/circular torus surface
						if (outerBoundary.Count((CC.CcSimpleCurve e) => e.IsClosed) == 2) {
							CC.CcSurface cs = CC.CcSurfaceCreator.Create(outerBoundary);
							if (cs == null) {
								ActiveState.Log.Error("Cylindrical surface error", $"Unable to create cylindrical surface (id={geometryHeader.ImportedId}) because:\n{ CC.CcMessageLog.ErrorDetails() }");
								return surface;
							}
							return cs;
						}
					}

					// Switched on before each library call whose errors are then read back through
					// HasErrors or ErrorDetails.
					CC.CcMessageLog.Active = true;
					CC.CcTrimSurface ts = null;
					try {
						// A null trim is logged but does not stop the method; the hole step is
						// then skipped. An exception here returns null, unlike exceptions in the
						// hole steps.
						ts = surface.Trim(outerBoundary, CC.CcSurfaceMeshLevel.Triangles);

						if (ts == null) {
							ActiveState.Log.Error("Trim NURBS surface error", $"Unable to create trim surface (id={geometryHeader.ImportedId}) because:\n{ CC.CcMessageLog.ErrorDetails() }");
						}
					} catch (Exception e) {
						var innerMessage = e.InnerException != null ? e.InnerException.Message : null;
						ActiveState.Log.Error(e.Message, innerMessage);
						return null;
					}

					if (hasHoles && ts != null) {
						CC.CcMessageLog.Active = true;
						try {
							ts.Hole(holesBoundaries, CC.CcSurfaceMeshLevel.Triangles, out hole_surface);

							if (CC.CcMessageLog.HasErrors) {
								ActiveState.Log.Error("Hole trimmed surface error", $"Unable to hole trimmed surface (id={geometryHeader.ImportedId}) because:\n{ CC.CcMessageLog.ErrorDetails() }");
							}
						} catch (Exception e) {
							var innerMessage = e.InnerException != null ? e.InnerException.Message : null;
							ActiveState.Log.Error(e.Message, innerMessage);
						}
					}
				} else if (hasHoles) {
					CC.CcMessageLog.Active = true;
					try {
						surface.Hole(holesBoundaries, CC.CcSurfaceMeshLevel.Triangles, out hole_surface);

						if (CC.CcMessageLog.HasErrors) {
							ActiveState.Log.Error("Hole NURBS surface error", $"Unable to hole NURBS surface (id={geometryHeader.ImportedId}) because:\n{ CC.CcMessageLog.ErrorDetails() }");
						}
					} catch (Exception e) {
						var innerMessage = e.InnerException != null ? e.InnerException.Message : null;
						ActiveState.Log.Error(e.Message, innerMessage);
					}
				}

				// The NURBS surface is returned here, not ts or the hole outputs.
				return surface;
			}
		}

		/// <summary>
		/// Resolves the boundary ids to curves and splits them, in file order, into the outer loop
		/// and any following inner loops. A curve with a true orientation runs from VertexAtEnd to
		/// VertexAtStart, and a loop closes when a curve's end point equals the loop's first start
		/// point. For example, curves p0→p1, p1→p2, p2→p3 and p3→p0 close the outer loop at the
		/// fourth curve, and a following circle becomes one inner loop.
		/// </summary>
		private List<CC.CcSimpleCurve> GetNURBSBoundaryCurves(GeometryAndConditionImporter importer,
															  out List<List<CC.CcSimpleCurve>> innerBoundaries)
		{
			// Get imported edges
			List<CC.CcSimpleCurve> edges = new List<CC.CcSimpleCurve>();
			List<bool> orientations = new List<bool>();
			int resolvedIds = 0;

			for (int i = 0; i < NumBoundaryLines; i++) {
				if (importer.Curves.TryGetValue(CurveIds[i], out GmCurve c)) {
					edges.Add(c.CcCurve as CC.CcSimpleCurve);
					orientations.Add(CurveOrientations[i]);
					resolvedIds++;
				} else if (importer.Polylines.TryGetValue(CurveIds[i], out List<GmCurve> cs)) {
					resolvedIds++;
					foreach (GmCurve cj in cs) {
						edges.Add(cj.CcCurve as CC.CcSimpleCurve);
						orientations.Add(CurveOrientations[i]);
					}
				}
			}

			// A polyline id expands into several curves, so resolved ids are counted rather than
			// curves; an id found in neither dictionary yields null. The caller reports that as an
			// incomplete outer boundary.
			if (resolvedIds != NumBoundaryLines) {
				innerBoundaries = null;
				return null;
			}

			List<CC.CcSimpleCurve> outerEdges = new List<CC.CcSimpleCurve>();

			CC.CcPoint startLoopPoint = orientations[0] ? edges[0].VertexAtEnd : edges[0].VertexAtStart;
			CC.CcPoint endLoopPoint = null;

			innerBoundaries = new List<List<CC.CcSimpleCurve>>();
			int i0;
			for (i0 = 0; i0 < edges.Count(); i0++) {
				outerEdges.Add(edges[i0]);

				endLoopPoint = orientations[i0] ? edges[i0].VertexAtStart : edges[i0].VertexAtEnd;

				if (startLoopPoint == endLoopPoint) {
					// A closed curve returns to its own start at once. It ends the outer loop only
					// when a next curve exists and touches neither of its own end vertices, while
					// any non-closed curve ends the loop. If no break happens, i0 reaches the
					// curve count and no inner loops are built.
					if (!edges[i0].IsClosed || i0 < edges.Count() - 1 && edges[i0 + 1].VertexAtStart != endLoopPoint && edges[i0 + 1].VertexAtEnd != endLoopPoint) {
						// Advanced so that the inner-loop scan starts after the closing curve.
						i0++;
						startLoopPoint = null;
						endLoopPoint = null;
						break;
					}
				}
			}

			List<CC.CcSimpleCurve> innerEdges = new List<CC.CcSimpleCurve>();

			for (int i = i0; i < edges.Count(); i++) {
				if (startLoopPoint == null) {
					// Each inner loop starts at its first curve's oriented start point.
					startLoopPoint = orientations[i] ? edges[i].VertexAtEnd : edges[i].VertexAtStart;
				}

				innerEdges.Add(edges[i]);
				endLoopPoint = orientations[i] ? edges[i].VertexAtStart : edges[i].VertexAtEnd;

				// Curves left after the last closed inner loop are never added to innerBoundaries.
				if (startLoopPoint == endLoopPoint) {
					innerBoundaries.Add(innerEdges);
					innerEdges = new List<CC.CcSimpleCurve>();
					startLoopPoint = null;
					endLoopPoint = null;
				}
			}

			return outerEdges;
		}
	}
}
