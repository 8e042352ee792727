/*
 * Exposes how many sprite instances the sprite element currently holds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.Common.Draw2D
{
    partial class SpriteElement : Element
    {
        public int InstanceCount { get; internal set; }
    }
}
