using UnityEngine;

/// <summary>
/// All pooled enemies are stored here. Each is setup for a pool system.
/// A pool contains copies of the same enemy. The EnemyPoolManager
/// contains these pools.
/// </summary>
public class EnemyPoolManager : MonoBehaviour
{
    /************************************** types ********************************/

	public struct PooledEnemyTypeData
    {
        /// <summary>
        /// Prefab name under "GameActors/Enemy/".
        /// </summary>
        public string fileName_;
        public int checkOutLimit_;
        
        public PooledEnemyTypeData(string fileName, int checkOutLimit)
        {
            fileName_ = fileName;
            checkOutLimit_ = checkOutLimit;
        }
    }
    
    // combines enum and string name
    public static PooledEnemyTypeData[] pooledEnemyTypeData_ = new PooledEnemyTypeData[]
    {
        new PooledEnemyTypeData("Ogre", 20),
        new PooledEnemyTypeData("OgreRun", 20),
        new PooledEnemyTypeData("DecapHead", 20),
        new PooledEnemyTypeData("Chubby", 20),
        new PooledEnemyTypeData("ChubbyRoll", 20),
        new PooledEnemyTypeData("Mole", 20),
        new PooledEnemyTypeData("Mimic", 20),
        new PooledEnemyTypeData("MimicRun", 20),
        new PooledEnemyTypeData("Spring", 20),
        new PooledEnemyTypeData("SpringJump", 20),
        new PooledEnemyTypeData("SpringWiggle", 20),
        new PooledEnemyTypeData("Ogre2", 20),
        new PooledEnemyTypeData("Ogre3", 20)
    };
    
    /**************************** variables ***********************************/

    // this object owns all the enemy pools
    protected EnemyPool[] enemyPools_ = new EnemyPool[pooledEnemyTypeData_.Length];

    /**************************** class methods ********************************/

    /******************************* Init ************************************/

    protected void Awake()
    {
        Setup();
    }

    public void Setup()
    {
        Object originalEnemyPool = Resources.Load("System/EnemyPool");
        
		// the pools are indexed by FieldEnemyBase.EnemyType, so if you change the PooledEnemyTypeData
		// and data ordering you need to change the enum too
        for (int i = 0; i < pooledEnemyTypeData_.Length; ++i)
        {
            // instantiate
            GameObject newEnemyPool = Instantiate(originalEnemyPool) as GameObject;

            // child of manager, so when our manager is is_active_ = false, all
            // enemy pools and enemies are also (in Awake())
            newEnemyPool.transform.parent = transform;
            // Uses the EnemyType name for index i, so the table order has to match the enum.
            newEnemyPool.name = "EnemyPool_" + ((FieldEnemyBase.EnemyType)i).ToString();

            // set enemy pool parent to this
            enemyPools_[i] = newEnemyPool.GetComponent<EnemyPool>();

            // reset enemies
            enemyPools_[i].Setup(this, (FieldEnemyBase.EnemyType)i);
        }
    }

    /// <summary>
    /// Single-use pools are rebuilt inside EnemyPool.Reinit(); the others are only checked in.
    /// </summary>
    public void Reinit()
    {
        for (int i = 0; i < pooledEnemyTypeData_.Length; ++i)
        {
            // reinit will check in all checked out enemies
            enemyPools_[i].Reinit();
        }
    }

    public EnemyPool GetEnemyPool(FieldEnemyBase.EnemyType enemyType)
    {
        return enemyPools_[(int)enemyType];
    }

    /// <summary>
    /// Returns null when the pool for this type has no usable enemy left.
    /// </summary>
    public FieldEnemyBase CheckOutEnemy(FieldEnemyBase.EnemyType enemyType)
    {
        EnemyPool checkOutPool = GetEnemyPool(enemyType);
        
        return checkOutPool.CheckOutEnemy();
    }
}
