using UnityEngine;

/// <summary>
/// Attaching this script to a camera makes it possible for the camera's view to be restricted to the specified UI panel rectangle.
/// Example: HUD camera with orthographicSize of 1 will have its viewport shown across the screen edges. If this script was attached,
/// it would be possible to resize the viewport based on the panel referenced by the script.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	/// <summary>
	/// Uses the main camera when no source camera is set; the panel corners are projected through
	/// it.
	/// </summary>
	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Viewport rect is normalised 0..1 with origin at bottom left, so y comes from the
			// bottom-right corner and height is tl.y minus br.y.
			Rect rect = new Rect(tl.x / Screen.width,
				br.y / Screen.height, (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

			// Scales the ortho size with the panel height so content keeps its size; a panel half
			// the screen high gives fullSize * 0.5.
			float size = fullSize * rect.height;

			// Assigns only on change to avoid redundant camera updates every frame.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
