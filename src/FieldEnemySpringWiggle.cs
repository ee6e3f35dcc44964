/*
 * Spring variant that wiggles instead of shaking after each idle.
 */
using UnityEngine;

public class FieldEnemySpringWiggle : FieldEnemySpring
{
    // Unity Methods
    
    public override EnemyType EnemyType_ { get { return EnemyType.SpringWiggle; } }

    protected override void PerformAction()
    {
        BeginWiggle();
    }
}
