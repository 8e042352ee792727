/*
 * Declares the callback signature for events that hand over an Emitter2D.
 */
namespace prirotra.Game2D
{
    public delegate void Emitter2DEvent(Emitter2D e);
}
