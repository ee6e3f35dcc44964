/*
 * Turns a cauldron into a walking turtle. OverrideAwake records the start pose and a scene walk
 * target and builds an action with HeadOut, Walking, Turning and HeadIn states, and OverrideUpdate
 * ticks that action every frame. Three WalkAround methods are registered with the action by name.
 * The update callback moves or rotates the body. The advance callback sets animations and, on the
 * outbound trip, rewinds the state to Walking, so the turtle walks and turns a second time back to
 * where it started.
 */
using UnityEngine;

public class TurtleCauldron : Cauldron
{
    /// <summary>
    /// These integers are written as-is to the Animator's anim parameter.
    /// </summary>
    protected enum AnimationType
    {
        Idle,
        HeadIn = 6,
        HeadOut = 7,
        Walk = 11,
        AnimationTypes = 12,
        Undefined = 13,
    }

    protected enum WalkAroundState
    {
        Inactive,
        HeadOut,
        Walking,
        Turning,
        HeadIn,
        WalkAroundStates,
        Undefined,
    }

    /// <summary>
    /// Seconds per WalkAroundState, indexed by its value: Inactive 0, HeadOut 2, Walking 8, Turning
    /// 2, HeadIn 0.5.
    /// </summary>
    protected static float[] WalkAroundStateDuration_ = new float[] { 0.0f, 2.0f, 8.0f, 2.0f, 0.5f };

    protected Animator animator_;
    protected EnemyAction walkAroundAction_;

    protected Vector3 initPos_ = Vector3.zero;
    protected Quaternion initRot_ = Quaternion.identity;
    protected Vector3 farPos_ = Vector3.zero;
    protected Quaternion farRot_ = Quaternion.identity;
    protected bool headingOut_ = true;

    protected Quaternion deathSequenceInitRot_ = Quaternion.identity;
    protected Quaternion deathSequenceFarRot_ = Quaternion.identity;

    /// <summary>
    /// Heat effects hang off the hips bone instead of the root, so they move with the animated
    /// body.
    /// </summary>
    protected override Transform HeatEffectParent_
    {
        get { return transform.Find( "root/hips" ); }
    }

    public bool IsWalking_
    {
        get { return walkAroundAction_.Active_; }
    }

    protected override void OverrideAwake()
    {
        animator_ = GetComponent<Animator>();
        initPos_ = transform.position;
        initRot_ = transform.rotation;
        Transform farDestination = GameObject.Find( "TurtleCauldronWalkTarget" ).transform;
        farPos_ = farDestination.position;
        farRot_ = farDestination.rotation;

        deathSequenceInitRot_ = DeathSequencePoint_.rotation;
        // The death sequence point's rotation turned 180 degrees about the Y axis.
        deathSequenceFarRot_ = Quaternion.Euler( DeathSequencePoint_.eulerAngles.x,
        DeathSequencePoint_.eulerAngles.y - 180.0f, DeathSequencePoint_.eulerAngles.z );

        walkAroundAction_ = new EnemyAction();
        walkAroundAction_.Setup( this, (int)WalkAroundState.WalkAroundStates, WalkAroundStateDuration_, false );
        // These strings name the three methods defined below, so renaming a method means updating
        // its string.
        walkAroundAction_.MasterOnFinishedMethod_ = "WalkAroundOnFinished";
        walkAroundAction_.MasterOnUpdateStateMethod_ = "WalkAroundOnUpdateState";
        walkAroundAction_.MasterOnAdvanceStateMethod_ = "WalkAroundOnAdvanceState";
    }

    protected override void OverrideUpdate()
    {
        walkAroundAction_.Update();
    }

    /// <summary>
    /// Ignored while a walk is already running. BeginWalkAround itself would cancel that walk and
    /// restart from the initial pose.
    /// </summary>
    public void BeginWalkAroundSafe()
    {
        if( false == walkAroundAction_.Active_ )
        {
            BeginWalkAround();
        }
    }

    protected void BeginWalkAround()
    {
        // Cancel before Initiate restarts the action from the beginning, and the body snaps back
        // to the recorded start pose.
        walkAroundAction_.Cancel();
        walkAroundAction_.Initiate();
        headingOut_ = true;

        transform.position = initPos_;
        transform.rotation = initRot_;

        SetAnimation( AnimationType.HeadOut );
    }

    protected void WalkAroundOnFinished()
    {
        SetAnimation( AnimationType.Idle );
    }
    
    protected void WalkAroundOnUpdateState()
    {
        switch( (WalkAroundState)walkAroundAction_.ActionState_ )
        {
            case WalkAroundState.Walking:
                float walkT = walkAroundAction_.ActionT_;
                walkT = walkT.SmoothStep();

                // headingOut_ picks the direction: out from the start to the walk target, or back
                // from the target. At ActionT_ 0.5, smoothstep keeps the value at 0.5 and the body
                // is halfway.
                if( headingOut_ )
                {
                    transform.position = TweenExt.OverrunLerp( initPos_, farPos_, walkT );
                }
                else
                {
                    transform.position = TweenExt.OverrunLerp( farPos_, initPos_, walkT );
                }
                break;
            case WalkAroundState.Turning:
                float turnT = walkAroundAction_.ActionT_;
                turnT = turnT.SmoothStep();

                if( headingOut_ )
                {
                    transform.rotation = Quaternion.Slerp( initRot_, farRot_, turnT );
                    // The death sequence point is held at its initial world rotation while the
                    // body turns, in both directions.
                    DeathSequencePoint_.rotation = deathSequenceInitRot_;
                }
                else
                {
                    transform.rotation = Quaternion.Slerp( farRot_, initRot_, turnT );
                    DeathSequencePoint_.rotation = deathSequenceInitRot_;
                }
                break;
        }
    }

    protected void WalkAroundOnAdvanceState()
    {
        switch( (WalkAroundState)walkAroundAction_.ActionState_ )
        {
            case WalkAroundState.Walking:
                SetAnimation( AnimationType.Walk );
                break;
            case WalkAroundState.HeadIn:
                // Reaching HeadIn after the outbound leg doesn't end the walk. The flag flips and
                // the state goes back to Walking for the return trip, so only the second arrival
                // plays HeadIn.
                if( headingOut_ )
                {
                    headingOut_ = false;
                    walkAroundAction_.ActionState_ = (int)WalkAroundState.Walking;
                }
                else
                {
                    SetAnimation( AnimationType.HeadIn );
                }
                break;
        }
    }

    protected void SetAnimation( AnimationType animationType )
    {
        animator_.SetInteger( "anim", (int)animationType );
    }
}
