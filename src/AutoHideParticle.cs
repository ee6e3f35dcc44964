using UnityEngine;

public class AutoHideParticle : MonoBehaviour
{	
	public MonoBehaviour onCompletionCallbackScript_ = null;
	public string onCompletionCallbackMethod_ = string.Empty;
	public float onCompletionCallbackDelay_ = 0.0f;
	
	void LateUpdate()
	{
		// Exact float equality, so the object is hidden only on a frame where time lands exactly
		// on duration.
		if ( particleSystem.time == particleSystem.duration )
		{
			// Hidden before the callback and the parent check, so the parent's OnHideChild sees
			// this child as inactive.
			gameObject.SetActive(false);
			
			if ( null != onCompletionCallbackScript_ )
			{
				// Invoke looks up the method by name with a delay; a wrong name does not fail when
				// it is set.
				onCompletionCallbackScript_.Invoke( onCompletionCallbackMethod_, onCompletionCallbackDelay_ );
			}
			
			// Handle the scenario in which this particle system is a child of an AutoHideParticleParent.
			Transform parent = transform.parent;
			if ( null != parent )
			{
				// First check if the game object this is parented to has an AutoHideParticleParent component.
				AutoHideParticleParent ahpp = parent.gameObject.GetComponent<AutoHideParticleParent>();
				if ( null != ahpp )
				{
					ahpp.OnHideChild();
				}
				// If it doesn't check this game object for an AutoHideParticleParent component.
				else
				{
					// Fallback for when this component sits on the same object as the parent
					// component.
					ahpp = transform.GetComponent<AutoHideParticleParent>();
					if ( null != ahpp )
					{
						ahpp.OnHideChild();
					}
				}			
			}			
		}		
	}
	
	public void SetOnCompletionCallback( MonoBehaviour onCompletionCallbackScript, string onCompletionCallbackMethod, float onCompletionCallbackDelay = 0.0f )
	{
		onCompletionCallbackScript_ = onCompletionCallbackScript;
		onCompletionCallbackMethod_ = onCompletionCallbackMethod;
		onCompletionCallbackDelay_ =  onCompletionCallbackDelay;
	}
	
	public void ClearOnCompletionCallback()
	{
		SetOnCompletionCallback( null, string.Empty, 0.0f );
	}
}
