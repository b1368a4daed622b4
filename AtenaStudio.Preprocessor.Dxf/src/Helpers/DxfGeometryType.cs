namespace AtenaStudio.Preprocessor.Dxf.Helpers
{
    /// <summary>
    /// Kind of DXF entity being imported; picks the progress message of DxfImporter.
    /// </summary>
    public enum DxfGeometryType
    {
        Point,
        Line,
        Arc,
        Circle,
        Polyline2D,
        Polyline3D,
        Spline,
        Face3D
    }
}
