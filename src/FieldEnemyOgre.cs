/*
 * Ogre enemy on FieldEnemyBase. It reports EnemyType.Ogre and a fixed base Y value, and leaves
 * every update, reset, grab-lock and death hook empty, so all its behavior comes from the base
 * class.
 */
using UnityEngine;

public class FieldEnemyOgre : FieldEnemyBase
{
    // Unity Methods
    
    public override EnemyType EnemyType_ { get { return EnemyType.Ogre; } }

    protected override float BaseYValue_ { get { return 0.997421f; } }

    protected override void OverrideAwake()
    {
    }

    protected override void OverrideFixedUpdate()
    {
    }

    protected override void OverrideUpdate()
    {
    }

    // Reset Methods

    protected override void OverrideReset()
    {
    }

    // Status Management Methods

    protected override void OverrideEnterGrabLockStatus()
    {
    }

    protected override void OverrideExitGrabLockStatus()
    {
    }

    // Death Methods

    protected override void OverrideBeginDeathSequence()
    {
    }

    protected override void OverrideBeginRespawnSequence()
    {
    }
}
