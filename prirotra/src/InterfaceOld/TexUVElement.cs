/*
 * Fills target areas with tiles cut from a region of its own texture, splitting each area into
 * tiles no larger than the given UV size. BuildUVs clears the sprites and adds every target in
 * turn, and AddSplitUV computes the tile grid and adds one cropped sprite per tile through the
 * inherited sprite list. Both return without doing anything until a texture has been set, for
 * example by LoadContent from TexturePath.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using Math = System.Math;

namespace prirotra.InterfaceOld
{
    public class TexUVElement : TexSpriteElement
    {
        protected TexSpriteElement element;
        public string TexturePath;
        private Vector2 max;

        /// <summary>
        /// Hides the inherited Color property; this field is the tint given to every tile.
        /// </summary>
        new public Color Color = Color.White;


        public TexUVElement()
            : base()
        {
            // element refers to this instance, so the sprite calls below act on the inherited
            // sprite list.
            element = this;
            element.AlphaMode = AlphaBlendMode.Alpha;
            Color = Color.White;
        }


        public override void LoadContent(ContentManager content)
        {
            if (!String.IsNullOrEmpty(TexturePath))
            {
                element.SetTextureAndClear(content.Load<Texture2D>(TexturePath));
            }

            base.LoadContent(content);
        }


        public void BuildUVs(UVTarget[] uvs)
        {
            if (element.Texture == null) return;
            element.ClearAllSprites();
            max = Vector2.Zero;
            for (int i = 0; i < uvs.Length; i++)
            {
                AddSplitUV(uvs[i]);
            }
        }

        public void AddSplitUV(UVTarget uv)
        {
            if (element.Texture == null) return;

            // Converts the target size to texture fractions to count tiles. With a texture width
            // of 256, Size.X 160 and UVSize.X 0.25, this gives 0.625 / 0.25 = 2.5, so 3 columns:
            // two of 64 pixels and a last one of 32.
            Vector2 texUnits = new Vector2(uv.Size.X / element.Texture.Width, uv.Size.Y / element.Texture.Height);
            int hslot = (int)Math.Ceiling(texUnits.X / uv.UVSize.X);
            int vslot = (int)Math.Ceiling(texUnits.Y / uv.UVSize.Y);
            // True when the size is an exact multiple of the tile, so the last tile is full
            // instead of a remainder.
            bool plus1X = (texUnits.X / uv.UVSize.X) == hslot;
            bool plus1Y = (texUnits.Y / uv.UVSize.Y) == vslot;


            float cX = uv.PositionPixels.X + uv.Size.Y * element.Texture.Width;
            if (cX > max.X) max.X = cX;
            cX = uv.PositionPixels.X + uv.Size.Y * element.Texture.Width;
            if (cX > max.Y) max.Y = cX;


            for (int u = 0; u < hslot; u++)
            {
                for (int j = 0; j < vslot; j++)
                {
                    Vector2 _size;

                    if (u + 1 == hslot && !plus1X) _size.X = (texUnits.X % uv.UVSize.X) * element.Texture.Width;
                    else
                        _size.X = uv.UVSize.X * element.Texture.Width;
                    if (j + 1 == vslot && !plus1Y) _size.Y = (texUnits.Y % uv.UVSize.Y) * element.Texture.Height;
                    else
                        _size.Y = uv.UVSize.Y * element.Texture.Height;
                    // Columns advance right from PositionPixels.X, and rows stack upward with
                    // PositionPixels.Y as the bottom edge; each tile crops from the same
                    // UVPosition, sized like the tile, so it draws at scale 1.
                    element.AddSprite(new Vector2(uv.PositionPixels.X + u * uv.UVSize.X * element.Texture.Width, uv.PositionPixels.Y - j * uv.UVSize.Y * element.Texture.Height - _size.Y), _size, Color.ToVector4(), new Rectangle((int)(uv.UVPosition.X * element.Texture.Width), (int)(uv.UVPosition.Y * element.Texture.Height), (int)_size.X, (int)_size.Y));
                }
            }
        }
    }
}
