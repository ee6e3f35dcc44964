/*
 * Places one pooled enemy of the configured type at this point's position and rotation and passes
 * on the run path and random flag. Does nothing when the pool returns null.
 */
using UnityEngine;

public class EnemySpawnPoint : MonoBehaviour
{
	public FieldEnemyBase.EnemyType EnemyType_;
    public RunPath RunPath_ = null;
    public bool RunRandom_ = false;

    public void Setup(ClawGameMain gameMain)
    {
        FieldEnemyBase feb = gameMain.EnemyPoolManager_.CheckOutEnemy(EnemyType_);
        if (null != feb)
        {
            feb.transform.position = transform.position;
            feb.transform.rotation = transform.rotation;
            feb.PlaceOnStage(gameMain, RunPath_, RunRandom_);
        }
    }
}
