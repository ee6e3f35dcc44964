/*
 * Pulses x and y scale around the base scale in a loop: a timer wraps every _SoftDuration, the
 * first half eases an offset from -_ScaleFactor to +_ScaleFactor, and the second half eases it
 * back. The z scale is untouched.
 */
using UnityEngine;

public class SpriteSoftener : MonoBehaviour {

	public float _InitTimerVal = 0.25f;
	public float _SoftDuration = 1.0f;
	
	public float _ScaleFactor = 0.1f;

	private const float _SoftInProp  = 0.5f;
	private const float _SoftOutProp = 0.5f;

	private const float _SoftInPropCum  = 0.5f;
	private const float _SoftOutPropCum = 1.0f;
	

	protected float _softTimer;
	
	protected Vector3 _basePos = Vector3.zero;
	protected Vector3 _baseScale = Vector3.one;
	
	public bool IgnorePause_ = false;

	void Awake()
	{
		// The default of 0.25 in a 1-second cycle starts the pulse halfway through its first half.
		_softTimer = _InitTimerVal;
		_basePos = transform.localPosition;
		_baseScale = transform.localScale;
	}

	void Update()
	{
		float deltaTime = 0;
		
		if(IgnorePause_)
		{
			deltaTime = RealTime.deltaTime;
		}
		else
		{
			deltaTime = Time.deltaTime;
		}
		
		_softTimer += deltaTime;
		
		if( _softTimer > _SoftDuration )
		{
			_softTimer -= _SoftDuration;
		}
		
		float currentScale = 0f;
		float tweenPos = _softTimer / _SoftDuration;
		
		if( tweenPos < _SoftInPropCum )
		{
			// The factor 2 matches halves of 0.5; changing _SoftInPropCum alone would not rescale
			// them.
			tweenPos *= 2;
			tweenPos = TweenExt.EaseInOut(tweenPos, false);
			currentScale = TweenExt.OverrunLerp(-_ScaleFactor, _ScaleFactor, tweenPos);
		}
		else
		{
			tweenPos = (tweenPos - _SoftInPropCum) * 2;
			tweenPos = TweenExt.EaseInOut(tweenPos, false);
			currentScale = TweenExt.OverrunLerp(_ScaleFactor, -_ScaleFactor, tweenPos);
		}
		
		Vector3 updatedScale = _baseScale;
		updatedScale.x += currentScale;
		updatedScale.y += currentScale;		
		transform.localScale = updatedScale;
	}
}
