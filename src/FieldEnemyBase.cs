/*
 * Runs the shared life of a pooled field enemy that can be grabbed by a lock target, dropped into
 * a cauldron and cooked. Setup prepares it once from the pool, PlaceOnStage drops it onto the
 * stage with a respawn fall, and each Update and FixedUpdate drives grab locking, ground recovery,
 * knockback, despawning and the cooking and respawn sequences until it is checked back into the
 * pool. The base class owns these state machines and calls the Override and Additional hooks that
 * subclasses supply. Collisions and triggers arrive through CollisionEnter, CollisionStay,
 * TriggerEnter and TriggerStay, which feed fall-over, repulsion and the cauldron check that starts
 * cooking. The grab lock, ground recovery and both sequences share the transform, the rigidbody
 * and the collider layers, and Dying_ and Respawning_ suspend the first two while a sequence runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public abstract class FieldEnemyBase : MonoBehaviour {
	
	#region Constants
	/// <summary>
	/// Added to the enemy position when placing the main cooked-score effect, so it appears one
	/// unit above the body.
	/// </summary>
	protected readonly static Vector3 CookingScoreEffectOffset_ = new Vector3(0f, 1f, 0f);
	
	/// <summary>
	/// Seconds taken to slide from the grab point to the lock target; with 0.25 s remaining, the
	/// lerp fraction in Update is 1 - 0.25/0.5 = 0.5.
	/// </summary>
	protected const float EnteringGrabLockDuration_ = 0.5f;
	/// <summary>
	/// Maximum degrees turned toward the lock target's rotation per Update call, so the turn speed
	/// follows the frame rate.
	/// </summary>
	protected const float LerpRotMaxDegreesDelta_ = 4f;
	
	/// <summary>
	/// Bounds of the random time, in seconds, spent in Panicking before rolling over;
	/// BeginGroundRecovery draws a fresh value from 4 to 6 each time.
	/// </summary>
	protected const float GroundRecoveryPanickingDurationMin_ = 4f;
	protected const float GroundRecoveryPanickingDurationMax_ = 6f;
	/// <summary>
	/// Seconds each for the Rolling and StartStanding phases of ground recovery.
	/// </summary>
	protected const float RecoveryDuration_ = 0.5f;
	protected const float StandingDuration_ = 1f;
	/// <summary>
	/// Seconds the enemy must stay past the upright threshold before CrossedNotRecoveringThreshold
	/// reports a crossing.
	/// </summary>
	protected const float NotRecoveringThresholdDuration_ = 0.5f;
	/// <summary>
	/// Head pitches in degrees for SetHeadBack: the recovery value bends the head further back
	/// during the roll, and it is eased back to the normal value while beginning to stand.
	/// </summary>
	protected const float NormalHeadBackXDegrees_ = -10f;
	protected const float RecoveryHeadBackXDegrees_ = -50f;
	/// <summary>
	/// Standing crawl: during Standing the body moves 0.5 units forward, and its progress is
	/// remapped with the 0.3 and 0.8 bounds by TweenExt.TToSubspace before easing.
	/// </summary>
	protected const float StandingCrawlTSubspaceStart_ = 0.3f;
	protected const float StandingCrawlTSubspaceEnd_ = 0.8f;
	protected const float StandingCrawlDistance_ = 0.5f;
	protected const float IsGroundedDeconfirmDuration_ = 0.2f;
	
	/// <summary>
	/// A repulsor with a rigidbody moving at 2 units per second gives an impulse of 2.5 * 2 = 5 in
	/// CheckForRepulsion. The 0.1 s cooldown counts fixed time and applies only when
	/// UseRepulsorCooldown_ is true.
	/// </summary>
	protected const float RepulsorHitMagnitudeMultiplier_ = 2.5f;
	protected const float RepulsorCooldownDuration_ = 0.1f;
	
	/// <summary>
	/// Seconds after release from the grab lock during which DroppedByClaw_ holds and a cauldron
	/// contact starts cooking.
	/// </summary>
	protected const float DropCookableDuration_ = 2f;
	
	/// <summary>
	/// Cooking plays the animator at double speed, and Reset restores the regular speed.
	/// </summary>
	protected const float RegularAnimationSpeed_ = 1f;
	protected const float CookingAnimationSpeed_ = 2f;
	/// <summary>
	/// Vertical offsets from the cauldron's death sequence point: the rise peak sits 0.25 above it,
	/// and the sink ends 1.5 below it.
	/// </summary>
	protected const float CookingRiseOffset_ = 0.25f;
	protected const float CookingSinkOffset_ = -1.5f;
	/// <summary>
	/// Number of Rise phases; with 2, the sequence runs EnteringPosition, Rise, Fall, Rise, Sink.
	/// </summary>
	protected const int TimesToRise_ = 2;
	/// <summary>
	/// Seconds per death sequence state, indexed by DeathSequenceState. NotDead's 0 is never
	/// divided by, because UpdateDeathSequence returns early when not dying. A whole run lasts 0.25
	/// + 0.5 + 0.5 + 0.5 + 1 = 2.75 s.
	/// </summary>
	protected static float[] DeathSequenceStateDuration_ = new float[(int)DeathSequenceState.DeathSequenceStates]{
		0f, 0.25f, 0.5f, 0.5f, 1f,
	};
	/// <summary>
	/// Scale reached by the end of EnteringPosition, starting from the scale held when cooking
	/// began.
	/// </summary>
	protected static readonly Vector3 DeathSequenceScale_ = 0.8f * Vector3.one;
	/// <summary>
	/// Delay in seconds between the main score effect and the order bonus effect.
	/// </summary>
	protected const float DeathSequenceOrderScoreEffectDelayDuration_ = 1f;
	
	/// <summary>
	/// The respawn drop starts at y = 10 above the target's x and z. Dust is placed at y = 0 once
	/// the fall passes 45 percent of its time, and the impact sound plays after 40 percent.
	/// </summary>
	protected const float RespawnFallFromHeight_ = 10f;
	protected const float RespawnLandingDustY_ = 0f;
	protected const float RespawnFallingReleaseDustTVal_ = 0.45f;
	protected const float RespawnPlayImpactSETVal_ = 0.4f;
	/// <summary>
	/// Seconds per respawn state, indexed by RespawnSequenceState: one second of falling, then 0.1
	/// s of landing before Reset.
	/// </summary>
	protected static float[] RespawnSequenceStateDuration_ = new float[(int)RespawnSequenceState.RespawnSequenceStates]{
		0f, 1f, 0.1f,
	};
	
	/// <summary>
	/// Once its y drops below this, Update returns the enemy to its pool with diedFromFalling set.
	/// </summary>
	protected const float DespawnHeight_ = -10f;
	
	/// <summary>
	/// Seconds over which UpdateSettingHeadBackGradual eases the head pitch back to
	/// headBackXDegrees_.
	/// </summary>
	protected const float SettingHeadBackGradualDuration_ = 0.5f;
	
	/// <summary>
	/// A cauldron wall hit with no rigidbody on the wall gives an impulse of 2.5 only when the
	/// enemy is more than 1 unit horizontally from the wall's root; closer than that, the impulse
	/// is zero.
	/// </summary>
	protected const float CauldronWallUseRepulsorForceRad_ = 1f;
	protected const float CauldronWallRepulsorForceMag_ = 2.5f;
	
	/// <summary>
	/// Impulse for a stalagmite knock-up, applied only while grounded.
	/// </summary>
	protected const float StalagmiteKnockUpImpulse_ = 6f;
	
	/// <summary>
	/// JudgeIfReadyToStandUp accepts a body speed under 0.1 even when the rigidbody is awake.
	/// </summary>
	protected const float JudgeReadyToStandAbsVelocity_ = 0.1f;
	/// <summary>
	/// GetKnockedBackByMole pushes only enemies within 0.5 units horizontally of the mole, with an
	/// impulse of 7.5.
	/// </summary>
	protected const float DigUpMoveOutOfHoleKnockForceMinHorizDist_ = 0.5f;
	protected const float DigUpMoveOutOfHoleKnockForceImpulse_ = 7.5f;
	
	/// <summary>
	/// Margins passed per stage wall to TransformRingOutInDirection in FixedUpdateFallHelp: 1 for
	/// left and right, 0.25 for bottom and 0 for top. The help force is scaled by the fixed step,
	/// so with a 0.02 s step each push is 400 * 0.02 = 8.
	/// </summary>
	protected const float RingOutFallJudgementModLeftRight_ = 1f;
	protected const float RingOutFallJudgementModBottom_ = 0.25f;
	protected const float RingOutFallJudgementModTop_ = 0f;
	protected const float RingOutFallHelpForceMag_ = 400f;
	
	#endregion
	
	#region Static Data
	
	/// <summary>
	/// Indexed by (int)EnemyType, so entries must stay in the enum's order and the length must
	/// equal EnemyTypes. NeedsRunPathData_ reads it to decide whether PlaceOnStage loads waypoints.
	/// </summary>
	public static readonly bool[] NeedsRunPathDefine_ = new bool[(int)EnemyType.EnemyTypes]{
		false, // Ogre walk to target, dump into cauldron
		true, // OgreRun run around run path, will get attacked by mole
		true, // Decap run around run path and try to jump onto player
		false, // Chubby walk to target and puke
		true, // ChubbyRoll run around run path, will get attacked by mole
		true, // Mole will run around the various hole targets and tries to ruin the order
		false, // Mimic walk to target, dump into cauldron
		true, // MimicRun run around run path, will get attacked by mole
		false, // Spring stays on the throwing device, can't be caught by the claw and will shoot itself out
		true, // SpringJump, will get attacked by mole
		false, // Spring wiggle about, will get attacked by mole
		false, // Ogre^2 walk to target, dump into cauldron
		false, // Ogre^3 walk to target, dump into cauldron
	};
	
	public static readonly Quaternion DefaultRotation_ = Quaternion.Euler(0f, 180f, 0f);
	
	/// <summary>
	/// This vector is not normalised; its length is about 0.866, so RejectFromCauldron's default
	/// force of 2 gives an impulse of about 1.73 toward positive x, y and z.
	/// </summary>
	protected static readonly Vector3 RejectFromCauldronDirection_ = new Vector3(0.5f, 0.5f, 0.5f);
	
	#endregion
	
	#region Enums
	
	/// <summary>
	/// Values index NeedsRunPathDefine_ and select icon names. EnemyTypes is the count, and
	/// Undefined lies past it.
	/// </summary>
	public enum EnemyType {
		Ogre = 0,
		OgreRun = 1,
		Decap = 2,
		Chubby = 3,
		ChubbyRoll = 4,
		Mole = 5,
		Mimic = 6,
		MimicRun = 7,
		Spring = 8,
		SpringJump = 9,
		SpringWiggle = 10,
		Ogre2 = 11,
		Ogre3 = 12,
		
		EnemyTypes = 13,
		Undefined = 14,
	}
	
	/// <summary>
	/// SetAnimation sends these as the integer "anim" parameter to the animator, so the values must
	/// match the animator's transitions.
	/// </summary>
	protected enum AnimationType {
		Idle = 0,
		Grabbed = 1,
		Standing = 2,
		Running = 3,
		BeginStanding = 4,
		Telegraph = 5, // Mole
		HeadIn = 6, // Mole
		HeadOut = 7, // Mole
		Jump = 8, // Spring
		Stagger = 9, // Chubby
		LookAround = 10, // Mimic
		Walk = 11, // Mimic
		Swim = 12, // Mimic
		Shake = 13, // Mimic
		JumpWait = 14, // Spring
		
		AnimationTypes = 15,
		Undefined = 16,
	}
	
	/// <summary>
	/// EnterGrabLockStatus sets EnteringGrabLock, and Update moves it to GrabLocked when the slide
	/// ends. ExitGrabLockStatus returns it to Ungrabbed only from GrabLocked.
	/// </summary>
	protected enum GrabLockStatus {
		Ungrabbed = 0,
		EnteringGrabLock,
		GrabLocked,
		EscapingGrabLock,
		
		GrabLockStatuses,
		Undefined = 5,
	}
	
	/// <summary>
	/// Recovery runs Dropped, Panicking, Rolling, StartStanding, BeginStanding and Standing, then
	/// ends at NotRecovering. GroundRecovering_ counts only the states after Dropped.
	/// </summary>
	public enum GroundRecoveryState {
		NotRecovering = 0,
		Dropped,
		Panicking,
		Rolling,
		StartStanding,
		BeginStanding,
		Standing,
		
		GroundRecoveryStates,
		Undefined,
	}
	
	/// <summary>
	/// States advance by adding one to the value, so their order matters; UpdateDeathSequence
	/// redirects the steps after Rise so that it loops back for another rise.
	/// </summary>
	protected enum DeathSequenceState {
		NotDead = 0,
		EnteringPosition,
		Rise,
		Fall,
		Sink,
		
		DeathSequenceStates,
		Undefined,
	}
	
	/// <summary>
	/// Advanced by adding one; reaching RespawnSequenceStates triggers Reset, which sets
	/// NotRespawning.
	/// </summary>
	protected enum RespawnSequenceState {
		NotRespawning = 0,
		Falling,
		Landing,
		
		RespawnSequenceStates,
		Undefined,
	}
	
	#endregion
	
	#region Unity Editor Mapped Variables
	
	public Transform HeadRotatePoint_;
	public Animator BodyAnimator_;
	public Collider PhysicalBodyCollider_;
	public Rigidbody BodyRigidbody_;
	
	// Kinematic Mesh Colliders
	public Transform lockJudgementTarget_;
	public Collider kinematicHeadCollider_; // A separate mesh collider so that the head and body sockets can have one collider component while using head [Enemy] layer and body [EnemyUngrabbable] layer
	public Collider kinematicBodyCollider_;
	
	#endregion
	
	#region Misc Variables
	/// <summary>
	/// Pool slot given in Setup; -1 until then.
	/// </summary>
	protected int checkOutId_ = -1;
	protected EnemyPool enemyPool_;
	
	protected ClawGameMain gameMain_;
	
	protected bool canBeGrabLocked_ = true;
	protected GrabLockStatus grabLockStatus_ = GrabLockStatus.Ungrabbed;
	/// <summary>
	/// Counts down from EnteringGrabLockDuration_ while the enemy slides into the lock.
	/// </summary>
	protected float grabLockStatusTimer_ = 0f;
	protected Transform lockTargetTransform_ = null;
	/// <summary>
	/// Offset from the enemy to the lock target when the grab began. Update subtracts it from the
	/// target's current position, so the slide's start point follows a moving target.
	/// </summary>
	protected Vector3 lockTargetInitialOffset_ = Vector3.zero;
	protected bool grabLockAllowedToRotate_ = false;
	
	protected RunPath runPath_;
	protected Transform[] waypoints_;
	/// <summary>
	/// Index into waypoints_ of the waypoint being run toward.
	/// </summary>
	protected int nextWaypoint_ = 0;
	
	protected float lastGroundContactTime_ = 0f;
	
	/// <summary>
	/// Set by floor contact and by the end of the respawn fall; cleared when knocked into the air
	/// or released from the grab. It gates standing up and boss shakes.
	/// </summary>
	public bool isGrounded_ = true;
	
	protected Collider physicalHeadCollider_;
	/// <summary>
	/// Random Panicking length, drawn in BeginGroundRecovery.
	/// </summary>
	protected float panickingDuration_ = 4f;
	
	/// <summary>
	/// Pose restored by Reset(); recorded in Setup and again in PlaceOnStage.
	/// </summary>
	protected Vector3 initialPos_ = Vector3.zero;
	protected Quaternion initialRot_ = Quaternion.identity;
	protected Vector3 initialScale_ = Vector3.one;
	
	protected bool hasBeenUsed_ = false;
	
	/// <summary>
	/// Set once gameMain_.AlertEnemyDestroyed has been called, so ReturnToPool does not send the
	/// alert again after the death sequence has sent it.
	/// </summary>
	protected bool alertedEnemyDestroyed_ = false;
	
	protected EnemyIndicatorIcon indicatorIcon_;
	
	/// <summary>
	/// Resting head pitch; every head easing returns to this value.
	/// </summary>
	protected float headBackXDegrees_ = NormalHeadBackXDegrees_;
	
	protected SimpleShadow shadowHead_;
	protected SimpleShadow shadowBody_;
	
	protected DeathSequenceState deathSequenceState_ = DeathSequenceState.NotDead;
	protected float deathSequenceTimer_ = 0f;
	/// <summary>
	/// Cauldron the enemy is being cooked in; its DeathSequencePoint_ anchors every death sequence
	/// position.
	/// </summary>
	protected Cauldron deathSequenceCauldron_;
	protected Vector3 deathSequenceInitPos_ = Vector3.zero;
	protected Quaternion deathSequenceInitRot_ = Quaternion.identity;
	protected Vector3 deathSequenceInitScale_ = Vector3.one;
	protected int deathSequenceRiseCount_ = 0;
	protected bool deathSequencePlayedFanfare_ = false;
	
	/// <summary>
	/// Order bonus returned by gameMain_.AddEnemyScore; zero suppresses the second score effect.
	/// </summary>
	protected int deathSequenceReturnedOrderBonusValue_ = 0;
	/// <summary>
	/// World Y of the main score effect, reused so the order bonus effect appears at the same
	/// height.
	/// </summary>
	protected float deathSequenceScoreEffectY_ = 0f;
	protected bool deathSequenceShownMainScoreEffect_ = false;
	protected bool deathSequenceShownOrderScoreEffect_ = false;
	protected float deathSequenceOrderScoreEffectDelayTimer_ = 0f;
	
	/// <summary>
	/// True only if the score was added when cooking began; it gates both score effects.
	/// </summary>
	protected bool deathSequenceAbleToAddScore_ = false;
	
	/// <summary>
	/// When true, the enemy is kinematic and yaw-only while upright, and stands itself back up
	/// after falling. When false, BeginGroundRecovery only plays the fall-over animation, and the
	/// enemy stays in Dropped.
	/// </summary>
	public bool GroundRecoverer_ = true;
	protected GroundRecoveryState groundRecoveryState_ = GroundRecoveryState.Undefined;
	/// <summary>
	/// The ground recovery state is copied here each Update; as a public field, Unity shows it in
	/// the Inspector.
	/// </summary>
	public GroundRecoveryState DEBUG_DISPLAY_GROUND_RECOVERY_STATE_ = GroundRecoveryState.Undefined;
	protected bool initialisedSeekRecoveryPosition_ = false;
	protected float groundRecoveryTimer_ = 0f;
	protected float recoveringThresholdTimer_ = 0f;
	protected Transform headMesh_;
	/// <summary>
	/// Rotation applied on top of seekRecoveryPositionInitRot_ during Rolling and StartStanding; it
	/// is recomputed at the start of each of those phases.
	/// </summary>
	protected Quaternion fromToRotation_ = Quaternion.identity;
	protected Quaternion seekRecoveryPositionInitRot_ = Quaternion.identity;
	protected Vector3 seekRecoveryPositionInitPos_ = Vector3.zero;
	
	/// <summary>
	/// Whether a runner picks random waypoints or follows them in order; PlaceOnStage overwrites
	/// it.
	/// </summary>
	public bool RunRandom_ = true;
	/// <summary>
	/// Horizontal distance under which a waypoint counts as reached.
	/// </summary>
	public float WaypointSatisfiedDistance_ = 0.25f;
	
	/// <summary>
	/// Each fixed step slerps a fraction DeltaTurn_ * step of the way to the target heading, which
	/// is 0.15 with a 0.02 s step. The forward force per step is RunSpeed_ * step, which is 4 with
	/// a 0.02 s step.
	/// </summary>
	public float DeltaTurn_ = 7.5f;
	public float RunSpeed_ = 200f;

	/// <summary>
	/// Points passed to AddEnemyScore and to the score effect when the enemy is cooked.
	/// </summary>
	public int ScoreValue_ = 100;
	
	protected bool fallOverAllowed_ = true;
	
	protected RespawnSequenceState respawnSequenceState_ = RespawnSequenceState.NotRespawning;
	protected float respawnSequenceTimer_ = 0f;
	/// <summary>
	/// Landing point of the respawn fall; the fall starts straight above it, at
	/// RespawnFallFromHeight_.
	/// </summary>
	protected Vector3 respawnFallTarget_ = Vector3.zero;
	protected Vector3 respawnSequenceInitPos_ = Vector3.zero;
	protected bool respawnReleasedDust_ = false;
	protected bool playedRespawnImpactSound_ = false;
	
	/// <summary>
	/// Threshold on the dot product of the body's forward axis with world up. Above 0.8, the
	/// recovery roll turns 180 degrees about the body's own up axis instead of turning forward to
	/// point down.
	/// </summary>
	public float OnBackDegreeForSidewaysRoll_ = 0.8f;
	
	protected Vector3 lastUpdateRespawnPosRef_ = Vector3.zero;
	
	/// <summary>
	/// BeginStanding lasts 0.3 s, and Rolling lowers the body to StartStandingHeight_. Standing
	/// first places the body at EndStandingHeight_, 1.24 units opposite its forward axis.
	/// </summary>
	public float BeginStandingDuration_ = 0.3f;
	public float EndStandingBackOffset_ = -1.24f;
	public float StartStandingHeight_ = -0.117567f;
	public float EndStandingHeight_ = 1.042433f;
	
	/// <summary>
	/// State for UpdateSettingHeadBackGradual: the start pitch of the ease back to
	/// headBackXDegrees_ and the time elapsed in it.
	/// </summary>
	protected bool settingHeadBackGradual_ = false;
	protected float settingHeadBackGradualTimer_ = 0f;
	protected float settingHeadBackGradualInitDegrees_ = 0f;
	
	/// <summary>
	/// Starts at the full window, so a fresh enemy does not count as dropped by the claw.
	/// </summary>
	protected float timeSinceClawRelease_ = DropCookableDuration_;
	
	/// <summary>
	/// After an impulse, this blocks further repulsor impulses for RepulsorCooldownDuration_, when
	/// the subclass enables cooldowns.
	/// </summary>
	protected bool repulsorCoolingDown_ = false;
	protected float repulsorCoolingDownTimer_ = 0f;
	#endregion
	
	#region Properties
	/// <summary>
	/// Subclass identity; it also indexes NeedsRunPathDefine_.
	/// </summary>
	public abstract EnemyType EnemyType_{
		get;
	}
	/// <summary>
	/// Y coordinate set by PlaceOnStage before it records the initial pose.
	/// </summary>
	protected abstract float BaseYValue_ {
		get;
	}
	public int CheckOutId_{
		get {
			return checkOutId_;
		}
	}
	/// <summary>
	/// World position of the lock judgement target, which the head shadow also follows.
	/// </summary>
	public Vector3 LockJudgementPos_ {
		get {
			return lockJudgementTarget_.position;
		}
	}
	/// <summary>
	/// True from BeginDeathSequence until CompleteDeathSequence. While it holds, Update and
	/// FixedUpdate skip grab locking, ground recovery and fall help, and CollisionEnter ignores
	/// contacts.
	/// </summary>
	public bool Dying_ {
		get {
			return DeathSequenceState.NotDead != deathSequenceState_;
		}
	}
	public virtual bool Respawning_ {
		get {
			return RespawnSequenceState.NotRespawning != respawnSequenceState_;
		}
	}
	public bool GroundRecovering_ {
		get {
			return GroundRecoveryState.NotRecovering != groundRecoveryState_ && GroundRecoveryState.Dropped != groundRecoveryState_;
		}
	}
	public bool IsGrabLocked_ {
		get {
			return GrabLockStatus.GrabLocked == grabLockStatus_;
		}
	}
	public bool CanBeGrabLocked_ {
		get {
			return canBeGrabLocked_;
		}
	}
	public bool HasBeenUsed_ {
		get {
			return hasBeenUsed_;
		}
	}
	public virtual bool CanBeRollingTarget_ {
		get {
			return true;
		}
	}
	
	/// <summary>
	/// Setting true removes all rigidbody constraints so the body can tumble; false freezes
	/// rotation about X and Z, leaving only yaw.
	/// </summary>
	protected virtual bool FallOverAllowed_ {
		get {
			return fallOverAllowed_;
		}
		set {
			fallOverAllowed_ = value;
			if(fallOverAllowed_) {
				BodyRigidbody_.constraints = RigidbodyConstraints.None;
			}
			else {
				BodyRigidbody_.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
			}
		}
	}
	/// <summary>
	/// Swaps between two collider sets. True puts the physical head and body colliders on the head
	/// and body layers as solid colliders and moves the kinematic ones to NoCollisions. False does
	/// the reverse, turning the physical colliders into triggers. Nothing changes when
	/// SwitchCollisionLayers returns false.
	/// </summary>
	protected virtual bool PhysicalCollidersEnabled_ {
		set {
			if(SwitchCollisionLayers()) {
				if(value) {
					physicalHeadCollider_.gameObject.layer = LayerMask.NameToLayer(HeadLayerName());
					PhysicalBodyCollider_.gameObject.layer = LayerMask.NameToLayer(BodyLayerName());
					physicalHeadCollider_.isTrigger = false;
					PhysicalBodyCollider_.isTrigger = false;
				}
				else {
					physicalHeadCollider_.gameObject.layer = LayerMask.NameToLayer(Layers.NoCollisions);
					PhysicalBodyCollider_.gameObject.layer = LayerMask.NameToLayer(Layers.NoCollisions);
					physicalHeadCollider_.isTrigger = true;
					PhysicalBodyCollider_.isTrigger = true;
				}
				KinematicCollidersEnabled_ = !value;
			}
		}
	}
	/// <summary>
	/// Null checks let either kinematic collider be absent.
	/// </summary>
	protected virtual bool KinematicCollidersEnabled_ {
		set {
			if(SwitchCollisionLayers()) {
				if(null != kinematicHeadCollider_) {
					if(value) {
						kinematicHeadCollider_.gameObject.layer = LayerMask.NameToLayer(HeadLayerName());
					}
					else {
						kinematicHeadCollider_.gameObject.layer = LayerMask.NameToLayer(Layers.NoCollisions);
					}
				}
				if(null != kinematicBodyCollider_) {
					if(value) {
						kinematicBodyCollider_.gameObject.layer = LayerMask.NameToLayer(BodyLayerName());
					}
					else {
						kinematicBodyCollider_.gameObject.layer = LayerMask.NameToLayer(Layers.NoCollisions);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Recovery updates are skipped whenever a subclass reports false.
	/// </summary>
	protected virtual bool AboveGround_ {
		get {
			return true;
		}
	}
	
	/// <summary>
	/// The enemy can be cooked only when it is not dying, not respawning and not in the active
	/// ground recovery states.
	/// </summary>
	protected virtual bool IsCookable_ {
		get {
			return !Dying_ && !Respawning_ && !GroundRecovering_;
		}
	}
	
	/// <summary>
	/// True for two seconds after the grab lock is released; for example, 1.5 s after release,
	/// timeSinceClawRelease_ is 1.5, which is less than 2.
	/// </summary>
	protected bool DroppedByClaw_ {
		get {
			return timeSinceClawRelease_ < DropCookableDuration_;
		}
	}
	
	protected virtual bool CanRun_ {
		get {
			return true;
		}
	}
	protected virtual bool UseRepulsorCooldown_ {
		get {
			return false;
		}
	}
	
	protected virtual float NotRecoveringThresholdDegree_ {
		get {
			return 0.975f;
		}
	}
	
	/// <summary>
	/// Setup calls Reset only when this is true.
	/// </summary>
	protected virtual bool ResetOnFirstFrame_ {
		get {
			return true;
		}
	}
	
	public virtual bool SingleUseType_ {
		get {
			return true;
		}
	}
	
	public virtual bool Runner_ {
		get {
			return false;
		}
	}
	
	public bool NeedsRunPathData_ {
		get {
			return NeedsRunPathDefine_[(int)EnemyType_];
		}
	}
	
	protected virtual Quaternion DeathSequencePointRotation_ {
		get {
			return deathSequenceCauldron_.DeathSequencePoint_.rotation;
		}
	}
	
	protected virtual float RejectFromCauldronForce_ {
		get {
			return 2f;
		}
	}
	
	/// <summary>
	/// Score shown on a newly checked-out indicator icon.
	/// </summary>
	protected virtual int IndicatorIconInitialScoreValue_ {
		get {
			return ScoreValue_;
		}
	}
	
	protected virtual float PreventRunHeight_ {
		get {
			return 0.5f;
		}
	}
	
	/// <summary>
	/// Enables FixedUpdateFallHelp.
	/// </summary>
	protected virtual bool UsesFallHelp_ {
		get {
			return false;
		}
	}
	
	/// <summary>
	/// Always false while dying, whatever the subclass adds.
	/// </summary>
	public bool CanBeAddedToOrderList_ {
		get {
			return !Dying_ && CanBeAddedToOrderListAdditional_;
		}
	}
	
	protected virtual bool CanBeAddedToOrderListAdditional_ {
		get {
			return true;
		}
	}
	#endregion

	#region Abstract Methods

	/// <summary>
	/// Hooks for subclasses: the four abstract ones run from Setup, Reset, Update and FixedUpdate,
	/// and the virtual ones default to doing nothing or to the base behaviour.
	/// </summary>
	protected abstract void OverrideAwake();
	protected abstract void OverrideReset();
	protected abstract void OverrideUpdate();
	protected abstract void OverrideFixedUpdate();
	protected virtual void OverrideEnterGrabLockStatus() {}
	protected virtual void OverrideExitGrabLockStatus() {}
	protected virtual void OverrideBeginDeathSequence(){}
	protected virtual void OverrideUpdateDeathSequence(){}
	protected virtual void OverrideBeginRespawnSequence(){}
	
	protected virtual string HeadLayerName() {
		return Layers.Enemy;
	}
	protected virtual string BodyLayerName() {
		return Layers.EnemyNonGrabbable;
	}
	
	/// <summary>
	/// Layers whose contact knocks the enemy over in CheckForRepulsion: claw legs, other enemies
	/// and their split parts, repulsors and the cauldron wall.
	/// </summary>
	protected virtual bool IsFallOverLayer(string layerName) {
		return Layers.ClawLowerLeg == layerName 
		   || Layers.ClawUpperLeg == layerName
		   || Layers.Enemy == layerName
		   || Layers.EnemyNonGrabbable == layerName
		   || Layers.EnemySplitBody == layerName
		   || Layers.EnemySplitHead == layerName
		   || Layers.EnemyClawRepulsor == layerName
		   || Layers.CauldronWall == layerName
		   || Layers.EnemySplitBodyDecap == layerName
		   || Layers.EnemySplitHeadDecap == layerName
		   || Layers.EnemyNonGrabbable == layerName;
	}
	protected virtual void SetFallOverAnimation() {
		SetAnimation(FallOverAnimation());
	}
	protected virtual void SetIdleAnimation() {
		SetAnimation(AnimationType.Idle);
	}
	protected virtual AnimationType FallOverAnimation() {
		return AnimationType.Grabbed;
	}
	protected virtual bool SwitchCollisionLayers() {
		return true;
	}
	protected virtual void AdditionalOnFallover() {}
	
	protected virtual void AdditionalOnBeginGroundRecovery() {}
	protected virtual void AdditionalOnCompletedGroundRecovery() {}
	protected virtual void AdditionalCollisionEnterEarly(CollisionCatch collisionCatch, string collidedLayerName) {}
	protected virtual void AdditionalCollisionEnter(CollisionCatch collisionCatch, string collidedLayerName) {}
	
	/// <summary>
	/// The default takes the first Collider on this object as the physical head collider.
	/// </summary>
	protected virtual Collider GetPhysicalHeadCollider() {
		return GetComponent<Collider>();
	}
	
	/// <summary>
	/// Pool hooks: checking in hides the object, and checking out shows it.
	/// </summary>
	protected virtual void OverrideCheckIn() {
		gameObject.SetActive(false);
	}
	
	protected virtual void OverrideCheckOut() {
		gameObject.SetActive(true);
	}
	
	protected virtual Quaternion PlaceOnStageRotation() {
		return transform.rotation;
	}
	protected virtual void OverridePlaceEnemyOnStage(){}
	
	protected virtual void AdditionalOnReceiveBossAttackShake() {}
	
	protected virtual void OverrideCompleteDeathSequence() {}
	
	protected virtual void OverrideOnDestroy() {}
	
	#endregion
	/// <summary>
	/// Advances cooking each Update. The timer is clamped to the current state's duration, giving a
	/// 0 to 1 fraction that eases the transform; when a state ends, the index goes up by one and
	/// the switch below redirects it. Traced: EnteringPosition ends, Rise begins and the main score
	/// effect shows. Rise ends with the count at 1, so Fall follows. Fall would step to Sink but is
	/// sent back to Rise. The second Rise ends with the count at 2 and goes to Sink, and the end of
	/// Sink completes the sequence.
	/// </summary>
	protected virtual void UpdateDeathSequence() {
		if(!Dying_) {
			return;
		}
		bool endState = false;
		float stateT = 0f;
		
		deathSequenceTimer_ += Time.deltaTime;
		
		// Clamping discards the leftover time, so each state starts from zero on the next frame.
		if(deathSequenceTimer_ >= DeathSequenceStateDuration_[(int)deathSequenceState_]) {
			deathSequenceTimer_ = DeathSequenceStateDuration_[(int)deathSequenceState_];
			endState = true;
		}
		
		stateT = deathSequenceTimer_ / DeathSequenceStateDuration_[(int)deathSequenceState_];
		
		// Runs every cooking frame; the delay only starts counting once the main score effect has
		// been shown.
		DeathSequenceCountdownToOrderEffect();
		
		Vector3 postCauldronRisenPos = deathSequenceCauldron_.DeathSequencePoint_.position;
		postCauldronRisenPos.y += CookingRiseOffset_;
		Vector3 postCauldronFallenPos = deathSequenceCauldron_.DeathSequencePoint_.position;
		postCauldronFallenPos.y += CookingSinkOffset_;
		
		switch(deathSequenceState_) {
		case DeathSequenceState.EnteringPosition:
			// Smoothstep glides the enemy from the pose held when cooking started into the
			// cauldron point, while shrinking it to DeathSequenceScale_.
			stateT = TweenExt.SmoothStep(stateT);
			transform.position = Vector3.Lerp(deathSequenceInitPos_, deathSequenceCauldron_.DeathSequencePoint_.position, stateT);
			transform.rotation = Quaternion.Slerp(deathSequenceInitRot_, DeathSequencePointRotation_, stateT);
			transform.localScale = Vector3.Lerp(deathSequenceInitScale_, DeathSequenceScale_, stateT);
			break;
		case DeathSequenceState.Rise:
			// The cooking sound plays once per cooking, on the first Rise frame.
			if(!deathSequencePlayedFanfare_) {
				SoundManager.Instance.PlaySE(SoundManager.SEType.CookEnemy, transform.position, false);
				deathSequencePlayedFanfare_ = true;
			}
			stateT = TweenExt.EaseInOutSine(stateT, 0f, 1f, 1f);
			transform.rotation = DeathSequencePointRotation_;
			transform.position = Vector3.Lerp(deathSequenceCauldron_.DeathSequencePoint_.position, postCauldronRisenPos, stateT);
			break;
		case DeathSequenceState.Fall:
			stateT = TweenExt.EaseInOutSine(stateT, 0f, 1f, 1f);
			transform.rotation = DeathSequencePointRotation_;
			transform.position = Vector3.Lerp(postCauldronRisenPos, deathSequenceCauldron_.DeathSequencePoint_.position, stateT);
			break;
		case DeathSequenceState.Sink:
			stateT = TweenExt.EaseInOutSine(stateT, 0f, 1f, 1f);
			transform.rotation = DeathSequencePointRotation_;
			// Sink always follows a Rise, so it starts from the risen height and drops to 1.5
			// below the point.
			transform.position = Vector3.Lerp(postCauldronRisenPos, postCauldronFallenPos, stateT);
			break;
		}
		// Runs after the base pose is set, so changes it makes to the transform stand for this
		// frame.
		OverrideUpdateDeathSequence();
		
		if(endState) {
			deathSequenceTimer_ = 0f;
			deathSequenceState_ = (DeathSequenceState)((int)deathSequenceState_ + 1);
			switch(deathSequenceState_) {
			case DeathSequenceState.Rise:
				DeathSequenceShowMainScoreEffect();
				break;
			case DeathSequenceState.Fall:
				// The count separates the two Rises: after the first it is 1 and another Fall
				// follows; after the second it reaches TimesToRise_ and Sink follows.
				deathSequenceRiseCount_++;
				if(deathSequenceRiseCount_ < TimesToRise_) {
					deathSequenceState_ = DeathSequenceState.Fall;
				}
				else {
					deathSequenceState_ = DeathSequenceState.Sink;
				}
				break;
			case DeathSequenceState.Sink:
				// Reaching Sink here means a Fall has just ended, so the state is sent back to
				// Rise; the real Sink is entered only from the Rise branch above.
				deathSequenceState_ = DeathSequenceState.Rise;
				break;
			case DeathSequenceState.DeathSequenceStates:
				CompleteDeathSequence();
				break;
			}
		}
	}
	/// <summary>
	/// Tells the cauldron and the game that cooking is done, clears the dying state, lets the
	/// subclass react, then returns the enemy to the pool. The destroyed alert was already sent
	/// when the first Rise began, so ReturnToPool skips it.
	/// </summary>
	protected void CompleteDeathSequence() {
		deathSequenceCauldron_.EndCooking();
		
		gameMain_.CookEnemy(this);
		
		deathSequenceState_ = DeathSequenceState.NotDead;
		OverrideCompleteDeathSequence();
		
		ReturnToPool(false);
	}
	/// <summary>
	/// diedFromFalling is passed on to AlertEnemyDestroyed; alertedEnemyDestroyed_ makes that alert
	/// fire at most once.
	/// </summary>
	protected void ReturnToPool(bool diedFromFalling) {
		CheckInIndicatorIcon(); // might not be gone yet since grab boundary collider is on a delay for detecting an enemy that has just fallen over, or in the hand
		
		if(!alertedEnemyDestroyed_) {
			gameMain_.AlertEnemyDestroyed(this, diedFromFalling);
			alertedEnemyDestroyed_ = true;
		}
		CheckIn();
	}
	/// <summary>
	/// Places the enemy straight above targetPos at RespawnFallFromHeight_, makes it kinematic and
	/// leaves the motion to UpdateRespawnSequence; targetPos keeps its own height as the landing
	/// point.
	/// </summary>
	protected virtual void BeginRespawnSequence(Vector3 targetPos, Quaternion rot) {
		SetAnimation(AnimationType.Grabbed);
		SetHeadBack(headBackXDegrees_);
		respawnSequenceState_ = RespawnSequenceState.Falling;
		respawnSequenceTimer_ = 0f;
		respawnReleasedDust_ = false;
		playedRespawnImpactSound_ = false;
		respawnFallTarget_ = targetPos;
		respawnSequenceInitPos_ = new Vector3(targetPos.x, RespawnFallFromHeight_, targetPos.z);
		transform.position = respawnSequenceInitPos_;
		transform.rotation = rot;
		transform.localScale = initialScale_;
		rigidbody.isKinematic = true;
		OverrideBeginRespawnSequence();
		
		// Deactivating and reactivating the object makes Unity send its components disable and
		// enable callbacks after the move.
		gameObject.SetActive(false);
		gameObject.SetActive(true);
	}
	protected virtual void AdditionalFinishedRespawnSequence() {}
	
	/// <summary>
	/// Each Update, the Falling fraction is eased with EaseOutBounce and passed to
	/// TweenExt.OverrunLerp between the start and landing points. Landing has no motion and only
	/// waits 0.1 s. At the end, Reset() restores the recorded initial pose, which is where
	/// PlaceOnStage aimed the fall.
	/// </summary>
	protected virtual void UpdateRespawnSequence() {
		if(!Respawning_) {
			return;
		}
		bool endState = false;
		float stateT = 0f;
		
		respawnSequenceTimer_ += Time.deltaTime;
		
		if(respawnSequenceTimer_ >= RespawnSequenceStateDuration_[(int)respawnSequenceState_]) {
			respawnSequenceTimer_ = RespawnSequenceStateDuration_[(int)respawnSequenceState_];
			endState = true;

		}
		
		stateT = respawnSequenceTimer_ / RespawnSequenceStateDuration_[(int)respawnSequenceState_];
		
		switch(respawnSequenceState_) {
		case RespawnSequenceState.Falling:
			// The dust goes once onto the floor below the landing point, and the flag is set even
			// when no pooled effect was available.
			if(!respawnReleasedDust_ && stateT > RespawnFallingReleaseDustTVal_) {
				PooledEffect pooledEffect = gameMain_.EffectManager_.GetEffectPool(EffectManager.EffectType.ImpactDust).CheckOutEffect();
				if(null != pooledEffect) {
					Vector3 dustPos = respawnFallTarget_;
					dustPos.y = RespawnLandingDustY_;
					pooledEffect.transform.position = dustPos;
				}
				respawnReleasedDust_ = true;
			}
			if(!playedRespawnImpactSound_ && stateT > RespawnPlayImpactSETVal_) {
				SoundManager.Instance.PlaySE(SoundManager.SEType.EnemyRespawns, transform.position, false);
				playedRespawnImpactSound_ = true;
			}
			
			stateT = TweenExt.EaseOutBounce(stateT, 0f, 1f, 1f);
			lastUpdateRespawnPosRef_ = TweenExt.OverrunLerp(respawnSequenceInitPos_, respawnFallTarget_, stateT);
			transform.position = lastUpdateRespawnPosRef_;
			break;
		}
		
		if(endState) {
			respawnSequenceTimer_ = 0f;
			respawnSequenceState_ = (RespawnSequenceState)((int)respawnSequenceState_ + 1);
			switch(respawnSequenceState_) {
			case RespawnSequenceState.RespawnSequenceStates:
				Reset();
				// Set after Reset, so the enemy starts out grounded.
				isGrounded_ = true;
				AdditionalFinishedRespawnSequence();
				break;
			}
		}
	}
	
	#region Unity Functions

	/// <summary>
	/// One-time setup from the pool: lowers the centre of mass 0.1 below the origin, records the
	/// current pose as the initial pose, runs the subclass hook, prepares ground recovery and
	/// resets unless ResetOnFirstFrame_ is false. Waypoints are not loaded yet, so a Reset here
	/// leaves nextWaypoint_ at 0.
	/// </summary>
	public void Setup(EnemyPool enemyPool, int checkOutId) {
		enemyPool_ = enemyPool;
		checkOutId_ = checkOutId;
		
		rigidbody.centerOfMass = new Vector3(0f, -0.1f, 0f);
		
		physicalHeadCollider_ = GetPhysicalHeadCollider();
		
		CreateSimpleShadow();
		
		initialPos_ = transform.position;
		initialRot_ = transform.rotation;
		initialScale_ = transform.localScale;
		
		OverrideAwake();
		
		SetupGroundRecovery();
		
		if(ResetOnFirstFrame_) {
			Reset();
		}
	}
	
	/// <summary>
	/// Waypoints are loaded before Reset because Reset picks the closest waypoint. The pose is
	/// recorded after snapping to BaseYValue_, and the respawn fall then drops the enemy onto that
	/// pose.
	/// </summary>
	public void PlaceOnStage(ClawGameMain gameMain, RunPath runpath, bool runRandom) {
		gameMain_ = gameMain;
		
		if(NeedsRunPathData_) {
			InitialiseWaypoints(runpath);
		}
		RunRandom_ = runRandom;
		
		gameMain_.FieldEnemies_.Add(this);
		
		Utility.SetTransPosY(transform, BaseYValue_);
		transform.rotation = PlaceOnStageRotation();
		
		initialPos_ = transform.position;
		initialRot_ = transform.rotation;
		initialScale_ = transform.localScale;
		
		OverridePlaceEnemyOnStage();
		
		Reset();
		BeginRespawnSequence(initialPos_, initialRot_);
	}
	
	/// <summary>
	/// Physics-rate work stops while the game is paused; the repulsor cooldown keeps counting even
	/// while dying or respawning.
	/// </summary>
	private void FixedUpdate() {
		if(ClawGameManager.Instance_.Paused_) {
			return;
		}
		if(!Dying_ && !Respawning_) {
			FixedUpdateGroundRecoveryState();
			OverrideFixedUpdate();
			FixedUpdateFallHelp();
		}
		
		FixedUpdateRepulsorCoolingDown();
	}
	/// <summary>
	/// For subclasses that use fall help, each stage wall that TransformRingOutInDirection reports
	/// the enemy past, with that wall's margin, adds a push toward that wall.
	/// </summary>
	protected void FixedUpdateFallHelp() {
		if(UsesFallHelp_) {
			for(int i = 0; i < (int)Defines.StageWall.StageWalls; i++) {
				Defines.StageWall wall = (Defines.StageWall)i;
				
				float mod = RingOutFallJudgementModLeftRight_;
				if(Defines.StageWall.Bottom == wall) {
					mod = RingOutFallJudgementModBottom_;
				}
				else if(Defines.StageWall.Top == wall) {
					mod = RingOutFallJudgementModTop_;
				}
				
				if(gameMain_.TransformRingOutInDirection(transform, wall, mod)) {
					
					// Apply a force towards that wall
					
					Vector3 forceDir = Vector3.zero;
					switch(wall) {
					case Defines.StageWall.Top:
						forceDir = Vector3.forward;
						break;
					case Defines.StageWall.Bottom:
						forceDir = Vector3.back;
						break;
					case Defines.StageWall.Left:
						forceDir = Vector3.left;
						break;
					case Defines.StageWall.Right:
						forceDir = Vector3.right;
						break;
					}
					
					BodyRigidbody_.AddForce(Time.fixedDeltaTime * RingOutFallHelpForceMag_ * forceDir);
				}
			}
		}
	}
	
	protected virtual Quaternion EnteringGrabLockTargetRot_ {
		get {
			return lockTargetTransform_.rotation;
		}
	}
	
	/// <summary>
	/// Per frame, in order: the indicator icon, head easing and the claw release timer. Then, only
	/// while not dying or respawning, come the fall-out despawn, grab lock following and ground
	/// recovery. Last come the death and respawn sequences, which return early when inactive, and
	/// the subclass update.
	/// </summary>
	private void Update () {
		
		if(ClawGameManager.Instance_.Paused_) {
			return;
		}
		
		DEBUG_DISPLAY_GROUND_RECOVERY_STATE_ = groundRecoveryState_;
		
		UpdateIndicatorIcon();
		
		UpdateSettingHeadBackGradual(); // has to be before the ground recovery state
		
		UpdateTimeSinceClawReleaseTimer();
		
		if(!Dying_ && !Respawning_) {
			// Below DespawnHeight_, the enemy goes back to its pool as having fallen.
			if(transform.position.y < DespawnHeight_) {
				ReturnToPool(true);
			}
			switch(grabLockStatus_) {
			case GrabLockStatus.EnteringGrabLock:
				grabLockStatusTimer_ -= Time.deltaTime;
				bool finishedProgressing = false;
				if(grabLockStatusTimer_ <= 0f) {
					grabLockStatusTimer_ = 0f;
					finishedProgressing = true;
				}
				// With 0.1 s left, the fraction is 1 - 0.1/0.5 = 0.8.
				float grabLockT = 1f - (grabLockStatusTimer_ / EnteringGrabLockDuration_);
				// The start point is rebuilt from the target's current position, so the slide
				// tracks a moving target.
				Vector3 initialLockPos = lockTargetTransform_.position - lockTargetInitialOffset_;
				transform.position = Vector3.Lerp(initialLockPos, lockTargetTransform_.position, grabLockT);
				if(grabLockAllowedToRotate_) {
					transform.rotation = Quaternion.RotateTowards(transform.rotation, lockTargetTransform_.rotation, LerpRotMaxDegreesDelta_);
				}
				if(finishedProgressing) {
					grabLockStatus_ = GrabLockStatus.GrabLocked;
				}
				break;
			case GrabLockStatus.GrabLocked:
				// Once locked, the enemy copies the target's position every frame.
				transform.position = lockTargetTransform_.position;
				if(grabLockAllowedToRotate_) {
					transform.rotation = Quaternion.RotateTowards(transform.rotation, lockTargetTransform_.rotation, LerpRotMaxDegreesDelta_);
				}
				break;
			}
			UpdateGroundRecoveryState();
		}
		UpdateDeathSequence();
		UpdateRespawnSequence();
		OverrideUpdate();
	}
	
	#endregion
	#region Custom Functions
	
	/// <summary>
	/// Releases the indicator icon and lets the subclass clean up.
	/// </summary>
	public void Destruct() {
		CheckInIndicatorIcon();
		
		OverrideOnDestroy();
	}
	
	public void CheckOut() {
		hasBeenUsed_ = true;
		OverrideCheckOut();
	}
	public void CheckIn() {
		enemyPool_.CheckInEnemy(this);
	}
	
	/// <summary>
	/// Clears per-placement state when the pool takes the enemy back: restores the scale, leaves
	/// the grab lock, clears the run path's InUse_ flag, removes the enemy from the game's enemy
	/// list and hides it through the subclass hook.
	/// </summary>
	public void CheckInProcessing() {
		transform.localScale = initialScale_;
		ExitGrabLockStatus();
		waypoints_ = null;
		if(null != runPath_) {
			runPath_.InUse_ = false;
			runPath_ = null;
		}
		if(null != gameMain_) {
			if(gameMain_.FieldEnemies_.Contains(this)) {
				gameMain_.FieldEnemies_.Remove(this);
			}
		}
		OverrideCheckIn();
	}
	
	/// <summary>
	/// Lets the rigidbody tumble freely and switches to the fall-over animation.
	/// </summary>
	protected void Fallover() {
		FallOverAllowed_ = true;
		SetFallOverAnimation();
		AdditionalOnFallover();
	}
	
	/// <summary>
	/// Ignored while the enemy is grabbed in any way. Otherwise the enemy is knocked over, any
	/// recovery is cut off, and the force is applied as an impulse.
	/// </summary>
	public void VolcanoRockImpact(Vector3 force) {
		if(GrabLockStatus.Ungrabbed != grabLockStatus_) {
			return;
		}
		Fallover();
		CancelGroundRecovery();
		isGrounded_ = false;
		rigidbody.AddForce(force, ForceMode.Impulse);
	}
	
	/// <summary>
	/// Contact response shared by collisions and triggers. During active ground recovery, only
	/// repulsors and cauldron walls count. A fall-over layer knocks an ungrabbed enemy over; a
	/// repulsor or cauldron wall also cancels recovery and adds an impulse. The impulse is chosen
	/// in order: a wall with a rigidbody gives 2.5 times its speed, away from it; a cauldron wall
	/// without one gives 2.5 along RejectFromCauldronDirection_ beyond 1 unit of its root; a
	/// stalagmite-tagged repulsor gives 6, away from it, if the enemy is grounded. Otherwise the
	/// impulse is zero.
	/// </summary>
	protected void CheckForRepulsion(Collider collider, string collidedLayerName) {
		bool belongsToWall = Layers.EnemyClawRepulsor == collidedLayerName || Layers.CauldronWall == collidedLayerName;
		
		if(GroundRecovering_ && !belongsToWall) {
			return;
		}
		
		if(IsFallOverLayer(collidedLayerName)) {
			if(GrabLockStatus.Ungrabbed == grabLockStatus_) {
				Fallover();
				
				if(belongsToWall) {
					CancelGroundRecovery();
					
					string tag = collider.gameObject.tag;
					
					Transform otherTransform = collider.transform;
					float repulsionForce = 0f;
					Vector3 dir = (transform.position - otherTransform.position).normalized;
					
					Rigidbody otherRigidbody = otherTransform.rigidbody;
					if(null != otherRigidbody) {
						repulsionForce = RepulsorHitMagnitudeMultiplier_ * otherRigidbody.velocity.magnitude;
					}
					else if(Layers.CauldronWall == collidedLayerName) {
						dir = RejectFromCauldronDirection_;
						float dist = Utility.HorizontalDistance(transform.position, otherTransform.root.position);
						if(dist > CauldronWallUseRepulsorForceRad_) {
							repulsionForce = CauldronWallRepulsorForceMag_;
						}
					}
					else if(Tags.Stalagmite == tag) {
						if(isGrounded_) {
							repulsionForce = StalagmiteKnockUpImpulse_;
						}
					}
					
					// While the cooldown is active, the impulse is skipped, but the enemy is still
					// knocked over and marked airborne.
					if(!repulsorCoolingDown_) {
						rigidbody.AddForce(repulsionForce * dir, ForceMode.Impulse);
						BeginRepulsorCoolingDown();
					}
					
					isGrounded_ = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Receives collisions forwarded through CollisionCatch and ignores them while dying or
	/// respawning. A cauldron wall hit by a cookable, ungrabbed enemy that the claw dropped within
	/// the last two seconds starts cooking and ends the handling. Otherwise, repulsion is checked,
	/// and touching the stage floor marks the enemy grounded and closes the dropped-by-claw window.
	/// </summary>
	public void CollisionEnter(CollisionCatch collisionCatch) {
		string collidedLayerName = LayerMask.LayerToName(collisionCatch.hitCollision_.collider.gameObject.layer);
		
		if(Dying_ || Respawning_) {
			return;
		}
		
		AdditionalCollisionEnterEarly(collisionCatch, collidedLayerName);
		
		if(Layers.CauldronWall == collidedLayerName) {
			if(IsCookable_) {
				if(DroppedByClaw_) {
					if(GrabLockStatus.Ungrabbed == grabLockStatus_) {
						Rigidbody cauldronRigidbody = collisionCatch.hitCollision_.gameObject.rigidbody; // not the cauldron's wall
						// When the reported object has a rigidbody, its Cauldron component is
						// used; otherwise, the cauldron is reached through the SoupCollider on
						// that object.
						if(null != cauldronRigidbody) {
							BeginDeathSequence(collisionCatch.hitCollision_.gameObject.GetComponent<Cauldron>());
						}
						else {
							BeginDeathSequence(collisionCatch.hitCollision_.gameObject.GetComponent<SoupCollider>().MasterCauldron_);
						}
						return;
					}
				}
			}
		}
		
		CheckForRepulsion(collisionCatch.hitCollision_.collider, collidedLayerName);
		
		if(Layers.StageFloor == collidedLayerName) {
			// Landing on the floor ends the cookable window at once, playing the drop sound if the
			// window was still open.
			ForceCancelClawReleaseStatus();
			isGrounded_ = true;
			lastGroundContactTime_ = Time.realtimeSinceStartup;
		}
		AdditionalCollisionEnter(collisionCatch, collidedLayerName);
	}
	/// <summary>
	/// Keeps the grounded flag and contact time fresh while the enemy rests on the floor, even
	/// while it is dying or respawning.
	/// </summary>
	public void CollisionStay(CollisionCatch collisionCatch) {
		string collidedLayerName = LayerMask.LayerToName(collisionCatch.hitCollisionStay_.collider.gameObject.layer);
		
		if(Layers.StageFloor == collidedLayerName) {
			isGrounded_ = true;
			lastGroundContactTime_ = Time.realtimeSinceStartup;
		}
	}
	
	protected virtual void AdditionalOnRejectFromCauldron(Collider other) {}
	
	/// <summary>
	/// Knocks the enemy over and pushes it out along RejectFromCauldronDirection_ with the
	/// subclass's force.
	/// </summary>
	protected void RejectFromCauldron(Collider other) {
		Fallover();
		CancelGroundRecovery();
		float force = RejectFromCauldronForce_;
		Vector3 dir = RejectFromCauldronDirection_;
		rigidbody.AddForce(force * dir, ForceMode.Impulse);
		AdditionalOnRejectFromCauldron(other);
	}
	/// <summary>
	/// Soup contact: a cookable, ungrabbed enemy dropped by the claw starts cooking. A cookable
	/// enemy not recently dropped, or any enemy that is not cookable, is thrown back out. A
	/// cookable, recently dropped but grabbed enemy is left alone. Repulsion is checked afterwards
	/// for every trigger, soup or not.
	/// </summary>
	protected void CheckCollisionWithSoupCollider(Collider other) {
		if(Tags.SoupCollider == other.gameObject.tag) {
			if(IsCookable_) {
				if(DroppedByClaw_) {
					if(GrabLockStatus.Ungrabbed == grabLockStatus_) {
						BeginDeathSequence(other.GetComponent<SoupCollider>().MasterCauldron_);
					}
				}
				else {
					RejectFromCauldron(other);
				}
			}
			else {
				RejectFromCauldron(other);
			}
		}
		string collidedLayerName = LayerMask.LayerToName(other.gameObject.layer);
		CheckForRepulsion(other, collidedLayerName);
	}
	
	/// <summary>
	/// Enter and stay run the same check, so the conditions are tested again each physics step
	/// while the enemy stays inside a trigger.
	/// </summary>
	public void TriggerEnter(Collider other) {
		CheckCollisionWithSoupCollider(other);
	}
	public void TriggerStay(Collider other) {
		CheckCollisionWithSoupCollider(other);
	}
	
	/// <summary>
	/// Starts the 0.5 s slide toward lockTargetTransform. It makes the body kinematic, ends ground
	/// recovery, turns the physical colliders back on and starts easing the head back. Rotating
	/// toward the target waits for SetGrabLockAllowedToRotate.
	/// </summary>
	public void EnterGrabLockStatus(Transform lockTargetTransform) {
		lockTargetTransform_ = lockTargetTransform;
		lockTargetInitialOffset_ = lockTargetTransform.position - transform.position;
		
		if(null != rigidbody) {
			rigidbody.isKinematic = true;
		}
		
		grabLockStatusTimer_ = EnteringGrabLockDuration_;
		grabLockStatus_ = GrabLockStatus.EnteringGrabLock;
		grabLockAllowedToRotate_ = false;
		EnterGrabLockStatusGroundRecovery();
		OverrideEnterGrabLockStatus();
	}
	public void SetGrabLockAllowedToRotate() {
		grabLockAllowedToRotate_ = true;
		SetAnimation(AnimationType.Grabbed);
	}
	/// <summary>
	/// Acts only once the lock has completed; a call during EnteringGrabLock leaves the state
	/// unchanged. On release, the rigidbody is reset, recovery waits in Dropped, and the two-second
	/// cookable window restarts.
	/// </summary>
	public void ExitGrabLockStatus() {
		if(IsGrabLocked_) {
			lockTargetTransform_ = null;
			if(null != rigidbody) {
				Utility.ResetRigidbody(rigidbody);
			}
			grabLockStatus_ = GrabLockStatus.Ungrabbed;
			ExitGrabLockStatusGroundRecovery();
			
			OverrideExitGrabLockStatus();
			
			ResetTimeSinceClawReleaseTimer();
			
			// because we don't know if the enemy will be in the air or above a stalagmite or cauldron wall
			isGrounded_ = false;
		}
	}

	protected void ResetTimeSinceClawReleaseTimer() { // claw grabbing and releasing
		timeSinceClawRelease_ = 0f;
	}
	protected void UpdateTimeSinceClawReleaseTimer(){
		timeSinceClawRelease_ += Time.deltaTime;
	}
	protected void ForceCancelClawReleaseStatus() { // touching other non-placing objects (boss, stalagmite, wall, stage floor)
		if(timeSinceClawRelease_ < DropCookableDuration_) {
			SoundManager.Instance.PlaySE(SoundManager.SEType.DropEnemy, transform.position, false);
		}
		timeSinceClawRelease_ = DropCookableDuration_;
	}
	
	/// <summary>
	/// The cooldown starts only for subclasses whose UseRepulsorCooldown_ is true.
	/// </summary>
	protected void BeginRepulsorCoolingDown() {
		if(UseRepulsorCooldown_) {
			repulsorCoolingDown_ = true;
			repulsorCoolingDownTimer_ = 0f;
		}
	}
	protected void CancelRepulsorCoolingDown() {
		repulsorCoolingDown_ = false;
	}
	/// <summary>
	/// Counts fixed steps; the cooldown ends on the first step where the total exceeds 0.1 s.
	/// </summary>
	protected void FixedUpdateRepulsorCoolingDown() {
		if(repulsorCoolingDown_) {
			repulsorCoolingDownTimer_ += Time.fixedDeltaTime;
			if(repulsorCoolingDownTimer_ > RepulsorCooldownDuration_) {
				repulsorCoolingDown_ = false;
			}
		}
	}
	
	/// <summary>
	/// The impulse points straight away from the source in 3D, so a source below the enemy also
	/// lifts it.
	/// </summary>
	protected void NormalExplosionKnockback(Vector3 source, float magnitude) {
		Vector3 dir = (transform.position - source).normalized;
		rigidbody.AddForce(magnitude * dir, ForceMode.Impulse);
	}
	
	// Stomped, Explosion
	public virtual void ReceiveExplosionDamage(Vector3 source, float magnitude) {
		CancelGroundRecovery();
		NormalExplosionKnockback(source, magnitude);
	}
	// Mole
	public void GetKnockedBackByMole(Vector3 molePos) {
		// Only enemies within 0.5 units horizontally are pushed, along the full 3D direction from
		// the mole; an enemy 0.3 units away gets an impulse of 7.5 in that direction.
		Vector2 horizPosEnemy = new Vector2(transform.position.x, transform.position.z);
		Vector2 horizPosMole = new Vector2(molePos.x, molePos.z);
		float dist = Vector2.Distance(horizPosEnemy, horizPosMole);
		if(dist < DigUpMoveOutOfHoleKnockForceMinHorizDist_) {
			Vector3 dir = (transform.position - molePos).normalized;
			
			if(null != rigidbody) {
				rigidbody.AddForce(dir * DigUpMoveOutOfHoleKnockForceImpulse_, ForceMode.Impulse);
			}
		}
	}
	
	/// <summary>
	/// Affects only grounded, living, ungrabbed enemies. The force has random horizontal parts from
	/// -1 to 1 and a vertical part of 1, all multiplied by shakeForce, and is added as a normal
	/// force rather than an impulse.
	/// </summary>
	public void ReceiveBossAttackShake(float shakeForce) {
		if(isGrounded_ && !Dying_ && !Respawning_ && GrabLockStatus.Ungrabbed == grabLockStatus_) {
			CancelGroundRecovery();
			
			float x = UnityEngine.Random.Range(-1f, 1f);
			float z = UnityEngine.Random.Range(-1f, 1f);
			
			FallOverAllowed_ = true;
			
			rigidbody.AddForce(new Vector3(x, 1f, z) * shakeForce);
			isGrounded_ = false;
			
			AdditionalOnReceiveBossAttackShake();
		}
	}

	protected void Reset() {
		Reset (initialPos_, initialRot_);
	}
	
	/// <summary>
	/// Returns every state machine to idle and places the enemy at pos and rot. It runs from Setup,
	/// from PlaceOnStage and at the end of the respawn fall.
	/// </summary>
	protected void Reset(Vector3 pos, Quaternion rot) {
		// Grab Lock Status
		grabLockStatus_ = GrabLockStatus.Ungrabbed;
		grabLockStatusTimer_ = 0f;
		
		// Waypoint Status
		nextWaypoint_ = ClosestWaypoint();
		
		// Death Sequence Status
		deathSequenceState_ = DeathSequenceState.NotDead;
		
		// Respawn Sequence Status
		respawnSequenceState_ = RespawnSequenceState.NotRespawning;
		
		CancelRepulsorCoolingDown();
		
		timeSinceClawRelease_ = DropCookableDuration_;
		
		// Transform
		transform.position = pos;
		transform.rotation = rot;
		transform.localScale = initialScale_;
		// Clears the rigidbody's motion after the move.
		Utility.ResetRigidbody(rigidbody);
		
		// Mesh Status
		BodyAnimator_.speed = RegularAnimationSpeed_;
		SetAnimation(AnimationType.Idle);
		SetHeadBack(headBackXDegrees_);
		settingHeadBackGradual_ = false;
		settingHeadBackGradualTimer_ = 0f;
		// The physical colliders are turned on first; ResetGroundRecovery then makes a ground
		// recoverer kinematic and yaw-only.
		PhysicalCollidersEnabled_ = true;
		
		ResetGroundRecovery();
		
		OverrideReset();
	}
	
	#region Animation
	
	protected void SetAnimation(AnimationType animationType) {
		BodyAnimator_.SetInteger("anim", (int)animationType);
	}
	
	#endregion
	
	#region Shadow
	
	/// <summary>
	/// Loads the shadow prefab from Resources, instantiates it, points it at the lock judgement
	/// target and parents it to the enemy.
	/// </summary>
	protected void CreateSimpleShadow() {
		UnityEngine.Object shadowPrefab = Resources.Load("GameActors/Enemy/SimpleShadow");
		GameObject shadowObj = Instantiate(shadowPrefab) as GameObject;
		shadowHead_ = shadowObj.GetComponent<SimpleShadow>();
		shadowHead_.ShadowTarget_ = lockJudgementTarget_;
		shadowHead_.transform.parent = this.transform;
	}
	
	#endregion
	
	#region Ground Recovery
	
	/// <summary>
	/// Finds the head mesh by a fixed child path, which gives null if the hierarchy differs. Ground
	/// recoverers start kinematic and yaw-only.
	/// </summary>
	protected void SetupGroundRecovery() {
		headMesh_ = transform.Find("chara_Body/Root/Hips/Spine1/Spine2/Neck/Head/Head_Point/chara_Head/HedMesh");
		if(GroundRecoverer_) {
			BodyRigidbody_.isKinematic = true;
			FallOverAllowed_ = false;
		}
	}
	
	/// <summary>
	/// Starts Panicking for a random 4 to 6 s, with the body kinematic and the kinematic colliders
	/// active. Without GroundRecoverer_, only the animation changes and the state stays Dropped.
	/// </summary>
	protected void BeginGroundRecovery() {
		SetFallOverAnimation();
		if(GroundRecoverer_) {
			BodyRigidbody_.isKinematic = true;
			
			PhysicalCollidersEnabled_ = false;
			
			groundRecoveryTimer_ = 0f;
			groundRecoveryState_ = GroundRecoveryState.Panicking;
			
			panickingDuration_ = UnityEngine.Random.Range(GroundRecoveryPanickingDurationMin_, GroundRecoveryPanickingDurationMax_);
			
			AdditionalOnBeginGroundRecovery();
		}
	}
	
	/// <summary>
	/// Physics-rate half of ground recovery; it acts only for ungrabbed enemies above ground in
	/// NotRecovering. Runners move along waypoints; others idle or show the fall-over pose
	/// depending on isGrounded_. Staying tipped past the upright threshold for over 0.5 s moves the
	/// enemy to Dropped with free rotation; Time.deltaTime read inside FixedUpdate gives the fixed
	/// step.
	/// </summary>
	protected virtual void FixedUpdateGroundRecoveryState() {
		if(GrabLockStatus.Ungrabbed != grabLockStatus_ || !AboveGround_) {
			return;
		}
		switch(groundRecoveryState_) {
		case GroundRecoveryState.NotRecovering:
			if(Runner_ && CanRun_) {
				rigidbody.isKinematic = false;
				FollowWaypoints();
				SetAnimation(AnimationType.Running);
			}
			else {
				rigidbody.isKinematic = false;
				if(isGrounded_) {
					SetIdleAnimation();
				}
				else {
					SetFallOverAnimation();
				}
			}
			
			if(CrossedNotRecoveringThreshold(true)) {
				FallOverAllowed_ = true;
				groundRecoveryState_ = GroundRecoveryState.Dropped;
				SetFallOverAnimation();
			}
			break;
		}
	}
	
	/// <summary>
	/// From any state except NotRecovering, this returns to Dropped with a non-kinematic body, the
	/// fall-over animation, physical colliders and the head easing back. The body then falls under
	/// physics, and recovery begins again once it settles.
	/// </summary>
	protected void CancelGroundRecovery() {
		if(GroundRecoveryState.NotRecovering != groundRecoveryState_) {
			groundRecoveryState_ = GroundRecoveryState.Dropped;
			
			BodyRigidbody_.isKinematic = false;
			SetFallOverAnimation();
			
			StartSettingHeadBackGradual();
			
			PhysicalCollidersEnabled_ = true;
		}
	}

	/// <summary>
	/// Ready when the rigidbody is asleep or moving slower than 0.1 units per second.
	/// </summary>
	protected bool JudgeIfReadyToStandUp() {
		bool readyToStand = BodyRigidbody_.IsSleeping();
		
		if(!readyToStand) {
			float absVelocity = BodyRigidbody_.velocity.magnitude; // zero is good
			if(absVelocity < JudgeReadyToStandAbsVelocity_) {
				readyToStand = true;
			}
		}
		
		return readyToStand;
	}
	
	/// <summary>
	/// Frame-rate half of ground recovery. Dropped waits for a settled, grounded body, then either
	/// resumes normal behaviour if upright or begins recovery. Panicking waits out its random time
	/// and then picks the roll. Rolling and StartStanding each take 0.5 s of slerped rotation, and
	/// BeginStanding eases the head back over 0.3 s. Standing snaps upright and crawls forward for
	/// 1 s before handing control back.
	/// </summary>
	protected void UpdateGroundRecoveryState() {
		if(GrabLockStatus.Ungrabbed != grabLockStatus_ || !AboveGround_) {
			return;
		}
		switch(groundRecoveryState_) {
		
		case GroundRecoveryState.Dropped:
			// When rigidbody is sleeping and enemy is grounded
			if(JudgeIfReadyToStandUp() && isGrounded_) {
				if(IsStandingUp()) {
					SetIdleAnimation();
					BodyRigidbody_.isKinematic = true;
					groundRecoveryState_ = GroundRecoveryState.NotRecovering;
					FallOverAllowed_ = false;
				}
				else {
					BeginGroundRecovery();
				}
			}
			break;
		case GroundRecoveryState.Panicking:
			groundRecoveryTimer_ += Time.deltaTime;
			// Rolling needs both the full panic time and a settled body.
			if(groundRecoveryTimer_ >= panickingDuration_ && JudgeIfReadyToStandUp()) {
				seekRecoveryPositionInitRot_ = BodyRigidbody_.transform.rotation;
				float dotRes = Vector3.Dot(BodyRigidbody_.transform.forward, Vector3.up);
				// A forward axis pointing mostly upward rolls 180 degrees about the body's up
				// axis; any other pose turns forward to point straight down.
				if(dotRes > OnBackDegreeForSidewaysRoll_) {
					fromToRotation_ = Quaternion.AngleAxis(180f, BodyRigidbody_.transform.up);
				}
				else {
					fromToRotation_ = Quaternion.FromToRotation(BodyRigidbody_.transform.forward, -Vector3.up);
				}
				seekRecoveryPositionInitPos_ = BodyRigidbody_.transform.position;
				CancelSettingHeadBackGradual();
				
				groundRecoveryTimer_ = 0f;
				
				groundRecoveryState_ = GroundRecoveryState.Rolling;
			}
			break;
		case GroundRecoveryState.Rolling:
			groundRecoveryTimer_ += Time.deltaTime;
			bool recoveredFromRolling = false;
			if(groundRecoveryTimer_ >= RecoveryDuration_) {
				groundRecoveryTimer_ = RecoveryDuration_;
				recoveredFromRolling = true;
			}
			
			float rollT = groundRecoveryTimer_ / RecoveryDuration_;
			
			BodyRigidbody_.transform.rotation = Quaternion.Slerp(seekRecoveryPositionInitRot_, fromToRotation_ * seekRecoveryPositionInitRot_, rollT);
			
			// The roll also lowers the body to StartStandingHeight_ while keeping its x and z, and
			// bends the head from the normal pitch to the recovery pitch.
			Vector3 rollEndPos = new Vector3(seekRecoveryPositionInitPos_.x, StartStandingHeight_, seekRecoveryPositionInitPos_.z);
			BodyRigidbody_.transform.position = Vector3.Lerp(seekRecoveryPositionInitPos_, rollEndPos, rollT);
			
			float currentHeadBackX = Mathf.Lerp(headBackXDegrees_, RecoveryHeadBackXDegrees_, rollT);
			SetHeadBack(currentHeadBackX);
			
			if(recoveredFromRolling) {
				groundRecoveryTimer_ = 0f;
				groundRecoveryState_ = GroundRecoveryState.StartStanding;
				seekRecoveryPositionInitRot_ = BodyRigidbody_.transform.rotation;
				seekRecoveryPositionInitPos_ = BodyRigidbody_.transform.position;
				// The next phase turns from the rolled pose, again bringing forward to point
				// straight down.
				fromToRotation_ = Quaternion.FromToRotation(BodyRigidbody_.transform.forward, -Vector3.up);
			}
			break;
		case GroundRecoveryState.StartStanding:
			bool finishedStartStanding = false;
			
			groundRecoveryTimer_ += Time.deltaTime;
			if(groundRecoveryTimer_ >= RecoveryDuration_) {
				groundRecoveryTimer_ = RecoveryDuration_;
				finishedStartStanding = true;
			}
			
			float startStandingT = groundRecoveryTimer_ / RecoveryDuration_;
			
			BodyRigidbody_.transform.rotation = Quaternion.Slerp(seekRecoveryPositionInitRot_, fromToRotation_ * seekRecoveryPositionInitRot_, startStandingT);
			
			if(finishedStartStanding) {
				groundRecoveryTimer_ = 0f;
				groundRecoveryState_ = GroundRecoveryState.BeginStanding;
				SetAnimation(AnimationType.BeginStanding);
			}
			break;
		case GroundRecoveryState.BeginStanding:
			
			groundRecoveryTimer_ += Time.deltaTime;
			bool readyToStand = false;
			if(groundRecoveryTimer_ >= BeginStandingDuration_) {
				groundRecoveryTimer_ = BeginStandingDuration_;
				readyToStand = true;
			}
			
			float beginStandingT = groundRecoveryTimer_ / BeginStandingDuration_;
			float recoveryHeadBack = Mathf.Lerp(RecoveryHeadBackXDegrees_, headBackXDegrees_, beginStandingT);
			SetHeadBack(recoveryHeadBack);
			
			if(readyToStand) {
				groundRecoveryTimer_ = 0f;
				groundRecoveryState_ = GroundRecoveryState.Standing;
				SetAnimation(AnimationType.Standing);
			}
			break;
		case GroundRecoveryState.Standing:
			bool finishedStanding = false;
			
			// A zero timer marks the first Standing frame, since BeginStanding clears it on exit.
			// That frame snaps the up axis to world up and moves the body to EndStandingHeight_,
			// 1.24 units back along its forward axis.
			if(groundRecoveryTimer_ == 0f) {
				fromToRotation_ = Quaternion.FromToRotation(BodyRigidbody_.transform.up, Vector3.up);
				BodyRigidbody_.transform.rotation = fromToRotation_ * BodyRigidbody_.transform.rotation;
				
				Vector3 standingPos = new Vector3(BodyRigidbody_.transform.position.x, EndStandingHeight_, BodyRigidbody_.transform.position.z);
				standingPos += EndStandingBackOffset_ * BodyRigidbody_.transform.forward;
				BodyRigidbody_.transform.position = standingPos;
				
				seekRecoveryPositionInitPos_ = BodyRigidbody_.transform.position;
			}
			
			groundRecoveryTimer_ += Time.deltaTime;
			
			if(groundRecoveryTimer_ >= StandingDuration_) {
				groundRecoveryTimer_ = StandingDuration_;
				finishedStanding = true;
			}
			
			float standingT = groundRecoveryTimer_ / StandingDuration_;
			
			// Progress is remapped by TweenExt.TToSubspace with the 0.3 and 0.8 bounds and then
			// eased; the crawl covers 0.5 units along forward.
			standingT = TweenExt.TToSubspace(StandingCrawlTSubspaceStart_, StandingCrawlTSubspaceEnd_, standingT);
			standingT = TweenExt.EaseInOut(standingT, false);

			Vector3 finalPosition = seekRecoveryPositionInitPos_ + StandingCrawlDistance_ * BodyRigidbody_.transform.forward;
			BodyRigidbody_.transform.position = Vector3.Lerp(seekRecoveryPositionInitPos_, finalPosition, standingT);
			
			if(finishedStanding) {
				groundRecoveryState_ = GroundRecoveryState.NotRecovering;
				if(Runner_) {
					SetAnimation(AnimationType.Running);
				}
				else {
					SetIdleAnimation();
				}
				// Back to a kinematic, yaw-only body with physical colliders, as during normal
				// behaviour.
				Utility.ResetRigidbody(BodyRigidbody_);
				rigidbody.isKinematic = true;
				PhysicalCollidersEnabled_ = true;
				FallOverAllowed_ = false;
				
				AdditionalOnCompletedGroundRecovery();
			}
			break;
			
		}
	}
	
	/// <summary>
	/// Clears recovery timers and stored poses, and restores the kinematic, yaw-only body for
	/// ground recoverers.
	/// </summary>
	protected void ResetGroundRecovery() {
		groundRecoveryState_ = GroundRecoveryState.NotRecovering;
		initialisedSeekRecoveryPosition_ = false;
		seekRecoveryPositionInitRot_ = Quaternion.identity;
		seekRecoveryPositionInitPos_ = Vector3.zero;
		groundRecoveryTimer_ = 0f;
		recoveringThresholdTimer_ = 0f;
		headMesh_ = null;
		fromToRotation_ = Quaternion.identity;
		
		if(GroundRecoverer_) {
			rigidbody.isKinematic = true;
			FallOverAllowed_ = false;
		}
	}
	
	/// <summary>
	/// Being grabbed ends any recovery, so the lock alone controls the pose.
	/// </summary>
	protected void EnterGrabLockStatusGroundRecovery() {
		groundRecoveryState_ = GroundRecoveryState.NotRecovering;
		SetAnimation(AnimationType.Grabbed);
		recoveringThresholdTimer_ = 0f;
		PhysicalCollidersEnabled_ = true;
		StartSettingHeadBackGradual();
	}
	
	/// <summary>
	/// After release, the enemy waits in Dropped until it settles, so standing up goes through the
	/// usual checks.
	/// </summary>
	protected void ExitGrabLockStatusGroundRecovery() {
		groundRecoveryState_ = GroundRecoveryState.Dropped;
		SetAnimation(AnimationType.Grabbed);
	}
	
	#endregion
	#region Death Sequence
	
	/// <summary>
	/// Records the current pose as the start of EnteringPosition and makes the body kinematic. The
	/// score is added only while the game is not permanently lost, and the returned order bonus is
	/// kept for the second effect. Every collider on this object and its active children is then
	/// disabled, so no further contacts reach the enemy.
	/// </summary>
	protected void BeginDeathSequence(Cauldron cauldron) {
		BodyAnimator_.speed = CookingAnimationSpeed_;
		SetAnimation(AnimationType.Grabbed);
		
		deathSequenceState_ = DeathSequenceState.EnteringPosition;
		deathSequenceTimer_ = 0f;
		deathSequenceCauldron_ = cauldron;
		deathSequenceInitPos_ = transform.position;
		deathSequenceInitRot_ = transform.rotation;
		deathSequenceInitScale_ = transform.localScale;
		deathSequenceRiseCount_ = 0;
		deathSequencePlayedFanfare_ = false;

		deathSequenceReturnedOrderBonusValue_ = 0;
		deathSequenceScoreEffectY_ = 0f;
		deathSequenceShownMainScoreEffect_ = false;
		deathSequenceShownOrderScoreEffect_ = false;
		deathSequenceOrderScoreEffectDelayTimer_ = 0f;
		
		rigidbody.isKinematic = true;
		cauldron.BeginCooking();
		
		deathSequenceAbleToAddScore_ = false;
		if(gameMain_.GameNotPermanentlyLost_) {
			deathSequenceAbleToAddScore_ = true;
			deathSequenceReturnedOrderBonusValue_ = gameMain_.AddEnemyScore(EnemyType_, ScoreValue_);
		}
		
		SoundManager.Instance.PlaySE(SoundManager.SEType.Fanfare, transform.position, false);
		
		Collider[] bodyColliders = GetComponentsInChildren<Collider>();
		foreach(Collider bodyCollider in bodyColliders) {
			bodyCollider.enabled = false;
		}
		
		OverrideBeginDeathSequence();
	}
	
	/// <summary>
	/// Acts only on the first Rise. The score effect appears only if the score was added, but the
	/// destroyed alert is sent either way.
	/// </summary>
	protected void DeathSequenceShowMainScoreEffect() {
		if(0 == deathSequenceRiseCount_) {
			if(deathSequenceAbleToAddScore_) {
				PooledEffect pooledEffect = ClawGameMain.Instance_.EffectManager_.CheckOutEffectForCookedScore(ScoreValue_, false);
				deathSequenceShownMainScoreEffect_ = true;
				if(null != pooledEffect) {
					pooledEffect.transform.position = transform.position + CookingScoreEffectOffset_;
					deathSequenceScoreEffectY_ = pooledEffect.transform.position.y;
				}
			}
			gameMain_.AlertEnemyDestroyed(this, false);
			alertedEnemyDestroyed_ = true;
		}
	}
	
	/// <summary>
	/// Shows the order bonus effect more than one second after the main one, at the same height; it
	/// is skipped when the bonus is zero but still marked as shown. With the main effect at 0.25 s
	/// into cooking, the bonus appears at about 1.25 s, near the start of the second Rise.
	/// </summary>
	protected void DeathSequenceCountdownToOrderEffect() {
		if(!deathSequenceShownOrderScoreEffect_ && deathSequenceShownMainScoreEffect_) {
			deathSequenceOrderScoreEffectDelayTimer_ += Time.deltaTime;
			if(deathSequenceOrderScoreEffectDelayTimer_ > DeathSequenceOrderScoreEffectDelayDuration_) {
				if(0 != deathSequenceReturnedOrderBonusValue_ && deathSequenceAbleToAddScore_) {
					PooledEffect pooledEffect = ClawGameMain.Instance_.EffectManager_.CheckOutEffectForCookedScore(deathSequenceReturnedOrderBonusValue_, true);
					if(null != pooledEffect) {
						Vector3 pooledEffectPos = transform.position;
						pooledEffectPos.y = deathSequenceScoreEffectY_;
						pooledEffect.transform.position = pooledEffectPos;
					}
				}
				deathSequenceShownOrderScoreEffect_ = true;
			}
		}
	}
	
	#endregion
	
	/// <summary>
	/// Dot product of the body's up axis with world up: 1 when upright, 0 on its side and -1 upside
	/// down.
	/// </summary>
	protected float FindStandingUpDegree() {
		return Vector3.Dot(BodyRigidbody_.transform.up, Vector3.up);
	}
	
	protected bool IsStandingUp() {
		// With the default 0.975, the enemy counts as upright while tilted less than about 12.8
		// degrees.
		return FindStandingUpDegree() > NotRecoveringThresholdDegree_;
	}
	
	/// <summary>
	/// With exited true, this times how long the enemy stays not upright; otherwise, how long it
	/// stays upright. The timer resets whenever the condition lapses and after each reported
	/// crossing, so a crossing needs over 0.5 s of unbroken time.
	/// </summary>
	protected bool CrossedNotRecoveringThreshold(bool exited) {
		bool crossed = false;
		
		bool standingUpForCondition = IsStandingUp();
		if(exited) {
			standingUpForCondition = !IsStandingUp();
		}
		
		if(standingUpForCondition) {
			recoveringThresholdTimer_ += Time.deltaTime;
			if(recoveringThresholdTimer_ > NotRecoveringThresholdDuration_) {
				recoveringThresholdTimer_ = 0f;
				crossed = true;
			}
		}
		else {
			recoveringThresholdTimer_ = 0f;
		}
		
		return crossed;
	}
	
	/// <summary>
	/// Nearest waypoint by horizontal x and z distance; returns 0 when no waypoints are loaded.
	/// </summary>
	protected int ClosestWaypoint() {
		int closestWaypoint = 0;
		
		if(null != waypoints_) {
			Vector2 thisPosition2D = new Vector2(transform.position.x, transform.position.z);
			float shortestDistance = int.MaxValue;
			for(int i = 0; i < waypoints_.Length; i++) {
				Vector2 nextPosition2D = new Vector2(waypoints_[i].position.x, waypoints_[i].position.z);
				float newDistance = Vector2.Distance(thisPosition2D, nextPosition2D);
				if(newDistance < shortestDistance) {
					shortestDistance = newDistance;
					closestWaypoint = i;
				}
			}
		}
		
		return closestWaypoint;
	}
	
	/// <summary>
	/// Builds the waypoint list from a run path that is active in the hierarchy. The count is every
	/// descendant transform, minus the path itself, and each slot is looked up by the child name
	/// "Way" plus its index, so children Way0 to Way3 give four waypoints. A null or inactive path
	/// leaves waypoints_ unchanged.
	/// </summary>
	protected void InitialiseWaypoints(RunPath runPath) {
		if(null != runPath) {
			if(runPath.gameObject.activeInHierarchy) {
				Transform[] childTransforms = runPath.GetComponentsInChildren<Transform>();
				int waypointCount = childTransforms.Length - 1;
				waypoints_ = new Transform[waypointCount];
				for(int i = 0; i < waypointCount; i++) {
					waypoints_[i] = runPath.transform.Find("Way" + i.ToString());
				}
				
				nextWaypoint_ = 0;
				
				runPath_ = runPath;
				runPath_.InUse_ = true;
			}
		}
	}
	protected bool ReachedWaypoint(int waypointIndex) {
		bool reachedWaypoint = false;
		Vector2 thisPosition2D = new Vector2(BodyRigidbody_.transform.position.x, BodyRigidbody_.transform.position.z);
		Transform waypointTransform = waypoints_[waypointIndex];
		Vector2 nextPosition2D = new Vector2(waypointTransform.position.x, waypointTransform.position.z);
		float newDistance = Vector2.Distance(thisPosition2D, nextPosition2D);
		if(newDistance < WaypointSatisfiedDistance_) {
			reachedWaypoint = true;
		}
		return reachedWaypoint;
	}
	/// <summary>
	/// Keeps drawing until the index differs from the current one.
	/// </summary>
	protected void ChooseNewRandomWaypoint() {
		int newWaypoint = nextWaypoint_;
		
		while(newWaypoint == nextWaypoint_) {
			newWaypoint = UnityEngine.Random.Range(0, waypoints_.Length);
		}
		nextWaypoint_ = newWaypoint;
	}
	
	/// <summary>
	/// In order mode, the index wraps; with four waypoints, index 3 is followed by 0.
	/// </summary>
	protected void ProgressWaypoints(bool random) {
		bool progressNext = ReachedWaypoint(nextWaypoint_);
		if(progressNext) {
			if(random) {
				ChooseNewRandomWaypoint();
			}
			else {
				nextWaypoint_++;
				if(nextWaypoint_ > waypoints_.Length - 1) {
					nextWaypoint_ = 0;
				}
			}
		}
	}
	
	/// <summary>
	/// One physics step of running: turn toward the waypoint, push forward, then advance to the
	/// next waypoint once close enough.
	/// </summary>
	protected void FollowWaypoints() {
		RotateTowardsNextWaypointPhysics();
		MoveForwardPhysics(Time.fixedDeltaTime * RunSpeed_);
		ProgressWaypoints(RunRandom_);
	}
	protected void MoveForwardPhysics(float magnitude) {
		BodyRigidbody_.AddForce(BodyRigidbody_.transform.forward * magnitude, ForceMode.Force);
	}
	
	protected void RotateTowardsNextWaypointPhysics() {
		Vector3 directPosition = waypoints_[nextWaypoint_].position;
		RotateTowardsPhysics(directPosition);
	}
	/// <summary>
	/// Turns the body a partial slerp toward the target's horizontal direction, using MoveRotation
	/// so the physics body turns. Targets within 0.1 units are ignored, so a near-zero direction
	/// never reaches LookRotation.
	/// </summary>
	protected void RotateTowardsPhysics(Vector3 position) {
		Vector3 direction = position - BodyRigidbody_.transform.position;
		direction.y = 0f;
		if(direction.magnitude < 0.1f)
			return;
		
		Quaternion toRotation = Quaternion.LookRotation(direction);
		Quaternion deltaRotation = Quaternion.Slerp(BodyRigidbody_.transform.rotation, toRotation, DeltaTurn_ * Time.fixedDeltaTime);
		BodyRigidbody_.MoveRotation(deltaRotation);
	}
	
	/// <summary>
	/// Frame-rate version for a plain transform; after the slerp, pitch and roll are zeroed so only
	/// yaw remains.
	/// </summary>
	protected void TransformRotateTowards(Transform trans, Vector3 position) {
		Vector3 direction = position - trans.position;
		direction.y = 0f;
		if(direction.magnitude < 0.1f)
			return;
		
		Quaternion toRotation = Quaternion.LookRotation(direction);
		trans.rotation = Quaternion.Slerp(trans.rotation, toRotation, DeltaTurn_ * Time.deltaTime);
		trans.eulerAngles = new Vector3(0, trans.eulerAngles.y, 0);
	}
	/// <summary>
	/// Same as TransformRotateTowards, but applied directly to the rigidbody's transform.
	/// </summary>
	protected void RotateTowards(Vector3 position) {
		Vector3 direction = position - BodyRigidbody_.transform.position;
		direction.y = 0f;
		if(direction.magnitude < 0.1f)
			return;
		
		Quaternion toRotation = Quaternion.LookRotation(direction);
		BodyRigidbody_.transform.rotation = Quaternion.Slerp(BodyRigidbody_.transform.rotation, toRotation, DeltaTurn_ * Time.deltaTime);
		BodyRigidbody_.transform.eulerAngles = new Vector3(0, BodyRigidbody_.transform.eulerAngles.y, 0);
	}
	
	/// <summary>
	/// The null check lets enemies without a head pivot skip head pitching.
	/// </summary>
	protected void SetHeadBack(float degrees) {
		if(null != HeadRotatePoint_) {
			HeadRotatePoint_.localEulerAngles = new Vector3(degrees, 0f, 0f);
		}
	}
	
	protected void StartSettingHeadBackGradual() {
		if(null != HeadRotatePoint_) {
			// localEulerAngles reports 0 to 360, so subtracting 360 turns a stored -10, read back
			// as 350, into -10 again for the lerp.
			settingHeadBackGradualInitDegrees_ = HeadRotatePoint_.localEulerAngles.x - 360f;
			settingHeadBackGradual_ = true;
			settingHeadBackGradualTimer_ = 0f;
		}
	}
	
	protected void CancelSettingHeadBackGradual() {
		settingHeadBackGradual_ = false;
		SetHeadBack(headBackXDegrees_);
	}
	
	/// <summary>
	/// Eases the head from the captured start pitch to headBackXDegrees_ over 0.5 s; starting from
	/// -50, the pitch at 0.25 s is -30.
	/// </summary>
	protected void UpdateSettingHeadBackGradual() {
		if(settingHeadBackGradual_) {
			settingHeadBackGradualTimer_ += Time.deltaTime;
			if(settingHeadBackGradualTimer_ >= SettingHeadBackGradualDuration_) {
				settingHeadBackGradualTimer_ = SettingHeadBackGradualDuration_;
				settingHeadBackGradual_ = false;
			}
			float t = settingHeadBackGradualTimer_ / SettingHeadBackGradualDuration_;
			
			float currentHeadBackXDegrees = Mathf.Lerp(settingHeadBackGradualInitDegrees_, headBackXDegrees_, t);
			SetHeadBack(currentHeadBackXDegrees);
		}
	}
	#endregion
	
	#region Indicator Icon
	/// <summary>
	/// Returns the icon to the game's pool and clears the reference, so the next
	/// SetIndicatorIconShown checks out a fresh one.
	/// </summary>
	protected void CheckInIndicatorIcon() {
		if(null != indicatorIcon_) {
			gameMain_.EnemyIndicatorIconPool_.CheckInIcon(indicatorIcon_);
			indicatorIcon_ = null;
		}
	}
	
	/// <summary>
	/// The icon shows only for an ungrabbed, grabbable, living enemy that was not just dropped by
	/// the claw.
	/// </summary>
	protected bool BaseIndicatorIconShownCondition() {
		return !IsGrabLocked_ && CanBeGrabLocked_ && !Dying_ && !DroppedByClaw_;
	}
	protected virtual bool IndicatorIconShownCondition() {
		return BaseIndicatorIconShownCondition();
	}
	
	protected void UpdateIndicatorIcon() {
		bool shouldBeShown = IndicatorIconShownCondition();
		SetIndicatorIconShown(shouldBeShown);
	}
	
	/// <summary>
	/// Updates the score on a checked-out icon; it has no effect before an icon is checked out.
	/// </summary>
	protected void RefreshIndicatorIconScoreValue(int scoreValue) {
		if(null != indicatorIcon_) {
			indicatorIcon_.ScoreValue_ = scoreValue;
		}
	}
	
	// One icon per enemy, checked out the first time it is to be shown and kept (scaled in and
	// out by Shown_) until the enemy goes back to its pool.
	protected void SetIndicatorIconShown(bool shown) {
		if(shown && null == indicatorIcon_) {
			indicatorIcon_ = gameMain_.EnemyIndicatorIconPool_.CheckOutIcon();
			if(null != indicatorIcon_) {
				indicatorIcon_.SetEnemyData(transform, IndicatorIconInitialScoreValue_);
			}
		}
		if(null != indicatorIcon_) {
			indicatorIcon_.Shown_ = shown;
		}
	}
	/// <summary>
	/// Maps each enemy type to its UI icon name; the count and undefined values give an empty
	/// string.
	/// </summary>
	public static string GetUIIconNameForEnemyType(EnemyType enemyType) {
		switch(enemyType) {
		case EnemyType.Ogre:
			return "ui01_09";
		case EnemyType.OgreRun:
			return "ui01_13";
		case EnemyType.Decap:
			return "ui01_10";
		case EnemyType.Chubby:
			return "ui01_11";
		case EnemyType.ChubbyRoll:
			return "ui01_15";
		case EnemyType.Mole:
			return "ui01_18";
		case EnemyType.Mimic:
			return "ui01_23";
		case EnemyType.MimicRun:
			return "ui01_24";
		case EnemyType.Spring:
			return "ui01_12";
		case EnemyType.SpringJump:
			return "ui01_16";
		case EnemyType.SpringWiggle:
			return "ui01_20";
		case EnemyType.Ogre2:
			return "ui01_26";
		case EnemyType.Ogre3:
			return "ui01_25";
		default:
			return string.Empty;
		}
	}
	#endregion
}
