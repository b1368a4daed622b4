/*
 * Runs geometry scripts through the script executor and checks the resulting model in the shared
 * data store. Each test builds script text, runs it with ScriptExecuteCommand.Instance.Execute,
 * then checks counts and links among the surfaces, solids, curves and points held by
 * DataCenter.Instance. Every test except the last ends with
 * ScriptingCommon.UndoLastAndAsserts(true). DataCenter and ScriptManager are shared instances, so
 * the ids and counts asserted here depend on the state each test starts from.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting;

public partial class ScriptingGeometry
{
    /// <summary>
    /// Builds a surface and a closed loop of 14 curves, trims surface 1 with that loop to get
    /// surface 2, then cuts a four-curve hole in surface 2 to get surface 3. It checks the links in
    /// both directions: background to trim, and trim to hole.
    /// </summary>
    [TestMethod]
    public void TrimAndHoleSurface()
    {
        var script = new StringBuilder();
        // Later commands address points, curves and surfaces by numeric id, so inserting or
        // reordering any command shifts the ids that every following line relies on.
        script.AppendLine("circularArc(method = \"CenterStartAngle\", centerPoint = [0, 0, 0], startPoint = [1.5, 0, 0], angleInDegrees = 77.005, anglePoint = [0.3, 1.3, 0], createCircle = \"False\", createCircularSurface = \"True\") # id = 0");
        // The sweep vector is endPoint minus startPoint, [0, 0, 2], so curve 1 is extruded 2 units
        // along z with surfaces created.
        script.AppendLine("translate(startPoint = [0, -1.5, -0.5], endPoint = [0, -1.5, 1.5], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", respectLayers = \"True\", curves = [1])");
        // With extrude False and copies = 1, curve 3 is copied once by [0, 0, -0.5] instead of
        // being swept.
        script.AppendLine("translate(startPoint = [0, -0.9, 1.8], endPoint = [0, -0.9, 1.3], copies = 1, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [3])");
        // Copies curve 1 once by [0, 0, 0.5].
        script.AppendLine("translate(startPoint = [0, -0.8, 0.4], endPoint = [0, -0.8, 0.9], copies = 1, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [1])");
        // Each of curves 5 and 6 is split into 6 pieces, which creates the curve ids used below.
        script.AppendLine("curvesSubdivide(curves = [5, 6], divisions = 6)");
        // Removes the listed points and curves and anything built on them, but keeps lower
        // entities.
        script.AppendLine("delete(deleteLowerEntities = \"False\", deleteHigherEntities = \"True\", points = [5, 6, 7, 8], curves = [7, 12, 13, 18])");
        // With copies = 0, curves 15 and 16 are moved by [0, 0, 0.3] instead of copied.
        script.AppendLine("translate(startPoint = [0, -0.6, 0], endPoint = [0, -0.6, 0.3], copies = 0, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [15, 16])");
        // Moves curves 10 and 9 by [0, 0, -0.2].
        script.AppendLine("translate(startPoint = [0, -0.8, 1.3], endPoint = [0, -0.8, 1.1], copies = 0, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [10, 9])");
        // Copies curve 15 by [0, 0, 0.1]; the next line copies curve 9 by [0, 0, -0.1].
        script.AppendLine("translate(startPoint = [2, 0, 0], endPoint = [2, 0, 0.1], copies = 1, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [15])");
        script.AppendLine("translate(startPoint = [2, 0, 1], endPoint = [2, 0, 0.9], copies = 1, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [9])");
        // Splits curves 20 and 19 into 3 pieces each.
        script.AppendLine("curvesSubdivide(curves = [20, 19], divisions = 3)");
        script.AppendLine("delete(deleteLowerEntities = \"False\", deleteHigherEntities = \"True\", points = [23, 24, 25, 26], curves = [21, 23, 24, 26])");
        // These lines join existing point ids to close the gaps left by the deletions, which forms
        // the trim loop and the hole loop.
        script.AppendLine("line(startPoint = 13, endPoint = 18) # id = 27");
        script.AppendLine("line(startPoint = 17, endPoint = 20) # id = 28");
        script.AppendLine("line(startPoint = 19, endPoint = 15) # id = 29");
        script.AppendLine("line(startPoint = 14, endPoint = 9) # id = 30");
        script.AppendLine("line(startPoint = 10, endPoint = 21) # id = 31");
        script.AppendLine("line(startPoint = 22, endPoint = 12) # id = 32");
        script.AppendLine("line(startPoint = 28, endPoint = 30) # id = 33");
        script.AppendLine("line(startPoint = 27, endPoint = 29) # id = 34");

        // The 14 trim curves are listed as one loop. The next test lists the same loop starting
        // two curves later and asserts the same links, so the loop need not start at a given
        // curve.
        script.AppendLine("surfaceTrim(surface = 1, trimCurves = [11, 32, 10, 9, 31, 8, 30, 14, 29, 15, 16, 28, 17, 27])");
        // The hole is cut in surface 2, the trimmed surface, not in the background surface 1.
        script.AppendLine("surfaceHole(surface = 2, holeCurves = [33, 22, 34, 25])");

        // The whole multi-line script runs in a single Execute call.
        ScriptExecuteCommand.Instance.Execute(script.ToString());

        // Surfaces are looked up by id, not by position: 1 is the background, 2 is the trim and 3
        // is the hole.
        Assert.AreEqual(3, DataCenter.Instance.GmSurfaces.Count);
        var background = DataCenter.Instance.GmSurfaces[1];
        var trim = DataCenter.Instance.GmSurfaces[2];
        var hole = DataCenter.Instance.GmSurfaces[3];
        // First() throws on an empty collection, so this also asserts that the background has at
        // least one trim surface.
        Assert.AreEqual(trim, background.TrimSurfaces.First());
        Assert.IsTrue(trim is GmTrimSurface);
        Assert.AreEqual((trim as GmTrimSurface).BackgroundSurface, background);
        Assert.AreEqual(trim.HoleSurfaces.First(), hole);
        Assert.AreEqual(hole.ParentHoleSurface, trim);

        ScriptingCommon.UndoLastAndAsserts(true);
    }

    /// <summary>
    /// Builds the same trimmed and holed surface, extrudes it into a solid, and assigns a material
    /// and element type to that solid. The trim and hole links must survive the extrusion.
    /// </summary>
    [TestMethod]
    public void TrimHoleExtrudedSurface()
    {
        var script = new StringBuilder();
        script.AppendLine("circularArc(method = \"CenterStartAngle\", centerPoint = [0, 0, 0], startPoint = [1.5, 0, 0], angleInDegrees = 77.005, anglePoint = [0.3, 1.3, 0], createCircle = \"False\", createCircularSurface = \"True\") # id = 0");
        script.AppendLine("translate(startPoint = [0, -1.5, -0.5], endPoint = [0, -1.5, 1.5], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", respectLayers = \"True\", curves = [1])");
        script.AppendLine("translate(startPoint = [0, -0.9, 1.8], endPoint = [0, -0.9, 1.3], copies = 1, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [3])");
        script.AppendLine("translate(startPoint = [0, -0.8, 0.4], endPoint = [0, -0.8, 0.9], copies = 1, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [1])");
        script.AppendLine("curvesSubdivide(curves = [5, 6], divisions = 6)");
        script.AppendLine("delete(deleteLowerEntities = \"False\", deleteHigherEntities = \"True\", points = [5, 6, 7, 8], curves = [7, 12, 13, 18])");
        script.AppendLine("translate(startPoint = [0, -0.6, 0], endPoint = [0, -0.6, 0.3], copies = 0, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [15, 16])");
        script.AppendLine("translate(startPoint = [0, -0.8, 1.3], endPoint = [0, -0.8, 1.1], copies = 0, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [10, 9])");
        script.AppendLine("translate(startPoint = [2, 0, 0], endPoint = [2, 0, 0.1], copies = 1, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [15])");
        script.AppendLine("translate(startPoint = [2, 0, 1], endPoint = [2, 0, 0.9], copies = 1, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [9])");
        script.AppendLine("curvesSubdivide(curves = [20, 19], divisions = 3)");
        script.AppendLine("delete(deleteLowerEntities = \"False\", deleteHigherEntities = \"True\", points = [23, 24, 25, 26], curves = [21, 23, 24, 26])");
        script.AppendLine("line(startPoint = 13, endPoint = 18) # id = 27");
        script.AppendLine("line(startPoint = 17, endPoint = 20) # id = 28");
        script.AppendLine("line(startPoint = 19, endPoint = 15) # id = 29");
        script.AppendLine("line(startPoint = 14, endPoint = 9) # id = 30");
        script.AppendLine("line(startPoint = 10, endPoint = 21) # id = 31");
        script.AppendLine("line(startPoint = 22, endPoint = 12) # id = 32");
        script.AppendLine("line(startPoint = 28, endPoint = 30) # id = 33");
        script.AppendLine("line(startPoint = 27, endPoint = 29) # id = 34");

        script.AppendLine("surfaceTrim(surface = 1, trimCurves = [10, 9, 31, 8, 30, 14, 29, 15, 16, 28, 17, 27, 11, 32])");
        script.AppendLine("surfaceHole(surface = 2, holeCurves = [33, 22, 34, 25])");

        // The extrusion vector is [0, -3.3, -0.3], from [0, -1.2, -0.7] to [0, -4.5, -1]. Surface
        // 2 is the trim surface that carries the hole.
        script.AppendLine("translate(startPoint = [0, -1.2, -0.7], endPoint = [0, -4.5, -1], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", respectLayers = \"True\", surfaces = [2])");
        // The material is created and its generator run before elementType names it. The element
        // type is then assigned to solid 1, the solid made by the extrusion.
        script.AppendLine("material(name = \"Concrete\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
        script.AppendLine("materialGeneratorRun(material = \"Concrete\")");
        script.AppendLine("elementType(name = \"Unspecified types\", type = \"ProxyType\", material = \"Concrete\")");
        script.AppendLine("elementTypeToGeometryAssign(name = \"Unspecified types\", solids = [1])");
        
        ScriptExecuteCommand.Instance.Execute(script.ToString());

        // After the extrusion there are 24 surfaces and one solid.
        Assert.AreEqual(24, DataCenter.Instance.GmSurfaces.Count);
        Assert.AreEqual(1, DataCenter.Instance.GmSolids.Count);

        var background = DataCenter.Instance.GmSurfaces[1];
        var trim = DataCenter.Instance.GmSurfaces[2];
        var hole = DataCenter.Instance.GmSurfaces[3];
        Assert.AreEqual(trim, background.TrimSurfaces.First());
        Assert.IsTrue(trim is GmTrimSurface);
        Assert.AreEqual((trim as GmTrimSurface).BackgroundSurface, background);
        Assert.AreEqual(trim.HoleSurfaces.First(), hole);
        Assert.AreEqual(hole.ParentHoleSurface, trim);

        ScriptingCommon.UndoLastAndAsserts(true);
    }

    /// <summary>
    /// Makes an outer quadrilateral surface with an inner one as its hole, then moves the outer
    /// surface. The move must create no new surface and must keep the hole link.
    /// </summary>
    [TestMethod]
    public void TranslateSurfaceWithHole()
    {
        var script = new StringBuilder();
        script.AppendLine("line(startPoint = [0.2, -1.6, 0], endPoint = [2.3, -1.3, 0]) # id = 1");
        script.AppendLine("line(startPoint = 2, endPoint = [1.1, 1, 0]) # id = 2");
        script.AppendLine("line(startPoint = 3, endPoint = [-0.7, 0.9, 0]) # id = 3");
        // Closes the outer loop from point 1 to point 4, so edges 1 to 4 form a closed boundary.
        script.AppendLine("line(startPoint = 1, endPoint = 4) # id = 4");
        script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
        script.AppendLine("line(startPoint = [0.7, -1, 0], endPoint = [1.6, -0.6, 0]) # id = 5");
        script.AppendLine("line(startPoint = 6, endPoint = [0.6, 0.3, 0]) # id = 6");
        script.AppendLine("line(startPoint = 7, endPoint = [0, 0.1, 0]) # id = 7");
        script.AppendLine("line(startPoint = 5, endPoint = 8) # id = 8");
        script.AppendLine("surfaceByEdges(edges = [5, 6, 7, 8]) # id = 2");
        // Unlike holeCurves in the earlier tests, the hole is given here as an existing surface.
        script.AppendLine("surfaceHole(surface = 1, holeSurfaces = [2])");
        // With copies = 0, surface 1 is moved by [-1.8, 0.2, 0] rather than copied.
        script.AppendLine("translate(startPoint = [0.6, 0.8, 0], endPoint = [-1.2, 1, 0], copies = 0, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", surfaces = [1])");
        
        ScriptExecuteCommand.Instance.Execute(script.ToString());

        Assert.AreEqual(2, DataCenter.Instance.GmSurfaces.Count); // no new surface created
        var background = DataCenter.Instance.GmSurfaces[1];
        var hole = DataCenter.Instance.GmSurfaces[2];
        // ElementAt(0) throws if the hole collection is empty.
        Assert.AreEqual(background.HoleSurfaces.ElementAt(0), hole);
        Assert.AreEqual(hole.ParentHoleSurface, background);

        ScriptingCommon.UndoLastAndAsserts(true);
    }

    /// <summary>
    /// Makes three circular surfaces, uses 2 and 3 as holes in 1, revolves the holed surface into a
    /// solid, and then moves that solid.
    /// </summary>
    [TestMethod]
    public void TranslateRevolvedSolidWithTwoHoles()
    {
        var script = new StringBuilder();
        script.AppendLine("circularArc(method = \"CenterStartAngle\", centerPoint = [0.8, -0.6, 0], startPoint = [1, -2.4, 0], angleInDegrees = 74.539, anglePoint = [-0.7, -1.2, 0], createCircle = \"True\", createCircularSurface = \"True\") # id = 0");
        script.AppendLine("circularArc(method = \"CenterStartAngle\", centerPoint = [1.1, -0.7, 0], startPoint = [0.8, -1.3, 0], angleInDegrees = 42.879, anglePoint = [0.3, -1, 0], createCircle = \"True\", createCircularSurface = \"True\") # id = 2");
        script.AppendLine("circularArc(method = \"CenterStartAngle\", centerPoint = [-0.1, -0.3, 0], startPoint = [-0.2, -0.6, 0], angleInDegrees = 45, anglePoint = [-0.5, -0.5, 0], createCircle = \"True\", createCircularSurface = \"True\") # id = 4");
        script.AppendLine("surfaceHole(surface = 1, holeSurfaces = [2, 3])");
        // With revolve True and createSolids True, the rotation sweeps surface 1 into a solid
        // instead of rotating it in place.
        script.AppendLine("rotate(center = [0, -4.6, 0], startPoint = [0, -4, 0], endPoint = [0, -4.6, 0.6], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", respectLayers = \"True\", surfaces = [1])");
        // Moves solid 1 by [0, -2.8, 0.4] with copies = 0.
        script.AppendLine("translate(startPoint = [0, -5.8, 2], endPoint = [0, -8.6, 2.4], copies = 0, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", solids = [1])");

        ScriptExecuteCommand.Instance.Execute(script.ToString());

        // The count is taken after the move, so the 12 surfaces are those produced by the revolve.
        Assert.AreEqual(12, DataCenter.Instance.GmSurfaces.Count); // no new surface created
        Assert.AreEqual(1, DataCenter.Instance.GmSolids.Count);

        ScriptingCommon.UndoLastAndAsserts(true);
    }

    /// <summary>
    /// The "\n" in the string separates the two commands within one script.
    /// </summary>
    [TestMethod]
    public void SubdivideCurveByStepThatDividesItsLength()
    {
        ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 0, 0], endPoint = [1, 0, 0])\ncurvesSubdivide(curves = [1], stepLength = 0.25)");

        // 1 m in steps of 0.25 m gives four segments, none of length zero, and the history
        // records the step, not the curve's length.
        Assert.AreEqual(4, DataCenter.Instance.GmCurves.Count);
        // All() holds only if every remaining curve is 0.25 long within 1e-9. Together with the
        // count of 4, this means the original curve no longer remains.
        Assert.IsTrue(DataCenter.Instance.GmCurves.Values.All(c => System.Math.Abs(c.CcCurve.Length - 0.25) < 1e-9));
        // Only the most recent history entry is checked.
        StringAssert.Contains(ScriptManager.Instance.ScriptHistory.History.Last(), "stepLength = 0.25");

        ScriptingCommon.UndoLastAndAsserts(true);
    }

    /// <summary>
    /// Scripts a line and a scale, captures the recorded history, undoes, and replays that history.
    /// Replaying must land the point where the scripted scale put it.
    /// </summary>
    [TestMethod]
    public void ScaleScripted_HistoryReplaysTheScaleDone()
    {
        ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 0, 0], endPoint = [1, 0, 0])\nscale(center = [1, 0, 0], factor = [2, 2, 2], curves = [1])");
        // The history is captured before the undo. Joining its entries with newlines turns them
        // back into one script that Execute can run.
        string history = string.Join(System.Environment.NewLine, ScriptManager.Instance.ScriptHistory.History);
        // Undo is run with a null parameter.
        UndoCommand.Instance.Execute(null);

        // Scaled twice about x = 1, the start point goes from x = 0 to x = -1.
        ScriptExecuteCommand.Instance.Execute(history);
        // Point 1 is the line's start point; its x is compared within 1e-9.
        Assert.AreEqual(-1, DataCenter.Instance.GmPoints[1].Location.X, 1e-9);

        ScriptingCommon.UndoLastAndAsserts(true);
    }

    [TestMethod]
    public void SurfacesByEdgesManyAtOnce_NamesEachSurface()
    {
        // Two unit squares sharing the edge x = 1 give two loops of four edges.
        var script = new StringBuilder();
        // Point ids follow creation: 1 (0,0), 2 (1,0), 3 (1,1), 4 (0,1), 5 (2,0), 6 (2,1). Curves
        // 1 to 4 bound the left square and curves 2, 5, 6, 7 the right square, sharing curve 2.
        script.AppendLine("line(startPoint = [0, 0, 0], endPoint = [1, 0, 0])");
        script.AppendLine("line(startPoint = 2, endPoint = [1, 1, 0])");
        script.AppendLine("line(startPoint = 3, endPoint = [0, 1, 0])");
        script.AppendLine("line(startPoint = 4, endPoint = 1)");
        script.AppendLine("line(startPoint = 2, endPoint = [2, 0, 0])");
        script.AppendLine("line(startPoint = 5, endPoint = [2, 1, 0])");
        script.AppendLine("line(startPoint = 6, endPoint = 3)");
        // moreSurfacesAtOnce lets one call create several surfaces, with maxEdgesCount = 4 as the
        // largest loop size. Each resulting surface gets the given name plus a numbered suffix.
        script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4, 5, 6, 7], name = \"Deck\", moreSurfacesAtOnce = \"True\", maxEdgesCount = 4, onlyPlanar = \"False\")");
        ScriptExecuteCommand.Instance.Execute(script.ToString());

        // AreEquivalent ignores order, so either square may receive either suffix.
        CollectionAssert.AreEquivalent(new[] { "Deck_1", "Deck_2" }, DataCenter.Instance.GmSurfaces.Values.Select(s => s.Name).ToArray());
    }
}
