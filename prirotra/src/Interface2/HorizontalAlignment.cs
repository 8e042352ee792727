namespace prirotra.Interface2
{
    /// <summary>
    /// Horizontal alignment modes controlling how the tooltip borders are centered around their element.
    /// </summary>
    public enum HorizontalAlignment : byte
    {
        /// <summary>
        /// Left alignment, vertical border edge 'after' its element edge.
        /// </summary>
        Left,

        /// <summary>
        /// Right alignment, vertical border edge 'before' its element edge.
        /// </summary>
        Right,

        /// <summary>
        /// Center alignment, vertical border edge centered around the element.
        /// </summary>
        Centre
    }
}
