/*
 * Latch joined to a master mole through a FixedJoint on the same object. Setup must run before
 * LatchedToMasterMole_ is set, because the setter uses the stored mole and joint: setting it true
 * attaches the joint to the mole's bottom spine rigidbody, and setting it false detaches it.
 */
using UnityEngine;

public class MoleLatch : MonoBehaviour
{
    ////////////
    
    protected FieldEnemyMole masterMole_;
    protected FixedJoint fixedJoint_;
    protected bool latchedToMasterMole_= false;

    ////////////

    public bool LatchedToMasterMole_
    {
        get
        {
            return latchedToMasterMole_;
        }

        set
        {
            latchedToMasterMole_ = value;

            if(latchedToMasterMole_)
            {
                fixedJoint_.connectedBody = masterMole_.BottomSpineRigidbody_;
            }
            else
            {
                fixedJoint_.connectedBody = null;
            }
        }
    }

    public void Setup(FieldEnemyMole masterMole)
    {
        masterMole_ = masterMole;

        gameObject.name = "MoleLatch";

        fixedJoint_ = GetComponent<FixedJoint>();
    }
}
