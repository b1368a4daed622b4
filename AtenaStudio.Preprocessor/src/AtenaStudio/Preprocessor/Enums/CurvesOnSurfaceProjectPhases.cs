namespace AtenaStudio.Preprocessor.Enums
{
    /// <summary>
    /// Phases of making curves on surface.
    /// </summary>
    public enum CurvesOnSurfaceProjectPhases
    {
        SelectingSurface       = 0,
        SelectingCurves        = 1,
        LocatingProjectStartPoint = 2,
        LocatingProjectEndPoint = 3,
        SelectingProjectDirection = 4,
    }
}
