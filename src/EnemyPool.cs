using UnityEngine;

/// <summary>
/// the pool of enemies, keeps track of which enemies are checked out
/// and which are in the pool.
/// </summary>
public class EnemyPool : MonoBehaviour
{
    /**************************** variables ***********************************/

    protected EnemyPoolManager enemyPoolManager_ = null;

    /// <summary>
    /// Taken from checkOutLimit_ in pooledEnemyTypeData_, which is 20 for every enemy type.
    /// </summary>
    protected int enemyArraySize_ = 0;
    protected FieldEnemyBase[] feb_ = null;
    protected bool[] febInUse_ = null;

    protected FieldEnemyBase.EnemyType enemyType_ = FieldEnemyBase.EnemyType.Undefined;
    protected string enemyName_ = string.Empty;

    /**************************** class methods ********************************/
    
    public void Setup(EnemyPoolManager enemyPoolManager, FieldEnemyBase.EnemyType enemyType)
    {
        enemyPoolManager_ = enemyPoolManager;
        enemyType_ = enemyType;

        // The EnemyType value indexes pooledEnemyTypeData_, so the enum and the table must stay in
        // the same order.
        enemyName_ = EnemyPoolManager.pooledEnemyTypeData_[(int)enemyType_].fileName_;
        enemyArraySize_ = EnemyPoolManager.pooledEnemyTypeData_[(int)enemyType_].checkOutLimit_;

        // create array of enemies and arrays indicating
        // whether those enemies are in use or not
        feb_ = new FieldEnemyBase[enemyArraySize_];
        febInUse_ = new bool[enemyArraySize_];
        
        FillFebArray();
    }
    
    /// <summary>
    /// Also used by Reinit() to rebuild single-use pools, so it writes over feb_ without resizing
    /// it.
    /// </summary>
    protected void FillFebArray ()
    {
        // create enemies, load all from disk for speed
        // enemy resources are in folder "GameActors/Enemy/..."
        Object originalPrefab = Resources.Load("GameActors/Enemy/" + enemyName_);

        for (int i = 0; i < enemyArraySize_; ++i)
        {
            // create enemy
            GameObject newFeb = Instantiate(originalPrefab) as GameObject;

            // make child of enemy pool, which will be a child of enemyPoolManager
            newFeb.transform.parent = transform;
            
            // grab FieldEnemyBase component and setup
            feb_[i] = newFeb.GetComponent<FieldEnemyBase>();
            // i becomes the enemy's check-out id, which CheckInEnemy() uses as its slot index.
            feb_[i].Setup(this, i);

            febInUse_[i] = false;

            // not using FieldEnemyBase yet, so set as disabled
            feb_[i].gameObject.SetActive(false);
            
            // make sure its CheckIn() function is called at least once
            feb_[i].CheckIn();
        }
    }

    /// <summary>
    /// Similar to the Grid Manager's Reinit(), need to do this to
    /// Reinit the pool, but not destroy all and recreate all nodes
    /// </summary>
    public void Reinit()
    {
        // Checks only feb_[0], on the basis that every enemy in a pool shares one prefab and so
        // one SingleUseType_ value.
        if (enemyArraySize_ > 0 && feb_[0].SingleUseType_)
        {
            for (int i = 0; i < enemyArraySize_; ++i)
            {
                feb_[i].Destruct();
                Destroy(feb_[i].gameObject);
            }

            // The new instances have not been used, and the in-use loop below then checks in any
            // slot still marked in use.
            FillFebArray();
        }

        // go through all checked out Enemies
        // and check them in

        for (int i = 0; i < enemyArraySize_; ++i)
        {
            if (febInUse_[i] == true)
            {
                CheckInEnemy(feb_[i]);
            }
        }
    }

    public FieldEnemyBase CheckOutEnemy()
    {
        FieldEnemyBase checkOut = null;

        // find next item in the pool array that is not checked
        // out, mark it as checked out, return it
        for (int i = 0; i < enemyArraySize_; ++i)
        {
            // if the FieldEnemyBase is in use, or it's a SingleUseType_
            // but HasBeenUsed_, then try the next one
            if (febInUse_[i] == false)
            {
                // A single-use enemy that has already been used is skipped even when free, so
                // these pools run out until Reinit().
                if ((feb_[i].SingleUseType_ == false) || (feb_[i].HasBeenUsed_ == false))
                {
                    checkOut = feb_[i];
                    febInUse_[i] = true;
                    
                    // enabled, so that the FieldEnemyBase runs
                    checkOut.gameObject.SetActive(true);
                    // CheckOut() is called after SetActive(true), so the enemy is already active
                    // when it runs.
                    checkOut.CheckOut();
                    break;
                }
            }
        }
        
        // if no items are available in the pool, the
        // array is near empty, or empty, so null will be returned
        return checkOut;
    }

    /// <summary>
    /// CheckInProcessing() runs before the enemy is deactivated.
    /// </summary>
    public void CheckInEnemy(FieldEnemyBase checkInEnemy)
    {
        // no locks so be carefull
        febInUse_[checkInEnemy.CheckOutId_] = false;
        
        checkInEnemy.CheckInProcessing();
        checkInEnemy.gameObject.SetActive(false);
    }
    
    public void CheckInAll()
    {
    }
}
