// Stand-in for the Unity engine: Camera (renders nothing; WorldToScreenPoint is computed for real
// from the camera's transform, its viewport rect on the Screen, and orthographicSize when
// orthographic or fieldOfView when not).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public Rect rect { get; set; } = new Rect( 0f, 0f, 1f, 1f );

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach( GameObject go in GameObject.FindGameObjectsWithTag( "MainCamera" ) )
				{
					Camera cam = go.GetComponent<Camera>();
					if( cam != null && cam.enabled )
					{
						return cam;
					}
				}
				return null;
			}
		}

		// Screen pixels from the bottom left; z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint( Vector3 position )
		{
			Vector3 p = Quaternion.Inverse( transform.rotation ) * ( position - transform.position );
			float pixelX = rect.x * Screen.width, pixelY = rect.y * Screen.height;
			float pixelWidth = rect.width * Screen.width, pixelHeight = rect.height * Screen.height;
			float halfHeight = orthographic ? orthographicSize : p.z * Mathf.Sin( fieldOfView * 0.5f * Mathf.Deg2Rad ) / Mathf.Cos( fieldOfView * 0.5f * Mathf.Deg2Rad );
			float halfWidth = halfHeight * pixelWidth / pixelHeight;
			float nx = halfWidth != 0f ? p.x / halfWidth : 0f;
			float ny = halfHeight != 0f ? p.y / halfHeight : 0f;
			return new Vector3( pixelX + ( nx + 1f ) * 0.5f * pixelWidth, pixelY + ( ny + 1f ) * 0.5f * pixelHeight, p.z );
		}
	}
}
