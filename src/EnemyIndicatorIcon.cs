/*
 * Keeps a score icon placed over a followed transform and scales it in or out. The pool calls
 * Setup once per icon, which finds the child objects, records the Regular offsets and derives the
 * UpsideDown ones from them. SetEnemyData is then called on each reuse. Each LateUpdate moves the
 * icon onto its target, sets draw depth and eases its scale toward shown or hidden. The property
 * setters rely on Setup having run, because offset_ and scoreLabel_ are found there.
 */
using UnityEngine;

/// <summary>
/// An indicator icon that follows an enemy and shows its score value.
/// </summary>
public class EnemyIndicatorIcon : MonoBehaviour
{
    /// <summary>
    /// DisplayModes counts the real modes and sizes the per-mode arrays; Undefined lies past it and
    /// has no slot.
    /// </summary>
    public enum DisplayMode
	{
		Regular,
		UpsideDown,
		DisplayModes,
		Undefined
	}

    /**************************** constants ***********************************/

    protected const bool LocalSpace_ = false;

    /// <summary>
    /// Seconds for a full scale in or out; shownTimer_ is clamped to the range 0 to this value.
    /// </summary>
    protected const float ShownTransitionDuration_ = 0.25f;

    /**************************** variables ***********************************/

    protected EnemyIndicatorIconPool pool_;
    
    protected Camera mainCamera_;
    protected Camera nguiCamera_;
	protected Transform followTransform_;
    protected Transform offset_;
    protected TweenScale offsetTweenScale_;
    protected UISprite iconSprite_;
    protected UILabel scoreLabel_;
    /// <summary>
    /// Full scale of the offset, captured in Init from its scale at that point; the shown
    /// transition lerps up to it.
    /// </summary>
    protected Vector3 maxOffsetScale_ = Vector3.zero;

    /// <summary>
    /// Index into the pool's arrays, set in Setup; the pool's CheckInIcon uses it to clear the
    /// in-use flag.
    /// </summary>
    protected int checkOutId_ = -1;

    protected bool shown_;
    protected float shownTimer_;
	
	protected DisplayMode displayMode_;
    /// <summary>
    /// Indexed by (int)DisplayMode; the zero entries are placeholders that Setup overwrites.
    /// </summary>
    protected Vector3[] displayModePositionalOffset_ = new Vector3[(int)DisplayMode.DisplayModes]
    {
		Vector3.zero, 
		Vector3.zero
	};
    protected Vector3[] displayModeRotationalOffset_ = new Vector3[(int)DisplayMode.DisplayModes]
    {
		Vector3.zero,
        Vector3.zero
	};
    protected Vector3[] displayModeScoreLabelRotationalOffset_ = new Vector3[(int)DisplayMode.DisplayModes]
    {
		Vector3.zero,
		Vector3.zero
	};	

    /**************************** properties **********************************/

    public int CheckOutId { get { return checkOutId_; } }
    
    public Transform FollowTransform_ { set { followTransform_ = value; } }
    
    public int ScoreValue_ { set { scoreLabel_.text = value.ToString(); } }
    
    public bool Shown_ { set { shown_ = value; } }
	
	/// <summary>
	/// Indexes the arrays by the value, so assigning Undefined or DisplayModes would go out of
	/// range.
	/// </summary>
	public DisplayMode DisplayMode_
	{
		set
		{
			displayMode_ = value;
			
			int displayModeIndex = (int)displayMode_;
			
			offset_.transform.localPosition = displayModePositionalOffset_[displayModeIndex];
			offset_.transform.localEulerAngles = displayModeRotationalOffset_[displayModeIndex];
			scoreLabel_.transform.localEulerAngles = displayModeScoreLabelRotationalOffset_[displayModeIndex];
		}             
	}

    /**************************** class methods **********************************/


    /******************************* Init ************************************/

    public void Setup(EnemyIndicatorIconPool pool, int checkOutId, Camera mainCamera, Camera nguiCamera)
    {
        pool_ = pool;
        checkOutId_ = checkOutId;
        
        mainCamera_ = mainCamera;
        nguiCamera_ = nguiCamera;
        
        offset_ = transform.Find("Offset");
        iconSprite_ = offset_.Find("IconSprite").GetComponent<UISprite>();
        scoreLabel_ = transform.Find("Offset/ScoreLabel").GetComponent<UILabel>();
		
		// Applied before the Regular values are recorded, so Regular mode keeps the camera
		// parent's rotation.
		offset_.localEulerAngles = mainCamera.transform.parent.localEulerAngles;
		
		displayModePositionalOffset_[(int)DisplayMode.Regular] = offset_.transform.localPosition;
		displayModeRotationalOffset_[(int)DisplayMode.Regular] = offset_.transform.localEulerAngles;
		displayModeScoreLabelRotationalOffset_[(int)DisplayMode.Regular] = scoreLabel_.transform.localEulerAngles;
		
		// Fixed offset for the flipped layout; the rotations below copy Regular and set z to 180.
		displayModePositionalOffset_[(int)DisplayMode.UpsideDown] = new Vector3(0, -426.8554f, -156.9527f);
		displayModeRotationalOffset_[(int)DisplayMode.UpsideDown] = displayModeRotationalOffset_[(int)DisplayMode.Regular];
		// Array elements are variables, so setting .z changes the stored UpsideDown copy and
		// leaves Regular untouched.
		displayModeRotationalOffset_[(int)DisplayMode.UpsideDown].z = 180;
		displayModeScoreLabelRotationalOffset_[(int)DisplayMode.UpsideDown] = displayModeScoreLabelRotationalOffset_[(int)DisplayMode.Regular];
		displayModeScoreLabelRotationalOffset_[(int)DisplayMode.UpsideDown].z = 180;
		
        // Runs after the offset is rotated, so maxOffsetScale_ reads the offset's scale as set up
        // here.
        Init();
    }

    protected void Init()
    {
        followTransform_ = null;
        maxOffsetScale_ = offset_.localScale;
    }
    
	public void SetEnemyData(Transform followTransform, int scoreValue)
	{
		// Resets to Regular on every assignment, so an earlier upside-down flip does not carry
		// over to a reused icon.
		DisplayMode_ = DisplayMode.Regular;
		
		followTransform_ = followTransform;
		scoreLabel_.text = scoreValue.ToString();
	}
	
	public void SwitchToUpsideDownDisplay()
	{
		DisplayMode_ = DisplayMode.UpsideDown;
	}
	
    protected void FollowTransform()
    {
        if (null != followTransform_)
        {
            Vector3 followPosition = followTransform_.position;
            transform.position = followPosition;
			
            // Lower world z gives higher depth; for example z = -0.5 gives 500 and z = 0.5 gives
            // -500. The label is one above, so it draws over its sprite.
            iconSprite_.depth = Mathf.RoundToInt(-transform.position.z * 1000f);
            scoreLabel_.depth = iconSprite_.depth + 1;
        }
    }
    
    /// <summary>
    /// With shown_ true for 0.1 s starting from zero, the timer is 0.1 and normalizes to 0.4 before
    /// easing.
    /// </summary>
    protected void UpdateShown()
    {
        if (shown_)
        {
            shownTimer_ += Time.deltaTime;
        }
        else
        {
            shownTimer_ -= Time.deltaTime;
        }
        
        shownTimer_ = Mathf.Clamp(shownTimer_, 0f, ShownTransitionDuration_);
        
        float normalizedTimer = (shownTimer_ / ShownTransitionDuration_);
        normalizedTimer = normalizedTimer.EaseInOut(false);
        
        Vector3 newScale = Vector3.Lerp(Defines.TweenMinimalScale_, maxOffsetScale_, normalizedTimer);
        offset_.localScale = newScale;
        
        // Once the timer reaches zero, the offset is deactivated instead of left at minimal scale.
        offset_.gameObject.SetActive((shownTimer_ > 0));
    }
    
    /// <summary>
    /// Follows before scaling, so each frame's scale is applied at the updated position.
    /// </summary>
    protected void LateUpdate()
    {
        FollowTransform();
        UpdateShown();
    }
}
