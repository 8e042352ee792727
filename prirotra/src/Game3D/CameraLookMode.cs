/*
 * Selects whether camera look is always active, toggled, or active only while held.
 */
namespace prirotra.Game3D
{
    public enum CameraLookMode {
        AlwaysOn,
        Toggle,
        Hold,
    }
}
