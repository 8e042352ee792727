/*
 * Holds a 2D screen-space segment whose angle and length are worked out once at construction, and
 * draws it as a rotated, stretched pixel texture with an optional label at its start.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace prirotra
{
    public struct LineLabeled
    {
        Vector2 start;
        Vector2 end;
        float rotation;
        float length;
        Color color;
        string label;

        /// <summary>
        /// Leaves the label null, so Draw writes no text.
        /// </summary>
        public LineLabeled(Vector2 start, Vector2 end, Color color)
            : this(start, end, color, null)
        {
            
        }

        public LineLabeled(Vector2 start, Vector2 end, Color color, string label)
            : this()
        {
            Start = start;
            End = end;
            // Start and End have private setters and are set only here, so Rotation and Length
            // stay matched to them, while Color and Label can change freely. For start (0, 0) and
            // end (0, 10), the rotation is π/2 and the length is 10.
            Vector2 delta = new Vector2(end.X - start.X, end.Y - start.Y);

            Rotation = (float)Math.Atan2(delta.Y, delta.X);
            Length = Vector2.Distance(start, end);

            Color = color;
            Label = label;
        }

        public Vector2 Start
        {
            get { return start; }
            private set { start = value; }
        }

        public Vector2 End
        {
            get { return end; }
            private set { end = value; }
        }

        public float Rotation {
            get { return rotation; }
            private set { rotation = value; }
        }
        
        public float Length
        {
            get { return length; }
            private set { length = value; }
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

        public void Draw(SpriteBatch sb, SpriteFont font, Texture2D Pixel, float thickness)
        {
            // Length scales the pixel texture along the line, so it is in pixels only when Pixel
            // is 1×1; the layer depth is 0.
            sb.Draw(Pixel, Start, null, Color, Rotation, Vector2.Zero, new Vector2(Length,thickness) , SpriteEffects.None, 0f);

            if (!string.IsNullOrEmpty(Label))
            {
                sb.DrawString(font, Label, Start, Color);
            }
        }
    }
}
