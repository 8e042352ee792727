/*
 * Draws a texture into the fixed Destination rectangle (x, y, width, height) and shifts which part
 * of the texture is shown as the camera moves, scaled by ScrollMultiplier. LoadContent must set
 * Texture before Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using prirotra;
using prirotra.Tools;

namespace prirotra.Game2D
{
	public class ScrollingTexture
	{
        public string TexturePath { get; set; }
        public Texture2D Texture { get; set; }

        public Color Color { get; set; } = Color.White;
        public float DrawDepth { get; set; } = 1;

        public float ScrollMultiplier { get; set; }
        public float Scale { get; set; }

        public Vector2 Offset { get; set; }
        public Vector4 Destination { get; set; }

        public ScrollingType Type { get; set; }

        public ScrollingTexture(string texturepath, Vector4 destination, float scrollMultiplier = 0, float scale = 1)
		{
			this.TexturePath = texturepath;
            this.ScrollMultiplier = scrollMultiplier;
            this.Scale = scale;
            Destination = destination;
        }

        public void LoadContent(ContentManager content)
        {
            if (TexturePath != null)
                Texture = content.Load<Texture2D>(TexturePath);
        }

        public void Draw(SpriteBatch sb, Camera2D camera)
        {
            // The source size is Destination's size divided by Scale, so Scale 2 shows 400 texels
            // across an 800-wide destination. The camera shift is divided the same way: camera X
            // 200 with ScrollMultiplier 0.5 moves the source 200 * 0.5 / 2 = 50 texels.
            Vector4 rect2 = new Vector4(Offset.X, Offset.Y, Destination.Z / Scale, Destination.W / Scale);
            if (Type == ScrollingType.Both || Type == ScrollingType.OnlyX)
                rect2.X += camera.Position.X * ScrollMultiplier / Scale;
            // Y scrolls for every Type except OnlyX.
            if (Type != ScrollingType.OnlyX)
                rect2.Y += camera.Position.Y * ScrollMultiplier / Scale;

            Ward.Watch("rect2", rect2.ToString());
            Ward.Watch("Destination", Destination.ToString());

            sb.InternalDraw(Texture, Destination, rect2, Color, 0f, Vector2.Zero, SpriteEffects.None, DrawDepth);
        }
    }
}
