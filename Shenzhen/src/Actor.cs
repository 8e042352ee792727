/*
 * Wraps a physics box as a game object that can carry an animated spritesheet. The sprite is
 * loaded, advanced and drawn before the base body does the same each frame. A null sprite path
 * leaves Sprite null, and each hook checks for that, so an actor without a sprite still loads,
 * updates and draws its body. Level placement sets the ID and position through the Ogmo callback.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using prirotra;
using prirotra.Tools;
using prirotra.Game2D;
using Microsoft.Xna.Framework;

namespace Shenzhen
{
    class Actor : physBox, IOgmoEntity
    {
        public SpritesheetSelector Sprite { get; private set; }

        public int ID { get; private set; }

        public World World { get; set; }

        /// <summary>
        /// Center is derived from Position and Size, so setting it moves Position: for a 20 by 20
        /// size, setting Center to (50, 50) puts Position at (40, 40).
        /// </summary>
        public Vector2 Center
        {
            get
            {
                return new Vector2(Position.X + Size.X / 2, Position.Y + Size.Y / 2);
            }
            set
            {
                Position = new Vector2(value.X - Size.X / 2, value.Y - Size.Y / 2);
            }
        }

        /// <summary>
        /// A null sprite path creates no sprite; the animation path is only used when a sprite is
        /// made.
        /// </summary>
        public Actor(string spritePath, string animPath) : base(20, 20, 1)
        {
            if (spritePath != null)
                Sprite = new SpritesheetSelector { TexturePath = spritePath, AnimationsPath = animPath };
        }

        public override void LoadContent(ContentManager content)
        {
            if (Sprite != null)
                Sprite.LoadContent(content);
            base.LoadContent(content);
        }

        public override void Update(GTime gt)
        {
            if (Sprite != null)
                Sprite.Update(gt);
            base.Update(gt);
        }

        public override void Draw(SpriteBatch sb, AABB? camCull = default(AABB?))
        {
            if (Sprite != null)
                Sprite.Draw(sb, Position);
            base.Draw(sb, camCull);
        }

        public void SetOgmoProperties(int id, Vector2 position, int width, int height, float angle)
        {
            ID = id;
            Position = position;
        }
    }
}
