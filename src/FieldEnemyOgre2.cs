/*
 * Ogre variant with the same behavior that reports EnemyType.Ogre2.
 */
using UnityEngine;

public class FieldEnemyOgre2 : FieldEnemyOgre
{
    // Unity Methods
    
    public override EnemyType EnemyType_ { get { return EnemyType.Ogre2; } }
}
