/*
 * Drives an enemy that, once detonation starts, splits its body from its head and flashes the head
 * through a tick countdown that speeds up and swells the whole enemy. It then explodes, stunning
 * the claw and knocking back nearby field enemies, and returns itself to the pool. Two EnemyAction
 * state machines set up in OverrideAwake carry the timing: the detonation one advances in fixed
 * update and the body-hiding one in update, and each calls back into the methods named by the
 * strings assigned there. Detonation starts when the grabbed enemy is lifted past a height or when
 * another explosion reaches it, and the BodySplitFromHead_ setter does the reparenting in both
 * directions. Respawn and reset undo the split and restore colours, counters and renderers.
 */
using UnityEngine;

public class FieldEnemyMimic : FieldEnemyBase
{
	#region constants
	/// <summary>
	/// Local Y this enemy must exceed, while the claw is raising, before a grab starts detonation.
	/// </summary>
	protected const float BeginDetonationClawY_ = 1.75f;
	protected const int SlowTickCount_ = 7;
	protected const int FastTickCount_ = 7;
	/// <summary>
	/// Total tick cycles before the explosion: the counter in DetonateOnAdvanceState runs up to 14,
	/// with the first 7 easing from 0.5 toward 0.2 seconds and the rest at the rapid 0.1 seconds.
	/// </summary>
	protected const int DetonationTicks_ = SlowTickCount_ + FastTickCount_;
	protected const float SlowTickDuration_ = 0.5f;
	protected const float FastTickDuration_ = 0.2f;
	protected const float RapidTickDuration_ = 0.1f;
	/// <summary>
	/// During the last seven ticks the whole enemy grows from scale 1 to 1.3, and the size it
	/// reaches is where the explode shrink starts.
	/// </summary>
	protected const float RapidTickStartScale_ = 1f;
	protected const float RapidTickEndScale_ = 1.3f;
	protected const float HideHeadPostShrinkScale_ = 0f;
	protected const float HideHeadShrinkDuration_ = 0.2f;
	protected const float DeltaMoveToHeadPoint_ = 1f;
	protected const float ExplosionRadius_ = 3f;
	protected static readonly Vector3 HideBodyMinimumScale_ = Vector3.zero;
	/// <summary>
	/// Per-state durations indexed in DetonateState order: none while inactive, a 0.5 s split wait,
	/// tick on/off entries that BeginDetonate and DetonateOnAdvanceState overwrite, and 2 s in
	/// Explode before the action finishes.
	/// </summary>
	protected static float[] DetonateStateDuration_ = new float[]
	{
		0f,
		SlowTickDuration_,
		RapidTickDuration_,
		RapidTickDuration_,
		2.0f,
	};
	/// <summary>
	/// Push given to other enemies up to 1.5 units away; beyond that it falls linearly to zero at 3
	/// units.
	/// </summary>
	protected const float ExplosionMagnitude_ = 15f;
	protected const float ExplosionRadiusFullMagUntilProp_ = 0.5f;
	/// <summary>
	/// Distance under which the claw is stunned and inside which other enemies take full magnitude;
	/// it is also the width of the drop-off band.
	/// </summary>
	protected const float ExplosionStartMagDropOffRadius_ = 1.5f;
	/// <summary>
	/// Hide-body durations: none while inactive, one second for the shrink.
	/// </summary>
	protected static float[] HideBodyStateDuration_ = new float[]
	{
		0f,
		1f,
	};
	protected const float DeathSequenceWait_ = 2f;
	/// <summary>
	/// Eased progress through the Sink state past which the instant explosion effect fires.
	/// </summary>
	protected const float DeathExplodeSinkT_ = 0.25f;
	#endregion

	#region enums
	/// <summary>
	/// Values double as indices into DetonateStateDuration_ and as the action's state numbers, so
	/// their order must match that array; DetonateStates is the count passed to Setup.
	/// </summary>
	protected enum DetonateState : int
	{
		Inactive = 0,
		SplitWait,
		TickOn,
		TickOff,
		Explode,
		DetonateStates,
		Undefined,
	}

	/// <summary>
	/// Same layout as DetonateState for the hide-body action, with HideBodyStates as the state
	/// count.
	/// </summary>
	protected enum HideBodyState : int
	{
		Inactive = 0,
		Shrink,
		HideBodyStates,
		Undefined,
	}
	#endregion

	#region fields
	/// <summary>
	/// Backing field for BodySplitFromHead_; write it only through the property so the reparenting
	/// runs.
	/// </summary>
	protected bool bodySplitFromHead_ = false;
	protected GameObject splitBodyGameObject_ = null;
	protected Rigidbody splitBodyRigidbody_ = null;
	protected GameObject splitBodyColliderGameObject_ = null;
	protected GameObject splitHeadGameObject_ = null;
	protected Transform splitHeadInitParent_ = null;
	/// <summary>
	/// HeadRotatePoint_ captured in OverrideAwake, before any split nulls it, and put back on
	/// unsplit.
	/// </summary>
	protected Transform backupHeadRotatePoint_ = null;
	protected EnemyAction detonateAction_ = null;
	protected Renderer headRenderer_ = null;
	protected Renderer bodyRenderer_ = null;
	/// <summary>
	/// Completed tick cycles in the current detonation; it sets tick speed, swelling and when to
	/// explode, and is cleared only in ResetForRespawn.
	/// </summary>
	protected int detonateActionTicksCounter_ = 0;
	/// <summary>
	/// Lets the body shrink start once per detonation; BeginDetonate clears it.
	/// </summary>
	protected bool requestedHideBody_ = false;
	/// <summary>
	/// Scale the explode shrink starts from; it stays 1 unless fast ticks have swelled the enemy.
	/// </summary>
	protected float hideHeadPreShrinkScale_ = 1f;

	[SerializeField]
	public int ExplodeClawDamage_ = 10;
	protected Vector3 splitBodyInitPos_ = Vector3.zero;
	protected Quaternion splitBodyInitRot_ = Quaternion.identity;
	protected Vector3 splitBodyColliderInitPos_ = Vector3.zero;
	protected Quaternion splitBodyColliderInitRot_ = Quaternion.identity;
	protected Vector3 splitHeadInitPos_ = Vector3.zero;
	protected Quaternion splitHeadInitRot_ = Quaternion.identity;
	protected Color headMaterialBaseColor_ = Color.white;
	protected Color headMaterialFlashColor_ = Color.red;
	protected Vector3 hideBodyInitialScale_ = Vector3.zero;
	protected EnemyAction hideBodyAction_ = null;
	/// <summary>
	/// Keeps the Sink state from firing the instant explosion more than once per death sequence.
	/// </summary>
	protected bool deathSequenceFiredExplosion_ = false;
	/// <summary>
	/// Set by Explode and read by the indicator icon so the icon stays hidden after the blast.
	/// </summary>
	protected bool exploded_ = false;
	
	/// <summary>
	/// Score shown on the indicator icon before detonation; BeginDetonate swaps in the real
	/// ScoreValue_.
	/// </summary>
	[SerializeField]
	public int FakeDisplayScore_ = 100;
	#endregion

	#region properties
	public override FieldEnemyBase.EnemyType EnemyType_ { get { return FieldEnemyBase.EnemyType.Mimic; } }
	protected override float BaseYValue_ { get { return 0.997421f; } }
	/// <summary>
	/// A transition runs only when the value changes: false to true detaches the body, and true to
	/// false restores the initial hierarchy and local transforms, so writing the same value again
	/// does nothing.
	/// </summary>
	protected bool BodySplitFromHead_
	{
		get { return bodySplitFromHead_; }
		set
		{
			if (!bodySplitFromHead_ && value)
			{
				// The body becomes a sibling of this enemy under its parent while the head hangs
				// directly off the root, so the head keeps following the root and the body can
				// drop away.
				splitBodyGameObject_.transform.parent = this.transform.parent;
				splitHeadGameObject_.transform.parent = this.transform;

				// Handing the body to physics lets the explosion knockback move it.
				splitBodyRigidbody_.useGravity = true;
				splitBodyRigidbody_.isKinematic = false;

				// Cleared because the head no longer sits in the hierarchy of the rotate point;
				// the unsplit branch restores the backup.
				HeadRotatePoint_ = null;

				//Body gives way after split so explosion can push it around. The root can't be this way even
				//though that would be cleaner.. root is the one that has special knock back stuff/physics but 
				//in turn, the collider is a child of root. It is disabled when the root is not base body.
				splitBodyColliderGameObject_.transform.parent = splitBodyGameObject_.transform;

				GroundRecoverer_ = false;
			}
			else if (bodySplitFromHead_ && !value)
			{
				//If you do have a collider linger here from unknown circumstances, if it
				// hits a wall it could rapidly resize. Leaving this off, is low stakes though,
				// so fine for now
				kinematicHeadCollider_.enabled = false;
				// Undoes any swell or explode shrink left on the root before the children are
				// restored.
				Utility.SetTransformUniformScale(transform, 1f);

				//transform back to initial local positions
				Utility.SetRigidbodyIsKinematicWithReset(splitBodyRigidbody_, true);
				// Body, collider and head go back to the local transforms captured in
				// OverrideAwake, and the body's scale goes back to its value from before the hide
				// shrink.
				splitBodyGameObject_.transform.parent = this.transform;

				splitBodyGameObject_.transform.localPosition = splitBodyInitPos_;
				splitBodyGameObject_.transform.localRotation = splitBodyInitRot_;
				splitBodyGameObject_.transform.localScale = hideBodyInitialScale_;

				splitBodyColliderGameObject_.transform.parent = this.transform;
				splitBodyColliderGameObject_.transform.localPosition = splitBodyColliderInitPos_;
				splitBodyColliderGameObject_.transform.localRotation = splitBodyColliderInitRot_;

				// Dropoff transform to initial without losing an anim state
				splitHeadGameObject_.transform.parent = splitHeadInitParent_;
				splitHeadGameObject_.transform.localPosition = splitHeadInitPos_;
				splitHeadGameObject_.transform.localRotation = splitHeadInitRot_;
				// Put their rotate point back to base so FollowTargetLerps don't fail after respawn
				HeadRotatePoint_ = backupHeadRotatePoint_;

				kinematicHeadCollider_.enabled = true;

				GroundRecoverer_ = false;
			}


			// Stored last so the branches above compare against the old value.
			bodySplitFromHead_ = value;
		}
	}
	/// <summary>
	/// A split mimic may never fall over; otherwise the base setting applies.
	/// </summary>
	protected override bool FallOverAllowed_
	{
		get 
		{
			if (BodySplitFromHead_) { return false; }
			else { return fallOverAllowed_; }
		}
	}
	protected bool IsExploding_
	{
		get
		{
			if (null == detonateAction_) { return false; }
			DetonateState state = (DetonateState)detonateAction_.ActionState_;
			return DetonateState.Explode == state;
		}
	}
	/// <summary>
	/// Cooking scores only a split mimic that is not in its Explode state and not dying, respawning
	/// or ground recovering; an intact mimic is never cookable.
	/// </summary>
	protected override bool IsCookable_
	{
		get
		{
			return (!Dying_ &&
				!Respawning_ &&
				!GroundRecovering_ &&
				BodySplitFromHead_ &&
				!IsExploding_  //no score if detonating via falling into lava 
				);
		}
	}
	/// <summary>
	/// Only an intact mimic can run, and this holds for the running variant as well.
	/// </summary>
	protected override bool CanRun_
	{
		get
		{
			return !BodySplitFromHead_;
		}
	}
	protected override int IndicatorIconInitialScoreValue_ { get { return FakeDisplayScore_; } }
	/// <summary>
	/// Once split, a mimic is no longer eligible for the order list.
	/// </summary>
	protected override bool CanBeAddedToOrderListAdditional_
	{
		get
		{
			return !BodySplitFromHead_;
		}
	}
	#endregion

	#region methods
	/// <summary>
	/// Finds the body, its collider object, the head and its mesh by child path, and records their
	/// initial local transforms and scale so the unsplit branch of BodySplitFromHead_ can restore
	/// them.
	/// </summary>
	protected override void OverrideAwake()
	{
		//Splitting it here so no assetbundle/transform structure changes required to do so
		splitBodyGameObject_ = transform.Find("chara_BomBody").gameObject;
		splitBodyRigidbody_ = splitBodyGameObject_.rigidbody;
		splitBodyInitPos_ = splitBodyGameObject_.transform.localPosition;
		splitBodyInitRot_ = splitBodyGameObject_.transform.localRotation;
		hideBodyInitialScale_ = splitBodyGameObject_.transform.localScale;

		splitBodyColliderGameObject_ = transform.Find("Body").gameObject;
		splitBodyColliderInitPos_ = splitBodyColliderGameObject_.transform.localPosition;
		splitBodyColliderInitRot_ = splitBodyColliderGameObject_.transform.localRotation;

		// The head's initial parent is a bone deep in the body rig, which is why splitting moves
		// the head up to the root before the body drops away.
		splitHeadInitParent_ = transform.Find("chara_BomBody/Root/Hips/Spine1/Spine2/Neck/Head/Head_Point");
		splitHeadGameObject_ = splitHeadInitParent_.Find("chara_Bomhead").gameObject;
		splitHeadInitPos_ = splitHeadGameObject_.transform.localPosition;
		splitHeadInitRot_ = splitHeadGameObject_.transform.localRotation;

		headRenderer_ = splitHeadGameObject_.transform.Find("HedMesh").renderer;
		headMaterialBaseColor_ = Utility.GetMaterialColor(headRenderer_.material).Value;

		bodyRenderer_ = transform.Find("chara_BomBody/Root/BodyMesh").renderer;

		backupHeadRotatePoint_ = HeadRotatePoint_;

		// The callback names are strings, so renaming any of the Detonate or HideBody handler
		// methods needs the matching string changed too.
		detonateAction_ = new EnemyAction();
		detonateAction_.Setup(this, (int)DetonateState.DetonateStates, DetonateStateDuration_, true);
		detonateAction_.MasterOnFinishedMethod_ = "DetonateOnFinished";
		detonateAction_.MasterOnUpdateStateMethod_ = "DetonateOnUpdateState";
		detonateAction_.MasterOnAdvanceStateMethod_ = "DetonateOnAdvanceState";

		hideBodyAction_ = new EnemyAction();
		hideBodyAction_.Setup(this, (int)HideBodyState.HideBodyStates, HideBodyStateDuration_, false);
		hideBodyAction_.MasterOnFinishedMethod_ = "HideBodyOnFinished";
		hideBodyAction_.MasterOnUpdateStateMethod_ = "HideBodyOnUpdateState";
		hideBodyAction_.MasterOnAdvanceStateMethod_ = "HideBodyOnAdvanceState";
	}

	/// <summary>
	/// Detonation advances in fixed update, which is why its head follow uses fixedDeltaTime.
	/// </summary>
	protected override void OverrideFixedUpdate()
	{
		detonateAction_.Update();
	}
	/// <summary>
	/// The grab height check and the body shrink run every frame.
	/// </summary>
	protected override void OverrideUpdate()
	{
		GrabbedInitiateDetonationUpdate();
		hideBodyAction_.Update();
	}
	/// <summary>
	/// After a split the body lives under this enemy's parent rather than under this enemy, so it
	/// has to be destroyed separately.
	/// </summary>
	protected override void OverrideOnDestroy()
	{
		if (null != splitBodyGameObject_)
		{
			GameObject.Destroy(splitBodyGameObject_);
		}
	}

	/// <summary>
	/// Starts detonation only while grab-locked and not already detonating, and only when the claw
	/// is raising and local Y has passed 1.75. At Y 1.8 while raising it starts; at the same height
	/// while lowering it does not.
	/// </summary>
	protected void GrabbedInitiateDetonationUpdate()
	{
		if(!IsGrabLocked_ || detonateAction_.Active_) { return; }

		// Begin detonation is delayed until claw has been raised so-far up.
		bool clawRaising = gameMain_.ClawController_.ClawMovementState_ == ClawController.ClawMovementState.Raising;

		float localY = this.transform.localPosition.y;
		bool reachedHeight = localY > BeginDetonationClawY_;

		switch (clawRaising)
		{
			case true:
				{
					if (reachedHeight)
					{
						BeginDetonate();
					}
					break;
				}
		}
	}

	/// <summary>
	/// Damage and knockback are applied first, then the effect and sound play, and last the enemy
	/// is flagged as exploded for the indicator icon.
	/// </summary>
	protected void Explode()
	{
		ExplosionCollisionAndResponse();

		ShowExplosionEffect();

		exploded_ = true;
	}

	/// <summary>
	/// If no pooled effect is available, only the sound plays.
	/// </summary>
	protected void ShowExplosionEffect()
	{
		//Pooled explosion effect placed at this enemy's position.
		PooledEffect pe = ClawGameMain.Instance_.EffectManager_.CheckOutEffect(EffectManager.EffectType.Explosion);
		if (null != pe)
		{
			pe.transform.position = this.transform.position;
		}

		SoundManager.Instance.PlaySE(SoundManager.SEType.Explosion, transform.position, false);
	}

	/// <summary>
	/// Distance based explosion check: stuns the claw when close or grabbing, and pushes
	/// other field enemies within the explosion radius.
	/// </summary>
	protected void ExplosionCollisionAndResponse()
	{
		float magnitude = ExplosionMagnitude_;

		float distance = Vector3.Distance(this.transform.position, gameMain_.ClawController_.ClawGamePos_);
		// The claw is stunned upward if it is within 1.5 units, or at any distance while this
		// enemy is still held.
		if (distance < ExplosionStartMagDropOffRadius_ || IsGrabLocked_)
		{
			gameMain_.ClawController_.ReceiveStun(Vector3.up, ExplodeClawDamage_, -1);
		}

		foreach (FieldEnemyBase fieldEnemy in gameMain_.FieldEnemies_)
		{
			if (fieldEnemy != this)
			{
				distance = Vector3.Distance(this.transform.position, fieldEnemy.transform.position);
				if (distance < ExplosionRadius_)
				{
					// Reset for each enemy because the previous iteration may have lowered it.
					magnitude = ExplosionMagnitude_;
					if (distance > ExplosionStartMagDropOffRadius_)
					{
						// Linear falloff across the 1.5 to 3 unit band: at 2.25 units t is 0.5 and
						// the magnitude is 7.5, and it nears zero as the distance approaches 3.
						float t = (distance - ExplosionStartMagDropOffRadius_) / ExplosionStartMagDropOffRadius_;
						magnitude = Mathf.Lerp(ExplosionMagnitude_, 0f, t);
					}

					// An intact mimic hit here begins its own detonation, so explosions can chain.
					fieldEnemy.ReceiveExplosionDamage(this.transform.position, magnitude);
				}
			}
		}
	}

	/// <summary>
	/// Any explosion cancels ground recovery and knocks this enemy back. An intact mimic is also
	/// tipped head back and starts detonating, while a split one only takes the knockback.
	/// </summary>
	public override void ReceiveExplosionDamage(Vector3 source, float magnitude)
	{
		CancelGroundRecovery();

		if (!BodySplitFromHead_)
		{
			//Move head/set to explode manually
			SetHeadBack(NormalHeadBackXDegrees_);
			BeginDetonate();
		}

		NormalExplosionKnockback(source, magnitude);
	}

	/// <summary>
	/// Stops any running countdown; in the death sequence the explosion comes from
	/// BeginDetonateExplodeInstant instead.
	/// </summary>
	protected override void OverrideBeginDeathSequence()
	{
		detonateAction_.Cancel();
		deathSequenceFiredExplosion_ = false;
	}
	/// <summary>
	/// Timer-driven sequence: the enemy moves into the cauldron point, bobs up and down, then
	/// sinks, with an explosion effect partway down, before the sequence completes.
	/// </summary>
	protected override void UpdateDeathSequence()
	{
		if (!Dying_) { return; }

		bool readvance = false;

		//Just running the state's wait duration to wait through the existing state and then start
		//moving to the next
		float t = 0f;
		deathSequenceTimer_ += Time.deltaTime;
		// Clamping the timer makes t exactly 1 on the step a state ends, so each tween lands on
		// its target.
		if (deathSequenceTimer_ >= DeathSequenceStateDuration_[(int)deathSequenceState_])
		{
			deathSequenceTimer_ = DeathSequenceStateDuration_[(int)deathSequenceState_];
			readvance = true;
		}

		t = deathSequenceTimer_ / DeathSequenceStateDuration_[(int)deathSequenceState_];
		DeathSequenceCountdownToOrderEffect();

		// These targets are read from the cauldron point every frame, so they follow it if it
		// moves.
		Vector3 deathRisePos = deathSequenceCauldron_.DeathSequencePoint_.position;
		deathRisePos.y += CookingRiseOffset_;

		Vector3 deathExplodeSinkPos = deathSequenceCauldron_.DeathSequencePoint_.position;
		deathExplodeSinkPos.y += CookingSinkOffset_;
		switch (deathSequenceState_)
		{
			case DeathSequenceState.EnteringPosition:
				{
					t = TweenExt.SmoothStep(t);
					transform.position = Vector3.Lerp(deathSequenceInitPos_, deathSequenceCauldron_.DeathSequencePoint_.position, t);
					transform.rotation = Quaternion.Slerp(deathSequenceInitRot_, deathSequenceCauldron_.DeathSequencePoint_.rotation, t);
					transform.localScale = Vector3.Lerp(deathSequenceInitScale_, DeathSequenceScale_, t);
					break;
				}
			case DeathSequenceState.Rise:
				{
					t = TweenExt.EaseInOutSine(t, 0f, 1f, 1f);
					
					transform.rotation = deathSequenceCauldron_.DeathSequencePoint_.rotation;
					transform.position = Vector3.Lerp(deathSequenceCauldron_.DeathSequencePoint_.position, deathRisePos, t);
					break;
				}
			case DeathSequenceState.Fall:
				{
					t = TweenExt.EaseInOutSine(t, 0f, 1f, 1f);

					transform.rotation = deathSequenceCauldron_.DeathSequencePoint_.rotation;
					transform.position = Vector3.Lerp(deathRisePos, deathSequenceCauldron_.DeathSequencePoint_.position, t);
					break;
				}
			case DeathSequenceState.Sink:
				{
					t = TweenExt.EaseInOutSine(t, 0f, 1f, 1f);

					transform.rotation = deathSequenceCauldron_.DeathSequencePoint_.rotation;
					transform.position = Vector3.Lerp(deathRisePos, deathExplodeSinkPos, t);

					// Fires once, when eased sink progress passes 0.25; it only cancels detonation
					// and plays the effect, with no stun, knockback or exploded flag.
					if (!deathSequenceFiredExplosion_ && t > DeathExplodeSinkT_)
					{
						BeginDetonateExplodeInstant();
						deathSequenceFiredExplosion_ = true;
					}

					break;
				}
		}

		//Override call is used to follow claw
		OverrideUpdateDeathSequence();

		if (readvance)
		{
			deathSequenceTimer_ = 0f;
			// Steps to the next enum value; the cases below then redirect it.
			deathSequenceState_ += 1;

			switch (deathSequenceState_)
			{
				case DeathSequenceState.Rise:
					{
						DeathSequenceShowMainScoreEffect();
						break;
					}
				// Landing on Fall counts a completed rise. Once the count reaches TimesToRise_,
				// the fall is skipped and the enemy sinks from the raised position, which is where
				// Sink lerps from.
				case DeathSequenceState.Fall:
					{
						deathSequenceRiseCount_ += 1;
						if (deathSequenceRiseCount_ < TimesToRise_)
						{
							deathSequenceState_ = DeathSequenceState.Fall;
						}
						else
						{
							deathSequenceState_ = DeathSequenceState.Sink;
						}
						break;
					}
				// Landing on Sink by increment sends the sequence back to Rise, so Sink itself is
				// entered only through the Fall case.
				case DeathSequenceState.Sink:
					{
						deathSequenceState_ = DeathSequenceState.Rise;
						break;
					}
				// Reaching the state count ends the sequence.
				case DeathSequenceState.DeathSequenceStates:
					{
						CompleteDeathSequence();
						break;
					}
			}
		}
	}

	/// <summary>
	/// Splits the body, shows the real score on the icon and starts the countdown with 0.5 s ticks.
	/// The duration edits go into the action's ActionStateDuration_, which DetonateOnAdvanceState
	/// keeps rewriting.
	/// </summary>
	protected void BeginDetonate()
	{
		// Cleared so that this detonation can start the body shrink.
		requestedHideBody_ = false;

		BodySplitFromHead_ = true;

		//no score if detonating via falling into lava, also to snap
		//right after splitting body, etc.
		RefreshIndicatorIconScoreValue(ScoreValue_);
		detonateAction_.ActionStateDuration_[(int)DetonateState.TickOn] = SlowTickDuration_;
		detonateAction_.ActionStateDuration_[(int)DetonateState.TickOff] = SlowTickDuration_;
		detonateAction_.Initiate();
	}

	/// <summary>
	/// Used by the death sequence: cancels any countdown and plays only the effect and sound.
	/// </summary>
	protected void BeginDetonateExplodeInstant()
	{
		detonateAction_.Cancel();
		ShowExplosionEffect();
	}

	/// <summary>
	/// Runs once the 2 s Explode state ends: hides the head mesh and returns the enemy to its pool;
	/// ResetForRespawn turns the renderer back on.
	/// </summary>
	protected void DetonateOnFinished()
	{
		headRenderer_.enabled = false;

		ReturnToPool(false);
	}
	/// <summary>
	/// Per-step visuals: swelling during the last seven ticks, the head easing back toward its
	/// anchor, a red flash in TickOn and back in TickOff, and a quick shrink to zero in Explode.
	/// </summary>
	protected void DetonateOnUpdateState()
	{
		DetonateState state = (DetonateState)detonateAction_.ActionState_;

		if (DetonateState.Explode != state)
		{
			//Entire body grows until explosion so it looks quite noticeably "larger"
			if (detonateActionTicksCounter_ >= SlowTickCount_)
			{
				// Progress across the fast ticks, counting the current tick's own progress: with
				// the counter at 10 and ActionT_ at 0.5, t2 is 3.5/7 = 0.5, which gives a scale of
				// 1.15.
				float t2 = (detonateActionTicksCounter_ - SlowTickCount_ + detonateAction_.ActionT_) / (float)(FastTickCount_);
				float swelledScale = Mathf.Lerp(RapidTickStartScale_, RapidTickEndScale_, t2);
				Utility.SetTransformUniformScale(this.transform, swelledScale);
				//to use later in hide shrink animation
				hideHeadPreShrinkScale_ = swelledScale;
			}
		}

		//Let head go back to body while detonating
		if (detonateAction_.Active_)
		{
			// The head object and its mesh both drift toward local zero, stepping by
			// fixedDeltaTime times DeltaMoveToHeadPoint_, which pulls the split head toward the
			// root it now hangs from.
			Utility.FollowTargetLocal(splitHeadGameObject_.transform, Vector3.zero, Time.fixedDeltaTime * DeltaMoveToHeadPoint_);
			Utility.FollowTargetLocal(headRenderer_.transform, Vector3.zero, Time.fixedDeltaTime * DeltaMoveToHeadPoint_);
		}
		switch (state)
		{
			case DetonateState.TickOn:
				{
					float t = detonateAction_.ActionT_;
					Color c = Color.Lerp(headMaterialBaseColor_, headMaterialFlashColor_, t);
					Utility.SetMaterialColor(headRenderer_.material, c);
					break;
				}
			case DetonateState.TickOff:
				{
					float t = detonateAction_.ActionT_;
					Color c = Color.Lerp(headMaterialFlashColor_, headMaterialBaseColor_, t);
					Utility.SetMaterialColor(headRenderer_.material, c);
					break;
				}
			case DetonateState.Explode:
				{
					//shrink head
					float t = detonateAction_.ActionTimer_;
					// The shrink takes 0.2 s of the 2 s Explode state; after that, the clamp holds
					// the enemy at scale zero until the action finishes.
					t = t / HideHeadShrinkDuration_;
					t = Mathf.Clamp(t, 0f, 1f);
					t = TweenExt.SmoothStep(t);
					float shrunkScale = Mathf.Lerp(hideHeadPreShrinkScale_, HideHeadPostShrinkScale_, t);
					Utility.SetTransformUniformScale(this.transform, shrunkScale);
					break;
				}
		}


	}
	/// <summary>
	/// Advance callback of the detonation action. Only Explode is handled: one tick cycle has
	/// completed there, and the state is sent back to TickOn until the count runs out.
	/// </summary>
	protected void DetonateOnAdvanceState()
	{
		DetonateState state = (DetonateState)detonateAction_.ActionState_;

		switch (state)
		{
			case DetonateState.Explode:
				{
					detonateActionTicksCounter_ += 1;
					if (detonateActionTicksCounter_ < DetonationTicks_)
					{
						//back to tick on state
						detonateAction_.ActionState_ = (int)DetonateState.TickOn;

						if (detonateActionTicksCounter_ < SlowTickCount_)
						{
							// Slow ticks shorten linearly: after the first cycle t is 1/7 and each
							// tick lasts about 0.457 s; after the sixth, about 0.243 s.
							float t = (float)detonateActionTicksCounter_ / (float)(SlowTickCount_);
							float duration = Mathf.Lerp(SlowTickDuration_, FastTickDuration_, t);
							detonateAction_.ActionStateDuration_[(int)DetonateState.TickOn] = duration;
							detonateAction_.ActionStateDuration_[(int)DetonateState.TickOff] = duration;

							//Start hiding the body on the first tick for an instant reaction (e.g. blowtorch detonation!)
							if (!requestedHideBody_)
							{
								BeginHideBody();
								requestedHideBody_ = true;
							}
						}
						else
						{
							//Move to fast
							detonateAction_.ActionStateDuration_[(int)DetonateState.TickOn] = RapidTickDuration_;
							detonateAction_.ActionStateDuration_[(int)DetonateState.TickOff] = RapidTickDuration_;
						}
					}
					else
					{
						// After the 14th cycle the explosion fires and the action stays in
						// Explode, its last state, so the 2 s there plays out the shrink before
						// DetonateOnFinished.
						Explode();
					}
					break;
				}
		}
	}

	/// <summary>
	/// Starts the one-second body shrink; HideBodyOnFinished hides the body mesh when it ends.
	/// </summary>
	protected void BeginHideBody()
	{
		hideBodyAction_.Initiate();
	}

	protected void HideBodyOnFinished()
	{
		bodyRenderer_.enabled = false;
	}
	protected void HideBodyOnUpdateState()
	{
		HideBodyState state = (HideBodyState)hideBodyAction_.ActionState_;

		switch (state)
		{
			case HideBodyState.Shrink:
				{
					// Eases the body scale from its captured initial scale down to zero.
					float t = hideBodyAction_.ActionT_;
					t = TweenExt.SmoothStep(t);
					Vector3 scale = Vector3.Lerp(hideBodyInitialScale_, HideBodyMinimumScale_, t);
					splitBodyGameObject_.transform.localScale = scale;
					break;
				}
		}
	}
	protected void HideBodyOnAdvanceState()
	{

	}

	/// <summary>
	/// Shared by reset and respawn. Unsplitting restores the hierarchy and the root scale, then the
	/// colour, tick count, both actions and both renderers go back to their starting values.
	/// </summary>
	protected void ResetForRespawn()
	{
		exploded_ = false;
		deathSequenceFiredExplosion_ = false;
		BodySplitFromHead_ = false;
		Utility.SetMaterialColor(headRenderer_.material, headMaterialBaseColor_);
		detonateActionTicksCounter_ = 0;
		detonateAction_.Cancel();
		hideBodyAction_.Cancel();
		headRenderer_.enabled = true;
		bodyRenderer_.enabled = true;
	}

	#region FieldEnemyBase Override
	protected override void OverrideReset()
	{
		ResetForRespawn();
	}

	protected override void OverrideEnterGrabLockStatus()
	{
	}

	protected override void OverrideExitGrabLockStatus()
	{
	}

	protected override void OverrideBeginRespawnSequence()
	{
		ResetForRespawn();
	}

	/// <summary>
	/// A split mimic shows the icon only while held, and an exploded one never shows it, whatever
	/// the base condition says.
	/// </summary>
	protected override bool IndicatorIconShownCondition()
	{
		bool output = BaseIndicatorIconShownCondition();

		//In addition to de-emphasizing the icon being doing anything when it is split, complicatedly we don't want it to "flip back"/confuse just
		//before exploded cam or in exploded cam. When that's the case, don't show. 
		if (BodySplitFromHead_)
		{
			output = IsGrabLocked_;
		}

		if(output && exploded_)
		{
			output = false;
		}

		return output;
	}
	#endregion
	#endregion
}

/// <summary>
/// Running variant of the mimic.
/// </summary>
public class FieldEnemyMimicRun : FieldEnemyMimic
{
	#region methods
	#region get/set
	/// <summary>
	/// Running mimic: same detonation behaviour with its own enemy type, flagged as a runner,
	/// though CanRun_ still stops it once split.
	/// </summary>
	public override FieldEnemyBase.EnemyType EnemyType_ { get { return FieldEnemyBase.EnemyType.MimicRun; } }

	public override bool Runner_
	{
		get
		{
			return true;
		}
	}

	protected override bool UsesFallHelp_
	{
		get
		{
			//No fall help once split or while recovering from the ground
			return !BodySplitFromHead_ && !GroundRecovering_;
		}
	}
	#endregion
	#endregion
}
