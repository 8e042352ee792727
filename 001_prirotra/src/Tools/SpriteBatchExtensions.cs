using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Reflection;

namespace prirotra.Tools
{
    /// <summary>
    /// Calls SpriteBatch's non-public PushSprite and CheckBegin through reflection. This depends on
    /// their names and signatures in FNA.
    /// </summary>
    public static class SpriteBatchExtensions
    {
        private static MethodInfo pushSprite;
        private static MethodInfo checkBegin;

        private static object[] pushParams;
        private static object[] checkParams;

        public static void InternalDraw(this SpriteBatch sb, Texture2D texture, Vector4 destination, Vector4 sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float depth)
        {
            getInternalDraw();
            // Checks that Begin has been called before queuing the sprite. Reflection wraps any
            // exception it throws in TargetInvocationException.
            checkBegin.Invoke(sb, checkParams);

            // pushParams is a shared static array, so concurrent calls would overwrite each
            // other's arguments.
            pushParams[0] = (Texture2D)texture;
            // The source rectangle goes from pixels to 0-1 texture coordinates. For example, X 32
            // on a 128-wide texture gives 0.25.
            pushParams[1] = (float)sourceRectangle.X / texture.Width;
            pushParams[2] = (float)sourceRectangle.Y / texture.Height;
            pushParams[3] = (float)sourceRectangle.Z / texture.Width;
            pushParams[4] = (float)sourceRectangle.W / texture.Height;
            pushParams[5] = (float)destination.X;
            pushParams[6] = (float)destination.Y;
            pushParams[7] = (float)destination.Z;
            pushParams[8] = (float)destination.W;
            pushParams[9] = (Color)color;
            // The origin is divided by both the source size and the texture size. A zero source
            // width or height gives Infinity or NaN here.
            pushParams[10] = (float)origin.X / sourceRectangle.Z / texture.Width;
            pushParams[11] = (float)origin.Y / sourceRectangle.W / texture.Height;
            pushParams[12] = (float)Math.Sin(rotation);
            pushParams[13] = (float)Math.Cos(rotation);
            pushParams[14] = (float)depth;
            // Keeps only the two flip bits of SpriteEffects.
            pushParams[15] = (byte)((int)effects & 3);

            pushSprite.Invoke(sb, pushParams);
        }

        private static void getInternalDraw()
        {
            // Looks up the methods once and caches them. If either method is missing, GetMethod
            // returns null and Invoke fails.
            if (pushSprite == null)
            {
                pushSprite = typeof(SpriteBatch).GetMethod("PushSprite", BindingFlags.NonPublic | BindingFlags.Instance);
                pushParams = new object[16];
                checkBegin = typeof(SpriteBatch).GetMethod("CheckBegin", BindingFlags.NonPublic | BindingFlags.Instance);
                checkParams = new object[] { "Draw" };
            }
        }
    }
}
