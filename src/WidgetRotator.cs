/*
 * Spins the object about its local z axis by DeltaRotate_ degrees per second, using
 * RealTime.deltaTime instead of Time.deltaTime when IgnorePause_ is set.
 */
using UnityEngine;

public class WidgetRotator : MonoBehaviour
{
	public float DeltaRotate_ = 1.0f;
	public bool IgnorePause_ = false;

	private void Update()
	{
		Vector3 rot = transform.localEulerAngles;
		
		float deltaTime = 0;
		
		if(IgnorePause_)
		{
			deltaTime = RealTime.deltaTime;
		}
		else
		{
			deltaTime = Time.deltaTime;
		}
		
		rot.z += DeltaRotate_ * deltaTime;
		transform.localEulerAngles = rot;
	}
}
