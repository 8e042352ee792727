/*
 * Extension and factory helpers for XNA Matrix values used as orientations and transforms. The
 * element-wise helpers walk all sixteen entries in the same M11…M44 row order, so ToArray and
 * FromArray round-trip. The Create* factories start from Matrix.Identity, so translation stays
 * zero and M44 stays 1; each sets two axes and derives the third with a cross product.
 */
using Microsoft.Xna.Framework;
using System;


namespace prirotra.Tools
{
    public static class Matrices
    {
        /// <summary>
        /// Z-up basis with Right +X, Up +Z and Forward +Y, where Matrix.Identity has Up +Y and
        /// Forward -Z; the Forward setter stores the negated vector, so M32 ends up -1.
        /// </summary>
        public static readonly Matrix IdentityZ = new Matrix { Forward = Vector3.UnitY, Right = Vector3.UnitX, Up = Vector3.UnitZ, M44 = 1 };

        /// <summary>
        /// Exact comparison with no tolerance: true as soon as one entry differs, and an entry
        /// holding NaN makes a matrix differ from itself.
        /// </summary>
        public static bool NotEqual(this Matrix m1, ref Matrix m2)
        {
            if (
                m1.M11 != m2.M11 ||
                m1.M12 != m2.M12 ||
                m1.M13 != m2.M13 ||
                m1.M14 != m2.M14 ||

                m1.M21 != m2.M21 ||
                m1.M22 != m2.M22 ||
                m1.M23 != m2.M23 ||
                m1.M24 != m2.M24 ||

                m1.M31 != m2.M31 ||
                m1.M32 != m2.M32 ||
                m1.M33 != m2.M33 ||
                m1.M34 != m2.M34 ||

                m1.M41 != m2.M41 ||
                m1.M42 != m2.M42 ||
                m1.M43 != m2.M43 ||
                m1.M44 != m2.M44
                )
                return true;
            else return false;
        }

        /// <summary>
        /// Moves each entry the fraction inertia of the way toward m2, so 0 returns m1 and 1
        /// returns m2; M11 of 2 toward 4 at 0.25 gives 2 + (4 - 2) * 0.25 = 2.5. Entries blend
        /// independently, so rotation axes are not renormalized.
        /// </summary>
        public static Matrix Inertia(this Matrix m1, Matrix m2, float inertia)
        {
            m1.M11 += (m2.M11 - m1.M11) * inertia;
            m1.M12 += (m2.M12 - m1.M12) * inertia;
            m1.M13 += (m2.M13 - m1.M13) * inertia;
            m1.M14 += (m2.M14 - m1.M14) * inertia;
            m1.M21 += (m2.M21 - m1.M21) * inertia;
            m1.M22 += (m2.M22 - m1.M22) * inertia;
            m1.M23 += (m2.M23 - m1.M23) * inertia;
            m1.M24 += (m2.M24 - m1.M24) * inertia;
            m1.M31 += (m2.M31 - m1.M31) * inertia;
            m1.M32 += (m2.M32 - m1.M32) * inertia;
            m1.M33 += (m2.M33 - m1.M33) * inertia;
            m1.M34 += (m2.M34 - m1.M34) * inertia;
            m1.M41 += (m2.M41 - m1.M41) * inertia;
            m1.M42 += (m2.M42 - m1.M42) * inertia;
            m1.M43 += (m2.M43 - m1.M43) * inertia;
            m1.M44 += (m2.M44 - m1.M44) * inertia;

            return m1;
        }

        /// <summary>
        /// Row-major layout: indices 0-3 hold M11-M14 and indices 12-15 hold the translation row
        /// M41-M44.
        /// </summary>
        public static float[] ToArray(this Matrix matrix)
        {
            var ret = new float[16];
            int i = 0;
            ret[i++] = matrix.M11;
            ret[i++] = matrix.M12;
            ret[i++] = matrix.M13;
            ret[i++] = matrix.M14;

            ret[i++] = matrix.M21;
            ret[i++] = matrix.M22;
            ret[i++] = matrix.M23;
            ret[i++] = matrix.M24;

            ret[i++] = matrix.M31;
            ret[i++] = matrix.M32;
            ret[i++] = matrix.M33;
            ret[i++] = matrix.M34;

            ret[i++] = matrix.M41;
            ret[i++] = matrix.M42;
            ret[i++] = matrix.M43;
            ret[i++] = matrix.M44;

            return ret;
        }

        /// <summary>
        /// matrix is a copy, so callers must use the returned value; an array with fewer than
        /// sixteen entries throws IndexOutOfRangeException, and extra entries are ignored.
        /// </summary>
        public static Matrix FromArray(this Matrix matrix, float[] array)
        {
            int i = 0;
            matrix.M11 = array[i++];
            matrix.M12 = array[i++];
            matrix.M13 = array[i++];
            matrix.M14 = array[i++];

            matrix.M21 = array[i++];
            matrix.M22 = array[i++];
            matrix.M23 = array[i++];
            matrix.M24 = array[i++];

            matrix.M31 = array[i++];
            matrix.M32 = array[i++];
            matrix.M33 = array[i++];
            matrix.M34 = array[i++];

            matrix.M41 = array[i++];
            matrix.M42 = array[i++];
            matrix.M43 = array[i++];
            matrix.M44 = array[i++];

            return matrix;
        }

        public static string ToString(this Matrix Value, string format)
        {
            return "{" + " M11: " + Value.M11.ToString(format) + " M12: " + Value.M12.ToString(format) + " M13: " + Value.M13.ToString(format) + " M14: " + Value.M14.ToString(format) + " M21: " + Value.M21.ToString(format) + " M22: " + Value.M22.ToString(format) + " M23: " + Value.M23.ToString(format) + " M24: " + Value.M24.ToString(format) + " M31: " + Value.M31.ToString(format) + " M32: " + Value.M32.ToString(format) + " M33: " + Value.M33.ToString(format) + " M34: " + Value.M34.ToString(format) + " M41: " + Value.M41.ToString(format) + " M42: " + Value.M42.ToString(format) + " M43: " + Value.M43.ToString(format) + " M44: " + Value.M44.ToString(format) + " }";
        }

        /// <summary>
        /// ToString with vectors instead of column + plus round it
        /// </summary>
        public static string ToStringVectors(this Matrix m, string format = "0.00")
        {
            // Only the three rotation axes are printed, so translation is left out.
            return "{ Forward: " + Vectors.ToString(m.Forward, format) + " Right: " + Vectors.ToString(m.Right, format) + " Up: " + Vectors.ToString(m.Up, format) + " }";
        }

        /// <summary>
        /// Extracts the scale component of the matrix
        /// </summary>
        public static Vector3 Scale(this Matrix m)
        {
            // Reads only the diagonal, which is the scale when the matrix holds no rotation.
            return new Vector3(m.M11, m.M22, m.M33);
        }

        public static Matrix SetScale(this Matrix m, float scale)
        {
            // Off-diagonal entries are kept, so on Matrix.Identity this gives a uniform scale.
            m.M11 = m.M22 = m.M33 = scale;
            return m;
        }

        /// <summary>
        /// A zero forward, or one that exactly equals worldUpAxis after normalizing, returns
        /// Matrix.Identity because Right would be a zero cross product. Example: forward (0,0,-1)
        /// with up (0,1,0) gives Right (1,0,0) and Up (0,1,0), the rotation of Matrix.Identity.
        /// </summary>
        public static Matrix CreateFromForwardDirection(Vector3 forward, Vector3 worldUpAxis)
        {
            if (forward == Vector3.Zero) return Matrix.Identity;

            forward.Normalize();

            if (forward == worldUpAxis)
                return Matrix.Identity;

            var rv = Matrix.Identity;
            rv.Forward = forward;
            rv.Right = Vector3.Normalize(Vector3.Cross(forward, worldUpAxis));
            // Up comes from right × forward, so the three axes are mutually perpendicular.
            rv.Up = Vector3.Cross(rv.Right, forward);

            return rv;
        }

        /// <summary>
        /// Provided a matrix representing an orientation around the input center, this method will move the orientation the input distance on a sphere around the input center.
        /// </summary>
        /// <param name="transform">The transform for the starting location on the sphere</param>
        /// <param name="axis">The axis to move around in</param>
        /// <param name="len">The distance on the sphere to move</param>
        /// <param name="radius">The radius of the sphere</param>
        /// <param name="center">The center of the sphere that the transform is orbiting</param>

        public static Matrix MoveOnSphere(this Matrix transform, Vector3 axis, float len, float radius, Vector3 center)
        {
            // rads is len / (π·radius) and is multiplied by π again below, so the turn is -len /
            // radius radians: radius 10 and len 5π give rads 0.5 and a turn of -π/2.
            float rads = (float)(len / (Math.PI * radius));

            // Moves the center to the origin, rotates about axis (CreateFromAxisAngle expects a
            // unit vector), then moves back; in XNA's row-vector order each right-hand factor
            // applies after the transform built so far.
            transform *= Matrix.CreateTranslation(-center);
            transform *= Matrix.CreateFromAxisAngle(axis, -rads * MathHelper.Pi);      
            transform *= Matrix.CreateTranslation(center);

            return transform;
        }

        /// <summary>
        /// These three factories don't normalize their inputs, so the result is orthonormal only
        /// for perpendicular unit vectors. Up (0,1,0) and right (1,0,0) give Forward (0,0,-1), as
        /// in Matrix.Identity.
        /// </summary>
        public static Matrix CreateFromUpRight(Vector3 up, Vector3 right)
        {
            var rv = Matrix.Identity;
            rv.Up = up;
            rv.Right = right;
            rv.Forward = Vector3.Cross(up, right);
            return rv;
        }
        /// <summary>
        /// Right (1,0,0) and forward (0,0,-1) give Up (0,1,0).
        /// </summary>
        public static Matrix CreateFromForwardRight(Vector3 forward, Vector3 right)
        {
            var rv = Matrix.Identity;
            rv.Forward = forward;
            rv.Right = right;
            rv.Up = Vector3.Cross(right, forward);
            return rv;
        }
        /// <summary>
        /// Forward (0,0,-1) and up (0,1,0) give Right (1,0,0).
        /// </summary>
        public static Matrix CreateFromUpForward(Vector3 up, Vector3 forward)
        {
            var rv = Matrix.Identity;
            rv.Forward = forward;
            rv.Up = up;
            rv.Right = Vector3.Cross(forward, up);
            return rv;
        }
    }
}
