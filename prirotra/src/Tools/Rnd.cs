using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
    /// <summary>
    /// Random helpers on the shared generator. Upper bounds are exclusive, as in System.Random.
    /// </summary>
    public static class Rnd
    {
        public static int Int()
        {
            return Random.Shared.Next();
        }

        public static int Int(int max)
        {
            return Random.Shared.Next(max);
        }

        public static int Int(int min, int max)
        {
            return Random.Shared.Next(min, max);
        }

        public static float Float()
        {
            return (float)Random.Shared.NextDouble();
        }

        public static float Float(float max)
        {
            return Float() * max;
        }

        public static float Float(float min, float max)
        {
            return min + Float() * (max - min);
        }

        /// <summary>
        /// A float in [0,1) from the given generator, so seeded code stays reproducible.
        /// </summary>
        public static float NextFloat(Random random)
        {
            return (float)random.NextDouble();
        }

        /// <summary>
        /// Opaque colour with each channel drawn on its own from [min, max).
        /// </summary>
        public static Color Color(int min, int max)
        {
            return new Color(Int(min, max), Int(min, max), Int(min, max));
        }

        public static Point2 Point2(int minX, int maxX, int minY, int maxY)
        {
            return new Point2(Int(minX, maxX), Int(minY, maxY));
        }

        public static T FromList<T>(IList<T> list)
        {
            return list[Int(list.Count)];
        }
    }
}
