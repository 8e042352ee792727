using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
    /// <summary>
    /// Static class holding common math helpers
    /// </summary>
    public static class Maths
    {
        #region Constants
        /// <summary>
        /// A constant float representing PI (without casting)
        /// </summary>
        public const float PI = (float)Math.PI;
        /// <summary>
        /// A constant float representing 2PI
        /// </summary>
        public const float TwoPI = (float)(Math.PI* 2.0);
        #endregion

		/// <summary>
		/// Clamps amount to [0, 1] so the result never leaves the span between the two values,
		/// unlike MathHelper.Lerp. Example: SafeLerp(10, 20, 1.5f) gives 20 and SafeLerp(10, 20,
		/// 0.25f) gives 12.5.
		/// </summary>
		public static float SafeLerp(float value1, float value2, float amount)
		{
			if (amount > 1)
				amount = 1;
			else if (amount < 0)
				amount = 0;


			return value1 + (value2 - value1) * amount;
		}


        public static bool PointOnLineCollision(Vector2 point, Vector2 lineA, Vector2 lineB, float tolerance)
        {
            //Make sure A is on the left side of lineA
            if (lineA.X > lineB.X)
            {
                // The bounding test below uses lineA.X as the left edge and lineB.X as the right
                // edge, which holds only after this swap.
                Vector2 flip = lineA;
                lineA = lineB;
                lineB = flip;
            }

            // if the point is outside the rectangle created by the line,
            // there is no way it can be on the line
            if (point.X + tolerance < lineA.X || point.X - tolerance > lineB.X ||
                point.Y + tolerance < Math.Min(lineA.Y, lineB.Y) || point.Y - tolerance > Math.Max(lineA.Y, lineB.Y))
            {
                return false;
            }

            // if we get here, we still don't know for 100% that it's on the line,
            // so some more math is needed.

            // get dx and dy of the line
            double dx = (double)(lineB.X - lineA.X);
            // A vertical line has dx of 0, so the slope would divide by zero; the zero checks
            // return before that. The final test measures the gap vertically, so on steep lines
            // the allowed perpendicular distance is smaller than tolerance. Example: line
            // (0,0)-(10,10), point (5,5.5) and tolerance 1 give yLine 5, inside [4.5, 6.5], so the
            // result is true.
            double dy = (double)(lineB.Y - lineA.Y);

            // if the line is straight, the previous matrix check was accurate.
            if (dy == 0 || dx == 0)
                return true;

            // get the slope of the line
            double m = dy / dx;

            // Find the Y offset for the equation for finding a y point on a line.
            double c = lineA.Y - (lineA.X * m);

            //Use the equation of a line to find the Y value from the line,
            //equal to the X value from the point
            double yLine = (point.X * m) + c;

            // if the point's Y value is within the correct tolerance of the Y
            // value found on the line, then it is on the line.
            return yLine >= point.Y - tolerance && yLine <= point.Y + tolerance;
        }


        /// <summary>
        /// Faster & cruder sin than Microsoft Framework
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static float FastSin(float x)
        {
            // Brings x into about [-PI, PI]. C# % keeps the sign of the dividend, so each branch
            // shifts by PI in the direction that keeps the remainder on one side of zero, then
            // shifts back. Example: 4 becomes (4 + PI) % 2PI - PI = -2.283, and both have a sine
            // of about -0.757.
            if (x > 0)
            {
                x += PI;
                x %= TwoPI;
                x -= PI;
            }
            else
            {
                // For x <= 0, (x - PI) % 2PI lies in (-2PI, 0], so adding PI lands in (-PI, PI].
                x -= PI;
                x %= TwoPI;
                x += PI;
            }

            const float B = 4 / PI;
            const float C = -4 / (PI * PI);

            // Parabola that matches sine at 0, ±PI/2 and ±PI: y = (4/PI)x - (4/PI^2)x|x|. At PI/2
            // this gives 2 - 1 = 1.
            float y = B * x + C * x * Math.Abs(x);
            float P = 0.225f;
            // Blends the parabola with a squared version of itself to cut its error. Example: x =
            // PI/6 gives y = 0.5556, then 0.5556 + 0.225 * (0.3086 - 0.5556) = 0.5000.
            return P * (y * Math.Abs(y) - y) + y;
        }
        /// <summary>
        /// FastCos
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        public static float FastCos(float y)
        {
            // Uses cos(y) = sin(y + PI/2), so it carries FastSin's error.
            return FastSin(y + PI / 2);
        }
        /// <summary>
        /// FastTan
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static float FastTan(float x)
        {
            // Where FastCos is near zero, around ±PI/2, the quotient becomes very large or
            // infinite.
            return FastSin(x) / FastCos(x);
        }
        /// <summary>
        /// Returns a new V2 of Sine and Cosine from the same angle
        /// </summary>
        /// <param name="rotation"></param>
        /// <returns></returns>
        public static Vector2 FastSinCos(float rotation)
        {
          // X is the sine and Y the cosine, the reverse of RotToV2Alt.
          return new Vector2(Maths.FastSin(rotation), Maths.FastCos(rotation));
        }
        /// <summary>
        /// Improved modulus
        /// </summary>
        /// <param name="x"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static int Mod(int x, int m) 
        {
            // C# % keeps the sign of x, so a negative remainder is moved up by m into [0, m) when
            // m is positive. Example: -1 % 4 is -1, giving 3. An m of 0 throws
            // DivideByZeroException.
            int r = x % m;
            return r < 0 ? r + m : r;
        }
        /// <summary>
        /// Improved modulus
        /// </summary>
        /// <param name="x"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static float Mod(float x, float m) {
            // Same rule as the int overload: Mod(-0.5f, 2f) is 1.5f. An m of 0 gives NaN rather
            // than an exception.
            float r = x % m;
            return r < 0 ? r + m : r;
        }

        /// <summary>
        /// Drops any negative numbers
        /// </summary>
        /// <param name="number"></param>
        /// <param name="modulus"></param>
        /// <returns></returns>
        public static float ModKeep(float number, float modulus)
        {
            // Returns the remainder of the absolute value, always non-negative. Example:
            // ModKeep(-7, 3) is 1, while Mod(-7, 3) is 2.
            float oldnumber = number;
            number %= modulus;
            return (oldnumber < 0) ? number * -1.0f : number;
        }
        /// <summary>
        /// Inverts a negative float to positive
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static float MakePositive(float number)
        {
            return (number > 0) ? number : number * -1.0f;
        }
        /// <summary>
        /// Inverts a negative float to positive
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static int MakePositive(int number)
        {
            // int.MinValue has no positive counterpart. In an unchecked context it multiplies back
            // to itself.
            return (number > 0) ? number : number * -1;
        }
        /// <summary>
        /// Inverts a positive float to negative
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static float MakeNegative(float number)
        {
            return (number < 0) ? number : number * -1.0f;
        }
        /// <summary>
        /// Inverts a positive float to negative
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static int MakeNegative(int number)
        {
            return (number < 0) ? number : number * -1;
        }

        /// <summary>
        /// Return direction needed to face the centre of the scene!
        /// </summary>
        public static float GetDirectionToCentre(Vector3 Position)
        {
            // Math.Atan only covers (-PI/2, PI/2), so the branches below add PI or 2PI to reach
            // the other quadrants. A Z of 0 makes the ratio infinite and Atan returns ±PI/2; X and
            // Z both 0 give NaN. Example: (1, 0, 1) gives -PI/4 and (-1, 0, -1) gives 3PI/4.
            // Results are not wrapped and span from -PI/2 up to 5PI/2.
            float theta = (float)Math.Atan(Position.X / Position.Z);
            // An X of exactly 0 falls to the else branch.
            if (Position.X > 0)
            {
                if (Position.Z > 0)
                {
                    return -theta;
                }
                else
                {
                    return Maths.PI - theta;
                }
            }
            else
            {
                if (Position.Z > 0)
                {
                    return Maths.TwoPI - theta;
                }
                else
                {
                    return Maths.PI - theta;
                }
            }
        }
        /// <summary>
        /// Follow a given position at movespeed
        /// </summary>
        /// <param name="source">Our position</param>
        /// <param name="target">Target position</param>
        /// <param name="movespeed">How fast we want to move</param>
        /// <returns></returns>
        public static Vector2 Follow(Vector2 source, Vector2 target, float movespeed)
        {
            // Returns the step to add to source, not the new position. Equal positions return zero
            // before normalising, since a zero vector has no direction.
            if (source == target) return Vector2.Zero;
            Vector2 Direction = target - source;
            Direction.Normalize();
            // When the step would carry source past target, the exact remaining offset is
            // returned instead, so the caller lands on target. Example: source (0,0), target (3,0)
            // and movespeed 5 return (3,0).
            Vector2 newMove = Direction * movespeed;
            //see if we shot passed it
            if (movespeed >= Vector2.Distance(source, target))
                return target - source;
            return newMove;
        }

        /// <summary>
        /// Follow a given 3D position at movespeed
        /// </summary>
        /// <param name="source">Our position</param>
        /// <param name="target">Target position</param>
        /// <param name="movespeed">How fast we want to move</param>
        /// <returns></returns>
        public static Vector3 Follow3D(Vector3 source, Vector3 target, float movespeed)
        {
            // Same zero guard and overshoot clamp as Follow.
            if (source == target) 
                return Vector3.Zero;
            if (movespeed >= Vector3.Distance(source, target))
                return target - source;
            Vector3 Direction = target - source;
            Direction.Normalize();
            return Direction * movespeed;
        }
        /// <summary>
        /// Clamps an angle between a min & max value
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static float AngleClamp(float angle, float min, float max)
        {
            // All three values are wrapped into [-PI, PI] first, so the comparison is on wrapped
            // values. Example: angle 3PI/2 becomes -PI/2, and with min 0 and max PI it clamps to
            // 0.
            angle = WrapAngle(angle);
            min = WrapAngle(min);
            max = WrapAngle(max);
            if (angle < min)
                return min;
            if (angle > max)
                return max;
            return angle;
        }
        /// <summary>
        /// Changes the faceing angle so the position faces the target within the turnspeed
        /// </summary>
        /// <param name="position"></param>
        /// <param name="faceThis"></param>
        /// <param name="currentAngle"></param>
        /// <param name="turnSpeed"></param>
        /// <returns></returns>
        public static float TurnToFace(Vector2 position, Vector2 faceThis, float currentAngle, float turnSpeed)
        {
            float x = faceThis.X - position.X;
            // Subtracting the current angle and wrapping gives the shortest signed turn, so the
            // turn never goes the long way round. Example: turning from 3.0 toward -3.0 gives
            // -6.0, which wraps to +0.283, so the turn passes through PI.
            float desiredAngle = Maths.WrapAngle((float)Math.Atan2(faceThis.Y - position.Y, x) - currentAngle);
            // Limits one call to at most turnSpeed radians either way. turnSpeed is expected to be
            // non-negative.
            desiredAngle = MathHelper.Clamp(desiredAngle, -turnSpeed, turnSpeed);
            return Maths.WrapAngle(currentAngle + desiredAngle);
        }
        /// <summary>
        /// Turn a radian by a max turn by turn speed
        /// </summary>
        /// <param name="currentAngle"></param>
        /// <param name="desiredAngle"></param>
        /// <param name="turnSpeed"></param>
        /// <returns></returns>
        public static float TurnToFace(float currentAngle, float desiredAngle, float turnSpeed)
        {
            // Same shortest-turn wrapping and clamp as the position overload.
            float difference = WrapAngle(desiredAngle - currentAngle);
            difference = MathHelper.Clamp(difference, -turnSpeed, turnSpeed);
            return Maths.WrapAngle(currentAngle + difference);
        }
        /// <summary>
        /// return an angle between -PI and PI
        /// </summary>
        /// <param name="radians"></param>
        /// <returns></returns>
        public static float WrapAngle(float radians)
        {
            // Shifts by whole turns until the value is inside [-PI, PI], with both bounds
            // inclusive. Each pass moves one turn, so the cost grows with the magnitude. NaN fails
            // both tests and comes back unchanged. An infinite input never leaves its loop.
            while (radians < -Maths.PI)
                radians += TwoPI;
            while (radians > PI)
                radians -= TwoPI;
            return radians;
        }
        /// <summary>
        /// The bounds are the float constants widened to double, which differ from Math.PI in the
        /// last digits.
        /// </summary>
        public static double WrapAngle(double radians)
        {
            while (radians < -Maths.PI)
                radians += TwoPI;
            while (radians > PI)
                radians -= TwoPI;
            return radians;
        }
        /// <summary>
        /// Tends the specified value toward the target at amount.
        /// </summary>
        /// <param name="Value">The value.</param>
        /// <param name="Target">The target.</param>
        /// <param name="Amount">The amount.</param>
        /// <returns></returns>
        public static float TendTo(float Value, float Target, float Amount)
        {

            // Steps Value toward Target by Amount and stops exactly on Target instead of passing
            // it. Example: (10, 3, 4) gives 6, and (5, 3, 4) gives 3. Amount is expected to be
            // non-negative.
            if (Value > Target)
                if ((Value -= Amount) < Target) return Target;

            if (Value < Target)
                if ((Value += Amount) > Target) return Target;

            return Value;
        }
        /// <summary>
        /// Tends the specified source toward target V2 by amount V2
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        /// <param name="amount">The amount.</param>
        /// <returns></returns>
        public static Vector2 TendToV2(Vector2 source, Vector2 target, Vector2 amount)
        {
            // Each axis moves on its own, so one axis can arrive before the other and the path
            // bends.
            return new Vector2(TendTo(source.X, target.X, amount.X),
                               TendTo(source.Y, target.Y, amount.Y));
        }
        /// <summary>
        /// Clamps a vector2 V2 from minV2 and maxV2
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="min">The min.</param>
        /// <param name="max">The max.</param>
        /// <returns></returns>
        public static Vector2 ClampV2(Vector2 source, Vector2 min, Vector2 max)
        {
            return new Vector2((float)MathHelper.Clamp(source.X, min.X, max.X), (float)MathHelper.Clamp(source.Y, min.Y, max.Y));
        }
        /// <summary>
        /// Clamps a vector2 V2 from minV2 and maxV2
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="min">The min.</param>
        /// <param name="max">The max.</param>
        /// <returns></returns>
        public static Vector2 ClampV2(Vector2 source, float min, float max)
        {
            return new Vector2((float)MathHelper.Clamp(source.X, min, max), (float)MathHelper.Clamp(source.Y, min, max));
        }
        /// <summary>
        /// Clamps a vector3 V3 from minV3 and maxV3
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="min">The min.</param>
        /// <param name="max">The max.</param>
        /// <returns></returns>
        public static Vector3 ClampV3(Vector3 source, Vector3 min, Vector3 max)
        {
            return new Vector3((float)MathHelper.Clamp(source.X, min.X, max.X), 
                (float)MathHelper.Clamp(source.Y, min.Y, max.Y),
                (float)MathHelper.Clamp(source.Z, min.Z, max.Z));
        }
        /// <summary>
        /// Clamps a vector3 V3 from minV3 and maxV3
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="min">The min.</param>
        /// <param name="max">The max.</param>
        /// <returns></returns>
        public static Vector3 ClampV3(Vector3 source, float min, float max)
        {
            return new Vector3((float)MathHelper.Clamp(source.X, min, max), 
                (float)MathHelper.Clamp(source.Y, min, max),
                (float)MathHelper.Clamp(source.Z, min, max));
        }
        /// <summary>
        /// Returns a V3 with inverted Y
        /// </summary>
        public static Vector3 V3InvertY(Vector3 source)
        {
            return new Vector3(source.X, -source.Y, source.Z);
        }
        /// <summary>
        /// Gets a V2 with an inverted Y
        /// </summary>
        public static Vector2 V2InvertY(Vector2 source)
        {
            return new Vector2(source.X, -source.Y);

        }
        /// <summary>
        /// Converts a V2 to a Point
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static Point2 V2toPoint(Vector2 input)
        {
            // The int cast truncates toward zero, so -1.7 becomes -1, not -2.
            return new Point2((int)input.X, (int)input.Y);
        }
        public static Vector2 PointToV2(Point2 input)
        {
            return new Vector2(input.X, input.Y);
        }
        /// <summary>
        /// Returns a progressive lerp to the target position V2
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        /// <param name="lerpAmount">The lerp amount.</param>
        /// <returns></returns>
        public static Vector2 SmoothLerpV2(Vector2 source, Vector2 target, float lerpAmount)
        {
            // MathHelper.SmoothStep clamps lerpAmount to [0, 1] and eases in and out. LerpV2 below
            // is linear and extrapolates outside that range.
            return new Vector2(MathHelper.SmoothStep(source.X, target.X, lerpAmount),
                               MathHelper.SmoothStep(source.Y, target.Y, lerpAmount));
        }
        /// <summary>
        /// Returns a progressive lerp to the target position V3
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        /// <param name="lerpAmount">The lerp amount.</param>
        /// <returns></returns>
        public static Vector3 SmoothLerpV3(Vector3 source, Vector3 target, float lerpAmount)
        {
            return new Vector3(MathHelper.SmoothStep(source.X, target.X, lerpAmount),
                               MathHelper.SmoothStep(source.Y, target.Y, lerpAmount),
                               MathHelper.SmoothStep(source.Z, target.Z, lerpAmount));
        }
        /// <summary>
        /// Returns a lerp to the target position V2
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        /// <param name="lerpAmount">The lerp amount.</param>
        /// <returns></returns>
        public static Vector2 LerpV2(Vector2 source, Vector2 target, float lerpAmount)
        {
            return new Vector2(MathHelper.Lerp(source.X, target.X, lerpAmount),
                               MathHelper.Lerp(source.Y, target.Y, lerpAmount));
        }
        /// <summary>
        /// Returns a lerp to the target position V3
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        /// <param name="lerpAmount">The lerp amount.</param>
        /// <returns></returns>
        public static Vector3 LerpV3(Vector3 source, Vector3 target, float lerpAmount)
        {
            return new Vector3(MathHelper.Lerp(source.X, target.X, lerpAmount),
                               MathHelper.Lerp(source.Y, target.Y, lerpAmount),
                               MathHelper.Lerp(source.Z, target.Z, lerpAmount));
        }
        /// <summary>
        /// Returns a V2 of the source value as an Int:
        /// Pass in 1.4f and it'll return 1f
        /// </summary>
        /// <param name="Source">The source.</param>
        /// <returns></returns>
        public static Vector2 IntVector2(Vector2 Source)
        {
            // Same truncation toward zero: -1.4 becomes -1.
            return new Vector2((int)Source.X, (int)Source.Y);
        }

        /// <summary>
        /// Returns a V3 of the source value as an Int:
        /// Pass in 1.4f, 1.3f, 2.f and it'll return 1f 1f 2f
        /// </summary>
        /// <param name="Source">The source.</param>
        /// <returns></returns>
        public static Vector3 IntVector3(Vector3 Source)
        {
            return new Vector3((int)Source.X, (int)Source.Y, (int)Source.Z);
        }
        /// <summary>
        /// Get the closest lowest value of a 2D vector from the source
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="point1">The point1.</param>
        /// <param name="point2">The point2.</param>
        /// <returns></returns>
        public static Vector2 ClosestTo(Vector2 source, Vector2 point1, Vector2 point2)
        {
            // Uses the Manhattan distance |dx| + |dy|, which can rank points differently from true
            // distance. Example: from the origin, (5,0) beats (3,3), though (3,3) is nearer. A tie
            // returns point2.
            float dist1 = Maths.MakePositive(source.X - point1.X) + Maths.MakePositive(source.Y - point1.Y);
            float dist2 = Maths.MakePositive(source.X - point2.X) + Maths.MakePositive(source.Y - point2.Y);
            if(dist1 < dist2) return point1;
            return point2;
        }
        /// <summary>
        /// Find the index of closest point to source in a list
        /// </summary>
        /// <param name="source"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public static int ClosestTo(Vector2 source, List<Vector2> list)
        {
            float[] found = new float[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                found[i] = Math.Abs(source.X - list[i].X) + Math.Abs(source.Y - list[i].Y);
            }
            // An empty list throws IndexOutOfRangeException here.
            float shortest = found[0];
            int idx = 0;
            for(int i = 1; i < found.Length; i++)
            {
                // Only a strictly shorter distance replaces the best, so ties keep the lowest
                // index.
                if (found[i] < shortest)
                {
                    shortest = found[i];
                    idx = i;
                }
            }
            return idx;
        }
        /// <summary>
        /// Returns if the source angle is larger than
        /// the targets angle
        /// </summary>
        /// <param name="Source"></param>
        /// <param name="Target"></param>
        /// <returns></returns>
        public static bool AngleBiggerThan(Line Source, Line Target)
        {
            // Source counts as bigger when it lies less than half a turn above target, or at least
            // half a turn below it, so the angles are treated as circular. Example: target 5.0 and
            // source 1.0 give true, since 1.0 <= 5.0 - PI.
            double sourceRotation = Source.RotationRadians();
            double targetRotation = Target.RotationRadians();

            // If we are rotated to 0 Radians, then add 180 degrees: 
            // this is because a line in the south
            // will only ever be rotated +180, and 
            // never -180,  so it automatically makes
            // it the loweset angle regardless
            if (sourceRotation == 0 && targetRotation == 0)
            {
                sourceRotation += Math.PI;
                targetRotation += Math.PI;
            }
            //Return if the source rotation is larger than target i guess
            if (sourceRotation > targetRotation && sourceRotation < targetRotation + Math.PI ||
                sourceRotation <= targetRotation - Math.PI)
                return true;
            return false;
        }

        /// <summary>
        /// Returns a 2D circle motion (traveling a circle)
        /// </summary>
        /// <param name="speed"></param>
        /// <param name="radius"></param>
        /// <param name="rotation"></param>
        /// <returns></returns>
        public static Vector2 CircleMotion(double speed, float radius, double rotation)
        {
            // Returns a step of length speed along a chord of a circle of the given radius. A
            // chord is at most the diameter, so speeds of 2 * radius or more return zero. This
            // also keeps the Acos argument at or below 1.
            if (speed >= 2f * radius)
                return Vector2.Zero;
            // Acos(speed / (2 * radius)) is the angle between the chord and the radius at its
            // start. Example: speed 1 and radius 1 give Acos(0.5) = PI/3, which is then added to
            // rotation.
            double yaw = Math.Acos(speed / 2.0 / (double)radius) + rotation;
            return new Vector2((float)(Math.Cos(yaw) * speed), (float)(Math.Sin(yaw) * speed));
        }
        /// <summary>
        /// Flattens a circular velocity into a ciular arc (round an item)
        /// </summary>
        /// <param name="Velocity"></param>
        /// <param name="HitDirection"></param>
        /// <returns></returns>
        public static Vector2 CircleFlattenVel(Vector2 Velocity, double HitDirection)
        {
            // f keeps the speed before Normalize turns Velocity into a unit direction. The result
            // is that direction scaled by sin(theta) * f: zero when theta is 0 or PI, and full
            // speed at ±PI/2.
            float f = Vector2.Distance(Vector2.Zero, Velocity);
            Velocity.Normalize();
            double theta = Line.RotationRadians(Vector2.Zero, Velocity) - HitDirection;
            return Velocity * (float)Math.Sin(theta) * f;
        }
        /// <summary>
        /// flattens an arc so it returns a multiplier of how much its going in the direction of its going
        /// </summary>
        /// <param name="Velocity"></param>
        /// <param name="HitDirection"></param>
        /// <returns></returns>
        public static float CircleFlatten(Vector2 Velocity, double HitDirection)
        {
            // A zero vector returns 0 before the angle is taken. Otherwise the result is the
            // signed amount sin(theta) * speed.
            if (Velocity == Vector2.Zero) return 0;
            float f = Vector2.Distance(Vector2.Zero, Velocity);
            double theta = Line.RotationRadians(Vector2.Zero, Velocity) - HitDirection;
            return (float)Math.Sin(theta) * f;
        }
        /// <summary>
        /// Checks if both values are on the same side of 0
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        public static bool OnTheSameSideOf0(float value1, float value2)
        {
            // Strict test: any value of exactly 0, or NaN, gives false.
            if (value1 > 0 && value2 > 0)
                return true;
            if (value1 < 0 && value2 < 0)
                return true;
            return false;
        }
        public static bool OnTheSameSideOf0(float value1, float value2, float value3)
        {
            if (value1 > 0 && value2 > 0 && value3 > 0)
                return true;
            if (value1 < 0 && value2 < 0 && value3 < 0)
                return true;
            return false;
        }
        public static bool OnTheSameSideOf0(float value1, float value2, float value3, float value4)
        {
            if (value1 > 0 && value2 > 0 && value3 > 0 && value4 > 0)
                return true;
            if (value1 < 0 && value2 < 0 && value3 < 0 && value4 < 0)
                return true;
            return false;
        }
        /// <summary>
        /// Checks if both values are on the same side of 0 (Inclusive)
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        public static bool OnTheSameSideOf0or0(float value1, float value2)
        {
            // Zero counts as both sides, so (0, -3) and (0, 0) are true. NaN still gives false.
            if (value1 >= 0 && value2 >= 0)
                return true;
            if (value1 <= 0 && value2 <= 0)
                return true;
            return false;
        }
        public static bool OnTheSameSideOf0or0(float value1, float value2, float value3)
        {
            if (value1 >= 0 && value2 >= 0 && value3 >= 0)
                return true;
            if (value1 <= 0 && value2 <= 0 && value3 <= 0)
                return true;
            return false;
        }
        public static bool OnTheSameSideOf0or0(float value1, float value2, float value3, float value4)
        {
            if (value1 >= 0 && value2 >= 0 && value3 >= 0 && value4 >= 0)
                return true;
            if (value1 <= 0 && value2 <= 0 && value3 <= 0 && value4 <= 0)
                return true;
            return false;
        }

        #region Curve Interpolation routines
            /// <summary>
            /// Given the four control points of the cubic bernstein polynomial
            /// calculate the cubic bezier in a specified phase.
            /// </summary>
            /// <param name="p0">First control point</param>
            /// <param name="p1">Second control point</param>
            /// <param name="p2">Third control point</param>
            /// <param name="p3">Fourth control point</param>
            /// <param name="phase">A phase between 0 (exclusive) and 1 (inclusive) used to calculate a point on the bezier.</param>
            /// <returns>The calculated bezier point</returns>
            public static Vector3 CalculateBezierPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float phase)
            {
                // The Bernstein weights (1-t)^3, 3(1-t)^2 t, 3(1-t)t^2 and t^3 always sum to 1.
                // Example: phase 0.5 weights the points 0.125, 0.375, 0.375 and 0.125. Phase 0
                // returns p0 and phase 1 returns p3. Values outside [0, 1] are not clamped.
                float phase2 = 1 - phase;
                float phaseSquared = phase * phase;
                float phase2Squared = phase2 * phase2;

                // Calculate the individual componenets of the bernstein polynomial
                Vector3 x = phase2Squared * phase2 * p0;
                Vector3 y = 3 * phase2Squared * phase * p1;
                Vector3 z = 3 * phase2 * phaseSquared * p2;
                Vector3 w = phaseSquared * phase * p3;

                return x + y + z + w;
            }
            public static Vector2 CalculateBezierPoint(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float phase)
            {
                // Same weights as the Vector3 overload.
                float phase2 = 1 - phase;
                float phaseSquared = phase * phase;
                float phase2Squared = phase2 * phase2;

                // Calculate the individual componenets of the bernstein polynomial
                Vector2 x = phase2Squared * phase2 * p0;
                Vector2 y = 3 * phase2Squared * phase * p1;
                Vector2 z = 3 * phase2 * phaseSquared * p2;
                Vector2 w = phaseSquared * phase * p3;

                return x + y + z + w;
            }
            /// <summary>
            /// Given the four control points of the cubic bernstein polynomial
            /// calculate the cubic bezier in the specified phase.
            /// </summary>
            /// <param name="p0">First control point</param>
            /// <param name="p1">Second control point</param>
            /// <param name="p2">Third control point</param>
            /// <param name="p3">Fourth control point</param>
            /// <param name="phase">A phase between 0 (exclusive) and 1 (inclusive) used
            ///                     to calculate a point on the bezier.</param>
            /// <returns>The point on the bezier.</returns>
            public static float CalculateBezierPoint(float p0, float p1, float p2, float p3, float phase)
            {
                // Same weights as the Vector3 overload.
                float phase2 = 1 - phase;
                float phaseSquared = phase * phase;
                float phase2Squared = phase2 * phase2;

                // Calculate the individual componenets of the bernstein polynomial
                float x = phase2Squared * phase2 * p0;
                float y = 3 * phase2Squared * phase * p1;
                float z = 3 * phase2 * phaseSquared * p2;
                float w = phaseSquared * phase * p3;

                return x + y + z + w;
            }
            /// <summary>
            /// Given the four control points of a Catmull-Rom interpolator,
            /// calculate the point in the specified phase.
            /// </summary>
            /// <param name="p0">First control point</param>
            /// <param name="p1">Second control point</param>
            /// <param name="p2">Third control point</param>
            /// <param name="p3">Fourth control point</param>
            /// <param name="phase">A phase between 0 (exclusive) and 1 (inclusive)
            ///                     used to calculate a point on the bezier.</param>
            /// <returns>A vector representing the point on the Catmull-Rom interpolator.</returns>
            public static Vector3 CalculateCatmullRomPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float phase)
            {
                // MathHelper.CatmullRom passes through p1 at phase 0 and p2 at phase 1. p0 and p3
                // only shape the tangents.
                return new Vector3(MathHelper.CatmullRom(p0.X, p1.X, p2.X, p3.X, phase),
                                   MathHelper.CatmullRom(p0.Y, p1.Y, p2.Y, p3.Y, phase),
                                   MathHelper.CatmullRom(p0.Z, p1.Z, p2.Z, p3.Z, phase));
            }
            /// <summary>
            /// Given the four control points of a Catmull-Rom interpolator,
            /// calculate the point in the specified phase.
            /// </summary>
            /// <param name="p0">First control point</param>
            /// <param name="p1">Second control point</param>
            /// <param name="p2">Third control point</param>
            /// <param name="p3">Fourth control point</param>
            /// <param name="phase">A phase between 0 (exclusive) and 1 (inclusive)
            ///                     used to calculate a point on the bezier.</param>
            /// <returns>A vector representing the point on the Catmull-Rom interpolator.</returns>
            public static Vector2 CalculateCatmullRomPoint(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float phase)
            {
                return new Vector2(MathHelper.CatmullRom(p0.X, p1.X, p2.X, p3.X, phase),
                                   MathHelper.CatmullRom(p0.Y, p1.Y, p2.Y, p3.Y, phase));
            }
            /// <summary>
            /// Given the four control points of a Cubic B-Spline, calculate the specified phase.
            /// 
            /// This function will interpolate between p0 and p1.
            /// </summary>
            /// <param name="p0">First control point</param>
            /// <param name="p1">Second control point</param>
            /// <param name="p2">Third control point</param>
            /// <param name="p3">Fourth control point</param>
            /// <param name="divisions">The amount of divisions per segment of the overall BSpline</param>
            /// <param name="output">The array to calculate and output. This array MUST have a length of divisions + 1.</param>
            public static void CalculateCubicBSplinePoints(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, int divisions,
                                                           ref Vector3[] output)
            {
                // The length check throws before anything is written, so output is left untouched
                // on a mismatch.
                if (output.Length != divisions + 1)
                {
                    throw new Exception("output must have the exact length of divions + 1");
                }
                // Power-basis coefficients of a uniform cubic B-spline segment. Each point is
                // ((A*t + B)*t + C)*t + D, evaluated in Horner form below.
                float Axp = (-p0.X + 3f * p1.X - 3 * p2.X + p3.X) / 6f;
                float Bxp = (3f * p0.X - 6 * p1.X + 3 * p2.X) / 6f;
                float Cxp = (-3f * p0.X + 3 * p2.X) / 6f;
                float Dxp = (p0.X + 4 * p1.X + p2.X) / 6f;

                float Ayp = (-p0.Y + 3f * p1.Y - 3 * p2.Y + p3.Y) / 6f;
                float Byp = (3f * p0.Y - 6 * p1.Y + 3 * p2.Y) / 6f;
                float Cyp = (-3f * p0.Y + 3 * p2.Y) / 6f;
                float Dyp = (p0.Y + 4 * p1.Y + p2.Y) / 6f;

                float Azp = (-p0.Z + 3f * p1.Z - 3 * p2.Z + p3.Z) / 6f;
                float Bzp = (3f * p0.Z - 6 * p1.Z + 3 * p2.Z) / 6f;
                float Czp = (-3f * p0.Z + 3 * p2.Z) / 6f;
                float Dzp = (p0.Z + 4 * p1.Z + p2.Z) / 6f;

                // At t = 0 the segment starts at (p0 + 4*p1 + p2) / 6, and at t = 1 it ends at (p1
                // + 4*p2 + p3) / 6. It therefore passes near, but generally not through, the
                // control points. Example: control values 0, 6, 12, 18 give a start of 6 and an
                // end of 12.
                output[0] = new Vector3(Dxp, Dyp, Dzp);
                // Fills indices 1..divisions at t = i / divisions, so the last element is the t =
                // 1 end point. That is why the array needs divisions + 1 slots.
                for (int i = 1; i <= divisions; i++)
                {
                    float t = (float)i / (float)divisions;

                    output[i] = new Vector3(((Cxp + t * (Bxp + t * Axp)) * t + Dxp),
                                            ((Cyp + t * (Byp + t * Ayp)) * t + Dyp),
                                            ((Czp + t * (Bzp + t * Azp)) * t + Dzp));
                }

            }
            /// <summary>
            /// Given the four control points of a Cubic B-Spline, calculate the specified phase.
            /// 
            /// This function will interpolate between p0 and p1.
            /// </summary>
            /// <param name="p0">First control point</param>
            /// <param name="p1">Second control point</param>
            /// <param name="p2">Third control point</param>
            /// <param name="p3">Fourth control point</param>
            /// <param name="divisions">The amount of divisions per segment of the overall BSpline</param>
            /// <param name="output">The array to calculate and output. This array MUST have a length of divisions.</param>
            public static void CalculateCubicBSplinePoints(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, int divisions,
                                                           ref Vector2[] output)
            {
                // This overload wants exactly divisions elements, one fewer than the Vector3 one.
                // With divisions 0 an empty array passes the check, and the write to output[0]
                // throws IndexOutOfRangeException.
                if (output.Length != divisions)
                {
                    throw new Exception("output must have the exact length of divions");
                }
                float Axp = (-p0.X + 3f * p1.X - 3 * p2.X + p3.X) / 6f;
                float Bxp = (3f * p0.X - 6 * p1.X + 3 * p2.X) / 6f;
                float Cxp = (-3f * p0.X + 3 * p2.X) / 6f;
                float Dxp = (p0.X + 4 * p1.X + p2.X) / 6f;

                float Ayp = (-p0.Y + 3f * p1.Y - 3 * p2.Y + p3.Y) / 6f;
                float Byp = (3f * p0.Y - 6 * p1.Y + 3 * p2.Y) / 6f;
                float Cyp = (-3f * p0.Y + 3 * p2.Y) / 6f;
                float Dyp = (p0.Y + 4 * p1.Y + p2.Y) / 6f;

                output[0] = new Vector2(Dxp, Dyp);
                // Stops at t = (divisions - 1) / divisions and never writes the t = 1 end point.
                // That point equals the start of the next segment when the control points shift by
                // one, so chained segments give each joint once.
                for (int i = 1; i <= divisions - 1; i++)
                {
                    float t = (float)i / (float)divisions;

                    output[i] = new Vector2(((Cxp + t * (Bxp + t * Axp)) * t + Dxp),
                                            ((Cyp + t * (Byp + t * Ayp)) * t + Dyp));
                }
                
                return;

            }
            /// <summary>
            /// Given the four control points of a Cubic B-Spline, calculate the specified phase.
            /// 
            /// This function will interpolate between p0 and p1.
            /// </summary>
            /// <param name="p0">First control point</param>
            /// <param name="p1">Second control point</param>
            /// <param name="p2">Third control point</param>
            /// <param name="p3">Fourth control point</param>
            /// <param name="divisions">The amount of divisions per segment of the overall BSpline</param>
            /// <param name="output">The array to calculate and output. This array MUST have a length of divisions + 1.</param>
            public static void CalculateCubicBSpline(float p0, float p1, float p2, float p3, int divisions,
                                                           ref float[] output)
            {
                if (output.Length != divisions + 1)
                {
                    throw new Exception("output must have the exact length of divions + 1");
                }

                // Same power-basis coefficients as the vector overloads, for a single value.
                float Ax = (-p0 + 3 * p1 - 3 * p2 + p3) / 6;
                float Bx = (3 * p0 - 6 * p1 + 3 * p2) / 6;
                float Cx = (-3 * p0 + 3 * p2) / 6;
                float Dx = (p0 + 4 * p1 + p2) / 6;

                output[0] = Dx;
                for (int i = 1; i <= divisions; i++)
                {
                    float t = (float)i / (float)divisions;

                    output[i] = ((Cx + t * (Bx + t * Ax)) * t + Dx);
                }

            }
            #endregion
            /// <summary>
            /// converts vector 2 to radians (double) 
            /// (because of that nice type casting to float :D)
            /// </summary>
            public static double V2toRot(Vector2 vector)
            {
                // The result lies in [-PI, PI], with +X as angle 0. A zero vector returns 0.
                return Math.Atan2((double)vector.Y, (double)vector.X);
            }
            /// <summary>
            /// Converts a radian 2 vector to a Vector 2
            /// </summary>
            public static Vector2 RotToV2(float rotation)
            {
                // X is the sine and Y the cosine, so angle 0 gives about (0, 1).
                return new Vector2(Maths.FastSin(rotation), Maths.FastCos(rotation));
            }
            /// <summary>
            /// Converts a radian 2 vector to a Vector 2
            /// This is NOT the same as Rot2V2, the X and Y are flipped to
            /// the same method as RotationRadians (just to be safe)
            /// </summary>
            public static Vector2 RotToV2Alt(float rotation)
            {
                // Cosine comes first, so angle 0 gives about (1, 0), matching Atan2(Y, X).
                // V2toRot(RotToV2Alt(a)) comes back near a, within FastSin's error.
                return new Vector2(Maths.FastCos(rotation), Maths.FastSin(rotation));
            }
            /// <summary>
            /// Calculates the approximate distance between two vector2s, 
            /// handy for calculating closest objects as no pow or sqrt needed,
            /// just absolutes and some multiplying (HAKMEM)
            /// </summary>
            public static float DistanceApprox(ref Vector2 one, ref Vector2 two)
            {
                float w = two.X - one.X;
                if (w < 0) w *= -1;

                float h = two.Y - one.Y;
                if (h < 0) h *= -1;

                // Manhattan distance scaled by 0.8. Example: a gap of (3, 4) gives 5.6 against a
                // true 5, while a straight step of 5 gives 4. The error depends on direction, so
                // this only suits rough comparisons.
                return (w + h) * .8f;
            }
            /// <summary>
            /// Calculates the approximate distance between two vector2s, 
            /// handy for calculating closest objects as no pow or sqrt needed,
            /// just absolutes and some multiplying (HAKMEM)
            /// </summary>
            public static float DistanceApprox(Vector2 one, Vector2 two)
            {
                return Maths.DistanceApprox(ref one, ref two);
            }
            /// <summary>
            /// Checks if an X Y or Z value is outside of boundries
            /// </summary>
            public static bool V3OutsideOf(Vector3 val, float min, float max)
            {
                // Comparisons are strict, so a value equal to min or max counts as inside.
                return (val.X < min || val.Y < min || val.Z < min ||
                                val.X > max || val.Y > max || val.Z > max) ? true : false;
            }
            /// <summary>
            /// Checks if an X Y or Z value is outside of boundries
            /// </summary>
            public static bool V3OutsideOf(Vector3 val, Vector3 min, Vector3 max)
            {
                return (val.X < min.X || val.Y < min.Y || val.Z < min.Z ||
                                val.X > max.X || val.Y > max.Y || val.Z > max.Z) ? true : false;
            }
            /// <summary>
            /// Checks if an X Y value is outside of boundries
            /// </summary>
            public static bool V2OutsideOf(Vector3 val, float min, float max)
            {
                // Only X and Y are tested; Z is ignored.
                return (val.X < min || val.Y < min ||
                                val.X > max || val.Y > max) ? true : false;
            }
            /// <summary>
            /// Swaps the Y and Z axis of an X Y Z vector3 if the bool is true
            /// </summary>
            public static Vector3 V3yzSwap(Vector3 value, bool swap)
            {
                return (swap) ? new Vector3(value.X, value.Z, value.Y) : value;
            }
            /// <summary>
            /// Adds inertia to values
            /// </summary>
            /// <param name="source">The value to modify (passed by ref for speed)</param>
            /// <param name="targ">The target value</param>
            public static void Inertia(ref Vector3 source, ref Vector3 targ, float inertia)
            {
                // Moves source by the fraction inertia of the remaining gap on each call, so it
                // approaches targ geometrically. An inertia of 0 leaves it still and 1 jumps to
                // targ. Example: 0 toward 10 at 0.25 gives 2.5, then 4.375. targ is only read.
                source = new Vector3(source.X + (targ.X - source.X) * inertia, source.Y + (targ.Y - source.Y) * inertia, source.Z + (targ.Z - source.Z) * inertia);
            }
            /// <summary>
            /// Finds the normalised angle from a point to an object taking into account
            /// its velocity (to do moving-target projectiles)
            /// No idea how it works, basically just solves for a given time
            /// such that a projectile traveling at 'speed' from 'position'
            /// will hit 'target' with 'targetVelocity' travelling
            /// </summary>
            public static Vector2 AimMovingTarget(Vector2 position, float speed, Vector2 target, Vector2 targetVelocity)
            {
                // Solves for the time t at which a projectile leaving position at speed meets the
                // target moving at targetVelocity, so that |targetRelativePosition +
                // targetVelocity * t| = speed * t. Example: position (0,0), target (10,0), a still
                // target and speed 5 give a = -25, b = 0 and c = 100. The roots are 2 and -2, so
                // time is 2 and the direction is (1,0).
                Vector2 targetRelativePosition = target - position;
                // Squaring both sides gives a*t^2 + b*t + c = 0 with these three coefficients.
                // When the target moves exactly as fast as the projectile, a is 0 and the
                // divisions below produce infinity or NaN.
                float a = Vector2.Dot(targetVelocity, targetVelocity) - (speed * speed);
                float b = 2 * Vector2.Dot(targetVelocity, targetRelativePosition);
                float c = Vector2.Dot(targetRelativePosition, targetRelativePosition);
                float d = -b / (2 * a);
                // A negative discriminant means no intercept exists. Math.Sqrt then returns NaN,
                // which carries through to the returned direction.
                float e = (float)Math.Sqrt(b * b - 4 * a * c) / (2 * a);
                float t1 = d - e;
                float t2 = d + e;
                float time;
                // t2 is taken only when it is the smaller root and still positive. Otherwise t1 is
                // used, whatever its sign.
                if (t1 > t2 && t2 > 0)
                    time = t2;
                else
                    time = t1;
                // Holds the target's predicted position at the chosen time. The aim direction runs
                // from position toward that point.
                Vector2 projectile_velocity = target + targetVelocity * time;
                float timeToImpact = (projectile_velocity - position).Length() / speed;
                Vector2 projectileDirection = projectile_velocity - position;
                projectileDirection.Normalize();
                return projectileDirection;
            }
            /// <summary>
            /// Finds the normalised angle from a point to an object taking into account
            /// its velocity (to do moving-target projectiles)
            /// No idea how it works, basically just solves for a given time
            /// such that a projectile traveling at 'speed' from 'position'
            /// will hit 'target' with 'targetVelocity' travelling
            /// </summary>
            public static Vector3 AimMovingTarget(Vector3 position, float speed, Vector3 target, Vector3 targetVelocity)
            {
                // Same quadratic as the Vector2 overload, with the same zero-a and
                // negative-discriminant behaviour, over three axes.
                Vector3 targetRelativePosition = target - position;
                float a = Vector3.Dot(targetVelocity, targetVelocity) - (speed * speed);
                float b = 2 * Vector3.Dot(targetVelocity, targetRelativePosition);
                float c = Vector3.Dot(targetRelativePosition, targetRelativePosition);
                float d = -b / (2 * a);
                float e = (float)Math.Sqrt(b * b - 4 * a * c) / (2 * a);
                float t1 = d - e;
                float t2 = d + e;
                float time;
                if (t1 > t2 && t2 > 0)
                    time = t2;
                else
                    time = t1;
                Vector3 projectile_velocity = target + targetVelocity * time;
                float timeToImpact = (projectile_velocity - position).Length() / speed;
                Vector3 projectileDirection = projectile_velocity - position;
                projectileDirection.Normalize();
                return projectileDirection;
            }
            /// <summary>
            /// For instance a list with these numbers:
            /// 4 ;   2 ;   6 ;   2 ;   36
            /// Becomes:
            /// 2 ;   1 ;   3 ;   1 ;   18         
            /// This works by basically just dividing everything by the same factor
            /// returns the original if 0 or 1 (as that'd break the fraction)
            /// </summary>
            public static void LowestFraction(ref int[] numbers)
            {
                // With non-negative numbers, a factor of 0 only comes from an all-zero array, and
                // dividing by it would throw, so the array is left as it is. An empty array makes
                // Aggregate throw InvalidOperationException.
                int factor = GCD(numbers);
                if (factor == 0)
                    return;
                for (int i = 0; i < numbers.Length; i++)
                {
                    numbers[i] /= factor;
                }
            }

            /// <summary>
            /// Finds the highest common divisor of 2 numbers
            /// </summary>
            /// <param name="a"></param>
            /// <param name="b"></param>
            /// <returns></returns>
            private static int GCD(int a, int b)
            {
                // Euclid's algorithm. Example: GCD(4, 6) runs (4,6), (6,4), (4,2), (2,0) and
                // returns 2. The loop runs only while b is positive, so GCD(a, 0) is a, and inputs
                // are expected to be non-negative.
                while (b > 0)
                {
                    int rem = a % b;
                    a = b;
                    b = rem;
                }
                return a;
            }

            /// <summary>
            /// Returns the highest common divisor of an array of intidgers
            /// </summary>
            /// <param name="args"></param>
            /// <returns></returns>
            private static int GCD(int[] args)
            {
                // Folds pairwise from the first element, as in GCD(GCD(a, b), c).
                return args.Aggregate((gcd, arg) => GCD(gcd, arg));
            }

            public static Vector2 SinCos(float a)
            {
                // Full-precision library calls done in double and narrowed to float. X is the sine
                // and Y the cosine, the same order as FastSinCos.
                return new Vector2((float)Math.Sin((double)a), (float)Math.Cos((double)a));
            }
            public static float Sin(float a)
            {
                return (float)Math.Sin((double)a);
            }
            public static float Cos(float a)
            {
                return (float)Math.Cos((double)a);
            }
            public static float Tan(float a)
            {
                return (float)Math.Tan((double)a);
            }
            public static float Atan(float a)
            {
                return (float)Math.Atan((double)a);
            }
            public static float Atan2(float y, float x)
            {
                return (float)Math.Atan2((double)y,(double)x);
            }


            /// <summary>
            /// Returns the smallest value allowed or value (take min and return non positive)
            /// </summary>
            public static float MinNeg(float min, float value)
            {
                // Caps the magnitude at min while keeping the sign: MinNeg(5, -8) is -5 and
                // MinNeg(5, 3) is 3. min is expected to be non-negative.
                if (value < 0) return Math.Max(-min, value);
                return Math.Min(min, value);
            }
            /// <summary>
            /// Returns the smallest value allowed or value (take max and return non negative)
            /// </summary>
            public static float MaxNeg(float max, float value)
            {
                // Raises the magnitude to at least max while keeping the sign: MaxNeg(5, -2) is
                // -5, MaxNeg(5, 8) is 8, and a value of 0 becomes +5.
                if (value < 0) return Math.Min(-max, value);
                return Math.Max(max, value);
            }
    }
}
