// Replacement for NGUI TweenAlpha: tweens the alpha of the UIWidget or UIPanel on its object.
using UnityEngine;

public class TweenAlpha : UITweener
{
	float mFrom = 1f;
	float mTo = 1f;

	protected override void OnUpdate( float factor )
	{
		SetAlpha( mFrom * ( 1f - factor ) + mTo * factor );
	}

	// Tweens go's alpha from its current value to alpha over duration seconds.
	public static TweenAlpha Begin( GameObject go, float duration, float alpha )
	{
		TweenAlpha comp = Begin<TweenAlpha>( go, duration );
		comp.mFrom = comp.GetAlpha();
		comp.mTo = alpha;
		return comp;
	}

	float GetAlpha()
	{
		UIWidget widget = GetComponent<UIWidget>();
		if( widget != null ) return widget.alpha;
		UIPanel panel = GetComponent<UIPanel>();
		return panel != null ? panel.alpha : 1f;
	}

	void SetAlpha( float alpha )
	{
		UIWidget widget = GetComponent<UIWidget>();
		if( widget != null )
		{
			widget.alpha = alpha;
			return;
		}
		UIPanel panel = GetComponent<UIPanel>();
		if( panel != null ) panel.alpha = alpha;
	}
}
