using System;

namespace prirotra.Tools
{
    /// <summary>
    /// Seeded generator whose draws drift instead of jumping: one position in [0,1] moves by at
    /// most 1/factor of the range on each draw and bounces off both ends, and every draw maps that
    /// position onto the asked range. A factor of 5 lets consecutive draws differ by at most a
    /// fifth of their range; a factor of 1 or less can reach any value.
    /// </summary>
    public class RandomFlux
    {
        private Random random;
        private double position;

        public RandomFlux(int seed)
        {
            random = new Random(seed);
            position = random.NextDouble();
        }

        private double step(float factor)
        {
            position += (random.NextDouble() * 2 - 1) / factor;
            // Folds back into [0,1]: -0.2 becomes 0.2 and 1.3 becomes 0.7.
            position = Math.Abs(position) % 2;
            if (position > 1)
                position = 2 - position;
            return position;
        }

        /// <summary>
        /// Both ends are inclusive.
        /// </summary>
        public int Next(int min, int max, float factor)
        {
            return Math.Min(max, min + (int)(step(factor) * (max - min + 1)));
        }

        public float NextFloat(float min, float max, float factor)
        {
            return min + (float)step(factor) * (max - min);
        }
    }
}
