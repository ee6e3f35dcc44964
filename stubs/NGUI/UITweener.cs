// Replacement for NGUI UITweener: the base of the tweens. Each Update it advances its factor by the frame time over duration (unscaled RealTime when ignoreTimeScale, else scaled Time), applies the eased value, and at the end disables itself, executes onFinished and sends callWhenFinished to eventReceiver.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	public Method method = Method.Linear;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;

	public float tweenFactor
	{
		get { return mFactor; }
	}

	void Update()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		mFactor = duration > 0f ? Mathf.Clamp( mFactor + delta / duration, 0f, 1f ) : 1f;
		OnUpdate( Ease( mFactor ) );
		if( mFactor < 1f ) return;

		// Disabled before the callbacks, so a callback may Begin this tween again.
		enabled = false;
		EventDelegate.Execute( onFinished );
		if( eventReceiver != null && !string.IsNullOrEmpty( callWhenFinished ) )
		{
			eventReceiver.SendMessage( callWhenFinished, this, SendMessageOptions.DontRequireReceiver );
		}
	}

	float Ease( float f )
	{
		switch( method )
		{
		case Method.EaseIn:
			return 1f - Mathf.Sin( 0.5f * Mathf.PI * ( 1f - f ) );
		case Method.EaseOut:
			return Mathf.Sin( 0.5f * Mathf.PI * f );
		case Method.EaseInOut:
			return f - Mathf.Sin( 2f * Mathf.PI * f ) / ( 2f * Mathf.PI );
		default:
			return f;
		}
	}

	// Applies the tweened value for an eased factor (0 = start, 1 = end).
	protected abstract void OnUpdate( float factor );

	// Gets or adds the T on go and restarts it from the beginning for duration seconds, with no
	// finish callbacks (callers set eventReceiver/callWhenFinished after Begin).
	protected static T Begin<T>( GameObject go, float duration ) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if( comp == null ) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished.Clear();
		comp.enabled = true;
		return comp;
	}
}
