using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Tools.Draw2D
{
    /// <summary>
    /// Defines storage for a set of vertices which can be drawn as primitives.
    /// </summary>
    internal class Vertices<T> : VerticesBase where T : struct
    {
        private VertexBuffer buffer;
        private GraphicsDevice graphics;
        private List<T> vertices = new List<T>();

        public Vertices(GraphicsDevice graphics, T[] vertData) : base()
        {
            // The buffer is created with room for 100 vertices of T and is write only, so it
            // cannot be read back.
            this.buffer = new VertexBuffer(graphics, typeof(T), 100, BufferUsage.WriteOnly);
            this.graphics = graphics;
        }

        /// <summary>
        /// Line lists count two vertices per primitive, line strips and triangle strips give one
        /// and two fewer primitives than vertices, all other types count three. For
        /// example, 7 vertices as triangles give 2 primitives, and the leftover vertex is not
        /// drawn.
        /// </summary>
        public override void Draw(IndexBuffer indices, PrimitiveType primitiveType)
        {
            int primitiveCount = primitiveType == PrimitiveType.LineStrip ? this.vertices.Count - 1
                               : primitiveType == PrimitiveType.TriangleStrip ? this.vertices.Count - 2
                               : primitiveType == PrimitiveType.LineList ? this.vertices.Count / 2
                               : this.vertices.Count / 3;
            primitiveCount = System.Math.Max(primitiveCount, 0);
            this.Draw(indices, primitiveType, primitiveCount, 0, 0);
        }

        public override void Draw(IndexBuffer indices, PrimitiveType primitiveType, int primitiveCount, int startIndex, int vertexOffset)
        {
            // A zero count returns before any device state is changed.
            if (primitiveCount != 0)
            {
                this.graphics.SetVertexBuffer(this.buffer);
                // The index buffer is assigned before the branch, so a null value is also passed
                // to the device.
                this.graphics.Indices = indices;
                if (indices != null)
                {
                    // The whole index buffer is reported as the vertex range, starting at vertex
                    // 0.
                    this.graphics.DrawIndexedPrimitives(primitiveType, vertexOffset, 0, indices.IndexCount, startIndex, primitiveCount);
                }
                else
                {
                    // Without indices, startIndex is used as the first vertex.
                    this.graphics.DrawPrimitives(primitiveType, startIndex, primitiveCount);
                }
            }
        }

        /// <summary>
        /// Writes the instance array into this object's vertex buffer. The indices and
        /// primitiveType arguments are not used here.
        /// </summary>
        public void DrawInstances<U>(IndexBuffer indices, PrimitiveType primitiveType, U[] instances) where U : struct
        {
            this.buffer.SetData(instances);
        }
    }
}
