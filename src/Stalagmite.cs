/*
 * One pooled stalagmite. BeginRise places it at the target just below ground, flattens it,
 * activates it and starts an EnemyAction. That action steps through a delay, a debris effect, a
 * short rise, a wait, a tall rise, a wait and a shrink, and then the stalagmite deactivates
 * itself. The update handler scales its height during the three moving phases, and TriggerEnter
 * stuns the claw during the tall phases. InUse_ follows whether the action is running, which the
 * boss uses to find free pool entries.
 */
using UnityEngine;

public class Stalagmite : MonoBehaviour
{
	protected enum StalagmiteRiseState
	{
		Inactive = 0,
		StartDelay,
		ShowEffect,
		RiseToShow,
		RiseWait,
		RiseToTop,
		TopWait,
		Shrink,
		StalagmiteRiseStates,
		Undefined,
	}

	public const string Name_ = "Stalagmite";
	protected const float PosY_ = -1.0f;
	protected const float StartDelayYScale_ = 0.01f;
	protected const float RiseToShowYScale_ = 1.0f;
	protected const float RiseToTopYScale_ = 6.0f;
	/// <summary>
	/// Seconds per StalagmiteRiseState; the StartDelay entry is replaced on every rise, after which
	/// a full rise lasts 3.5 s, with a damaging window (RiseToTop plus TopWait) of 1.25 s.
	/// </summary>
	protected float[] StalagmiteRiseStateDuration_ = new float[] {
		0.0f,
		0.0f,
		0.5f,
		0.5f,
		1.0f,
		0.25f,
		1.0f,
		0.25f,
	};
	protected EnemyAction riseAction_;
	protected int damage_;
	protected int stackId_;
	protected bool collidedWithClaw_;
	
	public bool InUse_
	{
		get
		{
			// Reported busy before Awake has created the action, so the pool never hands out one
			// that has no action yet.
			if (null == riseAction_)
			{
				return true;
			}
			
			return riseAction_.Active_;
		}
	}

	protected bool AllowedToDamage_
	{
		get
		{
			if (null == riseAction_)
			{
				return false;
			}

			StalagmiteRiseState state = (StalagmiteRiseState)riseAction_.ActionState_;
			return ((StalagmiteRiseState.RiseToTop == state) || (StalagmiteRiseState.TopWait == state));
		}
	}

	void Awake()
	{
		gameObject.name = Name_;

		riseAction_ = new EnemyAction();
		riseAction_.Setup(this, (int)StalagmiteRiseState.StalagmiteRiseStates, StalagmiteRiseStateDuration_, false);

		riseAction_.MasterOnFinishedMethod_ = "StalagmiteRiseOnFinished";
		riseAction_.MasterOnUpdateStateMethod_ = "StalagmiteRiseOnUpdateState";
		riseAction_.MasterOnAdvanceStateMethod_ = "StalagmiteRiseOnAdvanceState";

		// Starts inactive, so Update does not run until BeginRise activates it.
		gameObject.SetActive(false);
	}

	void Update()
	{
		riseAction_.Update();
	}

	public void TriggerEnter(Collider other)
	{
		string otherLayerName = LayerMask.LayerToName(other.gameObject.layer);

		// A stalagmite stuns the claw at most once per rise, and only in its raised phases.
		if (!collidedWithClaw_ && AllowedToDamage_)
		{
			if (Defines.LayerIsAClawLayer(otherLayerName))
			{
				Vector3 clawKnockbackDirection = Vector3.up;
				// Damage and the stack id come from BeginRise, and the knockback is straight up.
				ClawGameMain.Instance_.ClawController_.ReceiveMildStun(clawKnockbackDirection, damage_, stackId_);
				collidedWithClaw_ = true;
			}
		}
	}

	public void TriggerStay(Collider other)
	{
	}

	public void BeginRise(Vector3 target, float startDelay, int damage, int stackId)
	{
		target.y = PosY_;
		transform.position = target;
		damage_ = damage;
		stackId_ = stackId;
		
		// Cleared on each reuse from the pool; TriggerEnter sets it after the first stun.
		collidedWithClaw_ = false;
		
		// Scale and position are set before activation, so the stalagmite appears at 0.01 of its
		// normal height.
		Utility.SetScaleY(transform, StartDelayYScale_);
		gameObject.SetActive(true);
		
		riseAction_.ActionStateDuration_[(int)StalagmiteRiseState.StartDelay] = startDelay;
		
		riseAction_.Initiate();
	}

	public void StalagmiteRiseOnFinished()
	{
		gameObject.SetActive(false);
	}

	public void StalagmiteRiseOnUpdateState()
	{
		switch ((StalagmiteRiseState)riseAction_.ActionState_)
		{
		// Height grows from 0.01 to 1 in RiseToShow and from 1 to 6 in RiseToTop, and Shrink takes
		// it from 6 back to 0.01 on an ease-out curve.
		case StalagmiteRiseState.RiseToShow:
		{
			float t = riseAction_.ActionT_;
			t = TweenExt.EaseInCubic(t, 0.0f, 1.0f, 1.0f);
			float scaleY = Mathf.Lerp(StartDelayYScale_, RiseToShowYScale_, t);
			Utility.SetScaleY(transform, scaleY);
		}
		break;
		case StalagmiteRiseState.RiseToTop:
		{
			float t = riseAction_.ActionT_;
			t = TweenExt.EaseInCubic(t, 0.0f, 1.0f, 1.0f);
			float scaleY = Mathf.Lerp(RiseToShowYScale_, RiseToTopYScale_, t);
			Utility.SetScaleY(transform, scaleY);
		}
		break;
		case StalagmiteRiseState.Shrink:
		{
			float t = riseAction_.ActionT_;
			t = TweenExt.EaseOutCubic(t, 0.0f, 1.0f, 1.0f);
			float scaleY = Mathf.Lerp(RiseToTopYScale_, StartDelayYScale_, t);
			Utility.SetScaleY(transform, scaleY);
		}
		break;
		}
	}

	public void StalagmiteRiseOnAdvanceState()
	{
		switch ((StalagmiteRiseState)riseAction_.ActionState_)
		{
		case StalagmiteRiseState.ShowEffect:
		{
			// Entering ShowEffect spawns debris at the stalagmite's position if the effect pool
			// has one free.
			PooledEffect pooledEffect = ClawGameMain.Instance_.EffectManager_.CheckOutEffect(EffectManager.EffectType.Debris);
			if (null != pooledEffect)
			{
				pooledEffect.transform.position = this.transform.position;
			}
		}
		break;
		case StalagmiteRiseState.RiseToShow:
			break;
		}
	}
}
