/*
 * Keeps a boundary loop as three lists and offers operations that keep them consistent.
 * LoadVerticesFromEdges derives the vertices from the edges and their orientation flags;
 * InvertEdgesOrientations and Duplicate call it after changing the edges, and SortEdges replaces
 * all three lists at once. The comparison methods match vertices and edges within a tolerance.
 * CanT3dExtrude checks that two loops' vertices correspond in the same cyclic order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
  /// <summary>
  /// A topologic representation of a surface boundary. The surface's boundary consists of <see cref="Edges"/>, <see cref="EdgesOrientations"/> and <see cref="Vertices"/>
  /// </summary>
  public sealed class CcSurfaceBoundary
  {
    #region private constructor

    public CcSurfaceBoundary()
    {
    }

    #endregion ctor + dtor

    #region CALMENO data

    /// <summary>
    /// Parallel to EdgesOrientations: flag i is true when edge i runs from its start to its end
    /// along the loop, as LoadVerticesFromEdges reads it.
    /// </summary>
    public List<CcSimpleCurve> Edges { get; internal set; } = new List<CcSimpleCurve>();
    public List<bool> EdgesOrientations { get; internal set; } = new List<bool>();
    public List<CcPoint> Vertices { get; internal set; } = new List<CcPoint>();

    #endregion CALMENO data

    #region CALMENO methods

    /// <summary>
    /// Requires non-empty lists and one orientation per edge; the vertex count is not tied to the
    /// edge count.
    /// </summary>
    public bool IsValid
    {
      get
      {
        if (Edges.Count <= 0 || Vertices.Count <= 0 || EdgesOrientations.Count <= 0 || EdgesOrientations.Count != Edges.Count)
        {
          return false;
        }

        return Vertices.All(v => v.IsValid) && Edges.All(c => c.IsValid);
      }
    }

    public CcVector3d NormalAtStart()
    {
      return PlaneAtStart().Normal;
    }

    /// <summary>
    /// Needs at least one edge. The plane passes through the point where edge 0 ends in loop
    /// direction and is spanned by edge 0's tangent there and edge 1's tangent at its loop start,
    /// each negated when its edge runs reversed.
    /// </summary>
    public CcPlane PlaneAtStart()
    {
      if (Edges.Count > 1)
      {
        CcVector3d tan0 = EdgesOrientations[0] ? Edges[0].TangentAtEnd : -Edges[0].TangentAtStart;
        CcVector3d tan1 = EdgesOrientations[1] ? Edges[1].TangentAtStart : -Edges[1].TangentAtEnd;

        return new CcPlane(EdgesOrientations[0] ? Edges[0].PointAtEnd : Edges[0].PointAtStart, tan0, tan1);
      }

      // only one edge in brep
      CcVector3d t0 = Edges[0].TangentAtEnd;
      CcVector3d t1 = Edges[0].TangentAtStart;
      return new CcPlane(Edges[0].PointAtEnd, t0, t1);
    }

    /// <summary>
    /// Leaves Vertices unchanged when the edge and flag counts differ. Each edge adds its ends in
    /// loop order and Distinct keeps the first occurrences, so the loop AB, BC, CA gives A, B, B,
    /// C, C, A and then A, B, C.
    /// </summary>
    public void LoadVerticesFromEdges()
    {
      if (Edges.Count != EdgesOrientations.Count)
      {
        return;
      }

      Vertices.Clear();
      for (int i = 0; i < Edges.Count; i++)
      {
        CcSimpleCurve edge = Edges[i];
        if (EdgesOrientations[i])
        {
          Vertices.Add(edge.VertexAtStart);
          Vertices.Add(edge.VertexAtEnd);
        }
        else
        {
          Vertices.Add(edge.VertexAtEnd);
          Vertices.Add(edge.VertexAtStart);
        }
      }
      Vertices = Vertices.Distinct().ToList();
    }

    /// <summary>
    /// Flips every flag, reverses both lists and moves the last item to the front, so the former
    /// first edge stays first: [E0, E1, E2] becomes [E0, E2, E1]. The vertices are then rebuilt for
    /// the reversed loop.
    /// </summary>
    public void InvertEdgesOrientations()
    {
      for (int i = 0; i < EdgesOrientations.Count; i++)
      {
        EdgesOrientations[i] = !EdgesOrientations[i];
      }

      Edges.Reverse();
      CcSimpleCurve edge = Edges.Last();
      Edges.RemoveAt(Edges.Count - 1);
      Edges.Insert(0, edge);

      EdgesOrientations.Reverse();
      bool or = EdgesOrientations.Last();
      EdgesOrientations.RemoveAt(EdgesOrientations.Count - 1);
      EdgesOrientations.Insert(0, or);

      LoadVerticesFromEdges();
    }

    public bool IsGeometricallySameAs(List<CcSimpleCurve> otherEdges, bool ignoreOrientation)
    {
      return IsGeometricallySameAs(otherEdges, ignoreOrientation, CcSettings.CoordinateTolerance);
    }


    /// <summary>
    /// Derives the other loop's distinct vertices from its edges. The vertex counts must match, and
    /// each of our vertices and edges needs some match within the tolerance. Matching is not
    /// one-to-one, and the edge counts are not compared.
    /// </summary>
    public bool IsGeometricallySameAs(List<CcSimpleCurve> otherEdges, bool ignoreOrientation, double tolerance)
    {
      if (otherEdges == null)
      {
        return false;
      }

      // Create unique vertices set

      List<CcPoint> otherVertices = new List<CcPoint>();
      foreach (CcSimpleCurve edge in otherEdges)
      {
        otherVertices.Add(edge.VertexAtStart);
        otherVertices.Add(edge.VertexAtEnd);
      }
      otherVertices = otherVertices.Distinct().ToList();

      // Vertices count:

      if (Vertices.Count != otherVertices.Count)
      {
        return false;
      }

      int equalCount = 0;

      for (int i = 0; i < Vertices.Count; i++)
      {
        for (int j = 0; j < otherVertices.Count; j++)
        {
          if (Vertices[i].IsGeometricallySameAs(otherVertices[j], ignoreOrientation, tolerance))
          {
            equalCount++;
            break;
          }
        }
      }

      if (Vertices.Count != equalCount)
      {
        return false;
      }

      equalCount = 0;

      for (int i = 0; i < Edges.Count; i++)
      {
        for (int j = 0; j < otherEdges.Count; j++)
        {
          if (Edges[i].IsGeometricallySameAs(otherEdges[j], ignoreOrientation, tolerance))
          {
            equalCount++;
            break;
          }
        }
      }

      if (Edges.Count != equalCount)
      {
        return false;
      }

      return true;
    }

    public bool IsGeometricallySameAs(CcSurfaceBoundary other, bool ignoreOrientation)
    {
      return IsGeometricallySameAs(other, ignoreOrientation, CcSettings.CoordinateTolerance);
    }
    /// <summary>
    /// Like the list overload, but uses other.Vertices directly instead of deriving vertices from
    /// edges.
    /// </summary>
    public bool IsGeometricallySameAs(CcSurfaceBoundary other, bool ignoreOrientation, double tolerance)
    {
      if (other == null)
      {
        return false;
      }

      // Vertices count:

      if (Vertices.Count != other.Vertices.Count)
      {
        return false;
      }

      int equalCount = 0;

      for (int i = 0; i < Vertices.Count; i++)
      {
        for (int j = 0; j < other.Vertices.Count; j++)
        {
          if (Vertices[i].IsGeometricallySameAs(other.Vertices[j], ignoreOrientation, tolerance))
          {
            equalCount++;
            break;
          }
        }
      }

      if (Vertices.Count != equalCount)
      {
        return false;
      }

      equalCount = 0;

      for (int i = 0; i < Edges.Count; i++)
      {
        for (int j = 0; j < other.Edges.Count; j++)
        {
          if (Edges[i].IsGeometricallySameAs(other.Edges[j], ignoreOrientation, tolerance))
          {
            equalCount++;
            break;
          }
        }
      }

      if (Edges.Count != equalCount)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// 2D only
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public bool CanT3dExtrude(CcSurfaceBoundary other)
    {
      if (Vertices.Count != other.Vertices.Count)
      {
        return false;
      }

      List<Tuple<CcPoint, CcPoint>> tuples = new List<Tuple<CcPoint, CcPoint>>();
      foreach (CcPoint ourPoint in Vertices)
      {
        double d = double.MaxValue;
        CcPoint otherPoint = null;
        foreach (CcPoint point in other.Vertices)
        {
          double od = (point.Location - ourPoint.Location).Length;
          if (od < d)
          {
            otherPoint = point;
            d = od;
          }
        }
        tuples.Add(new Tuple<CcPoint, CcPoint>(ourPoint, otherPoint));
      }

      // Now, walk this list. Maintain the order ...

      Tuple<CcPoint, CcPoint> firstTuple = tuples[0];
      // A single vertex is paired with itself, so the direction is decreasing and only the first
      // index is checked.
      Tuple<CcPoint, CcPoint> secondTuple = tuples.Count > 1 ? tuples[1] : tuples[0];

      int indexOfReferencePoint = other.Vertices.IndexOf(firstTuple.Item2);
      bool isIncreasing = other.Vertices.IndexOf(secondTuple.Item2) > indexOfReferencePoint;

      for (int i = 0; i < Vertices.Count; i++)
      {
        if (tuples[i].Item2 != other.Vertices[indexOfReferencePoint])
        {
          if (System.Diagnostics.Debugger.IsAttached)
          {
            System.Diagnostics.Debugger.Break();
          }
          return false;
        }
        if (isIncreasing)
        {
          indexOfReferencePoint += 1;
        }
        else
        {
          indexOfReferencePoint -= 1;
        }

        if (indexOfReferencePoint == other.Vertices.Count)
        {
          indexOfReferencePoint = 0;
        }
        if (indexOfReferencePoint < 0)
        {
          indexOfReferencePoint = other.Vertices.Count - 1;
        }
      }

      return true;
    }

    /// <summary>
    /// Parent links are kept on the edges, so each edge gets the surface added.
    /// </summary>
    public void AddParent(CcGeometryBase surface)
    {
      for (int i = 0; i < Edges.Count; i++)
      {
        Edges[i].AddParent(surface);
      }
    }
    public void RemoveParent(CcGeometryBase surface)
    {
      for (int i = 0; i < Edges.Count; i++)
      {
        Edges[i].RemoveParent(surface);
      }
    }

    /// <summary>
    /// Copies the vertices first and rewires each copied edge to the copied endpoints, so edges
    /// that shared a vertex still share its copy. An edge whose ends are not both in Vertices keeps
    /// its own copied ends. The copies get newEdgesParent, the flags are copied and the vertices
    /// are rebuilt from the new edges.
    /// </summary>
    public CcSurfaceBoundary Duplicate(CcGeometryBase newEdgesParent)
    {
      CcSurfaceBoundary newBoundary = new CcSurfaceBoundary();
      Dictionary<CcPoint, CcPoint> pointsDict = new Dictionary<CcPoint, CcPoint>();
      Dictionary<CcSimpleCurve, CcSimpleCurve> curvesDict = new Dictionary<CcSimpleCurve, CcSimpleCurve>();
      foreach (CcPoint ourPtr in Vertices)
      {
        pointsDict[ourPtr] = ourPtr.DuplicatePoint();
      }
      foreach (CcSimpleCurve ourCurve in Edges)
      {
        CcSimpleCurve newCurve = ourCurve.DuplicateCurve() as CcSimpleCurve;
        if (pointsDict.ContainsKey(ourCurve.VertexAtStart) && pointsDict.ContainsKey(ourCurve.VertexAtEnd))
        {
          CcPoint startPoint = pointsDict[ourCurve.VertexAtStart];
          CcPoint endPoint = pointsDict[ourCurve.VertexAtEnd];
          newCurve.ReplaceEndPoints(startPoint, endPoint, true, 0);
        }
        curvesDict[ourCurve] = newCurve;
      }

      newBoundary.Edges = curvesDict.Values.ToList();
      foreach (CcSimpleCurve curve in newBoundary.Edges)
      {
        curve.AddParent(newEdgesParent);
      }

      newBoundary.EdgesOrientations.AddRange(EdgesOrientations.ToArray());
      newBoundary.LoadVerticesFromEdges();

      return newBoundary;
    }

    /// <summary>
    /// Replaces all three lists together only when sorting succeeds; otherwise the boundary is left
    /// unchanged.
    /// </summary>
    public void SortEdges()
    {
      List<CcSimpleCurve> edges = CcCurvesHelper.SortCurves(Edges, out List<bool> edgesOrientations, out List<CcPoint> sortedVertices);
      if (edges != null)
      {
        Edges = edges;
        EdgesOrientations = edgesOrientations;
        Vertices = sortedVertices;
      }
    }

    #endregion CALMENO methods
  }
}
