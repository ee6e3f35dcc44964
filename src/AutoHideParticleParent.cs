/*
 * Groups child particle systems so they can be shown or hidden together, and runs a named callback
 * once every child has gone inactive. Children come from child_ or AttachChildren, Active_
 * switches the group, and an AutoHideParticle child calls OnHideChild after deactivating itself.
 * The callback goes through MonoBehaviour.Invoke, so it names a method on the given script and
 * waits the stored delay.
 */
using UnityEngine;

/// <summary>
/// Assos particle distribute in a bunch.
/// </summary>
public class AutoHideParticleParent : MonoBehaviour
{	
	public ParticleSystem[] child_;
	public MonoBehaviour onCompletionCallbackScript_ = null;
	public string onCompletionCallbackMethod_ = string.Empty;
	public float onCompletionCallbackDelay_ = 0.0f;

	/// <summary>
	/// The getter reads only this object's own active flag; the setter clears and stops each child,
	/// restarts it from time 0 when showing, then switches this object.
	/// </summary>
	public bool Active_
	{
		get
		{
			return gameObject.activeSelf;
		}
		set
		{
			foreach ( ParticleSystem ps in child_ )
			{
				ps.gameObject.SetActive(value);
				// NOTE: stop and play is only to hide/show in editor.
				ps.particleSystem.Clear(true);
				ps.particleSystem.Stop();
				if ( value )
				{
					ps.particleSystem.Play();
					ps.particleSystem.time = 0.0f;
				}
			}
			
			gameObject.SetActive( value );
		}
	}

	public void AttachChildren( ParticleSystem[] child )
	{
		child_ = child;
	}

	public void OnHideChild()
	{
		// The group counts as finished only when no child is active in the hierarchy; an empty
		// child_ array counts as finished at once.
		bool particleFinished = true;
		
		foreach ( ParticleSystem ps in child_ )
		{
			if ( ps.gameObject.activeInHierarchy )
			{
				particleFinished = false;
			}
		}
		
		if ( particleFinished )
		{
			gameObject.SetActive(false);
			
			if ( null != onCompletionCallbackScript_ )
			{
				onCompletionCallbackScript_.Invoke( onCompletionCallbackMethod_, onCompletionCallbackDelay_ );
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
