namespace prirotra.Common.Draw2D
{
    /// <summary>
    /// Offers different ways of scaling child element sizes based on the parent.
    /// </summary>
    public enum ElementScaling : byte
    {
        /// <summary>
        /// Takes the parent size and adds the children size, meaning that scaling of the parent
        /// also scales the children relative to their parent.
        /// </summary>
        Normal,

        /// <summary>
        /// Uses the parent element's size and adds half the child element's size to it, so positioning works at the edges.
        /// With this scaling option, the parent element should ideally be positioned in Absolute mode and its position set to 0 and
        /// the child element should also be positioned in Absolute mode, and a parent scaling mode set to the opposite parent edge in which the element will be positioned.
        /// </summary>
        FillToParentPlusSize,
    }
}
