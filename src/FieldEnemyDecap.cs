/*
 * Runs an enemy built from a head (this object's rigidbody), a separate body object and twelve
 * jointed chain links between them. Awake finds the body and links, records their poses, and moves
 * them under this object's parent so they simulate on their own, which is why OnDestroy and
 * check-in/check-out handle them explicitly. Start detaches the head from the body, and each
 * Update runs respawn placement, the death shrink, a one-second wait before grab lock is allowed,
 * and random run/stop toggling read through Runner_. Reset either hangs the head above the body
 * with the chain stretched straight between them, or restores the recorded body and chain poses.
 */
using UnityEngine;

public class FieldEnemyDecap : FieldEnemyBase
{
	public override FieldEnemyBase.EnemyType EnemyType_ { get { return FieldEnemyBase.EnemyType.Decap; } }
	
	protected override float BaseYValue_ { get { return 0.1024329f; } }
	
	/// <summary>
	/// When true, reset places the head above the body and joins it to StartWithHeadAttachedPoint_
	/// instead of the last chain link, with the links kinematic and grab lock disabled until
	/// BreakHeadFromBody's wait runs out.
	/// </summary>
	public bool StartWithHeadAttached_ = false;
	public Rigidbody StartWithHeadAttachedPoint_ = null;
	
	protected const int NumChainLinks_ = 12;
	/// <summary>
	/// One part per chain link plus the body: 12 + 1 = 13 parts, giving 1.5 / 13 ≈ 0.115 s per
	/// part.
	/// </summary>
	protected const int DeathDisappearParts_ = NumChainLinks_ + 1;
	protected const float DeathDisappearingDuration_ = 1.5f;
	protected const float DeathDisappearingPerPartDuration_ = DeathDisappearingDuration_ / (float)DeathDisappearParts_;
	protected const float WaitForGrabLockAccessDuration_ = 1.0f;
	public float ChainLength_ = 2.0f;
	public float RingOutContinueForceMag_ = 2.0f;
	protected const float BreakHeadFromBodyForceMagnitude_ = 40;
	
	public float RunDurationMin_ = 5.0f;
	public float RunDurationMax_ = 5.0f;
	public float StopDurationMin_ = 1.0f;
	public float StopDurationMax_ = 1.0f;
	
	protected Vector3 bodyInitialPos_ = Vector3.zero;
	protected Quaternion bodyInitialRot_ = Quaternion.identity;
	/// <summary>
	/// Index 0 is the body end, whose connectedBody switches between body rigidbodies on grab lock;
	/// index NumChainLinks_ - 1 is what the head joint connects to once detached.
	/// </summary>
	protected ConfigurableJoint[] chainLink_ = new ConfigurableJoint[NumChainLinks_];
	/// <summary>
	/// World poses, recaptured on each detached reset; respawn uses them as offsets from
	/// initialPos_ and restores their rotations.
	/// </summary>
	protected Vector3[] chainLinkInitialPos_ = new Vector3[NumChainLinks_];
	protected Quaternion[] chainLinkInitialRot_ = new Quaternion[NumChainLinks_];
	protected BoxCollider[] stageWalls_ = new BoxCollider[(int)Defines.StageWall.StageWalls];
	
	/// <summary>
	/// Head goes 1 unit above the respawn reference and the body 0.62 below the head, so the body
	/// ends up 0.38 above the reference.
	/// </summary>
	protected static readonly Vector3 StartWithHeadAttachedHeadOffset_ = 1.0f  * Vector3.up;
	protected static readonly Vector3 StartWithHeadAttachedBodyOffset_ = -0.62f * Vector3.up;
	protected static readonly Quaternion ForcedInitRot_ = Quaternion.Euler( 0, 180, 90 );
	protected static readonly Vector3 BodyForcedInitPos_ = new Vector3(0.07533276f, -1.625361f, 0.03849625f);
	protected static readonly Quaternion BodyForcedInitRot_ = Quaternion.Euler( 0, 0, -90 );
	protected static readonly Vector3 ChainStartForcedInitPos_ = new Vector3(-0.305391f, -1.431108f, 0.08254913f);
	protected static readonly Vector3 ChainEndForcedInitPos_ = new Vector3(0.001717789f, -0.2630568f, 0.0825488f);
	protected Vector3 initBodyPos_ = Vector3.zero;
	protected Quaternion initBodyRot_ = Quaternion.identity;
	protected static readonly Vector3 BreakHeadFromBodyForceDirection_ = new Vector3( 0.5f, 0, 0.5f );
	
	/// <summary>
	/// Local poses captured while body and links are still children of this object, before Awake
	/// reparents them.
	/// </summary>
	protected Vector3 initBodyLocalPos_ = Vector3.zero;
	protected Quaternion initBodyLocalRot_ = Quaternion.identity;
	protected Vector3[] chainLinkInitialLocalPos_ = new Vector3[NumChainLinks_];
	protected Quaternion[] chainLinkInitialLocalRot_ = new Quaternion[NumChainLinks_];
	
	protected Transform bodyGOTransform_;
	protected Animator bodyAnimator_;
	
	protected ConfigurableJoint headBodyJoint_;
	protected Rigidbody bodyNonColliderRigidBody_;
	
	/// <summary>
	/// isRunning_ gates the run/stop toggling; tryingToRun_ is the current phase; Runner_ needs
	/// both.
	/// </summary>
	protected bool isRunning_ = true;
	protected bool tryingToRun_ = true;
	protected bool deathDisappearing_ = false;
	protected float deathDisappearingTimer_ = 0.0f;
	protected int deathDisappearPartsCounter_ = 0;
	
	protected bool headAttachedToBody_ = false;
	protected bool waitingForGrabLockAccess_ = false;
	protected float waitForGrabLockAccessTimer_ = 0.0f;
	protected bool headAttached_ = false;
	
	protected float runningSwitchChangeTimer_ = 0.0f;
	protected float runningSwitchChangeDuration_ = 0.0f;
	
	/// <summary>
	/// Order matters: local poses must be read before the reparenting, because localPosition is
	/// relative to the new parent afterwards. World poses are taken once all parts are detached.
	/// Missing children named "DecapBody", "chara_ChainBody", "BodyRigidbody" or "Chain0" to
	/// "Chain11" make Find return null and throw.
	/// </summary>
	protected override void OverrideAwake()
	{
		if( StartWithHeadAttached_ )
		{
			isRunning_ = false;
		}
		headBodyJoint_ = gameObject.GetComponent<ConfigurableJoint>();
		transform.rotation = ForcedInitRot_;
		GameObject body = transform.Find( "DecapBody" ).gameObject;
		PhysicalBodyCollider_ = body.GetComponent<Collider>();
		BodyRigidbody_ = body.rigidbody;
		BodyAnimator_ = body.transform.Find( "chara_ChainBody" ).GetComponent<Animator>();
		body.GetComponent<CollisionCatch>().root_ = gameObject;
		initBodyLocalPos_ = body.transform.localPosition;
		initBodyLocalRot_ = body.transform.localRotation;
		// Detaching the body lets it move independently of the head's transform.
		body.transform.parent = transform.parent;
		
		for( int i = 0; i != NumChainLinks_; ++i )
		{
			chainLink_[i] = transform.Find( "Chain" + i ).GetComponent<ConfigurableJoint>();
			chainLinkInitialLocalPos_[i] = chainLink_[i].transform.localPosition;
			chainLinkInitialLocalRot_[i] = chainLink_[i].transform.localRotation;
			chainLink_[i].transform.parent = transform.parent;
		}
		
		bodyInitialPos_ = BodyRigidbody_.transform.position;
		bodyInitialRot_ = BodyRigidbody_.transform.rotation;
		bodyGOTransform_ = BodyRigidbody_.transform;
		bodyAnimator_ = BodyRigidbody_.transform.Find( "chara_ChainBody" ).GetComponent<Animator>();
		bodyNonColliderRigidBody_ = BodyRigidbody_.transform.Find( "BodyRigidbody" ).GetComponent<Rigidbody>();
		
		for( int i = 0; i != NumChainLinks_; ++i )
		{
			chainLinkInitialPos_[i] = chainLink_[i].transform.position;
			chainLinkInitialRot_[i] = chainLink_[i].transform.rotation;
		}
		
		for( int i = 0; i != (int)Defines.StageWall.StageWalls; ++i )
		{
			// One collider per stage wall enum value, looked up by global object name.
			stageWalls_[i] = GameObject.Find( Defines.StageWallNames_[i]).GetComponent<BoxCollider>();
		}
		
		headAttached_ = StartWithHeadAttached_;
	}
	
	protected override bool ResetOnFirstFrame_ { get { return false; } }
	
	/// <summary>
	/// Body and links stopped being children in Awake, so destroying this object would leave them
	/// behind.
	/// </summary>
	void OnDestroy()
	{
		GameObject.Destroy(bodyGOTransform_.gameObject);
		for( int i = 0; i != NumChainLinks_; ++i )
		{
			GameObject.Destroy( chainLink_[i].gameObject );
		}
	}
	
	protected void Start()
	{
		// Starts detached with no impulse; this also starts the grab-lock wait, so grab lock
		// becomes possible after one second.
		BreakHeadFromBody( false );
	}
	
	protected override void OverrideFixedUpdate()
	{
		
	}
	
	protected override void OverrideUpdate()
	{
		AdditionalUpdateRespawnSequence();
		UpdateDeathDisappearing();
		UpdateWaitForGrabLockAccess();
		UpdateRunningSwitchChange();
	}
	
	protected void ShowDisappearableParts()
	{
		DisplayBody_ = true;
		
		for( int i = 0; i != NumChainLinks_; ++i )
		{
			chainLink_[i].gameObject.renderer.enabled = true;
		}
	}
	
	/// <summary>
	/// bodyInitialPos_ is overwritten with the head's current position, so the detached branch
	/// moves the body onto the head's position.
	/// </summary>
	protected override void OverrideReset()
	{
		bodyInitialPos_ = transform.position;
		lastUpdateRespawnPosRef_ = transform.position;
		deathDisappearing_ = false;
		deathDisappearPartsCounter_ = 0;
		if( StartWithHeadAttached_ )
		{
			AlterFromResetPosToStartWithHeadAttachedPos();
			headBodyJoint_.connectedBody = StartWithHeadAttachedPoint_;
			Utility.ResetRigidbody( rigidbody );
			// Grab lock stays off here; UpdateWaitForGrabLockAccess turns it back on after the
			// head breaks free.
			headAttachedToBody_ = true;
			for( int i = 0; i != NumChainLinks_; ++i )
			{
				chainLink_[i].rigidbody.isKinematic = true;
			}
			canBeGrabLocked_ = false;
		}
		else 
		{
			bodyGOTransform_.position = bodyInitialPos_;
			bodyGOTransform_.rotation = bodyInitialRot_;
			for( int i = 0; i != NumChainLinks_; ++i )
			{
				// Current link poses become the new references that
				// AdditionalUpdateRespawnSequence offsets from.
				chainLinkInitialPos_[i] = chainLink_[i].transform.position;
				chainLinkInitialRot_[i] = chainLink_[i].transform.rotation;
				Utility.ResetRigidbody( chainLink_[i].rigidbody );
			}
		}
		Utility.ResetRigidbody( BodyRigidbody_ );
	}
	
	/// <summary>
	/// Reconnects the head joint to the last chain link and makes all links dynamic. The optional
	/// impulse is 40 * (0.5, 0, 0.5) = (20, 0, 20). If the enemy started attached, falling over is
	/// disabled afterwards.
	/// </summary>
	protected void BreakHeadFromBody( bool addBreakForce )
	{
		headAttachedToBody_ = false;
		headBodyJoint_.connectedBody = chainLink_[NumChainLinks_ - 1].rigidbody;
		for( int i = 0; i != NumChainLinks_; ++i )
		{
			chainLink_[i].rigidbody.isKinematic = false;
		}
		if( addBreakForce )
		{
			rigidbody.AddForce( BreakHeadFromBodyForceMagnitude_ * BreakHeadFromBodyForceDirection_, ForceMode.Impulse );
		}
		InitiateWaitForGrabLockAccess();
		if( headAttached_ )
		{
			FallOverAllowed_ = false;
		}
	}
	
	protected override void AdditionalOnFallover()
	{
		BreakHeadFromBody(false);
	}
	
	/// <summary>
	/// While grab-locked, the first link anchors to the collider-carrying body rigidbody, which is
	/// made dynamic; on exit it returns to the non-collider "BodyRigidbody" child.
	/// </summary>
	protected override void OverrideEnterGrabLockStatus()
	{
		chainLink_[0].connectedBody = BodyRigidbody_;
		BodyRigidbody_.isKinematic = false;
	}
	
	protected override void OverrideExitGrabLockStatus()
	{
		chainLink_[0].connectedBody = bodyNonColliderRigidBody_;
	}
	
	/// <summary>
	/// Parts are frozen so that scaling them down during the shrink doesn't fight the physics.
	/// </summary>
	protected override void OverrideBeginDeathSequence()
	{
		BodyRigidbody_.isKinematic = true;
		for( int i = 0; i != NumChainLinks_; ++i )
		{
			chainLink_[i].rigidbody.isKinematic = true;
		}
		BeginDeathDisappearing();
	}
	
	protected override void AdditionalOnBeginGroundRecovery()
	{
		if( headAttached_ )
		{
			panickingDuration_ = 0;
			headAttached_ = false;
		}
	}
	
	protected override void AdditionalOnCompletedGroundRecovery()
	{
		isRunning_ = true;
	}
	
	protected void BeginDeathDisappearing()
	{
		deathDisappearing_ = true;
		deathDisappearingTimer_ = 0;
		deathDisappearPartsCounter_ = 0;
	}
	
	/// <summary>
	/// Example: at 0.75 s the raw fraction is 0.75 / 1.5 = 0.5, which is eased by
	/// TweenExt.SmoothStep and turned into scale 1 - eased. From 1.5 s on, the raw fraction clamps
	/// at 1. Part 0 is the body; parts 1 to 12 map to links 0 to 11, and all of them get the same
	/// scale.
	/// </summary>
	protected void UpdateDeathDisappearing()
	{
		if( !deathDisappearing_ )
		{
			return;
		}
		
		deathDisappearingTimer_ += Time.deltaTime;
		
		float shrinkFraction = deathDisappearingTimer_ / DeathDisappearingDuration_;
		shrinkFraction = Mathf.Clamp( shrinkFraction, 0, 1 );
		shrinkFraction = TweenExt.SmoothStep( shrinkFraction );
		Vector3 localScale = ( 1 - shrinkFraction ) * Vector3.one;
		
		
		for( int i = 0; i != DeathDisappearParts_; ++i )
		{
			if( i >= 1 )
			{
				int linkID = i - 1;
				chainLink_[ linkID ].transform.localScale = localScale;
			}
			else
			{
				bodyGOTransform_.localScale = localScale;
			}
		}
	}
	
	protected override void OverrideCompleteDeathSequence()
	{
		enemyPool_.CheckInEnemy( this );
	}
	
	/// <summary>
	/// Respawn starts not running if the enemy starts attached, freezes body and links at their
	/// recorded rotations, and re-enables the body model and link renderers.
	/// </summary>
	protected override void OverrideBeginRespawnSequence()
	{
		isRunning_ = !StartWithHeadAttached_;
		BodyRigidbody_.isKinematic = true;
		bodyGOTransform_.rotation = bodyInitialRot_;
		
		for( int i = 0; i != NumChainLinks_; ++i )
		{
			chainLink_[i].rigidbody.isKinematic = true;
			chainLink_[i].transform.rotation = chainLinkInitialRot_[i];
		}
		
		ShowDisappearableParts();
	}
	
	/// <summary>
	/// Example: a reference at (0,0,0) puts the head at (0,1,0) and the body at (0,0.38,0), with
	/// the head yawed 180 degrees.
	/// </summary>
	protected void AlterFromResetPosToStartWithHeadAttachedPos()
	{
		transform.position = lastUpdateRespawnPosRef_ + StartWithHeadAttachedHeadOffset_;
		bodyGOTransform_.position = transform.position + StartWithHeadAttachedBodyOffset_;
		transform.rotation = Quaternion.Euler( 0, 180, 0 );
		
		PlaceChainLinksBetweenBodyAndHead();
	}
	
	
	/// <summary>
	/// Links are spaced evenly by fraction i / 11: link 0 sits on the body, link 11 on the head.
	/// Over a 0.62 gap that is about 0.056 per step.
	/// </summary>
	protected void PlaceChainLinksBetweenBodyAndHead()
	{
		Vector3 toHead = transform.position - bodyGOTransform_.position;
		float length = toHead.magnitude;
		Vector3 directionToHead = toHead.normalized;
		for( int i = 0; i != NumChainLinks_; ++i )
		{
			float fraction =  (float)(i) / (float)(NumChainLinks_ - 1 );
			chainLink_[i].transform.position = bodyGOTransform_.position + fraction * length * directionToHead;
			Utility.ResetRigidbody( chainLink_[i].rigidbody );
		}
	}
	
	/// <summary>
	/// Runs every frame while respawning. A detached enemy keeps its body and links at their
	/// recorded offsets from initialPos_, measured from the head's current position.
	/// </summary>
	protected void AdditionalUpdateRespawnSequence()
	{
		if( !Respawning_ )
		{
			return;
		}
		
		if( StartWithHeadAttached_ )
		{
			headAttached_ = true;
			AlterFromResetPosToStartWithHeadAttachedPos();
		}
		else
		{
			Vector3 bodyRelInitialPos = bodyInitialPos_ - initialPos_;
			
			bodyGOTransform_.position = transform.position + bodyRelInitialPos;
			for( int i = 0; i != NumChainLinks_; ++i )
			{
				Vector3 chainLinkRelInitialPos = chainLinkInitialPos_[i] - initialPos_;
				chainLink_[i].transform.position = transform.position + chainLinkRelInitialPos;
			}
		}
	}
	
	/// <summary>
	/// Finishing a respawn always breaks the head away with the impulse.
	/// </summary>
	protected override void AdditionalFinishedRespawnSequence()
	{
		BreakHeadFromBody( true );
	}
	
	/// <summary>
	/// Returns the wall's inner face, taking its thickness from the box's size.y. Example: a Top
	/// wall at z = 10 with size.y = 2 gives a limit of 9, and a Left wall at x = -10 gives -9.
	/// Values other than the four walls return 0.
	/// </summary>
	protected float FindStageWallLimit( Defines.StageWall stageWall )
	{
		float limit = 0;
		
		int stageWallID = (int)stageWall;
		float halfThickness = 0.5f * stageWalls_[ stageWallID ].size.y;
		
		switch( stageWall )
		{
			case Defines.StageWall.Top :
			{
				limit = stageWalls_[ stageWallID ].transform.position.z - halfThickness;
				break;
			}
			case Defines.StageWall.Bottom :
			{
				limit = stageWalls_[ stageWallID ].transform.position.z + halfThickness;
				break;
			}
			case Defines.StageWall.Left :
			{
				limit = stageWalls_[ stageWallID ].transform.position.x + halfThickness;
				break;
			}
			case Defines.StageWall.Right :
			{
				limit = stageWalls_[ stageWallID ].transform.position.x - halfThickness;
				break;
			}
		}
		
		return limit;
	}
	
	/// <summary>
	/// A point counts as outside when it is past the inner face, such as greater z for Top or
	/// smaller x for Left. Other enum values return false.
	/// </summary>
	protected bool ColliderRingOutInDirection( Collider ringOutComp, Defines.StageWall direction )
	{
		bool ringedOut = false;
		float limit = FindStageWallLimit( direction );
		
		switch( direction )
		{
			case Defines.StageWall.Top :
			{
				ringedOut = ringOutComp.transform.position.z > limit;
				break;
			}
			case Defines.StageWall.Bottom :
			{
				ringedOut = ringOutComp.transform.position.z < limit;
				break;
			}
			case Defines.StageWall.Left :
			{
				ringedOut = ringOutComp.transform.position.x < limit;
				break;
			}
			case Defines.StageWall.Right :
			{
				ringedOut = ringOutComp.transform.position.x > limit;
				break;
			}
		}
		
		return ringedOut;
	}
	
	/// <summary>
	/// Only acts while the enemy is dropped and is neither dying nor respawning. For each wall, the
	/// head is tested first and the body only if the head isn't out.
	/// </summary>
	protected void CheckForAndRespondToRingOuts()
	{
		if( Dying_ || 
			   Respawning_ )
		{
			return;
		}
		
		if( groundRecoveryState_ != GroundRecoveryState.Dropped )
		{
			return;
		}
		
		int stageWalls = (int)Defines.StageWall.StageWalls;
		
		bool[] ringOut = new bool[ stageWalls ];
		int totalRingOuts = 0;
		for( int i = 0; i != stageWalls; ++i )
		{
			Defines.StageWall stageWall = (Defines.StageWall)i;
			ringOut[i] = ColliderRingOutInDirection( physicalHeadCollider_, stageWall );
			if( !ringOut[i] )
			{
				ringOut[i] = ColliderRingOutInDirection( PhysicalBodyCollider_, stageWall );
			}
			if( ringOut[i] )
			{
				totalRingOuts++;
			}
		}	
		
		if( totalRingOuts == 0 )
		{
			return;
		}
		
		// The push is split across the walls crossed: 2.0 over two walls gives 1.0 each, applied
		// to head and body away from the stage (Top pushes toward +z).
		float continueForce = RingOutContinueForceMag_ / (float)totalRingOuts;
		
		for( int i = 0; i != stageWalls; ++i )
		{
			if( ringOut[i] )
			{
				Vector3 rejectDirection = Vector3.zero;
				switch( (Defines.StageWall)i )
				{
					case Defines.StageWall.Top :
					{
						rejectDirection = Vector3.forward;
						break;
					}
					case Defines.StageWall.Bottom :
					{
						rejectDirection = -Vector3.forward;
						break;
					}
					case Defines.StageWall.Left :
					{
						rejectDirection = -Vector3.right;
						break;
					}
					case Defines.StageWall.Right :
					{
						rejectDirection = Vector3.right;
						break;
					}
				}
				
				rigidbody.AddForce( continueForce * rejectDirection, ForceMode.Force );
				BodyRigidbody_.AddForce( continueForce * rejectDirection, ForceMode.Force );
			}
		}
	}
	
	protected void InitiateWaitForGrabLockAccess()
	{
		waitingForGrabLockAccess_ = true;
		waitForGrabLockAccessTimer_ = 0.0f;
	}
	
	/// <summary>
	/// After one second, grab lock is enabled, the attached flag is cleared and running starts.
	/// </summary>
	protected void UpdateWaitForGrabLockAccess()
	{
		if( !waitingForGrabLockAccess_ )
		{
			return;
		}
		
		waitForGrabLockAccessTimer_ += Time.deltaTime;
		if( waitForGrabLockAccessTimer_ >= WaitForGrabLockAccessDuration_ )
		{
			waitingForGrabLockAccess_ = false;
			waitForGrabLockAccessTimer_ = 0.0f;
			canBeGrabLocked_ = true;
			headAttached_ = false;
			isRunning_ = true;
		}
	}
	
	/// <summary>
	/// The duration starts at 0, so the first running frame with a positive deltaTime flips
	/// tryingToRun_ from true to false, starting a stop phase of 1 s by default, then a run phase
	/// of 5 s. While isRunning_ is false, the timer pauses.
	/// </summary>
	protected void UpdateRunningSwitchChange()
	{
		if( isRunning_ )
		{
			runningSwitchChangeTimer_ += Time.deltaTime;
			
			if( runningSwitchChangeTimer_ > runningSwitchChangeDuration_ )
			{
				tryingToRun_ = !tryingToRun_;
				if( tryingToRun_ )
				{
					runningSwitchChangeDuration_ = Random.Range( RunDurationMin_, RunDurationMax_ );
				}
				else
				{
					runningSwitchChangeDuration_ = Random.Range( StopDurationMin_, StopDurationMax_ );
				}
				
				runningSwitchChangeTimer_ = 0.0f;
			}
		}
	}
	
	public override bool SingleUseType_ { get { return true; } }
	
	public override bool Runner_ { get { return isRunning_ && tryingToRun_; } }
	
	protected override string HeadLayerName()
	{
		return Layers.EnemySplitHead;
	}
	
	protected override string BodyLayerName()
	{
		return Layers.EnemySplitBody;
	}
	
	/// <summary>
	/// Contact with claw legs or either split-enemy layer counts for falling over.
	/// </summary>
	protected override bool IsFallOverLayer( string layerName )
	{
		return ( Layers.ClawLowerLeg == layerName ||
				 Layers.ClawUpperLeg == layerName ||
				 Layers.EnemySplitBody == layerName ||
				 Layers.EnemySplitHead == layerName );
	}
	
	/// <summary>
	/// Body and links aren't children, so changing this object's active state wouldn't reach them;
	/// they are toggled here.
	/// </summary>
	protected override void OverrideCheckIn()
	{
		BodyRigidbody_.gameObject.SetActive( false );
		
		for( int i = 0; i != NumChainLinks_; ++i )
		{
			chainLink_[i].gameObject.SetActive( false );
		}
	}
	
	protected override void OverrideCheckOut()
	{
		BodyRigidbody_.gameObject.SetActive( true );
		
		for( int i = 0; i != NumChainLinks_; ++i )
		{
			chainLink_[i].gameObject.SetActive( true );
		}
	}
	
	protected override void OverridePlaceEnemyOnStage()
	{
		
	}
	
	protected override Quaternion PlaceOnStageRotation()
	{
		return ForcedInitRot_;
	}
	
	protected override bool SwitchCollisionLayers()
	{
		return false;
	}
	
	/// <summary>
	/// Impulse of 5 on the body, along the direction from the other collider toward the head.
	/// </summary>
	protected override void AdditionalOnRejectFromCauldron( Collider other )
	{
		float forceAmount = RejectFromCauldronForce_;
		Vector3 pushDirection = ( transform.position - other.transform.position ).normalized;
		BodyRigidbody_.AddForce( forceAmount * pushDirection, ForceMode.Impulse );
	}

	/// <summary>
	/// Shows or hides the body's model child, leaving its physics object active.
	/// </summary>
	protected bool DisplayBody_
	{
		set { bodyGOTransform_.Find( "chara_ChainBody" ).gameObject.SetActive( value ); }
	} 
	
	protected override float RejectFromCauldronForce_ { get { return 5.0f; } }
}
