namespace Tools.Draw2D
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
        /// </summary>
        FillToParentPlusSize,
    }
}
