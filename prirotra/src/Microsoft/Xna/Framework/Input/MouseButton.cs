namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// The mouse button a MouseEventArgs reports.
    /// </summary>
    public enum MouseButton
    {
        None,
        Left,
        Right,
        Middle,
        XButton1,
        XButton2
    }
}
