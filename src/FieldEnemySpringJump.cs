/*
 * Spring variant that jump-moves after idle or recovery, and recovers to its initial rotation
 * rather than its current yaw.
 */
using UnityEngine;

public class FieldEnemySpringJump : FieldEnemySpring
{
    // Unity Methods
    
    public override EnemyType EnemyType_ { get { return EnemyType.SpringJump; } }

    protected override void PerformAction()
    {
        BeginJumpMove();
    }

    protected override void SetJumpRecoverTarget()
    {
        jumpRecoverRotTarget_ = initialRot_;
    }
}
