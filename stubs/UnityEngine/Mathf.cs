// Stand-in for the Unity engine: Mathf (float math helpers, computed for real).
namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)System.Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs( float f ) { return System.Math.Abs( f ); }
		public static int Abs( int value ) { return System.Math.Abs( value ); }
		public static float Sign( float f ) { return f >= 0f ? 1f : -1f; }
		public static float Sin( float f ) { return (float)System.Math.Sin( f ); }
		public static float Cos( float f ) { return (float)System.Math.Cos( f ); }
		public static float Atan2( float y, float x ) { return (float)System.Math.Atan2( y, x ); }
		public static float Sqrt( float f ) { return (float)System.Math.Sqrt( f ); }
		public static float Pow( float f, float p ) { return (float)System.Math.Pow( f, p ); }

		// Halves round to even, as in Unity (System.Math.Round).
		public static float Round( float f ) { return (float)System.Math.Round( f ); }
		public static int RoundToInt( float f ) { return (int)System.Math.Round( f ); }
		public static int FloorToInt( float f ) { return (int)System.Math.Floor( f ); }
		public static int CeilToInt( float f ) { return (int)System.Math.Ceiling( f ); }

		public static float Clamp( float value, float min, float max )
		{
			if( value < min ) return min;
			if( value > max ) return max;
			return value;
		}

		public static int Clamp( int value, int min, int max )
		{
			if( value < min ) return min;
			if( value > max ) return max;
			return value;
		}

		public static float Clamp01( float value )
		{
			return Clamp( value, 0f, 1f );
		}

		// t is clamped to 0..1.
		public static float Lerp( float a, float b, float t )
		{
			return a + ( b - a ) * Clamp01( t );
		}
	}
}
