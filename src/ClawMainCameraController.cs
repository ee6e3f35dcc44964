using UnityEngine;

/// <summary>
/// Camera rig on System/MainCamera. The rig holds the tilt and drifts a little after the zoom
/// target (the claw); the child "Actual Camera" holds the Camera and takes the shake as a local
/// offset, so the rig's tilt is never disturbed.
/// </summary>
public class ClawMainCameraController : MonoBehaviour
{
	protected const string ActualCameraName_ = "Actual Camera";
	/// <summary>
	/// Fraction of the target's horizontal position the rig follows, and how fast it gets there.
	/// </summary>
	protected const float ZoomFollowRatio_ = 0.15f;
	protected const float ZoomFollowSpeed_ = 3.0f;
	protected const float MinShakeDuration_ = 0.01f;

	protected Transform actualCamera_;
	protected Vector3 actualCameraInitialLocalPos_ = Vector3.zero;
	protected Vector3 initialPos_ = Vector3.zero;
	protected Transform zoomTarget_;

	// Shake.
	protected bool shaking_;
	protected float shakeTimer_;
	protected float shakeDuration_;
	protected float shakeMaxOffset_;
	protected int shakeIterations_;
	protected int shakeIteration_;
	protected Vector3 shakeOffset_ = Vector3.zero;
	protected Vector3 shakeFromOffset_ = Vector3.zero;
	protected Vector3 shakeToOffset_ = Vector3.zero;

	public Transform ZoomTarget_ { set { zoomTarget_ = value; } }

	void Awake()
	{
		actualCamera_ = transform.Find( ActualCameraName_ );
		if( null != actualCamera_ )
		{
			actualCameraInitialLocalPos_ = actualCamera_.localPosition;
		}
		initialPos_ = transform.position;
	}

	void LateUpdate()
	{
		UpdateShake();
		UpdateZoom();
	}

	#region Shake.

	/// <summary>
	/// Jolts the camera to iterations random offsets in turn, each smaller than the last, over
	/// duration seconds, and settles back. A shake already running continues from where it is.
	/// </summary>
	public void ShakeInitiate( float duration, float maxOffset, int iterations )
	{
		shaking_ = true;
		shakeTimer_ = 0f;
		shakeDuration_ = ( duration > MinShakeDuration_ ) ? duration : MinShakeDuration_;
		shakeMaxOffset_ = maxOffset;
		shakeIterations_ = ( iterations > 1 ) ? iterations : 1;
		shakeIteration_ = 0;
		shakeFromOffset_ = shakeOffset_;
		shakeToOffset_ = FindShakeOffset( 0 );
	}

	/// <summary>
	/// The last iteration returns to no offset.
	/// </summary>
	protected Vector3 FindShakeOffset( int iteration )
	{
		if( iteration >= shakeIterations_ - 1 )
		{
			return Vector3.zero;
		}

		float magnitude = shakeMaxOffset_ * ( 1f - ( (float) iteration / (float) shakeIterations_ ) );
		Vector3 dir = new Vector3( Random.Range( -1f, 1f ), Random.Range( -1f, 1f ), 0f );
		if( dir.magnitude < 0.01f )
		{
			dir = Vector3.right;
		}
		return magnitude * dir.normalized;
	}

	protected void UpdateShake()
	{
		if( !shaking_ )
		{
			return;
		}

		shakeTimer_ += Time.deltaTime;
		float iterationDuration = shakeDuration_ / shakeIterations_;
		int iteration = (int) ( shakeTimer_ / iterationDuration );
		if( iteration > shakeIterations_ )
		{
			iteration = shakeIterations_;
		}

		// Each finished iteration starts the next from where it ended.
		while( shakeIteration_ < iteration )
		{
			shakeFromOffset_ = shakeToOffset_;
			shakeIteration_++;
			shakeToOffset_ = FindShakeOffset( shakeIteration_ );
		}

		if( shakeIteration_ >= shakeIterations_ )
		{
			shaking_ = false;
			shakeOffset_ = Vector3.zero;
		}
		else
		{
			float t = ( shakeTimer_ - shakeIteration_ * iterationDuration ) / iterationDuration;
			shakeOffset_ = Vector3.Lerp( shakeFromOffset_, shakeToOffset_, t.SmoothStep() );
		}

		if( null != actualCamera_ )
		{
			actualCamera_.localPosition = actualCameraInitialLocalPos_ + shakeOffset_;
		}
	}
	#endregion Shake.

	#region Zoom.

	protected void UpdateZoom()
	{
		if( null == zoomTarget_ )
		{
			return;
		}

		Vector3 targetPos = zoomTarget_.position;
		Vector3 desiredPos = initialPos_ + ZoomFollowRatio_ * new Vector3( targetPos.x, 0f, targetPos.z );
		float t = Mathf.Clamp01( ZoomFollowSpeed_ * Time.deltaTime );
		transform.position = Vector3.Lerp( transform.position, desiredPos, t );
	}
	#endregion Zoom.

	/// <summary>
	/// Between stages: no shake, rig and camera back where the prefab put them.
	/// </summary>
	public void Reinit()
	{
		shaking_ = false;
		shakeOffset_ = Vector3.zero;
		if( null != actualCamera_ )
		{
			actualCamera_.localPosition = actualCameraInitialLocalPos_;
		}
		transform.position = initialPos_;
	}
}
