// Stand-in for the Unity engine: Quaternion (rotation math, computed for real with Unity's
// conventions: Euler applies z, then x, then y; angles in degrees).
namespace UnityEngine
{
	/// <summary>
	/// Unity's Quaternion also has public == and != operators, Lerp, Normalize and a LookRotation
	/// taking an up vector; this stub has none of these and keeps Dot and SlerpUnclamped private.
	/// </summary>
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion( float x, float y, float z, float w )
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion( 0f, 0f, 0f, 1f ); } }

		public static Quaternion AngleAxis( float angle, Vector3 axis )
		{
			Vector3 n = axis.normalized;
			if( n == Vector3.zero )
			{
				return identity;
			}
			double half = angle * Mathf.Deg2Rad * 0.5;
			float s = (float)System.Math.Sin( half );
			return new Quaternion( n.x * s, n.y * s, n.z * s, (float)System.Math.Cos( half ) );
		}

		public static Quaternion Euler( float x, float y, float z )
		{
			return AngleAxis( y, Vector3.up ) * AngleAxis( x, Vector3.right ) * AngleAxis( z, Vector3.forward );
		}

		public static Quaternion Euler( Vector3 euler )
		{
			return Euler( euler.x, euler.y, euler.z );
		}

		// Each angle in 0..360.
		public Vector3 eulerAngles
		{
			get
			{
				Quaternion q = Normalized( this );
				float m02 = 2f * ( q.x * q.z + q.w * q.y );
				float m22 = 1f - 2f * ( q.x * q.x + q.y * q.y );
				float m10 = 2f * ( q.x * q.y + q.w * q.z );
				float m11 = 1f - 2f * ( q.x * q.x + q.z * q.z );
				float m12 = 2f * ( q.y * q.z - q.w * q.x );
				float ax, ay, az;
				if( System.Math.Abs( m12 ) < 0.999999f )
				{
					ax = (float)System.Math.Asin( -m12 );
					ay = (float)System.Math.Atan2( m02, m22 );
					az = (float)System.Math.Atan2( m10, m11 );
				}
				else
				{
					float m00 = 1f - 2f * ( q.y * q.y + q.z * q.z );
					float m20 = 2f * ( q.x * q.z - q.w * q.y );
					ax = m12 < 0f ? Mathf.PI * 0.5f : -Mathf.PI * 0.5f;
					ay = (float)System.Math.Atan2( -m20, m00 );
					az = 0f;
				}
				return new Vector3( Wrap360( ax * Mathf.Rad2Deg ), Wrap360( ay * Mathf.Rad2Deg ), Wrap360( az * Mathf.Rad2Deg ) );
			}
		}

		static float Wrap360( float a )
		{
			a %= 360f;
			if( a < 0f )
			{
				a += 360f;
			}
			return a >= 360f ? 0f : a;
		}

		static Quaternion Normalized( Quaternion q )
		{
			float m = (float)System.Math.Sqrt( Dot( q, q ) );
			if( m < 1e-12f )
			{
				return identity;
			}
			return new Quaternion( q.x / m, q.y / m, q.z / m, q.w / m );
		}

		static float Dot( Quaternion a, Quaternion b )
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		public static Quaternion Inverse( Quaternion rotation )
		{
			float n = Dot( rotation, rotation );
			if( n < 1e-12f )
			{
				return identity;
			}
			return new Quaternion( -rotation.x / n, -rotation.y / n, -rotation.z / n, rotation.w / n );
		}

		// Angle in degrees between two rotations.
		public static float Angle( Quaternion a, Quaternion b )
		{
			// This stub normalizes both rotations before taking the dot product, so unnormalized
			// input still gives the true angle; Unity takes the dot of the rotations as given.
			float d = System.Math.Min( System.Math.Abs( Dot( Normalized( a ), Normalized( b ) ) ), 1f );
			return d > 0.999999f ? 0f : (float)( System.Math.Acos( d ) * 2.0 ) * Mathf.Rad2Deg;
		}

		public static Quaternion FromToRotation( Vector3 fromDirection, Vector3 toDirection )
		{
			Vector3 f = fromDirection.normalized;
			Vector3 t = toDirection.normalized;
			if( f == Vector3.zero || t == Vector3.zero )
			{
				return identity;
			}
			float d = Vector3.Dot( f, t );
			if( d < -0.999999f )
			{
				// Opposite directions: half a turn about any axis at right angles to f.
				Vector3 axis = Vector3.Cross( Vector3.right, f );
				if( axis.magnitude < 1e-3f )
				{
					axis = Vector3.Cross( Vector3.up, f );
				}
				return AngleAxis( 180f, axis );
			}
			Vector3 c = Vector3.Cross( f, t );
			return Normalized( new Quaternion( c.x, c.y, c.z, 1f + d ) );
		}

		// Forward along forward, up as near to Vector3.up as it allows.
		public static Quaternion LookRotation( Vector3 forward )
		{
			Vector3 fz = forward.normalized;
			// A zero forward gives identity silently here; Unity also returns identity but logs
			// "Look rotation viewing vector is zero".
			if( fz == Vector3.zero )
			{
				return identity;
			}
			Vector3 rx = Vector3.Cross( Vector3.up, fz ).normalized;
			if( rx == Vector3.zero )
			{
				// Looking straight along the up vector: turn forward onto it directly.
				return FromToRotation( Vector3.forward, fz );
			}
			Vector3 uy = Vector3.Cross( fz, rx );
			return FromBasis( rx, uy, fz );
		}

		// Rotation whose matrix has the columns r, u, f.
		static Quaternion FromBasis( Vector3 r, Vector3 u, Vector3 f )
		{
			float m00 = r.x, m01 = u.x, m02 = f.x;
			float m10 = r.y, m11 = u.y, m12 = f.y;
			float m20 = r.z, m21 = u.z, m22 = f.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if( trace > 0f )
			{
				float s = (float)System.Math.Sqrt( trace + 1f ) * 2f;
				q = new Quaternion( ( m21 - m12 ) / s, ( m02 - m20 ) / s, ( m10 - m01 ) / s, 0.25f * s );
			}
			else if( m00 > m11 && m00 > m22 )
			{
				float s = (float)System.Math.Sqrt( 1f + m00 - m11 - m22 ) * 2f;
				q = new Quaternion( 0.25f * s, ( m01 + m10 ) / s, ( m02 + m20 ) / s, ( m21 - m12 ) / s );
			}
			else if( m11 > m22 )
			{
				float s = (float)System.Math.Sqrt( 1f + m11 - m00 - m22 ) * 2f;
				q = new Quaternion( ( m01 + m10 ) / s, 0.25f * s, ( m12 + m21 ) / s, ( m02 - m20 ) / s );
			}
			else
			{
				float s = (float)System.Math.Sqrt( 1f + m22 - m00 - m11 ) * 2f;
				q = new Quaternion( ( m02 + m20 ) / s, ( m12 + m21 ) / s, 0.25f * s, ( m10 - m01 ) / s );
			}
			return Normalized( q );
		}

		public static Quaternion RotateTowards( Quaternion from, Quaternion to, float maxDegreesDelta )
		{
			float angle = Angle( from, to );
			if( angle == 0f )
			{
				return to;
			}
			return SlerpUnclamped( from, to, System.Math.Min( 1f, maxDegreesDelta / angle ) );
		}

		// t is clamped to 0..1.
		public static Quaternion Slerp( Quaternion a, Quaternion b, float t )
		{
			return SlerpUnclamped( a, b, Mathf.Clamp01( t ) );
		}

		static Quaternion SlerpUnclamped( Quaternion a, Quaternion b, float t )
		{
			a = Normalized( a );
			b = Normalized( b );
			float d = Dot( a, b );
			if( d < 0f )
			{
				// The shorter way round.
				b = new Quaternion( -b.x, -b.y, -b.z, -b.w );
				d = -d;
			}
			float wa, wb;
			if( d > 0.9995f )
			{
				wa = 1f - t;
				wb = t;
			}
			else
			{
				double theta = System.Math.Acos( d );
				double sin = System.Math.Sin( theta );
				wa = (float)( System.Math.Sin( ( 1.0 - t ) * theta ) / sin );
				wb = (float)( System.Math.Sin( t * theta ) / sin );
			}
			return Normalized( new Quaternion( a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb ) );
		}

		public static Quaternion operator *( Quaternion lhs, Quaternion rhs )
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z );
		}

		public static Vector3 operator *( Quaternion rotation, Vector3 point )
		{
			Vector3 u = new Vector3( rotation.x, rotation.y, rotation.z );
			Vector3 t = 2f * Vector3.Cross( u, point );
			return point + rotation.w * t + Vector3.Cross( u, t );
		}

		public override string ToString()
		{
			return string.Format( System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w );
		}
	}
}
