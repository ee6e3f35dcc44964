using UnityEngine;

/// <summary>
/// PooledEffect is used by EffectPool via EffectManagers GetEffect.  Effects created by
/// EffectManger.Create do not have this script and therefore will not be added to the
/// effect pool.
/// </summary>
public class PooledEffect : MonoBehaviour
{
    protected EffectPool effectPool_ = null;
    protected EffectManager.EffectType effectType_ = EffectManager.EffectType.Undefined;
    protected int checkOutId_ = -1;

    /// <summary>
    /// Used by EffectPool to track what effects have been given out.
    /// Increased checkout id's mean that this effect has been more
    /// recently assigned to a game object.
    /// </summary>
    public int CheckOutId
    {
        get { return checkOutId_; }
    }

    /// <summary>
    /// Monitors Particle Systems in the effect and checks the effect in
    /// if all active particle systems have stopped.
    /// </summary>
    private void LateUpdate()
    {
        // The particleSystem shortcut is null when this object has no ParticleSystem. IsAlive also
        // counts child systems, so check-in waits until every particle under the effect has died
        // and none is still emitting.
        if (null != particleSystem && !particleSystem.IsAlive())
        {
            CheckIn();
        }
    }

    /// <summary>
    /// Checks the effect in when it is no longer visible.
    /// </summary>
    private void OnBecameInvisible()
    {
        CheckIn();
    }

    /// <summary>
    /// Creates a link to the EffectPool.
    /// </summary>
    public void Setup(EffectPool effectPool,
                      EffectManager.EffectType effectType,
                      int checkOutId)
    {
        effectPool_ = effectPool;
        effectType_ = effectType;
        checkOutId_ = checkOutId;
    }

    /// <summary>
    /// Returns the effect to the effect pool.
    /// </summary>
    public void CheckIn()
    {
        // Setup must have run first, because both LateUpdate and OnBecameInvisible reach here and
        // effectPool_ stays null until then.
        effectPool_.CheckInEffect(this);
    }

}
