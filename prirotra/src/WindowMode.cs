/*
 * Window display modes, each with a Description attribute holding its label for users.
 */
using System.ComponentModel;

namespace prirotra
{
    public enum WindowMode
    {
        [Description("Window")] Window,
        [Description("Fullscreen")] Fullscreen,
        [Description("Borderless Window")] BorderlessWindow,
        [Description("Borderless Fullscreen")] BorderlessFullscreen
    }
}
