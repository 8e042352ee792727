/*
 * Holds a 3D line segment with a colour and an optional label, and draws it in 2D by projecting
 * both ends to the screen and stretching a pixel texture between them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace prirotra
{
    public struct Line3DLabeled
    {
        public Vector3 Start;
        public Vector3 End;
        public Color Color;
        private string label;

        public Line3DLabeled(Vector3 start, Vector3 end, Color color)
            : this(start, end, color, null)
        {
            
        }

        public Line3DLabeled(Vector3 start, Vector3 end, Color color, string label)
            : this()
        {
            Start = start;
            End = end;
            Label = label;
            Color = color;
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

        public void Draw(SpriteBatch sb, SpriteFont font, Matrix view, Matrix projection, GraphicsDevice gd, Texture2D Pixel, float thickness)
        {
            Vector3 v1, v2;
            Vector2 delta, screenPoint;

            // Projects with an identity world matrix, so Start and End are treated as world
            // coordinates.
            v1 = gd.Viewport.Project(Start, projection, view, Matrix.Identity);
            v2 = gd.Viewport.Project(End, projection, view, Matrix.Identity);

            delta = new Vector2(v2.X - v1.X, v2.Y - v1.Y);
            screenPoint = new Vector2(v1.X, v1.Y);

            // The scale's X is the screen length when Pixel is 1×1: a delta of (3, 4) gives length
            // 5 and an angle of atan2(4, 3), about 0.93 radians. The zero origin puts the
            // thickness on one side of the line.
            sb.Draw(Pixel, screenPoint, null, Color, (float)Math.Atan2(delta.Y, delta.X), Vector2.Zero, new Vector2(Vector2.Distance(Vector2.Zero, delta), thickness), SpriteEffects.None, 1f);

            if (!string.IsNullOrEmpty(Label))
            {
                sb.DrawString(font, Label, screenPoint, Color);
            }
        }
    }
}
