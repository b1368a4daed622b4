using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// A tree with triangular leaves made on a strip of geometry with an extended bounding box that enables faster searches and work on shapes
    /// </summary>
    public class GmBvh
    {
        /// <summary>
        /// Nodes with fewer items than this, or at MaxTreeDepth, stay leaves; with 30 a node of 29
        /// leaves is not split.
        /// </summary>
        public readonly int MaxItemsPerLeaf = 30;
        public readonly int MaxTreeDepth = 15;
        /// <summary>
        /// Initialize root node of the BVH
        /// </summary>
        /// <param name="leafs">Leafs of BVH tree</param>
        /// <param name="splitType">Type of a node split method</param>
        public GmBvh(GmBvhLeaf[] leafs, CcBvhSplitType splitType)
        {
            Leafs = leafs;
            NumberOfLeafs = leafs.Length;
            SplitType = splitType;
            BvhNodeId = 0;

            // The root takes id 0 and spans the whole leaf array; every later node takes the next
            // id from BvhNodeId.
            Root = new CcBvhNode(BvhNodeId++);
            // Throws if leafs is empty, because SetupBoundingBox calls First().
            Root.Box = SetupBoundingBox(Leafs);
            Root.Depth = 0;
            Root.First = 0;
            Root.Last = NumberOfLeafs - 1;
            Statics = new CcBvhStatics();
            // The counter starts at zero and is increased only when a node is kept as a leaf
            // during construction.
            Statics.NumberOfLeafs = 0;
            Statics.NumberOfNodes = 1;
            DiagonalLength = Root.Box.Diagonal.Length;

            Construct();
        }

        /// <summary>
        /// Root is the first interior node in hierarchy, that can be 
        /// a leaf if the whole hierarchty is built
        /// </summary>
        public CcBvhNode Root { get; private set; }

        /// <summary>
        /// Number of triangles in all nodes
        /// </summary>
        public int NumberOfLeafs { get; private set; }

        /// <summary>
        /// A leaves that connects the geometry
        /// </summary>
        public GmBvhLeaf[] Leafs { get; private set; }

        /// <summary>
        /// Method of BVH hierarchy split
        /// </summary>
        public CcBvhSplitType SplitType { get; private set; }

        /// <summary>
        /// The diagonal of the root bonding box
        /// </summary>
        public double DiagonalLength { get; private set; }

        /// <summary>
        /// Identification numbering to be used for nodes
        /// </summary>
        public int BvhNodeId { get; private set; }

        /// <summary>
        /// Some statistical data about the hierarchy
        /// </summary>
        public CcBvhStatics Statics { get; private set; }

        /// <summary>
        /// The bounding box of this BVH hierarchy
        /// </summary>
        public CcBoundingBox SetupBoundingBox(GmBvhLeaf[] leafs)
        {
            // The first leaf's box is updated in place and so may be changed if BoundingBox
            // returns a shared instance.
            CcBoundingBox box = leafs.First().BoundingBox;

            for (int i = 1; i < leafs.Length; ++i)
            {
                box.Update(leafs[i].BoundingBox);
            }

            return box;
        }

        /// <summary>
        /// Constructs this hierarchy depending on periodically changeable factors
        /// </summary>
        public void Construct()
        {
            // The iterative build is used, so deep trees do not depend on recursion depth.
            Root = SubdivideNode2(Root);
        }

        /// <summary>
        /// Splits the node to two subnodes by given split method
        /// </summary>
        /// <param name="leaf">A leaf to split</param>
        public CcBvhNode SubdivideNode(CcBvhNode leaf)
        {
            // Reason why termination criteria are here
            if (leaf.Count() < MaxItemsPerLeaf || leaf.Depth == MaxTreeDepth)
            {
                ++Statics.NumberOfLeafs;
                return leaf;
            }

            int axis = leaf.Box.Diagonal.DrivingAxis;
            var split = 0;

            // Compute middle of the node
            switch (SplitType)
            {
                // FAST
                // Spatial median by geometric midpoint spatially only uses the position in space
                // and splits the node as evenly in space as possible. This method is suitable
                // for big environments, but may cause perform poorly if large clusters of
                // geometry appear on one end and only a few triangles exist on the other.
                case CcBvhSplitType.SpatialMedian:
                    split = SortTrianglesSpatialMedian(leaf, axis);

                    // Falls back to the object median when either side gets under 5 percent of the
                    // items; for 100 items that means under 5 on one side.
                    if (split - leaf.First < leaf.Count() / 20 || leaf.Last - split < leaf.Count() / 20)
                    {
                        split = SortTrianglesObjectMedian(leaf, axis);
                    }

                    break;
                // SLOW
                // Object median performs a full sort of vertices along the longest axis and
                // then finds the halfway vertex. It creates a tree with a good balance of geometry
                // on both sides of the tree, but is more expensive to construct, per node and since
                // it is a sorting (not a spatial) split, the AABBs on equal levels may overlap quite
                // a bit.
                case CcBvhSplitType.ObjectMedian:
                    split = SortTrianglesObjectMedian(leaf, axis);

                    break;
                // FAST
                // For the Surface Area Heuristic, we calculate the cost of the split using the
                // surface area of the two children relative to the parent. We pick the smallest
                // cost, and if the corresponding node is smaller than the originally calculated
                // split pos, we create a new split pos on that location and sort the
                // BVH on that new split pos. The cost function gives us the best estimate
                // we have at the moment of the best position to split at and as such gives us
                // a good tree structure at all times. SAH has also proven most efficient in
                // terms of real-time raytracing performance.
                case CcBvhSplitType.SAH:
                    double posSah = SelectPlaneSah(leaf, out axis, out _);
                    if (posSah != Double.MaxValue)
                    {
                        split = SortTriangles(leaf, axis, posSah);
                    }
                    else
                    {
                        split = SortTrianglesObjectMedian(leaf, axis);
                    }

                    break;
            }

            // Recursion to children
            Statics.NumberOfNodes += 2;

            CcBvhNode leftNode = new CcBvhNode(BvhNodeId++);
            CcBvhNode rightNode = new CcBvhInteriorNode(BvhNodeId++);

            rightNode.Axis = axis;
            rightNode.Box = leaf.Box;
            rightNode.Depth = leaf.Depth;
            rightNode.First = leaf.First;
            rightNode.Last = leaf.Last;

            ((CcBvhInteriorNode)rightNode).Back = leaf;
            ((CcBvhInteriorNode)rightNode).Front = leftNode;

            leftNode.First = split + 1;
            leftNode.Last = leaf.Last;
            leftNode.Depth = leaf.Depth + 1;

            leaf.Last = split;
            ++leaf.Depth;

            UpdateNodeBox(((CcBvhInteriorNode)rightNode).Back);
            UpdateNodeBox(((CcBvhInteriorNode)rightNode).Front);

            ((CcBvhInteriorNode)rightNode).Back = SubdivideNode(((CcBvhInteriorNode)rightNode).Back);
            ((CcBvhInteriorNode)rightNode).Front = SubdivideNode(((CcBvhInteriorNode)rightNode).Front);

            return rightNode;
        }

        /// <summary>
        /// Splits are done in place: each split node stays on the back side with the upper index
        /// range, and a new interior node takes over its place under the parent.
        /// </summary>
        private CcBvhNode SubdivideNode2(CcBvhNode leaf)
        {
            var stack = new Stack<CcBvhNode>();
            stack.Push(leaf);
            CcBvhNode root = leaf;
            int axis;
            int split;
            bool calculateRoot = true;

            while (stack.Count > 0)
            {
                var node = stack.Pop();

                // Reason why termination criteria are here
                if (node.Count() < MaxItemsPerLeaf || node.Depth == MaxTreeDepth)
                {
                    ++Statics.NumberOfLeafs;

                    continue;
                }

                // Compute middle of the node
                ComputeSplit(node, out split, out _, out axis);

                // Recursion to children
                Statics.NumberOfNodes += 2;

                CcBvhNode leftNode = new CcBvhNode(BvhNodeId++);
                var rightNode = new CcBvhInteriorNode(BvhNodeId++);

                rightNode.Axis = axis;
                rightNode.Box = node.Box;
                rightNode.Depth = node.Depth;
                rightNode.First = node.First;
                rightNode.Last = node.Last;
                // The new interior node inherits the parent link so the parent's child pointer can
                // be moved to it below.
                rightNode.Parent = node.Parent;

                rightNode.Back = node;
                rightNode.Front = leftNode;

                // The new front node takes the range First..split and the old node keeps
                // split+1..Last, so the two ranges together cover the parent range exactly once.
                leftNode.First = rightNode.First;
                leftNode.Last = split;
                leftNode.Parent = rightNode;
                leftNode.Depth = rightNode.Depth + 1;


                rightNode.Back.First = split + 1;
                rightNode.Back.Last = rightNode.Last;
                rightNode.Back.Parent = rightNode;
                rightNode.Back.Depth = rightNode.Depth + 1;


                if (rightNode.Parent != null)
                {
                    // The child side is found by comparing ranges: a range that starts where the
                    // parent's starts is the front child.
                    if (rightNode.First == rightNode.Parent.First)
                    {
                        (rightNode.Parent as CcBvhInteriorNode).Front = rightNode;
                    }
                    else
                    {
                        (rightNode.Parent as CcBvhInteriorNode).Back = rightNode;
                    }
                }

                UpdateNodeBox(rightNode.Back);
                UpdateNodeBox(rightNode.Front);

                // Front is pushed last so it is split first; the order does not change the tree
                // shape, only the order of ids.
                stack.Push(rightNode.Back);
                stack.Push(rightNode.Front);

                // Only the first split replaces the root; if the root is never split it is
                // returned as the single leaf.
                if (calculateRoot)
                {
                    calculateRoot = false;
                    root = rightNode;
                }
            }

            return root;
        }

        private void UpdateNodeBox(CcBvhNode leaf)
        {
            // The box is built from mesh vertices, not leaf bounding boxes, so it can be tighter
            // than the boxes used in SetupBoundingBox.
            CcBoundingBox box = new CcBoundingBox(Leafs[leaf.First].Vertices);

            for (int i = leaf.First + 1; i <= leaf.Last; i++)
            {
                foreach (CcPoint3d p in Leafs[i].Vertices)
                {
                    box.Update(p);
                }
            }

            leaf.Box = box;
        }

        private void ComputeSplit(CcBvhNode node, out int split, out double pos, out int axis)
        {
            split = -1;
            pos = -1;
            axis = node.Box.Diagonal.DrivingAxis;

            switch (SplitType)
            {
                case CcBvhSplitType.SpatialMedian:
                    split = SortTrianglesSpatialMedian(node, axis);
                    pos = node.Box.Center[axis];

                    // A midpoint that leaves every item on one side would give an empty child, so
                    // the object median is used instead.
                    if (split == node.Last || split == node.First - 1)
                    {
                        split = SortTrianglesObjectMedian(node, axis);
                    }

                    break;
                case CcBvhSplitType.ObjectMedian:
                    split = SortTrianglesObjectMedian(node, axis);
                    break;
                case CcBvhSplitType.SAH:
                    pos = SelectPlaneSah(node, out axis, out _);

                    if (pos != Double.MaxValue)
                    {
                        split = SortTriangles(node, axis, pos);
                    }

                    // A plane that leaves every item on one side would give an empty child and an
                    // endless split, so the object median is used instead.
                    if (pos == Double.MaxValue || split == node.Last || split == node.First - 1)
                    {
                        split = SortTrianglesObjectMedian(node, axis);
                    }

                    break;
                // None has no split rule, so construction fails rather than building a degenerate
                // tree.
                case CcBvhSplitType.None:
                default:
                    throw new NotSupportedException($"BVH split type {SplitType} is not supported.");
            }
        }

        // This method sorts the axis between left and right by splitting
        // the BVH cluster by a geometric midpoint in space.
        private int SortTrianglesSpatialMedian(CcBvhNode leaf, int axis)
        {
            return SortTriangles(leaf, axis, leaf.Box.Center[axis]);
        }

        // This method sorts the axis between left and right by splitting the
        // BVH cluster by the median object count, i.e., half the axis are in
        // left, else right.
        private int SortTrianglesObjectMedian(CcBvhNode leaf, int axis)
        {
            int first = leaf.First;
            int last = leaf.Last;
            // Quickselect: the loop narrows first..last until the item at middle is in place along
            // the axis, then returns middle as the last index of the lower half.
            int middle = (first + last) / 2;

            while (first < last)
            {
                int left = first;
                int right = last;
                // The pivot is read by value before swapping, so moving its element does not
                // change the comparison.
                double pivot = Leafs[(first + last) / 2].Center[axis];

                // Partition the axis with QuickSort in place, effectively creating a
                // left and pivot side.
                while (true)
                {
                    while (Leafs[left].Center[axis] < pivot) ++left;
                    while (pivot < Leafs[right].Center[axis]) --right;

                    if (left > right) break;
                    Swap(Leafs, left, right);

                    ++left;
                    --right;
                }

                if (left < middle)
                {
                    first = left;
                }
                else
                {
                    last = right;
                }
            }

            return middle;
        }

        private static void Swap<T>(T[] list, int fstIndex, int secIndex)
        {
            // Out-of-range indices are ignored rather than thrown.
            if (fstIndex < 0 || fstIndex > list.Length - 1 || secIndex < 0 || secIndex > list.Length - 1) return;

            T buffer = list[fstIndex];
            list[fstIndex] = list[secIndex];
            list[secIndex] = buffer;
        }

        // This method sorts the axis between left and right by sorting the
        // axis by the midpoint of the bounding box on the given axis.
        private int SortTriangles(CcBvhNode leaf, int axis, double position)
        {
            int left = leaf.First;
            int right = leaf.Last;

            // Use partition based on a midpoint, much like quicksort,
            // sorting the axis in-place.
            while (true)
            {
                // Move the left alement to the right until the center axis
                // is hit.
                while (left <= leaf.Last && Leafs[left].Center[axis] < position) ++left;

                // Move the right alement to the left until the center axis
                // is hit.
                while (right >= leaf.First && position < Leafs[right].Center[axis]) --right;

                // If the elements are on the wrong sides, swap.
                if (left < right)
                {
                    Swap(Leafs, left, right);

                    ++left;
                    --right;
                }
                else
                {
                    // Break when the elements cross. The right element holds
                    // the index that we need to return, since everything to
                    // the right of this side will be the right child node.
                    break;
                }
            }

            // Returns the last index on the lower side; First-1 means nothing lies below the plane
            // and Last means nothing above it.
            return right;
        }

        // Select the axis along the surface area will be minimized and use it as a
        // separation plane, dividing the node's triangles into left and right nodes.
        private double SelectPlaneSah(CcBvhNode node, out int axis, out double minCost)
        {
            int splitDim = 0;
            minCost = Double.MaxValue;
            double pos = minCost;

            // Coarse testing with SAH
            for (axis = 0; axis < 3; ++axis)
            {
                double stepLengthInAxis = node.Box.Size[axis];

                for (int splitPlane = 0; splitPlane < 3; ++splitPlane)
                {
                    // Coarse pass tries planes at a quarter, half and three quarters of each axis,
                    // for 9 candidates.
                    double xSplit = node.Box.Min[axis] + (splitPlane + 1) * stepLengthInAxis / 4;
                    double cost = EvaluateSahCost(node, axis, xSplit);

                    if (cost < minCost)
                    {
                        minCost = cost;
                        pos = xSplit;
                        splitDim = axis;
                    }
                }
            }

            // Fine testing with SAH
            axis = splitDim;
            // Fine pass starts with a step of one eighth of the box size and halves it four times
            // around the best plane, so the last step is 1/64 of the size.
            double stepSize = 0.5 * (node.Box.Max[axis] - node.Box.Min[axis]) / 4.0;

            for (int i = 0; i < 4; ++i)
            {
                double xSplit0 = pos - stepSize;
                double xSplit1 = pos + stepSize;

                double cost = EvaluateSahCost(node, axis, xSplit0);

                if (cost < minCost)
                {
                    minCost = cost;
                    pos = xSplit0;
                }

                cost = EvaluateSahCost(node, axis, xSplit1);

                if (cost < minCost)
                {
                    minCost = cost;
                    pos = xSplit1;
                }

                stepSize = 0.5 * stepSize;
            }

            // Returns Double.MaxValue when no candidate had items on both sides.
            return pos;
        }

        // This method evaluates the cost of a surface area hueristic split
        // along an axis. The cost is the surface area heuristic of the child
        // subnodes.
        private double EvaluateSahCost(CcBvhNode leaf, int axis, double position)
        {
            int left = 0;
            int right = 0;
            CcBoundingBox boundsLeft = CcBoundingBox.Empty;
            CcBoundingBox boundsRight = CcBoundingBox.Empty;
            bool initLeft = true;
            bool initRight = true;
            // Cost is estimated from a sample: at least 50 items, or 1 in 20 for large nodes. With
            // 2000 items, step is 100 and stride 20, so every 20th item is read.
            int step = Math.Max(50, leaf.Count() / 20);
            double stride = leaf.Count() / (double)step;
            int first = leaf.First;
            // Starting at half a stride centers each sample in its stride.
            double k = leaf.First + 0.5;

            while (first <= leaf.Last)
            {
                if (Leafs[first].Center[axis] < position)
                {
                    ++left;
                    if (initLeft)
                    {
                        boundsLeft = Leafs[first].BoundingBox;
                        initLeft = false;
                    }
                    else
                    {
                        boundsLeft.Update(Leafs[first].BoundingBox);
                    }
                }
                else
                {
                    ++right;
                    if (initRight)
                    {
                        boundsRight = Leafs[first].BoundingBox;
                        initRight = false;
                    }
                    else
                    {
                        boundsRight.Update(Leafs[first].BoundingBox);
                    }
                }

                k += stride;
                first = (int)k;
            }

            // With this value at 1, each child cost reduces to its surface area times the fraction
            // of items in it.
            double oneOverAlpha = 1d; //Traversal (1.0) / Triangle (2.0) costs
            double probabilityLeft = (double)left / leaf.Count();
            double probabilityRight = (double)right / leaf.Count();

            // A plane with an empty side is rejected by giving it the largest cost.
            if (left == 0 || right == 0)
            {
                return Double.MaxValue;
            }

            double boundsArea = boundsLeft.SurfaceArea;
            double boundsArea2 = boundsRight.SurfaceArea;

            // SAH(i) = SA(left cluster) * Traversal(1.0) + SA(right cluster) * Triangle(2.0)
            return boundsArea * (1.0 - oneOverAlpha + oneOverAlpha * probabilityLeft) +
                   boundsArea2 * (1.0 - oneOverAlpha + oneOverAlpha * probabilityRight);
        }

        /// <summary>
        /// Gets all bounding boxes in BVH tree with depth iteration
        /// </summary>
        public IEnumerable<CcBoundingBox> GetAllBoundingBoxes()
        {
            var nodes = new Stack<CcBvhNode>();
            nodes.Push(Root);

            while (nodes.Count > 0)
            {
                var node = nodes.Pop();

                // Interior nodes yield their own box as well as their children's, so boxes of
                // nested levels overlap in the output.
                if (node is CcBvhInteriorNode)
                {
                    var interiorNode = node as CcBvhInteriorNode;

                    if (interiorNode.Back != null)
                    {
                        nodes.Push(interiorNode.Back);
                    }

                    if (interiorNode.Front != null)
                    {
                        nodes.Push(interiorNode.Front);
                    }
                }

                yield return node.Box;
            }
        }

        public PointRelation GetPointRelation(ref CcPoint3d point, double tolerance)
        {
            var stack = new Stack<CcBvhNode>();
            stack.Push(Root);

            while (stack.Count > 0)
            {
                var node = stack.Pop();

                if (node is CcBvhInteriorNode)
                {
                    var interiorNode = node as CcBvhInteriorNode;

                    // Both children are visited when the point lies in both boxes, since sibling
                    // boxes may overlap.
                    if (interiorNode.Front.Box.Contains(point, false, tolerance))
                    {
                        stack.Push(interiorNode.Front);
                    }
                    
                    if (interiorNode.Back.Box.Contains(point, false, tolerance))
                    {
                        stack.Push(interiorNode.Back);
                    }
                }
                else
                {
                    for (int i = node.First; i <= node.Last; i++)
                    {
                        var relation = CcGeometryRelationDetector.GetGeneralPointRelation(Leafs[i].ParentCcGeometry, ref point, tolerance);

                        // The first leaf that reports any of these three relations decides the
                        // answer; all other results are ignored and the search goes on.
                        if (relation == PointRelation.OnSurface || relation == PointRelation.Outside || relation == PointRelation.Inside)
                        {
                            return relation;
                        }
                    }
                }
            }

            // OutFar is returned when no leaf box contains the point or no leaf gave a decisive
            // relation.
            return PointRelation.Unknown;
        }

        /// <summary>
        /// Does the ray intersect any geometrical shape in the Bounding Volume Hierarchy
        /// </summary>
        /// <param name="ray">Ray to intersect</param>
        /// <param name="pointTolerance">Tolerance used for gmPoint geometry intersection</param>
        /// <param name="curveTolerance">Tolerance used for curve geometry intersection</param>
        /// <param name="surfaceLineTolerance">Tolerance used for surface geometry intersection</param>
        /// <param name="solidLineTolerance">Tolerance used for solid geometry intersection</param>
        /// <param name="interface2dLineTolerance">Tolerance used for interface2d geometry intersection</param>
        /// <param name="interface3dLineTolerance">Tolerance used for interface3d geometry intersection</param>
        /// <param name="solidMode">Is solid mode enabled, which allows surface line free intersection</param>
        /// <param name="rayParameters">If the ray intersects anything, this parameter shows those parameters</param>
        /// <param name="intersectedGeometry">If the ray intersects anything, this parameter shows the intersected geometry objects</param>
        /// <returns>Do the ray intersects any volume limited with given surface geometry</returns>
        public bool IntersectsRay(CcRay ray, double pointTolerance, double curveTolerance, double surfaceLineTolerance, double solidLineTolerance, double interface2dLineTolerance, double interface3dLineTolerance, bool solidMode, out List<double> rayParameters, out List<GmObject> intersectedGeometry)
        {
            rayParameters = new List<double>();
            intersectedGeometry = new List<GmObject>();

            var stack = new Stack<CcBvhNode>();
            stack.Push(Root);
            CcPoint3d point = default;

            while (stack.Count > 0)
            {
                var node = stack.Pop();

                // Only nodes whose box is hit by the ray are opened; point is only a scratch
                // output here.
                if (CcIntersection.RayBoundingBox(node.Box, ray.Position, ray.Direction, out point))
                {
                    if (node is CcBvhInteriorNode)
                    {
                        var interiorNode = node as CcBvhInteriorNode;

                        stack.Push(interiorNode.Front);
                        stack.Push(interiorNode.Back);
                    }
                    else
                    {
                        for (int i = node.First; i <= node.Last; i++)
                        {
                            var leaf = Leafs[i];

                            if (leaf.IntersectsRay(ray, pointTolerance, curveTolerance, surfaceLineTolerance, solidLineTolerance, interface2dLineTolerance, interface3dLineTolerance, solidMode, out var parameters))
                            {
                                // Parameters of all hit leaves are added to one flat list, so
                                // counts in the two lists need not match and the values are
                                // unsorted.
                                intersectedGeometry.Add(leaf.ParentGeometry);
                                rayParameters.AddRange(parameters);
                            }
                        }
                    }
                }
            }

            // A hit that returns an empty parameter array is not counted, even though its geometry
            // is still added to intersectedGeometry.
            return rayParameters.Count > 0;
        }

    }
}
