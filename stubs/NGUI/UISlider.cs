// Replacement for NGUI UISlider: a progress bar / gauge whose value (0..1) is kept.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp( value, 0f, 1f ); }
	}
}
