using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
	/// <summary>
	/// Triangulates a closed polygon by index; triangles and convex parts refer to vertex positions
	/// in that polygon.
	/// </summary>
	public sealed class CcTriangulator_New
	{
		private const Int32 cTrue = 1;
		private const Int32 cFalse = 0;
		private const Int32 cUnset = -1;

		private readonly CcPolygon _polygon;

		private Int32 _verticesCount;
		private List<Int32> _ears;
		private Dictionary<Int32, Neighbours> _polygonIndices;
		private List<Int32[]> _triangles;

		public CcTriangulator_New(CcPolygon polygon)
		{
			// For an invalid polygon every field stays unset, and a later call to GetTriangles
			// would fail on the null polygon.
			if (!polygon.IsValid)
			{
				return;
			}

			_polygon = polygon;
			// The polygon repeats its first point at the end, so the closing point is not counted
			// as a vertex.
			_verticesCount = _polygon.Count - 1;

			// Initialization of a circular representation of the indices of the polygon.
			// Doing so will permit to handle the first and last elements of the polygon 
			// in a similar way as the remaining polygon's elements.
			_polygonIndices = new Dictionary<Int32, Neighbours>(_verticesCount);
			for (Int32 i = 0; i < _verticesCount; i++)
			{
				Int32 prev;
				Int32 next;
				if (i == 0)
				{
					prev = _verticesCount - 1;
					next = i + 1;
				}
				else if (i == _verticesCount - 1)
				{
					prev = i - 1;
					next = 0;
				}
				else
				{
					prev = i - 1;
					next = i + 1;
				}
				_polygonIndices.Add(i, new Neighbours(prev, next));
			}
		}

		/// <summary>
		/// The result is cached; repeated calls return the same list instance.
		/// </summary>
		public List<Int32[]> GetTriangles()
		{
			// Determines if the input polygon is convex or concave.
			// Triangulation algorithms, under which the algorithm kind is "eary clipping",
			// run one method for the convex case and another one for the concave.

			if (_triangles == null)
			{
				if (_polygon.IsConvex)
				{
					TriangulateConvex();
				}
				else
				{
					TriangulateEarClipping();
				}
			}

			return _triangles;
		}

		public List<List<Int32>> GetConvexParts()
		{
			if (_triangles == null)
			{
				GetTriangles();
			}

			var aux = new List<Int32>(_triangles.Count);
			for (Int32 i = 0; i < _triangles.Count; i++)
			{
				aux.Add(i);
			}

			var convexParts = new List<List<Int32>>();

			var polyIndices = new List<Int32>();
			var currPolyIndices = new List<Int32>();
			var lastPolyIndices = new List<Int32>();

			var j = 0;

			// FindIndex returns -1 when no triangle is left, which matches cUnset.
			while ((j = aux.FindIndex(i => i != cUnset)) != cUnset)
			{
				polyIndices.AddRange(_triangles[j]);
				currPolyIndices.AddRange(_triangles[j]);

				// Greedily grows a part from triangle j; i is reset after each neighbour test so
				// the scan starts again against the new j.
				for (Int32 i = 0; i < aux.Count; i++)
				{
					if (aux[i] != cUnset && i != j && !lastPolyIndices.Contains(i))
					{
						// Verification of the possible cases to parts formation.
						var neighbours = 0;
						if (_triangles[i][0] == _triangles[j][0] || 
							_triangles[i][0] == _triangles[j][1] || 
							_triangles[i][0] == _triangles[j][2])
						{
							neighbours++;
						}
						if (_triangles[i][1] == _triangles[j][0] || 
							_triangles[i][1] == _triangles[j][1] || 
							_triangles[i][1] == _triangles[j][2])
						{
							neighbours++;
						}
						if (_triangles[i][2] == _triangles[j][0] || 
							_triangles[i][2] == _triangles[j][1] || 
							_triangles[i][2] == _triangles[j][2])
						{
							neighbours++;
						}

						// Two shared indices mean the triangles share an edge.
						if (neighbours == 2)
						{
							polyIndices.AddRange(_triangles[i]);
							polyIndices = polyIndices.Distinct().ToList();
							// Sorting by index keeps the merged vertices in polygon order, which
							// lets them be read as an outline.
							polyIndices.Sort();

							// Verification if by adding the new neighbour triangle vertex
							// results in a convex polygon. If so, the adding process can proceed.
							var currPoly = new CcPolyline(polyIndices.Count);
							foreach (var idx in polyIndices)
							{
								currPoly.Add(_polygon[idx]);
							}

							var part = new CcPolygon(currPoly);
							if (part.IsConvex)
							{
								currPolyIndices = new List<Int32>(polyIndices);
								aux[j] = cUnset;
								j = i;
							}
							else
							{
								polyIndices = new List<Int32>(currPolyIndices);
								// A neighbour rejected for breaking convexity is not tried again
								// while this part grows.
								lastPolyIndices.Add(i);
							}
							i = 0;
						}
					}
				}

				aux[j] = cUnset;

				// To close the triangulation in the polygon scheme.
				currPolyIndices.Add(currPolyIndices.First());
				convexParts.Add(new List<Int32>(currPolyIndices));
				lastPolyIndices.Clear();
				polyIndices.Clear();
				currPolyIndices.Clear();
			}

			return convexParts;
		}

		/// <summary>
		/// Fan from vertex 0; for 5 vertices this gives {0,1,2}, {0,2,3}, {0,3,4}, which is n - 2
		/// triangles.
		/// </summary>
		private void TriangulateConvex()
		{
			if (_verticesCount == 3)
			{
				var triangle = new Int32[3] { 0, 1, 2 };
				_triangles = new List<Int32[]> { triangle };
				return;
			}

			_triangles = new List<Int32[]>(_verticesCount - 2);
			for (Int32 i = 2; i < _verticesCount; i++)
			{
				_triangles.Add(new Int32[] { 0, i - 1, i });
			}
		}

		private void TriangulateEarClipping()
		{
			// One flag per vertex: cTrue is an ear, cFalse is not yet one, and cUnset means the
			// vertex has been clipped.
			_ears = new List<Int32>(_verticesCount);

			for (Int32 i = 0; i < _verticesCount; i++)
			{
				// if internal angle < 180 then check for ear
				// this is a preliminary selection of ears in the first step
				if (_polygon.Angles[i] < Math.PI && IsEar(i, false))
				{
					_ears.Add(cTrue);
				}
				else
				{
					_ears.Add(cFalse);
				}
			}

			_triangles = new List<Int32[]>();

			Int32 idx;
			while ((idx = _ears.FindIndex(e => e == cTrue)) != cUnset)
			{
				// Clipped vertices have null neighbours, so this counts the vertices still in the
				// ring.
				var remaining = _polygonIndices.Where(k => k.Value != null);
				// The last three remaining vertices make the final triangle without running
				// another ear test.
				if (remaining.Count() == 3)
				{
					var triangle = new List<Int32>(3);
					foreach (var pi in remaining)
					{
						triangle.Add(pi.Key);
					}
					_triangles.Add(triangle.ToArray());
					break;
				}

				// now we select only one ear in every step
				ClipEar(idx);
			}
		}

		/// <summary>
		/// The initial pass checks angles from the full polygon; after clipping, angles must be
		/// recomputed from the current neighbours, so verifyAngle is set.
		/// </summary>
		private Boolean IsEar(Int32 currIdx, Boolean verifyAngle)
		{
			var prevIdx = _polygonIndices[currIdx].Prev;
			var nextIdx = _polygonIndices[currIdx].Next;

			// computing the angle only needed in the second step, so it requires a boolean
			// angle < 180?
			if (verifyAngle && CcVector3d.Angle(_polygon[nextIdx] - _polygon[currIdx], 
				_polygon[prevIdx] - _polygon[currIdx], _polygon.Plane, true) >= Math.PI)
			{
				return false;
			}

			// is there another vertex inside the line _polygon[nextIndex] - _polygon[prevIndex]?
			var maxLength = Math.Max((_polygon[prevIdx] - _polygon[currIdx]).Length,
				(_polygon[nextIdx] - _polygon[currIdx]).Length);

			for (Int32 i = 0; i < _verticesCount; i++)
			{
				if (i != currIdx && i != prevIdx && i != nextIdx)
				{
					if (_polygonIndices[i] != null)
					{
						// A vertex at least as far away as both ear edges is skipped before the
						// costlier intersection test.
						if (_polygon[currIdx].DistanceTo(_polygon[i]) >= maxLength)
						{
							// Profiling. Performance improved.
							continue;
						}

						Double T;
						Double U;
						var check = new CcLineSegment(_polygon[nextIdx], _polygon[prevIdx]);
						var ls = new CcLineSegment(_polygon[currIdx], _polygon[i]);
						// result between [0,1] -> intersection inside the segment
						if (CcIntersection.LineLine(check, ls, out T, out U, -1, false) && U >= 1 && T >= 0 && T <= 1)
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		private void ClipEar(Int32 earIdx)
		{
			var prevIdx = _polygonIndices[earIdx].Prev;
			var nextIdx = _polygonIndices[earIdx].Next;

			// store triangle!
			_triangles.Add(new Int32[] { prevIdx, earIdx, nextIdx });

			// delete ear now
			_ears[earIdx] = cUnset;
			_polygonIndices[earIdx] = null;

			// be careful! relation changes now
			_polygonIndices[prevIdx].Next = nextIdx;
			_polygonIndices[nextIdx].Prev = prevIdx;

			// check prev idx for ear now!
			if (IsEar(prevIdx, true))
			{
				_ears[prevIdx] = cTrue;
			}
			else
			{
				_ears[prevIdx] = cFalse;
			}

			// check next idx for ear now!
			if (IsEar(nextIdx, true))
			{
				_ears[nextIdx] = cTrue;
			}
			else
			{
				_ears[nextIdx] = cFalse;
			}
		}


		private Boolean IsConvex()
		{
			foreach (var angle in _polygon.Angles)
			{
				if (angle > Math.PI + CcSettings.ZeroTolerance)
				{
					return false;
				}
			}
			return true;
		}

		private Boolean IsConvex(List<Int32> polygon)
		{
			for (Int32 i = 0; i < polygon.Count; i++)
			{
				Int32 prev;
				Int32 next;
				if (i == 0)
				{
					prev = polygon.Count - 1;
					next = i + 1;
				}
				else if (i == polygon.Count - 1)
				{
					prev = i - 1;
					next = 0;
				}
				else
				{
					prev = i - 1;
					next = i + 1;
				}

				if (GetAngle(polygon[prev], polygon[i], polygon[next]) > Math.PI)
				{
					return false;
				}
			}

			return true;
		}

		private Double GetAngle(Int32 prevIdx, Int32 currIdx, Int32 nextIdx)
		{
			return CcVector3d.Angle(_polygon[nextIdx] - _polygon[currIdx],
				_polygon[prevIdx] - _polygon[currIdx], _polygon.Plane, true);
		}

		private Double GetAngle(Int32 currIdx)
		{
			return GetAngle(_polygonIndices[currIdx].Prev, currIdx, _polygonIndices[currIdx].Next);
		}

		private Double[] GetAngles()
		{
			var angles = new Double[_verticesCount];
			for (Int32 i = 0; i < _verticesCount; i++)
			{
				var prevIdx = _polygonIndices[i].Prev;
				var nextIdx = _polygonIndices[i].Next;
				var angle = CcVector3d.Angle(_polygon[nextIdx] - _polygon[i],
					_polygon[prevIdx] - _polygon[i], _polygon.Plane, true);

				angles[i] = angle;
			}

			return angles;
		}


		private class Neighbours
		{
			public Int32 Prev;
			public Int32 Next;

			public Neighbours(Int32 prevIdx, Int32 nextIdx)
			{
				Prev = prevIdx;
				Next = nextIdx;
			}

			public override String ToString()
			{
				return (Prev).ToString() + ", " + (Next).ToString();
			}
		}

	}
}
