// Stand-in for the Unity engine: Random (a seeded xorshift generator, so runs repeat exactly;
// EngineLoop.NewSession reseeds it through Random.Reset).
namespace UnityEngine
{
	public static class Random
	{
		static uint s0, s1, s2, s3;

		static Random()
		{
			Reset( 0 );
		}

		// Restarts the sequence from a seed.
		internal static void Reset( int seed )
		{
			uint v = (uint)seed;
			s0 = v;
			s1 = s0 * 1812433253u + 1u;
			s2 = s1 * 1812433253u + 1u;
			s3 = s2 * 1812433253u + 1u;
		}

		static uint Next()
		{
			uint t = s0 ^ ( s0 << 11 );
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ ( s3 >> 19 ) ^ t ^ ( t >> 8 );
			return s3;
		}

		// 0..1 inclusive.
		static float Value01()
		{
			return ( Next() & 0x7FFFFFu ) / (float)0x7FFFFF;
		}

		// min..max inclusive.
		public static float Range( float min, float max )
		{
			return min + ( max - min ) * Value01();
		}

		// min..max-1; min when max <= min.
		public static int Range( int min, int max )
		{
			if( max <= min )
			{
				return min;
			}
			return min + (int)( Next() % (uint)( (long)max - min ) );
		}

		// A uniformly distributed rotation.
		public static Quaternion rotation
		{
			get
			{
				float u1 = Value01(), u2 = Value01() * 2f * Mathf.PI, u3 = Value01() * 2f * Mathf.PI;
				float a = Mathf.Sqrt( 1f - u1 ), b = Mathf.Sqrt( u1 );
				return new Quaternion( a * Mathf.Sin( u2 ), a * Mathf.Cos( u2 ), b * Mathf.Sin( u3 ), b * Mathf.Cos( u3 ) );
			}
		}
	}
}
