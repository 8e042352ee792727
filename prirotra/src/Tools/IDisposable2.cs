/*
 * Disposal contract that also reports whether disposal has already happened.
 */
namespace prirotra.Tools
{
    public interface IDisposable2
    {
        void Dispose();
        bool IsDisposed{get;}
    }
}
