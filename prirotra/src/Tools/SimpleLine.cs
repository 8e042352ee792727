using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.Tools
{
    /// <summary>
    /// A segment that caches its bounds, facing, angle and length. While Static is true, each value
    /// is computed on first read and then reused. Setting StartPoint or EndPoint later does not
    /// refresh it. The four-float constructor makes a double-sided line and the two-Vector2 one a
    /// single-sided line. Every constructor except the last makes a static line.
    /// </summary>
    public class SimpleLine
    {
        /// <summary>
        /// Create a blank line
        /// </summary>
        public SimpleLine() : this(Vector2.Zero, Vector2.One) { }

        /// <summary>
        /// Create a simple line double sided
        /// </summary>
        /// <param name="startX"></param>
        /// <param name="startY"></param>
        /// <param name="endX"></param>
        /// <param name="endY"></param>
        public SimpleLine(float startX, float startY, float endX, float endY) : this(new Vector2(startX, startY), new Vector2(endX, endY), true) { }

        /// <summary>
        /// Create a simple single-sided line
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        public SimpleLine(Vector2 startPoint, Vector2 endPoint) : this(startPoint, endPoint, false) { }

        /// <summary>
        /// Create a simple line
        /// </summary>
        /// <param name="startPoint">Line Start Point</param>
        /// <param name="endPoint">Line End Point</param>
        /// <param name="doubleSided">Whether this line is Double sided</param>
        public SimpleLine(Vector2 startPoint, Vector2 endPoint, bool doubleSided) : this(startPoint, endPoint, doubleSided, false) { }

        private Vector2 startPoint;
        private Vector2 endPoint;

        private bool isDouble;
        private Vector2 centerPoint = new Vector2(float.NaN, float.NaN);
        private bool isStatic = true;

        /// <summary>
        /// Null means that facing has not been computed yet.
        /// </summary>
        private bool? isLeft, isRight, isTop, isBottom;
        /// <summary>
        /// NaN marks a value not yet computed. The Static setter puts these back to NaN.
        /// </summary>
        private float rotation = float.NaN;
        private double rotationRadians = double.NaN;
        private float length = float.NaN;

        private ColorX color = ColorX.White;

        private static Texture2D lineTexture;

        public int DrawDepth = 5;

        /// <summary>
        /// Create a simple line
        /// </summary>
        /// <param name="startPoint">Line Start Point</param>
        /// <param name="endPoint">Line End Point</param>
        /// <param name="doubleSided">Whether this line is Double sided</param>
        /// <param name="IsStatic">Whether this line is static</param>
        public SimpleLine(Vector2 startPoint, Vector2 endPoint, bool doubleSided, bool IsStatic)
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
            this.isDouble = doubleSided;
            // Goes through the Static setter rather than the field, so false also resets every
            // cache.
            this.Static = IsStatic;
        }
        /// <summary>
        /// The color of the line
        /// </summary>
        public ColorX ColorX { get { return color; } set { this.color = value; } }


        /// <summary>
        /// Returns the starting point of the line
        /// </summary>
        public virtual Vector2 StartPoint { get { return startPoint; } set { startPoint = value; } }
        /// <summary>
        /// Return the ending point of the line
        /// </summary>
        public virtual Vector2 EndPoint { get { return endPoint; } set { endPoint = value; } }

        /// <summary>
        /// Return the start point as Vector3
        /// </summary>
        public Vector3 StartPointV3 { get { return new Vector3(startPoint.X, startPoint.Y, 0); } }
        /// <summary>
        /// Return the end point as Vector3
        /// </summary>
        public Vector3 EndPointV3 { get { return new Vector3(endPoint.X, endPoint.Y, 0); } }

        public Vector2 CenterPoint
        {
            get
            {
                // Midpoint of the bounding box, which is also the segment midpoint: (0,0) to (4,2)
                // gives (2,1).
                if (!isStatic || float.IsNaN(centerPoint.X))
                    this.centerPoint = new Vector2(Left + (Right - Left) / 2, Top + (Bottom - Top) / 2);
                return this.centerPoint;
            }
        }

        /// <summary>
        /// Returns whether the line is static or not, used for more efficient calculations
        /// </summary>
        public virtual bool Static
        {
            get { return isStatic; }
            set
            {
                this.isStatic = value;
                // Only turning Static off clears the caches. Turning it back on keeps whatever the
                // last reads stored, and those values are reused from then on.
                if (!value)
                {
                    this.rotation = float.NaN;
                    this.rotationRadians = double.NaN;
                    this.length = float.NaN;
                    this.left = float.NaN;
                    this.right = float.NaN;
                    this.top = float.NaN;
                    this.bottom = float.NaN;
                    this.centerPoint.X = float.NaN;
                    this.isLeft = null;
                    this.isRight = null;
                    this.isTop = null;
                    this.isBottom = null;
                }
            }
        }

        private float left = float.NaN, right = float.NaN, top = float.NaN, bottom = float.NaN;
        /// <summary>
        /// Returns the left most point of the line
        /// </summary>
        public float Left { get { if (!isStatic || float.IsNaN(left)) this.left = MathHelper.Min(startPoint.X, endPoint.X); return this.left; } }
        /// <summary>
        /// Returns the right most point of the line
        /// </summary>
        public float Right { get { if (!isStatic || float.IsNaN(right)) this.right = MathHelper.Max(startPoint.X, endPoint.X); return this.right; } }
        /// <summary>
        /// Returns the top most point of the line
        /// </summary>
        public float Top { get { if (!isStatic || float.IsNaN(top)) this.top = MathHelper.Min(startPoint.Y, endPoint.Y); return this.top; } }
        /// <summary>
        /// Returns the bottom most point of the line
        /// </summary>
        public float Bottom { get { if (!isStatic || float.IsNaN(this.bottom)) this.bottom = MathHelper.Max(startPoint.Y, endPoint.Y); return this.bottom; } }

        /// <summary>
        /// Return whether this line is pointing in a Direction.
        /// </summary>
        /// <param name="direction">The direction to check for</param>
        /// <returns></returns>
        public virtual bool IsDirection(Direction direction)
        {
            // Each compass direction has its own cache. All always answers true and None false.
            // Any other value falls through to true.
            switch (direction)
            {
                case Direction.East:
                    if (!isStatic || !isRight.HasValue)
                        isRight = isDirectionCalc(direction);
                    return isRight.Value;
                case Direction.West:
                    if (!isStatic || !isLeft.HasValue)
                        isLeft = isDirectionCalc(direction);
                    return isLeft.Value;
                case Direction.North:
                    if (!isStatic || !isTop.HasValue)
                        isTop = isDirectionCalc(direction);
                    return isTop.Value;
                case Direction.South:
                    if (!isStatic || !isBottom.HasValue)
                        isBottom = isDirectionCalc(direction);
                    return isBottom.Value;
                case Direction.All:
                    return true;
                case Direction.None:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A double-sided line faces both ways across itself: East and West unless it is
        /// horizontal, North and South unless it is vertical.
        /// </summary>
        private bool isDirectionCalc(Direction a)
        {
            if (isDouble)
            {
                if (a == Direction.West || a == Direction.East)
                {
                    if (this.startPoint.Y == this.endPoint.Y)
                        return false;
                }
                if (a == Direction.North || a == Direction.South)
                {
                    if (this.startPoint.X == this.endPoint.X)
                        return false;
                }
                return true;
            }
            // A single-sided line faces by its direction of travel: West toward smaller Y, East
            // toward larger Y, North toward larger X, South toward smaller X.
            switch (a)
            {
                case Direction.West:
                    // The two X tests together cover every X, so only the Y comparison decides.
                    if (this.startPoint.X <= this.endPoint.X && this.startPoint.Y > this.endPoint.Y)
                        return true;
                    if (this.startPoint.X > this.endPoint.X && this.startPoint.Y > this.endPoint.Y)
                        return true;
                    return false;
                case Direction.East:
                    if (this.startPoint.X <= this.endPoint.X && this.startPoint.Y < this.endPoint.Y)
                        return true;
                    if (this.startPoint.X > this.endPoint.X && this.startPoint.Y < this.endPoint.Y)
                        return true;
                    return false;
                case Direction.North:
                    if (this.startPoint.X < this.endPoint.X) return true;
                    return false;
                case Direction.South:
                    if (this.startPoint.X > this.endPoint.X) return true;
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Return the Rotation of this line in Degrees
        /// </summary>
        /// <returns>Degrees of Rotation</returns>
        public float Rotation()
        {
            if (!isStatic || float.IsNaN(rotation))
                    this.rotation = MathHelper.ToDegrees((float)RotationRadians());
            return this.rotation;
        }

        /// <summary>
        /// Returns the Rotation of this line in Radians
        /// </summary>
        /// <returns>Rotation</returns>
        public double RotationRadians()
        {
            // Atan of the slope gives (-π/2, π/2) for lines running right. Adding π when the end
            // is left of or level with the start covers the rest, so results lie in (-π/2, 3π/2].
            // (0,0) to (-1,0) gives π. (0,0) to (0,5) gives π/2, because the float division yields
            // negative infinity. A zero-length line gives NaN, which is then recomputed on every
            // call.
            if (!isStatic || double.IsNaN(this.rotationRadians))
                if (this.endPoint.X <= this.startPoint.X)
                    this.rotationRadians = Math.Atan((this.startPoint.Y - this.endPoint.Y) / (this.startPoint.X - this.endPoint.X)) + MathHelper.Pi;
                else
                    this.rotationRadians = Math.Atan((this.startPoint.Y - this.endPoint.Y) / (this.startPoint.X - this.endPoint.X));
            return this.rotationRadians;
        }
        
        /// <summary>
        /// Same angle rule from p1 to p2, without caching.
        /// </summary>
        public static double RotationRadians(Vector2 p1, Vector2 p2)
        {
            if (p2.X <= p1.X)
                return Math.Atan((p1.Y - p2.Y) / (p1.X - p2.X)) + MathHelper.Pi;
            else
                return Math.Atan((p1.Y - p2.Y) / (p1.X - p2.X));
        }

        public virtual bool Intersects(SimpleLine line)
        {
            Vector2 b;
            return Intersects(line, out b);
        }
        public virtual bool Intersects(SimpleLine line, out Vector2 intersectionPoint)
        {
            return LineCollision(this, line, out intersectionPoint);
        }

        public virtual bool Intersects(fRectangle rectangle)
        {
            return rectangle.Intersects(this);
        }

        public virtual bool ContainedBy(fRectangle rectangle)
        {
            return rectangle.Contains(this);
        }

        /// <summary>
        /// den is the cross product of the two directions. t is the position along sourceLine and s
        /// along targetLine, and a hit needs both in [0, 1], so touching endpoints count. For
        /// (0,0)-(2,2) against (0,2)-(2,0): den is -8, t = s = 0.5, and the point is (1,1).
        /// </summary>
        public static bool LineCollision(SimpleLine sourceLine, SimpleLine targetLine, out Vector2 intersectionPoint)
        {
            intersectionPoint = new Vector2();
            double t;
            double s;

            double den = (sourceLine.EndPoint.X - sourceLine.StartPoint.X) * (targetLine.EndPoint.Y - targetLine.StartPoint.Y) - (sourceLine.EndPoint.Y - sourceLine.StartPoint.Y) * (targetLine.EndPoint.X - targetLine.StartPoint.X);

            // Parallel or collinear segments, and zero-length ones, give exactly zero and report
            // no hit even when they overlap. intersectionPoint stays (0,0) on every miss.
            if (den == 0)
            {
                return false;
            }


            double num = (sourceLine.StartPoint.Y - targetLine.StartPoint.Y) * (targetLine.EndPoint.X - targetLine.StartPoint.X) -
                         (sourceLine.StartPoint.X - targetLine.StartPoint.X) * (targetLine.EndPoint.Y - targetLine.StartPoint.Y);


            t = num / den;

            double num2 = (sourceLine.StartPoint.Y - targetLine.StartPoint.Y) * (sourceLine.EndPoint.X - sourceLine.StartPoint.X) -
                          (sourceLine.StartPoint.X - targetLine.StartPoint.X) * (sourceLine.EndPoint.Y - sourceLine.StartPoint.Y);


            s = num2 / den;

            if (t < 0 || t > 1 || s < 0 || s > 1)
            {
                return false;
            }

            intersectionPoint = new Vector2(
                (float)(sourceLine.StartPoint.X + (t * (sourceLine.EndPoint.X - sourceLine.StartPoint.X))),
                (float)(sourceLine.StartPoint.Y + (t * (sourceLine.EndPoint.Y - sourceLine.StartPoint.Y))));
            return true;
        }

        /// <summary>
        /// Return the size of this line, requires no arguments
        /// </summary>
        public Vector2 Size { get { return new Vector2(Math.Abs(StartPoint.X - EndPoint.X), Math.Abs(StartPoint.Y - EndPoint.Y)); } }

        /// <summary>
        /// Return the length of this line, requires no arguments
        /// </summary>
        public virtual float Length()
        {
            if (!isStatic || float.IsNaN(length))
                this.length = Vector2.Distance(startPoint, endPoint);
            return this.length;
        }

        /// <summary>
        /// Returns Whether this line has a greater X value over its Y
        /// </summary>
        /// <returns>Whether This is true or false for greater X value</returns>
        public bool IsMoreX()
        {
            if (Maths.MakePositive(EndPoint.X - StartPoint.X) > Maths.MakePositive(EndPoint.Y - StartPoint.Y))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Scales each end component-wise: (1,2)-(3,4) times (2,0.5) gives (2,1)-(6,2). The result
        /// is a new single-sided static line whatever this line's settings.
        /// </summary>
        public SimpleLine Multiply(Vector2 Amount)
        {
            return new SimpleLine(StartPoint * Amount, EndPoint * Amount);
        }

        public virtual void DrawLine(float thickness)
        {
        }


        /// <summary>
        /// Like Multiply, returns a single-sided static line without the source's sidedness, colour
        /// or Static flag.
        /// </summary>
        public static SimpleLine Add(SimpleLine source, Vector2 Amount)
        {
            return new SimpleLine(new Vector2(source.StartPoint.X + Amount.X, source.StartPoint.Y + Amount.Y), new Vector2(source.EndPoint.X + Amount.X, source.EndPoint.Y + Amount.Y));
        }
    }
}
