namespace prirotra.Interface2
{
    /// <summary>
    /// Vertical alignment modes controlling how the element borders are centered around their element.
    /// </summary>
    public enum VerticalAlignment : byte
    {
        /// <summary>
        /// Bottom alignment, horizontal border edge 'in front' of its element edge.
        /// </summary>
        Bottom,

        /// <summary>
        /// Top alignment, horizontal border edge 'behind' its element edge.
        /// </summary>
        Top,

        /// <summary>
        /// Center alignment, horizontal border edge centered around the element.
        /// </summary>
        Centre
    }
}
