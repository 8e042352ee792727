/*
 * Models a 2D segment between two points and computes its bounds, length, angle and interpolation
 * from Start and End on every read, caching none of them. All the derived members read through the
 * virtual Start and End properties, so a subclass that overrides them changes every result.
 * Segment crossing is found by the parametric test in LineCollision. Rectangle tests are passed to
 * fRectangle, and Draw turns the segment into a length and an angle for Draw2D.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace prirotra.Tools
{
    public class Line
    {
        public virtual Vector2 Start { get; set; }
        public virtual Vector2 End { get; set; }
        /// <summary>
        /// This is the midpoint of the bounding box, which is also the midpoint of the segment. For
        /// (4,2)-(0,6), Left 0, Right 4, Top 2 and Bottom 6 give (2,4).
        /// </summary>
        public Vector2 Center { get { return new Vector2(Left + (Right - Left) / 2, Top + (Bottom - Top) / 2); } }

        /// <summary>
        /// Left and Top take the smaller coordinates and Right and Bottom the larger, so they hold
        /// whichever end is Start.
        /// </summary>
        public float Left { get { return MathHelper.Min(Start.X, End.X); } }
        public float Right { get { return MathHelper.Max(Start.X, End.X); } }
        public float Top { get { return MathHelper.Min(Start.Y, End.Y); } }
        public float Bottom { get { return MathHelper.Max(Start.Y, End.Y); } }

        /// <summary>
        /// Axis-aligned box around the segment; a horizontal or vertical segment gives a zero
        /// Height or Width.
        /// </summary>
        public fRectangle Bounds { get { return new fRectangle(Left, Top, Width, Height); } }
        public float Width { get { return Math.Abs(Start.X - End.X); } }
        public float Height { get { return Math.Abs(Start.Y - End.Y); } }

        public Line()
            : this(Vector2.Zero, Vector2.One)
        {
        }

        public Line(float startX, float startY, float endX, float endY)
            : this(new Vector2(startX, startY), new Vector2(endX, endY))
        {
        }

        public Line(Vector2 start, Vector2 end)
        {
            Start = start; End = end;
        }

        public bool IsDirection(Direction direction)
        {
            switch (direction)
            {
                // Together the two checks accept any X ordering, so West is true exactly when
                // Start.Y > End.Y. East likewise reduces to Start.Y < End.Y.
                case Direction.West:
                    if (Start.X <= End.X && Start.Y > End.Y)
                        return true;
                    if (Start.X > End.X && Start.Y > End.Y)
                        return true;
                    return false;
                case Direction.East:
                    if (Start.X <= End.X && Start.Y < End.Y)
                        return true;
                    if (Start.X > End.X && Start.Y < End.Y)
                        return true;
                    return false;
                // North and South look only at X: Start.X < End.X is North, Start.X > End.X is
                // South, and equal X is neither.
                case Direction.North:
                    if (Start.X < End.X)
                        return true;
                    return false;
                case Direction.South:
                    if (Start.X > End.X)
                        return true;
                    return false;
                default:
                    return false;
            }
        }

        public float RotationDegrees()
        {
            return MathHelper.ToDegrees((float)RotationRadians());
        }

        public virtual float RotationRadians()
        {
            // Atan2 of the End-to-Start vector lies in [-Pi, Pi], and adding Pi turns it into the
            // Start-to-End direction. Example: (0,0)-(0,1) gives Atan2(-1,0) = -Pi/2, plus Pi =
            // Pi/2. (0,0)-(1,0) gives Atan2(0,-1) = Pi, so the result is 2Pi rather than 0.
            return (float)Math.Atan2(Start.Y - End.Y, Start.X - End.X) + MathHelper.Pi;
        }

        /// <summary>
        /// The angle from p1 to p2, in the same (0, 2Pi] range as the instance method.
        /// </summary>
        public static double RotationRadians(Vector2 p1, Vector2 p2)
        {
            return Math.Atan2(p1.Y - p2.Y, p1.X - p2.X) + Math.PI;
        }

        public virtual bool Intersects(Line line)
        {
            Vector2 point;
            return Intersects(line, out point);
        }

        public virtual bool Intersects(Line line, out Vector2 intersectionPoint)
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

        public static bool LineCollision(Line src, Line targ, out Vector2 intersectionPoint)
        {
            intersectionPoint = new Vector2();

            // ua and ub are the fractions along src and targ at which their infinite lines cross.
            double ua, ub;

            // denominator
            double denom = (src.End.X - src.Start.X) * (targ.End.Y - targ.Start.Y) -
                        (src.End.Y - src.Start.Y) * (targ.End.X - targ.Start.X);
            // A zero cross product means the lines are parallel or collinear, or a segment has
            // zero length. These are reported as no hit even when the segments overlap.
            if (denom == 0) return false;

            ua = ((src.Start.Y - targ.Start.Y) * (targ.End.X - targ.Start.X) -
                  (src.Start.X - targ.Start.X) * (targ.End.Y - targ.Start.Y)) / denom;
            ub = ((src.Start.Y - targ.Start.Y) * (src.End.X - src.Start.X) -
                  (src.Start.X - targ.Start.X) * (src.End.Y - src.Start.Y)) / denom;

            // Both fractions must lie in [0,1] for the crossing to be on both segments, and
            // touching endpoints count. Example: src (0,0)-(2,2) and targ (0,2)-(2,0) give denom
            // -8, ua = ub = 0.5, and the point (1,1).
            if (ua < 0 || ua > 1 || ub < 0 || ub > 1)
                return false;

            intersectionPoint = new Vector2((float)(src.Start.X + ua * (src.End.X - src.Start.X)),
                                            (float)(src.Start.Y + ua * (src.End.Y - src.Start.Y)));

            return true;
        }

        /// <summary>
        /// Same computation as the Line overload, but on raw endpoints, so no Line has to be built.
        /// </summary>
        public static bool LineCollision(Vector2 srcStart, Vector2 srcEnd, Vector2 targStart, Vector2 targEnd, out Vector2 intersectionPoint)
        {
            intersectionPoint = new Vector2();

            double ua, ub;

            // denominator
            double denom = (srcEnd.X - srcStart.X) * (targEnd.Y - targStart.Y) -
                        (srcEnd.Y - srcStart.Y) * (targEnd.X - targStart.X);
            if (denom == 0) return false;

            ua = ((srcStart.Y - targStart.Y) * (targEnd.X - targStart.X) -
                  (srcStart.X - targStart.X) * (targEnd.Y - targStart.Y)) / denom;
            ub = ((srcStart.Y - targStart.Y) * (srcEnd.X - srcStart.X) -
                  (srcStart.X - targStart.X) * (srcEnd.Y - srcStart.Y)) / denom;

            if (ua < 0 || ua > 1 || ub < 0 || ub > 1)
                return false;

            intersectionPoint = new Vector2((float)(srcStart.X + ua * (srcEnd.X - srcStart.X)),
                                            (float)(srcStart.Y + ua * (srcEnd.Y - srcStart.Y)));

            return true;
        }

        public virtual float Length()
        {
            return Vector2.Distance(Start, End);
        }


        public virtual float LengthSquared()
        {
            return Vector2.DistanceSquared(Start, End);
        }

        public Line Multiply(Vector2 Amount)
        {
            // Scales both ends component-wise about the origin and returns a new Line, leaving
            // this one unchanged.
            return new Line(Start * Amount, End * Amount);
        }

        public virtual void Draw(SpriteBatch sb, Color color, float thickness = 1)
        {
            // Draw2D receives only the start, length and angle, so the drawn end comes from
            // RotationRadians. A subclass that overrides either one changes what appears.
            Draw2D.DrawLine(sb, Start, Length(), color, RotationRadians(), thickness);
        }

        public void Offset(Vector2 Amount)
        {
            Start += Amount;
            End += Amount;
        }

        public override string ToString()
        {
            return string.Format("{0} {{ Start: {1}, {2}, End: {3}, {4}, Len: {5}, Rot:{6} }}", GetType().Name, Start.X, Start.Y, End.X, End.Y, Length(), RotationRadians());
        }

        public Vector2 Lerp(float phase)
        {
            // Phase 0 gives Start and 1 gives End; values outside [0,1] extrapolate. Example:
            // (0,0)-(4,8) at 0.25 gives (1,2).
            return Start + (End - Start) * phase;
        }
    }


}
