using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel;

/// <summary>
/// Selects, unselects and highlights loops of curves and surfaces based on the current selection.
/// While selection is changed programmatically, the active command does not react on selection change.
/// </summary>
public static class TopologySelector
{
    #region UpdateComplementedEdges - public
    /// <summary>
    /// Highlights curves that are not selected and close the shortest loop between the two boundary points of the selected curves
    /// </summary>
    /// <param name="onlyPlanarPath">If true, only planar paths are considered</param>
    public static void UpdateComplementedEdges(int? maxPathSize = null, bool onlyPlanarPath = false)
    {
        DataCenter.Instance.UnhighlightAll();
        var selectedPoints = TopologyExplorer.FindBoundaryPointsOfCurves(DataCenter.Instance.SelectedGmCurves);

        // A loop can only be closed between exactly two open ends; with none, one, or more than
        // two boundary points nothing stays highlighted.
        if (selectedPoints.Count() == 2)
        {
            var shortestPath = TopologyExplorer.FindShortestLoop
                (
                    selectedPoints.First(),
                    selectedPoints.Last(),
                    DataCenter.Instance.SelectedGmCurves,
                    maxPathSize,
                    onlyPlanarPath
                );

            if (shortestPath == null) return;

            // Nothing is highlighted unless every curve on the path satisfies the Brep surface
            // predicate, so a loop that could not bound a surface is never offered.
            if (shortestPath.All(c => GmObjectConstants.Curve_BrepSurfaceCreatePredicate(c)))
            {
                foreach (var curve in shortestPath)
                    if (!curve.IsSelected)
                        curve.SetHighlighted(true);
            }
        }
    }
    #endregion

    public static void UnselectCurvesLoop(GmCurve curve)
    {
        // Mute the active command while curves are unselected here, so that it does not respond to
        // each individual change; the flag is cleared again at the end.
        if (ActiveState.ActiveCADCommand != null)
            ActiveState.ActiveCADCommand.DontReactOnSelectionChange = true;

        // The path is taken from the given curve itself and not from the current selection, so a
        // loop can be unselected even when the selection has no two boundary points.
        var path = TopologyExplorer.FindLongestDefinitePath<GmCurve>(curve, true, false);
        foreach (var c in path)
            c.Unselect();

        // Every curve is unhighlighted, not only those on the path, because highlighted
        // completions no longer match the reduced selection.
        foreach (var c in DataCenter.Instance.GmCurves)
            c.Unhighlight();

        if (ActiveState.ActiveCADCommand != null)
            ActiveState.ActiveCADCommand.DontReactOnSelectionChange = false;
    }

    /// <summary>
    /// Selects the longest definite path of curves between the two boundary points of the selected curves
    /// and highlights the curves that complete the loop
    /// </summary>
    /// <param name="onlyPlanarPath">If true, only planar paths are considered</param>
    public static void SelectAndHighlightCurvesLoop(int? maxPathSize = null, bool onlyPlanarPath = false)
    {
        var selectedPoints = TopologyExplorer.FindBoundaryPointsOfCurves(DataCenter.Instance.SelectedGmCurves);

        if (selectedPoints.Count() == 2)
        {
            // The selection changes made by this method are programmatic, so the active command
            // must not treat them as user input.
            if (ActiveState.ActiveCADCommand != null)
                ActiveState.ActiveCADCommand.DontReactOnSelectionChange = true;

            var path = TopologyExplorer.FindLongestDefinitePath(selectedPoints.First(), selectedPoints.Last(), DataCenter.Instance.SelectedGmCurves, false, onlyPlanarPath);
            foreach (var curve in path)
                curve.Select();

            if (ActiveState.ActiveCADCommand != null)
                ActiveState.ActiveCADCommand.DontReactOnSelectionChange = false;
        }

        // This runs even when there are not exactly two boundary points, so that stale highlights
        // are cleared after the selection grows.
        UpdateComplementedEdges(maxPathSize, onlyPlanarPath);
    }

    #region AutoHighlightCurveLoops - public
    /// <summary>
    /// Automatically highlights loops found from the selected curves
    /// </summary>
    public static List<IEnumerable<GmSimpleCurve>> AutoHighlightCurveLoops(int? maxPathSize = null, bool onlyPlanarPath = false)
    {
        DataCenter.Instance.UnhighlightAll();
        var loops = TopologyExplorer.FindShortestLoopsFromGivenCurves(DataCenter.Instance.SelectedGmCurves.OfType<GmSimpleCurve>(), maxPathSize, onlyPlanarPath);

        // Curves that are already selected are left unhighlighted so that the two states stay
        // distinct; the loops are still returned whole.
        foreach (var loop in loops)
            foreach (var curve in loop)
                if (!curve.IsSelected)
                    curve.Highlight();

        return loops;
    }
    #endregion

    #region AutoHighlightSurfaceLoops - public
    /// <summary>
    /// Automatically highlights loops found from the selected surfaces
    /// </summary>
    public static List<IEnumerable<GmSurface>> AutoHighlightSurfaceLoops(int? maxPathSize = null)
    {
        DataCenter.Instance.UnhighlightAll();
        var loops = TopologyExplorer.FindShortestLoopsFromGivenSurfaces(DataCenter.Instance.SelectedGmSurfaces, maxPathSize);

        foreach (var loop in loops)
            foreach (var surface in loop)
                if (!surface.IsSelected)
                    surface.Highlight();

        return loops;
    }
    #endregion
}
