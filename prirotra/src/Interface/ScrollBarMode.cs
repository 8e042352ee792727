namespace prirotra.Interface
{
    /// <summary>
    /// Which scrollbars a panel shows.
    /// </summary>
    public enum ScrollBarMode
    {
        /// <summary>
        /// Panel will not allow scrolling, files and folders outside the view will be cut off.
        /// </summary>
        None,
        /// <summary>
        /// Only horizontal scrollbars.
        /// </summary>
        Horizontal,
        /// <summary>
        /// Only vertical scrollbars.
        /// </summary>
        Vertical,
        /// <summary>
        /// Both horizontal and vertical scrollbars.
        /// </summary>
        Both
    };
}
