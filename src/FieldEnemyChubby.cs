/*
 * Drives an enemy that waits a random time, then performs a timed action: a peek-a-boo cycle of
 * pulling its head in and out, or a telegraph, roll and stagger attack started by InitiateRolling.
 * Each action is a small state machine advanced once per physics step from OverrideFixedUpdate.
 * Each machine steps its enum forward by one, reads a per-state duration table, and finishes when
 * it reaches the count member. Setting HeadState_ is where the animation, angular drag, a
 * one-second mass blend between the main and Body rigidbodies, and a delayed change of
 * canBeGrabLocked_ all happen together. Grab-lock changes and resets cancel any running action and
 * any pending grabbability change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FieldEnemyChubby : FieldEnemyBase
{
    protected enum ActionType
    {
        NoAction,
        PeekABoo,
        Rolling,
        ActionTypes,

        Undefined
    }

    protected enum HeadState
    {
        Out,
        In,
        HeadStates,

        Undefined
    }

    /// <summary>
    /// Order matters: UpdatePeekABoo advances by adding one, and the duration tables are indexed by
    /// this value. Reaching PeekABooStates marks the end of one peek.
    /// </summary>
    public enum PeekABooState
    {
        NotPlayingPeekABoo,
        HeadIn,
        HeadInWait,
        HeadOut,
        HeadOutWait,
        PeekABooStates,

        Undefined
    }

    /// <summary>
    /// Selects which duration table UpdatePeekABoo reads and which delays the grabbability timers
    /// use. Undefined matches neither switch.
    /// </summary>
    public enum PeekABooType
    {
        Slow,
        Fast,
        PeekABooTypes,

        Undefined
    }

    /// <summary>
    /// UpdateRolling steps this forward by one, so the declared order is the attack's sequence and
    /// reaching RollingStates ends it. RollingStateDuration_ is indexed by the same values.
    /// </summary>
    protected enum RollingState
    {
        NotRolling,
        Telegraph,
        HeadIn,
        Rolling,
        HeadOut,
        Stagger,    // Flattened
        RollingStates,

        Undefined
    }

    /// <summary>
    /// Seconds per rolling state, in enum order. The Rolling entry is not read because
    /// UpdateRolling substitutes the randomly drawn rollingDuration_.
    /// </summary>
    protected static float[] RollingStateDuration_ = new float[]
    {
        0.0f,   // NotRolling
        3.0f,   // Telegraph
        0.25f,  // HeadIn
        0.0f,     // Rolling (roll for a duration, pick new target enemy when within range of target)
        0.25f,  // HeadOut
        5.0f    // Stagger
    };
    /// <summary>
    /// Angular drag while the head is in, which gives no rotational damping. The regular value is
    /// captured in OverrideAwake and restored when the head comes out.
    /// </summary>
    protected const float HeadRigidbodyMinimumAngularDrag_ = 0.0f;
    /// <summary>
    /// Seconds on one target before ProgressRollingTargets picks a new one regardless.
    /// </summary>
    protected const float RollingTargetTimeOutDuration_ = 2.0f;
    /// <summary>
    /// CounterRolling does nothing until this many seconds after InitiateRolling. The count starts
    /// at Telegraph, not at the Rolling state.
    /// </summary>
    protected const float RollingAntiCounterGraceDuration_ = 1.0f;
    /// <summary>
    /// Delays before canBeGrabLocked_ flips after a head change, chosen by currentPeekABooType_.
    /// Head out becomes grabbable after 3 s (slow) or 0.25 s (fast); head in stops being grabbable
    /// after 0.25 s either way.
    /// </summary>
    protected static readonly float HeadOutWaitingToBeGrabbableDurationSlow_ = 3.0f;
    protected static readonly float HeadInWaitingToBeNotGrabbableDurationSlow_ = 0.25f;
    protected static readonly float HeadOutWaitingToBeGrabbableDurationFast_ = 0.25f;
    protected static readonly float HeadInWaitingToBeNotGrabbableDurationFast_ = 0.25f;

    /// <summary>
    /// Seconds per slow peek-a-boo state, indexed by PeekABooState. One peek takes 1 + 1 + 5.5 + 1
    /// = 8.5 s, so three peeks last 25.5 s.
    /// </summary>
    protected static float[] PeekABooSlowStateDuration_ = new float[]
    {
        0f,     // NotPlayingPeekABoo
        1.0f,   // HeadIn
        1.0f,   // HeadInWait
        5.5f,   // HeadOut
        1.0f    // HeadOutWait
    };
    /// <summary>
    /// Fast peeks reuse the rolling head-in and head-out durations, giving 0.25 + 1 + 0.25 + 1 =
    /// 2.5 s per peek. Static initializers run in textual order, so RollingStateDuration_ must stay
    /// declared above this; otherwise it is still null here.
    /// </summary>
    protected static float[] PeekABooFastStateDuration_ = new float[]
    {
        0f,     // NotPlayingPeekABoo
        RollingStateDuration_[(int)RollingState.HeadIn],     // HeadIn
        1.0f,   // HeadInWait
        RollingStateDuration_[(int)RollingState.HeadOut],    // HeadOut
        1.0f    // HeadOutWait
    };
    /// <summary>
    /// Number of head-in/head-out cycles in one peek-a-boo action.
    /// </summary>
    protected const int PeekABooPeeksToMake_ = 3;
    /// <summary>
    /// Seconds over which UpdateHeadInOutRevertingMass blends the two rigidbody masses after a head
    /// change.
    /// </summary>
    protected const float HeadInOutRevertingMassDuration_ = 1.0f;

    /// <summary>
    /// Set to the current waypoint whenever a rolling target is chosen, and cleared when rolling
    /// ends or is cancelled.
    /// </summary>
    public Transform DEBUG_ROLLING_TARGET_TRANSFORM_;

    /// <summary>
    /// Bounds for float Random.Range draws, which include both ends: the roll length and the idle
    /// wait before the next action, in seconds.
    /// </summary>
    public float RollingMinDuration_ = 8.0f;
    public float RollingMaxDuration_ = 10.0f;
    public float WaitToActionMinDuration_ = 5.0f;
    public float WaitToActionMaxDuration_ = 7.0f;

    protected HeadState headState_;
    /// <summary>
    /// Pending switch of canBeGrabLocked_ to true. Starting the head-in timer clears it, so only
    /// the latest head change takes effect.
    /// </summary>
    protected bool headOutWaitingToBeGrabbable_;
    protected float headOutWaitToBeGrabbableTimer_;
    protected float headOutWaitToBeGrabbableDuration_;
    protected bool headInWaitingToBeNotGrabbable_;
    protected float headInWaitToBeNotGrabbableTimer_;
    protected float headInWaitToBeNotGrabbableDuration_;
    /// <summary>
    /// Child whose local position is copied to rigidbody.centerOfMass every physics step.
    /// </summary>
    protected Transform centerOfMass_;
    protected bool headInOutRevertingMass_;
    protected float headInOutRevertingMassTimer_;
    protected ActionType actionType_;
    protected float waitToActionDuration_;
    protected float waitToActionTimer_;
    public PeekABooState peekABooState_;
    /// <summary>
    /// Starts Undefined, so the grabbability delays keep their previous values until an action sets
    /// a type.
    /// </summary>
    protected PeekABooType currentPeekABooType_ = PeekABooType.Undefined;
    protected float peekABooTimer_;
    protected int peekABooPeeksCounter_;
    protected RollingState rollingState_;
    protected float rollingTimer_;
    protected Transform bodyTransform_;
    /// <summary>
    /// Rigidbody on the Body child. Its mass trades places with the main rigidbody's mass as the
    /// head goes in or out.
    /// </summary>
    protected Rigidbody withdrawnRigidbody_;
    /// <summary>
    /// Main rigidbody's mass at Awake, used as the heavy end of the blend.
    /// </summary>
    protected float heavyRigidbodyMass_;
    /// <summary>
    /// Body child's mass at Awake, used as the light end of the blend.
    /// </summary>
    protected float lightRigidbodyMass_;
    protected float headRigidbodyRegularAngularDrag_;
    protected float rollingDuration_;
    protected Vector3 regularBodyOffset_ = Vector3.zero;
    /// <summary>
    /// Enemy chased while rolling. When null, the current waypoint is followed instead.
    /// </summary>
    protected FieldEnemyBase rollingTargetEnemy_;
    /// <summary>
    /// Most recent enemy-layer contact while rolling; null if the hit root had no FieldEnemyBase.
    /// Excluded from target selection.
    /// </summary>
    protected FieldEnemyBase lastHitEnemy_;
    protected bool hitRollingTargetEnemy_;
    protected float rollingTargetTimeOutTimer_;
    /// <summary>
    /// Time since InitiateRolling, accumulated through every rolling state.
    /// </summary>
    protected float rollingTimeSinceStarted_;
    public override FieldEnemyBase.EnemyType EnemyType_ { get { return FieldEnemyBase.EnemyType.Chubby; } }
    protected override float BaseYValue_ { get { return 1.439116f; } }
    /// <summary>
    /// Chubby enemies never qualify as rolling targets, because EnemyTargetSelectableForRolling
    /// requires this to be true.
    /// </summary>
    public override bool CanBeRollingTarget_ { get { return false; } }
    /// <summary>
    /// Assigning the current value does nothing, so timers and the mass blend restart only on a
    /// real change. Head in drops angular drag to zero and arms the delay that clears
    /// canBeGrabLocked_; head out restores the Awake drag and arms the delay that sets it.
    /// </summary>
    protected HeadState HeadState_
    {
        get { return headState_; }
        set
        {
            if (value != headState_)
            {
                headState_ = value;
                switch (headState_)
                {
                    case HeadState.In:
                        SetAnimation(AnimationType.HeadIn);

                        StartHeadInOutRevertingMass();
                        rigidbody.angularDrag = HeadRigidbodyMinimumAngularDrag_;
                        StartHeadInWaitingToBeNotGrabbableTimer();
                        break;
                    case HeadState.Out:
                        SetAnimation(AnimationType.HeadOut);

                        StartHeadInOutRevertingMass();
                        rigidbody.angularDrag = headRigidbodyRegularAngularDrag_;
                        StartHeadOutWaitingToBeGrabbableTimer();
                        break;
                }
            }
        }
    }
    public bool Rolling_ { get { return RollingState.NotRolling != rollingState_; } }
    protected bool PeekABoo_ { get { return PeekABooState.NotPlayingPeekABoo != peekABooState_; } }
    /// <summary>
    /// Cooking is refused during either action, as well as while dying, respawning or ground
    /// recovering.
    /// </summary>
    protected override bool IsCookable_ { get { return false == Dying_ && false == Respawning_ && false == GroundRecovering_ && false == Rolling_ && false == PeekABoo_; } }
    protected override Quaternion DeathSequencePointRotation_ { get { return FieldEnemyBase.DefaultRotation_; } }
    /// <summary>
    /// Setter-only override that just stores the value in the base field.
    /// </summary>
    protected override bool FallOverAllowed_
    {
        set
        {
            fallOverAllowed_ = value;
        }
    }
    protected override float RejectFromCauldronForce_ { get { return 8.0f; } }
    /// <summary>
    /// Requires direct children named CenterOfMass and Body, the latter with a Rigidbody. The
    /// masses and drag read here are the fixed endpoints that head changes later blend between.
    /// </summary>
    protected override void OverrideAwake()
    {
        centerOfMass_ = transform.Find("CenterOfMass");
        bodyTransform_ = transform.Find("Body");
        regularBodyOffset_ = bodyTransform_.localPosition;
        withdrawnRigidbody_ = bodyTransform_.rigidbody;
        heavyRigidbodyMass_ = rigidbody.mass;
        lightRigidbodyMass_ = withdrawnRigidbody_.mass;
        headRigidbodyRegularAngularDrag_ = rigidbody.angularDrag;

        FallOverAllowed_ = true;
    }
    protected override void OverrideUpdate()
    {
    }
    /// <summary>
    /// Arms the delayed switch to grabbable and cancels any pending switch to non-grabbable. If
    /// currentPeekABooType_ is Undefined, neither case runs and the last stored duration (zero
    /// before any action) is reused.
    /// </summary>
    protected void StartHeadOutWaitingToBeGrabbableTimer()
    {
        headOutWaitingToBeGrabbable_ = true;
        headOutWaitToBeGrabbableTimer_ = 0;
        switch (currentPeekABooType_)
        {
            case PeekABooType.Slow:
                headOutWaitToBeGrabbableDuration_ = HeadOutWaitingToBeGrabbableDurationSlow_;
                break;
            case PeekABooType.Fast:
                headOutWaitToBeGrabbableDuration_ = HeadOutWaitingToBeGrabbableDurationFast_;
                break;
        }

        headInWaitingToBeNotGrabbable_ = false;
    }
    /// <summary>
    /// Mirror of the head-out timer: arms the switch to non-grabbable and drops any pending switch
    /// to grabbable.
    /// </summary>
    protected void StartHeadInWaitingToBeNotGrabbableTimer()
    {
        headInWaitingToBeNotGrabbable_ = true;
        headInWaitToBeNotGrabbableTimer_ = 0;
        switch (currentPeekABooType_)
        {
            case PeekABooType.Slow:
                headInWaitToBeNotGrabbableDuration_ = HeadInWaitingToBeNotGrabbableDurationSlow_;
                break;
            case PeekABooType.Fast:
                headInWaitToBeNotGrabbableDuration_ = HeadInWaitingToBeNotGrabbableDurationFast_;
                break;
        }

        headOutWaitingToBeGrabbable_ = false;
    }
    /// <summary>
    /// Stops both pending switches and leaves canBeGrabLocked_ as it currently is.
    /// </summary>
    protected void CancelDelayedGrababilityTimers()
    {
        headInWaitingToBeNotGrabbable_ = false;
        headOutWaitingToBeGrabbable_ = false;
    }
    protected void StartHeadInOutRevertingMass()
    {
        headInOutRevertingMass_ = true;
        headInOutRevertingMassTimer_ = 0;
    }
    /// <summary>
    /// Example with main mass 10 and Body mass 2: half a second after the head goes in, both masses
    /// are 6; at one second they have fully swapped to 2 and 10. The last step clamps the timer, so
    /// the exact end masses are written before the flag drops.
    /// </summary>
    protected void UpdateHeadInOutRevertingMass()
    {
        if (headInOutRevertingMass_)
        {
            headInOutRevertingMassTimer_ += Time.fixedDeltaTime;
            if (headInOutRevertingMassTimer_ > HeadInOutRevertingMassDuration_)
            {
                headInOutRevertingMassTimer_ = HeadInOutRevertingMassDuration_;
                headInOutRevertingMass_ = false;
            }

            float revertT = headInOutRevertingMassTimer_ / HeadInOutRevertingMassDuration_;
            revertT = Mathf.Clamp(revertT, 0f, 1f);
            
            // Reads the current head state. A change mid-blend resets the timer, so the masses
            // jump to the new state's starting values.
            switch (headState_)
            {
                case HeadState.In:
                    rigidbody.mass = Mathf.Lerp(heavyRigidbodyMass_, lightRigidbodyMass_, revertT);
                    withdrawnRigidbody_.mass = Mathf.Lerp(lightRigidbodyMass_, heavyRigidbodyMass_, revertT);
                    break;
                case HeadState.Out:
                    rigidbody.mass = Mathf.Lerp(lightRigidbodyMass_, heavyRigidbodyMass_, revertT);
                    withdrawnRigidbody_.mass = Mathf.Lerp(heavyRigidbodyMass_, lightRigidbodyMass_, revertT);
                    break;
            }
        }
    }
    protected void CancelHeadInOutRevertingMassTimer()
    {
        headInOutRevertingMass_ = false;
    }
    /// <summary>
    /// Order each step: rolling and the mass blend, then center of mass, then peek-a-boo, then the
    /// idle wait, then the grabbability delays. An action started by InitiateAction here is first
    /// advanced on the following step.
    /// </summary>
    protected override void OverrideFixedUpdate()
    {
        UpdateRolling();
        UpdateHeadInOutRevertingMass();

        // Transform.Find with a plain name searches direct children, so this localPosition is in
        // this object's space, which is the space centerOfMass expects.
        rigidbody.centerOfMass = centerOfMass_.localPosition;

        UpdatePeekABoo();

        if (false == Rolling_ && false == PeekABoo_ && false == IsGrabLocked_)
        {
            waitToActionTimer_ += Time.fixedDeltaTime;
            if (waitToActionTimer_ >= waitToActionDuration_)
            {
                InitiateAction();
            }
        }

        // Delayed result of a head change: head out makes the enemy grab-lockable once its delay
        // passes, and head in makes it not grab-lockable.
        if (headOutWaitingToBeGrabbable_)
        {
            headOutWaitToBeGrabbableTimer_ += Time.fixedDeltaTime;
            if (headOutWaitToBeGrabbableTimer_ >= headOutWaitToBeGrabbableDuration_)
            {
                canBeGrabLocked_ = true;
                headOutWaitingToBeGrabbable_ = false;
            }
        }
        if (headInWaitingToBeNotGrabbable_)
        {
            headInWaitToBeNotGrabbableTimer_ += Time.fixedDeltaTime;
            if (headInWaitToBeNotGrabbableTimer_ >= headInWaitToBeNotGrabbableDuration_)
            {
                canBeGrabLocked_ = false;
                headInWaitingToBeNotGrabbable_ = false;
            }
        }
    }

    /// <summary>
    /// Cancelling an action sets the head out, which arms the grabbable delay. Cancelling the delay
    /// timers afterwards drops that, so this order matters.
    /// </summary>
    protected override void OverrideReset()
    {
        CancelRolling();
        CancelPeekABoo();
        ResetWaitToActionTimer();
        CancelDelayedGrababilityTimers();
        SetAnimation(AnimationType.Idle);
    }
    /// <summary>
    /// Re-evaluates BodyLayerName, whose answer depends on grab lock and on whether the state is
    /// Rolling.
    /// </summary>
    protected void RefreshBodyLayer()
    {
        PhysicalBodyCollider_.gameObject.layer = LayerMask.NameToLayer(BodyLayerName());
    }
    protected void ResetWaitToActionTimer()
    {
        waitToActionDuration_ = UnityEngine.Random.Range(WaitToActionMinDuration_, WaitToActionMaxDuration_);
        waitToActionTimer_ = 0;
    }
    /// <summary>
    /// The wait is redrawn whatever PerformAction did. It only counts while no action runs, and
    /// each action redraws it again when it ends.
    /// </summary>
    protected void InitiateAction()
    {
        PerformAction();
        ResetWaitToActionTimer();
    }
    /// <summary>
    /// Base behaviour always starts a slow peek-a-boo; subclasses override this to choose between
    /// actions.
    /// </summary>
    protected virtual void PerformAction()
    {
        InitiatePeekABoo(PeekABooType.Slow);
    }
    /// <summary>
    /// The head goes in through HeadState_ immediately, so the first peek begins in HeadIn with its
    /// timer at zero.
    /// </summary>
    protected void InitiatePeekABoo(PeekABooType currentPeekABooType)
    {
        currentPeekABooType_ = currentPeekABooType;
        EnterPeekABooHeadIn();
        peekABooTimer_ = 0;
        peekABooPeeksCounter_ = 0;
    }
    protected void EnterPeekABooHeadIn()
    {
        HeadState_ = HeadState.In;
        peekABooState_ = PeekABooState.HeadIn;
    }
    /// <summary>
    /// No effect unless peek-a-boo is active. Unlike natural completion, this sets the head out at
    /// once.
    /// </summary>
    protected void CancelPeekABoo()
    {
        if (false == PeekABoo_)
            return;

        HeadState_ = HeadState.Out;
        peekABooState_ = PeekABooState.NotPlayingPeekABoo;
        ResetWaitToActionTimer();
    }
    /// <summary>
    /// Each step adds the fixed delta; once the state's duration is reached, it moves to the next
    /// state and drops any leftover time. Slow trace: HeadIn 1 s, HeadInWait 1 s, HeadOut 5.5 s
    /// (head comes out), HeadOutWait 1 s (idle animation), then the end of the peek.
    /// </summary>
    protected void UpdatePeekABoo()
    {
        if (false == PeekABoo_)
            return;

        float stateDuration = 0f;
        switch (currentPeekABooType_)
        {
            case PeekABooType.Slow:
                stateDuration = PeekABooSlowStateDuration_[(int)peekABooState_];
                break;
            case PeekABooType.Fast:
                stateDuration = PeekABooFastStateDuration_[(int)peekABooState_];
                break;
        }

        bool stateTimerExpired = false;
        peekABooTimer_ += Time.fixedDeltaTime;
        if (peekABooTimer_ >= stateDuration)
        {
            peekABooTimer_ = stateDuration;
            stateTimerExpired = true;
        }

        if (stateTimerExpired)
        {
            peekABooTimer_ = 0;
            peekABooState_ = (PeekABooState)((int)peekABooState_ + 1);
            // Reaching the count member closes one peek. If more remain, EnterPeekABooHeadIn
            // replaces it with HeadIn, which the switch below ignores, so only the final peek
            // reaches the cleanup case.
            if (peekABooState_ == PeekABooState.PeekABooStates)
            {
                peekABooPeeksCounter_ += 1;
                if (peekABooPeeksCounter_ < PeekABooPeeksToMake_)
                {
                    EnterPeekABooHeadIn();
                }
            }

            switch (peekABooState_)
            {
                case PeekABooState.HeadOut:
                    HeadState_ = HeadState.Out;
                    break;
                case PeekABooState.HeadOutWait:
                    SetAnimation(AnimationType.Idle);
                    break;
                case PeekABooState.PeekABooStates:
                    peekABooState_ = PeekABooState.NotPlayingPeekABoo;
                    SetAnimation(AnimationType.Idle);
                    ResetWaitToActionTimer();
                    break;
            }
        }
    }

    /// <summary>
    /// Uses the fast type, so grabbability during the roll uses the 0.25 s delays. The roll begins
    /// with a 3 s Telegraph, and the length of the Rolling state is drawn here.
    /// </summary>
    protected void InitiateRolling()
    {
        currentPeekABooType_ = PeekABooType.Fast;

        SetAnimation(FieldEnemyBase.AnimationType.Telegraph);
        rollingState_ = RollingState.Telegraph;
        
        rollingDuration_ = UnityEngine.Random.Range(RollingMinDuration_, RollingMaxDuration_);
        rollingTimer_ = 0;
        rollingTargetTimeOutTimer_ = 0;
        
        rollingTimeSinceStarted_ = 0;
        rollingTargetEnemy_ = null;
        lastHitEnemy_ = null;
    }
    /// <summary>
    /// Ends rolling immediately with the head out, skipping HeadOut and Stagger.
    /// </summary>
    protected void CancelRolling()
    {
        if (false == Rolling_)
            return;

        HeadState_ = HeadState.Out;
        
        rollingState_ = RollingState.NotRolling;
        ResetWaitToActionTimer();
        DEBUG_ROLLING_TARGET_TRANSFORM_ = null;
    }
    /// <summary>
    /// Interrupts only the Rolling state itself. It skips the rest of the roll and goes to HeadOut,
    /// after which the normal sequence continues into Stagger.
    /// </summary>
    protected void CounterRolling()
    {
        if (false == Rolling_)
            return;

        if (rollingTimeSinceStarted_ > RollingAntiCounterGraceDuration_ && RollingState.Rolling == rollingState_)
        {
            EnterRollingHeadOut();
        }
    }
    protected void EnterRollingStagger()
    {
        rollingState_ = RollingState.Stagger;
        SetAnimation(FieldEnemyBase.AnimationType.Stagger);
    }
    /// <summary>
    /// Resets the timer itself because CounterRolling can call it mid-state. Refreshing the layer
    /// moves the body off the claw-repulsor layer, since the state is no longer Rolling.
    /// </summary>
    protected void EnterRollingHeadOut()
    {
        rollingState_ = RollingState.HeadOut;
        rollingTimer_ = 0;
        HeadState_ = HeadState.Out;
        RefreshBodyLayer();
    }
    /// <summary>
    /// Timer handling mirrors UpdatePeekABoo, except that the Rolling state uses the drawn
    /// rollingDuration_. Default trace: Telegraph 3 s, HeadIn 0.25 s (head goes in), Rolling 8–10
    /// s, HeadOut 0.25 s, Stagger 5 s, then NotRolling.
    /// </summary>
    protected void UpdateRolling()
    {
        if (false == Rolling_)
            return;

        rollingTimeSinceStarted_ += Time.fixedDeltaTime;

        float stateDuration = RollingStateDuration_[(int)rollingState_];
        if (RollingState.Rolling == rollingState_)
        {
            stateDuration = rollingDuration_;
        }

        bool stateTimerExpired = false;
        rollingTimer_ += Time.fixedDeltaTime;
        if (rollingTimer_ >= stateDuration)
        {
            rollingTimer_ = stateDuration;
            stateTimerExpired = true;
        }

        // The push runs before the expiry check, so the last Rolling step still applies force,
        // while the step that enters Rolling does not.
        switch (rollingState_)
        {
            case RollingState.HeadIn: break;
            case RollingState.Rolling:
                FollowWaypointsNoRot();
                break;
        }

        if (stateTimerExpired)
        {
            rollingTimer_ = 0;
            rollingState_ += 1;
            switch (rollingState_)
            {
                case RollingState.HeadIn:
                    HeadState_ = HeadState.In;
                    break;
                // The layer becomes the claw repulsor now that the state is Rolling, and the
                // target check runs once on entry.
                case RollingState.Rolling:
                    RefreshBodyLayer();
                    ProgressRollingTargets();
                    break;
                case RollingState.HeadOut:
                    EnterRollingHeadOut();
                    break;
                case RollingState.Stagger:
                    EnterRollingStagger();
                    break;
                case RollingState.RollingStates:
                    rollingState_ = RollingState.NotRolling;
                    SetAnimation(AnimationType.Idle);
                    ResetWaitToActionTimer();
                    DEBUG_ROLLING_TARGET_TRANSFORM_ = null;
                    break;
            }
        }
    }
    /// <summary>
    /// Both grab-lock transitions stop every action and pending grabbability switch and restart the
    /// idle wait. The layer is refreshed first; the cancels that follow set the head out without
    /// refreshing it again.
    /// </summary>
    protected override void OverrideEnterGrabLockStatus()
    {
        RefreshBodyLayer();
        CancelRolling();
        CancelPeekABoo();
        CancelDelayedGrababilityTimers();
        ResetWaitToActionTimer();
    }
    protected override void OverrideExitGrabLockStatus()
    {
        RefreshBodyLayer();
        CancelRolling();
        CancelPeekABoo();
        CancelDelayedGrababilityTimers();
        ResetWaitToActionTimer();
    }
    /// <summary>
    /// Pushes toward the target enemy if one is set, otherwise toward the current waypoint. The
    /// direction is normalized, so the force is RunSpeed_ * fixedDeltaTime at any distance; a zero
    /// offset normalizes to zero and gives no push.
    /// </summary>
    protected void FollowWaypointsNoRot()
    {
        Vector3 followTarget = waypoints_[nextWaypoint_].position;
        
        if (null != rollingTargetEnemy_)
        {
            followTarget = rollingTargetEnemy_.transform.position;
        }

        Vector3 moveDirection = followTarget - transform.position;
        float runAmount = RunSpeed_ * Time.fixedDeltaTime;
        rigidbody.AddForce(runAmount * moveDirection.normalized, UnityEngine.ForceMode.Force);

        ProgressRollingTargets();
    }
    /// <summary>
    /// Acts only while rolling with an enemy target. Touching an enemy-layer or NoCollisions
    /// collider records it as the last hit and flags a target hit if it matches; touching a claw
    /// layer attempts a counter.
    /// </summary>
    protected override void AdditionalCollisionEnter(CollisionCatch collisionCatch, string collidedLayerName)
    {
        if (false == Rolling_)
            return;

        if (null == rollingTargetEnemy_)
            return;

        if (Defines.LayerIsAnEnemyLayer(collidedLayerName) || Layers.NoCollisions == collidedLayerName)
        {
            FieldEnemyBase hitEnemy = collisionCatch.hitCollision_.collider.transform.root.GetComponent<FieldEnemyBase>();
            if (null != hitEnemy)
            {
                if (hitEnemy == rollingTargetEnemy_)
                {
                    hitRollingTargetEnemy_ = true;
                }
            }
            lastHitEnemy_ = hitEnemy;
        }
        else if (Defines.LayerIsAClawLayer(collidedLayerName))
        {
            CounterRolling();
        }
    }
    /// <summary>
    /// With retargetWaypoint false, only the debug transform is refreshed.
    /// </summary>
    protected void SelectNewRollingTarget(bool retargetWaypoint = true)
    {
        DEBUG_ROLLING_TARGET_TRANSFORM_ = null;
        if (retargetWaypoint)
        {
            ChooseNewRandomWaypoint();
            rollingTargetEnemy_ = null;
            rollingTargetTimeOutTimer_ = 0f;
        }
        DEBUG_ROLLING_TARGET_TRANSFORM_ = waypoints_[nextWaypoint_];
    }

    /// <summary>
    /// Retargets when the target enemy was hit, when no enemy is set and the waypoint is reached,
    /// when the enemy is no longer selectable, or after more than 2 s on one target. Every retarget
    /// picks a random waypoint and clears the enemy.
    /// </summary>
    protected void ProgressRollingTargets()
    {
        rollingTargetTimeOutTimer_ += Time.fixedDeltaTime;
        
        if ((null != rollingTargetEnemy_ && hitRollingTargetEnemy_)                      // Rolled over target
            || (null == rollingTargetEnemy_ && ReachedWaypoint(nextWaypoint_)))          // Reached random waypoint
        {
            SelectNewRollingTarget(retargetWaypoint: true);
        }
        else if (null != rollingTargetEnemy_ && false == EnemyTargetSelectableForRolling(rollingTargetEnemy_))// Rolling target is gone
        {
            SelectNewRollingTarget(retargetWaypoint: true);
        }
        else if (rollingTargetTimeOutTimer_ > RollingTargetTimeOutDuration_)            // Rolling target timed out
        {
            SelectNewRollingTarget(retargetWaypoint: true);
        }
    }
    /// <summary>
    /// Rejects null, itself, dying or respawning enemies, those refusing rolling targeting, the
    /// last one hit, ringed-out or grab-locked enemies, and any at or below y = 0.
    /// </summary>
    protected bool EnemyTargetSelectableForRolling(FieldEnemyBase candidateTarget)
    {
        if (null == candidateTarget)
            return false;

        return this != candidateTarget
            && false == candidateTarget.Dying_
            && false == candidateTarget.Respawning_
            && candidateTarget.CanBeRollingTarget_
            && candidateTarget != lastHitEnemy_
            && false == gameMain_.TransformRingOut(candidateTarget.transform)
            && false == candidateTarget.IsGrabLocked_
            && candidateTarget.transform.position.y > 0;
    }
    /// <summary>
    /// Filters a copy, so the source collection is never modified. Returns null when nothing
    /// qualifies; otherwise the int Random.Range, which excludes its upper bound, gives each legal
    /// target an equal chance.
    /// </summary>
    protected FieldEnemyBase SelectNewEnemyTarget()
    {
        List<FieldEnemyBase> legalTargets = new List<FieldEnemyBase>();
        foreach (FieldEnemyBase enemyCandidate in gameMain_.FieldEnemies_)
        {
            legalTargets.Add(enemyCandidate);
        }

        // Filter illegal targets.
        List<FieldEnemyBase> illegalTargets = new List<FieldEnemyBase>();
        for (int i = 0; i < legalTargets.Count; i++)
        {
            if (false == EnemyTargetSelectableForRolling(legalTargets[i]))
            {
                illegalTargets.Add(legalTargets[i]);
            }
        }
        foreach (FieldEnemyBase illegalTarget in illegalTargets)
        {
            legalTargets.Remove(illegalTarget);
        }

        // Select from the remaining legal targets:
        if (legalTargets.Count == 0)
            return null;

        int randomChoice = UnityEngine.Random.Range(0, legalTargets.Count);
        return legalTargets[randomChoice];
    }
    protected override string HeadLayerName()
    {
        return Layers.EnemySplitHead;
    }
    /// <summary>
    /// Grab lock takes priority: grab-locked gives EnemyNonGrabbable, otherwise Rolling gives
    /// EnemyClawRepulsor, otherwise EnemySplitBodyWalled. Telegraph and Stagger count as not
    /// rolling.
    /// </summary>
    protected override string BodyLayerName()
    {
        if (false == IsGrabLocked_)
        {
            if (RollingState.Rolling == rollingState_)
            {
                return Layers.EnemyClawRepulsor;
            }
            else
            {
                return Layers.EnemySplitBodyWalled;
            }
        }
        else
        {
            return Layers.EnemyNonGrabbable;
        }
    }
    protected override bool IsFallOverLayer(string layerName)
    {
        return Layers.ClawLowerLeg == layerName
            || Layers.ClawUpperLeg == layerName
            || Layers.EnemySplitBody == layerName
            || Layers.EnemySplitHead == layerName
            ;
    }
    /// <summary>
    /// The counter check runs before knockback, so an explosion during Rolling, after the grace
    /// time, also ends the roll.
    /// </summary>
    public override void ReceiveExplosionDamage(Vector3 source, float magnitude)
    {
        CounterRolling();
        NormalExplosionKnockback(source, magnitude);
    }
    /// <summary>
    /// Peek-a-boo state takes precedence. HeadOutWait and not playing fall through to the rolling
    /// state, where Stagger returns Idle through the default case.
    /// </summary>
    protected override FieldEnemyBase.AnimationType FallOverAnimation()
    {
        switch (peekABooState_)
        {
            case PeekABooState.HeadIn:
                return AnimationType.HeadIn;
            case PeekABooState.HeadInWait:
                return AnimationType.HeadIn;
            case PeekABooState.HeadOut:
                return AnimationType.HeadOut;
        }
        switch (rollingState_)
        {
            default: 
                return AnimationType.Idle;
            case RollingState.NotRolling: 
                return AnimationType.Idle;
            case RollingState.Telegraph: 
                return AnimationType.Telegraph;
            case RollingState.HeadIn: 
                return AnimationType.HeadIn;
            case RollingState.Rolling: 
                return AnimationType.HeadIn;
            case RollingState.HeadOut: 
                return AnimationType.HeadOut;
        }
    }

    /// <summary>
    /// Looks up the collider by a fixed bone path, so renaming any bone on that path makes Find
    /// return null.
    /// </summary>
    protected override Collider GetPhysicalHeadCollider()
    {
        return transform.Find("chara_big/root/hips/spine/spine2/spine3/head/KinematicHead").GetComponent<Collider>();
    }

    protected override void SetIdleAnimation()
    {
        // Don't do anything for Idle-animation-since-net-update-is-on-a-delay reasons.
    }
}
