/*
 * Axis flags are X=1, Y=2 and Z=4, so a pair such as XZ is their bitwise OR, which is 5.
 */
using System;

namespace prirotra.Tools
{
    [Flags]
    public enum Axis
    {
        None = 0,
        X = 1,
        Y = 2,
        Z = 4,
        XY = X | Y,
        XZ = X | Z,
        YZ = Y | Z
    }
}
