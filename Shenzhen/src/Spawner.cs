/*
 * A level marker that adds only hiding to Entity, so its sprite is loaded and updated but never
 * drawn.
 */
using prirotra;
using prirotra.Tools;
using prirotra.Game2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shenzhen
{
    class Spawner : Entity
    {
        public Spawner()
        {
            Visible = false;
        }

    }
}
