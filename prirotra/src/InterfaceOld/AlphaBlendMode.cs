/*
 * Legacy blend modes: none, additive, alpha, several modulate variants, and PremodulatedAlpha.
 */
using Microsoft.Xna.Framework;

namespace prirotra.InterfaceOld
{
    public enum AlphaBlendMode
    {
        None,
        Addative,
        AdditiveSaturate,
        Alpha,
        AlphaAdditive,
        Modulate,
        ModulateAdd,
        ModulateX2,
        PremodulatedAlpha
    }
}
