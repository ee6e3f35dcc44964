using UnityEngine;

/// <summary>
/// Scoring effects, dust, explosions, all particle effects stored here. Each is setup for a pool system.
/// A pool contains copies of the same effect (put all explosions here, all dust, etc). The EffectManager
/// contains these pools.
/// </summary>
public class EffectManager : MonoBehaviour
{
    /************************************** types ********************************/
    
    /// <summary>
    /// The types of effects, the pool will contain checkOutLimit copies of every effect.
    /// </summary>
    public enum EffectType
    {
        /// <summary>
        /// Each value indexes both effectPools_ and effectTypeData_, so a new type needs an entry
        /// at the same position in effectTypeData_ or Setup() reads the wrong file and limit.
        /// </summary>
        ImpactDust,
        Explosion,
        Debris,
        Debris2,
        CookedScoreM100, // note the order is important, it matches effectTypeData_.
        CookedScoreM200,
        CookedScore100,
        CookedScore100B,
        CookedScore120,
        CookedScore200,
        CookedScore250,
        CookedScore280,
        CookedScore300,
        CookedScore400,
        CookedScore500,
        CookedScore200B,
        CookedScore400B,
        /// <summary>
        /// Used as the pool count, so every real type must sit above it; Undefined is placed after
        /// it so it gets no pool.
        /// </summary>
        EffectTypes, // not to be used as a type, counts number of types
        Undefined
    }

    /// <summary>
    /// Pairs a resource file name under "Effects/" with how many copies of that effect the pool
    /// creates.
    /// </summary>
    public struct EffectTypeData
    {
        public string fileName_;
        public int checkOutLimit_;
        
        public EffectTypeData(string fileName, int checkOutLimit)
        {
            fileName_ = fileName;
            checkOutLimit_ = checkOutLimit;
        }
    }
    
    // combines enum and string name
    public static EffectTypeData[] effectTypeData_ = new EffectTypeData[]
    {
        new EffectTypeData("FX_dust", 10),
        new EffectTypeData("FX_bomb", 5),
        new EffectTypeData("FX_Debris", 20),
        new EffectTypeData("FX_Debris2", 20),
        new EffectTypeData("FX_score-100", 5),
        new EffectTypeData("FX_score-200", 5),
        new EffectTypeData("FX_score100", 5),
        new EffectTypeData("FX_score100_B", 5),
        new EffectTypeData("FX_score120", 5),
        new EffectTypeData("FX_score200", 5),
        new EffectTypeData("FX_score250", 5),
        new EffectTypeData("FX_score280", 5),
        new EffectTypeData("FX_score300", 5),
        new EffectTypeData("FX_score400", 5),
        new EffectTypeData("FX_score500", 5),
        new EffectTypeData("FX_score200_B", 5),
        new EffectTypeData("FX_score400_B", 5)
    };
    
    /**************************** variables ***********************************/

    // this object owns all the effect pools
    protected EffectPool[] effectPools_ = new EffectPool[(int)EffectType.EffectTypes];

    /**************************** class methods **********************************/

    /******************************* Init ************************************/

    protected void Awake()
    {
        Setup();
    }

    public void Setup()
    {
        // create an effect pool for each effect
        Object originalEffectPool = Resources.Load("System/EffectPool");

        // One pool per type from 0 to EffectTypes - 1, so effectPools_ has no empty slots and
        // GetEffectPool() can index it directly.
        for (int i = 0; i < (int)EffectType.EffectTypes; i++)
        {
            // instantiate
            GameObject newEffectPool = Instantiate(originalEffectPool) as GameObject;

            // child of manager, so when our manager is is_active_ = false, all
            // effect pools and effects are also (in Awake())
            newEffectPool.transform.parent = transform;
            // The enum name in the object name makes each pool easy to find in the hierarchy.
            newEffectPool.name = "EffectPool_" + ((EffectType)i).ToString();

            // set effect pool parent to this
            effectPools_[i] = newEffectPool.GetComponent<EffectPool>();

            // reset effects
            effectPools_[i].Setup(this, (EffectType)i);
        }
    }

    /// <summary>
    /// Unlike Setup(), this keeps every instance and only checks the in-use ones back in.
    /// </summary>
    public void Reinit()
    {
        for (int i = 0; i < (int)EffectType.EffectTypes; i++)
        {
            // reinit will check in all checked out effects, no damage
            // will be done (unlike Setup(), which actually destroys all effects)
            effectPools_[i].Reinit();
        }
    }

    /// <summary>
    /// Passing EffectTypes or Undefined indexes past the array and throws.
    /// </summary>
    public EffectPool GetEffectPool(EffectType effectType)
    {
        return effectPools_[(int)effectType];
    }

    /// <summary>
    /// Returns null when every copy of that effect is already checked out, so callers must check.
    /// </summary>
    public PooledEffect CheckOutEffect(EffectType effectType)
    {
        EffectPool effectPool = GetEffectPool(effectType);
        return effectPool.CheckOutEffect();
    }

    /// <summary>
    /// Returns null both for a score with no matching pop-up and for a pool that is exhausted.
    /// </summary>
    public PooledEffect CheckOutEffectForCookedScore(int score, bool orderBonus)
    {
        PooledEffect pooledEffect = null;

        EffectType effectType = FindEffectTypeForCookedScore(score, orderBonus);

        if (effectType != EffectType.Undefined)
        {
            pooledEffect = CheckOutEffect(effectType);
        }

        return pooledEffect;
    }

    /// <summary>
    /// Only the listed scores map to a pop-up; any other value, such as 150, gives Undefined.
    /// </summary>
    private static EffectType FindEffectTypeForCookedScore(int score, bool orderBonus)
    {
        EffectType effectType = EffectType.Undefined;

        if (!orderBonus)
        {
            switch (score)
            {
                case -100:
                    effectType = EffectType.CookedScoreM100;
                    break;
                case -200:
                    effectType = EffectType.CookedScoreM200;
                    break;
                case 100:
                    effectType = EffectType.CookedScore100;
                    break;
                case 120:
                    effectType = EffectType.CookedScore120;
                    break;
                case 200:
                    effectType = EffectType.CookedScore200;
                    break;
                case 250:
                    effectType = EffectType.CookedScore250;
                    break;
                case 280:
                    effectType = EffectType.CookedScore280;
                    break;
                case 300:
                    effectType = EffectType.CookedScore300;
                    break;
                case 400:
                    effectType = EffectType.CookedScore400;
                    break;
                case 500:
                    effectType = EffectType.CookedScore500;
                    break;
            }
        }
        else
        {
            // Order bonus scores use the _B variants, and only 100, 200 and 400 have one.
            switch (score)
            {
                case 100:
                    effectType = EffectType.CookedScore100B;
                    break;
                case 200:
                    effectType = EffectType.CookedScore200B;
                    break;
                case 400:
                    effectType = EffectType.CookedScore400B;
                    break;
            }
        }

        return effectType;
    }
}
