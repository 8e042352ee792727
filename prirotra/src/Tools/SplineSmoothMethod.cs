namespace prirotra.Tools
{
    /// <summary>
    /// How SmoothSpline, SmoothSpline3D and SplineSmoothed turn their lines into a curve.
    /// </summary>
    public enum SplineSmoothMethod
    {
        None,
        Bezier,
        BezierMerged,
        BezierSplit,
        CatmullRom,
        CubicBSpline,
    }
}
