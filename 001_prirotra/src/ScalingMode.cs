namespace prirotra
{
    /// <summary>
    /// Modes for fitting output to a window size: scaling, resizing, or resizing while keeping the
    /// aspect ratio. None keeps the game frame's size and draws it unscaled.
    /// </summary>
    public enum ScalingMode
    {
        Scale,
        Resize,
        ResizeKeepAspect,
        None
    }
}
