/*
 * Callback signature for events that pass the Camera3D they concern.
 */
namespace prirotra.Game3D
{
    public delegate void Camera3DEvent(Camera3D cam);
}
