/*
 * Drives a mole enemy through a loop of digging up out of a hole, idling, digging back down and
 * travelling underground to a random waypoint, where the cycle starts again. Each phase is an
 * EnemyAction timer whose callbacks are named by string and whose state durations come from the
 * static arrays. Several callbacks chain into the next phase by starting another action. A
 * separate hole object and latch object are created in OverrideAwake and kept in sync by the mole.
 * CollisionPattern_ sets physics layers and kinematic flags for the head and spines together.
 * While the mole is grab-locked, FixedUpdateLatch stretches the spine joints toward the latch and
 * starts a snapback once the mole rises high enough.
 */
using UnityEngine;
using System;

public class FieldEnemyMole : FieldEnemyBase
{
	/// <summary>
	/// The trailing ActionStates and Undefined entries are not real phases; actionState_ starts at
	/// Undefined until a Begin method or reset assigns a phase.
	/// </summary>
	protected enum ActionState
	{
		Underground = 0,
		DiggingUp = 1,
		AboveGroundIdle = 2,
		DiggingDown = 3,
		AboveGroundEscaping = 4,
		ActionStates = 5,
		Undefined = 6
	};

	/// <summary>
	/// Singular pops up once and then idles. Multiple dips down and straight back up until
	/// popUpLoopCounter_ reaches PopUpMultipleTimesToLoop_.
	/// </summary>
	protected enum PopUpType
	{
		Singular = 0,
		Multiple = 1,
		PopUpTypes = 2,
		Undefined = 3
	};

	protected enum CollisionPattern
	{
		Underground = 0,			// Head & spines
		HeadAboveGround = 1,		// Head only
		FullyAboveGround = 2,		// Head & spines
		CollisionPattern = 3,
		Undefined = 4
	};

	/// <summary>
	/// In each per-action state enum, the entry after the real states equals the state count and is
	/// passed to EnemyAction.Setup. The matching duration array is indexed by these values.
	/// </summary>
	protected enum MoleRespawnState
	{
		Inactive = 0,
		OpenHole = 1,
		MoleRespawnStates = 2,
		Undefined = 3
	};

	protected enum DigUpState
	{
		Inactive = 0,
		OpenHole = 1,
		MoveOutOfHole = 2,
		DigUpStates = 3,
		Undefined = 4
	};

	protected enum DigDownState
	{
		Inactive = 0,
		MoveIntoHole = 1,
		CloseHole = 2,
		DigDownStates = 3,
		Undefined = 4
	};

	protected enum SnapbackState
	{
		Inactive = 0,
		SnappingBack = 1,
		SnapbackStates = 2,
		Undefined = 3
	};

	protected enum OpenHoleState
	{
		Inactive = 0,
		OpenHole = 1,
		OpenHoleStates = 2,
		Undefined = 3
	};

	protected enum CloseHoleState
	{
		Inactive = 0,
		CloseHole = 1,
		CloseHoleStates = 2,
		Undefined = 3
	};

	protected enum MoveUndergroundState
	{
		Inactive = 0,
		Move = 1,
		MoveUndergroundStates = 2,
		Undefined = 3
	};

	protected enum IdleState
	{
		Inactive = 0,
		Idle = 1,
		IdleStates = 2,
		Undefined = 3
	};

	protected enum HoleState
	{
		Closed = 0,
		HalfOpen = 1,
		FullyOpen = 2,
		HoleStates = 3,
		Undefined = 4
	};

	/// <summary>
	/// Added to the measured spine-to-latch distance in FixedUpdateLatch before the joint limits
	/// are set.
	/// </summary>
	public float LatchLeeway_ = 10.5f;
	/// <summary>
	/// Compared with the mole's own local y, not with the claw's position, while the claw is
	/// raising.
	/// </summary>
	public float BeginSnapbackClawY_ = 2.0f;
	public float UndergroundMovementSpeed_ = 2.0f;
	/// <summary>
	/// Chance from 0 to 100 that a new pop-up cycle is Multiple. At 50, roughly half of cycles
	/// loop.
	/// </summary>
	public float PopUpMultiplePercentage_ = 50.0f;
	public int PopUpMultipleTimesToLoop_ = 2;


	protected const int SpineColliderCount_ = 2;

	/// <summary>
	/// The mole's y when fully buried. Dig up lerps from here to HeadAboveGroundY_, and dig down
	/// lerps back.
	/// </summary>
	protected const float UndergroundY_ = -1.574148f;
	protected const float HeadAboveGroundY_ = 0.0f;
	/// <summary>
	/// Fraction of MoveOutOfHole progress after which the knockback is sent once.
	/// </summary>
	protected const float DigUpMoveOutOfHoleKnockForceT_ = 0.4f;
	
	protected ActionState actionState_ = ActionState.Undefined;
	protected PopUpType popUpType_ = PopUpType.Undefined;
	
	/// <summary>
	/// Created in OverrideAwake and re-parented to the mole's parent, so these are siblings that
	/// must be moved, toggled and destroyed explicitly.
	/// </summary>
	protected MoleHole slaveMoleHole_ = null;
	protected MoleLatch slaveMoleLatch_ = null;
	
	protected Vector3 beginDigUpPosition_ = Vector3.zero;
	protected Vector3 beginDigDownPosition_ = Vector3.zero;
	
	protected CollisionPattern collisionPattern_ = CollisionPattern.Undefined;
	
	// Actions
	protected EnemyAction moleRespawnAction_ = null;
		protected static float[] MoleRespawnStateDuration_ = { 0.0f,					// Inactive
															   0.5f };					// OpenHole
	protected EnemyAction digUpAction_ = null;
		protected static float[] DigUpStateDuration_ = { 0.0f,						// Inactive
													   0.5f,						// OpenHole
													   0.5f };						// MoveOutOfHole
	protected EnemyAction digDownAction_ = null;
		/// <summary>
		/// Static initializers run in textual order, so DigUpStateDuration_ is already filled here.
		/// This mirrors dig up: MoveIntoHole takes MoveOutOfHole's 0.5 and CloseHole takes
		/// OpenHole's 0.5.
		/// </summary>
		protected static float[] DigDownStateDuration_ = { 0.0f,						// Inactive
													      DigUpStateDuration_[(int)DigUpState.MoveOutOfHole],		// MoveIntoHole
													      DigUpStateDuration_[(int)DigUpState.OpenHole] };		// CloseHole
	protected EnemyAction snapbackAction_ = null;
		protected static float[] SnapbackStateDuration_ = { 0.0f,					// Inactive
														   0.5f };					// SnappingBack
	protected EnemyAction openHoleAction_ = null;
		protected static float[] OpenHoleStateDuration_ = { 0.0f,					// Inactive
														   0.25f };					// OpenHole
	protected EnemyAction closeHoleAction_ = null;
		protected static float[] CloseHoleStateDuration_ = { 0.0f,					// Inactive
														   0.5f };					// CloseHole
	protected EnemyAction moveUndergroundAction_ = null;
		/// <summary>
		/// The -1 for Move is replaced in BeginMoveUnderground by distance divided by
		/// UndergroundMovementSpeed_ before each initiation.
		/// </summary>
		protected static float[] MoveUndergroundStateDuration_ = { 0.0f,			// Inactive
															   	  -1.0f };			// Move
	protected EnemyAction idleAction_ = null;
		protected static float[] IdleStateDuration_ = { 0.0f,						// Inactive
													   5.0f };						// Idle
	
	protected Collider[] spineCollider_ = new Collider[SpineColliderCount_];
	protected ConfigurableJoint[] spineJoint_ = new ConfigurableJoint[SpineColliderCount_];
	protected Vector3[] spineInitPosOffsetFromHead_ = new Vector3[SpineColliderCount_];
	protected Quaternion[] spineInitRot_ = new Quaternion[SpineColliderCount_];
	
	/// <summary>
	/// Ensures the dig-up knockback fires once per dig up. BeginDigUp clears it.
	/// </summary>
	protected bool digUpFiredKnockForce_ = false;
	
	protected Vector3[] spineBeginDeathSequencePos_ = new Vector3[SpineColliderCount_];
	protected Quaternion[] spineBeginDeathSequenceRot_ = new Quaternion[SpineColliderCount_];
	
	/// <summary>
	/// Hole x scale captured when an open or close starts; the free-mode hole lerps use it as their
	/// start scale.
	/// </summary>
	protected float initHoleScale_ = 0.0f;
	protected int popUpLoopCounter_ = 0;
	
	protected float[] spineInitLimit_ = new float[SpineColliderCount_];
	/// <summary>
	/// Half of the leeway-extended limit, recorded on each latched fixed step. The snapback lerp
	/// starts from this value.
	/// </summary>
	protected float latchedSnapbackMaximumLimit_ = 0.0f;
	
	protected bool startedSnapback_ = false;
	
	protected Vector3 moveUndergroundInitPos_ = Vector3.zero;
	protected Vector3 moveUndergroundTarget_ = Vector3.zero;

	public override EnemyType EnemyType_
	{
		get { return EnemyType.Mole; }
	}

	protected override float BaseYValue_
	{
		// For example, -1.574148 + 0.2 gives -1.374148.
		get { return UndergroundY_ + 0.2f; } // 0.2 is arbitrary, but the actual y value didn't look as in frame as I wanted it to be
	}

	public override bool Respawning_
	{
		// True only while the respawn action runs: the hole half-opens, and then
		// MoleRespawnOnFinished digs the mole up.
		get { return moleRespawnAction_.Active_; }
	}

	protected override bool FallOverAllowed_
	{
		get { return false; }
	}
	
	protected override bool AboveGround_
	{
		// HeadAboveGround does not count, so a mole peeking out or grab-locked with the head only
		// is not treated as above ground.
		get { return CollisionPattern.FullyAboveGround == CollisionPattern_; }
	}

	protected override bool PhysicalCollidersEnabled_ 
	{
		// Writes from the base class are ignored. Collider layers and kinematic flags here come
		// only from the CollisionPattern_ setter.
		set {}
	}
	
	protected CollisionPattern CollisionPattern_
	{
		get { return collisionPattern_; }
		// Underground puts head and spines on NoCollisions, kinematic, without gravity.
		// HeadAboveGround makes the head collide on Enemy but stay kinematic, while the spines
		// become dynamic with gravity on NoCollisions. FullyAboveGround makes everything dynamic,
		// with the spines colliding on EnemyMinor. The body rigidbody and every spine rigidbody
		// get the same gravity flag.
		set 
		{ 
			collisionPattern_ = value;
			int layer = -1; // Default Unity layer
			int spineLayer = -1;
			bool useGravity = false;
			bool isKinematic = false;
			bool spineIsKinematic = false;
			switch(collisionPattern_)
			{
			case CollisionPattern.Underground:
				layer = LayerMask.NameToLayer(Layers.NoCollisions);
				spineLayer = LayerMask.NameToLayer(Layers.NoCollisions);
				useGravity = false;
				isKinematic = true;
				spineIsKinematic = true;
				break;
			case CollisionPattern.HeadAboveGround:
				layer = LayerMask.NameToLayer(Layers.Enemy);
				spineLayer = LayerMask.NameToLayer(Layers.NoCollisions);
				useGravity = true;
				isKinematic = true;
				spineIsKinematic = false;
				break;
			case CollisionPattern.FullyAboveGround:
				layer = LayerMask.NameToLayer(Layers.Enemy);
				spineLayer = LayerMask.NameToLayer(Layers.EnemyMinor);
				useGravity = true;
				isKinematic = false;
				spineIsKinematic = false;
				break;
			}
			
			rigidbody.useGravity = useGravity;
			Utility.SetRigidbodyIsKinematicWithReset(rigidbody, isKinematic);
			
			physicalHeadCollider_.gameObject.layer = layer;
			
			for(int cIndex = 0; cIndex < SpineColliderCount_; cIndex++)
			{
				spineCollider_[cIndex].gameObject.layer = spineLayer;
				spineCollider_[cIndex].rigidbody.useGravity = useGravity;
				Utility.SetRigidbodyIsKinematicWithReset(spineCollider_[cIndex].rigidbody, spineIsKinematic);
			}
		}
	}

	public Rigidbody BottomSpineRigidbody_
	{
		// The last spine is the one whose distance to the latch sets the joint limits in
		// FixedUpdateLatch.
		get { return spineCollider_[SpineColliderCount_ - 1].rigidbody; }	
	}
	
	public ConfigurableJoint BottomSpineJoint_
	{
		get { return spineJoint_[SpineColliderCount_ - 1]; }	
	}
	
	protected override void OverrideAwake ()
	{
		// Setup the spine's colliders
		for(int cIndex = 0; cIndex < SpineColliderCount_; cIndex++)
		{
			// cIndex 0 and 1 resolve to spine2 and spine3 under the model root. The offsets and
			// rotations saved here are world-space values taken at Awake, and ResetBody and the
			// death sequence return the spines to them.
			Transform spinePart = transform.Find("chara_mole_2/Root/spine" + (cIndex + 2).ToString());
			spineCollider_[cIndex] = spinePart.GetComponent<Collider>();
			spineJoint_[cIndex] = spinePart.GetComponent<ConfigurableJoint>();
			spineInitPosOffsetFromHead_[cIndex] = spineCollider_[cIndex].transform.position - transform.position;
			spineInitRot_[cIndex] = spineCollider_[cIndex].transform.rotation;
			
			// The authored joint limit, restored when a snapback finishes.
			spineInitLimit_[cIndex] = spineJoint_[cIndex].linearLimit.limit;
		}
		
		// Instantiating as a child places the object at the mole. Its rotation is then cleared and
		// it is detached, so it does not follow the mole as it moves, and it is finally parented
		// beside the mole under the same parent.
		GameObject slaveHoleObj = Utility.InstantiateAsChildOf("GameActors/Enemy/MoleHole", transform, true);
		slaveHoleObj.transform.rotation = Quaternion.identity;
		slaveHoleObj.transform.parent = null;
		slaveMoleHole_ = slaveHoleObj.GetComponent<MoleHole>();
		slaveMoleHole_.Setup(this);
		slaveMoleHole_.transform.parent = transform.parent;
		
		GameObject slaveLatchObj = Utility.InstantiateAsChildOf("GameActors/Enemy/MoleLatch", transform, true);
		slaveLatchObj.transform.rotation = Quaternion.identity;
		slaveLatchObj.transform.parent = null;
		slaveMoleLatch_ = slaveLatchObj.GetComponent<MoleLatch>();
		slaveMoleLatch_.Setup(this);
		slaveMoleLatch_.transform.parent = transform.parent;
		
		// Setup all the actions
		moleRespawnAction_ = new EnemyAction();
		moleRespawnAction_.Setup(this, (int)MoleRespawnState.MoleRespawnStates, MoleRespawnStateDuration_, false);
		moleRespawnAction_.MasterOnFinishedMethod_ = "MoleRespawnOnFinished";
		moleRespawnAction_.MasterOnUpdateStateMethod_ = "MoleRespawnOnUpdateState";
		moleRespawnAction_.MasterOnAdvanceStateMethod_ = "MoleRespawnOnAdvanceState";
		
		digUpAction_ = new EnemyAction();
		digUpAction_.Setup(this, (int)DigUpState.DigUpStates, DigUpStateDuration_, false);
		digUpAction_.MasterOnFinishedMethod_ = "DigUpOnFinished";
		digUpAction_.MasterOnUpdateStateMethod_ = "DigUpOnUpdateState";
		digUpAction_.MasterOnAdvanceStateMethod_ = "DigUpOnAdvanceState";
		
		digDownAction_ = new EnemyAction();
		digDownAction_.Setup(this, (int)DigDownState.DigDownStates, DigDownStateDuration_, false);
		digDownAction_.MasterOnFinishedMethod_ = "DigDownOnFinished";
		digDownAction_.MasterOnUpdateStateMethod_ = "DigDownOnUpdateState";
		digDownAction_.MasterOnAdvanceStateMethod_ = "DigDownOnAdvanceState";
		
		snapbackAction_ = new EnemyAction();
		// Snapback is the only action set up with true as its last argument. It is also the only
		// one ticked from OverrideFixedUpdate, next to the joint-limit work in FixedUpdateLatch.
		snapbackAction_.Setup(this, (int)SnapbackState.SnapbackStates, SnapbackStateDuration_, true);
		snapbackAction_.MasterOnFinishedMethod_ = "SnapbackOnFinished";
		snapbackAction_.MasterOnUpdateStateMethod_ = "SnapbackOnUpdateState";
		snapbackAction_.MasterOnAdvanceStateMethod_ = "SnapbackOnAdvanceState";
		
		openHoleAction_ = new EnemyAction();
		openHoleAction_.Setup(this, (int)OpenHoleState.OpenHoleStates, OpenHoleStateDuration_, false);
		openHoleAction_.MasterOnFinishedMethod_ = "OpenHoleOnFinished";
		openHoleAction_.MasterOnUpdateStateMethod_ = "OpenHoleOnUpdateState";
		openHoleAction_.MasterOnAdvanceStateMethod_ = "OpenHoleOnAdvanceState";
		
		closeHoleAction_ = new EnemyAction();
		closeHoleAction_.Setup(this, (int)CloseHoleState.CloseHoleStates, CloseHoleStateDuration_, false);
		closeHoleAction_.MasterOnFinishedMethod_ = "CloseHoleOnFinished";
		closeHoleAction_.MasterOnUpdateStateMethod_ = "CloseHoleOnUpdateState";
		closeHoleAction_.MasterOnAdvanceStateMethod_ = "CloseHoleOnAdvanceState";
		
		moveUndergroundAction_ = new EnemyAction();
		moveUndergroundAction_.Setup(this, (int)MoveUndergroundState.MoveUndergroundStates, MoveUndergroundStateDuration_, false);
		moveUndergroundAction_.MasterOnFinishedMethod_ = "MoveUndergroundOnFinished";
		moveUndergroundAction_.MasterOnUpdateStateMethod_ = "MoveUndergroundOnUpdateState";
		moveUndergroundAction_.MasterOnAdvanceStateMethod_ = "MoveUndergroundOnAdvanceState";
		
		idleAction_ = new EnemyAction();
		idleAction_.Setup(this, (int)IdleState.IdleStates, IdleStateDuration_, false);
		idleAction_.MasterOnFinishedMethod_ = "IdleOnFinished";
		idleAction_.MasterOnUpdateStateMethod_ = "IdleOnUpdateState";
		idleAction_.MasterOnAdvanceStateMethod_ = "IdleOnAdvanceState";
		
		// Prep the hole's position
		slaveMoleHole_.LerpClosedToHalfOpen(1.0f);
		
		MoleRespawnOnFinished(); // Gets it to a fresh state
		shadowHead_.hideShadow_ = true;
	}
	
	protected override void OverrideFixedUpdate ()
	{
		// Latch runs before snapbackAction_.Update, so a snapback started in FixedUpdateLatch gets
		// its first tick in the same physics step.
		FixedUpdateLatch();
		FixedUpdateEscaping();
		
		snapbackAction_.Update();
	}

	protected override void OverrideUpdate ()
	{
		// The respawn action is not ticked here; UpdateRespawnSequence ticks it.
		digUpAction_.Update();
		digDownAction_.Update();
		openHoleAction_.Update();
		closeHoleAction_.Update();
		moveUndergroundAction_.Update();
		idleAction_.Update();
		
		// The hole follows the mole whenever it is underground or moving vertically. In the other
		// phases it follows only while no close-hole animation is running, so a closing hole stays
		// where it began.
		if(ActionState.Underground == actionState_ || 
			ActionState.DiggingUp == actionState_ ||
			ActionState.DiggingDown == actionState_ ||	// it should pose no sever effects if this is run for this anyway
			!closeHoleAction_.Active_)
		{
			slaveMoleHole_.SetPosition(transform.position);
		}
	}
	
	protected override void OverrideOnDestroy ()
	{
		// The hole and latch are not children of the mole, so destroying the mole would leave them
		// behind without these calls.
		if(null != slaveMoleHole_)
		{
			GameObject.Destroy(slaveMoleHole_.gameObject);
		}
		
		if(null != slaveMoleLatch_)
		{
			GameObject.Destroy(slaveMoleLatch_.gameObject);
		}
	}
	
	protected override void OverrideBeginDeathSequence ()
	{
		// Switching to Underground first makes the spines kinematic, so the transform writes in
		// OverrideUpdateDeathSequence are not fought by physics.
		CollisionPattern_ = CollisionPattern.Underground;
		// Capture the positions so Mole's spines smoothly move into place
		for(int cIndex = 0; cIndex < SpineColliderCount_; cIndex++)
		{
			spineBeginDeathSequencePos_[cIndex] = spineCollider_[cIndex].transform.position;
			// The EnteringPosition lerp below blends from this world position to the head-relative
			// rest position.
			spineBeginDeathSequenceRot_[cIndex] = spineCollider_[cIndex].transform.rotation;
		}
	}
	
	protected override void OverrideUpdateDeathSequence ()
	{
		// t is the fraction of the current death state's duration that has elapsed, used by the
		// EnteringPosition lerps.
		float t = deathSequenceTimer_ / DeathSequenceStateDuration_[(int)deathSequenceState_];
		switch(deathSequenceState_)
		{
		case DeathSequenceState.EnteringPosition:
			for(int cIndex = 0; cIndex < SpineColliderCount_; cIndex++)
			{
				// All we're worrying about is the mole spine's, since the people are in the holes and the base body
				// is not going through any form of death cycle
				Vector3 targetPos = transform.position + spineInitPosOffsetFromHead_[cIndex];
				spineCollider_[cIndex].transform.position = Vector3.Lerp(spineBeginDeathSequencePos_[cIndex], targetPos, t);
				spineCollider_[cIndex].transform.rotation = Quaternion.Slerp(spineBeginDeathSequenceRot_[cIndex], Quaternion.identity, t);
			}
			break;
		case DeathSequenceState.Sink:
			if(DeathSequenceState.Sink == deathSequenceState_)
			{
				// Close this above ground hole... this will be the visual change for it sinking
				slaveMoleHole_.LerpClosedToFullyOpen(1.0f - deathSequenceTimer_);
			}
			break;
		}
	}
	
	protected void ResetBody()
	{
		// Snaps spines back to their Awake offsets from the head and their Awake rotations.
		// Callers run this after moving the mole so the spines follow it.
		for(int cIndex = 0; cIndex < SpineColliderCount_; cIndex++)
		{
			spineCollider_[cIndex].transform.position = transform.position + spineInitPosOffsetFromHead_[cIndex];
			spineCollider_[cIndex].transform.rotation = spineInitRot_[cIndex];
		}
	}
	
	protected void ResetLatch()
	{
		// Moves the latch under the mole in x and z but keeps its current height.
		slaveMoleLatch_.transform.position = new Vector3(transform.position.x, slaveMoleLatch_.transform.position.y, transform.position.z);
		Utility.ResetRigidbody(slaveMoleLatch_.rigidbody);
		
		// Reset the latch separately since it's parent is the Mole marker
		slaveMoleLatch_.rigidbody.isKinematic = true; // Don't let it inadvertently move from physics yet -- out of the way
	}

	protected override void OverrideBeginRespawnSequence ()
	{
	}

	protected override void BeginRespawnSequence (Vector3 targetPos, Quaternion rot)
	{
		// Made non-colliding before teleporting, so the move does not collide with anything.
		CollisionPattern_ = CollisionPattern.Underground;

		transform.position = targetPos; // Mole doesn't respawn in the water
		transform.rotation = rot;
		
		ResetBody();
		
		// Runs the OpenHole state for 0.5 s, and then MoleRespawnOnFinished resets and digs up.
		moleRespawnAction_.Initiate();
	}

	protected override void UpdateRespawnSequence ()
	{
		moleRespawnAction_.Update();
	}
	
	/*******************************************
	 * Action Methods
	 * *****************************************/
	
	protected void MoleRespawnOnFinished()
	{
		// Keeps the respawn x and z but restores the spawn height before digging up.
		Reset(new Vector3(transform.position.x, initialPos_.y, transform.position.z), initialRot_);
		BeginDigUp();
	}
	
	protected void MoleRespawnOnUpdateState()
	{
		MoleRespawnState state = (MoleRespawnState)moleRespawnAction_.ActionState_;
		switch(state)
		{
		case MoleRespawnState.Inactive:
			break;
		case MoleRespawnState.OpenHole:
			// Progress 0 to 1 of the 0.5 s OpenHole state, opening the hole from closed to half
			// open.
			slaveMoleHole_.LerpClosedToHalfOpen(moleRespawnAction_.ActionT_);
			break;
		}
	}
	
	protected void MoleRespawnOnAdvanceState()
	{
	}
	
	protected override void OverrideEnterGrabLockStatus ()
	{
		// Only the head collides while grabbed. The spines are dynamic but on NoCollisions, so the
		// joints can stretch toward the latch.
		CollisionPattern_ = CollisionPattern.HeadAboveGround;
		actionState_ = ActionState.AboveGroundIdle;
		
		// Reset this mole's decisions on what to do... go away if it was idling, etc.
		idleAction_.Cancel();
		// Clearing the pop-up type makes the next BeginDigUp roll a new Singular or Multiple
		// choice.
		popUpType_ = PopUpType.Undefined;
	}
	
	protected override void OverrideExitGrabLockStatus ()
	{
		CollisionPattern_ = CollisionPattern.FullyAboveGround;
		
		// Disable the latch - this functionally releases the grab lock
		slaveMoleLatch_.LatchedToMasterMole_ = false;
		
		// Snap it back in action
		BeginSnapback();
		
		// Also, even if the joint is free, the Mole will not move past the surface
		for(int sIndex = 0; sIndex < SpineColliderCount_; sIndex++)
		{
			if(spineJoint_[sIndex].transform.position.y < StandingCrawlTSubspaceEnd_)
			{
				Utility.SetTransPosY(spineJoint_[sIndex].transform, StandingCrawlTSubspaceEnd_);
			}
		}
	}
	
	protected void FixedUpdateLatch()
	{
		// Works only while grab-locked and still latched. Once the latch is released, whether by
		// snapback or by leaving the grab lock, this stops adjusting limits.
		if(!IsGrabLocked_ || !slaveMoleLatch_.LatchedToMasterMole_)
		{
			return;
		}
		
		// http://docs.unity3d.com/Documentation/ScriptReference/ConfigurableJoint.html
		float fullyExtendedLimit = Vector3.Distance(BottomSpineRigidbody_.transform.position, slaveMoleLatch_.transform.position);
		float fullyExtendedLimitWithLeeway = fullyExtendedLimit + LatchLeeway_;
		float halfLimit = fullyExtendedLimitWithLeeway / 2.0f;
		latchedSnapbackMaximumLimit_ = halfLimit;
		
		ClawController.ClawMovementState movementState = gameMain_.ClawController_.ClawMovementState_;
		if(movementState == ClawController.ClawMovementState.Raising)
		{
			float localY = transform.localPosition.y;			
			// The first step above the threshold releases the latch, shortens the joints to the
			// half limit and starts the snapback. Below the threshold, the joints are held at the
			// full extended limit and the flag is cleared.
			bool snapBack = localY > BeginSnapbackClawY_;
			if(snapBack)
			{
				if(!startedSnapback_)
				{
					slaveMoleLatch_.LatchedToMasterMole_ = false;
					
					// Set each joint to half of the enabled limit (having the joint shorten) (unsure how the joint is set up to just lengthen the joint like the limited case)
					for(int jointIndex = 0; jointIndex < SpineColliderCount_; jointIndex++)
					{
						Utility.ConfigurableJointLimit(spineJoint_[jointIndex], halfLimit);
					}
					
					BeginSnapback();
					startedSnapback_ = true;
				}
			}
			else
			{
				// Set each joint to the enabled limit
				for(int jointIndex = 0; jointIndex < SpineColliderCount_; jointIndex++)
				{
					Utility.ConfigurableJointLimit(spineJoint_[jointIndex], fullyExtendedLimitWithLeeway);
				}
				
				startedSnapback_ = false;
			}
		}
	}
	
	protected void FixedUpdateEscaping()
	{
		if(actionState_ != ActionState.AboveGroundEscaping)
		{
			return;
		}
		
		// The direction toward the hole is flattened to the mole's own height.
		Vector3 digTarget = slaveMoleHole_.transform.position;
		digTarget.y = transform.position.y;
		Vector3 digDirection = (digTarget - transform.position).normalized;
		
	}
	
	protected void BeginDigUp()
	{
		// Rolled only when Undefined, so repeat dig ups inside a Multiple cycle keep their type
		// and counter.
		if(popUpType_ == PopUpType.Undefined)
		{
			if(Utility.RandomPercentage() < PopUpMultiplePercentage_)
			{
				popUpType_ = PopUpType.Multiple;
			}
			else
			{
				popUpType_ = PopUpType.Singular;
			}
			
			popUpLoopCounter_ = 0;
		}
		
		actionState_ = ActionState.DiggingUp;
		beginDigUpPosition_ = transform.position;
		
		digUpFiredKnockForce_ = false;
		
		// Latch and body are reset at the current position before the rise, because the mole may
		// have just moved underground or respawned.
		ResetLatch();
		ResetBody();
		
		digUpAction_.Initiate();
	}
	
	protected void DigUpOnFinished()
	{
		// With PopUpMultipleTimesToLoop_ = 2, the first finish sets the counter to 1 and dips
		// down; DigDownOnFinished then digs up again. The second finish sets it to 2 and switches
		// to Singular, which falls into the block below on the same call.
		if(popUpType_ == PopUpType.Multiple)
		{
			++popUpLoopCounter_;
			if(popUpLoopCounter_ >= PopUpMultipleTimesToLoop_)
			{
				popUpType_ = PopUpType.Singular;
			}
			else
			{
				BeginDigDown();
			}
			
		}
		
		// A single pop-up, or the last one of a Multiple cycle, ends latched and idling. Resetting
		// the type means the next cycle rolls again.
		if(PopUpType.Singular == popUpType_)
		{
			DigUpOnFinishedLatch();
			BeginIdle();
			popUpType_ = PopUpType.Undefined;
		}
	}
	
	protected void DigUpOnFinishedLatch()
	{
		CollisionPattern_ = CollisionPattern.HeadAboveGround;
		slaveMoleLatch_.LatchedToMasterMole_ = true;
		// The grab lock becomes possible only here, once the head is above ground. BeginDigDown
		// and OverrideReset turn it off again.
		canBeGrabLocked_ = true;
	}
	
	protected void DigUpOnUpdateState()
	{
		DigUpState state = (DigUpState)digUpAction_.ActionState_;
		switch(state)
		{
		case DigUpState.Inactive:
			break;
		case DigUpState.OpenHole:
		// On later Multiple loops the hole was left open by dig down, so it is not reopened. The
		// hole is also left alone while a free-mode open or close animation owns it.
		if(PopUpType.Multiple != popUpType_ || popUpLoopCounter_ == 0) // Don't bother opening if we're looping through this state again in Multiple popUpType_ 
		{
			if(!openHoleAction_.Active_ && !closeHoleAction_.Active_)
			{
				float openHoleT = TweenExt.SmoothStep(digUpAction_.ActionT_);
				slaveMoleHole_.LerpHalfOpenToFullyOpen(openHoleT);
			}
		}
			break;
		case DigUpState.MoveOutOfHole:
			// The knockback is sent once, partway up, to every enemy in gameMain_.FieldEnemies_.
			if(!digUpFiredKnockForce_ && digUpAction_.ActionT_ > DigUpMoveOutOfHoleKnockForceT_)
			{
				// Feed an explosion - friendly fire is off
				foreach(FieldEnemyBase enemy in gameMain_.FieldEnemies_)
				{
					enemy.GetKnockedBackByMole(transform.position);
				}
				
				digUpFiredKnockForce_ = true;
			}
			
			float t = TweenExt.SmoothStep(digUpAction_.ActionT_);
			// At a smoothed t of 0.5, y = -1.574148 / 2 = -0.787074.
			float y = UnityEngine.Mathf.Lerp(UndergroundY_, HeadAboveGroundY_, t);
			Utility.SetTransPosY(transform, y);
			break;
		}
	}
	
	protected void DigUpOnAdvanceState()
	{
		DigUpState state = (DigUpState)digUpAction_.ActionState_;
		switch(state)
		{
		case DigUpState.MoveOutOfHole:
			// The HeadOut animation is set when the action advances and its state reads
			// MoveOutOfHole.
			SetAnimation(AnimationType.HeadOut);
			break;
		}
	}
	
	protected void BeginDigDown()
	{
		actionState_ = ActionState.DiggingDown;
		beginDigDownPosition_ = transform.position;
		
		// Collisions and grabbing are switched off before the descent begins.
		CollisionPattern_ = CollisionPattern.Underground;
		canBeGrabLocked_ = false;
		
		digDownAction_.Initiate();
	}
	
	protected void DigDownOnFinished()
	{
		// A Multiple cycle goes straight back up in the same spot. Otherwise the mole restores its
		// spawn height and travels to a new waypoint.
		if(PopUpType.Multiple == popUpType_)
		{
			BeginDigUp();
		}
		else
		{
			actionState_ = ActionState.Underground;
			CollisionPattern_ = CollisionPattern.Underground;
			
			
			Reset(new Vector3(transform.position.x, initialPos_.y, transform.position.z), initialRot_);
			BeginMoveUnderground();
		}
	}
	
	protected void DigDownOnUpdateState()
	{
		DigDownState state = (DigDownState)digDownAction_.ActionState_;
		switch(state)
		{
		case DigDownState.Inactive:
			break;
		case DigDownState.MoveIntoHole:
			float moveDownT = TweenExt.SmoothStep(digDownAction_.ActionT_);
			// Mirrors the MoveOutOfHole lerp, going from above ground to underground over the same
			// 0.5 s.
			float y = UnityEngine.Mathf.Lerp(HeadAboveGroundY_, UndergroundY_, moveDownT);
			Utility.SetTransPosY(transform, y);
			break;
		case DigDownState.CloseHole:
			// A Multiple mole will immediately dig up again, so the hole stays fully open.
			// Otherwise it goes from fully open back to half open.
			if(PopUpType.Multiple != popUpType_)// Don't bother closing if we're gonna loop through this state again (and therefore open it again)
			{
				if(!openHoleAction_.Active_ && !closeHoleAction_.Active_)
				{
					float closeHoleT = TweenExt.SmoothStep(digDownAction_.ActionT_);
					slaveMoleHole_.LerpHalfOpenToFullyOpen(1.0f - closeHoleT);
				}
			}
			break;
		}
	}
	
	protected void DigDownOnAdvanceState()
	{
		DigDownState state = (DigDownState)digDownAction_.ActionState_;
		switch(state)
		{
		case DigDownState.MoveIntoHole:
			SetAnimation(AnimationType.HeadIn);
			break;
		}
	}
	
	protected void BeginSnapback()
	{
		snapbackAction_.Initiate();
	}
	
	protected void SnapbackOnFinished()
	{
		// Restore the limit to the joint
		for(int jointIndex = 0; jointIndex < SpineColliderCount_; jointIndex++)
		{
			// Puts every joint back to its Awake limit, undoing the half and extended limits set
			// while latched.
			Utility.ConfigurableJointLimit(spineJoint_[jointIndex], spineInitLimit_[jointIndex]);
		}
		
		// Closes the hole only if the mole is still grab-locked when the snapback ends.
		if(IsGrabLocked_)
		{
			BeginCloseHole();
		}
	}
	
	protected void SnapbackOnUpdateState()
	{
		SnapbackState state = (SnapbackState)snapbackAction_.ActionState_;
		switch(state)
		{
		case SnapbackState.Inactive:
			break;
		case SnapbackState.SnappingBack:
			for(int jointIndex = 0; jointIndex < SpineColliderCount_; jointIndex++)
			{
				// Each joint's limit moves from the stored half limit toward its own initial
				// limit. For example, 7.25 to 1 at t = 0.5 gives 4.125.
				float limit = UnityEngine.Mathf.Lerp(latchedSnapbackMaximumLimit_, spineInitLimit_[jointIndex], snapbackAction_.ActionT_);
				Utility.ConfigurableJointLimit(spineJoint_[jointIndex], limit);
			}
			break;
		}
	}
	
	protected void SnapbackOnAdvanceState()
	{
	}
	
	protected void BeginOpenHole()
	{
		// The current scale is the start point, so an open that interrupts a close continues from
		// the partly closed size.
		initHoleScale_ = slaveMoleHole_.transform.localScale.x; // scaling xz uniformly
		
		if(closeHoleAction_.Active_)
		{
			closeHoleAction_.Cancel();
		}
		
		openHoleAction_.Initiate();
	}
	
	protected void OpenHoleOnFinished()
	{
		// Switch to free mode, in which the goal shall be to scale we can take the value from this state
		slaveMoleHole_.LerpFreeToFullyOpen(1.0f, initHoleScale_);
		shadowHead_.hideShadow_ = false;
	}
	
	protected void OpenHoleOnUpdateState()
	{
		OpenHoleState state = (OpenHoleState)openHoleAction_.ActionState_;
		switch(state)
		{
		case OpenHoleState.Inactive:
			break;
		case OpenHoleState.OpenHole:
			float openHoleT = TweenExt.SmoothStep(openHoleAction_.ActionT_);
			slaveMoleHole_.LerpFreeToFullyOpen(openHoleT, initHoleScale_);
			break;
		}
	}
	
	protected void OpenHoleOnAdvanceState()
	{
		
	}
	
	protected void BeginCloseHole()
	{
		// The current scale is captured for the same reason as in BeginOpenHole. The shadow is
		// hidden as soon as closing begins.
		initHoleScale_ = slaveMoleHole_.transform.localScale.x; // scaling xz uniformly
		
		if(openHoleAction_.Active_)
		{
			openHoleAction_.Cancel();
		}
		
		closeHoleAction_.Initiate();
		
		shadowHead_.hideShadow_ = true;
	}
	
	protected void CloseHoleOnFinished()
	{
		// Switch to the limited mode, which doesn't have a 'goal scale'
		slaveMoleHole_.LerpFullyClosedToFree(0.0f, initHoleScale_);
	}
	
	protected void CloseHoleOnUpdateState()
	{
		CloseHoleState state = (CloseHoleState)closeHoleAction_.ActionState_;
		switch(state)
		{
		case CloseHoleState.Inactive:
			break;
		case CloseHoleState.CloseHole:
			float closeHoleT = TweenExt.SmoothStep(closeHoleAction_.ActionT_);
			slaveMoleHole_.LerpFullyClosedToFree(1.0f - closeHoleT, initHoleScale_);
			break;
		}
	}
	
	protected void CloseHoleOnAdvanceState()
	{
		
	}

	protected void BeginMoveUnderground()
	{
		// The target is read from waypoints_[nextWaypoint_] after ChooseNewRandomWaypoint runs.
		ChooseNewRandomWaypoint();
		
		moveUndergroundInitPos_ = transform.position;
		moveUndergroundTarget_ = waypoints_[nextWaypoint_].position;
		moveUndergroundTarget_.y = moveUndergroundInitPos_.y; // Ignore the y in this instance, use however the mole currently is
		
		float distance = Vector3.Distance (moveUndergroundInitPos_, moveUndergroundTarget_);
		// Gives a constant average speed. For example, 6 units at speed 2 gives a 3 s Move state;
		// a target at the current spot gives a zero-length move.
		moveUndergroundAction_.ActionStateDuration_[(int)MoveUndergroundState.Move] = distance / UndergroundMovementSpeed_;
		moveUndergroundAction_.Initiate();
	}
	
	protected void MoveUndergroundOnFinished()
	{
		// Snaps exactly onto the target before the next dig up starts there.
		transform.position = moveUndergroundTarget_;
		BeginDigUp();
	}
	
	protected void MoveUndergroundOnUpdateState()
	{
		MoveUndergroundState state = (MoveUndergroundState)moveUndergroundAction_.ActionState_;
		switch(state)
		{
		case MoveUndergroundState.Move:
			float t = moveUndergroundAction_.ActionT_;
			t = TweenExt.SmoothStep(t);
			transform.position = TweenExt.OverrunLerp(moveUndergroundInitPos_, moveUndergroundTarget_, t);
			break;
		}
	}
	
	protected void MoveUndergroundOnAdvanceState()
	{
	}
	
	protected void BeginIdle()
	{
		actionState_ = ActionState.AboveGroundIdle;
		SetAnimation(AnimationType.LookAround);
		// Lasts 5 s. IdleOnFinished then digs down, unless a grab lock or explosion cancels it
		// first.
		idleAction_.Initiate();
	}
	
	protected void IdleOnFinished()
	{
		// Dig back down
		BeginDigDown();
	}
	
	protected void IdleOnUpdateState()
	{
	}
	
	protected void IdleOnAdvanceState()
	{
	}
	
	// ----
	
	public override void ReceiveExplosionDamage (Vector3 source, float magnitude)
	{
		// Can cancel being idle/popped up here since it's going to get knocked down either way
		if(idleAction_.Active_)
		{
			idleAction_.Cancel();
			BeginDigDown();
		}
	}
	
	protected override void OverrideReset ()
	{
		// Hide the enemy from view and from physical clashes
		CollisionPattern_ = CollisionPattern.Underground;
		
		actionState_ = ActionState.Underground;
		
		ResetBody();
		ResetLatch();
		
		canBeGrabLocked_ = false;
	}
	
	protected override void AdditionalCollisionEnter (CollisionCatch collisionCatch, string collidedLayerName)
	{
		// When crawling and a clash w/ the player char is realized, basically give the player priority for the clash.
		// Cancel the snapback and just follow through with movement.  If the joint gets extended,
		// it might be fun to keep latched, but it would behave funny and would need its own tuning, so just respond to clash with
		// the player char
		if(CollisionPattern.FullyAboveGround == CollisionPattern_ && 
			actionState_ != ActionState.AboveGroundEscaping &&
			isGrounded_ && 
			!digDownAction_.Active_ &&
			collisionCatch.gameObject == this.gameObject)
		{
			// digDownAction_ is started directly instead of through BeginDigDown, so actionState_
			// stays AboveGroundEscaping while it sinks. canBeGrabLocked_ is not changed here, and
			// the hole opens in free mode around it.
			actionState_ = ActionState.AboveGroundEscaping;
			digDownAction_.Initiate();
			CollisionPattern_ = CollisionPattern.Underground;
			BeginOpenHole();
		}
	}
	
	protected override Collider GetPhysicalHeadCollider ()
	{
		return transform.Find("chara_mole_2/Root/neck/sipne1/headpoint/Character_mole_head/KinematicHead").GetComponent(typeof(Collider)) as Collider;
	}

	protected override void SetFallOverAnimation ()
	{
	}
	
	protected override void OverrideCheckIn ()
	{
		// The hole and latch are not children, so they must be deactivated along with the mole.
		slaveMoleHole_.gameObject.SetActive(false);
		slaveMoleLatch_.gameObject.SetActive(false);
		
		this.gameObject.SetActive(false);
	}

	protected override void OverrideCheckOut ()
	{
		this.gameObject.SetActive(true);
		
		slaveMoleHole_.gameObject.SetActive(true);
		// The hole is reset to closed before BeginDigUp starts a new cycle, and the pop-up type is
		// kept from before check-in.
		slaveMoleHole_.LerpClosedToFullyOpen(0.0f);
		
		slaveMoleLatch_.gameObject.SetActive(true);
		
		BeginDigUp();
	}
}
