/*
 * Holds a 2D screen position, a rotation, a color and an optional label, and draws a scaled Pixel
 * square with its text at that position. Position and Rotation can only be set by the
 * constructors, while Color and Label stay writable after construction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace prirotra
{
    public struct PointLabeled
    {
        Vector2 position;
        float rotation;
        Color color;
        string label;

        /// <summary>
        /// Gives rotation 0 and a null label, so the square is axis-aligned and no text is drawn.
        /// </summary>
        public PointLabeled(Vector2 pos, Color color)
            : this(pos, color, 0, null)
        {

        }

        /// <summary>
        /// Rotation is in radians, as SpriteBatch expects.
        /// </summary>
        public PointLabeled(Vector2 pos, Color color, float rotation, string label)
            : this()
        {
            Position = pos;
            Rotation = rotation;
            Color = color;
            Label = label;
        }

        public Vector2 Position
        {
            get { return position; }
            private set { position = value; }
        }

        public float Rotation
        {
            get { return rotation; }
            private set { rotation = value; }
        }

        public Color Color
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

        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }

        /// <summary>
        /// Uniform scale of Pixel, so a 1×1 texture gives a size-pixel square. Rotation turns it
        /// about its top-left corner. Position and Rotation are fixed after construction.
        /// </summary>
        public void Draw(SpriteBatch sb, SpriteFont font, Texture2D Pixel, float size)
        {
            // This overload takes one float scale, so width and height are both size. For example,
            // size 4 with a 1×1 Pixel draws a 4×4 square.
            sb.Draw(Pixel, Position, null, Color, Rotation, Vector2.Zero, size, SpriteEffects.None, 1f);

            if (!string.IsNullOrEmpty(Label))
            {
                // This DrawString overload takes no rotation, so the text stays horizontal even
                // when the square is rotated.
                sb.DrawString(font, Label, Position, Color);
            }
        }
    }
}
