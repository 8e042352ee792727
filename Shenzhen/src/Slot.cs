/*
 * A level entity with no behaviour beyond Entity's: it keeps the default sprite and stays visible.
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
    class Slot : Entity
    {
        public Slot()
        {


        }

    }
}
