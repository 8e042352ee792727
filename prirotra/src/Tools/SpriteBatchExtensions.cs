using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace prirotra.Tools
{
    /// <summary>
    /// Draws with a float source rectangle in texture pixels, which may reach past the texture
    /// (it repeats under a wrapping sampler state), stretched over a float destination (x, y,
    /// width, height).
    /// </summary>
    public static class SpriteBatchExtensions
    {
        public static void InternalDraw(this SpriteBatch sb, Texture2D texture, Vector4 destination, Vector4 sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float depth)
        {
            // SpriteBatch takes whole-texel source rectangles: the source is widened to whole
            // texels and its fractional start goes into the origin, so source X still lands on
            // destination X. The widening can draw up to one texel past the destination's edges.
            int x = (int)Math.Floor(sourceRectangle.X);
            int y = (int)Math.Floor(sourceRectangle.Y);
            var source = new Rectangle(x, y, (int)Math.Ceiling(sourceRectangle.X + sourceRectangle.Z) - x, (int)Math.Ceiling(sourceRectangle.Y + sourceRectangle.W) - y);
            var scale = new Vector2(destination.Z / sourceRectangle.Z, destination.W / sourceRectangle.W);
            sb.Draw(texture, new Vector2(destination.X, destination.Y), source, color, rotation, origin + new Vector2(sourceRectangle.X - x, sourceRectangle.Y - y), scale, effects, depth);
        }
    }
}
