using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Timed state machine driven by its master, which calls Update from its own Update or
/// FixedUpdate. State 0 is Inactive; Initiate starts at state 1, and each state lasts its entry in
/// the duration array, or until AdvancedState_ is set when the entry is -1. The master is called
/// back by method name, at once, so a callback can set AdvancedState_ or ActionState_ and have the
/// same update honour it.
/// </summary>
public class EnemyAction
{
	protected const int InactiveState_ = 0;
	protected const int FirstState_ = 1;

	// Master methods by class and name, shared by every action.
	protected static Dictionary<System.Type, Dictionary<string, MethodInfo>> masterMethods_ = new Dictionary<System.Type, Dictionary<string, MethodInfo>>();

	protected MonoBehaviour master_;
	protected int stateCount_;
	/// <summary>
	/// The array given to Setup, not a copy: masters write single entries through
	/// ActionStateDuration_, and a static array is shared by every master of that class.
	/// </summary>
	protected float[] stateDuration_;
	protected bool useFixedDeltaTime_;

	protected System.Action masterOnFinished_;
	protected System.Action masterOnUpdateState_;
	protected System.Action masterOnAdvanceState_;
	protected System.Action masterOnCancel_;

	protected bool active_;
	protected int actionState_ = InactiveState_;
	protected float actionTimer_;
	protected float actionT_;
	protected bool advancedState_;
	protected int timesToLoopAction_ = 1;
	protected int loopCounter_;

	#region Properties.
	public bool Active_ { get { return active_; } }

	/// <summary>
	/// Setting it jumps to that state; an OnAdvanceState callback rewinds a finished pass this way.
	/// </summary>
	public int ActionState_
	{
		get { return actionState_; }
		set { actionState_ = value; }
	}

	/// <summary>
	/// 0 to 1 through the current state's duration; 0 in a state that waits for AdvancedState_.
	/// </summary>
	public float ActionT_ { get { return actionT_; } }
	public float ActionTimer_ { get { return actionTimer_; } }
	public float[] ActionStateDuration_ { get { return stateDuration_; } }
	public bool AdvancedState_ { set { advancedState_ = value; } }

	/// <summary>
	/// Passes through states 1 up to the last before the action finishes.
	/// </summary>
	public int TimesToLoopAction_ { set { timesToLoopAction_ = value; } }

	public string MasterOnFinishedMethod_ { set { masterOnFinished_ = FindMasterMethod( value ); } }
	public string MasterOnUpdateStateMethod_ { set { masterOnUpdateState_ = FindMasterMethod( value ); } }
	public string MasterOnAdvanceStateMethod_ { set { masterOnAdvanceState_ = FindMasterMethod( value ); } }
	public string MasterOnCancelMethod_ { set { masterOnCancel_ = FindMasterMethod( value ); } }
	#endregion Properties.

	#region Setup.
	public void Setup( MonoBehaviour master, int stateCount, float[] stateDuration, bool useFixedDeltaTime )
	{
		master_ = master;
		stateCount_ = stateCount;
		stateDuration_ = stateDuration;
		useFixedDeltaTime_ = useFixedDeltaTime;
	}

	/// <summary>
	/// Binds a parameterless method of the master, public or not, declared on its class or a base.
	/// </summary>
	protected System.Action FindMasterMethod( string methodName )
	{
		if( null == master_ || string.IsNullOrEmpty( methodName ) )
		{
			return null;
		}

		System.Type masterType = master_.GetType();
		Dictionary<string, MethodInfo> methods;
		if( !masterMethods_.TryGetValue( masterType, out methods ) )
		{
			methods = new Dictionary<string, MethodInfo>();
			masterMethods_[ masterType ] = methods;
		}

		MethodInfo method;
		if( !methods.TryGetValue( methodName, out method ) )
		{
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for( System.Type t = masterType; null != t && null == method; t = t.BaseType )
			{
				method = t.GetMethod( methodName, flags, null, System.Type.EmptyTypes, null );
			}
			methods[ methodName ] = method;
		}

		if( null == method )
		{
			Debug.LogError( "EnemyAction: " + masterType.Name + " has no method " + methodName );
			return null;
		}

		// A delegate rather than MethodInfo.Invoke, so an exception in the callback is not wrapped.
		return (System.Action) System.Delegate.CreateDelegate( typeof( System.Action ), master_, method );
	}
	#endregion Setup.

	#region Control.
	/// <summary>
	/// Starts, or restarts, at state 1. No OnAdvanceState is called for state 1.
	/// </summary>
	public void Initiate()
	{
		actionState_ = FirstState_;
		actionTimer_ = 0.0f;
		actionT_ = 0.0f;
		advancedState_ = false;
		loopCounter_ = 0;
		active_ = true;
	}

	/// <summary>
	/// Stops at once without OnFinished; callers run their own follow-up.
	/// </summary>
	public void Cancel()
	{
		bool wasActive = active_;

		active_ = false;
		actionState_ = InactiveState_;
		actionTimer_ = 0.0f;
		actionT_ = 0.0f;
		advancedState_ = false;

		if( wasActive && null != masterOnCancel_ )
		{
			masterOnCancel_();
		}
	}

	public void Update()
	{
		if( !active_ )
		{
			return;
		}

		actionTimer_ += ( useFixedDeltaTime_ ? Time.fixedDeltaTime : Time.deltaTime );

		float duration = stateDuration_[ actionState_ ];
		if( duration > 0.0f )
		{
			actionT_ = Mathf.Clamp01( actionTimer_ / duration );
		}
		else
		{
			// -1 waits for AdvancedState_ with t held at 0; a zero duration is over at once.
			actionT_ = ( duration < 0.0f ) ? 0.0f : 1.0f;
		}

		if( null != masterOnUpdateState_ )
		{
			masterOnUpdateState_();
		}

		// The callback may have cancelled, restarted or advanced the action.
		if( !active_ )
		{
			return;
		}

		duration = stateDuration_[ actionState_ ];
		bool elapsed = ( duration >= 0.0f && actionTimer_ >= duration );
		if( elapsed || advancedState_ )
		{
			AdvanceState();
		}
	}

	protected void AdvanceState()
	{
		actionState_++;
		actionTimer_ = 0.0f;
		actionT_ = 0.0f;
		advancedState_ = false;

		// Also called on reaching stateCount_, where the master may rewind ActionState_ to loop.
		if( null != masterOnAdvanceState_ )
		{
			masterOnAdvanceState_();
		}

		if( !active_ || actionState_ < stateCount_ )
		{
			return;
		}

		loopCounter_++;
		if( loopCounter_ < timesToLoopAction_ )
		{
			actionState_ = FirstState_;
		}
		else
		{
			// Inactive before the callback, so OnFinished can initiate this action again.
			active_ = false;
			actionState_ = InactiveState_;
			if( null != masterOnFinished_ )
			{
				masterOnFinished_();
			}
		}
	}
	#endregion Control.
}
