// Stand-in for the Unity engine: Vector2 (2D vector math, computed for real).
namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2( float x, float y )
		{
			this.x = x;
			this.y = y;
		}

		public static float Distance( Vector2 a, Vector2 b )
		{
			float dx = a.x - b.x;
			float dy = a.y - b.y;
			return (float)System.Math.Sqrt( dx * dx + dy * dy );
		}

		public override string ToString()
		{
			return string.Format( System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y );
		}
	}
}
