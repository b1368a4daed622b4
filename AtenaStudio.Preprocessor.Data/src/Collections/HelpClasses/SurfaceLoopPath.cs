/*
 * Grows a set of surfaces as a priority-queue node, tracking the most recently added surface and
 * caching the summed area after each change. Closure is decided by edge counts: the path is closed
 * when every boundary edge of its surfaces is shared by exactly two of them.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;

using CALMENO.GeometryLibrary.PriorityQueue;

using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.Collections.HelpClasses
{
  public class SurfaceLoopPath : FastPriorityQueueNode
  {
    private double area;
    private HashSet<GmSurface> _surfaces;
    private GmSurface _lastSurface;
    /// <summary>
    /// Starts empty; this class only hands it out through Vertices.
    /// </summary>
    private Dictionary<GmPoint, int> _vertices;

    public SurfaceLoopPath(IEnumerable<GmSurface> surfaces, GmSurface lastSurface)
    {
      _surfaces = new HashSet<GmSurface>(surfaces);
      _lastSurface = lastSurface;
      _vertices = new Dictionary<GmPoint, int>();
      updateArea();
    }

    public double Area => area;

    public IEnumerable<GmSurface> Surfaces => _surfaces;

    /// <summary>
    /// Only outer boundaries contribute, and the set collapses edges shared by neighbouring
    /// surfaces.
    /// </summary>
    public HashSet<GmSimpleCurve> Edges {
      get {
        if (_surfaces == null)
          return null;
        var ret = new HashSet<GmSimpleCurve>();
        foreach (var s in _surfaces) {
          foreach (var e in s.OuterBoundary.Edges) {
            ret.Add(e);
          }
        }
        return ret;
      }
    }
    
    public GmSurface LastSurface => _lastSurface;

    public Dictionary<GmPoint, int> Vertices => _vertices;

    /// <summary>
    /// Ratio of distinct vertices to vertex occurrences over all boundaries: two triangles sharing
    /// an edge give 6 occurrences and 4 distinct points, so 4 / 6 ≈ 0.67, and more sharing drives
    /// the value lower. With no surfaces both counts are 0 and the float division yields NaN.
    /// </summary>
    public float CalculatePriority() {
      int countVertices = 0;
      HashSet<GmPoint> vertices = new HashSet<GmPoint>();
      foreach (var s in _surfaces) {
        foreach (var ob in s.GetAllBoundaries())
          foreach (var p in ob.Vertices) {
            vertices.Add(p);
            countVertices++;
          }
      }
      return (float)vertices.Count / (float)countVertices;
    }

    private void updateArea()
    {
      area = _surfaces.Sum(s => s.Area);
    }

    public void AddSurfaces(IEnumerable<GmSurface> surfaces, GmSurface lastSurface)
    {
      foreach (var s in surfaces)
        _surfaces.Add(s);
      _lastSurface = lastSurface;
      updateArea();
    }

    public void AddSurface(GmSurface surface, GmSurface lastSurface)
    {
      _surfaces.Add(surface);
      _lastSurface = lastSurface;
      updateArea();
    }

    public bool ContainsSurface(GmSurface surface)
    {
      return _surfaces.Contains(surface);
    }

    public bool SameSurfacesInPath(SurfaceLoopPath path)
    {
      // A larger argument path cannot be a subset, so it is rejected before checking membership.
      if (path.Surfaces.Count() > _surfaces.Count)
        return false;
      foreach (var s in path.Surfaces)
        if (!_surfaces.Contains(s))
          return false;
      return true;
    }

    public bool IsClosed()
    {
      var dict = new Dictionary<GmCurve, int>();

      foreach (var s in _surfaces)
      {
        foreach(var ob in s.GetAllBoundaries())
          foreach (var c in ob.Edges)
            if (!dict.ContainsKey(c))
              dict[c] = 1;
            else
              dict[c] += 1;
      }
      // Six square faces of a cube use each of their twelve edges twice, giving true; dropping one
      // face leaves four edges counted once, giving false. An empty path has no edges and counts
      // as closed.
      return dict.All(p => p.Value == 2);
    }

  }
}
