/*
 * Spring enemy that alternates between idling and one action, and jumps itself upright after
 * falling over. Each behavior is an EnemyAction driven by callbacks named as strings. Update ticks
 * idle, wiggle, shake and jump recovery, while FixedUpdate ticks the physics-driven jump move.
 * After a four-second idle, PerformAction starts a shake here, or another action in subclasses,
 * and finishing it returns to idle. A fall cancels the running actions and, while the body is
 * above the recovery height and not dropped by the claw, starts a jump recovery. That recovery
 * waits for a chance, tweens the body upright, then calls PerformAction.
 */
using UnityEngine;

public class FieldEnemySpring : FieldEnemyBase
{
    /// <summary>
    /// Top-level action the enemy is in, set when an action begins. ActionStates and Undefined are
    /// markers, not actions.
    /// </summary>
    protected enum ActionState
    {
        Idle,
        Wiggle,
        Shake,
        JumpRecover,
        JumpMove,
        ActionStates,
        Undefined,
    }

    protected enum IdleState
    {
        Inactive,
        Idle,
        IdleStates,
        Undefined,
    }

    protected enum ShakeState
    {
        Inactive,
        Shaking,
        ShakeStates,
        Undefined,
    }

    protected enum JumpRecoverState
    {
        Inactive,
        WaitingForRecoveryChance,
        JumpRecover,
        JumpRecoverStates,
        Undefined,
    }

    protected enum WiggleState
    {
        Inactive,
        Wiggling,
        WiggleStates,
        Undefined,
    }

    /// <summary>
    /// The count entry (JumpMoveStates) is passed to EnemyAction.Setup as the number of states.
    /// JumpMoveOnAdvanceState also receives it as the state after the last one, which marks the end
    /// of one jump.
    /// </summary>
    protected enum JumpMoveState
    {
        Inactive,
        PreJumpWait,
        JumpMove,
        JumpMoveStates,
        Undefined,
    }

    /// <summary>
    /// Seconds spent in WaitingForRecoveryChance before a recovery based on tilt or height may
    /// start.
    /// </summary>
    protected const float MinWaitingForRecoveryChanceDuration_ = 3f;
    /// <summary>
    /// Seconds of PreJumpWait before a jump may begin, and only while grounded.
    /// </summary>
    protected const float MinJumpMovePreJumpWaitDuration_ = 1f;
    /// <summary>
    /// Number of jumps in one jump move, compared against the loop counter at the end of each jump.
    /// </summary>
    protected const int JumpMoveLoops_ = 2;
    /// <summary>
    /// A FindStandingUpDegree result below this counts as a good chance to jump upright.
    /// </summary>
    protected const float FallenOverStandingUpDegreeThreshold_ = 0.35f;
    /// <summary>
    /// At or below this Y the situation is no longer recoverable, so recovery is never started or
    /// is cancelled.
    /// </summary>
    protected const float MinRecoveryHeight_ = -2f;
    /// <summary>
    /// Below this Y, recovery may start even if the tilt check fails, and it is then flagged as an
    /// emergency head-point recovery.
    /// </summary>
    protected const float ForceRecoveryMaxHeight_ = 0.25f;

    ///////////

    public float JumpForwardForwardVectorWeight_ = 0.3f;
    /// <summary>
    /// Window, in seconds of the jump-state timer, during which forward force is applied on each
    /// fixed step; outside it the body turns toward the next waypoint. At a 0.02 s fixed step this
    /// 0.04 s window covers about two steps.
    /// </summary>
    public float JumpApplyForceAnimationStartSubPeriod_ = 0.16f;
    public float JumpApplyForceAnimationEndSubPeriod_ = 0.2f;

    ////////////

    protected ActionState actionState_= ActionState.Undefined;
    protected EnemyAction idleAction_;
    protected EnemyAction wiggleAction_;
    protected EnemyAction shakeAction_;
    protected EnemyAction jumpRecoverAction_;
    protected EnemyAction jumpMoveAction_;
    /// <summary>
    /// Collider position captured on entering JumpRecover. Its x and z become the tween's target
    /// position, while y comes from initialPos_.
    /// </summary>
    protected Vector3 seekRecoveryPhysicalBodyInitPos_ = Vector3.zero;
    /// <summary>
    /// Upright rotation that recovery tweens to and snaps to when it finishes; SetJumpRecoverTarget
    /// fills it.
    /// </summary>
    protected Quaternion jumpRecoverRotTarget_ = Quaternion.identity;
    protected int jumpMoveLoopCounter_;
    /// <summary>
    /// True when the height check, not the tilt check, started the recovery.
    /// </summary>
    protected bool emergencyHeadPointRecovery_ = false;
    /// <summary>
    /// Set once the enemy is grounded during a jump move and cleared only by BeginJumpMove. Without
    /// it, a jump applies no force and does no turning, and ending the move makes the enemy fall
    /// over.
    /// </summary>
    protected bool wasGroundedDuringLastJumpLoop_ = true;

    // Durations
    protected static float[] IdleStateDuration_ =
    {
        0f,
        4f,
    };

    protected static float[] WiggleStateDuration_ =
    {
        0f,
        4.4f,
    };

    protected static float[] ShakeStateDuration_ =
    {
        0f,
        4.2f,
    };

    /// <summary>
    /// Durations per state, where index 0 lines up with Inactive. A -1 entry has no fixed length;
    /// the update callback ends that state by setting AdvancedState_.
    /// </summary>
    protected static float[] JumpRecoverStateDuration_ =
    {
        0f, //Timer
        -1f, //WaitingForRecoveryChance (Wait for a proper opening to be standing upright).
        0.5f, //JumpRecover (Lerps to standing upright).
    };

    protected static float[] JumpMoveStateDuration_ =
    {
        0f, //Timer
        -1f, //PreJumpWait (Apply Rotation to face next waypoint).
        1.5f, //JumpMove (Jump forward repeatedly along waypoints).
    };

    // Unity Methods
    
    public override EnemyType EnemyType_ { get { return EnemyType.Spring; } }

    protected override float BaseYValue_ { get { return 1.37743f; } }

    protected override string BodyLayerName()
    {
        return Layers.EnemyNonGrabbableNotWalled;
    }

    /// <summary>
    /// Only the setter is overridden, and it discards the value, so the base class cannot toggle
    /// colliders on this enemy.
    /// </summary>
    protected override bool PhysicalCollidersEnabled_
    {
        set
        {
        }
    }

    /// <summary>
    /// Besides storing the flag, this switches rigidbody constraints: allowed leaves the body free
    /// to tip over, and not allowed freezes rotation.
    /// </summary>
    protected override bool FallOverAllowed_
    {
        get
        {
            return fallOverAllowed_;
        }

        set
        {
            fallOverAllowed_ = value;

            if (fallOverAllowed_)
            {
                BodyRigidbody_.constraints = RigidbodyConstraints.None;
            }
            else
            {
                BodyRigidbody_.constraints = RigidbodyConstraints.FreezeRotation;
            }
        }
    }

    protected override bool UseRepulsorCooldown_ { get { return true; } }

    protected override float NotRecoveringThresholdDegree_ { get { return 0.95f; } }

    protected override float RejectFromCauldronForce_ { get { return 2f; } }

    protected override void OverrideAwake()
    {
        // Rotation is frozen from the start, so the spring stands until a fall is allowed.
        FallOverAllowed_ = false;

        // Callbacks are linked by name string, so each string must match its method name below
        // exactly; renaming a method alone breaks the link.
        idleAction_ = new EnemyAction();
        idleAction_.Setup(this, (int)IdleState.IdleStates, IdleStateDuration_, false);
        idleAction_.MasterOnFinishedMethod_ = "IdleOnFinished";
        idleAction_.MasterOnUpdateStateMethod_ = "IdleOnUpdateState";
        idleAction_.MasterOnAdvanceStateMethod_ = "IdleOnAdvanceState";

        wiggleAction_ = new EnemyAction();
        wiggleAction_.Setup(this, (int)WiggleState.WiggleStates, WiggleStateDuration_, false);
        wiggleAction_.MasterOnFinishedMethod_ = "WiggleOnFinished";
        wiggleAction_.MasterOnUpdateStateMethod_ = "WiggleOnUpdateState";
        wiggleAction_.MasterOnAdvanceStateMethod_ = "WiggleOnAdvanceState";

        shakeAction_ = new EnemyAction();
        shakeAction_.Setup(this, (int)ShakeState.ShakeStates, ShakeStateDuration_, false);
        shakeAction_.MasterOnFinishedMethod_ = "ShakeOnFinished";
        shakeAction_.MasterOnUpdateStateMethod_ = "ShakeOnUpdateState";
        shakeAction_.MasterOnAdvanceStateMethod_ = "ShakeOnAdvanceState";

        jumpRecoverAction_ = new EnemyAction();
        jumpRecoverAction_.Setup(this, (int)JumpRecoverState.JumpRecoverStates, JumpRecoverStateDuration_, false);
        jumpRecoverAction_.MasterOnFinishedMethod_ = "JumpRecoverOnFinished";
        jumpRecoverAction_.MasterOnUpdateStateMethod_ = "JumpRecoverOnUpdateState";
        jumpRecoverAction_.MasterOnAdvanceStateMethod_ = "JumpRecoverOnAdvanceState";

        jumpMoveAction_ = new EnemyAction();
        // Only the jump move is set up with the last argument true, and only it has a cancel
        // callback.
        jumpMoveAction_.Setup(this, (int)JumpMoveState.JumpMoveStates, JumpMoveStateDuration_, true);
        jumpMoveAction_.MasterOnFinishedMethod_ = "JumpMoveOnFinished";
        jumpMoveAction_.MasterOnUpdateStateMethod_ = "JumpMoveOnUpdateState";
        jumpMoveAction_.MasterOnAdvanceStateMethod_ = "JumpMoveOnAdvanceState";
        jumpMoveAction_.MasterOnCancelMethod_ = "JumpMoveOnCancel";
    }

    protected void Start()
    {
        BeginIdle();
    }

    /// <summary>
    /// Only the jump move ticks here, because it adds forces and turns the rigidbody on the physics
    /// step.
    /// </summary>
    protected override void OverrideFixedUpdate()
    {
        /* Physics movement for JumpMove State. */
        jumpMoveAction_.Update();
    }

    protected override void OverrideUpdate()
    {
        // While grabbed, all five actions are cancelled every frame and the idle check below is
        // skipped.
        if(IsGrabLocked_)
        {
            idleAction_.Cancel();
            wiggleAction_.Cancel();
            shakeAction_.Cancel();
            jumpMoveAction_.Cancel();
            jumpRecoverAction_.Cancel();
        }

        idleAction_.Update();
        wiggleAction_.Update();
        shakeAction_.Update();
        jumpRecoverAction_.Update();

        /* Enable Fallover when no action is done. */
        if(!IsGrabLocked_
            && !idleAction_.Active_
            && !wiggleAction_.Active_
            && !shakeAction_.Active_
            && !jumpRecoverAction_.Active_
            && !jumpMoveAction_.Active_)
        {
            // While nothing is running and the enemy is not grabbed, Fallover is called again each
            // frame until some action becomes active.
            Fallover();
        }
    }

    // Action Methods

    protected void BeginIdle()
    {
        actionState_ = ActionState.Idle;
        SetAnimation(AnimationType.Idle);
        idleAction_.Initiate();
    }

    /// <summary>
    /// Runs after the four-second idle. An enemy that is airborne falls over instead of acting.
    /// </summary>
    protected void IdleOnFinished()
    {
        if(!isGrounded_)
        {
            Fallover();
        }
        else
        {
            PerformAction();
        }
    }

    /// <summary>
    /// Picks the action that follows idle or a finished recovery. Subclasses override it to wiggle
    /// or jump instead of shake.
    /// </summary>
    virtual protected void PerformAction()
    {
        BeginShake();
    }

    protected void IdleOnUpdateState()
    {
        IdleState state = (IdleState)idleAction_.ActionState_;

        switch (state)
        {
            case IdleState.Idle:
                break;

            default:
                break;
        }
    }

    protected void IdleOnAdvanceState()
    {
        IdleState state = (IdleState)idleAction_.ActionState_;

        switch (state)
        {
            case IdleState.Idle:
                break;

            default:
                break;
        }
    }

    // Wiggle

    protected void BeginWiggle()
    {
        actionState_ = ActionState.Wiggle;
        SetAnimation(AnimationType.Telegraph);
        wiggleAction_.Initiate();
    }

    protected void WiggleOnFinished()
    {
        BeginIdle();
    }

    protected void WiggleOnUpdateState()
    {
        WiggleState state = (WiggleState)wiggleAction_.ActionState_;

        switch (state)
        {
            case WiggleState.Wiggling:
                break;

            default:
                break;
        }

        // Leaving the ground mid-wiggle cancels the wiggle and falls over; shake does the same.
        if(!isGrounded_)
        {
            wiggleAction_.Cancel();
            Fallover();
        }
    }

    protected void WiggleOnAdvanceState()
    {
        WiggleState state = (WiggleState)wiggleAction_.ActionState_;

        switch (state)
        {
            case WiggleState.Wiggling:
                break;

            default:
                break;
        }
    }

    // Shake

    protected void BeginShake()
    {
        actionState_ = ActionState.Shake;
        SetAnimation(AnimationType.Shake);
        shakeAction_.Initiate();
    }

    protected void ShakeOnFinished()
    {
        BeginIdle();
    }

    protected void ShakeOnUpdateState()
    {
        ShakeState state = (ShakeState)shakeAction_.ActionState_;

        switch (state)
        {
            case ShakeState.Shaking:
                break;

            default:
                break;
        }

        if(!isGrounded_)
        {
            shakeAction_.Cancel();
            Fallover();
        }
    }

    protected void ShakeOnAdvanceState()
    {
        ShakeState state = (ShakeState)shakeAction_.ActionState_;

        switch (state)
        {
            case ShakeState.Shaking:
                break;

            default:
                break;
        }
    }

    // JumpRecover

    protected void BeginJumpRecover()
    {
        // The target is refreshed on every call, but the action is started only if idle, so
        // repeated falls during a recovery only update the facing to turn to.
        SetJumpRecoverTarget();

        if(!jumpRecoverAction_.Active_)
        {
            actionState_ = ActionState.JumpRecover;
            jumpRecoverAction_.Initiate();
        }
    }

    /// <summary>
    /// Upright target that keeps only the current yaw, so the enemy stands up facing its present
    /// heading.
    /// </summary>
    virtual protected void SetJumpRecoverTarget()
    {
        jumpRecoverRotTarget_ = Quaternion.Euler(0, transform.eulerAngles.y, 0);
    }

    /// <summary>
    /// Snaps to the exact target, hands the body back to physics, and starts the next action
    /// directly, skipping idle.
    /// </summary>
    protected void JumpRecoverOnFinished()
    {
        rigidbody.transform.rotation = jumpRecoverRotTarget_;
        Utility.SetRigidbodyIsKinematicWithReset(rigidbody, false);
        PerformAction();
    }

    protected void JumpRecoverOnUpdateState()
    {
        JumpRecoverState state = (JumpRecoverState)jumpRecoverAction_.ActionState_;
        float actionT = jumpRecoverAction_.ActionT_;

        switch (state)
        {
            // Ends this open-ended state once the enemy has been grounded for over 3 s and is
            // either tilted below 0.35 or lower than Y 0.25. For example, 3.5 s grounded at Y 0.1
            // with a degree of 0.6 passes on height alone, which sets emergencyHeadPointRecovery_
            // to true.
            case JumpRecoverState.WaitingForRecoveryChance:
                /* Been waiting for a while and have a high chance to recover, or desired height to recover is met. */
                if ((FindStandingUpDegree() < FallenOverStandingUpDegreeThreshold_ || transform.position.y < ForceRecoveryMaxHeight_)
                    && isGrounded_ && jumpRecoverAction_.ActionTimer_ > MinWaitingForRecoveryChanceDuration_)
                {
                    jumpRecoverAction_.AdvancedState_ = true;
                    emergencyHeadPointRecovery_ = !(FindStandingUpDegree() < FallenOverStandingUpDegreeThreshold_);
                }
                /* Stable Body helps recovery */
                else if(BodyRigidbody_.IsSleeping() && isGrounded_ && IsStandingUp())
                {
                    // A grounded, sleeping body that already stands skips the jump: it is snapped
                    // upright, rotation is frozen and idle restarts.
                    rigidbody.transform.rotation = jumpRecoverRotTarget_;
                    FallOverAllowed_ = false;
                    jumpRecoverAction_.Cancel();
                    BeginIdle();
                }
                break;

            case JumpRecoverState.JumpRecover:
                // Eases the 0.5 s tween, then moves rotation and position from the values captured
                // on entry toward the upright target at the spawn height.
                actionT = TweenExt.SmoothStep(actionT);
                rigidbody.transform.rotation = Quaternion.Slerp(seekRecoveryPositionInitRot_, jumpRecoverRotTarget_, actionT);
                Vector3 phyTargetPos = new Vector3(seekRecoveryPhysicalBodyInitPos_.x, initialPos_.y, seekRecoveryPhysicalBodyInitPos_.z);
                rigidbody.transform.position = Vector3.Lerp(seekRecoveryPositionInitPos_, phyTargetPos, actionT);
                break;

            default:
                break;
        }

        // Checked in every state. Falling to Y -2 or lower, or being dropped by the claw, cancels
        // recovery and falls over again.
        if(!InJumpRecoverableSituation())
        {
            jumpRecoverAction_.Cancel();
            Fallover();
        }
    }

    protected void JumpRecoverOnAdvanceState()
    {
        JumpRecoverState state = (JumpRecoverState)jumpRecoverAction_.ActionState_;

        switch (state)
        {
            case JumpRecoverState.JumpRecover:
                // On entering the tween, captures the start pose and makes the rigidbody kinematic
                // so that physics does not fight the scripted motion.
                seekRecoveryPositionInitRot_ = rigidbody.transform.rotation;
                seekRecoveryPositionInitPos_ = rigidbody.transform.position;
                seekRecoveryPhysicalBodyInitPos_ = PhysicalBodyCollider_.transform.position;
                SetAnimation(AnimationType.Jump);
                Utility.SetRigidbodyIsKinematicWithReset(rigidbody, true);
                FallOverAllowed_ = false;
                break;

            default:
                break;
        }
    }

    // JumpMove

    protected void BeginJumpMove()
    {
        // Resets the counter and the grounded flag for a fresh two-jump sequence. The flag turns
        // true on the first tick the enemy is grounded.
        jumpMoveLoopCounter_ = 0;
        wasGroundedDuringLastJumpLoop_ = false;
        BeginJumpMoveLoop();
        jumpMoveAction_.Initiate();
    }

    protected void BeginJumpMoveLoop()
    {
        actionState_ = ActionState.JumpMove;
        SetAnimation(AnimationType.JumpWait);
    }

    /// <summary>
    /// Ends the whole jump move: the enemy goes to idle if it touched ground since BeginJumpMove,
    /// and falls over otherwise.
    /// </summary>
    protected void JumpMoveOnFinished()
    {
        if(wasGroundedDuringLastJumpLoop_)
        {
            BeginIdle();
        }
        else
        {
            jumpMoveAction_.Cancel();
            Fallover();
        }
    }

    protected void JumpMoveOnCancel()
    {
    }

    /// <summary>
    /// The force blends 0.3 forward with 0.7 up, a vector of length about 0.76. Normalized, that is
    /// about 0.39 forward and 0.92 up, roughly 23 degrees off vertical, and it is then scaled by
    /// magnitude.
    /// </summary>
    protected void JumpForwardPhysics(float magnitude)
    {
        Vector3 forceVector = JumpForwardForwardVectorWeight_ * BodyRigidbody_.transform.forward + (1f - JumpForwardForwardVectorWeight_) * BodyRigidbody_.transform.up;
        forceVector = forceVector.normalized;
        BodyRigidbody_.AddForce(forceVector * magnitude, ForceMode.Force);
    }

    protected void JumpMoveOnUpdateState()
    {
        JumpMoveState state = (JumpMoveState)jumpMoveAction_.ActionState_;
        float actionT = jumpMoveAction_.ActionT_;
        float actionTimer = jumpMoveAction_.ActionTimer_;

        switch (state)
        {
            // Open-ended wait that turns toward the next waypoint while the flag is set, and
            // advances after 1 s once grounded.
            case JumpMoveState.PreJumpWait:
                if(wasGroundedDuringLastJumpLoop_)
                {
                    RotateTowardsNextWaypointPhysics();
                }

                if (actionTimer > MinJumpMovePreJumpWaitDuration_ && isGrounded_)
                {
                    jumpMoveAction_.AdvancedState_ = true;
                }
                break;

            case JumpMoveState.JumpMove:
                if(wasGroundedDuringLastJumpLoop_)
                {
                    // Inside the force window the body gets a push scaled by fixedDeltaTime and
                    // RunSpeed_; elsewhere in the jump it keeps turning toward the waypoint.
                    if(actionTimer > JumpApplyForceAnimationStartSubPeriod_ && actionTimer < JumpApplyForceAnimationEndSubPeriod_)
                    {
                        // Don't rotate during jump force application
                        JumpForwardPhysics(Time.fixedDeltaTime * RunSpeed_);
                    }
                    else
                    {
                        RotateTowardsNextWaypointPhysics();
                    }
                }

                ProgressWaypoints(RunRandom_);
                break;

            default:
                break;
        }

        // Tipping over at any point of the jump move calls Fallover, whatever the state.
        if(!IsStandingUp())
        {
            Fallover();
        }

        if(isGrounded_)
        {
            wasGroundedDuringLastJumpLoop_ = true;
        }
    }

    protected void JumpMoveOnAdvanceState()
    {
        JumpMoveState state = (JumpMoveState)jumpMoveAction_.ActionState_;

        switch (state)
        {
            case JumpMoveState.JumpMove:
                SetAnimation(AnimationType.Jump);
                break;

            // Reached after the last state of a jump, with the counter counting finished jumps.
            // After the first jump it is 1, which is below 2, so the state returns to PreJumpWait.
            // After the second it is 2 and the state is left unchanged. A loop that restarts
            // without the enemy ever touching ground is cancelled and falls over.
            case JumpMoveState.JumpMoveStates:
                jumpMoveLoopCounter_++;
                if(jumpMoveLoopCounter_ < JumpMoveLoops_)
                {
                    jumpMoveAction_.ActionState_ = (int)JumpMoveState.PreJumpWait;
                    if(wasGroundedDuringLastJumpLoop_)
                    {
                        BeginJumpMoveLoop();
                    }
                    else
                    {
                        jumpMoveAction_.Cancel();
                        Fallover();
                    }
                }
                break;

            default:
                break;
        }
    }

    // Update Methods

    protected override void FixedUpdateGroundRecoveryState()
    {
        // Replaces the base ground-recovery step without calling it, and does no work in either
        // branch.
        if(grabLockStatus_ != GrabLockStatus.Ungrabbed || !AboveGround_)
        {
            return;
        }
    }

    // Utility Methods

    protected bool InJumpRecoverableSituation()
    {
        // Recoverable means above Y -2 and not dropped by the claw. The same test decides whether
        // recovery starts and whether it continues.
        return (transform.position.y > MinRecoveryHeight_ && !DroppedByClaw_);
    }

    // Overriden Methods

    protected override void AdditionalOnFallover()
    {
        // jumpRecoverAction_ is not cancelled, so a fall during recovery leaves the recovery
        // running.
        idleAction_.Cancel();
        wiggleAction_.Cancel();
        shakeAction_.Cancel();
        jumpMoveAction_.Cancel();

        if (InJumpRecoverableSituation())
        {
            BeginJumpRecover();
            // If the fall came during the upright tween, rotation stays frozen.
            if ((JumpRecoverState)(jumpRecoverAction_.ActionState_) == JumpRecoverState.JumpRecover)
            {
                FallOverAllowed_ = false;
            }
        }

        // Runs on every path, handing the body back to physics after the kinematic tween.
        rigidbody.isKinematic = false;
    }

    // Reset Methods

    protected override void OverrideReset()
    {
        // Clears every action, freezes rotation and restarts the idle cycle.
        idleAction_.Cancel();
        wiggleAction_.Cancel();
        shakeAction_.Cancel();
        jumpMoveAction_.Cancel();
        jumpRecoverAction_.Cancel();

        FallOverAllowed_ = false;
        BeginIdle();
    }

    // Status Management Methods

    protected override void OverrideEnterGrabLockStatus()
    {
        idleAction_.Cancel();
        wiggleAction_.Cancel();
        shakeAction_.Cancel();
        jumpMoveAction_.Cancel();
        jumpRecoverAction_.Cancel();
    }

    protected override void OverrideExitGrabLockStatus()
    {
    }

    protected override void OverrideBeginDeathSequence()
    {
    }

    protected override void OverrideBeginRespawnSequence()
    {
    }
    // Animation Methods

    protected override void SetIdleAnimation()
    {
    }

    // Collisions Methods

    protected override void AdditionalCollisionEnterEarly(CollisionCatch collisionCatch, string collidedLayerName)
    {
        if (jumpMoveAction_.Active_ && (JumpMoveState)jumpMoveAction_.ActionState_ == JumpMoveState.JumpMove && Defines.LayerIsAClawLayer(collidedLayerName))
        {
            Vector3 zUp = Vector3.up;
        }
    }

    // Boss Attacks

    protected override void AdditionalOnReceiveBossAttackShake()
    {
        Fallover();
    }

    protected override void AdditionalOnRejectFromCauldron(Collider other)
    {
        // Jump recovery can leave the body kinematic, so it is made dynamic again here so that the
        // rejection can move it.
        rigidbody.isKinematic = false;
    }
}
