namespace prirotra.Interface2
{
    /// <summary>
    /// Alpha blending states.
    /// </summary>
    public enum AlphaBlendState
    {
        /// <summary>
        /// No alpha blending, alpha of the source is ignored completely.
        /// </summary>
        None,
        /// <summary>
        /// Normal alpha blending, the source's alpha is taken into account when drawing over a target surface.
        /// </summary>
        Alpha
    };
}
