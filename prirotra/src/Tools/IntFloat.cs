/*
 * Pairs one int with one float in a single value type.
 */
using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
	public struct IntFloat
	{
		public int Int;
		public float Float;

		public IntFloat(int valInt, float valFloat)
		{
			Int = valInt;
			Float = valFloat;
		}
	}
}
