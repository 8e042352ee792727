/*
 * Untyped value access: set a value and get it back as an object.
 */
namespace prirotra.Tools
{
    public interface IValue
    {
        void SetValue(object Value);
        object GetValue();
    }
}
