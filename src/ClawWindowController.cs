/*
 * Drives one pop-up window that switches among seventeen pages: stage select, billing, repair
 * prompts, game over, tutorial, social sharing and others. Opening a page sets the window state,
 * which shows the matching child object and runs that page's Refresh method to fill its labels. It
 * then tweens the window in and blocks input until the tween ends. Moving to another page first
 * tweens the window out, then runs a stored close callback by method name, and that callback
 * reopens the window on the next page. Billing, game over, failed and must-buy pages record a
 * billing pattern on the game manager, so backing out of billing later returns to the page that
 * led there.
 */
using UnityEngine;

public class ClawWindowController : MonoBehaviour {
	/// <summary>
	/// Page identifiers, in the same order as WindowPageNames_ and WindowPageShowBaseWindow_.
	/// WindowStates is the page count (17) used to size and loop the page arrays; Undefined is the
	/// state before any page has been opened.
	/// </summary>
	public enum WindowState {
		Billing = 0,
		StageSelect,
		Pause,
		Repair,
		GameOver,
		HowToPlay,
		Failed,
		Credits,
		RepairTutorial,
		BuyPrompt,
		MustBuy,
		LoginBonus,
		SNSCheck,
		ConnectionError,
		StageClear,
		FirstBossTutorial,
		RepairPresent,
		WindowStates,
		Undefined
	}
	
	/// <summary>
	/// Which network the share page posts to. SNSCheckModes is a count, and Undefined is the
	/// default until a caller sets SNSCheckMode_.
	/// </summary>
	public enum SNSCheckMode {
		Twitter = 0,
		Facebook,
		SNSCheckModes,
		Undefined
	}
	
	/// <summary>
	/// Child object names under "Top", indexed by (int)WindowState. Setup finds each page by these
	/// names, so their order must match the enum.
	/// </summary>
	protected static readonly string[] WindowPageNames_ = {
		"1 Billing",
		"2 Stage Select",
		"3 Pause",
		"4 Repair",
		"5 Game over",
		"6 How To Play",
		"7 Failed",
		"8 Credit",
		"9 recovery",
		"10 Buy",
		"11 Buy",
		"12 Login",
		"13 twitter Window",
		"14 error",
		"15 Stage Clear",
		"16 Obstructive attack",
		"17 Repair Present"
	};
	
	/// <summary>
	/// Per-page flag, indexed by (int)WindowState, that RefreshWindowState uses to show or hide the
	/// shared frame behind the page. Only the share page hides it.
	/// </summary>
	protected static readonly bool[] WindowPageShowBaseWindow_ = {
		true,   // Billing
		true,   // StageSelect
		true,   // Pause
		true,   // Repair
		true,   // GameOver
		true,   // HowToPlay
		true,   // Failed
		true,   // Credits
		true,   // RepairTutorial
		true,   // BuyPrompt
		true,   // MustBuy
		true,   // LoginBonus
		false,  // SNSCheck
		true,   // ConnectionError
		true,   // StageClear
		true,   // FirstBossTutorial
		true    // RepairPresent
	};
	
	protected static readonly Color EmptyStarColor_ = Utility.ColorFromRGB255(116,116,116);
	protected static readonly Color FilledStarColor_ = Color.white;
	
	/// <summary>
	/// Each countdown digit starts at five times its normal size and shrinks to 1. A const declared
	/// further down is still usable here.
	/// </summary>
	protected static readonly Vector3 GameOverCountdownSpriteStartScale_ = new Vector3(GameOverCountdownSpriteStartSize_, GameOverCountdownSpriteStartSize_, 1);
	protected static readonly Vector3 GameOverCountdownSpriteNormalScale_ = new Vector3(1, 1, 1);
	
	/// <summary>
	/// Used for both the bring-in and the bring-out tweens, covering window alpha, dimmer alpha and
	/// scale.
	/// </summary>
	protected const float BringInDuration_ = 0.25f;
	protected const float BackgroundDimmerPanelMaxAlpha_ = 0.5f;
	
	protected const int TutorialSubpageCount_ = 4;
	protected const float AdvanceTutorialDuration_ = 0.25f;
	/// <summary>
	/// Half of the 0.25 s page change each, so 0.125 s to fade the old tutorial page out and 0.125
	/// s to fade the new one in.
	/// </summary>
	protected const float AdvanceTutorialIndividualPageChangeDuration_ = AdvanceTutorialDuration_ / 2.0f;
	
	/// <summary>
	/// Eleven digit sprites, 0 through 10. Each number stays on screen for 1 s, so a full countdown
	/// runs 10 s before it rests on 0.
	/// </summary>
	protected const int GameOverCountdownCount_ = 11;
	protected const float GameOverCountdownNumberDuration_ = 1.0f;
	/// <summary>
	/// As fractions of one number's 1 s: the digit reaches normal scale after 0.25 s and fades out
	/// over its last 0.25 s.
	/// </summary>
	protected const float GameOverCountdownNumberBringInProportion_ = 0.25f;
	protected const float GameOverCountdownNumberFadeOutProportion_ = 0.25f;
	protected const float GameOverCountdownSpriteStartSize_ = 5.0f;
	
	/// <summary>
	/// Local X positions for the skull icon and count label when the arrow and the after-count are
	/// hidden. The non-zero layout positions are read from the scene in Setup instead.
	/// </summary>
	protected const float RepairKitsZeroSkullX_ = -24.0f;
	protected const float RepairKitsZeroLabelX_ = 6.0f;
	
	/// <summary>
	/// The one live controller, assigned in Awake. Every page callback that crosses windows goes
	/// through it.
	/// </summary>
	public static ClawWindowController Instance_ {
		get {
			return instance_;
		}
	}
	
	/// <summary>
	/// Setting this animates the change through ChangeWindowState with the bring-in tween. It does
	/// not activate the GameObject; OpenWindow does that first.
	/// </summary>
	public WindowState CurrentWindowState_ {
		get {
			return currentWindowState_;
		}
		set {
			ChangeWindowState(value, false);
		}
	}
	
	/// <summary>
	/// Write-only variant that swaps the page and refreshes it without the bring-in tween, so input
	/// is not blocked.
	/// </summary>
	public WindowState CurrentWindowStateInstant_ {
		set {
			ChangeWindowState(value, true);
		}
	}
	
	/// <summary>
	/// Keeps the flag and the full-screen input blocker object in step. Every button handler checks
	/// this flag, so presses during a tween are dropped.
	/// </summary>
	protected bool IgnoreInput_ {
		get {
			return ignoreInput_;
		}
		set {
			ignoreInput_ = value;
			inputBlocker_.SetActive(ignoreInput_);
		}
	}
	
	/// <summary>
	/// Stage whose data the Stage Select and Failed pages index into. It must be set before those
	/// pages open, because the Undefined default cast to int is not a valid table index.
	/// </summary>
	public ClawStage.StageType ReferencingStageType_ {
		set {
			referencingStageType_ = value;
		}
	}
	
	/// <summary>
	/// Score that the Failed page shows next to the target score.
	/// </summary>
	public int CachedScoreAchieved_ {
		set {
			cachedScoreAchieved_ = value;
		}
	}
	
	public LoadScreenshotToTexture LoadScreenshot_ {
		get {
			return loadScreenshot_;
		}
	}
	
	public SNSCheckMode SNSCheckMode_ {
		set {
			snsCheckMode_ = value;
		}
	}
	
	/// <summary>
	/// Reads the current comment text straight from the input label, so user edits on the share
	/// page are included.
	/// </summary>
	public string SNSInputText_ {
		get {
			return snsCommentLabel_.text;
		}
	}
	
	// Use this for initialization
	void Awake () {
		// The first instance claims the static slot; a later one destroys its own GameObject.
		if (null != Instance_) {
			Destroy(gameObject);
		} else {
			instance_ = this;
		}
		Setup();
	}
	
	// Update is called once per frame
	void Update() {
		// Only the game-over countdown needs per-frame work; it returns at once when no countdown
		// is running.
		UpdateGameOverCountdown();
	}
	
	/// <summary>
	/// Caches every widget by hierarchy path; each path must match the scene layout, or Find
	/// returns null and the GetComponent call after it throws. It ends by deactivating the window,
	/// so nothing shows until OpenWindow.
	/// </summary>
	public void Setup() {
		uiPanel_ = GetComponent<UIPanel>();
		backgroundDimmerPanel_ = transform.Find("BackgroundDimmerPanel").GetComponent<UIPanel>();
		
		scaleTransform_ = transform.Find("Top");
		baseWindow_ = transform.Find("Top/BaseWindow").gameObject;
		inputBlocker_ = transform.Find("Top/InputBlocker").gameObject;
		IgnoreInput_ = false;
		
		// Looks up pages by WindowPageNames_ in enum order, so windowPages_[i] belongs to
		// WindowState i.
		for (int i = 0; i < (int)WindowState.WindowStates; ++i) {
			windowPages_[i] = transform.Find("Top/" + WindowPageNames_[i]).gameObject;
		}
		
		// Five fixed purchase slots; the "n_Label" and "Button(BUYn)" names pair with IAP index n.
		for (int i = 0; i < 5; ++i) {
			iapLabels_[i] = transform.Find("Top/1 Billing/" + i.ToString() + "_Label").GetComponent<UILabel>();
			iapButtons_[i] = transform.Find("Top/1 Billing/Button(BUY" + i.ToString() + ")").GetComponent<UIButton>();
		}
		
		repairCountLabel_ = transform.Find("Top/4 Repair/LabelCount").GetComponent<UILabel>();
		repairCountLabelAfter_ = transform.Find("Top/4 Repair/LabelCount(After)").GetComponent<UILabel>();
		repairSkullIcon_ = transform.Find("Top/4 Repair/Sprite").gameObject;
		repairArrowIcon_ = transform.Find("Top/4 Repair/Sprite(Arrow)").gameObject;
		// Records the laid-out X positions for the kits-above-zero layout, so RefreshRepair can
		// move the icons back after showing the zero layout.
		repairRepairKitsAboveZeroSkullX_ = repairSkullIcon_.transform.localPosition.x;
		repairRepairKitsAboveZeroLabelX_ = repairCountLabel_.transform.localPosition.x;
		repairHPGauge_ = transform.Find("Top/4 Repair/ life").GetComponent<UISlider>();
		
		gameOverCountLabel_ = transform.Find("Top/5 Game over/LabelCount").GetComponent<UILabel>();
		gameOverCountLabelAfter_ = transform.Find("Top/5 Game over/LabelCount(After)").GetComponent<UILabel>();
		gameOverSkullIcon_ = transform.Find("Top/5 Game over/Sprite").gameObject;
		gameOverArrowIcon_ = transform.Find("Top/5 Game over/Sprite(Arrow)").gameObject;
		gameOverRepairKitsAboveZeroSkullX_ = gameOverSkullIcon_.transform.localPosition.x;
		gameOverRepairKitsAboveZeroLabelX_ = gameOverCountLabel_.transform.localPosition.x;
		// Panel i holds the sprite for digit i, so index equals the number shown.
		for (int i = 0; i < GameOverCountdownCount_; ++i) {
			gameOverCountdownPanels_[i] = transform.Find("Top/5 Game over/Countdown/Panel" + i.ToString()).GetComponent<UIPanel>();
			gameOverCountdownSprites_[i] = gameOverCountdownPanels_[i].transform.Find(i.ToString()).GetComponent<UISprite>();
		}
		gameOverHPGauge_ = transform.Find("Top/5 Game over/ life").GetComponent<UISlider>();
		
		stageName_ = transform.Find("Top/2 Stage Select/Stage Select").GetComponent<UILabel>();
		timeLimitLabel_ = transform.Find("Top/2 Stage Select/1_TimeLimitLabel").GetComponent<UILabel>();
		bestScoreLabel_ = transform.Find("Top/2 Stage Select/2_TargetScoreLabel").GetComponent<UILabel>();
		for (int i = 0; i < ClawRank.RankCount_; ++i) {
			bestRankStarSprites_[i] = transform.Find("Top/2 Stage Select/Star/Sprite" + i.ToString()).GetComponent<UISprite>();
		}
		
		for (int i = 0; i < TutorialSubpageCount_; ++i) {
			tutorialSubpages_[i] = transform.Find("Top/6 How To Play/Page" + i.ToString()).GetComponent<UIPanel>();
		}
		
		stageFailedDescription_ = transform.Find("Top/7 Failed/1 P1/Label(Description)").GetComponent<UILabel>();
		
		repairTutorialHPGauge_ = transform.Find("Top/9 recovery/ life").GetComponent<UISlider>();
		
		mustBuyCountLabel_ = transform.Find("Top/11 Buy/LabelCount").GetComponent<UILabel>();
		mustBuyCountLabelAfter_ = transform.Find("Top/11 Buy/LabelCount(After)").GetComponent<UILabel>();
		mustBuyDetailLabel_ = transform.Find("Top/11 Buy/LabelDetail").GetComponent<UILabel>();
		mustBuySkullIcon_ = transform.Find("Top/11 Buy/Sprite").gameObject;
		mustBuyArrowIcon_ = transform.Find("Top/11 Buy/Sprite(Arrow)").gameObject;
		mustBuyRepairKitsAboveZeroSkullX_ = mustBuySkullIcon_.transform.localPosition.x;
		mustBuyRepairKitsAboveZeroLabelX_ = mustBuyCountLabel_.transform.localPosition.x;
		mustBuyHPGauge_ = transform.Find("Top/11 Buy/ life").GetComponent<UISlider>();
		
		loginBonusDetailLabel_ = transform.Find("Top/12 Login/LabelDetail").GetComponent<UILabel>();
		
		snsTitleLabel_ = transform.Find("Top/13 twitter Window/Label(Title)").GetComponent<UILabel>();
		snsCommentLabel_ = transform.Find("Top/13 twitter Window/Input/Label(Comment)").GetComponent<UILabel>();
		snsLimitLabel_ = transform.Find("Top/13 twitter Window/Label(Limit)").GetComponent<UILabel>();
		snsPostButton_ = transform.Find("Top/13 twitter Window/Button(YES)").GetComponent<UIButton>();
		loadScreenshot_ = transform.Find("Top/13 twitter Window/Texture").GetComponent<LoadScreenshotToTexture>();
		
		stageClearLabel_ = transform.Find("Top/15 Stage Clear/Label").GetComponent<UILabel>();
		
		repairPresentRepairKitCountLabel_ = transform.Find("Top/17 Repair Present/LabelCount").GetComponent<UILabel>();
		repairPresentRepairKitCountLabelAfter_ = transform.Find("Top/17 Repair Present/LabelCount(After)").GetComponent<UILabel>();
		repairPresentDetailLabel_ = transform.Find("Top/17 Repair Present/LabelDetail").GetComponent<UILabel>();
		
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// The entry point for showing a page: it reactivates the hidden window, then changes state
	/// with animation.
	/// </summary>
	public void OpenWindow(WindowState windowState) {
		gameObject.SetActive(true);
		CurrentWindowState_ = windowState;
	}
	
	/// <summary>
	/// Stores a script and method name pair; FireConfirmCallbackScript calls it by name and clears
	/// it after one use.
	/// </summary>
	public void SetConfirmCallbackScript(MonoBehaviour script, string method) {
		confirmCallbackScript_ = script;
		confirmCallbackMethod_ = method;
	}
	
	public void ClearConfirmCallbackScript() {
		SetConfirmCallbackScript(null, string.Empty);
	}
	
	public void SetCancelCallbackScript(MonoBehaviour script, string method) {
		cancelCallbackScript_ = script;
		cancelCallbackMethod_ = method;
	}
	
	public void ClearCancelCallbackScript() {
		SetCancelCallbackScript(null, string.Empty);
	}
	
	/// <summary>
	/// Sets state and page, refreshes it, and optionally tweens in. lastWindowState_ keeps the
	/// previous page, which LaunchGameOver reads.
	/// </summary>
	protected void ChangeWindowState(WindowState newWindowState, bool instant) {
		// because the billing page involves checking the network
		// we need to process it separately
		if (WindowState.Billing == newWindowState) {
			// A null price list is taken as no network, and the Connection Error page is shown in
			// place of Billing.
			string[] prices = PluginsController.Instance_.GetIAPPrices();
			if (null == prices) {
				// we can't connect to the network!
				newWindowState = WindowState.ConnectionError;
			}
		}
		
		lastWindowState_ = currentWindowState_;
		currentWindowState_ = newWindowState;
		
		// Refresh runs on every open, animated or instant, so side effects in Refresh methods
		// (billing pattern, login bonus grant) repeat each time a page opens.
		SetActiveWindowPage(currentWindowState_);
		
		if (false == instant) {
			StartBringInWindow();
		}
	}
	
	protected void SetActiveWindowPage(WindowState windowPage) {
		int windowPageIndex = ((int)windowPage);
		// Activates exactly one page and deactivates the other sixteen.
		for (int i = 0; i < (int)WindowState.WindowStates; ++i) {
			windowPages_[i].SetActive(i == windowPageIndex);
		}
		RefreshWindowState();
	}
	
	protected void RefreshWindowState() {
		// Shows or hides the shared frame first, then fills page content. Connection Error, First
		// Boss Tutorial and any other state without a case show their authored content unchanged.
		baseWindow_.SetActive(WindowPageShowBaseWindow_[(int)currentWindowState_]);
		switch (currentWindowState_) {
		case WindowState.Billing:
			RefreshBilling();
			break;
		case WindowState.StageSelect:
			RefreshStageSelect();
			break;
		case WindowState.Pause:
			RefreshPause();
			break;
		case WindowState.Repair:
			RefreshRepair();
			break;
		case WindowState.GameOver:
			RefreshGameOver();
			break;
		case WindowState.HowToPlay:
			RefreshTutorial();
			break;
		case WindowState.Failed:
			RefreshFailed();
			break;
		case WindowState.Credits:
			RefreshCredits();
			break;
		case WindowState.RepairTutorial:
			RefreshRepairTutorial();
			break;
		case WindowState.BuyPrompt:
			RefreshBuyPrompt();
			break;
		case WindowState.MustBuy:
			RefreshMustBuy();
			break;
		case WindowState.LoginBonus:
			RefreshLoginBonus();
			break;
		case WindowState.SNSCheck:
			RefreshSNSCheck();
			break;
		case WindowState.StageClear:
			RefreshStageClear();
			break;
		case WindowState.RepairPresent:
			RefreshRepairPresent();
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Starts from transparent and minimal scale, then tweens to full alpha, dimmer alpha 0.5 and
	/// normal scale over 0.25 s. Input stays blocked until the scale tween calls
	/// OnFinishedBringInWindow.
	/// </summary>
	protected void StartBringInWindow() {
		IgnoreInput_ = true;
		uiPanel_.alpha = 0.0f;
		scaleTransform_.localScale = Defines.TweenMinimalScale_;
		backgroundDimmerPanel_.alpha = 0.0f;
		// The scale tween is the only one given a finish callback; the alpha tweens share its
		// duration, so they end together.
		tweenAlpha_ = TweenAlpha.Begin(uiPanel_.gameObject, BringInDuration_, 1.0f);
		backgroundDimmerTweenAlpha_ = TweenAlpha.Begin(backgroundDimmerPanel_.gameObject, BringInDuration_, BackgroundDimmerPanelMaxAlpha_);
		tweenScale_ = TweenScale.Begin(scaleTransform_.gameObject, BringInDuration_, Defines.TweenNormalScale_);
		tweenScale_.method = UITweener.Method.EaseIn;
		tweenScale_.eventReceiver = gameObject;
		tweenScale_.callWhenFinished = "OnFinishedBringInWindow";
	}
	
	/// <summary>
	/// Mirror of the bring-in: it fades and shrinks out, and when done OnFinishedBringOutWindow
	/// hides the window and runs any queued close callback.
	/// </summary>
	protected void StartBringOutWindow() {
		IgnoreInput_ = true;
		uiPanel_.alpha = 1.0f;
		scaleTransform_.localScale = Defines.TweenNormalScale_;
		backgroundDimmerPanel_.alpha = BackgroundDimmerPanelMaxAlpha_;
		tweenAlpha_ = TweenAlpha.Begin(uiPanel_.gameObject, BringInDuration_, 0.0f);
		backgroundDimmerTweenAlpha_ = TweenAlpha.Begin(backgroundDimmerPanel_.gameObject, BringInDuration_, 0.0f);
		tweenScale_ = TweenScale.Begin(scaleTransform_.gameObject, BringInDuration_, Defines.TweenMinimalScale_);
		tweenScale_.method = UITweener.Method.EaseOut;
		tweenScale_.eventReceiver = gameObject;
		tweenScale_.callWhenFinished = "OnFinishedBringOutWindow";
	}
	
	protected void OnFinishedBringInWindow() {
		IgnoreInput_ = false;
	}
	
	protected void OnFinishedBringOutWindow() {
		IgnoreInput_ = false;
		
		FireOnCloseOwnCallback();
	}
	
	/// <summary>
	/// Fires only when both a script and a method name are set, then clears them so a second fire
	/// does nothing.
	/// </summary>
	protected void FireConfirmCallbackScript() {
		if (null != confirmCallbackScript_ && string.Empty != confirmCallbackMethod_) {
			confirmCallbackScript_.Invoke(confirmCallbackMethod_, 0.0f);
			ClearConfirmCallbackScript();
		}
	}
	
	protected void FireCancelCallbackScript() {
		if (null != cancelCallbackScript_ && string.Empty != cancelCallbackMethod_) {
			cancelCallbackScript_.Invoke(cancelCallbackMethod_, 0.0f);
			ClearCancelCallbackScript();
		}
	}
	
	/// <summary>
	/// Queues a method of this class, by name, to run after the next bring-out finishes. Renaming a
	/// Launch or callback method breaks this string link without a compile error.
	/// </summary>
	protected void SetOnCloseOwnCallback(string callback) {
		onCloseOwnCallback_ = callback;
	}
	
	/// <summary>
	/// Hides the window first, then invokes the queued method. That method usually calls
	/// OpenWindow, which reactivates the window on the next page. The name is cleared so it runs
	/// only once.
	/// </summary>
	protected void FireOnCloseOwnCallback() {
		gameObject.SetActive(false);
		if (string.Empty != onCloseOwnCallback_) {
			Invoke(onCloseOwnCallback_, 0.0f);
			onCloseOwnCallback_ = string.Empty;
		}
	}
	
	/// <summary>
	/// Reads clear flag and best score from the save data for the referenced stage and turns them
	/// into a star count against the stage's target score.
	/// </summary>
	protected void RefreshStageSelect() {
		int stageType = ((int)referencingStageType_);
		bool stageCleared = (bool)ClawSaveManager.GetSaveableType(ClawSaveManager.SaveableType.ClearedStage, stageType);
		int bestScore = (int)ClawSaveManager.GetSaveableType(ClawSaveManager.SaveableType.BestScore, stageType);
		int targetScore = ClawStage.StageTypeData_[stageType].targetScore_;
		int rankAchieved = ClawRank.DetermineRankFromAchievedScoreAndTargetScore(bestScore, targetScore, stageCleared);
		
		stageName_.text = ClawStage.GetStageDisplayName(referencingStageType_, ClawStage.StageDisplayNameType.Window);
		timeLimitLabel_.text = Localization.Get("StageInfo01") + ": " + ClawStage.StageTypeData_[stageType].timeLimit_.ToString() + Localization.Get("StageInfo07");
		bestScoreLabel_.text = Localization.Get("StageInfo02") + ": " + bestScore.ToString();
		// Stars below the rank are filled: with a rank of 3 and five stars, sprites 0 to 2 are
		// white and 3 to 4 grey.
		for (int i = 0; i < ClawRank.RankCount_; ++i) {
			if (rankAchieved > i) {
				bestRankStarSprites_[i].color = FilledStarColor_;
			} else {
				bestRankStarSprites_[i].color = EmptyStarColor_;
			}
		}
	}
	
	/// <summary>
	/// Public so a purchase can refresh it. Each slot's button is enabled only when its kit amount
	/// can still be added, and the price falls back to a localized disconnect string when the
	/// plugin returns null.
	/// </summary>
	public void RefreshBilling() {
		string[] prices = PluginsController.Instance_.GetIAPPrices();
		for (int i = 0; i < 5; ++i) {
			int repairKitsGained = ClawShopPurchase.IAPTypeData_[i].repairKitsGained_;
			bool repairKitCountCanBeAdded = ClawGameManager.Instance_.CanAddRepairKits(repairKitsGained);
			iapButtons_[i].isEnabled = repairKitCountCanBeAdded;
			string price = Localization.Get("WebDisconnect");
			if (null != prices) {
				price = prices[i];
			}
			iapLabels_[i].text = "×" + ClawShopPurchase.IAPTypeData_[i].repairKitsGained_.ToString() + ": " + price;
		}
	}
	
	protected void RefreshPause() {
		
	}
	
	/// <summary>
	/// Shows kits owned, and kits left after paying for the current damage. The arrow and
	/// after-count appear only when a full repair is affordable; otherwise the zero layout is used.
	/// </summary>
	protected void RefreshRepair() {
		int usableRepairKits = ClawGameManager.Instance_.RepairKitCount_;
		int repairKitCost = ClawGameManager.Instance_.UsePossibleRepairKitsCount();
		int repairKitsRemaining = usableRepairKits - repairKitCost;
		
		repairCountLabel_.text = "×" + usableRepairKits.ToString();
		repairCountLabelAfter_.text = repairKitsRemaining.ToString();
		if (false == ClawGameManager.Instance_.CanAffordToFullyRestoreHPWithExistingKits()) {
			Utility.SetLocalTransPosX(repairSkullIcon_.transform, RepairKitsZeroSkullX_);
			Utility.SetLocalTransPosX(repairCountLabel_.transform, RepairKitsZeroLabelX_);
			repairArrowIcon_.SetActive(false);
			repairCountLabelAfter_.gameObject.SetActive(false);
		} else {
			Utility.SetLocalTransPosX(repairSkullIcon_.transform, repairRepairKitsAboveZeroSkullX_);
			Utility.SetLocalTransPosX(repairCountLabel_.transform, repairRepairKitsAboveZeroLabelX_);
			repairArrowIcon_.SetActive(true);
			repairCountLabelAfter_.gameObject.SetActive(true);
		}
		// Maps arm HP to the slider on a 0 to 100 scale, e.g. HP 40 gives 0.4.
		repairHPGauge_.value = ((float)ClawGameManager.Instance_.ArmHP_) / 100.0f;
	}
	
	/// <summary>
	/// Pulls the latest HP from the running game and marks the billing pattern as ClawDestroyed, so
	/// backing out of billing returns here. The layout switch here depends on having zero kits, not
	/// on affordability as in RefreshRepair.
	/// </summary>
	protected void RefreshGameOver() {
		ClawGameManager.Instance_.UpdateArmHPFromGameMain();
		
		ClawGameManager.Instance_.BillingPattern_ = ClawGameManager.BillingPattern.ClawDestroyed;
		
		int usableRepairKits = ClawGameManager.Instance_.RepairKitCount_;
		int repairKitCost = ClawGameManager.Instance_.UsePossibleRepairKitsCount();
		int repairKitsRemaining = usableRepairKits - repairKitCost;
		
		gameOverCountLabel_.text = "×" + usableRepairKits.ToString();
		gameOverCountLabelAfter_.text = repairKitsRemaining.ToString();
		if (0 == usableRepairKits) {
			Utility.SetLocalTransPosX(gameOverSkullIcon_.transform, RepairKitsZeroSkullX_);
			Utility.SetLocalTransPosX(gameOverCountLabel_.transform, RepairKitsZeroLabelX_);
			gameOverArrowIcon_.SetActive(false);
			gameOverCountLabelAfter_.gameObject.SetActive(false);
		} else {
			Utility.SetLocalTransPosX(gameOverSkullIcon_.transform, gameOverRepairKitsAboveZeroSkullX_);
			Utility.SetLocalTransPosX(gameOverCountLabel_.transform, gameOverRepairKitsAboveZeroLabelX_);
			gameOverArrowIcon_.SetActive(true);
			gameOverCountLabelAfter_.gameObject.SetActive(true);
		}
		
		// The arm is destroyed, so the gauge is shown empty.
		gameOverHPGauge_.value = 0.0f;
	}
	
	/// <summary>
	/// Hides all digits and starts at counter 11, so the first Update shows digit 10. A later call
	/// restarts the countdown from 10.
	/// </summary>
	public void BeginGameOverCountdown() {
		for (int i = 0; i < GameOverCountdownCount_; ++i) {
			gameOverCountdownSprites_[i].gameObject.SetActive(false);
		}
		gameOverCountdownTimer_ = 0.0f;
		gameOverLoopCounter_ = GameOverCountdownCount_;
	}
	
	/// <summary>
	/// gameOverLoopCounter_ is the shown number plus one, and 0 before the first countdown. Runs on
	/// RealTime because the game is paused. The count stops on 0, which stays shown.
	/// </summary>
	protected void UpdateGameOverCountdown() {
		if (0 == gameOverLoopCounter_) {
			return;
		}
		// Example: at counter 11 and timer 1.02, the step subtracts 1 s (timer 0.02), hides digit
		// 10 and drops to counter 10. The line below then shows digit 9 at scale near 5 and alpha
		// 1.
		gameOverCountdownTimer_ += RealTime.deltaTime;
		// The counter > 1 test halts stepping at counter 1, so digit 0 is never hidden and the
		// timer keeps running past 1.
		if (gameOverCountdownTimer_ >= GameOverCountdownNumberDuration_ && gameOverLoopCounter_ > 1) {
			gameOverCountdownTimer_ -= GameOverCountdownNumberDuration_;
			gameOverCountdownSprites_[gameOverLoopCounter_ - 1].gameObject.SetActive(false);
			--gameOverLoopCounter_;
		}
		int number = gameOverLoopCounter_ - 1;
		float numberT = gameOverCountdownTimer_ / GameOverCountdownNumberDuration_;
		gameOverCountdownSprites_[number].gameObject.SetActive(true);
		// Lerp clamps t, so the scale reaches 1 once numberT reaches 0.25 and stays there.
		gameOverCountdownSprites_[number].transform.localScale = Vector3.Lerp(GameOverCountdownSpriteStartScale_, GameOverCountdownSpriteNormalScale_, numberT / GameOverCountdownNumberBringInProportion_);
		// Alpha stays 1 until numberT is 0.75, then falls to 0 at 1. Digit 0 is kept fully opaque
		// because it never gets replaced.
		gameOverCountdownPanels_[number].alpha = (0 == number) ? 1.0f : Mathf.Clamp01((1.0f - numberT) / GameOverCountdownNumberFadeOutProportion_);
	}
	
	/// <summary>
	/// Resets the tutorial to its first subpage at full alpha, undoing any fades left from an
	/// earlier viewing.
	/// </summary>
	protected void RefreshTutorial() {
		for (int i = 0; i < TutorialSubpageCount_; ++i) {
			tutorialSubpages_[i].gameObject.SetActive(0 == i);
			tutorialSubpages_[i].alpha = 1.0f;
		}
		showingTutorialSubpage_ = 0;
	}
	
	/// <summary>
	/// Before the last page it fades out the current subpage, with input blocked, and chains into
	/// the fade-in of the next one. On the last page it leaves the tutorial by how it was entered,
	/// then resets the tutorial pattern.
	/// </summary>
	protected void AdvanceTutorial() {
		if (showingTutorialSubpage_ < (TutorialSubpageCount_ - 1)) {
			IgnoreInput_ = true;
			tutorialSubpageTweenOutAlpha_ = TweenAlpha.Begin(tutorialSubpages_[showingTutorialSubpage_].gameObject, AdvanceTutorialIndividualPageChangeDuration_, 0.0f);
			tutorialSubpageTweenOutAlpha_.eventReceiver = gameObject;
			tutorialSubpageTweenOutAlpha_.callWhenFinished = "OnFinishedOldTutorialPageFadedOut";
		} else {
			// shuffle game state to whatever it was before entering Tutorial
			switch (ClawGameManager.Instance_.TutorialPattern_) {
			case ClawGameManager.TutorialPattern.StartedDuringGame:
				// Marks the forced tutorial as seen and writes it out before resuming, so it is
				// not forced again.
				ClawSaveManager.SetSaveableType(ClawSaveManager.SaveableType.ExperiencedForcedTutorial, true);
				ClawSaveManager.Flush();
				ResumeFromPause();
				break;
			case ClawGameManager.TutorialPattern.StartedFromMenu:
				StartBringOutWindow();
				break;
			}
			ClawGameManager.Instance_.TutorialPattern_ = ClawGameManager.TutorialPattern.Undefined;
		}
	}
	
	/// <summary>
	/// showingTutorialSubpage_ still points at the old page here; it is incremented only once the
	/// new page has faded in, hence the +1 indexes.
	/// </summary>
	protected void OnFinishedOldTutorialPageFadedOut() {
		tutorialSubpages_[showingTutorialSubpage_].gameObject.SetActive(false);
		tutorialSubpages_[showingTutorialSubpage_ + 1].gameObject.SetActive(true);
		tutorialSubpages_[showingTutorialSubpage_ + 1].alpha = 0.0f;
		tutorialSubpageTweenInAlpha_ = TweenAlpha.Begin(tutorialSubpages_[
			showingTutorialSubpage_ + 1].gameObject, AdvanceTutorialIndividualPageChangeDuration_, 1.0f);
		tutorialSubpageTweenInAlpha_.eventReceiver = gameObject;
		tutorialSubpageTweenInAlpha_.callWhenFinished = "OnFinishedNewTutorialPageFadedIn";
	}
	
	/// <summary>
	/// Unblocks input and commits the page index only after the whole out-and-in change finishes.
	/// </summary>
	protected void OnFinishedNewTutorialPageFadedIn() {
		IgnoreInput_ = false;
		++showingTutorialSubpage_;
	}
	
	/// <summary>
	/// Builds a two-line score versus target text and marks the billing pattern as TimeOver, so
	/// leaving billing returns to this page.
	/// </summary>
	protected void RefreshFailed() {
		int stageType = ((int)referencingStageType_);
		string cachedScoreString = Localization.Get("MissionFailed02") + ": " + cachedScoreAchieved_.ToString();
		string targetScoreString = Localization.Get("MissionFailed03") + ": " + ClawStage.StageTypeData_[stageType].targetScore_.ToString();
		stageFailedDescription_.text = cachedScoreString + "\n" + targetScoreString;
		
		ClawGameManager.Instance_.BillingPattern_ = ClawGameManager.BillingPattern.TimeOver;
	}
	
	protected void RefreshCredits() {
		
	}
	
	protected void RefreshRepairTutorial() {
		repairTutorialHPGauge_.value = 0.0f;
	}
	
	protected void RefreshBuyPrompt() {
		
	}
	
	/// <summary>
	/// Same count layout as Game Over (zero layout when no kits), with an empty HP gauge. It sets
	/// MustPayToSelectStage so backing out of billing returns to stage select.
	/// </summary>
	protected void RefreshMustBuy() {
		int usableRepairKits = ClawGameManager.Instance_.RepairKitCount_;
		int repairKitCost = ClawGameManager.Instance_.UsePossibleRepairKitsCount();
		int repairKitsRemaining = usableRepairKits - repairKitCost;
		
		mustBuyCountLabel_.text = "×" + usableRepairKits.ToString();
		mustBuyCountLabelAfter_.text = repairKitsRemaining.ToString();
		mustBuyDetailLabel_.text = Localization.Get("MandatoryRepair01");
		if (0 == usableRepairKits) {
			Utility.SetLocalTransPosX(mustBuySkullIcon_.transform, RepairKitsZeroSkullX_);
			Utility.SetLocalTransPosX(mustBuyCountLabel_.transform, RepairKitsZeroLabelX_);
			mustBuyArrowIcon_.SetActive(false);
			mustBuyCountLabelAfter_.gameObject.SetActive(false);
		} else {
			Utility.SetLocalTransPosX(mustBuySkullIcon_.transform, mustBuyRepairKitsAboveZeroSkullX_);
			Utility.SetLocalTransPosX(mustBuyCountLabel_.transform, mustBuyRepairKitsAboveZeroLabelX_);
			mustBuyArrowIcon_.SetActive(true);
			mustBuyCountLabelAfter_.gameObject.SetActive(true);
		}
		mustBuyHPGauge_.value = 0.0f;
		
		ClawGameManager.Instance_.BillingPattern_ = ClawGameManager.BillingPattern.MustPayToSelectStage;
	}
	
	/// <summary>
	/// Grants the bonus only when today's bonus is not yet on record. The record is added and
	/// flushed right after the grant, so reopening this page on the same day only shows the
	/// already-received message.
	/// </summary>
	protected void RefreshLoginBonus() {
		string loginBonusMessage = string.Empty;
		bool receivedTodaysLoginBonus = LoginBonus.ReceivedTodaysLoginBonus();
		if (receivedTodaysLoginBonus) {
			// show no bonus message
			loginBonusMessage = Localization.Get("LoginBonus02");
		} else {
			// show received a bonus message
			loginBonusMessage = Localization.Get("LoginBonus01");
			ClawGameManager.Instance_.AddRepairKits(LoginBonus.LoginBonusRepairKits_);
			LoginBonus.AddTodaysLoginBonusToRecord();
			ClawSaveManager.Flush();
			
			// refresh repair kit count in main menu immediately
			if (null != ClawMenuController.Instance_) {
				ClawMenuController.Instance_.UpdateRepairKitsLabel();
			}
		}
		
		loginBonusDetailLabel_.text = loginBonusMessage;
	}
	
	/// <summary>
	/// Public so the share flow can build the default text. Japanese puts the stage name before the
	/// score and other languages put the score first, each between the SNS01 to SNS03 strings and
	/// ending with the share link text.
	/// </summary>
	public string ConstructDefaultSNSComment() {
		string constructedComment = string.Empty;
		
		string stageInternationalName = ClawStage.GetStageDisplayName(ClawGameManager.Instance_.LastStage_, ClawStage.StageDisplayNameType.SNS);
		string scoreString = ClawGameManager.Instance_.LastScore_.ToString();
		if (ClawGameManager.Instance_.ActiveLanguage_ == ClawGameManager.Language.Japanese) {
			constructedComment = Localization.Get("SNS01") + stageInternationalName + Localization.Get("SNS02") + scoreString + Localization.Get("SNS03") + Localization.Get("FacebookShareLink");
		} else {
			constructedComment = Localization.Get("SNS01") + scoreString + Localization.Get("SNS02") + stageInternationalName + Localization.Get("SNS03") + Localization.Get("FacebookShareLink");
		}
		
		return constructedComment;
	}
	
	/// <summary>
	/// Sets the title by network mode (Undefined leaves it as is), fills the default comment and
	/// the character-limit note, and loads the screenshot from the plugin's path into the preview
	/// texture.
	/// </summary>
	protected void RefreshSNSCheck() {
		switch (snsCheckMode_) {
		case SNSCheckMode.Twitter:
			snsTitleLabel_.text = Localization.Get("Twitter01");
			break;
		case SNSCheckMode.Facebook:
			snsTitleLabel_.text = Localization.Get("Facebook01");
			break;
		}

		snsCommentLabel_.text = ConstructDefaultSNSComment();
		snsLimitLabel_.text = Localization.Get("SNSCharacterLimit") + PluginsController.SNSCommentLengthLimit_.ToString();
		loadScreenshot_.LoadScreenshot(PluginsController.Instance_.PathToSNSImage_);
	}
	
	protected void UpdateSNSCheck() {
		
	}
	
	/// <summary>
	/// All clear when the cleared world is the last WorldType, i.e. its index plus one equals the
	/// count. Otherwise the text uses index + 1 and index + 2: clearing index 0 writes "1" and "2".
	/// </summary>
	protected void RefreshStageClear() {
		ClawStage.WorldType clearedWorldType = ClawMenuController.Instance_.ClearedWorldTypeCached_;
		bool wasAllClear = ((int)ClawStage.WorldType.WorldTypes == (int)clearedWorldType + 1);
		if (wasAllClear) {
			stageClearLabel_.text = Localization.Get("AllClear01");
		} else {
			string nextWorld = ((int)(clearedWorldType) + 1).ToString();
			string nextNextWorld = ((int)(clearedWorldType) + 2).ToString();
			string displayString =
				Localization.Get("ClearText01") + nextWorld + Localization.Get("ClearText02") + nextNextWorld + Localization.Get("ClearText03")
					+ "\n\n"
				+ Localization.Get("ClearText04") + nextWorld + Localization.Get("ClearText05");
			stageClearLabel_.text = displayString;
		}
	}
	
	/// <summary>
	/// The kit bonus has already been added, so the before value is derived by subtracting it. E.g.
	/// 8 owned with a bonus of 3 shows ×5 then 8.
	/// </summary>
	protected void RefreshRepairPresent() {
		int currentRepairKits = ClawGameManager.Instance_.RepairKitCount_;
		int repairKitsGained = BalanceDefines.RepairKitBonusCountForReachingTopRank_;
		int repairKitsBeforePresent = currentRepairKits - repairKitsGained;
		repairPresentRepairKitCountLabel_.text = "×" + repairKitsBeforePresent.ToString();
		repairPresentRepairKitCountLabelAfter_.text = currentRepairKits.ToString();
		string stageName = ClawStage.GetStageDisplayName(ClawGameManager.Instance_.LastStage_, ClawStage.StageDisplayNameType.Window);
		string repairKitsGainedText = repairKitsGained.ToString();
		
		string descriptionText = Localization.Get("5StarBonus01") + stageName + Localization.Get("5StarBonus02") + repairKitsGainedText + Localization.Get("5StarBonus03");
		repairPresentDetailLabel_.text = descriptionText;
	}
	
	//// CALLBACKS

	public void OnPressCloseWindowButton() {
		if (false == IgnoreInput_) {
			StartBringOutWindow();
		}
	}
	
	/// <summary>
	/// A repair prompt is needed: zero HP goes to Must Buy, any other HP to the optional Repair
	/// page. If no prompt is needed, the stage starts at once.
	/// </summary>
	public void OnPressStartStageButton() {
		if (false == IgnoreInput_) {
			bool shouldPromptRepair = ClawGameManager.Instance_.ShouldFireRepairKitPrompt();
			if (shouldPromptRepair) {
				if (ClawGameManager.Instance_.ArmHP_ == 0) {
					EnterCallbackForLaunchMustBuy();
				} else {
					EnterCallbackForLaunchRepairKitPrompt();
				}
			} else {
				BeginPlayingSelectedStage();
			}
		}
	}
	
	/// <summary>
	/// Each EnterCallbackFor method pairs with a Launch method: queue the Launch by name, tween
	/// out, and the Launch reopens the window on its page.
	/// </summary>
	protected void EnterCallbackForLaunchRepairKitPrompt() {
		SetOnCloseOwnCallback("LaunchRepairKitPrompt");
		StartBringOutWindow();
	}
	
	protected void LaunchRepairKitPrompt() {
		OpenWindow(WindowState.Repair);
	}
	
	/// <summary>
	/// Asks the menu to load the stage, then closes the window with no follow-up callback.
	/// </summary>
	protected void BeginPlayingSelectedStage() {
		ClawMenuController.Instance_.LoadActiveStage();
		StartBringOutWindow();
	}
	
	/// <summary>
	/// Checks the kit cap again before buying, on top of the button's enabled state from
	/// RefreshBilling.
	/// </summary>
	protected void OnPressBuyButton(int index) {
		if (false == IgnoreInput_) {
			int repairKitsGained = ClawShopPurchase.IAPTypeData_[index].repairKitsGained_;
			if (ClawGameManager.Instance_.CanAddRepairKits(repairKitsGained)) {
				PluginsController.Instance_.BuyIAP(index);
			}
		}
	}
	
	/// <summary>
	/// Credits the kits for the bought slot, then refreshes the billing page so slot buttons
	/// reflect the new cap.
	/// </summary>
	protected void PurchaseCompleteCallback(int index) {
		int repairKitsGained = ClawShopPurchase.IAPTypeData_[index].repairKitsGained_;
		ClawGameManager.Instance_.AddRepairKits(repairKitsGained);
		RefreshBilling();
	}
	
	/// <summary>
	/// One public handler per buy button, because each button calls a parameterless method; each
	/// forwards its slot index.
	/// </summary>
	public void OnPressBuy0Button () {
		OnPressBuyButton(0);
	}
	
	public void OnPressBuy1Button () {
		OnPressBuyButton(1);
	}
	
	public void OnPressBuy2Button () {
		OnPressBuyButton(2);
	}
	
	public void OnPressBuy3Button () {
		OnPressBuyButton(3);
	}
	
	public void OnPressBuy4Button () {
		OnPressBuyButton(4);
	}
	
	/// <summary>
	/// Leaves billing by the recorded billing pattern, the same path as the buy-prompt and
	/// connection-error back buttons.
	/// </summary>
	public void OnPressCancelBillingButton () {
		BillingPatternReturnToTop();
	}
	
	public void OnPressPauseToOptionsButton () {
		if (false == IgnoreInput_) {
			ReturnToMenuFromPauseWindow(ClawMenuController.MenuState.Title);
		}
	}
	
	/// <summary>
	/// Quits to stage select, then replaces the screen transition's completion callback with the
	/// menu's page-loading callback.
	/// </summary>
	public void OnPressPauseToStageSelectButton () {
		if (false == IgnoreInput_) {
			ReturnToMenuFromPauseWindow(ClawMenuController.MenuState.StageSelect);
			ScreenTransitionManager.Instance_.ReplaceOnCompletionCallback(
				ClawMenuController.Instance_,
				"SwitchingPageScreenStartLoadingCallback",
				false,
				0.0f);
		}
	}
	
	/// <summary>
	/// Tells the game to quit to the given menu state, then closes the window with no queued
	/// follow-up.
	/// </summary>
	protected void ReturnToMenuFromPauseWindow(ClawMenuController.MenuState menuState) {
		ClawGameMain.Instance_.QuitToMenu(menuState);
		StartBringOutWindow();
	}
	
	public void OnPressPauseResumeButton () {
		if (false == IgnoreInput_) {
			ResumeFromPause();
		}
	}
	
	/// <summary>
	/// The pause toggle is queued until the window has finished tweening out.
	/// </summary>
	protected void ResumeFromPause() {
		SetOnCloseOwnCallback("ResumeFromPauseCallback");
		StartBringOutWindow();
	}
	
	public void ResumeFromPauseCallback() {
		ClawGameManager.Instance_.TogglePause();
	}
	
	/// <summary>
	/// If the kits cover a full repair they are spent and the stage starts; otherwise the window
	/// moves to the Buy prompt.
	/// </summary>
	public void OnPressFullyRestoreArmButton () {
		if (false == IgnoreInput_) {
			bool canFullyRestoreHP = ClawGameManager.Instance_.CanAffordToFullyRestoreHPWithExistingKits();
			if (canFullyRestoreHP) {
				ClawGameManager.Instance_.UsePossibleRepairKits();
				BeginPlayingSelectedStage();
			} else {
				EnterCallbackForLaunchBuyPrompt();
			}
		}
	}
	
	/// <summary>
	/// Skipping repair still needs the stage to be affordable; if not, the Buy prompt opens
	/// instead.
	/// </summary>
	public void OnPressIgnoreRestoreButton () {
		if (false == IgnoreInput_) {
			bool cannotAfford = ClawGameManager.Instance_.CannotAffordToBeginStage();
			if (cannotAfford) {
				EnterCallbackForLaunchBuyPrompt();
			} else {
				BeginPlayingSelectedStage();
			}
		}
	}
	
	protected void EnterCallbackForLaunchBuyPrompt() {
		SetOnCloseOwnCallback("LaunchBuyPrompt");
		StartBringOutWindow();
	}
	
	protected void LaunchBuyPrompt() {
		OpenWindow(WindowState.BuyPrompt);
	}
	
	/// <summary>
	/// Any kit at all lets the game heal the claw after the window closes; with none, the Buy
	/// prompt opens.
	/// </summary>
	public void OnPressGameOverContinueButton() {
		if (false == IgnoreInput_) {
			bool hasRepairKits = ClawGameManager.Instance_.RepairKitCount_ > 0;
			if (hasRepairKits) {
				EnterCallbackForHealCraneInGame();
			} else {
				EnterCallbackForLaunchBuyPrompt();
			}
		}
	}
	
	protected void EnterCallbackForHealCraneInGame() {
		SetOnCloseOwnCallback("HealCraneInGame");
		StartBringOutWindow();
	}
	
	protected void HealCraneInGame() {
		ClawGameMain.Instance_.HealClawInGame();
	}
	
	public void OnPressGameOverQuitButton () {
		if (false == IgnoreInput_) {
			ReturnToMenuFromPauseWindow(ClawMenuController.MenuState.StageSelect);
		}
	}
	
	public void OnPressAdvanceTutorialButton () {
		if (false == IgnoreInput_) {
			AdvanceTutorial();
		}
	}
	
	public void OnPressFailedRetryButton () {
		if (false == IgnoreInput_) {
			bool shouldPromptRepair = ClawGameManager.Instance_.ShouldFireRepairKitPrompt();
			if (shouldPromptRepair) {
				EnterCallbackForLaunchRepairKitPrompt();
			} else {
				BeginPlayingSelectedStage();
			}
		}
	}
	
	public void OnPressFailedStageSelectButton () {
		if (false == IgnoreInput_) {
			ReturnToMenuFromPauseWindow(ClawMenuController.MenuState.StageSelect);
		}
	}
	
	/// <summary>
	/// Grants the tutorial kits, then reopens as Game Over. Since the current state is
	/// RepairTutorial, lastWindowState_ becomes RepairTutorial and LaunchGameOver starts the
	/// countdown.
	/// </summary>
	public void OnPressRepairTutorialContinueButton () {
		if (false == IgnoreInput_) {
			ClawGameManager.Instance_.AddTutorialRepairKits();
			EnterCallbackForGameOver();
		}
	}
	
	public void OnPressBuyPromptBackButton () {
		if (false == IgnoreInput_) {
			BillingPatternReturnToTop();
		}
	}
	
	/// <summary>
	/// Routes back to the page that led into billing, using the pattern that page's Refresh
	/// recorded. BuyButton just closes the window.
	/// </summary>
	protected void BillingPatternReturnToTop() {
		switch (ClawGameManager.Instance_.BillingPattern_) {
		case ClawGameManager.BillingPattern.BuyButton:
			StartBringOutWindow();
			break;
		case ClawGameManager.BillingPattern.StageSelect:
			EnterCallbackForStageSelect();
			break;
		case ClawGameManager.BillingPattern.TimeOver:
			EnterCallbackForFailed();
			break;
		case ClawGameManager.BillingPattern.ClawDestroyed:
			EnterCallbackForGameOver();
			break;
		case ClawGameManager.BillingPattern.MustPayToSelectStage:
			EnterCallbackForStageSelect();
			break;
		}
	}
	
	public void OnPressBuyPromptContinueButton () {
		if (false == IgnoreInput_) {
			EnterCallbackForLaunchBilling();
		}
	}
	
	protected void EnterCallbackForLaunchBilling() {
		SetOnCloseOwnCallback("LaunchBilling");
		StartBringOutWindow();
	}
	
	protected void LaunchBilling() {
		OpenWindow(WindowState.Billing);
	}
	
	protected void EnterCallbackForFailed() {
		SetOnCloseOwnCallback("LaunchFailed");
		StartBringOutWindow();
	}
	
	protected void LaunchFailed() {
		OpenWindow(WindowState.Failed);
	}
	
	protected void EnterCallbackForGameOver() {
		SetOnCloseOwnCallback("LaunchGameOver");
		StartBringOutWindow();
	}
	
	/// <summary>
	/// Starts the countdown only when Game Over follows the repair tutorial page.
	/// </summary>
	protected void LaunchGameOver() {
		OpenWindow(WindowState.GameOver);
		
		if (lastWindowState_ == WindowState.RepairTutorial) {
			Instance_.BeginGameOverCountdown();
		}
	}
	
	protected void EnterCallbackForStageSelect() {
		SetOnCloseOwnCallback("LaunchStageSelect");
		StartBringOutWindow();
	}
	
	protected void LaunchStageSelect() {
		OpenWindow(WindowState.StageSelect);
	}
	
	public void OnPressMustBuyBackButton () {
		if (false == IgnoreInput_) {
			EnterCallbackForStageSelect();
		}
	}
	
	/// <summary>
	/// Any kits on hand are spent and the stage starts; with none, the window goes straight to
	/// Billing.
	/// </summary>
	public void OnPressMustBuyContinueButton () {
		if (false == IgnoreInput_) {
			bool hasRepairKits = ClawGameManager.Instance_.RepairKitCount_ > 0;
			if (hasRepairKits) {
				ClawGameManager.Instance_.UsePossibleRepairKits();
				BeginPlayingSelectedStage();
			} else {
				EnterCallbackForLaunchBilling();
			}
		}
	}
	
	protected void EnterCallbackForLaunchMustBuy() {
		SetOnCloseOwnCallback("LaunchMustBuy");
		StartBringOutWindow();
	}
	
	protected void LaunchMustBuy() {
		OpenWindow(WindowState.MustBuy);
	}
	
	public void OnPressLoginBonusConfirmButton () {
		if (false == IgnoreInput_) {
			StartBringOutWindow();
		}
	}
	
	/// <summary>
	/// The post button is enabled only while the text fits; a message exactly at the limit is still
	/// allowed.
	/// </summary>
	protected void VerifySNSMessageLength() {
		int messageLength = SNSInputText_.Length;
		snsPostButton_.isEnabled = messageLength <= PluginsController.SNSCommentLengthLimit_;
	}
	
	public void OnSubmitSNSInput () {
		if (false == IgnoreInput_) {
			VerifySNSMessageLength();
		}
	}
	
	public void OnChangeSNSInput () {
		if (false == IgnoreInput_) {
			VerifySNSMessageLength();
		}
	}
	
	public void OnPressSNSCheckCancelButton () {
		if (false == IgnoreInput_) {
			StartBringOutWindow();
		}
	}
	
	/// <summary>
	/// Hands posting to the plugin for the selected network, then closes the window. Undefined mode
	/// posts nothing but still closes.
	/// </summary>
	public void OnPressSNSCheckConfirmButton () {
		if (false == IgnoreInput_) {
			switch (snsCheckMode_) {
			case SNSCheckMode.Twitter:
				PluginsController.Instance_.TwitterTextInputCallback();
				break;
			case SNSCheckMode.Facebook:
				PluginsController.Instance_.FacebookTextInputCallback();
				break;
			}
			
			StartBringOutWindow();
		}
	}
	
	public void OnPressConnectionErrorBack () {
		if (false == IgnoreInput_) {
			BillingPatternReturnToTop();
		}
	}
	
	/// <summary>
	/// After closing, the menu's stage-unlock sequence moves to its next step.
	/// </summary>
	public void OnPressStageClearConfirmButton () {
		if (false == IgnoreInput_) {
			SetOnCloseOwnCallback("ContinueStageClearSequence");
			StartBringOutWindow();
		}
	}
	
	protected void ContinueStageClearSequence() {
		ClawMenuController.Instance_.AdvanceStageUnlockedSequenceState();
	}
	
	/// <summary>
	/// Records the first boss tutorial as seen and writes it out, resumes after the close tween,
	/// and clears the tutorial pattern.
	/// </summary>
	public void OnPressFirstBossTutorialConfirmButton () {
		if (false == IgnoreInput_) {
			ClawSaveManager.SetSaveableType(ClawSaveManager.SaveableType.ExperiencedFirstBossTutorial, true);
			ClawSaveManager.Flush();
			ResumeFromPause();
			ClawGameManager.Instance_.TutorialPattern_ = ClawGameManager.TutorialPattern.Undefined;
		}
	}
	
	/// <summary>
	/// After closing, a fresh share screenshot is taken through the plugin.
	/// </summary>
	public void OnPressRepairPresentConfirmButton () {
		if (false == IgnoreInput_) {
			// give callback to retake screenshot or something
			SetOnCloseOwnCallback("RetakeSNSScreenshotCallback");
			StartBringOutWindow();
		}
	}
	
	protected void RetakeSNSScreenshotCallback() {
		PluginsController.Instance_.TakeSNSScreenshot();
	}
	
	/// <summary>
	/// Taps on the background close the window only on the Pause page, where they resume the game.
	/// </summary>
	public void OnPressBackgroundInputBlocker() {
		if (IgnoreInput_) {
			return;
		}
		
		if (currentWindowState_ == WindowState.Pause) {
			ResumeFromPause();
		}
	}

	/// <summary>
	/// Set once in Awake by the first instance and read through Instance_.
	/// </summary>
	protected static ClawWindowController instance_;
	protected bool ignoreInput_;
	protected GameObject inputBlocker_;
	protected UIPanel uiPanel_;
	protected Transform scaleTransform_;
	protected TweenAlpha tweenAlpha_;
	protected TweenScale tweenScale_;
	protected UIPanel backgroundDimmerPanel_;
	protected TweenAlpha backgroundDimmerTweenAlpha_;
	protected MonoBehaviour confirmCallbackScript_;
	protected string confirmCallbackMethod_ = string.Empty;
	protected MonoBehaviour cancelCallbackScript_;
	protected string cancelCallbackMethod_ = string.Empty;
	/// <summary>
	/// Method name queued for after the next bring-out; empty means none.
	/// </summary>
	protected string onCloseOwnCallback_ = string.Empty;
	/// <summary>
	/// Undefined until the first page opens; it indexes the base-window table, so it must be set
	/// before RefreshWindowState runs.
	/// </summary>
	protected WindowState currentWindowState_ = WindowState.Undefined;
	/// <summary>
	/// Previous page, updated on each state change; LaunchGameOver uses it to decide on the
	/// countdown.
	/// </summary>
	protected WindowState lastWindowState_ = WindowState.Undefined;
	
	/// <summary>
	/// Page objects indexed by (int)WindowState, filled in Setup.
	/// </summary>
	protected GameObject[] windowPages_ = new GameObject[(int)WindowState.WindowStates];
	
	protected ClawStage.StageType referencingStageType_ = ClawStage.StageType.Undefined;
	
	protected GameObject baseWindow_;
	
	protected UILabel[] iapLabels_ = new UILabel[5];
	protected UIButton[] iapButtons_ = new UIButton[5];
	
	protected UILabel repairCountLabel_;
	protected UILabel repairCountLabelAfter_;
	protected GameObject repairSkullIcon_;
	protected GameObject repairArrowIcon_;
	/// <summary>
	/// Scene-authored X positions for the above-zero layout; the Game Over and Must Buy pages keep
	/// their own copies below.
	/// </summary>
	protected float repairRepairKitsAboveZeroSkullX_;
	protected float repairRepairKitsAboveZeroLabelX_;
	protected UISlider repairHPGauge_;
	
	protected UILabel gameOverCountLabel_;
	protected UILabel gameOverCountLabelAfter_;
	protected GameObject gameOverSkullIcon_;
	protected GameObject gameOverArrowIcon_;
	protected UIPanel[] gameOverCountdownPanels_ = new UIPanel[GameOverCountdownCount_];
	protected UISprite[] gameOverCountdownSprites_ = new UISprite[GameOverCountdownCount_];
	/// <summary>
	/// Seconds into the current countdown number, advanced by real time.
	/// </summary>
	protected float gameOverCountdownTimer_ = 0.0f;
	protected int gameOverLoopCounter_ = 0;
	protected float gameOverRepairKitsAboveZeroSkullX_;
	protected float gameOverRepairKitsAboveZeroLabelX_;
	protected UISlider gameOverHPGauge_;
	
	protected UILabel stageName_;
	protected UILabel timeLimitLabel_;
	protected UILabel bestScoreLabel_;
	protected UISprite[] bestRankStarSprites_ = new UISprite[ClawRank.RankCount_];
	
	/// <summary>
	/// Index of the visible tutorial subpage, 0 to 3; it changes only after a page fade-in
	/// completes.
	/// </summary>
	protected int showingTutorialSubpage_;
	protected UIPanel[] tutorialSubpages_ = new UIPanel[TutorialSubpageCount_];
	protected TweenAlpha tutorialSubpageTweenOutAlpha_;
	protected TweenAlpha tutorialSubpageTweenInAlpha_;
	
	protected UILabel stageFailedDescription_;
	protected int cachedScoreAchieved_ = 0;
	
	protected UISlider repairTutorialHPGauge_;
	
	protected UILabel mustBuyCountLabel_;
	protected UILabel mustBuyCountLabelAfter_;
	protected UILabel mustBuyDetailLabel_;
	protected GameObject mustBuySkullIcon_;
	protected GameObject mustBuyArrowIcon_;
	protected float mustBuyRepairKitsAboveZeroSkullX_;
	protected float mustBuyRepairKitsAboveZeroLabelX_;
	protected UISlider mustBuyHPGauge_;
	
	protected UILabel loginBonusDetailLabel_;
	
	protected UILabel snsTitleLabel_;
	protected UILabel snsCommentLabel_;
	protected UILabel snsLimitLabel_;
	protected UIButton snsPostButton_;
	protected LoadScreenshotToTexture loadScreenshot_;
	/// <summary>
	/// Undefined until a caller sets SNSCheckMode_; it selects the title and the posting call on
	/// the share page.
	/// </summary>
	protected SNSCheckMode snsCheckMode_ = SNSCheckMode.Undefined;
	
	protected UILabel stageClearLabel_;
	
	protected UILabel repairPresentRepairKitCountLabel_;
	protected UILabel repairPresentRepairKitCountLabelAfter_;
	protected UILabel repairPresentDetailLabel_;
}
