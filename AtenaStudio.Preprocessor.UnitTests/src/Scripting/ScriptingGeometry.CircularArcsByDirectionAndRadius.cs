/*
 * Checks that the scripting language's circularArc command builds arcs, full circles and circular
 * surfaces by three methods. Each test feeds a multi-line script to
 * ScriptExecuteCommand.Instance.Execute and then reads the results from the shared
 * DataCenter.Instance. Global parameters defined earlier in a script serve as coordinates or a
 * radius in later commands. The tests check both the resolved geometry and that points keep the
 * parameter names as expressions. Since counts are asserted as absolute totals, each test assumes
 * the model is empty before its script runs, and each ends with
 * ScriptingCommon.UndoLastAndAsserts(true).
 */
namespace AtenaStudio.Preprocessor.UnitTests.Scripting;

using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using CALMENO.GeometryLibrary;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Linq;
using System.Text;

/// <summary>
/// Tests for several geometry operations in the scripting language.
/// </summary>
public partial class ScriptingGeometry
{
    /// <summary>
    /// Create circular arcs with method "StartDirectionAtStartEnd".
    /// </summary>
    [TestMethod]
    public void CreateCircularArcs_StartDirectionAtStartEnd()
    {
        var script = new StringBuilder();
        // directionAtStart is a point, and the tangent is that point minus startPoint: here
        // (1,-1.5)-(1,-0.5) = (0,-1). The centre (0,-0.5) is then 1 from both ends, which gives
        // the asserted 90° and radius 1.
        script.AppendLine("circularArc(method = \"StartDirectionAtStartEnd\", startPoint = [1, -0.5, 0], directionAtStart = [1, -1.5, 0], endPoint = [0, -1.5, 0], createCircle = \"False\", createCircularSurface = \"False\", name = \"my arc\") # id = 0"); 
        // The parameters are defined before the command that names them, so "x" and "y" can be
        // resolved when the second arc is built.
        script.AppendLine("globalParameter(equation = \"x = 0\") # id = 1");
        script.AppendLine("globalParameter(equation = \"y = 1\") # id = 2");
        script.AppendLine("circularArc(method = \"StartDirectionAtStartEnd\", startPoint = [0.5, 0, 0], directionAtStart = [\"x\", \"y\", 0], endPoint = [-1, 0.5, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 1");
        script.AppendLine("circularArc(method = \"StartDirectionAtStartEnd\", startPoint = [-0.7, 1.5, 0], directionAtStart = [-1.7, 1, 0], endPoint = [-1.9, 1.5, 0], createCircle = \"True\", createCircularSurface = \"True\") # id = 2");

        // The whole script runs in one call, so every later assert sees the state after all
        // commands.
        ScriptExecuteCommand.Instance.Execute(script.ToString());

        // Each plain arc adds two points and one curve, while an arc with createCircle adds two
        // points, two curves and one surface: 2+2+2 points, 1+1+2 curves.
        Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 6);
        Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 4);
        Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 1);
        Assert.AreEqual(DataCenter.Instance.GlobalParameters.Count, 2);

        // Entries are read by keys 1 to Count, so the first arc created is GmCurves[1].
        var arc1 = DataCenter.Instance.GmCurves[1] as GmCircularArcCurve;
        Assert.AreEqual(arc1.Name, "my arc");
        Assert.AreEqual(arc1.StartPoint.Location, new CcPoint3d(1, -0.5, 0));
        Assert.AreEqual(arc1.EndPoint.Location, new CcPoint3d(0, -1.5, 0));
        // Angle and radius are rounded to 5 places because they come from floating-point
        // construction.
        Assert.AreEqual(System.Math.Round(arc1.CcCircularArcCurve.AngleDegrees, 5), 90);
        Assert.AreEqual(System.Math.Round(arc1.CcCircularArcCurve.Radius, 5), 1);

        var parameterX = DataCenter.Instance.GlobalParameters[1];
        Assert.AreEqual(parameterX.Name, "x");
        Assert.AreEqual(parameterX.ExpressionResult, 0);

        var parameterY = DataCenter.Instance.GlobalParameters[2];
        Assert.AreEqual(parameterY.Name, "y");
        Assert.AreEqual(parameterY.ExpressionResult, 1);

        var arc2 = DataCenter.Instance.GmCurves[2] as GmCircularArcCurve;
        Assert.AreEqual(System.Math.Round(arc2.CcCircularArcCurve.AngleDegrees, 5), 90);
        // With x = 0 and y = 1 the tangent is (-0.5,1), so the centre is (-0.5,-0.5) and the
        // radius is sqrt(1.25) ≈ 1.11803. The start and end radii (1,0.5) and (-0.5,1) are
        // perpendicular, hence 90°.
        Assert.AreEqual(System.Math.Round(arc2.CcCircularArcCurve.Radius, 5), 1.11803);

        var surface1 = DataCenter.Instance.GmSurfaces[1];
        var curve3 = DataCenter.Instance.GmCurves[3] as GmCircularArcCurve;
        var curve4 = DataCenter.Instance.GmCurves[4] as GmCircularArcCurve;

        // The full circle is stored as two curves that both bound the one new surface and name it
        // as their parent.
        Assert.IsTrue(surface1.OuterBoundary.Edges.Contains(curve4));
        Assert.IsTrue(surface1.OuterBoundary.Edges.Contains(curve3));
        Assert.AreEqual(curve4.ParentSurfaces.First(), surface1);
        Assert.AreEqual(curve3.ParentSurfaces.First(), surface1);
        // Each half of the circle spans 180°.
        Assert.AreEqual(System.Math.Round(curve4.CcCircularArcCurve.AngleDegrees, 5), 180);
        Assert.AreEqual(System.Math.Round(curve3.CcCircularArcCurve.AngleDegrees, 5), 180);
        ScriptingCommon.UndoLastAndAsserts(true);
    }

    /// <summary>
    /// Create circular arcs with method "StartEndDirectionAtStart".
    /// </summary>
    [TestMethod]
    public void CreateCircularArcs_StartEndDirectionAtStart()
    {
        var script = new StringBuilder();
        // Same tangent rule with the end given second: the tangent (-0.5,-0.5) puts the centre at
        // (0.75,-0.25), so the radius is 0.75·√2 ≈ 1.0607 and the angle is 90°.
        script.AppendLine("circularArc(method = \"StartEndDirectionAtStart\", startPoint = [1.5, -1, 0], endPoint = [0, -1, 0], directionAtStart = [1, -1.5, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 0");
        script.AppendLine("circularArc(method = \"StartEndDirectionAtStart\", startPoint = [1.1, 0, 0], endPoint = [-0.4, 1.1, 0], directionAtStart = [0.8, 1, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 1");
        script.AppendLine("circularArc(method = \"StartEndDirectionAtStart\", startPoint = [-0.9, 0.5, 0], endPoint = [-1, -0.3, 0], directionAtStart = [-1.5, 0.1, 0], createCircle = \"True\", createCircularSurface = \"True\") # id = 2");
        script.AppendLine("globalParameter(equation = \"a = 1\") # id = 1");
        script.AppendLine("globalParameter(equation = \"b = 2\") # id = 2");
        // Parameters a = 1 and b = 2 give startPoint (1,2) and directionAtStart (1,3.6), so the
        // tangent is (0,1.6).
        script.AppendLine("circularArc(method = \"StartEndDirectionAtStart\", startPoint = [\"a\", \"b\", 0], endPoint = [-0.7, 2.1, 0], directionAtStart = [\"a\", 3.6, 0], createCircle = \"True\", createCircularSurface = \"True\") # id = 4");

        ScriptExecuteCommand.Instance.Execute(script.ToString());

        // Two plain arcs and two circles: 2·2 + 2·2 = 8 points, 1+1+2+2 = 6 curves, 2 surfaces.
        Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 8);
        Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 6);
        Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 2);
        Assert.AreEqual(DataCenter.Instance.GlobalParameters.Count, 2);

        var arc1 = DataCenter.Instance.GmCurves[1] as GmCircularArcCurve;
        Assert.AreEqual(arc1.StartPoint.Location, new CcPoint3d(1.5, -1, 0));
        Assert.AreEqual(arc1.EndPoint.Location, new CcPoint3d(0, -1, 0));
        Assert.AreEqual(System.Math.Round(arc1.CcCircularArcCurve.AngleDegrees, 5), 90);
        // Radius is compared at 4 places here, not 5.
        Assert.AreEqual(System.Math.Round(arc1.CcCircularArcCurve.Radius, 4), 1.0607);

        var parameterA = DataCenter.Instance.GlobalParameters[1];
        Assert.AreEqual(parameterA.Name, "a");
        Assert.AreEqual(parameterA.ExpressionResult, 1);

        var parameterB = DataCenter.Instance.GlobalParameters[2];
        Assert.AreEqual(parameterB.Name, "b");
        Assert.AreEqual(parameterB.ExpressionResult, 2);

        // Curve 3 is the first half of the circle made by the third command.
        var arc3 = DataCenter.Instance.GmCurves[3] as GmCircularArcCurve;
        Assert.AreEqual(System.Math.Round(arc3.CcCircularArcCurve.AngleDegrees, 5), 180);

        var surface2 = DataCenter.Instance.GmSurfaces[2];
        var curve5 = DataCenter.Instance.GmCurves[5] as GmCircularArcCurve;
        var curve6 = DataCenter.Instance.GmCurves[6] as GmCircularArcCurve;

        Assert.IsTrue(surface2.OuterBoundary.Edges.Contains(curve5));
        Assert.IsTrue(surface2.OuterBoundary.Edges.Contains(curve6));
        Assert.AreEqual(curve5.ParentSurfaces.First(), surface2);
        Assert.AreEqual(curve6.ParentSurfaces.First(), surface2);
        Assert.AreEqual(System.Math.Round(curve5.CcCircularArcCurve.AngleDegrees, 5), 180);
        Assert.AreEqual(System.Math.Round(curve6.CcCircularArcCurve.AngleDegrees, 5), 180);
        // The centre lies on the x-axis-parallel line through (1,2). Setting the distance to start
        // equal to the distance to (-0.7,2.1) gives an offset of -2.9/3.4 ≈ -0.85294, and both
        // halves share this radius.
        Assert.AreEqual(System.Math.Round(curve5.CcCircularArcCurve.Radius, 5), 0.85294);
        Assert.AreEqual(System.Math.Round(curve6.CcCircularArcCurve.Radius, 5), 0.85294);

        // Points 7 and 8 come from the last command, so point 7 is its start point. It must keep
        // "a" and "b" as expressions rather than only their values.
        var point7 = DataCenter.Instance.GmPoints[7];
        Assert.AreEqual(point7.ValueOrExpressionX.ExpressionObject.Expression, "a");
        Assert.AreEqual(point7.ValueOrExpressionX.ExpressionObject.Expression, parameterA.Name);
        Assert.AreEqual(point7.ValueOrExpressionY.ExpressionObject.Expression, "b");
        Assert.AreEqual(point7.ValueOrExpressionY.ExpressionObject.Expression, parameterB.Name);
        ScriptingCommon.UndoLastAndAsserts(true);
    }

    /// <summary>
    /// Create circular arcs with method "StartEndRadius".
    /// </summary>
    [TestMethod]
    public void CreateCircularArcs_StartEndRadius()
    {
        var script = new StringBuilder();
        script.AppendLine("circularArc(method = \"StartEndRadius\", startPoint = [1.3, -0.3, 0], endPoint = [0.8, -1.9, 0], radius = 1, radiusPoint = [-2.2, 3.7, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 0");
        script.AppendLine("globalParameter(equation = \"radius = 4\") # id = 1");
        // radius refers to the global parameter named "radius" by string, so the value 4 must be
        // resolved when this command runs.
        script.AppendLine("circularArc(method = \"StartEndRadius\", startPoint = [0.5, 1.6, 0], endPoint = [-0.3, 0, 0], radius = \"radius\", radiusPoint = [-2.7, 3.3, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 1");
        script.AppendLine("circularArc(method = \"StartEndRadius\", startPoint = [-1.3, 1.9, 0], endPoint = [-1.3, 1.3, 0], radius = 1, radiusPoint = [-1.9, 1.8, 0], createCircle = \"True\", createCircularSurface = \"True\", name = \"circle\") # id = 2");

        ScriptExecuteCommand.Instance.Execute(script.ToString());

        // Two plain arcs and one circle give 6 points, 4 curves and 1 surface.
        Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 6);
        Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 4);
        Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 1);
        Assert.AreEqual(DataCenter.Instance.GlobalParameters.Count, 1);

        var arc = DataCenter.Instance.GmCurves[1] as GmCircularArcCurve;
        Assert.AreEqual(arc.StartPoint.Location, new CcPoint3d(1.3, -0.3, 0));
        Assert.AreEqual(arc.EndPoint.Location, new CcPoint3d(0.8, -1.9, 0));
        Assert.AreEqual(System.Math.Round(arc.CcCircularArcCurve.AngleDegrees, 2), 113.89);
        Assert.AreEqual(System.Math.Round(arc.CcCircularArcCurve.Radius, 5), 1);

        var parameter = DataCenter.Instance.GlobalParameters[1];
        Assert.AreEqual(parameter.Name, "radius");
        Assert.AreEqual(parameter.ExpressionResult, 4);

        var arc2 = DataCenter.Instance.GmCurves[2] as GmCircularArcCurve;
        // Comparing to ExpressionResult ties the arc's radius to the parameter's value, not to a
        // hard-coded 4.
        Assert.AreEqual(System.Math.Round(arc2.CcCircularArcCurve.Radius, 5), parameter.ExpressionResult);

        var surface = DataCenter.Instance.GmSurfaces[1];
        var curve3 = DataCenter.Instance.GmCurves[3] as GmCircularArcCurve;
        var curve4 = DataCenter.Instance.GmCurves[4] as GmCircularArcCurve;

        // Both halves keep radius 1 even though the start and end points are only 0.6 apart.
        Assert.AreEqual(System.Math.Round(curve3.CcCircularArcCurve.Radius, 5), 1);
        Assert.AreEqual(System.Math.Round(curve4.CcCircularArcCurve.Radius, 5), 1);
        Assert.IsTrue(surface.OuterBoundary.Edges.Contains(curve4));
        Assert.IsTrue(surface.OuterBoundary.Edges.Contains(curve3));
        Assert.AreEqual(curve4.ParentSurfaces.First(), surface);
        Assert.AreEqual(curve3.ParentSurfaces.First(), surface);
        Assert.AreEqual(System.Math.Round(curve4.CcCircularArcCurve.AngleDegrees, 5), 180);
        Assert.AreEqual(System.Math.Round(curve3.CcCircularArcCurve.AngleDegrees, 5), 180);
        ScriptingCommon.UndoLastAndAsserts(true);
    }
}
