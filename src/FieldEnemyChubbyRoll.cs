/*
 * Variant whose action randomly chooses rolling, a fast peek-a-boo or a slow one from percentage
 * draws.
 */
using UnityEngine;

public class FieldEnemyChubbyRoll : FieldEnemyChubby
{
    public float RollingPercentage_ = 50.0f;
    public float FastPeekABooPercentage_ = 50.0f;
    public override FieldEnemyBase.EnemyType EnemyType_ { get { return EnemyType.ChubbyRoll; } }
    protected override void PerformAction()
    {
        // The second draw is separate, so the fast share applies only to actions that do not roll.
        if (Utility.RandomPercentage() <= RollingPercentage_)
        {
            // Roll
            InitiateRolling();
        }
        else if (Utility.RandomPercentage() <= FastPeekABooPercentage_)
        {
            // Fast peekABoo
            InitiatePeekABoo(PeekABooType.Fast);
        }
        else
        {
            // Slow peekABoo
            InitiatePeekABoo(PeekABooType.Slow);
        }
    }
}
