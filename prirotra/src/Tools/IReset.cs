/*
 * Contract for resetting an object's state, given an object argument.
 */
namespace prirotra.Tools
{
    public interface IReset
    {
        void Reset(object obj);
    }
}
