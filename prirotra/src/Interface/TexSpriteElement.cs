/*
 * Keeps a list of sprites cut from one texture atlas and draws them relative to the element's
 * absolute top-left. TexSpriteElement stores each sprite's offset, scale, rotation, tint and crop,
 * and works out the scale from a pixel size when the sprite is added. TexUVElement builds on it:
 * BuildUVs takes regions given as UV fractions and turns each one into a grid of unscaled, cropped
 * tiles, so a target larger than its source repeats the source instead of stretching it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.Interface
{
    public class TexSpriteElement : JElement
    {
        Texture2D texture; //Texture atlas.
        Color color;
        AlphaBlendMode alphaMode;

        public Texture2D Texture
        {
            get { return texture; }
        }

        /// <summary>
        /// Clears the sprites because their scales were worked out against the previous texture's
        /// size.
        /// </summary>
        public void SetTextureAndClear(Texture2D texture)
        {
            this.texture = texture;
            sprites.Clear();
        }

        private sealed class Sprite
        {
            public Vector2 relPos;
            public Vector2 size;
            public float rotation;
            public Color color;
            public Rectangle? crop;
        }

        /// <summary>
        /// Adds a sprite, and returns its index.
        /// </summary>
        public int AddSprite(Vector2 pos, Vector2 size)
        {
            // Uses a white tint.
            return AddSprite(pos, size, Color.White.ToVector4());
        }

        public int AddSprite(Vector2 pos, Vector2 size, Vector4 color)
        {
            // Without a crop the whole texture is drawn, so the scale is the pixel size over the
            // texture size: 128×64 on a 256×256 texture gives 0.5×0.25. The texture must be set
            // first.
            size.X /= texture.Width;
            size.Y /= texture.Height;
            sprites.Add(new Sprite() { relPos = pos, size = size, color = new Color(color) });
            // Sprites are only appended, so an index stays valid until ClearAllSprites or
            // SetTextureAndClear empties the list.
            return sprites.Count - 1;
        }

        /// <summary>
        /// Adds a sprite, and returns its index.
        /// </summary>
        public int AddSprite(Vector2 pos, Vector2 size, Vector4 color, Rectangle crop)
        {
            // SpriteBatch takes a scale, so the pixel size is divided by the crop size. For
            // example, 64×32 over a 32×32 crop gives 2×1. AddSplitUV passes a crop equal to the
            // size, which gives a scale of about 1. Overloads without a crop divide by the
            // texture's size.
            size.X /= crop.Width;
            size.Y /= crop.Height;

            sprites.Add(new Sprite() { relPos = pos, size = size, color = new Color(color), crop = crop });
            return sprites.Count - 1;
        }

        List<Sprite> sprites = new List<Sprite>();

        /// <summary>
        /// Rotation is in radians about the sprite's top-left corner, because Draw uses a zero
        /// origin.
        /// </summary>
        public void SetSpriteRotation(int index, float rotation)
        {
            sprites[index].rotation = rotation;
        }

        public void ClearAllSprites()
        {
            sprites.Clear();
        }

        public override void Draw()
        {
            foreach (Sprite s in sprites)
            {
                // The position is the element's absolute top-left plus the stored offset, and the
                // layer depth is fixed at 0.5.
                EssentialAssets.spriteBatch.Draw(
                    Texture,
                    new Vector2(TopLeftAbs.X + s.relPos.X, TopLeftAbs.Y + s.relPos.Y),
                    s.crop,
                    s.color,
                    s.rotation,
                    Vector2.Zero,
                    s.size,
                    SpriteEffects.None, 0.5f
                    );
            }

            base.Draw();
        }

        public virtual Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        public AlphaBlendMode AlphaMode {
            get
            {
                return alphaMode;
            }
            set
            {
                alphaMode = value;
            }
        }
    }

    public class TexUVElement : TexSpriteElement
    {
        /// <summary>
        /// Set to this instance in the constructor, so every call made through it works on this
        /// element's own sprite list.
        /// </summary>
        protected TexSpriteElement element;

        public string TexturePath;

        Vector2 maxPoint;

        /// <summary>
        /// This field hides the inherited Color property. It tints tiles when they are built, so a
        /// change shows only after the next BuildUVs.
        /// </summary>
        public Color Color = Color.White;

        public TexUVElement()
        {
            element = this;
            element.AlphaMode = AlphaBlendMode.Alpha;
            Color = Color.White;
        }

        public override void LoadContent()
        {
            // Loading a texture clears all sprites, so BuildUVs has to run after this.
            if(!string.IsNullOrEmpty(TexturePath))
                element.SetTextureAndClear(EssentialAssets.Load(TexturePath));

            base.LoadContent();
        }

        public void BuildUVs(UVTarget[] uvs)
        {
            // Without a texture, nothing is cleared or built.
            if (element.Texture == null)
                return;

            element.ClearAllSprites();

            maxPoint = Vector2.Zero;

            for (int i = 0; i < uvs.Length; i++)
            {
                AddSplitUV(uvs[i]);
            }
        }

        /// <summary>
        /// Makes sure no scaling is hapening.
        /// </summary>
        public void AddSplitUV(UVTarget uv)
        {
            if (element.Texture == null)
                return;

            // Target size in texture-size units, comparable with UVSize: a 236-pixel-wide target
            // on a 256-pixel texture gives 0.921875.
            Vector2 uvSizeRelish = new Vector2(uv.Size.X / element.Texture.Width, uv.Size.Y / element.Texture.Height);

            // Tile counts round up: with UVSize 0.75, the 0.921875 above gives a ratio of about
            // 1.229, so countX is 2 and isRoundedX is false.
            int countX = (int)Math.Ceiling(uvSizeRelish.X / uv.UVSize.X);
            int countY = (int)Math.Ceiling(uvSizeRelish.Y / uv.UVSize.Y);

            bool isRoundedX = (uvSizeRelish.X / uv.UVSize.X) == countX;
            bool isRoundedY = (uvSizeRelish.Y / uv.UVSize.Y) == countY;

            float bufferPoint = uv.PositionPixels.X + uv.Size.Y * element.Texture.Width;

            if (bufferPoint > maxPoint.X)
                maxPoint.X = bufferPoint;

            bufferPoint = uv.PositionPixels.X + uv.Size.Y * element.Texture.Width;

            if (bufferPoint > maxPoint.Y)
                maxPoint.Y = bufferPoint;

            for (int xp = 0; xp < countX; xp++)
            {
                for (int yp = 0; yp < countY; yp++)
                {
                    Vector2 realSize;

                    // Only the last tile in a row or column can be partial: 0.921875 % 0.75 is
                    // 0.171875, which gives 44 pixels after a full 192-pixel tile, 236 in all.
                    if (xp + 1 == countX && !isRoundedX)
                    {
                        realSize.X = uvSizeRelish.X % uv.UVSize.X * element.Texture.Width;
                    }
                    else
                    {
                        realSize.X = uv.UVSize.X * element.Texture.Width;
                    }

                    if (yp + 1 == countY && !isRoundedY)
                    {
                        realSize.Y = uvSizeRelish.Y % uv.UVSize.Y * element.Texture.Height;
                    }
                    else
                    {
                        realSize.Y = uv.UVSize.Y * element.Texture.Height;
                    }

                    // Tiles advance to the right in X and upward in Y from PositionPixels.Y; every
                    // crop starts at the region's origin, so a partial tile shows the first part
                    // of the source region.
                    element.AddSprite(
                        new Vector2(uv.PositionPixels.X + xp * uv.UVSize.X * element.Texture.Width,
                            uv.PositionPixels.Y - yp * uv.UVSize.Y * element.Texture.Height - realSize.Y),
                        realSize,
                        Color.ToVector4(),
                        new Rectangle((int)(uv.UVPosition.X * element.Texture.Width),
                            (int)(uv.UVPosition.Y * element.Texture.Height),
                             (int)realSize.X,
                             (int)realSize.Y)
                         );
                }
            }
        }
    }
}
