/*
 * Ogre variant that reports OgreRun, flags itself as a runner, and uses fall help only while not
 * ground recovering.
 */
using UnityEngine;

public class FieldEnemyOgreRun : FieldEnemyOgre
{
    // Unity Methods
    
    public override EnemyType EnemyType_ { get { return EnemyType.OgreRun; } }

    public override bool Runner_ { get { return true; } }

    protected override bool UsesFallHelp_ { get { return !GroundRecovering_; } }
}
