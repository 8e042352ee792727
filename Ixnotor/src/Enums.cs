/*
 * Shared enumerations for player commands, unlockable abilities and elevator kinds.
 */
using System;
using prirotra.Game2D;
using prirotra.Tools;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Ixnotor
{
    enum PlayerCmd
    {
        Move,
        Look,
        Jump,
        Use,
        Attack,
        Dash
    }
    /// <summary>
    /// Each value is its own bit, so abilities combine with | and are tested with HasFlag, as Zone
    /// does for Sample1.
    /// </summary>
    [FlagsAttribute]
    enum Powerups
    {
        None = 0x0000,
        Walljump = 0x0001,
        Swim = 0x0002,
        Dash = 0x0004,
        Doublejump = 0x0008,
        Explosives = 0x0010,
        Gun = 0x0020,
        Hook = 0x0040,
        Jetpack = 0x0080,
        Teleporter = 0x0100,
        Sample1 = 0x200,
        Sample2 = 0x400,
        Sample3 = 0x800,
        Antidote = 0x1000
    }

    enum Elevators
    {
        Tram,
        Main
    }
}
