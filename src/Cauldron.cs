/*
 * Runs a cauldron's steam particle effects. Setup instantiates one prefab per HeatEffect value,
 * using the ice variant when asked, then shows the Normal effect at once. BeginCooking and
 * EndCooking switch between the Normal and Cooking effects with a crossfade. ChangeHeatEffect
 * turns the new effect on and leaves the previous one running, and Update ramps the two alphas in
 * opposite directions over a quarter second before switching the old one off. activeHeatEffect_
 * and lastActiveHeatEffect_ are the shared state that every switch, fade and shutdown reads.
 * Subclasses hook in through OverrideAwake, OverrideUpdate and HeatEffectParent_.
 */
using UnityEngine;

public class Cauldron : MonoBehaviour
{
    /// <summary>
    /// Local placement of one heat effect prefab relative to HeatEffectParent_, plus the prefab's
    /// base name under Resources/Effects.
    /// </summary>
    public struct HeatEffectData
    {
        public string PrefabName_;
        public Vector3 Position_;
        public Vector3 EulerAngles_;
        public Vector3 Scale_;

        public HeatEffectData( string prefabName, Vector3 position,
            Vector3 eulerAngles, Vector3 scale )
        {
            PrefabName_ = prefabName;
            Position_ = position;
            EulerAngles_ = eulerAngles;
            Scale_ = scale;
        }
    };

    /// <summary>
    /// Indexed by (int)HeatEffect, so entry 0 belongs to Normal and entry 1 to Cooking. The order
    /// must follow the enum, and CreateHeatEffect reads one entry for each value below HeatEffects.
    /// </summary>
    protected static HeatEffectData[] HeatEffectData_ = new HeatEffectData[]
    {
        new HeatEffectData( "FX_Steam(Normal)", new Vector3( -0.0002074779f, -0.001889823f, 0.0425f ),
        new Vector3( 0, 0, -47.01324f ), new Vector3( 0.08333333f, 0.08333333f, 0.08333333f ) ),
        new HeatEffectData( "FX_Steam(Hard)", new Vector3( -0.0002074779f, -0.001889823f, 0.0425f ),
        new Vector3( 0, 0, -47.01324f ), new Vector3( 0.08333333f, 0.08333333f, 0.08333333f ) )
    };

    protected const float HeatEffectChangeDuration_ = 0.25f;
    protected const float CookingEffectDuration_ = 2.0f;
    /// <summary>
    /// Appended to the prefab name for ice cauldrons, so FX_Steam(Normal) loads as
    /// FX_Steam(Normal)Ice.
    /// </summary>
    protected const string IceTypePrefabNameSuffix_ = "Ice";

    /// <summary>
    /// Normal and Cooking index the effect arrays, HeatEffects is the count used to size and loop
    /// over them, and Undefined lies outside that range.
    /// </summary>
    public enum HeatEffect
    {
        Normal,
        Cooking,
        HeatEffects,
        Undefined,
    }

    /// <summary>
    /// The effect that is fading out during a crossfade. It stays active until Update switches it
    /// off.
    /// </summary>
    protected HeatEffect lastActiveHeatEffect_ = HeatEffect.Cooking;
    protected HeatEffect activeHeatEffect_;
    protected bool changingHeatEffect_;
    protected float heatEffectChangeTimer_;
    /// <summary>
    /// One array of particle systems per effect, filled by CreateHeatEffect. Every method that
    /// indexes it needs Setup to have run first.
    /// </summary>
    protected ParticleSystem[][] heatEffects_ = new ParticleSystem[(int)HeatEffect.HeatEffects][];
    protected bool displayingCookingEffect_;
    protected float cookingEffectTimer_;
    protected bool iceType_;

    public Collider SoupCollider_;
    public Transform DeathSequencePoint_;

    protected virtual void OverrideAwake()
    {
    }

    protected virtual void OverrideUpdate()
    {
    }

    /// <summary>
    /// Transform the effect objects are parented to. Their HeatEffectData offsets are local to it.
    /// </summary>
    protected virtual Transform HeatEffectParent_
    {
        get { return transform; }
    }

    /// <summary>
    /// Must run before the effects are used. It fixes the ice flag that CreateHeatEffect reads,
    /// then builds and shows the effects. OverrideAwake runs last, so subclasses see the effects
    /// already built.
    /// </summary>
    public void Setup( bool iceType )
    {
        iceType_ = iceType;

        // Ice cauldrons hide the child named Goal3, and the others hide Goal4. A missing child is
        // skipped.
        if( iceType_ )
        {
            if( null != transform.Find( "Goal3" ) )
            {
                transform.Find( "Goal3" ).gameObject.SetActive( false );
            }
        }
        else
        {
            if( null != transform.Find( "Goal4" ) )
            {
                transform.Find( "Goal4" ).gameObject.SetActive( false );
            }
        }

        // The effects must exist before ChangeHeatEffectInstant indexes heatEffects_. Normal is
        // then shown with no fade.
        CreateHeatEffects();
        ChangeHeatEffectInstant( HeatEffect.Normal );

        OverrideAwake();
    }

    // Update is called once per frame
    void Update()
    {
        // Crossfade in progress. With 0.1 s frames the blend goes 0.4, then 0.8, then the timer
        // clamps at 0.25, so the last frame uses exactly 1.0 before the outgoing effect is
        // switched off.
        if( changingHeatEffect_ )
        {
            heatEffectChangeTimer_ += Time.deltaTime;

            bool changeFinished = false;
            if( heatEffectChangeTimer_ >= HeatEffectChangeDuration_ )
            {
                heatEffectChangeTimer_ = HeatEffectChangeDuration_;
                changeFinished = true;
            }

            float t = heatEffectChangeTimer_ / HeatEffectChangeDuration_;
            SetHeatEffectsAlpha( t );

            if( changeFinished )
            {
                // The old effect is hidden only after it has faded to alpha 0.
                SetHeatEffectActive( lastActiveHeatEffect_, false );
                changingHeatEffect_ = false;
            }
        }

        OverrideUpdate();
    }

    /// <summary>
    /// Only the first call while not cooking starts a crossfade. Later calls only reset
    /// cookingEffectTimer_ and leave a running fade alone.
    /// </summary>
    public void BeginCooking()
    {
        if( false == displayingCookingEffect_ )
        {
            ChangeHeatEffect( HeatEffect.Cooking );
        }

        cookingEffectTimer_ = 0.0f;
        displayingCookingEffect_ = true;
    }

    /// <summary>
    /// Does nothing unless BeginCooking was called since the last EndCooking, so repeated calls
    /// don't restart the fade.
    /// </summary>
    public void EndCooking()
    {
        if( displayingCookingEffect_ )
        {
            ChangeHeatEffect( HeatEffect.Normal );
            displayingCookingEffect_ = false;
        }
    }

    /// <summary>
    /// Applies to every particle system of the effect. Activating also restarts emission from
    /// empty, while deactivating only disables the objects.
    /// </summary>
    protected void SetHeatEffectActive( HeatEffect effect, bool active )
    {
        int effectArrayIndex = (int)effect;

        for( int i = 0; i < heatEffects_[effectArrayIndex].Length; i++ )
        {
            if( active )
            {
                heatEffects_[effectArrayIndex][i].gameObject.SetActive( true );
                
                // turning the object on and off seems to kill the core particle system that enables it to play
                // if we don't stop, clear and play our emitter, we don't see particles on effect initiation
                heatEffects_[effectArrayIndex][i].Stop();
                heatEffects_[effectArrayIndex][i].Clear();
                heatEffects_[effectArrayIndex][i].Play();
            }
            else
            {
                heatEffects_[effectArrayIndex][i].gameObject.SetActive( false );
            }
        }
    }

    /// <summary>
    /// Shows exactly one effect and hides all the others without any fade. It also cancels a
    /// crossfade that Update would otherwise finish.
    /// </summary>
    protected void ChangeHeatEffectInstant( HeatEffect effect )
    {
        int assignEffect = (int)effect;

        lastActiveHeatEffect_ = activeHeatEffect_;
        activeHeatEffect_ = effect;

        for( int i = 0; i < (int)HeatEffect.HeatEffects; i++ )
        {
            SetHeatEffectActive( (HeatEffect)i, ( i == assignEffect ? true : false ) );
        }

        changingHeatEffect_ = false;
    }

    /// <summary>
    /// Starts a crossfade. The new effect is activated with its particles restarted, the previous
    /// one is left as it is so it can fade out, and every other effect is hidden. Update then runs
    /// the fade from a timer of 0.
    /// </summary>
    protected void ChangeHeatEffect( HeatEffect effect )
    {
        lastActiveHeatEffect_ = activeHeatEffect_;
        activeHeatEffect_ = effect;

        int activeEffectIndex = (int)activeHeatEffect_;
        int lastActiveEffectIndex = (int)lastActiveHeatEffect_;

        for( int i = 0; i < (int)HeatEffect.HeatEffects; i++ )
        {
            if( i == activeEffectIndex )
            {
                SetHeatEffectActive( (HeatEffect)i, true );
            }
            else if( i != lastActiveEffectIndex )
            {
                SetHeatEffectActive( (HeatEffect)i, false );
            }
        }

        changingHeatEffect_ = true;
        heatEffectChangeTimer_ = 0.0f;
    }

    /// <summary>
    /// Blends the pair being crossfaded. With t = 0.4 the incoming effect gets alpha 0.4 and the
    /// outgoing one 0.6, and other effects are untouched.
    /// </summary>
    protected void SetHeatEffectsAlpha( float t )
    {
        int activeEffectIndex = (int)activeHeatEffect_;
        int lastActiveEffectIndex = (int)lastActiveHeatEffect_;

        for( int i = 0; i < (int)HeatEffect.HeatEffects; i++ )
        {
            if( i == activeEffectIndex )
            {
                SetHeatEffectAlpha( (HeatEffect)i, t );
            }
            else if( i == lastActiveEffectIndex )
            {
                SetHeatEffectAlpha( (HeatEffect)i, 1.0f - t );
            }
        }
    }

    /// <summary>
    /// Writes the alpha into _Color if the material has it, otherwise into _TintColor. A material
    /// with neither property keeps its colour.
    /// </summary>
    protected void SetHeatEffectAlpha( HeatEffect effect, float newAlpha )
    {
        int effectArrayIndex = (int)effect;

        for( int i = 0; i < heatEffects_[effectArrayIndex].Length; i++ )
        {
            string alphaFieldName = string.Empty;

            if( heatEffects_[effectArrayIndex][i].renderer.material.HasProperty( "_Color" ) )
            {
                alphaFieldName = "_Color";
            }
            else if( heatEffects_[effectArrayIndex][i].renderer.material.HasProperty( "_TintColor" ) )
            {
                alphaFieldName = "_TintColor";
            }

            if( string.Empty != alphaFieldName )
            {
                Color newColor = heatEffects_[effectArrayIndex][i].renderer.material.GetColor( alphaFieldName );
                newColor.a = newAlpha;
                heatEffects_[effectArrayIndex][i].renderer.material.SetColor( alphaFieldName, newColor );
            }
        }
    }

    protected void CreateHeatEffects()
    {
        for( int i = 0; i < (int)HeatEffect.HeatEffects; i++ )
        {
            CreateHeatEffect( (HeatEffect)i );
        }
    }

    protected void CreateHeatEffect( HeatEffect effectType )
    {
        int effectArrayIndex = (int)effectType;

        HeatEffectData effectData = HeatEffectData_[effectArrayIndex];

        string prefabName = effectData.PrefabName_;
        if( iceType_ )
        {
            prefabName += IceTypePrefabNameSuffix_;
        }
        // The prefab is looked up by name under a Resources/Effects folder.
        Object heatEffectResource = Resources.Load( "Effects/" + prefabName );
        GameObject heatEffectsObj = Instantiate( heatEffectResource ) as GameObject;
        // Placement is set after parenting, so the stored offset, rotation and scale count as
        // local to HeatEffectParent_.
        heatEffectsObj.transform.parent = HeatEffectParent_;
        heatEffectsObj.transform.localPosition = effectData.Position_;
        heatEffectsObj.transform.localEulerAngles = effectData.EulerAngles_;
        heatEffectsObj.transform.localScale = effectData.Scale_;

        // Every particle system in the instance, including the root's own, joins the effect, so
        // activation and alpha are applied to each of them.
        ParticleSystem[] particleSystems = heatEffectsObj.GetComponentsInChildren<ParticleSystem>();

        heatEffects_[effectArrayIndex] = new ParticleSystem[particleSystems.Length];

        for( int i = 0; i < particleSystems.Length; i++ )
        {
            heatEffects_[effectArrayIndex][i] = particleSystems[i];
        }
    }
}
