using UnityEngine;

/// <summary>
/// RunPath object is used to make an enemy wander around a short random or systematic path,
/// then stop and wait a short while before finding a new random or systematic path to wander
/// around.  RunPath objects are on the RunPath layer and are given out by PathsManager.  An
/// object without any child objects will be ignored by the PathManager: all RunPath objects
/// must have at least one waypoint attached to be given out by the PathManager.
/// RunPath objects that are within an enemies vision box, have layer that matches the enemy
/// GuardHome_ RunPathLayer_ and are not in use by the PathsManager will be noticed by the
/// enemy. The enemy will suck the RunPath object and use it and it's attached waypoints to
/// wander around and then the RunPath will be set back to not InUse by the PathsManager.
/// </summary>
public class RunPath : MonoBehaviour
{
    protected bool inUse_ = false;
    protected Transform[] waypoints_;

    /// <summary>
    /// Gets or sets whether the game object is inuse by the PathsManager.
    /// </summary>
    public bool InUse_
    {
        get { return inUse_; }
        set { inUse_ = value; }
    }

    /// <summary>
    /// Get's the perimeter points attached to the game object.
    /// </summary>
    public Transform[] Waypoints_
    {
        get { return waypoints_; }
    }

    /// <summary>
    /// Gathers all way points attached int the game object.
    /// </summary>
    private void Awake()
    {
        // The result includes this object's own Transform, hence the minus one: children Way0,
        // Way1 and Way2 give four entries and three waypoints.
        Transform[] t = GetComponentsInChildren<Transform>();
        int wpCount = t.Length - 1;
        waypoints_ = new Transform[wpCount];
        for (int i = 0; i < wpCount; i++)
        {
            // Find searches direct children by name, so points must be named Way0 upward without
            // gaps; a missing name leaves a null slot.
            waypoints_[i] = transform.Find("Way" + i.ToString());
        }
    }

    /// <summary>
    /// Finds a random Way point in the way points array.
    /// </summary>
    public Transform FindRandomWaypoint()
    {
        if (waypoints_ == null)
        {
            return null;
        }
        // The int upper bound is exclusive, giving 0 to Length - 1; an empty array has no valid
        // index.
        int wp = Random.Range(0, waypoints_.Length);
        return waypoints_[wp];
    }

}
