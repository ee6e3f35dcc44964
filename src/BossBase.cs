/*
 * Runs a shared, timed attack cycle for bosses. Setup finds the animator, the background
 * renderers, an optional walking cauldron and the charge particles. After that, Update steps
 * bossState_ through Normal, Warning, Attacking and Unwarning, using one duration per state.
 * Subclasses hook in through the abstract Override methods, which fire when a state is entered and
 * once per frame, and they can hold the cycle by overriding CanInitiateAttack_ or
 * BlockAttackProgression_. The background is tinted toward red during Warning and back during
 * Unwarning, and completedSetup_ keeps Update idle until Setup has run.
 */
using UnityEngine;

public abstract class BossBase : MonoBehaviour
{
	protected const int BossIntensities_ = 4;
	/// <summary>
	/// Values index the subclasses' four-entry per-intensity tables, and None makes Update skip the
	/// whole cycle.
	/// </summary>
	public enum BossIntensity
	{
		None = 0,
		Low = 1,
		Moderate = 2,
		High = 3,
	};

	/// <summary>
	/// Values double as indices into BossStateDuration_, and Update advances by adding one, so
	/// their order matters; reaching BossStates ends a cycle and is turned back into Normal in the
	/// same frame.
	/// </summary>
	public enum BossState
	{
		Normal = 0,
		Warning,
		Attacking,
		Unwarning,
		BossStates,
		Undefined,
	};

	protected enum AnimationType
	{
		Idle = 0,
		Warning,
		Attacking,
		AnimationTypes,
		Undefined,
	}

	protected static readonly Color NormalBackgroundColor_ = Color.white;
	protected static readonly Color DangerBackgroundColor_ = new Color(1.0f, 0.0f, 0.0f);
	/// <summary>
	/// Update returns before any timing while this stays false, so no attack cycle runs unless it
	/// is switched on.
	/// </summary>
	public bool DEBUG_ALLOW_ATTACK_ = false;
	/// <summary>
	/// Seconds per state, indexed by BossState: entry 0 is the Normal wait and is replaced with a
	/// random value by ResetAttack, then Warning 5 s, Attacking 1 s and Unwarning 1 s.
	/// </summary>
	public float[] BossStateDuration_ = new float[] { 0.0f, 5.0f, 1.0f, 1.0f };
	public BossIntensity BossIntensity_ = BossIntensity.Low;
	public float MinWaitUntilNextAttack_ = 5.0f;
	public float MaxWaitUntilNextAttack_ = 10.0f;
	public ParticleSystem[] ChargeFXRoot_;
	protected bool completedSetup_ = false;
	protected Animator animator_;
	public BossState bossState_ = BossState.Normal;
	protected float bossStateTimer_ = 0.0f;
	protected MeshRenderer[] backgroundImages_;
	protected AutoHideParticleParent[] chargeFXRootParent_;
	protected AutoHideParticle[,] chargeFXRootChild_;
	protected TurtleCauldron turtleCauldron_ = null;
	protected SceneDataController.CauldronType cauldronType_;
	protected virtual bool CanInitiateAttack_
	{
		get
		{
			return true;
		}
	}

	protected virtual bool BlockAttackProgression_
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// False when there is no cauldron (a non-moving cauldron type, or no tagged object found) or
	/// while the cauldron is already walking.
	/// </summary>
	protected bool CanMakeCauldronMove_
	{
		get
		{
			if (null != turtleCauldron_)
			{
				return !turtleCauldron_.IsWalking_;
			}

			return false;
		}
	}

	public void Setup(BossIntensity bossIntensity, SceneDataController.CauldronType cauldronType)
	{
		BossIntensity_ = bossIntensity;
		cauldronType_ = cauldronType;
		
		animator_ = transform.Find("BossRoot/HalfBody").GetComponent<Animator>();
		backgroundImages_ = GetComponentsInChildren<MeshRenderer>();

		// cauldronType_ must be assigned first, because SetupCauldron only looks for a cauldron
		// when the type is Moving.
		SetupCauldron();
		SetupChargeParticles();

		// Runs after animator_ is found, since subclasses set their idle animation here, and
		// before Reset, so the random Normal wait uses the wait bounds the subclass writes.
		OverrideAwake();

		Reset();
		
		completedSetup_ = true;
	}

	void Update()
	{
		if (!completedSetup_)
			return;

		if (BossIntensity.None == BossIntensity_)
			return;

		if (!ClawGameMain.Instance_.GamePlayable_)
			return;

		if (!DEBUG_ALLOW_ATTACK_)
			return;
	
		int stateIndex = (int)bossState_;
		bool finishedBossStateDuration = false;
		float t = 0.0f;
		// In Normal the timer only runs while the subclass allows an attack to start; the other
		// states always advance.
		if ((bossState_ != BossState.Normal) || CanInitiateAttack_)
		{
			bossStateTimer_ += Time.deltaTime;
			if (bossStateTimer_ >= BossStateDuration_[stateIndex])
			{
				// Clamped so that t below never exceeds 1; in Attacking with
				// BlockAttackProgression_ true, the timer sits at the cap and the state holds
				// until the block clears.
				bossStateTimer_ = BossStateDuration_[stateIndex];
				if ((BossState.Attacking != bossState_) || !BlockAttackProgression_)
					finishedBossStateDuration = true;
			}
		}
		// Example: 2.5 s into the 5 s Warning gives t = 0.5, a background halfway from white to
		// red.
		t = bossStateTimer_ / BossStateDuration_[stateIndex];

		switch (bossState_) 
		{
		case BossState.Warning:
		{
			Color newBackgroundColor = Color.Lerp(NormalBackgroundColor_, DangerBackgroundColor_, t);
			SetBackgroundColor(newBackgroundColor);
		}
		break;
		case BossState.Unwarning:
		{
			Color newBackgroundColor = Color.Lerp(DangerBackgroundColor_, NormalBackgroundColor_, t);
			SetBackgroundColor(newBackgroundColor);
		}
		break;
		}

		// Has finished current action, proceed to the next logical state.
		if (finishedBossStateDuration)
		{
			bossStateTimer_ = 0.0f;
			// Entering Warning shows the charge particles; entering Attacking plays the sound,
			// hides them, runs the subclass attack and may start the cauldron walking; entering
			// Unwarning needs no extra work; BossStates ends the cycle.
			bossState_ = (BossState)((int)bossState_ + 1);
			switch (bossState_)
			{
			case BossState.Warning:
			{
				ShowChargeParticles(true);
				OverrideWarning();
			}
			break;
			case BossState.Attacking:
			{
				SoundManager.Instance.PlaySE(SoundManager.SEType.BossAttack, Vector3.zero, false);
				ShowChargeParticles(false);
				OverrideAttack();

				TryToMoveCauldron();
			}
			break;
			case BossState.BossStates:
			{
				OverrideReturnToIdle();
				// ResetAttack puts the state back to Normal before the next frame, so BossStates
				// is never used as a duration index.
				ResetAttack();
			}
			break;
			}
		}

		OverrideUpdate();
	}

	public void Reset()
	{
		ResetAttack();
		OverrideReset();
	}

	protected void ResetAttack()
	{
		// A fresh wait between the minimum and maximum is drawn for every cycle.
		BossStateDuration_[0] = Random.Range(MinWaitUntilNextAttack_, MaxWaitUntilNextAttack_);
		bossState_ = BossState.Normal;
		SetBackgroundColor(NormalBackgroundColor_);
	}

	protected void SetBackgroundColor(Color bgColor)
	{
		// Every MeshRenderer under the boss was collected in Setup, so all of them get the same
		// tint.
		foreach (MeshRenderer backgroundImage in backgroundImages_)
		{
			backgroundImage.material.color = bgColor;
		}
	}
	
	protected void SetupChargeParticles()
	{
		if (null != ChargeFXRoot_)
		{
			// Assumed for now that all ChargeUpFXRoots have the same number of particles in their childs
			int numFXRoots = ChargeFXRoot_.Length;
			if (numFXRoots > 0)
			{
				int numParticles = 0;
				if (null != ChargeFXRoot_[0])
				{
					// GetComponentsInChildren includes the root's own ParticleSystem, and this
					// count from the first root sizes the grid for every root. If the first root
					// is null or has no particles, the arrays stay null and ShowChargeParticles
					// does nothing.
					numParticles = ChargeFXRoot_[0].GetComponentsInChildren<ParticleSystem>().Length;
				}

				if (numParticles > 0)
				{
					chargeFXRootParent_ = new AutoHideParticleParent[numFXRoots];
					chargeFXRootChild_ = new AutoHideParticle[numFXRoots, numParticles];

					for (int i = 0; i < numFXRoots; ++i)
					{
						if (null != ChargeFXRoot_[i])
						{
							// Each non-null root gets a parent component and each of its particle
							// systems a child component, and the group starts hidden until
							// Warning.
							chargeFXRootParent_[i] = ChargeFXRoot_[i].gameObject.AddComponent<AutoHideParticleParent>();
							ParticleSystem[] particles = chargeFXRootParent_[i].GetComponentsInChildren<ParticleSystem>();

							for (int poolIndex = 0; poolIndex < numParticles; ++poolIndex)
							{
								chargeFXRootChild_[i, poolIndex] = particles[poolIndex].gameObject.AddComponent<AutoHideParticle>();
							}

							chargeFXRootParent_[i].AttachChildren(particles);

							chargeFXRootParent_[i].Active_ = false;
						}
					}
				}
			}
		}
	}

	protected void ShowChargeParticles(bool show)
	{
		if (null != chargeFXRootParent_)
		{
			int numFXRoots = chargeFXRootParent_.Length;
			if (numFXRoots > 0)
			{
				for (int i = 0; i < numFXRoots; ++i)
				{
					if (null != chargeFXRootParent_[i])
					{
						chargeFXRootParent_[i].Active_ = show;
					}
				}
			}
		}
	}

	protected void SetupCauldron()
	{
		if (cauldronType_ == SceneDataController.CauldronType.Moving)
		{
			GameObject cauldronGO = GameObject.FindGameObjectWithTag(Tags.TurtleCauldron);
			if (null != cauldronGO)
			{
				turtleCauldron_ = cauldronGO.GetComponent<TurtleCauldron>();
			}
		}
	}

	protected void TryToMoveCauldron()
	{
		if (CanMakeCauldronMove_)
		{
			turtleCauldron_.BeginWalkAroundSafe();
		}
	}

	protected abstract void OverrideAwake();
	protected abstract void OverrideUpdate();
	protected abstract void OverrideFixedUpdate();
	protected abstract void OverrideWarning();
	protected abstract void OverrideAttack();
	protected abstract void OverrideReturnToIdle();
	protected abstract void OverrideReset();
}
