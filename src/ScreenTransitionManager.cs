using UnityEngine;
using System.Reflection;

/// <summary>
/// Full-screen cover transition: the jaws close, the midway callback swaps what is behind them,
/// the jaws open, then the completion callback runs. It runs on real time, because stage ends
/// pause the game with timeScale 0 just before starting one. Callbacks are called by method name,
/// protected ones included.
/// </summary>
public class ScreenTransitionManager : MonoBehaviour
{
	/// <summary>
	/// Indexed by ClawMenuController.SwitchingFaceState. The callback delays are added to ClosedWaiting and
	/// PostSwitchWaiting.
	/// </summary>
	protected static readonly float[] SwitchingFaceStateDuration_ = new float[] { 0.1f, 0.25f, 0.1f, 0.25f, 0.1f };

	protected static ScreenTransitionManager instance_ = null;
	public static ScreenTransitionManager Instance_ { get { return instance_; } }

	protected ClawMenuController.SwitchingFaceState switchingFaceState_ = ClawMenuController.SwitchingFaceState.Undefined;
	protected float switchingFaceTimer_;
	/// <summary>
	/// 0 open, 1 fully covered.
	/// </summary>
	protected float jawsClosedT_;

	protected MonoBehaviour onCoveredCallbackScript_;
	protected string onCoveredCallbackMethod_ = string.Empty;
	protected float onCoveredCallbackDelay_;
	protected bool calledOnCovered_;

	protected MonoBehaviour onCompletionCallbackScript_;
	protected string onCompletionCallbackMethod_ = string.Empty;
	protected float onCompletionCallbackDelay_;

	void Awake()
	{
		// Keep the first registered instance.
		if( null == instance_ )
		{
			instance_ = this;
		}
	}

	/// <summary>
	/// Covers the screen and calls callbackScript's callbackMethod once covered, after
	/// callbackDelay. Clears the completion callback; ReplaceOnCompletionCallback sets it. A
	/// transition already running is replaced, closing from wherever its jaws are. The flag is
	/// false at every call site and changes nothing.
	/// </summary>
	public void InitiateTransition( MonoBehaviour callbackScript, string callbackMethod, bool flag, float callbackDelay )
	{
		onCoveredCallbackScript_ = callbackScript;
		onCoveredCallbackMethod_ = callbackMethod;
		onCoveredCallbackDelay_ = callbackDelay;
		calledOnCovered_ = false;

		onCompletionCallbackScript_ = null;
		onCompletionCallbackMethod_ = string.Empty;
		onCompletionCallbackDelay_ = 0.0f;

		SetSwitchingFaceState( ClawMenuController.SwitchingFaceState.PreSwitchWaiting );
	}

	/// <summary>
	/// Sets the callback run once the screen is uncovered again, after callbackDelay.
	/// </summary>
	public void ReplaceOnCompletionCallback( MonoBehaviour callbackScript, string callbackMethod, bool flag, float callbackDelay )
	{
		onCompletionCallbackScript_ = callbackScript;
		onCompletionCallbackMethod_ = callbackMethod;
		onCompletionCallbackDelay_ = callbackDelay;
	}

	void Update()
	{
		if( ClawMenuController.SwitchingFaceState.Undefined == switchingFaceState_ )
		{
			return;
		}

		float deltaTime = RealTime.deltaTime;
		switchingFaceTimer_ += deltaTime;
		float duration = SwitchingFaceStateDuration_[ (int) switchingFaceState_ ];

		switch( switchingFaceState_ )
		{
			case ClawMenuController.SwitchingFaceState.PreSwitchWaiting:
				if( switchingFaceTimer_ >= duration )
				{
					SetSwitchingFaceState( ClawMenuController.SwitchingFaceState.JawsClosing );
				}
				break;

			case ClawMenuController.SwitchingFaceState.JawsClosing:
				jawsClosedT_ = Mathf.Clamp01( jawsClosedT_ + deltaTime / duration );
				if( jawsClosedT_ >= 1.0f )
				{
					SetSwitchingFaceState( ClawMenuController.SwitchingFaceState.ClosedWaiting );
				}
				break;

			case ClawMenuController.SwitchingFaceState.ClosedWaiting:
				if( !calledOnCovered_ && switchingFaceTimer_ >= onCoveredCallbackDelay_ )
				{
					// Marked before the call; a callback that starts a new transition leaves this state.
					calledOnCovered_ = true;
					CallBack( onCoveredCallbackScript_, onCoveredCallbackMethod_ );
					if( ClawMenuController.SwitchingFaceState.ClosedWaiting != switchingFaceState_ )
					{
						break;
					}
				}
				if( calledOnCovered_ && switchingFaceTimer_ >= onCoveredCallbackDelay_ + duration )
				{
					SetSwitchingFaceState( ClawMenuController.SwitchingFaceState.JawsOpening );
				}
				break;

			case ClawMenuController.SwitchingFaceState.JawsOpening:
				jawsClosedT_ = Mathf.Clamp01( jawsClosedT_ - deltaTime / duration );
				if( jawsClosedT_ <= 0.0f )
				{
					SetSwitchingFaceState( ClawMenuController.SwitchingFaceState.PostSwitchWaiting );
				}
				break;

			case ClawMenuController.SwitchingFaceState.PostSwitchWaiting:
				if( switchingFaceTimer_ >= duration + onCompletionCallbackDelay_ )
				{
					MonoBehaviour script = onCompletionCallbackScript_;
					string method = onCompletionCallbackMethod_;
					onCompletionCallbackScript_ = null;
					onCompletionCallbackMethod_ = string.Empty;

					// Finished before the call, so the callback may start the next transition.
					SetSwitchingFaceState( ClawMenuController.SwitchingFaceState.Undefined );
					CallBack( script, method );
				}
				break;
		}
	}

	protected void SetSwitchingFaceState( ClawMenuController.SwitchingFaceState state )
	{
		switchingFaceState_ = state;
		switchingFaceTimer_ = 0.0f;
	}

	protected static void CallBack( MonoBehaviour script, string method )
	{
		if( null == script || string.IsNullOrEmpty( method ) )
		{
			return;
		}

		BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		MethodInfo methodInfo = null;
		for( System.Type t = script.GetType(); null != t && null == methodInfo; t = t.BaseType )
		{
			methodInfo = t.GetMethod( method, flags, null, System.Type.EmptyTypes, null );
		}

		if( null == methodInfo )
		{
			Debug.LogError( "ScreenTransitionManager: " + script.GetType().Name + " has no method " + method );
			return;
		}

		// A delegate rather than MethodInfo.Invoke, so an exception in the callback is not wrapped.
		System.Action callback = (System.Action) System.Delegate.CreateDelegate( typeof( System.Action ), script, methodInfo );
		callback();
	}
}
