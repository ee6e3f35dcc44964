/*
 * Runs one pooled falling volcano rock. Setup builds its shadow and a multi-state action and
 * leaves the object inactive. BeginFall aims the rock at a target and starts the action. The
 * action steps through a start delay, a shadow growing at the target, a fall from above, and an
 * impact in which the rock shrinks away. Its update and advance callbacks, registered by name, do
 * the motion and the impact side effects. A claw touching the rock through TriggerEnter is stunned
 * once per fall, and when the action finishes the rock deactivates and InUse_ reports it free
 * again.
 */
using UnityEngine;

public class VolcanoRock : MonoBehaviour
{
    /// <summary>
    /// Seconds per RockFallState, indexed by its value. BeginFall writes each fall's own delay into
    /// the action's StartDelay slot.
    /// </summary>
    protected float[] RockFallStateDuration_ = new float[] { 0.0f, 0.0f, 2.0f, 2.0f, 0.5f };
    protected enum RockFallState
    {
        Inactive,
        StartDelay,
        FadeInShadow,
        Fall,
        Impact,
        RockFallStates,
        Undefined,
    }

    /// <summary>
    /// A rock that has not been through Setup counts as in use, so it is never treated as free
    /// before it has an action.
    /// </summary>
    public bool InUse_
    {
        get
        {
            if (null == rockFallAction_) return true;
            return rockFallAction_.Active_;
        }
    }

    public const string Name_ = "VolcanoRock";

    protected const float FallEndY_ = -0.49f;
    protected const float FallDistance_ = 12.5f;
    protected const float FallStartY_ = 12.01f;
    public float FallDuration_ = 1.0f;
    protected const float FallStartShadowAlpha_ = 1.0f;
    protected const float FallStartShadowScale_ = 0.0f;
    protected const float FallFullShadowScale_ = 4.25f;
    protected const float RockFullScale_ = 20.0f;
    protected const float RockDisappearScale_ = 0.0f;
    /// <summary>
    /// Spin speed in degrees per second about the rock's random axis.
    /// </summary>
    protected const float DeltaRot_ = 30.0f;
    protected const float EnemyImpactImpulse_ = 5.0f;
    /// <summary>
    /// Enemies closer than this to the impact point are pushed away.
    /// </summary>
    protected const float EnemyImpactDistance_ = 2.0f;

    protected const float CamShakeDuration_ = 0.5f;
    protected const float CamShakeMaxOffset_ = 0.5f;
    protected const int CamShakeIterations_ = 5;

    protected GameObject shadow_;
    protected EnemyAction rockFallAction_;

    protected Vector3 startFallPos_ = Vector3.zero;
    protected Vector3 endFallPos_ = Vector3.zero;
    protected bool collidedWithClaw_;

    protected bool requestShake_;
    protected int damage_;
    protected int volleyId_;

    protected Vector3 instanceEulerAngles_ = Vector3.zero;
    protected Quaternion instanceRotQuat_ = Quaternion.identity;

    /// <summary>
    /// The shadow is created before the final deactivation, so that SetActive(false) also hides the
    /// shadow through OnDisable.
    /// </summary>
    public void Setup()
    {
        name = Name_;

        CreateRockShadow();

        // instantiate the enemy action
        rockFallAction_ = new EnemyAction();
        rockFallAction_.Setup( this, (int)RockFallState.RockFallStates, RockFallStateDuration_, false );

        // assign enemy action "callbacks"
        rockFallAction_.MasterOnFinishedMethod_ = "RockFallOnFinished";
        rockFallAction_.MasterOnUpdateStateMethod_ = "RockFallOnUpdateState";
        rockFallAction_.MasterOnAdvanceStateMethod_ = "RockFallOnAdvanceState";

        // deactivate it at the start (effectively, asleep)
        gameObject.SetActive( false );
    }

    // Update is called once per frame
    void Update () 
    {
        rockFallAction_.Update();
    }

    /// <summary>
    /// The shadow is parented to the rock's parent, not to the rock, so its visibility must follow
    /// the rock's activation by hand.
    /// </summary>
    void OnEnable()
    {
        if( null != shadow_ )
        {
            shadow_.gameObject.SetActive( true );
        }
    }

    void OnDisable()
    {
        if( null != shadow_ )
        {
            shadow_.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Called by other code rather than by a Unity trigger message. collidedWithClaw_ limits each
    /// fall to one stun no matter how many claw colliders touch the rock, and BeginFall clears it.
    /// </summary>
    public void TriggerEnter( Collider other )
    {
        string layerName = LayerMask.LayerToName( other.gameObject.layer );

        if( false == collidedWithClaw_ && Defines.LayerIsAClawLayer( layerName ) )
        {
            // we hit the claw, tell it to get stunned
            Vector3 hitVector = Vector3.up;
            ClawGameMain.Instance_.ClawController_.ReceiveMildStun(
                hitVector, damage_, volleyId_ );

            collidedWithClaw_ = true;
        }
    }

    public void TriggerStay( Collider other )
    {
    }

    protected void CreateRockShadow()
    {
        Object shadowResource = Resources.Load( "GameActors/Enemy/RockShadow" );
        shadow_ = Instantiate( shadowResource ) as GameObject;
        shadow_.transform.parent = transform.parent;
    }

    public void BeginFall( Vector3 target, float startDelay,
        bool requestShake, int damage, int volleyId )
    {
        // The rock falls straight down over the target's x and z, from FallStartY_ to FallEndY_.
        // The shadow keeps its own height and only moves sideways.
        startFallPos_ = new Vector3( target.x, FallStartY_, target.z );
        endFallPos_ = new Vector3( target.x, FallEndY_, target.z );

        requestShake_ = requestShake;
        damage_ = damage;
        volleyId_ = volleyId;

        transform.position = startFallPos_;
        shadow_.transform.position = new Vector3( target.x, shadow_.transform.position.y, target.z );

        SetRockScale( RockFullScale_ );

        collidedWithClaw_ = false;

        // Activating here fires OnEnable, which shows the shadow. The shadow then starts solid and
        // at zero size so that FadeInShadow can grow it.
        gameObject.SetActive( true );
        Utility.SetMaterialAlpha( shadow_.renderer.material, FallStartShadowAlpha_ ); // alpha 1.0 is SOLID
        SetShadowScale( FallStartShadowScale_ );

        rockFallAction_.ActionStateDuration_[(int)RockFallState.StartDelay] = startDelay;

        transform.rotation = UnityEngine.Random.rotation;
        // The spin axis is built from three random components between 0 and 1, then normalized, so
        // it always points into the positive octant.
        Vector3 instanceEulerAngles = new Vector3( Random.Range( 0.0f, 1.0f ),
            Random.Range( 0.0f, 1.0f ), Random.Range( 0.0f, 1.0f ) );
        instanceEulerAngles.Normalize();
        instanceEulerAngles_ = instanceEulerAngles;
        instanceRotQuat_ = Quaternion.Euler( instanceEulerAngles );

        // Initiate comes last, after every value the callbacks read has been set.
        rockFallAction_.Initiate();
    }

    protected void StartActuallyFalling()
    {

    }

    /// <summary>
    /// Deactivating fires OnDisable, which hides the shadow, and makes InUse_ false so the rock can
    /// be reused.
    /// </summary>
    protected void RockFallOnFinished()
    {
        // ROCK HAS FINISHED
        // go back to sleep
        gameObject.SetActive( false );
    }

    protected void RockFallOnUpdateState()
    {
        // Runs in every state, including the start delay, so the rock spins while waiting and
        // while falling.
        transform.rotation = transform.rotation * Quaternion.AngleAxis( ( Time.deltaTime * DeltaRot_ ), instanceEulerAngles_ );

        switch( (RockFallState)rockFallAction_.ActionState_ )
        {
            case RockFallState.StartDelay:
                break;
            case RockFallState.FadeInShadow:
                float shadowT = rockFallAction_.ActionT_;
                // Shadow width grows from 0 to 4.25, so at ActionT_ 0.5 it is 2.125.
                float currScale = Mathf.Lerp( FallStartShadowScale_, FallFullShadowScale_, shadowT );

                SetShadowScale( currScale );
                break;
            case RockFallState.Fall:
                float t = rockFallAction_.ActionT_;

                // Cubic ease-in makes the rock start slowly and speed up toward the ground.
                t = t.EaseInCubic( 0.0f, 1.0f, 1.0f );

                transform.position = TweenExt.OverrunLerp( startFallPos_, endFallPos_, t );
                break;
            case RockFallState.Impact:
                float rockT = rockFallAction_.ActionT_;

                // The rock shrinks from 20 to 0 while the shadow fades from solid to clear. At
                // ActionT_ 0.5 the scale is 10 and the alpha 0.5.
                float blowUpScale = TweenExt.OverrunLerp( RockFullScale_, RockDisappearScale_, rockT );
                SetRockScale( blowUpScale );

                float blowUpAlphaT = TweenExt.OverrunLerp( 1.0f, 0.0f, rockT );
                Utility.SetMaterialAlpha( shadow_.renderer.material, blowUpAlphaT );
                break;
        }
    }

    protected void RockFallOnAdvanceState()
    {
        // Only the Impact case has side effects here: a debris effect, an explosion sound, an
        // optional camera shake and pushes on nearby enemies.
        switch( (RockFallState)rockFallAction_.ActionState_ )
        {
            case RockFallState.Fall:
                // do nothing
                break;
            case RockFallState.Impact:
                // create impact effect
                PooledEffect volcanoImpactEffect = ClawGameMain.Instance_.EffectManager_.CheckOutEffect(
                    EffectManager.EffectType.Debris2 );

                // The pool may return no effect, and then the impact simply has none.
                if( null != volcanoImpactEffect )
                {
                    volcanoImpactEffect.transform.position = transform.position;
                }

                SoundManager.Instance.PlaySE( SoundManager.SEType.Explosion, transform.position, false );

                if( requestShake_ )
                {
                    ClawGameMain.Instance_.MainCamera_.ShakeInitiate(
                        CamShakeDuration_, CamShakeMaxOffset_, CamShakeIterations_ );
                }

                foreach( FieldEnemyBase enemy in ClawGameMain.Instance_.FieldEnemies_ )
                {
                    // Each enemy within 2 units gets an impulse of size 5 pointing from the impact
                    // to the enemy. An enemy standing exactly on the impact point gets a zero
                    // vector.
                    float distance = Vector3.Distance( transform.position, enemy.transform.position );

                    if( distance < EnemyImpactDistance_ )
                    {
                        Vector3 impactVector = ( enemy.transform.position - transform.position ).normalized;
                        enemy.VolcanoRockImpact( EnemyImpactImpulse_ * impactVector );
                    }
                }

                break;
        }
    }

    protected void SetShadowScale( float newScale )
    {
        // Only x and z follow the new scale, so the shadow widens across the ground while its y
        // scale stays 1.
        shadow_.transform.localScale = new Vector3( newScale, 1.0f, newScale );
    }

    protected void SetRockScale( float newScale )
    {
        transform.localScale = new Vector3( newScale, newScale, newScale );
    }
}
