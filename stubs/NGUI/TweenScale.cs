// Replacement for NGUI TweenScale: tweens the local scale of its object's transform.
using UnityEngine;

public class TweenScale : UITweener
{
	Vector3 mFrom = Vector3.one;
	Vector3 mTo = Vector3.one;

	protected override void OnUpdate( float factor )
	{
		transform.localScale = mFrom + ( mTo - mFrom ) * factor;
	}

	// Tweens go's local scale from its current value to scale over duration seconds.
	public static TweenScale Begin( GameObject go, float duration, Vector3 scale )
	{
		TweenScale comp = Begin<TweenScale>( go, duration );
		comp.mFrom = go.transform.localScale;
		comp.mTo = scale;
		return comp;
	}
}
