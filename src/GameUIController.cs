/*
 * Runs the in-game HUD on NGUI widgets: the score label, time and life gauges, on-screen claw
 * buttons, a flashing time warning panel, an order strip of enemy icons with success or failure
 * marks, and start, failed and cleared particle effects. Awake finds every widget by its path
 * under this transform. ReinitialiseUI must run before the first Update, because it sets
 * gameMain_, which the time warning reads each frame. Update then advances several separate timed
 * sequences: the start-count delay and input block, the eased HP gauge, the warning flash, the
 * outcome mark pop-ins and the order slide-out, swap and slide-in. Callers trigger these through
 * the Begin and Update methods; InitialiseOrderDisplay has to come before BeginResetOrder so the
 * slide offsets and fade band are set.
 */
using UnityEngine;
using System;

/// <summary>
/// Controls the dynamic elements in the game UI.
/// </summary>
public class GameUIController : MonoBehaviour 
{
	// UI
	public UILabel			ScoreValueLabel_;
	/// <summary>
	/// Awake reassigns these public widget references, and ScoreValueLabel_ above, from fixed child
	/// paths, so any Inspector assignment is replaced.
	/// </summary>
	public UIButton			PauseButton_;
	public UISlider			TimeGauge_;
	public UISlider			LifeGauge_;
	public UIButton			UpButton_;
	public UIButton			DownButton_;
	public UIButton			LeftButton_;
	public UIButton			RightButton_;
	public UIButton			GrabButton_;
	
	// private
	protected float			displayCurrentHP_ = -1.0f;
	/// <summary>
	/// Suffix appended to the score text, such as " / 500"; while empty the label shows only the
	/// score.
	/// </summary>
	protected string		cachedClearScore_ = String.Empty;
	
	// time and enemy remaining warning
	public enum TimeOverWarningState
	{
		None,
		Slow,
		Rapid,
		TimeOver,
		
		/// <summary>
		/// Its value, 4, equals the number of real states and bounds the threshold loop in
		/// UpdateTimeWarningState, so new states go above it.
		/// </summary>
		TimeOverWarningStates, // 'hack'-style mechanism to help auto-length
		Undefined
	}
	/// <summary>
	/// Backing field; assign through TimeOverWarningState_ so the panel reacts to the change.
	/// </summary>
	protected TimeOverWarningState 								timeOverWarningState_;
	protected TimeOverWarningState TimeOverWarningState_
	{
		get { return timeOverWarningState_; }
		// None hides the panel. Slow shows it at alpha 0 and starts an ease-in fade to 1, which
		// chains into ContinueTimeWarningFlash. Rapid and TimeOver only store the value here, so a
		// flash already running picks up their shorter duration at its next callback.
		set { 
			timeOverWarningState_ = value;
			switch(timeOverWarningState_)
			{
				case TimeOverWarningState.None:
					warningPanel_.gameObject.SetActive(false);
					break;
					
				case TimeOverWarningState.Slow:
					warningPanel_.gameObject.SetActive(true);
					warningPanel_.alpha = 0.0f;
					warningPanelFadingIn_ = true;
					// The duration comes from TimeWarningStateTweenAlphaDuration_ indexed by the
					// state, so that array's order must match the enum.
					warningPanelTweenAlpha_ = TweenAlpha.Begin(warningPanel_.gameObject, TimeWarningStateTweenAlphaDuration_[(int)(timeOverWarningState_)], 1.0f);
					warningPanelTweenAlpha_.method = UITweener.Method.EaseIn;
					warningPanelTweenAlpha_.eventReceiver = this.gameObject;
                	// The tween calls this method by name on eventReceiver, so renaming
                	// ContinueTimeWarningFlash breaks the flash loop.
                	warningPanelTweenAlpha_.callWhenFinished = "ContinueTimeWarningFlash";
                	warningPanelTweenAlpha_.ignoreTimeScale = false;
					break;
			}
		}
	}
	/// <summary>
	/// Seconds-left thresholds indexed by TimeOverWarningState: the highest state whose threshold
	/// is above the time left is chosen, and MaxValue makes None match any finite time.
	/// </summary>
	protected static readonly float[] TimeLeftForTimeOverWarningState_ = 
	{
		float.MaxValue,
		10.0f,
		5.0f,
		0.0f
	};
	/// <summary>
	/// Fade durations per state in seconds: Slow flashes once per second, while Rapid and TimeOver
	/// use 0.25 s.
	/// </summary>
	protected static readonly float[] TimeWarningStateTweenAlphaDuration_ = 
	{
		0.0f,
		1.0f,
		0.25f,
		0.25f
	};
	protected ClawGameMain						gameMain_;
	/// <summary>
	/// Full level length, used as the divisor for the time gauge ratio.
	/// </summary>
	protected float								levelDurationCached_;
	
	// UI event triggers
	protected UIEventTrigger					upUiEventTrigger_;
	protected UIEventTrigger					downUiEventTrigger_;
	protected UIEventTrigger					leftUiEventTrigger_;
	protected UIEventTrigger					rightUiEventTrigger_;
	protected UIEventTrigger					grabUiEventTrigger_;
	
	// delayed life and score updates
	protected int actualCurrentHP_;
	/// <summary>
	/// Tween data for the HP gauge: the value at the start of the tween, the signed change toward
	/// actualCurrentHP_, and the elapsed time.
	/// </summary>
	protected float displayLastUpdateHP_;
	protected float displayLastUpdateHPDiff_;
	protected float displayHPTimer_;
	
	// effects
	protected AutoHideParticleParent			startCountParticleParent_;
	protected ParticleSystem[]					startCountEffect_ = new ParticleSystem[NumStartCountEffects_];
	protected AutoHideParticle[]				startCountParticleChild_ = new AutoHideParticle[NumStartCountEffects_];
	/// <summary>
	/// Both start-count phases share this timer, and it is reset to 0 at the start of each phase.
	/// </summary>
	protected float								displayStartCountEffectWaitTimer_ = DisplayStartCountEffectWaitDuration_;
	protected bool								displayStartCountEffectWaiting_;
	/// <summary>
	/// True during the second phase, which ends by calling EndStartCountdownCallback on the game
	/// main.
	/// </summary>
	protected bool								displayStartCountBlockingInput_;
	protected AutoHideParticle[]				failedParticleChild_;
	protected AutoHideParticleParent			failedParticleParent_;
	protected AutoHideParticle[]				clearedParticleChild_;
	protected AutoHideParticleParent			clearedParticleParent_;	
	/// <summary>
	/// Matches the child effects FX_count0 to FX_count3 looked up in Awake.
	/// </summary>
	protected const int NumStartCountEffects_ = 4;
	protected const float DisplayStartCountEffectWaitDuration_ = 1.5f;
	/// <summary>
	/// Length of the second phase, counted from the moment the count effect is shown.
	/// </summary>
	protected const float DisplayStartCountBlockingInputDuration_ = 3.4f;
	
	// gradual HP gain effect
	protected const float FullyCountdownHPGainDuration_ = 1.0f;
	
	// fade warning panel for (1) slow down or (2) time over
	protected UIPanel							warningPanel_;
	/// <summary>
	/// The current fade tween; each callback replaces it with a new tween in the other direction.
	/// </summary>
	protected TweenAlpha						warningPanelTweenAlpha_;
	/// <summary>
	/// Direction of the fade that is running; ContinueTimeWarningFlash flips it before it starts
	/// the next fade.
	/// </summary>
	protected bool								warningPanelFadingIn_ = true;
	
	// Order indicator HUD
	protected UISprite							orderBoxSprite_;
	
	/// <summary>
	/// One slot per order element. Base positions are the layout positions read in Awake; reset
	/// positions are the same points shifted down by the order's slide offset.
	/// </summary>
	protected UISprite[] 						orderEnemySprites_ = new UISprite[ClawOrder.NumEnemyElems_];
	protected UIPanel[]							orderEnemyPanels_ = new UIPanel[ClawOrder.NumEnemyElems_];
	protected Vector3[]							orderEnemyPanelBasePositions_ = new Vector3[ClawOrder.NumEnemyElems_];
	protected Vector3[]							orderEnemyPanelResetPositions_ = new Vector3[ClawOrder.NumEnemyElems_];
	
	protected UISprite[] 						orderSuccessSprites_ = new UISprite[ClawOrder.NumEnemyElems_];	
	protected UISprite[] 						orderFailureSprites_ = new UISprite[ClawOrder.NumEnemyElems_];
	protected UIPanel[]							orderOutcomePanels_ = new UIPanel[ClawOrder.NumEnemyElems_];	
	protected Vector3[]							orderOutcomePanelBasePositions_ = new Vector3[ClawOrder.NumEnemyElems_];	
	protected Vector3[]							orderOutcomePanelResetPositions_ = new Vector3[ClawOrder.NumEnemyElems_];	
	/// <summary>
	/// Per-element pop-in timers for the success and failure marks, advanced only while the
	/// matching running flag is set.
	/// </summary>
	protected float[]							orderSuccessFailureTimers_ = new float[ClawOrder.NumEnemyElems_];
	protected bool[]							orderSuccessFailureTimersRunning_ = new bool[ClawOrder.NumEnemyElems_];
	/// <summary>
	/// Each mark starts at three times its size and shrinks to normal scale over
	/// SuccessFailureSpriteBringInDuration_.
	/// </summary>
	protected static readonly Vector3			SuccessFailureSpriteStartScale_ = new Vector3(SuccessFailureSpriteStartSize_, SuccessFailureSpriteStartSize_, 1.0f);
	protected static readonly Vector3			SuccessFailureSpriteNormalScale_ = Vector3.one;
	protected const float						SuccessFailureSpriteBringInDuration_ = 0.25f;
	protected const float						SuccessFailureSpriteStartSize_ = 3.0f;
	
	/// <summary>
	/// An arrow sits between two adjacent order icons; arrow i-1 belongs to icon i.
	/// </summary>
	protected UISprite[] 						orderArrowSprites_ = new UISprite[ClawOrder.NumArrowElems_];	
	protected UIPanel[]							orderArrowPanels_ = new UIPanel[ClawOrder.NumArrowElems_];
	protected Vector3[]							orderArrowPanelBasePositions_ = new Vector3[ClawOrder.NumArrowElems_];
	protected Vector3[]							orderArrowPanelResetPositions_ = new Vector3[ClawOrder.NumArrowElems_];
	
	/// <summary>
	/// Outcome per element; SetOrder resets every element to Incomplete.
	/// </summary>
	protected ClawOrder.ClawOrderState[]		orderStates_ = new ClawOrder.ClawOrderState[ClawOrder.NumEnemyElems_];
	
	// UI sizes
	protected const int OrderSmallHeight_ = 175;
	protected const int OrderLargeHeight_ = 296;
	
	// reset Order
	protected enum ResetOrderState
	{
		None,
		SlidingOut,
		Resetting,
		SlidingIn,
		
		/// <summary>
		/// Stepping past SlidingIn reaches this value, and UpdateResetOrder then returns the
		/// machine to None.
		/// </summary>
		ResetOrderStates, // 'hack'-style mechanism to help auto-length
		Undefined
	}
	/// <summary>
	/// Seconds per ResetOrderState, indexed by state value; InitialiseOrderDisplay overwrites the
	/// SlidingOut and SlidingIn entries.
	/// </summary>
	protected static readonly float[] ResetOrderStateDuration_ = 
	{
		0.0f,
		0.5f,
		0.1f,
		1.0f
	};
	
	/// <summary>
	/// How far down the panels slide for a small or large order box, in local units.
	/// </summary>
	protected const float ResetOrderSmallYOffset_	= -171.700f;
	protected const float ResetOrderLargeYOffset_	= -293.700f;
	protected const float ResetOrderSmallLargeDiff_	= +122.000015f;
	
	protected const float ResetSlideInOutDurationSmall_	= 0.5f;
	protected const float ResetSlideInOutDurationLarge_	= 0.5f;
	
	/// <summary>
	/// Y band over which a panel fades while sliding: fully opaque above the first value and fully
	/// transparent below the second, 16.5 units apart in both sizes.
	/// </summary>
	protected const float SlideOutMaxAlphaUntilYLarge_	= -268.5f;
	protected const float SlideOutMinAlphaFromYLarge_	= -285.0f;
	protected const float SlideOutMaxAlphaUntilYSmall_	= -146.49998f;
	protected const float SlideOutMinAlphaFromYSmall_	= -162.99998f;
	
	/// <summary>
	/// Set by InitialiseOrderDisplay from the small or large constants, depending on the order
	/// length.
	/// </summary>
	protected float resetOrderYOffset_;
	protected float resetSlideInOutDuration_;
	
	protected float slideOutMaxAlphaUntilY_;
	protected float slideOutMinAlphaFromY_;
	/// <summary>
	/// Signed width of the fade band, -16.5 for either size, used as the divisor in the fade
	/// fraction.
	/// </summary>
	protected float slideOutDiff_;
	
	/// <summary>
	/// The order to show once the old one has slid out, applied when the reset enters Resetting.
	/// </summary>
	protected FieldEnemyBase.EnemyType[] resetOrders_;
	
	protected ResetOrderState resetOrderState_;
	protected float resetOrderTimer_;
	
	//------------------------------------------------------------------
	
	/// <summary>
	/// Awakening this instance. Attach references to properties, UI Panels and the like.
	/// </summary>
	void Awake()
	{
		// scoring
		const string cameraUIAnchor_ = "Camera/";
		// Each lookup depends on the exact child names in the hierarchy; when a path is missing,
		// Find returns null and GetComponent throws.
		ScoreValueLabel_					= transform.Find (cameraUIAnchor_ + "2Label(Score)").GetComponent<UILabel> ();
		
		// UI General
		PauseButton_						= transform.Find (cameraUIAnchor_ + "StopButton").GetComponent<UIButton> ();
		// Pause clicks go to OnClickPauseButton, which only toggles while the game is playable.
		EventDelegate.Add(PauseButton_.onClick, OnClickPauseButton);
		
		// Time and life gauges
		TimeGauge_							= transform.Find ("Camera/ScalingContainer/TimeGauge").GetComponent<UISlider> ();
		LifeGauge_							= transform.Find ("Camera/ life").GetComponent<UISlider> ();
    	
		// On-screen control buttons
		UpButton_							= transform.Find ("Camera/UpSprite/Offset/Button").GetComponent<UIButton>();
		DownButton_							= transform.Find ("Camera/DownSprite/Offset/Button").GetComponent<UIButton>();
		LeftButton_							= transform.Find ("Camera/LeftSprite/Offset/Button").GetComponent<UIButton>();
		RightButton_						= transform.Find ("Camera/RightSprite/Offset/Button").GetComponent<UIButton>();
		GrabButton_							= transform.Find ("Camera/GrabSprite/Button").GetComponent<UIButton>();
		
		// Entire-screen Superposable Items
		warningPanel_						= transform.Find (cameraUIAnchor_ + "Panel(Time)").GetComponent<UIPanel>();
		// The warning panel starts hidden and is only shown by the Slow state.
		warningPanel_.gameObject.SetActive(false);

		// Order indicator HUD
		orderBoxSprite_						= transform.Find ("Camera/Sprite(order)").GetComponent<UISprite>();

		// Child names are numbered from 1, so i = 0 finds "1 Sprite OrderIcon Panel" and "1
		// Sprite(order icon)".
		for(int i = 0; i < orderEnemySprites_.Length; ++i)
		{			
			string iStr = (i+1).ToString();

			// Panel
			orderEnemyPanels_[i]			= transform.Find ("Camera/Sprite(order)/" + iStr + " Sprite OrderIcon Panel").GetComponent<UIPanel>();
			
			// sprite
			orderEnemySprites_[i]			= orderEnemyPanels_[i].transform.Find (iStr + " Sprite(order icon)").GetComponent<UISprite>();
			
			// initial positions for animating
			orderEnemyPanelBasePositions_[i] = orderEnemyPanels_[i].transform.localPosition;
			// Reset positions start equal to the base positions and only get their y offset in
			// InitialiseOrderDisplay.
			orderEnemyPanelResetPositions_[i] = orderEnemyPanelBasePositions_[i];
			
			// success and failure sprites
			orderOutcomePanels_[i]			= transform.Find ("Camera/Sprite(order)/" + iStr + " Sprite CheckFailure Panel").GetComponent<UIPanel>();
			
			orderSuccessSprites_[i] 		= orderOutcomePanels_[i].transform.Find (iStr + " Sprite(Check)").GetComponent<UISprite>();
			
			orderFailureSprites_[i]			= orderOutcomePanels_[i].transform.Find (iStr + " Sprite(Failure)").GetComponent<UISprite>();
			
			// initial positions for animating
			orderOutcomePanelBasePositions_[i] = orderOutcomePanels_[i].transform.localPosition;
			orderOutcomePanelResetPositions_[i] = orderOutcomePanelBasePositions_[i];
		}
		for(int i = 0; i < orderArrowSprites_.Length; ++i)
		{		
			string iStr = (i+1).ToString();
			
			// Panel
			orderArrowPanels_[i]			= transform.Find ("Camera/Sprite(order)/" + iStr + " Sprite Arrow Panel").GetComponent<UIPanel>();
			
			// sprite
			orderArrowSprites_[i]			= orderArrowPanels_[i].transform.Find (iStr + " Sprite(Arrow)").GetComponent<UISprite>();
			
			// initial positions for animating
			orderArrowPanelBasePositions_[i] = orderArrowPanels_[i].transform.localPosition;
			orderArrowPanelResetPositions_[i] = orderArrowPanelBasePositions_[i];
		}
		
		// global event particles (i.e. those not attached to player)
		// start count effect
		Transform centerTarget = transform.Find ("Camera/CenterTarget");
		
		// The count effect is instantiated under CenterTarget, then its children are hidden and
		// handed to an AutoHideParticleParent.
		GameObject startCount = Utility.InstantiateAsChildOf("Effects/FX_count3", centerTarget, true);
		startCountParticleParent_ = startCount.AddComponent<AutoHideParticleParent>();
		
		// get all particle systems and concatenate with children set from particle parent component
		ParticleSystem[] children = new ParticleSystem[NumStartCountEffects_];
		for(int i = 0; i < NumStartCountEffects_; ++i)
		{
			// Children are named from FX_count0, unlike the order icons, which are numbered from
			// 1.
			startCountEffect_[i] = startCount.transform.Find ("FX_count" + i).particleSystem;
			startCountEffect_[i].gameObject.SetActive(false);
			startCountParticleChild_[i] = startCountEffect_[i].gameObject.AddComponent <AutoHideParticle>();
			children[i] = startCountEffect_[i];
		}
		// The parent gets the same four systems stored in startCountEffect_, and setting Active_
		// to false keeps the effect off until the count starts.
		startCountParticleParent_.AttachChildren(children);
		startCountParticleParent_.Active_ = false;
		
		// failed effect
		GameObject failed = Utility.InstantiateAsChildOf("Effects/FX_Failed", centerTarget, true);
		failedParticleParent_ = failed.AddComponent<AutoHideParticleParent>();
		
		// Every ParticleSystem under the effect is gathered, so adding a system to the effect
		// asset needs no change here.
		ParticleSystem[] failedParticles = failed.GetComponentsInChildren<ParticleSystem>();
		failedParticleChild_ = new AutoHideParticle[failedParticles.Length];
		for(int i = 0; i < failedParticles.Length; ++i)
		{
			failedParticleChild_[i] = failedParticles[i].gameObject.AddComponent<AutoHideParticle>();
		}		
		failedParticleParent_.AttachChildren(failedParticles);
		failedParticleParent_.Active_ = false;
		
		// cleared effect
		GameObject cleared = Utility.InstantiateAsChildOf("Effects/FX_Clear", centerTarget, true);
		clearedParticleParent_ = cleared.AddComponent<AutoHideParticleParent>();
		
		ParticleSystem[] clearedParticles = cleared.GetComponentsInChildren<ParticleSystem>();
		clearedParticleChild_ = new AutoHideParticle[clearedParticles.Length];
		for(int i = 0; i < clearedParticles.Length; ++i)
		{
			clearedParticleChild_[i] = clearedParticles[i].gameObject.AddComponent<AutoHideParticle>();
		}		
		clearedParticleParent_.AttachChildren(clearedParticles);
		clearedParticleParent_.Active_ = false;
	}
	
	/// <summary>
	/// The start-count wait runs before the input block, so on the frame the wait ends the block
	/// begins and already counts that frame's deltaTime.
	/// </summary>
	void Update()
	{
		UpdateDisplayStartCountEffectWaitLoop();
		UpdateDisplayStartCountBlockingInputLoop();

		UpdateHPDelayedLoop();
		
		UpdateTimeWarningState();
		
		UpdateOrderSuccessFailureTweens();
		
		UpdateResetOrder();
	}
	
	/// <summary>
	/// Reinitializes the UI.
	/// </summary>
	public void ReinitialiseUI(ClawGameMain gameMain, ClawController clawController, float levelDurationCached, int score, int clearScore, int enemyCount, int armHP)
	{
		// gameMain_ is only assigned here, and UpdateTimeWarningState reads it every frame.
		gameMain_ = gameMain;
		levelDurationCached_ = levelDurationCached;

		// With clearScore 500 and score 120, the label reads "120 / 500".
		cachedClearScore_ = " / " + clearScore.ToString();
		
		// The claw stays between stages, so its triggers are attached only once.
		if(null == grabUiEventTrigger_)
		{
			AttachParts(clawController);
		}

		// reset fades and colors (titles reset when tweens begin)
		for(int i = 0; i < ClawOrder.NumEnemyElems_; ++i)
		{
			// A reset slide may have left panels partly faded, so every order panel returns to
			// full alpha.
			orderEnemyPanels_[i].alpha = 1.0f;
			orderOutcomePanels_[i].alpha = 1.0f;
		}
		for(int i = 0; i < ClawOrder.NumArrowElems_; ++i)
		{
			orderArrowPanels_[i].alpha = 1.0f;
		}
		
		// delayed HP and Score updates
		displayLastUpdateHP_ = armHP;
		displayCurrentHP_ = armHP;
		actualCurrentHP_ = armHP;
		displayLastUpdateHPDiff_ = 0.0f;
		// The timer sits at the full duration, which marks the tween as finished.
		displayHPTimer_ = FullyCountdownHPGainDuration_;
		
		// HUD initialization at game start
		UpdateHPImmediate(armHP);
		UpdateRemainingTime(levelDurationCached_);
		UpdateScoreImmediate(score);
		
		// The setter hides the panel for None, which ends any flash left from the previous stage.
		TimeOverWarningState_ = TimeOverWarningState.None;
		warningPanel_.gameObject.SetActive(false);
		
		// stop particle effects
		ResetEffects();
	}
	
	/// <summary>
	/// Resets the effects.
	/// </summary>
	protected void ResetEffects()
	{
		startCountParticleParent_.Active_ = false;
		failedParticleParent_.Active_ = false;
		clearedParticleParent_.Active_ = false;
	}
	
	/// <summary>
	/// Updates the remaining time display.
	/// </summary>
	public void UpdateRemainingTime(float remainingTime)
	{
		// With a level of 60 s and 15 s remaining, the gauge shows 0.25; a zero level duration
		// would give an infinite or NaN ratio.
		float ratio = remainingTime / levelDurationCached_;	
		TimeGauge_.value = ratio;
	}
	
	/// <summary>
	/// Updates the HP gauge immediately.
	/// </summary>
	public void UpdateHPImmediate(float newLife)
	{
		// HP is read on a 0 to 100 scale, so 75 HP fills the gauge to 0.75.
		float ratio = newLife / 100.0f;
		LifeGauge_.value = ratio;
	}
	
	/// <summary>
	/// Method that needs to run in the Update loop to drive a delayed HP gain tween.
	/// </summary>
	protected void UpdateHPDelayedLoop()
	{
		// Runs only while the shown value differs from the target, so a finished tween costs
		// nothing.
		if(displayCurrentHP_ != actualCurrentHP_)
		{
			bool start_lower		= displayCurrentHP_ < actualCurrentHP_;
			
			// The timer has no cap; the crossing test below ends the tween on the frame the value
			// reaches or passes the target.
			displayHPTimer_			+= Time.deltaTime;
			float delayedHPProgress = displayHPTimer_ / FullyCountdownHPGainDuration_;
			delayedHPProgress		= delayedHPProgress.EaseInOut();
			
			// For a hit from 80 to 50, the start value is 80 and the change is -30, so the eased
			// progress p gives 80 - 30p, clamped to the gauge range.
			displayCurrentHP_		= displayLastUpdateHP_ + delayedHPProgress * displayLastUpdateHPDiff_;
			displayCurrentHP_		= Mathf.Clamp(displayCurrentHP_,0.0f, 100.0f);
			
			bool end_lower			= displayCurrentHP_ < actualCurrentHP_;
			
			// If the display started on one side of the target and is now on the other, it snaps
			// to the target, so the value never passes it.
			if(start_lower && !end_lower || !start_lower && end_lower)
			{
				displayCurrentHP_	= actualCurrentHP_;
			}
			float ratio				= displayCurrentHP_ / 100.0f;	
			LifeGauge_.value		= ratio;
		}
	}
	
	/// <summary>
	/// Updates the delayed HP bar, beginning a tween towards it.
	/// </summary>
	public void UpdateHPDelayed(int currentArmHP)
	{
		// A new change starts from the value shown right now. If the bar shows 65 while falling
		// toward 50 and HP becomes 40, the new tween runs from 65 with a change of -25.
		displayLastUpdateHP_			= displayCurrentHP_;
		actualCurrentHP_				= currentArmHP;
		displayLastUpdateHPDiff_		= actualCurrentHP_ - displayLastUpdateHP_;
		displayHPTimer_					= 0.0f;
		
		// Only the current display value is written here; UpdateHPDelayedLoop moves the gauge on
		// later frames.
		LifeGauge_.value = displayCurrentHP_ / 100.0f;
	}
	
	/// <summary>
	/// Updates the current score.
	/// </summary>
	public void UpdateScoreImmediate(int newScore)
	{
		// The clear-score suffix from ReinitialiseUI is appended after the number.
		ScoreValueLabel_.text = newScore.ToString() + cachedClearScore_;
	}

	/// <summary>
	/// Updates the current score, delayed.
	/// Currently there is no delayed score display.
	/// </summary>
	public void UpdateScoreDelayed(int newScore)
	{
		UpdateScoreImmediate(newScore);
	}
	
	// on pause change
	public void EnableButtonsForPauseState(bool paused)
	{
		// Pausing disables all five claw buttons, and unpausing enables them again.
		bool enable = !paused;
		
		UpButton_.isEnabled = enable;
		DownButton_.isEnabled = enable;
		LeftButton_.isEnabled = enable;
		RightButton_.isEnabled = enable;
		GrabButton_.isEnabled = enable;
	}
	
	/// <summary>
	/// Attaches accessories to the HUD.
	/// </summary>
	protected void AttachParts(ClawController clawController)
	{
		// event triggers
		CreateEventTriggers(clawController);
	}
	
	/// <summary>
	/// Creates UI event triggers for the control buttons.
	/// </summary>
	protected void CreateEventTriggers(ClawController clawController)
	{
		// Each button must already carry a UIEventTrigger component, since this only looks one up
		// and never adds it.
		upUiEventTrigger_		= UpButton_.GetComponent<UIEventTrigger>();
		downUiEventTrigger_		= DownButton_.GetComponent<UIEventTrigger>();
		leftUiEventTrigger_		= LeftButton_.GetComponent<UIEventTrigger>();
		rightUiEventTrigger_	= RightButton_.GetComponent<UIEventTrigger>();
		grabUiEventTrigger_		= GrabButton_.GetComponent<UIEventTrigger>();
		
		// Press and drag-over start a direction, while release, deselect and drag-out stop it, so
		// sliding a finger off a button releases it. Targets are bound by method name on the
		// ClawController.
		upUiEventTrigger_.onPress.Add(new EventDelegate(clawController, "ReceiveUpPressRequest"));
		upUiEventTrigger_.onDragOver.Add(new EventDelegate(clawController, "ReceiveUpPressRequest"));
		upUiEventTrigger_.onRelease.Add(new EventDelegate(clawController, "ReceiveUpReleaseRequest"));
		upUiEventTrigger_.onDeselect.Add(new EventDelegate(clawController, "ReceiveUpReleaseRequest"));
		upUiEventTrigger_.onDragOut.Add(new EventDelegate(clawController, "ReceiveUpReleaseRequest"));
		
		downUiEventTrigger_.onPress.Add(new EventDelegate(clawController, "ReceiveDownPressRequest"));
		downUiEventTrigger_.onDragOver.Add(new EventDelegate(clawController, "ReceiveDownPressRequest"));
		downUiEventTrigger_.onRelease.Add(new EventDelegate(clawController, "ReceiveDownReleaseRequest"));
		downUiEventTrigger_.onDeselect.Add(new EventDelegate(clawController, "ReceiveDownReleaseRequest"));
		downUiEventTrigger_.onDragOut.Add(new EventDelegate(clawController, "ReceiveDownReleaseRequest"));
	
		leftUiEventTrigger_.onPress.Add(new EventDelegate(clawController, "ReceiveLeftPressRequest"));
		leftUiEventTrigger_.onDragOver.Add(new EventDelegate(clawController, "ReceiveLeftPressRequest"));
		leftUiEventTrigger_.onRelease.Add(new EventDelegate(clawController, "ReceiveLeftReleaseRequest"));
		leftUiEventTrigger_.onDeselect.Add(new EventDelegate(clawController, "ReceiveLeftReleaseRequest"));
		leftUiEventTrigger_.onDragOut.Add(new EventDelegate(clawController, "ReceiveLeftReleaseRequest"));

		rightUiEventTrigger_.onPress.Add(new EventDelegate(clawController, "ReceiveRightPressRequest"));
		rightUiEventTrigger_.onDragOver.Add(new EventDelegate(clawController, "ReceiveRightPressRequest"));
		rightUiEventTrigger_.onRelease.Add(new EventDelegate(clawController, "ReceiveRightReleaseRequest"));
		rightUiEventTrigger_.onDeselect.Add(new EventDelegate(clawController, "ReceiveRightReleaseRequest"));
		rightUiEventTrigger_.onDragOut.Add(new EventDelegate(clawController, "ReceiveRightReleaseRequest"));
		
		// Grab only reacts to a press; it has no release binding.
		grabUiEventTrigger_.onPress.Add(new EventDelegate(clawController, "ReceiveLowerRequest"));
	}
	
	/// <summary>
	/// Initiate a wait loop for the main Update() function when the countdown begins.
	/// </summary>
	public void DisplayStartCountEffect(MonoBehaviour callbackScript = null, string callbackMethod = "", float callbackDelay = 0.0f)
	{
		// Only starts the wait loop; the count effect appears DisplayStartCountEffectWaitDuration_
		// seconds later.
		InitiateDisplayStartCountEffectWaitLoop();
	}
	
	/// <summary>
	/// Begin the loop by initializing the loop booleans.
	/// </summary>
	protected void InitiateDisplayStartCountEffectWaitLoop()
	{
		displayStartCountEffectWaiting_		= true;
		displayStartCountEffectWaitTimer_	= 0.0f;
	}
	
	/// <summary>
	/// Run on Update() to wait for N seconds and then start the actual call.
	/// </summary>
	protected void UpdateDisplayStartCountEffectWaitLoop()
	{
		if(displayStartCountEffectWaiting_)
		{
			// After 1.5 s the count effect is shown and the same timer starts the input-block
			// phase.
			displayStartCountEffectWaitTimer_ += Time.deltaTime;
			if(displayStartCountEffectWaitTimer_ >= DisplayStartCountEffectWaitDuration_)
			{
				startCountParticleParent_.Active_ = true;
				displayStartCountEffectWaiting_ = false;
				InitiateDisplayStartCountBlockingInputLoop();
			}
		}
	}
	
	/// <summary>
	/// Blocking input until the start count has elapsed.
	/// </summary>
	protected void InitiateDisplayStartCountBlockingInputLoop()
	{
		displayStartCountBlockingInput_ = true;
		displayStartCountEffectWaitTimer_ = 0.0f;
	}
	
	
	/// <summary>
	/// Run on Update() to wait for N seconds and then start the EndStartCountdownCallback() method.
	/// </summary>
	protected void UpdateDisplayStartCountBlockingInputLoop()
	{
		if(displayStartCountBlockingInput_)
		{
			// Counts 3.4 s from when the effect is shown, so the countdown ends about 4.9 s after
			// DisplayStartCountEffect.
			displayStartCountEffectWaitTimer_ += Time.deltaTime;
			if(displayStartCountEffectWaitTimer_ >= DisplayStartCountBlockingInputDuration_)
			{
				// Reached once per countdown, because the flag is cleared right after the call.
				ClawGameMain.Instance_.EndStartCountdownCallback();
				displayStartCountBlockingInput_ = false;
			}
		}
	}
	
	/// <summary>
	/// Shows the failed particle effect, and calls the specified callback method when done.
	/// </summary>
	public void BeginFailedEffect(MonoBehaviour callbackScript, string callbackMethod)
	{
		// The callback is registered before the effect is activated, with no extra delay.
		failedParticleParent_.SetOnCompletionCallback(callbackScript, callbackMethod, 0.0f);
		failedParticleParent_.Active_ = true;
	}
	
	/// <summary>
	/// Shows the cleared particle effect, and calls the specified callback method when done.
	/// </summary>
	public void BeginClearedEffect(MonoBehaviour callbackScript, string callbackMethod)
	{
		clearedParticleParent_.SetOnCompletionCallback(callbackScript, callbackMethod, 0.0f);
		clearedParticleParent_.Active_ = true;
	}
	
	private void OnClickPauseButton()
	{
		// Clicks are ignored while the game is not playable.
		if(ClawGameMain.Instance_.GamePlayable_)
		{
			ClawGameManager.Instance_.TogglePause();
		}
	}
	
	protected void UpdateTimeWarningState()
	{
		// Reads the countdown from gameMain_, which ReinitialiseUI must have set first.
		float timeLeft = gameMain_.CountdownTimer_;
		TimeOverWarningState newState = TimeOverWarningState.None;
		// The last threshold the time is below wins. At 7 s the result is Slow (7 < 10 but not <
		// 5), at 3 s Rapid, at exactly 0 s still Rapid (0 < 0 is false), and only below 0
		// TimeOver.
		for(int i = 0; i < (int)TimeOverWarningState.TimeOverWarningStates; ++i)
		{
			if(timeLeft < TimeLeftForTimeOverWarningState_[i])
			{
				newState = (TimeOverWarningState)i;
			}
		}
		
		// The setter is only called on a change, so the Slow fade is not restarted every frame.
		if(newState != TimeOverWarningState_)
		{
			TimeOverWarningState_ = newState;
		}
	}
	
	/// <summary>
	/// Tween callback function to cycle warning panel on and off.
	/// </summary>
	public void ContinueTimeWarningFlash()
	{
		warningPanelFadingIn_ = !warningPanelFadingIn_;
		
		// in time over, always keep panel visible
		if(TimeOverWarningState_ != TimeOverWarningState.TimeOver
			||
			warningPanelFadingIn_)
		{
			// In TimeOver, a fade-in that finishes flips the flag to false, so no tween starts and
			// the panel stays at alpha 1. A fade-out that finishes there triggers one last
			// fade-in.
			float from = 0.0f;
			float to = 1.0f;
			
			if(!warningPanelFadingIn_)
			{
				from = 1.0f;
				to = 0.0f;
			}
			
			warningPanel_.alpha = from;
			// The duration is read for the current state, so moving from Slow to Rapid speeds up
			// the flash at the next cycle.
			warningPanelTweenAlpha_ = TweenAlpha.Begin(warningPanel_.gameObject, TimeWarningStateTweenAlphaDuration_[(int)(timeOverWarningState_)], to);
			warningPanelTweenAlpha_.eventReceiver = this.gameObject;
        	warningPanelTweenAlpha_.callWhenFinished = "ContinueTimeWarningFlash";
        	warningPanelTweenAlpha_.ignoreTimeScale = false;
		}
	}
	
	protected void SetOrder(FieldEnemyBase.EnemyType[] orders)
	{
		// orders needs at least NumEnemyElems_ entries, and the arrow arrays need at least one
		// fewer than that.
		for(int i = 0; i < orderEnemySprites_.Length; ++i)
		{
			orderSuccessSprites_[i].gameObject.SetActive(false);
			orderFailureSprites_[i].gameObject.SetActive(false);
			
			// An Undefined entry hides its icon, and shorter orders leave their trailing slots
			// Undefined.
			if(orders[i] != FieldEnemyBase.EnemyType.Undefined)
			{
				orderEnemySprites_[i].gameObject.SetActive(true);
				orderEnemySprites_[i].spriteName = FieldEnemyBase.GetUIIconNameForEnemyType(orders[i]);	
			}
			else
			{
				orderEnemySprites_[i].gameObject.SetActive(false);
			}
			
			// no up arrow for the first element
			if(i > 0)
			{
				// Arrow i-1 is shown only when element i is defined. For orders A, B, Undefined,
				// the first arrow shows and the later ones hide.
				orderArrowSprites_[i-1].gameObject.SetActive(FieldEnemyBase.EnemyType.Undefined == orders[i] ? false : true);
			}
			
			orderSuccessFailureTimers_[i] = 0.0f;
			orderSuccessFailureTimersRunning_[i] = false;
			
			orderStates_[i] = ClawOrder.ClawOrderState.Incomplete;
			
			// Scale returns to normal because a pop-in may have been cut off mid-tween.
			orderOutcomePanels_[i].transform.localScale = SuccessFailureSpriteNormalScale_;
		}
	}
		
	public void InitialiseOrderDisplay(FieldEnemyBase.EnemyType[] orders)
	{
		SetOrder(orders);

		// sort out the box size and some other properties for the size of the order
		if(orders[4] == FieldEnemyBase.EnemyType.Undefined)
		{
			orderBoxSprite_.height = OrderSmallHeight_;
			
			resetOrderYOffset_ = ResetOrderSmallYOffset_;
			
			resetSlideInOutDuration_ = ResetSlideInOutDurationSmall_;
			
			slideOutMaxAlphaUntilY_ = SlideOutMaxAlphaUntilYSmall_;
			slideOutMinAlphaFromY_ = SlideOutMinAlphaFromYSmall_;
		}
		else
		{
			orderBoxSprite_.height = OrderLargeHeight_;
			
			resetOrderYOffset_ = ResetOrderLargeYOffset_;
			
			resetSlideInOutDuration_ = ResetSlideInOutDurationLarge_;

			slideOutMaxAlphaUntilY_ = SlideOutMaxAlphaUntilYLarge_;
			slideOutMinAlphaFromY_ = SlideOutMinAlphaFromYLarge_;
		}	
		
		// Small gives -162.99998 - (-146.49998) = -16.5, and large gives -285 - (-268.5) = -16.5.
		slideOutDiff_ = slideOutMinAlphaFromY_ - slideOutMaxAlphaUntilY_;
		
		// The array is static, so every instance shares these durations, and the last call here
		// decides them.
		ResetOrderStateDuration_[(int)ResetOrderState.SlidingOut] = resetSlideInOutDuration_;
		ResetOrderStateDuration_[(int)ResetOrderState.SlidingIn] = resetSlideInOutDuration_;
		
		for(int i = 0; i < ClawOrder.NumEnemyElems_; ++i)
		{
			// Only y changes; x and z keep their base values, so the panels slide straight down.
			orderEnemyPanelResetPositions_[i].y = orderEnemyPanelBasePositions_[i].y + resetOrderYOffset_;
			orderOutcomePanelResetPositions_[i].y = orderOutcomePanelBasePositions_[i].y + resetOrderYOffset_;
		}
		for(int i = 0; i < ClawOrder.NumArrowElems_; ++i)
		{
			orderArrowPanelResetPositions_[i].y = orderArrowPanelBasePositions_[i].y + resetOrderYOffset_;
		}
	}
	
	public void BeginOrderSuccessFailure(int orderElem, ClawOrder.ClawOrderState outcomeState)
	{
		// orderElem must be a valid index below NumEnemyElems_.
		orderStates_[orderElem] = outcomeState;
		
		orderSuccessFailureTimersRunning_[orderElem] = true;
		orderSuccessFailureTimers_[orderElem] = 0.0f;
		orderSuccessSprites_[orderElem].gameObject.SetActive(ClawOrder.ClawOrderState.Success == outcomeState);
		orderFailureSprites_[orderElem].gameObject.SetActive(ClawOrder.ClawOrderState.Failure == outcomeState);		
		// The outcome panel starts invisible; UpdateOrderSuccessFailureTweens fades it in and
		// shrinks it from three times its size during the next 0.25 s.
		orderOutcomePanels_[orderElem].alpha = 0.0f;
	}
	
	protected void UpdateOrderSuccessFailureTweens()
	{
		for(int i = 0; i < ClawOrder.NumEnemyElems_; ++i)
		{
			if(orderSuccessFailureTimersRunning_[i])
			{
				UISprite activeSprite = null;
				switch(orderStates_[i])
				{
					case ClawOrder.ClawOrderState.Success:
						activeSprite = orderSuccessSprites_[i];
						break;
					case ClawOrder.ClawOrderState.Failure:
						activeSprite = orderFailureSprites_[i];
						break;
					default:
						break;
				}
								
				// Overshoot is clamped, so the last frame lands exactly on alpha 1 and normal
				// scale, and the timer then stops.
				orderSuccessFailureTimers_[i] += Time.deltaTime;
				if(orderSuccessFailureTimers_[i] > SuccessFailureSpriteBringInDuration_)
				{
					orderSuccessFailureTimers_[i] = SuccessFailureSpriteBringInDuration_;
					orderSuccessFailureTimersRunning_[i] = false;
				}
				// At 0.1 s, t = 0.4, alpha is 0.4 and scale is 3 + (1 - 3) × 0.4 = 2.2.
				float t = orderSuccessFailureTimers_[i] / SuccessFailureSpriteBringInDuration_;
				
				// fade in
				orderOutcomePanels_[i].alpha = Mathf.Lerp(0.0f, 1.0f, t);
				
				// scale
				orderOutcomePanels_[i].transform.localScale = Vector3.Lerp(SuccessFailureSpriteStartScale_, SuccessFailureSpriteNormalScale_, t);
			}
		}
	}
	
	public void BeginResetOrder(FieldEnemyBase.EnemyType[] resetOrders)
	{
		// The array reference is kept and read later, when the machine enters Resetting.
		resetOrders_ = resetOrders;
		
		// Calling this again mid-reset restarts from SlidingOut, with panels moving from their
		// base positions.
		resetOrderState_ = ResetOrderState.SlidingOut;
		resetOrderTimer_ = 0.0f;
	}
	
	protected void UpdateResetOrder()
	{
		// None means idle; None's entry in the duration array is never used.
		if(ResetOrderState.None == resetOrderState_)
		{
			return;
		}
		
		bool stateOver = false;
		float resetOrderProgress = 0.0f;
		resetOrderTimer_ += Time.deltaTime;
		// Clamping makes the final progress exactly 1, so panels end at their targets. Time left
		// over on that frame is dropped when the timer resets.
		if(resetOrderTimer_ >= ResetOrderStateDuration_[(int)resetOrderState_])
		{
			resetOrderTimer_ = ResetOrderStateDuration_[(int)resetOrderState_];
			stateOver = true;
		}
		// A zero duration here would divide by zero, so every state that reaches this line needs a
		// positive entry.
		resetOrderProgress = resetOrderTimer_ / ResetOrderStateDuration_[(int)resetOrderState_];
		
		switch(resetOrderState_)
		{
			case ResetOrderState.SlidingOut:
				// The linear progress is eased with the SmoothStep extension before it moves the
				// panels.
				resetOrderProgress = resetOrderProgress.SmoothStep();
				
				for(int i = 0; i < ClawOrder.NumEnemyElems_; ++i)
				{
					orderEnemyPanels_[i].transform.localPosition = Vector3.Lerp(orderEnemyPanelBasePositions_[i], orderEnemyPanelResetPositions_[i], resetOrderProgress);

					orderOutcomePanels_[i].transform.localPosition = Vector3.Lerp(orderOutcomePanelBasePositions_[i], orderOutcomePanelResetPositions_[i], resetOrderProgress);
					
					// Fade depends on the panel's own local y. With the small band, y = -146.5
					// gives alpha 1, y = -155 gives fraction ≈ 0.52 and alpha ≈ 0.48, and y at or
					// below -163 gives alpha 0.
					float fadeOutFraction = (orderEnemyPanels_[i].transform.localPosition.y - slideOutMaxAlphaUntilY_) / slideOutDiff_;
					fadeOutFraction = Mathf.Clamp(fadeOutFraction, 0.0f, 1.0f);	
					orderEnemyPanels_[i].alpha = 1.0f - fadeOutFraction;
					
					fadeOutFraction = (orderOutcomePanels_[i].transform.localPosition.y - slideOutMaxAlphaUntilY_) / slideOutDiff_;
					fadeOutFraction = Mathf.Clamp(fadeOutFraction, 0.0f, 1.0f);	
					orderOutcomePanels_[i].alpha = 1.0f - fadeOutFraction;
				}
				for(int i = 0; i < ClawOrder.NumArrowElems_; ++i)
				{
					orderArrowPanels_[i].transform.localPosition = Vector3.Lerp(orderArrowPanelBasePositions_[i], orderArrowPanelResetPositions_[i], resetOrderProgress);
					
					float fadeOutFraction = (orderArrowPanels_[i].transform.localPosition.y - slideOutMaxAlphaUntilY_) / slideOutDiff_;
					fadeOutFraction = Mathf.Clamp(fadeOutFraction, 0.0f, 1.0f);	
					orderArrowPanels_[i].alpha = 1.0f - fadeOutFraction;
				}
				break;
			
			// Mirrors SlidingOut, moving from the reset positions back to the base positions, so
			// alpha rises again as the panels cross the band.
			case ResetOrderState.SlidingIn:
				resetOrderProgress = resetOrderProgress.SmoothStep();
				
				for(int i = 0; i < ClawOrder.NumEnemyElems_; ++i)
				{
					orderEnemyPanels_[i].transform.localPosition = Vector3.Lerp(orderEnemyPanelResetPositions_[i], orderEnemyPanelBasePositions_[i], resetOrderProgress);

					orderOutcomePanels_[i].transform.localPosition = Vector3.Lerp(orderOutcomePanelResetPositions_[i], orderOutcomePanelBasePositions_[i], resetOrderProgress);

					float fadeOutFraction = (orderEnemyPanels_[i].transform.localPosition.y - slideOutMaxAlphaUntilY_) / slideOutDiff_;
					fadeOutFraction = Mathf.Clamp(fadeOutFraction, 0.0f, 1.0f);	
					orderEnemyPanels_[i].alpha = 1.0f - fadeOutFraction;
					
					fadeOutFraction = (orderOutcomePanels_[i].transform.localPosition.y - slideOutMaxAlphaUntilY_) / slideOutDiff_;
					fadeOutFraction = Mathf.Clamp(fadeOutFraction, 0.0f, 1.0f);	
					orderOutcomePanels_[i].alpha = 1.0f - fadeOutFraction;
				}
				for(int i = 0; i < ClawOrder.NumArrowElems_; ++i)
				{
					orderArrowPanels_[i].transform.localPosition = Vector3.Lerp(orderArrowPanelResetPositions_[i], orderArrowPanelBasePositions_[i], resetOrderProgress);
					
					float fadeOutFraction = (orderArrowPanels_[i].transform.localPosition.y - slideOutMaxAlphaUntilY_) / slideOutDiff_;
					fadeOutFraction = Mathf.Clamp(fadeOutFraction, 0.0f, 1.0f);	
					orderArrowPanels_[i].alpha = 1.0f - fadeOutFraction;
				}
				break;
				
			default:
				break;
		}
		
		if(stateOver)
		{
			resetOrderTimer_ = 0.0f;
			// States advance in enum order. Resetting has no case in the switch above, so the
			// panels wait hidden at their reset positions for its 0.1 s.
			resetOrderState_ = (ResetOrderState)((int)resetOrderState_ + 1);
			switch(resetOrderState_)
			{
				case ResetOrderState.Resetting:
					// The new order is applied while the panels are slid out and transparent, so
					// the swap happens out of sight.
					SetOrder(resetOrders_);
					break;
				case ResetOrderState.ResetOrderStates:
					// Stepping past SlidingIn ends the reset and returns the machine to None.
					resetOrderState_ = ResetOrderState.None;
					break;
				default:
					break;
			}
		}
	}
}
