// Stand-in for the Unity engine: Vector3 (3D vector math, computed for real).
namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3( float x, float y, float z )
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3( 0f, 0f, 0f ); } }
		public static Vector3 one { get { return new Vector3( 1f, 1f, 1f ); } }
		public static Vector3 up { get { return new Vector3( 0f, 1f, 0f ); } }
		public static Vector3 forward { get { return new Vector3( 0f, 0f, 1f ); } }
		public static Vector3 back { get { return new Vector3( 0f, 0f, -1f ); } }
		public static Vector3 left { get { return new Vector3( -1f, 0f, 0f ); } }
		public static Vector3 right { get { return new Vector3( 1f, 0f, 0f ); } }

		public float magnitude { get { return (float)System.Math.Sqrt( x * x + y * y + z * z ); } }

		public Vector3 normalized
		{
			get
			{
				float m = magnitude;
				return m > 1e-5f ? new Vector3( x / m, y / m, z / m ) : zero;
			}
		}

		public void Normalize()
		{
			this = normalized;
		}

		public static float Distance( Vector3 a, Vector3 b )
		{
			return ( a - b ).magnitude;
		}

		public static float Dot( Vector3 lhs, Vector3 rhs )
		{
			return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
		}

		public static Vector3 Cross( Vector3 lhs, Vector3 rhs )
		{
			return new Vector3( lhs.y * rhs.z - lhs.z * rhs.y, lhs.z * rhs.x - lhs.x * rhs.z, lhs.x * rhs.y - lhs.y * rhs.x );
		}

		// t is clamped to 0..1, as in Unity 4.
		public static Vector3 Lerp( Vector3 a, Vector3 b, float t )
		{
			t = Mathf.Clamp01( t );
			return new Vector3( a.x + ( b.x - a.x ) * t, a.y + ( b.y - a.y ) * t, a.z + ( b.z - a.z ) * t );
		}

		public static Vector3 operator +( Vector3 a, Vector3 b ) { return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z ); }
		public static Vector3 operator -( Vector3 a, Vector3 b ) { return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z ); }
		public static Vector3 operator -( Vector3 a ) { return new Vector3( -a.x, -a.y, -a.z ); }
		public static Vector3 operator *( Vector3 a, float d ) { return new Vector3( a.x * d, a.y * d, a.z * d ); }
		public static Vector3 operator *( float d, Vector3 a ) { return new Vector3( a.x * d, a.y * d, a.z * d ); }

		// Approximate, as in Unity: equal when closer than 1e-5.
		public static bool operator ==( Vector3 lhs, Vector3 rhs ) { return Dot( lhs - rhs, lhs - rhs ) < 9.99999944e-11f; }
		public static bool operator !=( Vector3 lhs, Vector3 rhs ) { return !( lhs == rhs ); }

		public override bool Equals( object other )
		{
			return other is Vector3 v && x.Equals( v.x ) && y.Equals( v.y ) && z.Equals( v.z );
		}

		public override int GetHashCode()
		{
			// The hash comes from System.HashCode.Combine, which is seeded once per process, so
			// the same vector hashes differently from one run to the next, unlike Unity, which
			// XORs shifted hashes of x, y and z into a fixed value.
			return System.HashCode.Combine( x, y, z );
		}

		public override string ToString()
		{
			return string.Format( System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z );
		}
	}
}
