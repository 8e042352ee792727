using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace prirotra.Tools
{
    public static class RectangleExtensions
    {
        /// <summary>
        /// Removes negative width and height by updating the origin
        /// </summary>
        public static Rectangle Validate(this Rectangle rect)
        {
            // With X 10 and Width -4, the result is Width 4 and X 6, so the rectangle covers the
            // same span.
            if (rect.Width < 0)
            {
                rect.Width *= -1;
                rect.X -= rect.Width;
            }

            if (rect.Height < 0)
            {
                rect.Height *= -1;
                rect.Y -= rect.Height;
            }

            return rect;
        }

        public static bool IsValid(this Rectangle rect)
        {
            // Zero size counts as valid.
            return rect.Width >= 0 && rect.Height >= 0;
        }

        public static Point2 Max(this Rectangle rect)
        {
            return new Point2(rect.Right, rect.Bottom);
        }

        /// <summary>
        /// The overlap of the two rectangles. Disjoint inputs give a negative width or height, which
        /// IsValid reports as false.
        /// </summary>
        public static Rectangle Overlap(this Rectangle rect, Rectangle target)
        {
            var x1 = Math.Max(rect.X, target.X);
            var y1 = Math.Max(rect.Y, target.Y);
            var x2 = Math.Min(rect.Right, target.Right);
            var y2 = Math.Min(rect.Bottom, target.Bottom);
            return new Rectangle(x1, y1, x2 - x1, y2 - y1);
        }

        public static Rectangle ToRectangle(this Viewport vp)
        {
            return new Rectangle(vp.X, vp.Y, vp.Width, vp.Height);
        }
    }
}
