/*
 * Builds an elliptical profile from two semi-axes, producing its boundary as two half-ellipse arcs
 * and a planar surface bounded by them. CreateEdges places the arcs in world XY, moved first by
 * Position and then by the caller's matrix, and CreateSurface reuses those edges and that plane.
 * Construction runs inside an errors-only message-log batch so failures can be read back
 * afterwards.
 */
using System.Collections.Generic;

namespace CALMENO.GeometryLibrary {
  public class CcEllipseProfile : CcParameterizedProfile {
    public CcEllipseProfile(CcProfileResultingType resultingType, double semiAxis1, double semiAxis2, string name = null)
    : base(resultingType, name) {
      SemiAxis1 = semiAxis1;
      SemiAxis2 = semiAxis2;
      // Validity is set once here, so both semi-axes must be positive at construction.
      IsValid = semiAxis1 > 0 && semiAxis2 > 0;
    }
    public CcEllipseProfile(CcProfileResultingType resultingType, CcPlane position, double semiAxis1, double semiAxis2, string name = null)
      : base(resultingType, position, name) {
      SemiAxis1 = semiAxis1;
      SemiAxis2 = semiAxis2;
      // This combines the value IsValid already holds with the positive semi-axis requirement.
      IsValid = IsValid && semiAxis1 > 0 && semiAxis2 > 0;
    }

    public override CcProfileType ProfileType { get { return CcProfileType.Ellipse; } }

    /// <summary>
    /// Gets the semi-axis 1 of the ellipse.
    /// </summary>
    public double SemiAxis1 { get; protected set; }

    /// <summary>
    /// Gets the semi-axis 2 of the ellipse.
    /// </summary>
    public double SemiAxis2 { get; protected set; }

    /// <summary>
    /// Both semi-axes are scaled by the same factor; for example, 10 and 4 at scale 0.5 become 5
    /// and 2.
    /// </summary>
    internal override CcProfile CreateDerived(CcPlane plane, double scale) {
      CcPlane position = GetDerivedPlane(plane);
      double semiAxis1 = SemiAxis1 * scale;
      double semiAxis2 = SemiAxis2 * scale;
      return new CcEllipseProfile(ResultingType, position, semiAxis1, semiAxis2, Name);
    }

    public override List<CcSimpleCurve> CreateEdges(ref CcTMatrix tMatrix, out CcPlane profilePlane) {
      profilePlane = CcPlane.WorldXY;
      CcEllipse ellipse = new CcEllipse(SemiAxis1, SemiAxis2);

      // Position is applied before tMatrix. A pure translation moves the plane directly instead of
      // going through a full transform.
      if (Position != CcPlane.WorldXY) {
        CcTMatrix positionTransMatrix = CcTMatrix.CreateOrthonormalFromXY(Position.Origin, Position.XAxis, Position.YAxis);
        if (positionTransMatrix.IsPureTranslation) {
          CcVector3d vector = positionTransMatrix.TranslationVector;
          profilePlane.Translate(ref vector);
        }
        else
          profilePlane.Transform(ref positionTransMatrix);
      }

      if (tMatrix != CcTMatrix.Identity) {
        if (tMatrix.IsPureTranslation) {
          CcVector3d vector = tMatrix.TranslationVector;
          profilePlane.Translate(ref vector);
        }
        else
          profilePlane.Transform(ref tMatrix);
      }

      CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
      CcEllipticArcCurve arcCurve1 = CcEllipticArcCurve.Create(profilePlane, SemiAxis1, SemiAxis2, 0, System.Math.PI);
      CcEllipticArcCurve arcCurve2 = CcEllipticArcCurve.Create(profilePlane, SemiAxis1, SemiAxis2, System.Math.PI, 2 * System.Math.PI);
      // Crossing the vertices makes the lower arc start where the upper arc ends and end where it
      // starts, so the two edges close the loop.
      arcCurve2.VertexAtStart = arcCurve1.VertexAtEnd;
      arcCurve2.VertexAtEnd = arcCurve1.VertexAtStart;
      CcMessageLog.EndBatch();
      // Errors only stop an attached debugger; the edges are returned either way.
      if (CcMessageLog.HasErrors) {
        string errorDetails = CcMessageLog.BatchErrorDetails();
        if (System.Diagnostics.Debugger.IsAttached)
          System.Diagnostics.Debugger.Break();
      }

      List<CcSimpleCurve> edges = new List<CcSimpleCurve> {
        arcCurve1,
        arcCurve2
      };
      return edges;
    }

    public override CcSurface CreateSurface(ref CcTMatrix tMatrix, out string errors) {
      errors = string.Empty;
      CcPlane ccPlane = CcPlane.WorldXY;
      // The out plane is the one the edges were built in, and it is stored on the surface.
      List<CcSimpleCurve> edges = CreateEdges(ref tMatrix, out ccPlane);

      CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
      CcPlanarSurface planarSurface = CcPlanarSurface.Create(new CcSimpleCurve[] { edges[0], edges[1] });
      CcMessageLog.EndBatch();

      if (planarSurface != null) {
        planarSurface.ProfilePlane = ccPlane;
        return planarSurface;
      }

      // On failure, errors receives a newline plus the batch details and null is returned; on
      // success errors stays empty.
      string errorDetails = CcMessageLog.BatchErrorDetails();
      errors += System.Environment.NewLine + errorDetails;
      if (System.Diagnostics.Debugger.IsAttached)
        System.Diagnostics.Debugger.Break();
      return null;
    }
  }
}
