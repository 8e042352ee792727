/// <summary>
/// Editing modes in the global namespace: none, per-axis moves and rotations, or free move and
/// rotate.
/// </summary>
public enum TransformMode
{
    None,
    MoveX,
    MoveY,
    MoveZ,
    RotateX,
    RotateY,
    RotateZ,
    Move,
    Rotate
}
