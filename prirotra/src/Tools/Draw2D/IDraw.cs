/*
 * Minimal contract for anything that draws itself through a parameterless Draw call.
 */
namespace Tools.Draw2D
{
    public interface IDraw
    {
        void Draw();
    }
}
