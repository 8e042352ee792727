namespace Tools.Draw2D
{
    /// <summary>
    /// Horizontal text alignment modes, specifying how text is aligned within its element borders.
    /// </summary>
    public enum TextHorizontalAlignment : byte
    {
        /// <summary>
        /// Left alignment, text lines are aligned against the left element border.
        /// </summary>
        Left,

        /// <summary>
        /// Right alignment, text lines are aligned against the right element border.
        /// </summary>
        Right,

        /// <summary>
        /// Center alignment, text lines are centered horizontally within the element borders.
        /// </summary>
        Centre,

        /// <summary>
        /// Justified alignment, text lines are aligned both against the left and right border.
        /// </summary>
        Justified
    }
}
