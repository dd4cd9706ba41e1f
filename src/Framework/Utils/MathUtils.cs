using UnityEngine;

namespace Framework.Utils
{
	public static class MathUtils
	{
		// Catmull-Rom spline through b (u = 0) and c (u = 1), a and d shaping the tangents
		public static Vector3 CatmullSpline(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float u)
		{
			float u2 = u * u;
			float u3 = u2 * u;

			return 0.5f * ((2.0f * b) +
						   (c - a) * u +
						   (2.0f * a - 5.0f * b + 4.0f * c - d) * u2 +
						   (3.0f * b - a - 3.0f * c + d) * u3);
		}

		// Smallest power of two not less than n
		public static int NextLargestPowerOfTwo(int n)
		{
			n--;
			n |= n >> 1;
			n |= n >> 2;
			n |= n >> 4;
			n |= n >> 8;
			n |= n >> 16;
			return n + 1;
		}
	}
}
