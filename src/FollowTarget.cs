/*
 * Snaps this transform onto FollowTarget_ every LateUpdate, copying world position always and
 * rotation only when CopyRot_ is set.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour {

	public Transform FollowTarget_;
	public bool CopyRot_; 

	void Awake () {
	
	}
	
	// LateUpdate to prioritize

	void LateUpdate()
	{
		transform.position = FollowTarget_.position;
		
		if(CopyRot_)
		{
			transform.rotation = FollowTarget_.rotation;
		}
	}

	
}
