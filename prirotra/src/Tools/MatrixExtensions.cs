/*
 * Adds two per-element helpers to the XNA Matrix value type: an exact inequality test over all
 * sixteen elements and a linear blend from one matrix toward another.
 */
using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
	public static class MatrixExtensions
	{
		/// <summary>
		/// Uses exact float equality, so any difference, however tiny, returns true, and a NaN
		/// element makes a matrix unequal even to itself. m2 is taken by ref so its sixteen floats
		/// are not copied.
		/// </summary>
		public static bool NotEqual(this Matrix m1, ref Matrix m2)
		{
			return !(
				m1.M11 == m2.M11 &&
				m1.M12 == m2.M12 &&
				m1.M13 == m2.M13 &&
				m1.M14 == m2.M14 &&
				m1.M21 == m2.M21 &&
				m1.M22 == m2.M22 &&
				m1.M23 == m2.M23 &&
				m1.M24 == m2.M24 &&
				m1.M31 == m2.M31 &&
				m1.M32 == m2.M32 &&
				m1.M33 == m2.M33 &&
				m1.M34 == m2.M34 &&
				m1.M41 == m2.M41 &&
				m1.M42 == m2.M42 &&
				m1.M43 == m2.M43 &&
				m1.M44 == m2.M44);
		}

		/// <summary>
		/// Moves each element of m1 toward m2 by the fraction inertia: 0 returns m1, 1 returns m2,
		/// and with 0.25 an element going from 0 to 4 becomes 1. m1 arrives as a copy, so the
		/// caller's matrix is not changed.
		/// </summary>
		public static Matrix Inertia(this Matrix m1, Matrix m2, float inertia)
		{
			m1.M11 = m1.M11 + ((m2.M11 - m1.M11) * inertia);
			m1.M12 = m1.M12 + ((m2.M12 - m1.M12) * inertia);
			m1.M13 = m1.M13 + ((m2.M13 - m1.M13) * inertia);
			m1.M14 = m1.M14 + ((m2.M14 - m1.M14) * inertia);
			m1.M21 = m1.M21 + ((m2.M21 - m1.M21) * inertia);
			m1.M22 = m1.M22 + ((m2.M22 - m1.M22) * inertia);
			m1.M23 = m1.M23 + ((m2.M23 - m1.M23) * inertia);
			m1.M24 = m1.M24 + ((m2.M24 - m1.M24) * inertia);
			m1.M31 = m1.M31 + ((m2.M31 - m1.M31) * inertia);
			m1.M32 = m1.M32 + ((m2.M32 - m1.M32) * inertia);
			m1.M33 = m1.M33 + ((m2.M33 - m1.M33) * inertia);
			m1.M34 = m1.M34 + ((m2.M34 - m1.M34) * inertia);
			m1.M41 = m1.M41 + ((m2.M41 - m1.M41) * inertia);
			m1.M42 = m1.M42 + ((m2.M42 - m1.M42) * inertia);
			m1.M43 = m1.M43 + ((m2.M43 - m1.M43) * inertia);
			m1.M44 = m1.M44 + ((m2.M44 - m1.M44) * inertia);

			return m1;
		}
	}
}
