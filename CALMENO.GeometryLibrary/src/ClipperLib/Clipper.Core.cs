namespace ClipperLib
{
    public enum PolyType {ptSubject, ptClip};
    //By far the most widely used winding rules for polygon filling are
    //EvenOdd & NonZero (GDI, GDI+, XLib, OpenGL, Cairo, AGG, Directand Skia)
    //Positive & Negative are Not commonly used
    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative };
    /// <summary>
    /// Has no NoClip, so ctIntersection is 0, unlike Clipper2Lib.ClipType.
    /// </summary>
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor };
    public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound };
    /// <summary>
    /// jtSquare is 0 here, while Miter is 0 in Clipper2Lib.JoinType.
    /// </summary>
    public enum JoinType {  jtSquare, jtRound, jtMiter };

    internal enum EdgeSide { esLeft, esRight };
    internal enum Direction { dRightToLeft, dLeftToRight };
}
