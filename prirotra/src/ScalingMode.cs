/*
 * Choice between scaling content, resizing it, or resizing while keeping its aspect ratio.
 */
namespace prirotra
{
    public enum ScalingMode
    {
        Scale,
        Resize,
        ResizeKeepAspect
    }
}
