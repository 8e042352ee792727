/*
 * Names the camera input actions, from movement and rolling to looking, value changes and field of
 * view.
 */
namespace prirotra.Game3D
{
    public enum CameraActions
    {
        Move,
        MoveUp,
        MoveDown,
        RollLeft,
        RollRight,
        EnableLook,
        Look,
        ValueIncrease,
        ValueDecrease,
        FOVModifier,
        Function1
    }
}
