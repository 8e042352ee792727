/*
 * An invisible level marker that carries a player index. Visible is false, so Entity.Draw never
 * draws its sprite.
 */
using System;
using prirotra;
using prirotra.Tools;
using prirotra.Game2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shenzhen
{
    class PlayerStart : Entity
    {
        public int Index { get; private set; }

        public PlayerStart(int index)
        {
            Index = index;
            Visible = false;
        }
    }
}
