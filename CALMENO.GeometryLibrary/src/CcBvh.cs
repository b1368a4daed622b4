/*
 * Builds a bounding volume hierarchy over a copy of a surface mesh's triangles and answers
 * triangle-overlap, point-location, segment and ray queries against it. Construction reorders the
 * Triangles array in place, so every node covers a contiguous index range First..Last, and
 * splitting a node partitions that range between two children. The constructor sets up the root,
 * then Construct builds the tree iteratively through ComputeSplit, the sorting routines and
 * UpdateNodeBox. Every query walks the finished tree with an explicit stack, pruning nodes whose
 * boxes miss the query and testing triangles only in leaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace CALMENO.GeometryLibrary
{
	public class CcBvh
	{
		/// <summary>
		/// The mesh must hold at least one triangle: SetupBoundingBox starts from the first
		/// element, and LINQ First throws InvalidOperationException on an empty array. The tree is
		/// fully built before the constructor returns.
		/// </summary>
		public CcBvh(CcSurfaceMesh mesh, CcBvhSplitType splitType, int maxTrianglesPerLeaf, int maxTreeDepth)
		{
			NumberOfTriangles = mesh.Triangles.Count;

			// Copy triangles to array
			Triangles = mesh.Triangles.ToArray();

			// save values
			SplitType = splitType;
			MaxTrianglesPerLeaf = maxTrianglesPerLeaf;
			MaxTreeDepth = maxTreeDepth;

			// Create root node with id 0
			BvhNodeId = 0;
			// Post-increment gives the root id 0 and leaves BvhNodeId at 1; each later node takes
			// the next value, so ids follow creation order.
			Root = new CcBvhNode(BvhNodeId++);

			// Compute bounding box
			Root.Box = SetupBoundingBox(Triangles);
			Root.Depth = 0;
			Root.First = 0;
			Root.Last = NumberOfTriangles - 1;

			// initialize statics
			Statics = new CcBvhStatics();
			Statics.NumberOfLeafs = 0;
			// Starts at 1 for the root; each split adds 2, so a tree with s splits reports 1 + 2s
			// nodes.
			Statics.NumberOfNodes = 1;
			DiagonalLength = Root.Box.Diagonal.Length;

			// construct BVH
			Construct();
		}

		public CcBvhNode Root { get; private set; }
		public int NumberOfTriangles { get; private set; }
		public CcTriangle[] Triangles { get; private set; }
		public CcBvhSplitType SplitType { get; private set; }
		public int MaxTrianglesPerLeaf { get; private set; }
		public int MaxTreeDepth { get; private set; }
		public double DiagonalLength { get; private set; }
		public int BvhNodeId { get; private set; }
		public CcBvhStatics Statics { get; private set; }

		public CcBoundingBox SetupBoundingBox(CcTriangle[] triangles)
		{
			// initialize with first triangle
			CcBoundingBox box = triangles.First().BoundingBox;
			for (var i = 1; i < triangles.Length; i++)
			{
				box.Update(triangles[i].BoundingBox);
			}
			return box;
		}

		/// <summary>
		/// Root becomes the interior node from the first split, or stays the unchanged root when
		/// the root already meets a leaf condition.
		/// </summary>
		public void Construct()
		{
			Root = SubdivideNode2(Root);
		}

		/// <summary>
		/// Recursive builder with its own split selection. A node stays a leaf when it holds fewer
		/// than MaxTrianglesPerLeaf triangles or has reached MaxTreeDepth. Otherwise a new interior
		/// node takes over its box, depth and range, the original node object becomes the Back
		/// child holding First..split, and a new Front node gets split+1..Last, both one level
		/// deeper.
		/// </summary>
		public CcBvhNode SubdivideNode(CcBvhNode leaf)
		{
			if (leaf.Count() < MaxTrianglesPerLeaf || leaf.Depth == MaxTreeDepth)
			{
				Statics.NumberOfLeafs++;
				return leaf;
			}

			// determine splitting plane
			// Split the longest dimension first
			int axis = leaf.Box.Diagonal.DrivingAxis;

			int split = 0;

			// find best splitting point
			switch (SplitType)
			{
				case CcBvhSplitType.SpatialMedian:
					split = SortTrianglesSpatialMedian(leaf, axis);
					// Falls back to the object median when either side would keep under a
					// twentieth of the node: for a range 0..99 the threshold is 5, so split 3 (3 -
					// 0 < 5) triggers the fallback.
					if (split - leaf.First < leaf.Count() / 20 || leaf.Last - split < leaf.Count() / 20)
					{
						split = SortTrianglesObjectMedian(leaf, axis);
					}
					break;
				case CcBvhSplitType.ObjectMedian:
					split = SortTrianglesObjectMedian(leaf, axis);
					break;
				case CcBvhSplitType.SAH:
					double minCost;
					double position = SelectPlaneSah(leaf, out axis, out minCost);
					// Double.MaxValue means no sampled plane put triangles on both sides.
					if (position != Double.MaxValue)
					{
						split = SortTriangles(leaf, axis, position);
					}
					else
					{
						split = SortTrianglesObjectMedian(leaf, axis);
					}

					break;
			}

			Statics.NumberOfNodes += 2;

			var front = new CcBvhNode(BvhNodeId++);
			var back = new CcBvhInteriorNode(BvhNodeId++);
			back.Axis = axis;
			back.Box = leaf.Box;
			back.Depth = leaf.Depth;
			back.First = leaf.First;
			back.Last = leaf.Last;
			back.Back = leaf;
			back.Front = front;
			front.First = split + 1;
			front.Last = leaf.Last;
			front.Depth = leaf.Depth + 1;
			leaf.Last = split;
			leaf.Depth = leaf.Depth + 1;

			UpdateNodeBox(back.Back);
			UpdateNodeBox(back.Front);

			back.Back = SubdivideNode(back.Back);
			back.Front = SubdivideNode(back.Front);

			return back;
		}

		/// <summary>
		/// Builds the tree depth-first with an explicit stack instead of recursion. For each node
		/// that is split, a new interior node takes its place in the tree (box, depth, range and
		/// parent), a new Front child gets the lower range First..split, and the split node object
		/// itself is reused as the Back child with split+1..Last.
		/// </summary>
		private CcBvhNode SubdivideNode2(CcBvhNode leaf)
		{
			int split, axis;
			double position;

			// push root node to stack
			Stack<CcBvhNode> parents = new Stack<CcBvhNode>();
			parents.Push(leaf);

			CcBvhNode top = leaf;
			bool first = true;
			while (parents.Count > 0)
			{
				// pop node from stack for investigation
				CcBvhNode parent = parents.Pop();

				// check for chancel conditions and set node as leaf if reached
				if (parent.Count() < this.MaxTrianglesPerLeaf || parent.Depth == this.MaxTreeDepth)
				{
					// node is leaf
					Statics.NumberOfLeafs++;
				}
				else
				{
					// compute split
					this.ComputeSplit(parent, out split, out position, out axis);

					// split the parent node in two childs.
					Statics.NumberOfNodes += 2;
					var child = new CcBvhNode(BvhNodeId++);
					var back = new CcBvhInteriorNode(BvhNodeId++);
					back.Axis = axis;
					back.Box = parent.Box;
					back.Depth = parent.Depth;
					back.First = parent.First;
					back.Last = parent.Last;
					back.Parent = parent.Parent;
					back.Back = parent;
					back.Front = child;
					child.First = back.First;
					child.Last = split;
					child.Parent = back;
					child.Depth = back.Depth + 1;
					back.Back.First = split + 1;
					back.Back.Last = back.Last;
					back.Back.Parent = back;
					back.Back.Depth = back.Depth + 1;

					// Relinks the grandparent to the new interior node. A Front child always
					// starts at its parent's First and a Back child only after split, so a
					// matching First identifies the Front slot.
					if (back.Parent != null)
					{
						var p = back.Parent as CcBvhInteriorNode;
						if (back.First == back.Parent.First)
							p.Front = back;
						else
							p.Back = back;
					}

					// update bounding boxes
					this.UpdateNodeBox(back.Back);
					this.UpdateNodeBox(back.Front);

					// Back is pushed before Front, so the lower range is split next.
					parents.Push(back.Back);
					parents.Push(back.Front);

					// Only the first split replaces the node passed in; later interior nodes hang
					// below it, so this records the new top of the tree.
					if (first)
					{
						first = false;
						top = back;
					}
				}
			}
			return top;
		}

		/// <summary>
		/// Computes a tight box from the vertices of triangles First..Last, seeded with the first
		/// triangle's three points. It reads Triangles[First], so the range must start at a valid
		/// index.
		/// </summary>
		private void UpdateNodeBox(CcBvhNode leaf)
		{
			CcBoundingBox box = new CcBoundingBox(new[] { Triangles[leaf.First].P0, Triangles[leaf.First].P1, Triangles[leaf.First].P2 });
			for (var i = leaf.First + 1; i <= leaf.Last; i++)
			{
				box.Update(Triangles[i].P0);
				box.Update(Triangles[i].P1);
				box.Update(Triangles[i].P2);
			}
			leaf.Box = box;
		}

		/// <summary>
		/// Picks the split index for a node and reorders its range so First..split form the lower
		/// part and split+1..Last the upper part. pos returns the plane coordinate used and stays
		/// -1 for the object median.
		/// </summary>
		private void ComputeSplit(CcBvhNode node, out int split, out double pos, out int axis)
		{
			// Split the longest dimension first
			split = -1;
			pos = -1;
			double minCost;
			axis = node.Box.Diagonal.DrivingAxis;

			// find best splitting point
			switch (SplitType)
			{
				case CcBvhSplitType.SpatialMedian:
					split = SortTrianglesSpatialMedian(node, axis);
					pos = node.Box.Center[axis];
					// A split that leaves every triangle on one side is replaced by the object median.
					if (split == node.Last || split == node.First - 1)
					{
						split = SortTrianglesObjectMedian(node, axis);
					}
					break;
				case CcBvhSplitType.ObjectMedian:
					split = SortTrianglesObjectMedian(node, axis);
					break;
				case CcBvhSplitType.SAH:
					// SelectPlaneSah overwrites axis with the best axis it found, or 0 when no
					// plane qualified, and any fallback below sorts along that axis.
					pos = SelectPlaneSah(node, out axis, out minCost);
					if (pos != Double.MaxValue)
					{
						split = SortTriangles(node, axis, pos);
					}

					// Also falls back when the SAH plane, judged only on sampled triangles, still
					// leaves one side empty after the full partition.
					if (pos == Double.MaxValue || split == node.Last || split == node.First - 1)
					{
						// SAH was not applicable -> fallback to Object Median
						split = SortTrianglesObjectMedian(node, axis);
					}
					break;
				case CcBvhSplitType.None:
				default:
					throw new NotImplementedException();
			}
		}


		/// <summary>
		/// Splits at the middle of the node box along axis; for a box spanning 2 to 10 the plane
		/// sits at 6.
		/// </summary>
		private int SortTrianglesSpatialMedian(CcBvhNode leaf, int axis)
		{
			double position = leaf.Box.Center[axis];
			return SortTriangles(leaf, axis, position);
		}

		/// <summary>
		/// Quickselect-style partitioning on triangle centers along axis: each pass partitions
		/// min..max around the center value at the middle index, then narrows the range on the side
		/// of result = (First + Last) / 2. Returns result, so odd counts give the lower part the
		/// extra triangle: First 0 and Last 9 give 4 (5 and 5), while First 0 and Last 10 give 5 (6
		/// and 5).
		/// </summary>
		private int SortTrianglesObjectMedian(CcBvhNode leaf, int axis)
		{
			var min = leaf.First;
			var max = leaf.Last;
			var result = (min + max) / 2;
			while (min < max)
			{
				var i = min;
				var j = max;
				var p = Triangles[(min + max) / 2].Center[axis];
				do
				{
					while (Triangles[i].Center[axis] < p) i++;
					while (p < Triangles[j].Center[axis]) j--;
					// The scans have crossed, so this pass's partition is complete.
					if (i > j) break;
					Swap(Triangles, i, j);
					i++;
					j--;
				} while (i <= j);

				// eliminate one side
				if (i >= result)
					max = j;
				else
					min = i;
			}

			// return index of last back element
			return result;
		}

		/// <summary>
		/// Out-of-range indices turn the swap into a no-op instead of throwing.
		/// </summary>
		private static void Swap<T>(T[] list, int fstIndex, int secIndex)
		{
			if (fstIndex >= 0 && fstIndex <= list.Length - 1 && secIndex >= 0 && secIndex <= list.Length - 1)
			{
				T tmp = list[fstIndex];
				list[fstIndex] = list[secIndex];
				list[secIndex] = tmp;
			}
		}

		/// <summary>
		/// Partitions First..Last by triangle center along axis: centers below position move to the
		/// front, centers above it to the back, and centers equal to it may land on either side.
		/// Returns the last index of the lower part, which is First - 1 when every center is above
		/// position and Last when every center is below it. Example: centers 3, 1, 4, 2 with
		/// position 2.5 become 2, 1, 4, 3 after one swap, and the method returns First + 1.
		/// </summary>
		private int SortTriangles(CcBvhNode leaf, int axis, double position)
		{
			int firstIndex = leaf.First;
			int secondIndex = leaf.Last;

			while (true)
			{
				// The bounds checks stop the scans at the range ends when every center lies on one
				// side.
				while (firstIndex <= leaf.Last && Triangles[firstIndex].Center[axis] < position)
				{
					firstIndex++;
				}

				while (secondIndex >= leaf.First && position < Triangles[secondIndex].Center[axis])
				{
					secondIndex--;
				}

				if (firstIndex < secondIndex)
				{
					Swap(Triangles, firstIndex, secondIndex);
					firstIndex++;
					secondIndex--;
					continue;
				}

				break;
			}

			// return index of last back element
			return secondIndex;
		}

		/// <summary>
		/// Coarse-to-fine plane search: tests three planes per axis at a quarter, half and three
		/// quarters of the box extent, keeps the cheapest, then refines it on that axis. Returns
		/// Double.MaxValue, with axis 0, when no tested plane leaves sampled triangles on both
		/// sides.
		/// </summary>
		private double SelectPlaneSah(CcBvhNode node, out int axis, out double minCost)
		{
			minCost = Double.MaxValue;
			double position = minCost;
			int a = 0;
			axis = 0;
			while (axis < 3)
			{
				double s = node.Box.Size[axis];
				for (var i = 0; i < 3; i++)
				{
					double p = node.Box.Min[axis] + (i + 1) * s / 4.0;
					double cost = EvaluateSahCost(node, axis, p);
					if (cost < minCost)
					{
						minCost = cost;
						position = p;
						a = axis;
					}
				}

				axis++;
			}

			axis = a;
			// Refinement starts at an eighth of the extent and halves four times, probing both
			// sides of the current best: for extent 8 and best plane 4 the probes are ±1, ±0.5,
			// ±0.25 and ±0.125, and the plane moves only when the cost drops.
			var delta = 0.5 * (node.Box.Max[axis] - node.Box.Min[axis]) / 4.0;

			for (var i = 0; i < 4; i++)
			{
				var pLow = position - delta;
				var pHigh = position + delta;
				var cost = EvaluateSahCost(node, axis, pLow);
				if (cost < minCost)
				{
					minCost = cost;
					position = pLow;
				}

				cost = EvaluateSahCost(node, axis, pHigh);
				if (cost < minCost)
				{
					minCost = cost;
					position = pHigh;
				}

				delta *= 0.5;
			}

			return position;
		}

		/// <summary>
		/// Estimates a plane's surface area heuristic cost from evenly spaced samples of the node's
		/// triangles. nSteps is at least 50, so 2000 triangles give stepSize 20 and 100 samples,
		/// while 30 triangles give stepSize 0.6 and visit some indices twice. Centers below
		/// position count left, all others right.
		/// </summary>
		private double EvaluateSahCost(CcBvhNode leaf, int axis, double position)
		{
			var l = 0;
			var r = 0;
			var lBox = CcBoundingBox.Empty;
			var rBox = CcBoundingBox.Empty;
			bool unsetL = true, unsetR = true;

			var nSteps = Math.Max(50, leaf.Count() / 20);
			double stepSize = (double)leaf.Count() / (double)nSteps;

			var j = leaf.First;
			var k = (double)leaf.First + 0.5;
			while (j <= leaf.Last)
			{
				if (Triangles[j].Center[axis] < position)
				{
					l++;
					if (unsetL)
					{
						lBox = Triangles[j].BoundingBox;
						unsetL = false;
					}
					else
					{
						lBox.Update(Triangles[j].BoundingBox);
					}
				}
				else
				{
					r++;
					if (unsetR)
					{
						rBox = Triangles[j].BoundingBox;
						unsetR = false;
					}
					else
					{
						rBox.Update(Triangles[j].BoundingBox);
					}
				}

				k += stepSize;
				j = (int)k;
			}

			double C_trav = 1;
			// Sample counts are divided by the full triangle count: for 2000 triangles and 100
			// samples, p_l + p_r is 0.05. The common factor does not change which plane of the
			// same node is cheaper.
			double p_l = (double)l / (double)leaf.Count();
			double p_r = (double)r / (double)leaf.Count();
			// A plane with an empty side among the samples gets the largest possible cost, so it
			// is never chosen.
			if (l == 0 || r == 0) return Double.MaxValue;
			double S_l = lBox.SurfaceArea;
			double S_r = rBox.SurfaceArea;
			// With C_trav = 1 this reduces to S_l * p_l + S_r * p_r.
			return (S_l * (1.0 - C_trav + C_trav * p_l) + S_r * (1.0 - C_trav + C_trav * p_r));
		}

		/// <summary>
		/// Reports whether the triangle intersects any stored triangle, returning at the first
		/// counted hit. Nodes are pruned by box overlap within tolerance, invalid triangles are
		/// skipped, and with selfIntersection set so are triangles that TouchesInMeshUsingIndices
		/// reports for the query. Hits whose polygon area is at most CcSettings.CoordinateTolerance
		/// do not count. On false, the outputs hold whatever the last tested pair wrote, or Unset
		/// and null if no pair was tested.
		/// </summary>
		public bool Intersects(CcTriangle triangle, bool selfIntersection, double tolerance, out CcPoint3d? intersectionPoint, out CcLineSegment? intersectionLine, out CcPolygon intersectionPolygon)
		{
			Stack<CcBvhNode> nodes = new Stack<CcBvhNode>();
			nodes.Push(Root);
			var box = triangle.BoundingBox;

			intersectionPoint = CcPoint3d.Unset;
			intersectionLine = CcLineSegment.Unset;
			intersectionPolygon = null;

			while (nodes.Count > 0)
			{
				var currentNode = nodes.Pop();
				var interiorNode = currentNode as CcBvhInteriorNode;
				if (CcBoundingBox.Overlap(currentNode.Box, box, tolerance))
				{
					if (interiorNode != null && !interiorNode.IsLeaf())
					{
						if (interiorNode.Front != null)
							nodes.Push(interiorNode.Front);
						if (interiorNode.Back != null)
							nodes.Push(interiorNode.Back);
					}
					else
					{
						for (var i = currentNode.First; i <= currentNode.Last; i++)
						{
							CcTriangle otherTriangle = Triangles[i];
							if (otherTriangle.IsValid)
							{
								// omit self-intersections
								if (selfIntersection && otherTriangle.TouchesInMeshUsingIndices(triangle))
								{
									continue;
								}

								// found intersection
								if (CcIntersection.TriangleTriangle(triangle, otherTriangle, tolerance, out intersectionPoint, out intersectionLine, out intersectionPolygon))
								{
									if (intersectionPolygon != null && intersectionPolygon.Area <= CcSettings.CoordinateTolerance)
									{
										// omit intersections with a very small area
										continue;
									}

									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Lazy pre-order walk that yields the box of every node, interior and leaf alike. Front is
		/// pushed last, so it is visited before Back, and the tree is read only as the caller
		/// enumerates.
		/// </summary>
		public IEnumerable<CcBoundingBox> GetAllBoundingBoxes()
		{
			// push root node to stack
			Stack<CcBvhNode> nodes = new Stack<CcBvhNode>();
			nodes.Push(Root);
			while (nodes.Count > 0)
			{
				// pop node from stack 
				var currentNode = nodes.Pop();

				// push children to stack

				if (currentNode is CcBvhInteriorNode)
				{
					var interiorNode = currentNode as CcBvhInteriorNode;
					if (interiorNode.Back != null)
					{
						nodes.Push(interiorNode.Back);
					}
					if (interiorNode.Front != null)
					{
						nodes.Push(interiorNode.Front);
					}
				}

				yield return currentNode.Box;
			}
		}

		/// <summary>
		/// Descends only into children whose boxes contain the point within tolerance. It returns
		/// the first leaf triangle relation that is OnVertex, OnEdge or Inside, and Outside when no
		/// reached triangle reports one. Back is pushed last, so that subtree is searched first.
		/// </summary>
		public PointRelation GetPointRelation(ref CcPoint3d point, double tolerance)
		{
			// push root node to stack
			Stack<CcBvhNode> nodes = new Stack<CcBvhNode>();
			nodes.Push(Root);
			while (nodes.Count > 0)
			{
				// pop node from stack 
				var currentNode = nodes.Pop();

				// push children to stack

				if (currentNode is CcBvhInteriorNode)
				{
					var interiorNode = currentNode as CcBvhInteriorNode;
					if (interiorNode.Front.Box.Contains(point, false, tolerance))
					{
						nodes.Push(interiorNode.Front);
					}
					if (interiorNode.Back.Box.Contains(point, false, tolerance))
					{
						nodes.Push(interiorNode.Back);
					}
				}
				else
				{
					for (var i = currentNode.First; i <= currentNode.Last; i++)
					{
						var pPosition = Triangles[i].GetPointRelation(ref point, tolerance);
						if (pPosition == PointRelation.OnVertex || pPosition == PointRelation.OnEdge || pPosition == PointRelation.Inside)
							return pPosition;
					}
				}
			}
			return PointRelation.Outside;
		}

		/// <summary>
		/// Records one relation, line parameter and u, v pair for every triangle in each reached
		/// leaf, so the four lists stay index-aligned. The result is Inside if any triangle reports
		/// Inside, otherwise Boundary if any does, otherwise Outside.
		/// </summary>
		public RayIntersectionRelation IntersectsLineSegment(CcLineSegment line, double tolerance, out List<RayIntersectionRelation> relations,
			out List<double> rayParameters, out List<double> us, out List<double> vs)
		{
			rayParameters = new List<double>();
			us = new List<double>();
			vs = new List<double>();
			relations = new List<RayIntersectionRelation>();

			// push root node to stack
			Stack<CcBvhNode> nodes = new Stack<CcBvhNode>();
			nodes.Push(Root);

			// absolute lineSegment tolerance
			var eps = CcSettings.ZeroTolerance;

			while (nodes.Count > 0)
			{
				// pop node from stack 
				var currentNode = nodes.Pop();
				// rI holds the box hit interval in segment parameters; the check below prunes
				// boxes hit only before the start or past the end, so T0 = 1.2 is skipped, while
				// eps lets values just past 0 or 1 through.
				if (CcIntersection.LineBoundingBox(line, currentNode.Box, tolerance, out var rI))
				{
					// cut off if t1 is smaller than 0 or t0 is greater than 1
					if (rI.T1 < -eps || rI.T0 > 1 + eps)
					{
						continue;
					}

					// push children to stack
					if (currentNode is CcBvhInteriorNode)
					{
						var interiorNode = currentNode as CcBvhInteriorNode;
						nodes.Push(interiorNode.Front);
						nodes.Push(interiorNode.Back);
					}
					else
					{
						for (var i = currentNode.First; i <= currentNode.Last; i++)
						{
							var relation = CcIntersection.TriangleLine(Triangles[i], line, tolerance, true, out var rP, out var u, out var v);
							relations.Add(relation);
							rayParameters.Add(rP);
							us.Add(u);
							vs.Add(v);
						}
					}
				}
			}

			if (relations.Any(r => r == RayIntersectionRelation.Inside))
				return RayIntersectionRelation.Inside;
			if (relations.Any(r => r == RayIntersectionRelation.Boundary))
				return RayIntersectionRelation.Boundary;
			return RayIntersectionRelation.Outside;
		}

		/// <summary>
		/// Works like IntersectsLineSegment, but tests boxes against the ray origin and direction
		/// with no tolerance and skips triangles found in skipTriangles by List.Contains equality.
		/// With exitOnBoundaryOrUnknownRelation set, the first Boundary or Unknown relation is
		/// returned at once without being added to the lists. Otherwise Unknown results are
		/// recorded but do not affect the result.
		/// </summary>
		public RayIntersectionRelation IntersectsRay(CcRay ray, double tolerance, bool exitOnBoundaryOrUnknownRelation,
			out List<RayIntersectionRelation> relations, out List<double> rayParameters, out List<double> us,
			out List<double> vs, List<CcTriangle> skipTriangles = null)
		{
			rayParameters = new List<double>();
			us = new List<double>();
			vs = new List<double>();
			relations = new List<RayIntersectionRelation>();

			// push root node to stack
			Stack<CcBvhNode> nodes = new Stack<CcBvhNode>();
			nodes.Push(Root);
			while (nodes.Count > 0)
			{
				// pop node from stack 
				var currentNode = nodes.Pop();

				if (!CcIntersection.RayBoundingBox(currentNode.Box, ray.Position, ray.Direction, out var _))
					continue;

				// push children to stack
				if (currentNode is CcBvhInteriorNode interiorNode)
				{
					nodes.Push(interiorNode.Front);
					nodes.Push(interiorNode.Back);
				}
				else
				{
					for (var i = currentNode.First; i <= currentNode.Last; i++)
					{
						var triangle = Triangles[i];
						if (skipTriangles != null && skipTriangles.Contains(triangle))
							continue;
						var relation = CcIntersection.TriangleRay(triangle, ray, false, tolerance, out var rP, out var u, out var v);
						if (exitOnBoundaryOrUnknownRelation)
						{
							if (relation == RayIntersectionRelation.Boundary || relation == RayIntersectionRelation.Unknown)
								return relation;
						}
						relations.Add(relation);
						rayParameters.Add(rP);
						us.Add(u);
						vs.Add(v);
					}
				}
			}

			if (relations.Any(r => r == RayIntersectionRelation.Inside))
				return RayIntersectionRelation.Inside;
			if (relations.Any(r => r == RayIntersectionRelation.Boundary))
				return RayIntersectionRelation.Boundary;
			return RayIntersectionRelation.Outside;
		}
	}
}
