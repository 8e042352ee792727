using Microsoft.Xna.Framework;
using System;

namespace prirotra.Tools
{
    public static class QuaternionExtensions
    {
        /// <summary>
        /// Rounds each component separately, so the result is generally no longer unit length.
        /// </summary>
        public static Quaternion Round(this Quaternion q, int decimals)
        {
            return new Quaternion((float)Math.Round(q.X, decimals), (float)Math.Round(q.Y, decimals), (float)Math.Round(q.Z, decimals), (float)Math.Round(q.W, decimals));
        }

        /// <summary>
        /// Uses float arithmetic inside Atan2 and returns radians in the range [-π, π].
        /// </summary>
        public static double GetYaw(this Quaternion q)
        {
            return Math.Atan2(2.0f * (q.Y * q.Z + q.W * q.X), q.W * q.W - q.X * q.X - q.Y * q.Y + q.Z * q.Z);
        }

        public static double GetPitch(this Quaternion q)
        {
            // Asin returns NaN if its argument goes past ±1, which can happen through rounding
            // when the quaternion is not normalized.
            return Math.Asin(-2.0 * (q.X * q.Z - q.W * q.Y));
        }

        public static double GetRoll(this Quaternion q)
        {
            return Math.Atan2(2.0 * (q.X * q.Y + q.W * q.Z), q.W * q.W + q.X * q.X - q.Y * q.Y - q.Z * q.Z);
        }

        public static float GetYaw2(this Quaternion q)
        {
            // YZ-X convention (roll Z, pitch X, yaw Y )
            // Assuming the angles are in radians.

            // If there's no roll or pitch then yaw is just 2 * theta
            q.X = 0;
            // Keeps only the rotation about Y. If W and Y are both zero, length is 0 and the
            // result is NaN.
            q.Z = 0;

            // "normalise" the quaternion
            float length = (float)Math.Sqrt((q.W * q.W) + (q.Y * q.Y));

            q.W = q.W / length;
            q.Y = q.Y / length;

           // Acos gives a value in [0, π], so the result lies in [0, 2π] and carries no sign.
           return 2 * (float)Math.Acos(q.W);
        }
    }
}
