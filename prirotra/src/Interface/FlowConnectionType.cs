/*
 * Kinds of link between flow boxes: input to output, or inheritance.
 */
namespace prirotra.Interface
{
    public enum FlowConnectionType
    {
        InputOutput,
        Inheritance
    }
}
