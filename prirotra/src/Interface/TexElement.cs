/*
 * Draws one texture, or a cropped part of it, stretched to the element's rectangle at its absolute
 * top-left and tinted with the Color inherited from XenElement. The texture comes from TexturePath
 * in LoadContent or from the Texture setter, which also gives an unsized element the texture's
 * size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.Interface
{
    public class TexElement : XenElement
    {
        protected Texture2D texture;
        public string TexturePath;

        public TexElement()
            : base()        
        {
        }

        public virtual Texture2D Texture
        {
            get
            {
                return texture;
            }
            set
            {
                if (value != texture)
                {
                    texture = value;
                    // An element that is still at most 1×1 takes the texture's pixel size; a
                    // larger size set beforehand is kept, and assigning the same texture again
                    // does nothing.
                    if (Width <= 1 && Height <= 1)
                    {
                        Width = texture.Width;
                        Height = texture.Height;
                    }
                }
            }
        }

        public override int Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
            }
        }


        public override int Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                base.Height = value;
            }
        }

        public override void LoadContent()
        {
            if (!string.IsNullOrEmpty(TexturePath))
                Texture = EssentialAssets.Load(TexturePath);

            base.LoadContent();
        }

        /// <summary>
        /// Null draws the whole texture; a rectangle picks the source region in texture pixels.
        /// </summary>
        Rectangle? textureCrop = null;

        /// <summary>
        /// Crops the Texture.
        /// </summary>
        public Rectangle? TextureCrop
        {
            get
            {
                return textureCrop;
            }
            set
            {
                textureCrop = value;
            }
        }

        public override void Draw()
        {
            EssentialAssets.spriteBatch.Draw(Texture, new Rectangle(TopLeftAbs.X, TopLeftAbs.Y, Width, Height), TextureCrop, Color);
            base.Draw();
        }
    }
}
