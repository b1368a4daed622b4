using System.Collections.Generic;

namespace CALMENO.GeometryLibrary.TinySpline {
  /// <summary>
  /// Plain data holder for a de Boor net; Points and Result are flat coordinate lists, Dim values
  /// per point.
  /// </summary>
  public class DeBoorNet {
    private double u;
    private int k;
    private double s;
    private int h;
    private int dim;
    private int nPoints;
    private List<double> points;
    private List<double> result;

    #region Constructors and destructors

    /// <summary>
    /// Constructs a de Boor net, similar to the return type of
    /// Spline::deBoorNet
    /// </summary>
    public DeBoorNet() {
      ToDefault();
    }
    /// <summary>
    /// Copy constructor for a de Boor net.
    /// </summary>
    /// <param name="other"> </param>
    public DeBoorNet(DeBoorNet other) {
      u = other.U;
      k = other.K;
      s = other.S;
      h = other.H;
      dim = other.Dim;
      nPoints = other.NPoints;
      // Copies the lists so the new net does not share them with other, but the copy throws if
      // either list is null, as after ToDefault.
      points = new List<double>(other.Points);
      result = new List<double>(other.Result);
    }
    #endregion

    /// <summary>
    /// The position within the knot vector of the given parameter $u$.
    /// </summary>
    public double U {
      get {
        return u;
      }
      set {
        u = value;
      }
    }
    /// <summary>
    /// The index of the knot segment within which the parameter u
    /// lies.
    /// </summary>
    public int K {
      get {
        return k;
      }
      set {
        k = value;
      }
    }
    /// <summary>
    /// *s* as explained in ts_bspline_split.
    /// </summary>
    public double S {
      get {
        return s;
      }
      set {
        s = value;
      }
    }
    public int H {
      get {
        return h;
      }
      set {
        h = value;
      }
    }
    /// <summary>
    /// The dimensionality of the control points of the spline
    /// that produced this net.
    /// </summary>
    public int Dim {
      get {
        return dim;
      }
      set {
        dim = value;
      }
    }
    /// <summary>
    /// The number of control points in the control point net.
    /// </summary>
    public int NPoints {
      get {
        return nPoints;
      }
      set {
        nPoints = value;
      }
    }
    public List<double> Points {
      get {
        return points;
      }
      set {
        points = value;
      }
    }
    public List<double> Result {
      get {
        return result;
      }
      set {
        result = value;
      }
    }
    /// <summary>
    /// Resets every field; Points and Result become null, not empty.
    /// </summary>
    public void ToDefault() {
      u = 0;
      k = 0;
      s = 0;
      h = 0;
      dim = 0;
      nPoints = 0;
      points = null;
      result = null;
    }
  }
}
