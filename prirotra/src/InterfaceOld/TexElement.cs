/*
 * Draws one texture stretched over the element's box, or only its TextureCrop region when set,
 * tinted by Color. The texture is set directly or loaded from TexturePath in LoadContent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace prirotra.InterfaceOld
{
    public class TexElement : JElement
    {
        protected Texture2D texture;
        public string TexturePath;
        private Rectangle? source;

        /// <summary>
        /// Only a different texture is applied, and its pixel size becomes the element size when
        /// both Width and Height are still at most 1.
        /// </summary>
        public virtual Texture2D Texture { get { return texture; } set { if (value != texture) { texture = value; if (Width <= 1 && Height <= 1) { Width = texture.Width; Height = texture.Height; } } } }
        public override int Width
        {
            get { return base.Width; }
            set { base.Width = value; }
        }
        public override int Height
        {
            get { return base.Height; }
            set { base.Height = value; }
        }


        public TexElement()
            : base()
        {
            
        }


        /// <summary>
        /// Loads only when TexturePath is non-empty, before base content loading.
        /// </summary>
        public override void LoadContent(ContentManager content)
        {
            if (!String.IsNullOrEmpty(TexturePath))
            {
                Texture = content.Load<Texture2D>(TexturePath);
            }
            base.LoadContent(content);
        }


        public Rectangle? TextureCrop
        {
            get { return source; }
            set { source = value;  }
        }

        public AlphaBlendMode AlphaMode { get; set; }


        protected override void draw(SpriteBatch sb)
        {

            if (Texture != null)
            {
                // The texture fills Width by Height at TopLeftAbs; a null crop draws the whole
                // texture, as SpriteBatch treats a null source rectangle.
                sb.Draw(Texture, new Rectangle(TopLeftAbs.X, TopLeftAbs.Y, Width, Height), TextureCrop, Color);
            }
            base.draw(sb);
        }


    }
}
