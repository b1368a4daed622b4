/*
 * Records a path of curves grown from one point toward a target point, as a node in a priority
 * queue. Curves are kept in a set, so a curve added twice is stored once, and the total length is
 * recomputed after every change. The path is closed once its last reached point equals the target.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;

using CALMENO.GeometryLibrary.PriorityQueue;

using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.Collections.HelpClasses
{
  public class CurveLoopPath : FastPriorityQueueNode
  {
    private double length;
    private HashSet<GmCurve> curves;
    private GmPoint  lastPoint;
    private GmPoint  targetPoint;

    public CurveLoopPath(IEnumerable<GmCurve> curves, GmPoint lastPoint, GmPoint targetPoint)
    {
      this.curves = new HashSet<GmCurve>(curves);
      this.lastPoint = lastPoint;
      this.targetPoint = targetPoint; 
      updateLength();
    }

    /// <summary>
    /// The cached double sum is narrowed to float on read.
    /// </summary>
    public float Length => (float)length;

    public IEnumerable<GmCurve> Curves => curves;

    public IEnumerable<GmPoint> Vertices {
      get{
        if(curves == null)
          return null;
        // Shared endpoints of joined curves are collapsed, so an open chain of three joined curves
        // yields four points.
        var ret = new HashSet<GmPoint>();
        foreach(var c in curves) {
          ret.Add(c.StartPoint);
          ret.Add(c.EndPoint);
        }
        return ret;
      }
    }

    public GmPoint LastPoint => lastPoint;

    public GmPoint TargetPoint => targetPoint;

    public void AddCurves(IEnumerable<GmCurve> curves, GmPoint lastPoint)
    {
      foreach (var c in curves)
        this.curves.Add(c);
      this.lastPoint = lastPoint;
      updateLength();
    }

    public void AddCurve(GmCurve curve, GmPoint lastPoint)
    {
      this.curves.Add(curve);
      this.lastPoint = lastPoint;
      updateLength();
    }

    public bool ContainsCurve(GmCurve curve)
    {
      return curves.Contains(curve);
    }

    public bool IsClosed()
    {
      return lastPoint == targetPoint;
    }

    private void updateLength()
    { 
      // Summed from scratch rather than incremented, so a curve already in the set is not counted
      // twice.
      length = 0;
      foreach (var c in curves)
        length += c.Length;
    }

  }
}
