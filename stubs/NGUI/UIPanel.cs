// Replacement for NGUI UIPanel: the container of widgets with an overall alpha (0..1). Nothing is drawn or laid out.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	float mAlpha = 1f;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp( value, 0f, 1f ); }
	}

	// Anchors are not computed here (no screen layout), so there is nothing to reset.
	public void ResetAnchors()
	{
	}
}
