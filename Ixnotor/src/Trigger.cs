/*
 * A named trigger entity that holds a command string; three particular names also get their own
 * sprite.
 */
using Microsoft.Xna.Framework;
using prirotra.Game2D;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;
using Microsoft.Xna.Framework.Content;

namespace Ixnotor
{
    class Trigger : Entity
    {
        public string Name { get; set; }
        public string Command { get; set; }

        public Trigger(string name, string command)
            : base(true, 208, 48, false, true)
        {
            Name = name;
            Command = command;

            DrawDepth = 0f;
        }

        public override void SetOgmoProperties(int id, Vector2 position, int width, int height, float angle)
        {
            base.SetOgmoProperties(id, position, width, height, angle);

            // The names Sample1, Sample2 and Sample3, which match Powerups members, each select a
            // 64-pixel-tall sprite region with offset (16, 48). Any other name keeps the base
            // defaults. This runs after the base call has received the placement.
            if (Name == "Sample1")
            {
                DefaultSourceRect = new Rectangle(0, 192, 48, 64);
                Offset = new Point2(16, 48);
            }
            else if (Name == "Sample2")
            {
                DefaultSourceRect = new Rectangle(48, 192, 32, 64);
                Offset = new Point2(16, 48);
            }
            else if (Name == "Sample3")
            {
                DefaultSourceRect = new Rectangle(80, 192, 48, 64);
                Offset = new Point2(16, 48);
            }
        }

        /// <summary>
        /// Update and Draw only pass through to the base entity.
        /// </summary>
        public override void Update()
        {
            base.Update();
        }

        public override void Draw(SpriteBatch sb)
        {
            base.Draw(sb);
        }
    }
}
