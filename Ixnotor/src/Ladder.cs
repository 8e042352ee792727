/*
 * A ladder drawn as one 16-pixel tile repeated down its height.
 */
using Microsoft.Xna.Framework;
using prirotra.Game2D;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;
using Microsoft.Xna.Framework.Content;

namespace Ixnotor
{
    class Ladder : Entity
    {
        public Ladder()
            : base(true, 64, 32, false, true)
        {

        }

        public override void Draw(SpriteBatch sb)
        {
            DefaultSourceRect = new Rectangle(64, 32, 16, 16);

            // The loop runs while i is below maxY, so a 48-pixel ladder draws three tiles; nothing
            // is drawn without a texture.
            float maxY = Size.Y / 16;

            if (Texture != null)
            {
                for (int i = 0; i < maxY; i++)
                {
                    sb.Draw(Texture, new Vector2(Position.X, Position.Y + i * 16), DefaultSourceRect, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects, 0.7f);
                }
            }
        }
    }
}
