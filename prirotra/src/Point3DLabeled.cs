/*
 * Holds a 3D position, a color and an optional label, and draws them as a flat screen-space square
 * with text. The position is projected through the caller's view and projection matrices on every
 * Draw call, so moving the camera moves the square without touching this value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace prirotra
{
    public struct Point3DLabeled
    {
        public Vector3 Position;
        public Color Color;
        string label;

        /// <summary>
        /// Passes a null label, so Draw skips the text.
        /// </summary>
        public Point3DLabeled(Vector3 position, Color color)
            : this(position, color, null)
        {
            
        }

        public Point3DLabeled(Vector3 position,Color color, string label)
            : this()
        {
            Position = position;
            Color = color;
            Label = label;
        }

        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        /// <summary>
        /// A size×size square whose top-left corner, not its centre, sits on the projected
        /// Position. Projection uses an identity world matrix.
        /// </summary>
        public void Draw(SpriteBatch sb, SpriteFont font, Matrix view, Matrix projection, GraphicsDevice gd, Texture2D Pixel, float size)
        {
            // The projected Z is depth, which is dropped here. Only the screen X and Y are kept.
            Vector3 spritePos = gd.Viewport.Project(Position, projection, view, Matrix.Identity);
            Vector2 screenPoint = new Vector2(spritePos.X, spritePos.Y);

            // Drawn at layer 1 with no rotation.
            sb.Draw(Pixel, screenPoint, null, Color, 0f, Vector2.Zero, new Vector2(size, size), SpriteEffects.None, 1f);

            if (!string.IsNullOrEmpty(Label))
            {
                // Text shares the square's top-left corner, so the two overlap.
                sb.DrawString(font, Label, screenPoint, Color);
            }
        }
    }
}
