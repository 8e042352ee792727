using System;
using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
    /// <summary>
    /// Vector2 and Vector3 extensions
    /// </summary>
    public static class VectorExtensions
    {
        /// <summary>
        /// Sum the vector components collectively 
        /// </summary>
        /// <param name="a">The vector to sum</param>
        public static float Manhattan(this Vector3 a)
        {
            // Sum of absolute components: (3,-4,1) gives 8.
            return (float)Math.Abs(a.X) + (float)Math.Abs(a.Y) + (float)Math.Abs(a.Z);
        }
        /// <summary>
        /// Difference between 2 vectors
        /// </summary>
        /// <param name="a">The first vector</param>
        /// <param name="b">The second vector</param>
        public static float Manhattan(this Vector3 a, Vector3 b)
        {
            return (float)Math.Abs(a.X - b.X) + (float)Math.Abs(a.Y - b.Y) + (float)Math.Abs(a.Z - b.Z);
        }
        /// <summary>
        /// Sum the vector components collectively 
        /// </summary>
        /// <param name="a">The vector to sum</param>
        public static float Manhattan(this Vector2 a)
        {
            return (float)Math.Abs(a.X) + (float)Math.Abs(a.Y);
        }
        /// <summary>
        /// Difference between 2 vectors
        /// </summary>
        /// <param name="a">The first vector</param>
        /// <param name="b">The second vector</param>
        public static float Manhattan(this Vector2 a, Vector2 b)
        {
            // (1,1) to (4,-3) gives 3 + 4 = 7.
            return (float)Math.Abs(a.X - b.X) + (float)Math.Abs(a.Y - b.Y);
        }

        /// <summary>
        /// Inertia Vector constantly to a target
        /// </summary>
        /// <param name="a">The vector to move</param>
        /// <param name="target">The target vector to move towards</param>
        /// <param name="inertia">The strength of the inertia</param>
        public static Vector3 Inertia(this Vector3 a, Vector3 target, float inertia = 0.15f)
        {
            // Moves a fraction of the remaining gap: from 0 toward 10 at 0.15 gives 1.5, then
            // 2.775. For inertia in (0, 1], repeated calls approach the target without passing it.
            // 1 snaps to it and 0 stays put.
            return a + (target - a) * inertia;
        }


        /// <summary>
        /// Inertia Vector constantly to a target
        /// </summary>
        /// <param name="a">The vector to move</param>
        /// <param name="target">The target vector to move towards</param>
        /// <param name="inertia">The strength of the inertia</param>
        public static Vector2 Inertia(this Vector2 a, Vector2 target, float inertia = 0.15f)
        {
            return a + (target - a) * inertia;
        }

        /// <summary>
        /// Check the proximity of a position and a secondary position
        /// </summary>
        /// <param name="a">The position to check</param>
        /// <param name="b">A position to check for proximity against</param>
        /// <param name="threshold">The size of the check</param>
        public static bool CheckProximity(this Vector3 a, Vector3 b, float threshold = 0.1f)
        {
            // A per-axis box test, not a distance: each component of the difference must lie
            // strictly inside (-threshold, threshold). (0.09, 0.09, 0.09) passes at 0.1 though its
            // length is about 0.156. A threshold of zero or less always gives false.
            Vector3 reactor = (a - b);
            if (reactor.X < threshold && reactor.X > -threshold && reactor.Y < threshold && reactor.Y > -threshold && reactor.Z < threshold && reactor.Z > -threshold)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Check the proximity of a position and a secondary position
        /// </summary>
        /// <param name="a">The position to check</param>
        /// <param name="b">A position to check for proximity against</param>
        /// <param name="threshold">The size of the check</param>
        public static bool CheckProximity(this Vector2 a, Vector2 b, float threshold = 0.1f)
        {
            // Same per-axis test in two dimensions.
            Vector2 reactor = (a - b);
            if (reactor.X < threshold && reactor.X > -threshold && reactor.Y < threshold && reactor.Y > -threshold)
            {
                return true;
            }
            return false;
        }
    }
}
