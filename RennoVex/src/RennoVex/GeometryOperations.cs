namespace RennoVex;

/// <summary>
/// Geometry operations of the analysis kernel.
/// </summary>
public class GeometryOperations
{
    /// <summary>
    /// Fits a NURBS curve of the given degree to the sample points (x, y, z triples), overwriting
    /// the control points (x, y, z triples), weights and knots in place. The fitting is done by the
    /// native kernel; its stand-in fits nothing, so this reports failure and leaves the arrays as
    /// they are.
    /// </summary>
    public static bool FitNurbsCurve(int degree, ref double[] controlPoints, ref double[] weights, ref double[] knots,
        double[] samplePoints, FittingParams flags, ref double sumErrorBefore, ref double sumErrorAfter)
    {
        return false;
    }
}
