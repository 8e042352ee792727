/*
 * Abstract base for drawable vertex sets, implemented by Vertices<T>.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Tools.Draw2D
{
    abstract class VerticesBase
    {
        private bool dirty = true;
        public void SetDirty()
        {
            this.dirty = true;
        }

        /// <summary>
        /// Vertices&lt;T&gt; derives the primitive count from its vertex total and forwards the
        /// call to the full overload.
        /// </summary>
        public abstract void Draw(IndexBuffer indices, PrimitiveType primitiveType);
        public abstract void Draw(IndexBuffer indices, PrimitiveType primitiveType, int primitiveCount, int startIndex, int vertexOffset);
    }
}
