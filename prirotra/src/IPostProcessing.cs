/*
 * Contract for post-processing passes that draw using a given RenderTarget2D.
 */
using Microsoft.Xna.Framework.Graphics;

namespace prirotra
{
    public interface IPostProcessing
    {
        void Draw(RenderTarget2D target);
    }
}
