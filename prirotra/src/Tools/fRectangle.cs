using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
    /// <summary>
    /// Rectangle with float position and size (line and spline bounds).
    /// </summary>
    public struct fRectangle
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        public fRectangle(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
        public fRectangle(Vector2 position, Vector2 size) : this(position.X, position.Y, size.X, size.Y) { }

        public Vector2 Position { get { return new Vector2(X, Y); } }
        public Vector2 Size { get { return new Vector2(Width, Height); } }
        public Vector2 Center { get { return new Vector2(X + Width / 2f, Y + Height / 2f); } }

        public static implicit operator fRectangle(AABB a) { return new fRectangle(a.Min, a.Size); }
        public static implicit operator AABB(fRectangle r) { return new AABB(r.X, r.Y, r.Width, r.Height); }

        public bool Contains(Vector2 point) { return ((AABB)this).Contains(point); }
        public bool Contains(Line line) { return Contains(line.Start) && Contains(line.End); }
        public bool Contains(SimpleLine line) { return Contains(line.StartPoint) && Contains(line.EndPoint); }
        public bool Intersects(Line line) { return ((AABB)this).Intersects(line.Start, line.End); }
        public bool Intersects(SimpleLine line) { return ((AABB)this).Intersects(line.StartPoint, line.EndPoint); }
    }

    /// <summary>
    /// Axis-aligned 3D box given by its minimum corner and size.
    /// </summary>
    public struct AABB3
    {
        public Vector3 Min;
        public Vector3 Max;

        public AABB3(Vector3 position, Vector3 size)
        {
            Min = position;
            Max = position + size;
        }

        public Vector3 Size { get { return Max - Min; } }
        /// <summary>
        /// Middle of the bottom face (lowest Z: the engine's 3D up is Z, as Camera3D's view says);
        /// setting it moves the box and keeps its size.
        /// </summary>
        public Vector3 CenterBottom
        {
            get { return new Vector3((Min.X + Max.X) / 2f, (Min.Y + Max.Y) / 2f, Min.Z); }
            set { Vector3 size = Size; Min = value - new Vector3(size.X / 2f, size.Y / 2f, 0); Max = Min + size; }
        }

        public bool Contains(Vector3 point)
        {
            return point.X >= Min.X && point.X <= Max.X && point.Y >= Min.Y && point.Y <= Max.Y && point.Z >= Min.Z && point.Z <= Max.Z;
        }
    }
}
