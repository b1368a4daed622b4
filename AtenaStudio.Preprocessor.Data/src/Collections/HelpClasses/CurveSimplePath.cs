/*
 * Records an ordered list of curves and the point reached at its end, as a priority-queue node.
 * Unlike a set, the list keeps order and repeats, and Length is summed afresh on each read.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;

using CALMENO.GeometryLibrary.PriorityQueue;

using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.Collections.HelpClasses
{
  public class CurveSimplePath : FastPriorityQueueNode
  {
    private List<GmCurve> curves;
    private GmPoint  lastPoint;

    public CurveSimplePath(GmPoint lastPoint)
    {
      curves = new List<GmCurve>();
      this.lastPoint = lastPoint;
    }

    public CurveSimplePath(IEnumerable<GmCurve> curves, GmPoint lastPoint)
    {
      // ToList copies the input, so later changes to the caller's sequence do not affect the path.
      this.curves = curves.ToList();
      this.lastPoint = lastPoint;
    }

    public CurveSimplePath()
    {
      curves = new List<GmCurve>();
    }

    public List<GmCurve> Curves => curves;

    public GmPoint LastPoint => lastPoint;

    public float Length => (float)curves.Sum(c => c.Length);

    public void AddCurve(GmCurve curve, GmPoint lastPoint)
    {
      this.curves.Add(curve);
      this.lastPoint = lastPoint;
    }
  }
}
