/*
 * Callback for drawing objects with a camera, a reflection matrix and a post-processing flag.
 */
using prirotra.Game3D;
using Microsoft.Xna.Framework;

namespace prirotra.Game3D
{
    public delegate void RenderObjects(Camera3D camera, Matrix reflectionMatrix, bool isPostProcessing);
}
