using UnityEngine;

/// <summary>
/// the pool of game objects, keeps track of which game objects are checked out
/// and which are in the pool.
/// </summary>
public class EnemyIndicatorIconPool : MonoBehaviour
{
    /**************************** variables ***********************************/

    protected int EnemyIndicatorIconCount_ = 20;
    /// <summary>
    /// All icons are created once in Setup(); the pool never grows beyond EnemyIndicatorIconCount_.
    /// </summary>
    protected EnemyIndicatorIcon[] icon_;
    protected bool[] iconInUse_;

    /**************************** class methods **********************************/
    
    public void Setup(Camera mainCamera, Camera nguiCamera)
    {
        icon_ = new EnemyIndicatorIcon[EnemyIndicatorIconCount_];
        iconInUse_ = new bool[EnemyIndicatorIconCount_];
        
        Transform parent = transform.Find("Panel");
        Object originalIcon = Resources.Load("System/EnemyIndicatorIcon");
        
        for (int i = 0; i < EnemyIndicatorIconCount_; ++i)
        {
            // Icons are parented under "Panel" so NGUI draws them.
            GameObject newIcon = Utility.InstantiateAsChildOf(originalIcon, parent, true);
            icon_[i] = newIcon.GetComponent<EnemyIndicatorIcon>();
            icon_[i].Setup(this, i, mainCamera, nguiCamera);
            
            iconInUse_[i] = false;

            // not used yet, set as diabled
            icon_[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Checks every in-use icon back in, which also deactivates it.
    /// </summary>
    public void Reinit()
    {
        // go through all checked out icons
        // and check them in

        for (int i = 0; i < EnemyIndicatorIconCount_; ++i)
        {
            if (iconInUse_[i] == true)
            {
                CheckInIcon(icon_[i]);
            }
        }
    }
    
    /// <summary>
    /// Returns null when all 20 icons are checked out.
    /// </summary>
    public EnemyIndicatorIcon CheckOutIcon()
    {
        EnemyIndicatorIcon checkOut = null;

        // find next item in the pool array that is not checked
        // out, mark it as checked out, return it
        for (int i = 0; i < EnemyIndicatorIconCount_; ++i)
        {
            if (iconInUse_[i] == false)
            {
                checkOut = icon_[i];
                iconInUse_[i] = true;
				
				checkOut.gameObject.SetActive(true);
                break;
            }
        }
        
        return checkOut;
    }

    /// <summary>
    /// CheckOutId is the icon's index in icon_, set in Setup().
    /// </summary>
    public void CheckInIcon(EnemyIndicatorIcon checkInIcon)
    {
        // no locks so be carefull
        iconInUse_[checkInIcon.CheckOutId] = false;
        checkInIcon.gameObject.SetActive(false);
    }
}
