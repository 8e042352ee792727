/*
 * Defines a vertex format that carries position, normal, texture coordinate and color, and
 * describes that memory layout to the graphics API through a static VertexDeclaration exposed via
 * IVertexType. Equality compares all four fields, and hashing uses position alone.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.Tools
{
    // Position, Normal, Color, TextureCoordinates
    [Serializable()]
    public struct VertexPNTC : IVertexType
    {
        public Vector3 Position, Normal;
        public Vector2 TextureCoordinate;
        public Color Color;

        /// <summary>
        /// The offsets follow the field order: 12-byte vectors at 0 and 12, the 8-byte texture
        /// coordinate at 24, and the 4-byte packed color at 32. Reordering the fields or the
        /// elements would misread vertex data.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration =
            new VertexDeclaration(
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(sizeof(float) * 3, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
                new VertexElement(sizeof(float) * 6, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(sizeof(float) * 8, VertexElementFormat.Color, VertexElementUsage.Color, 0)
            );

        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }

        /// <summary>
        /// The color parameter comes before the texture coordinate here, unlike the layout order.
        /// </summary>
        public VertexPNTC(Vector3 position, Vector3 normal, Color color, Vector2 textureCoordinates)
        {
            Position = position;
            Normal = normal;
            Color = color;
            TextureCoordinate = textureCoordinates;
        }

        public override string ToString()
        {
            return string.Format("VertexPNTC {{ Position = {0}, Color = {1} }}", Position, Color);
        }

        public static bool operator ==(VertexPNTC left, VertexPNTC right)
        {
            return left.Position == right.Position
                && left.Normal == right.Normal
                && left.Color == right.Color
                && left.TextureCoordinate == right.TextureCoordinate;
        }

        public static bool operator !=(VertexPNTC left, VertexPNTC right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Hashing only Position stays consistent with ==, since vertices that compare equal share
        /// a position.
        /// </summary>
        public override int GetHashCode()
        {
            return Position.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // The exact type check returns false for any other type before the unboxing cast is
            // reached.
            if (obj.GetType() != GetType())
                return false;

            return this == (VertexPNTC)obj;
        }
    }
}
