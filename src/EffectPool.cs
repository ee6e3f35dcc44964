using UnityEngine;

/// <summary>
/// the pool of effects, keeps track of which effects are checked out
/// and which are in the pool.
/// </summary>
public class EffectPool : MonoBehaviour
{
    /**************************** variables ***********************************/

    protected EffectManager effectManager_;
    
    /// <summary>
    /// Equals checkOutLimit_ for this type, for example 10 for ImpactDust and 5 for each score
    /// pop-up.
    /// </summary>
    protected int effectArraySize_;
    protected PooledEffect[] effect_;
    /// <summary>
    /// Runs parallel to effect_; true means the effect at that index is checked out.
    /// </summary>
    protected bool[] effectInUse_;

    protected EffectManager.EffectType effectType_ = EffectManager.EffectType.Undefined;

    /**************************** class methods **********************************/
    public void Setup(EffectManager effectManager, EffectManager.EffectType effectType)
    {
        effectManager_ = effectManager;
        effectType_ = effectType;

        // Reads effectTypeData_ by the enum value, so the two lists must stay in the same order.
        string effectName = EffectManager.effectTypeData_[(int)effectType_].fileName_;
        effectArraySize_ = EffectManager.effectTypeData_[(int)effectType_].checkOutLimit_;

        // create array of effects and arrays indicating
        // whether those effects are in use or not
        effect_ = new PooledEffect[effectArraySize_];
        effectInUse_ = new bool[effectArraySize_];

        // create effects, load all from disk for speed
        // effect resources are in folder "Effects/..."
        Object originalEffect = Resources.Load("Effects/" + effectName);

        for (int i = 0; i < effectArraySize_; i++)
        {
            // create effect
            GameObject newEffect = Instantiate(originalEffect) as GameObject;

            // make Pool Child of effect pool, and wont be
            // deactived since it (the pool) will be active
            newEffect.transform.parent = transform;

            // if particle effect is child of a disabled game object
            // its awake() and start() functions may not be called
            // until the game object is enabled, so we can't do any setup
            // in Awake() or Start(), so we have do to all in this
            // sort of setup
            effect_[i] = newEffect.GetComponent<PooledEffect>();

            // set effect pool parent to this
            effect_[i].Setup(this, effectType_, i);
            
            // Every copy starts checked in and inactive, so it only plays once CheckOutEffect()
            // runs.
            effectInUse_[i] = false;

            // not used yet, set as diabled
            effect_[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Similar to the Grid Manager's Reinit(), need to do this to
    /// reinit the pool, but not destroy all and recreate all nodes
    /// </summary>
    public void Reinit()
    {
        // go through all checked out effects
        // and check them in

        for (int i = 0; i < effectArraySize_; i++)
        {
            // Only in-use effects are checked in, so idle ones are not disabled a second time.
            if (effectInUse_[i] == true)
            {
                CheckInEffect(effect_[i]);
            }
        }
    }

    /// <summary>
    /// Gives out the lowest free index first and returns null when every slot is taken.
    /// </summary>
    public PooledEffect CheckOutEffect()
    {
        PooledEffect checkOut = null;

        // find next item in the pool array that is not checked
        // out, mark it as checked out, return it
        for (int i = 0; i < effectArraySize_; i++)
        {
            if (effectInUse_[i] == false)
            {
                checkOut = effect_[i];
                effectInUse_[i] = true;

                // enabled, so that the particle effect runs (different than status effect)
				checkOut.gameObject.SetActive(true);
				
				// Restarts the particle system from time 0 so a reused effect plays from the
				// beginning.
				checkOut.particleSystem.time = 0;

                break;
            }
        }

        // if no items are available in the pool, the
        // array is empty, so null will be returned
        return checkOut;
    }

    /// <summary>
    /// CheckOutId is the index set in Setup(); checking in an effect from a different pool clears
    /// the wrong slot.
    /// </summary>
    public void CheckInEffect(PooledEffect checkInEffect)
    {
        // no locks so be carefull
        effectInUse_[checkInEffect.CheckOutId] = false;
        checkInEffect.gameObject.SetActive(false);
    }
}
