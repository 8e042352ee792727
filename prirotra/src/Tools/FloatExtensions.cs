/*
 * Numeric helpers for float and int: two-value min and max, and moving a value or an angle a fixed
 * fraction toward a target on each call.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
	public static class FloatExtensions
	{
		public static float Min(this float f, float value)
		{
			// Ties and false float comparisons, such as with NaN, return the second argument.
			if (f < value)
			{
				return f;
			}

			return value;
		}

		public static float Max(this float f, float value)
		{
			if (f > value)
			{
				return f;
			}

			return value;
		}

		public static int Min(this int f, int value)
		{
			if (f < value)
			{
				return f;
			}

			return value;
		}

		public static int Max(this int f, int value)
		{
			if (f > value)
			{
				return f;
			}
			
			return value;
		}

		public static float Inertia(this float a, float target, float inertia = 0.15f)
		{
			// Example: a=0 and target=10 with the default 0.15 give 1.5; feeding that back gives
			// 2.775.
			return a + (target - a) * inertia;
		}

		public static float InertiaRotation(this float currentAngle, float targetAngle, float inertia = 0.15f)
		{
			var rota = (Maths.WrapAngle((float)targetAngle - (float)currentAngle) * inertia);
			return Maths.WrapAngle((float)currentAngle + rota);
		}
	}
}
