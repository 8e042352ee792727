/*
 * Extension helpers for XNA Vector2 and Vector3: Manhattan measures, easing toward a target,
 * per-axis proximity, rounding, formatting, and geometry such as nearest axis, projection,
 * reflection, point-to-segment distance and angle. The point-and-direction Project offsets the
 * vector and calls the direction form, which ProjectOnPlane and ClosestPointOnRay reuse.
 */
using System;
using Microsoft.Xna;
using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
	public static class Vectors
	{
		public const float Epsilon = 0.00001f;

		public static float Manhattan(this Vector3 a)
		{
			return Math.Abs(a.X) + Math.Abs(a.Y) + Math.Abs(a.Z);
		}

		public static float Manhattan(this Vector3 a, Vector3 b)
		{
			return Math.Abs(a.X - b.X) + Math.Abs(a.Y - b.Y) + Math.Abs(a.Z - b.Z);
		}

		public static float Manhattan(this Vector2 a)
		{
			return Math.Abs(a.X) + Math.Abs(a.Y);
		}

		public static float Manhattan(this Vector2 a, Vector2 b)
		{
			return Math.Abs(a.X - b.X) + Math.Abs(a.Y - b.Y);
		}
		
		public static Vector3 Inertia(this Vector3 a, Vector3 target, float inertia = 0.15f)
		{
			return a + (target - a) * inertia;
		}

		public static Vector2 Inertia(this Vector2 a, Vector2 target, float inertia = 0.15f)
		{
			return a + (target - a) * inertia;
		}

		public static Vector2 InvertY(this Vector2 a)
		{
			return new Vector2(a.X, -a.Y);
		}

		public static bool CheckProximity(this Vector3 a, Vector3 b, float threshold = 0.1f)
		{
			var diff = a - b;
			// Strict per-axis test, so the region is a cube: at threshold 0.1, a difference of
			// exactly 0.1 on any axis fails.
			return diff.X < threshold && diff.X > -threshold &&
				diff.Y < threshold && diff.Y > -threshold &&
				diff.Z < threshold && diff.Z > -threshold;
		}

		public static bool CheckProximity(this Vector2 a, Vector2 b, float threshold = 0.1f)
		{
			var diff = a - b;
			return diff.X < threshold && diff.X > -threshold &&
				diff.Y < threshold && diff.Y > -threshold;
		}

		public static string ToString(this Vector3 v, string format)
		{
			return "{ " + v.X.ToString(format) + ", " + v.Y.ToString(format) + ", " + v.Z.ToString(format) + " }";
		}

		public static string ToString(this Vector2 v, string format)
		{
			return "{ " + v.X.ToString(format) + ", " + v.Y.ToString(format) + " }";
		}

		public static Vector2 RoundUp(this Vector2 v)
		{
			// Casting to int truncates toward zero: (2.7, -2.7) becomes (2, -2).
			return new Vector2((int)v.X, (int)v.Y);
		}

		public static Vector2 Round(this Vector2 v, int decimals)
		{
			return new Vector2((float)Math.Round((double)v.X, decimals), (float)Math.Round((double)v.Y, decimals));
		}

		public static Vector3 Round(this Vector3 v, int decimals)
		{
			return new Vector3((float)Math.Round((double)v.X, decimals), (float)Math.Round((double)v.Y, decimals), (float)Math.Round((double)v.Z, decimals));
		}

		/// <summary>
		/// Calculates the nearest axis of the specified directional vector.
		/// </summary>
		public static Vector3 ClosestUnit(this Vector3 d)
		{
			if (d == Vector3.Zero)
			{
				return Vector3.Zero;
			}

			float absX = d.X > 0 ? d.X : -d.X;
			float absY = d.Y > 0 ? d.Y : -d.Y;
			float absZ = d.Z > 0 ? d.Z : -d.Z;

			// Ties fall through to the later axis: (1, 1, 0) gives UnitY and (1, 0, 1) gives
			// UnitZ.
			if (absX > absY && absX > absZ)
			{
				return d.X > 0 ? Vector3.UnitX : -Vector3.UnitX;
			}
			else if (absY > absZ)
			{
				return d.Y > 0 ? Vector3.UnitY : -Vector3.UnitY;
			}
			else
			{
				return d.Z > 0 ? Vector3.UnitZ : -Vector3.UnitZ;
			}
		}

		/// <summary>
		/// Project vector onto a vector with specified point and direction.
		///		Specify your vector localized coordinates, then in point and direction use absolute / relative coordinates accordingly.
		///		e.g if our vector is absolute then set to zero otherwise it is relative your vector coord.
		/// </summary>
		public static Vector3 Project(this Vector3 vector, Vector3 targetPoint, Vector3 targetDirection)
		{
			return Project(vector - targetPoint, targetDirection);
		}

		/// <summary>
		/// Project vector onto a vector with specified direction.
		///		Specify your vector coordinates localized.
		/// </summary>
		public static Vector3 Project(this Vector3 vector, Vector3 onNormal)
		{
			float sqrMag = Vector3.Dot(onNormal, onNormal);
			if (sqrMag < Epsilon)
			{
				return Vector3.Zero;
			}
			else
			{
				// Dividing by the squared length lets onNormal have any length: (2, 3, 0) onto (0,
				// 2, 0) gives dot 6, sqrMag 4, result (0, 3, 0).
				return onNormal * Vector3.Dot(vector, onNormal) / sqrMag;
			}
		}

		public static Vector3 ProjectOnPlane(this Vector3 vector, Vector3 planeNormal)
		{
			return vector - Project(vector, planeNormal);
		}

		public static Vector3 Reflect(this Vector3 inDirection, Vector3 inNormal)
		{
			// The normal's length is never divided out, so inNormal must be unit length: (1, -1,
			// 0) off (0, 1, 0) gives (1, 1, 0).
			return -2f * Vector3.Dot(inNormal, inDirection) * inNormal + inDirection;
		}

		/// <summary>
		/// Squared distance from c to segment ab; e is c's position along ab times ab's squared
		/// length, so e &lt;= 0 picks a, e &gt;= f picks b, and a equal to b returns before
		/// dividing by f.
		/// </summary>
		public static float SqDistPointSegment (Vector3 a, Vector3 b, Vector3 c)
		{
			Vector3 ab = b - a;
			Vector3 ac = c - a;
			Vector3 bc = c - b;
			float e = Vector3.Dot(ac, ab);

			if (e <= 0.0f) return Vector3.Dot(ac, ac);
			float f = Vector3.Dot(ab, ab); 
			if (e >= f) return Vector3.Dot(bc, bc);
			return Vector3.Dot(ac, ac) - e * e / f;
		}

		public static Vector3 ClosestPointOnRay(this Vector3 v, Ray ray)
		{	
			var ap = ray.Position;

			// The result is the closest point to v on the ray's whole line, not clamped at
			// ray.Position.
			return ap - Project(ap, v, ray.Direction);
		}

		public static string ToString(this Vector3 v, int digits)
		{
			string f = "n" + digits;

			// The "n" format adds group separators per the current culture.
			return string.Format("{{ {0}, {1}, {2} }}", v.X.ToString(f), v.Y.ToString(f), v.Z.ToString(f));
		}

		public static double AngleBetween(Vector3 vector1, Vector3 vector2)
		{
			// Vectors need to be normalized
			vector1.Normalize();
			// Vector3 is a struct, so normalizing the parameters leaves the caller's vectors
			// unchanged.
			vector2.Normalize();
			double sin;

			if (Vector3.Dot(vector1, vector2) < 0) // Vectors pointing in opposite directions
			{
				Vector3 sum = -vector1 - vector2;
				// Chord length |u - v| equals 2 sin(θ/2); for obtuse angles the chord between -u
				// and v gives π - θ. This stays accurate near 0 and π, where acos of the dot
				// product loses precision.
				sin = Math.PI - 2 * Math.Asin(sum.Length() / 2);
			}
			else
			{
				Vector3 sum = vector1 - vector2;
				sin = 2 * Math.Asin(sum.Length() / 2);
			}

			return sin;
		}
	}
}
