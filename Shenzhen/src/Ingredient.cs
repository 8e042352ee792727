/*
 * An item entity whose sprite animation is kept in step with its type: setting Type plays the
 * animation of that name, and LoadContent plays it again once the base has loaded the sprite.
 * ConveyorBelt reads and writes the belt fields, where a BeltIndex of -1 marks the item for
 * removal from the belt.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using prirotra;
using prirotra.Game2D;
using prirotra.Tools;

namespace Shenzhen
{
    class Ingredient : Entity
    {
        private IType type;

        public int BeltIndex { get; set; }
        public float BeltPos { get; set; }

        public Station Station { get; set; }

        public IType Type
        {
            get { return type; }
            set
            {
                type = value;
                Sprite.Play(type.ToString(), 1);
            }
        }

        public Ingredient(IType type)
        {
            Size = new Point2(16, 16);
            Type = type;
        }

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);
            Sprite.Play(Type.ToString(), 1);
        }

        public override void Draw(Frame frame, SpriteBatch sb)
        {
            base.Draw(frame, sb);
        }
    }
}
