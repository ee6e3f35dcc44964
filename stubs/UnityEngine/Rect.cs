// Stand-in for the Unity engine: Rect (a rectangle by position and size).
namespace UnityEngine
{
	/// <summary>
	/// Unity's Rect also has position, size, min and max, center and Contains; this stub has only
	/// the four fields.
	/// </summary>
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect( float x, float y, float width, float height )
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public static bool operator ==( Rect lhs, Rect rhs )
		{
			return lhs.x == rhs.x && lhs.y == rhs.y && lhs.width == rhs.width && lhs.height == rhs.height;
		}

		public static bool operator !=( Rect lhs, Rect rhs )
		{
			return !( lhs == rhs );
		}

		public override bool Equals( object other )
		{
			return other is Rect r && this == r;
		}

		public override int GetHashCode()
		{
			return System.HashCode.Combine( x, y, width, height );
		}

		public override string ToString()
		{
			return string.Format( System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height );
		}
	}
}
