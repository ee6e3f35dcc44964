/*
 * Links a collider object back to the cauldron it belongs to.
 */
using UnityEngine;

public class SoupCollider : MonoBehaviour
{
    public Cauldron MasterCauldron_;
}
