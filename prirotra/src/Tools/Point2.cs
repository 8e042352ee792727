/*
 * Supplies integer 2D and 3D points as structs that compare by value and have component-wise
 * arithmetic; Equals and GetHashCode agree, so both work as dictionary or set keys. Point2
 * converts freely to and from XNA's Point and to Vector2, and Point3 can be built from a Point2
 * plus a Z.
 */
using System;
using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
    /// <summary>
    /// Integer 2D point. Converts implicitly to and from XNA's Point and to Vector2; from Vector2
    /// only explicitly (truncating), so Point2 + Vector2 stays unambiguous.
    /// </summary>
    public struct Point2 : IEquatable<Point2>
    {
        public int X;
        public int Y;

        public Point2(int x, int y)
        {
            X = x;
            Y = y;
        }

        public static Point2 Zero { get { return new Point2(0, 0); } }
        public static Point2 MaxValue { get { return new Point2(int.MaxValue, int.MaxValue); } }
        public static Point2 MinValue { get { return new Point2(int.MinValue, int.MinValue); } }
        /// <summary>
        /// Stands for "no point given"; distinct from Zero.
        /// </summary>
        public static Point2 Null { get { return new Point2(int.MinValue, int.MinValue + 1); } }

        public float Length()
        {
            // Squares in double so large components do not overflow int; a point of (3, 4) gives
            // 5.
            return (float)Math.Sqrt((double)X * X + (double)Y * Y);
        }

        public static int Manhattan(Point2 a, Point2 b)
        {
            return Math.Abs(a.X - b.X) + Math.Abs(a.Y - b.Y);
        }

        public static Point2 operator +(Point2 a, Point2 b) { return new Point2(a.X + b.X, a.Y + b.Y); }
        public static Point2 operator -(Point2 a, Point2 b) { return new Point2(a.X - b.X, a.Y - b.Y); }
        public static Point2 operator -(Point2 a) { return new Point2(-a.X, -a.Y); }
        public static Point2 operator *(Point2 a, int b) { return new Point2(a.X * b, a.Y * b); }
        /// <summary>
        /// Divides each component with C#'s truncation toward zero, so (-3, 5) / 2 is (-1, 2);
        /// dividing by 0 throws DivideByZeroException.
        /// </summary>
        public static Point2 operator /(Point2 a, int b) { return new Point2(a.X / b, a.Y / b); }
        public static bool operator ==(Point2 a, Point2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Point2 a, Point2 b) { return !(a == b); }

        public static implicit operator Point2(Point p) { return new Point2(p.X, p.Y); }
        public static implicit operator Point(Point2 p) { return new Point(p.X, p.Y); }
        public static implicit operator Vector2(Point2 p) { return new Vector2(p.X, p.Y); }
        /// <summary>
        /// Truncates toward zero: (1.7, -1.7) becomes (1, -1).
        /// </summary>
        public static explicit operator Point2(Vector2 v) { return new Point2((int)v.X, (int)v.Y); }

        public bool Equals(Point2 other) { return this == other; }
        /// <summary>
        /// A boxed Point2 compares by value; any other type, or null, is unequal.
        /// </summary>
        public override bool Equals(object obj) { return obj is Point2 && this == (Point2)obj; }
        /// <summary>
        /// Mixes the components with large multipliers under unchecked so overflow wraps instead of
        /// throwing; equal points always hash alike, as Dictionary and HashSet need.
        /// </summary>
        public override int GetHashCode() { return unchecked(X * 73856093 ^ Y * 19349663); }
        public override string ToString() { return "{X:" + X + " Y:" + Y + "}"; }
    }

    /// <summary>
    /// Integer 3D point (generation grids).
    /// </summary>
    public struct Point3 : IEquatable<Point3>
    {
        public int X;
        public int Y;
        public int Z;

        public Point3(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        /// <summary>
        /// Lifts a grid cell to a layer: (2, 5) with z 3 gives (2, 5, 3).
        /// </summary>
        public Point3(Point2 xy, int z) : this(xy.X, xy.Y, z) { }

        public static Point3 Zero { get { return new Point3(0, 0, 0); } }

        public static Point3 operator +(Point3 a, Point3 b) { return new Point3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Point3 operator -(Point3 a, Point3 b) { return new Point3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        /// <summary>
        /// Truncates each component toward zero, as Point2's division does.
        /// </summary>
        public static Point3 operator /(Point3 a, int b) { return new Point3(a.X / b, a.Y / b, a.Z / b); }
        public static bool operator ==(Point3 a, Point3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Point3 a, Point3 b) { return !(a == b); }

        /// <summary>
        /// Explicit only, unlike Point2's implicit Vector2 conversion, so turning a Point3 into a
        /// Vector3 needs a cast.
        /// </summary>
        public static explicit operator Vector3(Point3 p) { return new Vector3(p.X, p.Y, p.Z); }

        public bool Equals(Point3 other) { return this == other; }
        public override bool Equals(object obj) { return obj is Point3 && this == (Point3)obj; }
        /// <summary>
        /// Adds a third multiplier so Z takes part in the hash; equal points still hash alike.
        /// </summary>
        public override int GetHashCode() { return unchecked(X * 73856093 ^ Y * 19349663 ^ Z * 83492791); }
        public override string ToString() { return "{X:" + X + " Y:" + Y + " Z:" + Z + "}"; }
    }
}
