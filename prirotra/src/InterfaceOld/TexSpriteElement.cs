/*
 * Keeps a list of sprites that all share one texture and draws each one relative to the element's
 * top-left. AddSprite turns a requested pixel size into a scale against the texture or crop size
 * and returns the sprite's index for later changes such as rotation. SetTextureAndClear swaps the
 * texture and empties the list together.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace prirotra.InterfaceOld
{
    public class TexSpriteElement : JElement
    {
        /// <summary>
        /// Per-sprite state, where size holds a scale factor rather than pixels.
        /// </summary>
        private class sprite
        {
            public Vector2 pos, size;
            public float rotation;
            public Color color;
            public Rectangle? crop;
        }


        List<sprite> sprites = new List<sprite>();


        public TexSpriteElement()
            : base()
        {
        }


        /// <summary>
        /// Clears the sprites because their scales were computed from the old texture's size.
        /// </summary>
        public void SetTextureAndClear(Texture2D texture)
        {
            Texture = texture;
            sprites.Clear();
        }


        public int AddSprite(Vector2 pos, Vector2 size)
        {
            return AddSprite(pos, size, Color.White.ToVector4());
        }

        /// <summary>
        /// Needs Texture set first, since the pixel size is divided by the texture size: 64 pixels
        /// over a 32-pixel texture gives scale 2.
        /// </summary>
        public int AddSprite(Vector2 pos, Vector2 size, Vector4 color)
        {
            size.X /= Texture.Width;
            size.Y /= Texture.Height;

            sprites.Add(new sprite()
            {
                pos = pos,
                size = size,
                color = new Color(color),
            });

            return sprites.Count - 1;
        }

        /// <summary>
        /// Scale is taken against the crop, so a size equal to the crop's size draws it at 1:1.
        /// </summary>
        public int AddSprite(Vector2 pos, Vector2 size, Vector4 color, Rectangle crop)
        {
            size.X /= crop.Width;
            size.Y /= crop.Height;

            sprites.Add(new sprite()
            {
                pos = pos,
                size = size,
                color = new Color(color),
                crop = crop
            });

            return sprites.Count - 1;
        }


        public void SetSpriteRotation(int index, float rotation)
        {
            sprites[index].rotation = rotation;
        }


        public void ClearAllSprites()
        {
            sprites.Clear();
        }


        protected override void draw(SpriteBatch sb)
        {
            foreach (sprite s in sprites)
            {
                // Each sprite is drawn at TopLeftAbs plus its offset, rotated about its top-left,
                // at layer depth 0.5.
                sb.Draw(
                    Texture,
                    new Vector2(TopLeftAbs.X + s.pos.X, TopLeftAbs.Y + s.pos.Y),
                    s.crop,
                    s.color,
                    s.rotation,
                    Vector2.Zero,
                    s.size,
                    SpriteEffects.None,
                    0.5f);
            }

            base.draw(sb);
        }


        public Texture2D Texture { get; private set; }

        public virtual Color Color { get; set; }

        public AlphaBlendMode AlphaMode { get; set; }
    }
}
