/*
 * Drives the front-end menu of a Unity scene as a singleton. It holds five pages (title, stage
 * select, stage cleared, loading, options), shows one at a time, and turns button presses into
 * state changes. A state change either swaps pages at once or starts a screen transition. That
 * transition's two callbacks first swap the page, then unblock input and run per-page follow-ups
 * such as starting a stage load or opening the login bonus window. Update drives four frame-based
 * animations, each returning early when idle: the loading gauge, the timed waits of the
 * stage-unlock sequence, the slide between worlds on the stage-select map, and a life gauge fill.
 * The stage-unlock sequence is a state machine stepped by AdvanceStageUnlockedSequenceState from
 * timers, tween and particle callbacks, and the end of a world slide, while IgnoreInput_ blocks
 * buttons during transitions and most animations.
 */
using System;
using UnityEngine;
using P31.Extensions;

public class ClawMenuController : MonoBehaviour {
	/// <summary>
	/// The one live instance, set in Awake; a second instance destroys its own GameObject instead
	/// of replacing this one.
	/// </summary>
	protected static ClawMenuController instance_;

	//Use this from anywhere in the project if you want access to this 'Singleton'
	public static ClawMenuController Instance_
	{
		get { return instance_; }
	}

	public ClawStage.StageType TestUnlockSequenceStage_;

	/// <summary>
	/// currentMenuState_ changes as soon as a state is requested, before any transition finishes,
	/// so readers such as UpdateLoadingGauge see the target state while the old page may still be
	/// visible. lastMenuState_ keeps the previous value and is written only in ChangeMenuState.
	/// </summary>
	protected MenuState currentMenuState_ = MenuState.Undefined;
	protected MenuState lastMenuState_ = MenuState.Undefined;

	/// <summary>
	/// Assigning starts an animated page change through ChangeMenuState; reading returns the state
	/// already requested, not necessarily the page on screen.
	/// </summary>
	public MenuState CurrentMenuState_
	{
		get { return currentMenuState_; }
		set { ChangeMenuState( value, false ); }
	}

	/// <summary>
	/// Write-only: assigning swaps pages at once, with no transition, no input blocking and no
	/// ShowHideAdOnPageChange call, as Setup does for the first title page.
	/// </summary>
	public MenuState CurrentMenuStateInstant_
	{
		set { ChangeMenuState( value, true ); }
	}

	/// <summary>
	/// Seconds for one world slide on the map, for the road icon to grow in the unlock sequence,
	/// and for the wait after the new-stage particles before the stage icon enlarges. These are
	/// public fields, so Unity can serialize inspector values over these defaults.
	/// </summary>
	public float SwitchingWorldsDuration_	= 0.5f;
	public float StageClearExpandingRoadDuration_ = 0.5f;
	public float StageClearShowingNewStageEffectWaitUntilEnlargingStageIconDuration_ = 3f;

	/// <summary>
	/// The first five values index menuPages_ and the three per-page tables below, so their order
	/// must match those tables and the hard-coded menuPages_[1] to [4] lookups in Setup. MenuStates
	/// is the page count used to size menuPages_, and Undefined is the starting value, not a page.
	/// </summary>
	public enum MenuState
	{
		Title,
		StageSelect,
		StageCleared,
		LoadingScreen,
		Options,
		MenuStates,
		Undefined,
	}

	/// <summary>
	/// Child names under "Top" for each page in MenuState order: index 0 is Title, 1 StageSelect, 2
	/// StageCleared, 3 LoadingScreen, 4 Options.
	/// </summary>
	protected static readonly string[] MenuPageNames_ =
	{
		"1_Title",
		"5_Stage",
		"4_Score",
		"7_Looging",
		"2_Options",
	};

	/// <summary>
	/// Per page, whether an ad may show. A false entry makes RefreshMenuState,
	/// InitiateSwitchingFace and ShowHideAdOnPageChange remove ads.
	/// </summary>
	protected static readonly bool[] MenuPageDisplaysAd_ =
	{
		true, //1_Title
		true, //5_Stage
		true, //4_Score
		false, //7_Looging
		true, //2_Options
	};

	/// <summary>
	/// Per page, the active state given to the "Top/Dead" object on every page refresh.
	/// </summary>
	protected static readonly bool[] MenuPageDisplaysDeadCharacters_ =
	{
		true, //1_Title
		true, //5_Stage
		true, //4_Score
		false, //7_Looging
		true, //2_Options
	};

	/// <summary>
	/// Star tints. Stars below the achieved rank get the filled color and the rest get the empty
	/// color, with separate empty tints for the cleared page and the stage-select map.
	/// </summary>
	protected static readonly Color EmptyStarColorStageCleared_	= Utility.ColorFromRGB255( 172, 147, 109 );
	protected static readonly Color FilledStarColorStageCleared_	= Color.white;
	protected static readonly Color EmptyStarColorStageSelect_		= Utility.ColorFromRGB255( 147, 147, 147 );
	protected static readonly Color FilledStarColorStageSelect_	= Color.white;

	/// <summary>
	/// Filled by Setup; SetActiveMenuPage keeps exactly one of these active.
	/// </summary>
	protected GameObject[] menuPages_ = new GameObject[(int)MenuState.MenuStates];

	protected bool ignoreInput_ = false;
	protected GameObject inputBlocker_;
	protected GameObject deadCharactersGO_;
	/// <summary>
	/// Setting the flag also shows or hides the input blocker object, so inputBlocker_ must be
	/// assigned by Setup before the first write. Most button handlers do nothing while this is
	/// true.
	/// </summary>
	protected bool IgnoreInput_ { get { return ignoreInput_; } set
	{ ignoreInput_ = value; inputBlocker_.SetActive( ignoreInput_ );
	} }

	//Title page:
	protected GameObject titleLogoEn_;
	protected GameObject titleLogoJp_;
	protected GameObject titleBodyEn_;
	protected GameObject titleBodyJp_;
	/// <summary>
	/// Makes the first title-page check in ShowHideAdOnPageChange skip its ad; later title visits
	/// show it.
	/// </summary>
	protected bool firstTitleAdDisplay_ = true;

	//Stage cleared page:
	protected UISprite[] clearedRankStars_			= new UISprite[ClawRank.RankCount_];
	protected UILabel clearedBossQuoteLabel_		= null;
	protected UILabel scoreContentLabel_			= null;
	protected UILabel scoreContentValuesLabel_		= null;
	protected UIButton nextStageButton_				= null;
	/// <summary>
	/// Score breakdown handed in by CacheDataForStageClearedScreen and read when the cleared page
	/// refreshes, so it must be cached before that page is shown.
	/// </summary>
	protected int sinnersCaughtCached_				= 0;
	protected int tastePointsCached_				= 0;
	protected int orderBonusCached_					= 0;
	protected int armDamageBonusCached_				= 0;
	protected int totalScoreCached_					= 0;
	protected bool firstTimeUnlockedCached_			= false;
	/// <summary>
	/// Set by RefreshStageClearedScreen to the stage after the cleared one; it may equal StageTypes
	/// when there is none. The unlock sequence also moves it on by one when it pans into a new
	/// world.
	/// </summary>
	protected ClawStage.StageType nextStageTypeCached_		= ClawStage.StageType.Undefined;
	protected ClawStage.WorldType clearedWorldTypeCached_	= ClawStage.WorldType.Undefined;

	//Options and loading pages:
	protected UILabel activeLanguageLabel_		= null;
	protected UILabel activeBGMLabel_			= null;
	protected UILabel activeSELabel_			= null;
	protected UIButton optionsTwitterButton_	= null;
	protected UISlider loadingGauge_			= null;

	/// <summary>
	/// Writes straight to the loading page's slider, so Setup must have found it first.
	/// </summary>
	public float LoadingGaugeSliderValue_ { set { loadingGauge_.value = value; } }
	public ClawStage.StageType ActiveStage_ { set { activeStage_ = value; } }
	public bool OptionsTwitterButtonIsEnabled_ { set { optionsTwitterButton_.isEnabled = value; } }
	public ClawStage.StageType NextStageTypeCached_ { get { return nextStageTypeCached_; } }
	public ClawStage.WorldType ClearedWorldTypeCached_ { get { return clearedWorldTypeCached_; } }
	/// <summary>
	/// True from BeginStageUnlockedSequence until EndStageUnlockedSequence puts the state back to
	/// Undefined.
	/// </summary>
	public bool ShowingStageClearSequence_ { get { return ( StageUnlockedSequenceState.Undefined != stageUnlockedSequenceState_ ); } }


	/// <summary>
	/// Keeps a single instance: a later copy destroys its GameObject, and the first one stays in
	/// instance_.
	/// </summary>
	private void Awake()
	{
		if ( ( null != Instance_ ) )
		{
			Destroy( gameObject );
		}
		else
		{
			instance_ = this;
		}
	}

	/// <summary>
	/// Each updater returns early when idle, so this is safe before Setup: the loading gauge
	/// returns while the state is still Undefined, and the others wait for their flags.
	/// </summary>
	private void Update()
	{
		UpdateLoadingGauge();

		UpdateStageUnlockedWait();

		UpdateSwitchingWorlds();

		UpdateLifeGaugeContinuous();
	}


	/// <summary>
	/// Looks up every scene object by hierarchy path, builds the per-stage tables, spawns and
	/// prepares the two particle effects, and shows the title page instantly. Each Find is followed
	/// by .gameObject or GetComponent, so a path with no match makes this throw. Setup must run
	/// before any page is shown.
	/// </summary>
	public void Setup()
	{
		Transform topTransform = transform.Find( "Top" );

		for ( int i = 0; i < (int)MenuState.MenuStates; ++i )
		{
			menuPages_[i] = transform.Find( "Top/" + MenuPageNames_[i] ).gameObject;
		}

		deadCharactersGO_ = transform.Find( "Top/Dead" ).gameObject;
		// The blocker is found before IgnoreInput_ is written, because that setter activates this
		// object.
		inputBlocker_ = transform.Find( "Top/InputBlocker" ).gameObject;
		IgnoreInput_ = false;

		//Per page variables:
		titleLogoEn_ = transform.Find( "Top/1_Title/Title" ).gameObject;
		titleLogoJp_ = transform.Find( "Top/1_Title/Title(JP)" ).gameObject;
		titleBodyEn_ = transform.Find( "Top/1_Title/Sprite(Body)" ).gameObject;
		titleBodyJp_ = transform.Find( "Top/1_Title/Sprite(Body_Jp)" ).gameObject;

		// Star sprites on the cleared page (menuPages_[2]) are numbered from 1, so star i comes
		// from "(i+1) Sprite(Star)".
		for ( int i = 0; i < ClawRank.RankCount_; ++i )
		{
			clearedRankStars_[i] = menuPages_[2].transform.Find( ( i + 1 ) + " Sprite(Star)" ).
			GetComponent<UISprite>();
		}

		clearedBossQuoteLabel_			= menuPages_[2].transform.Find( "Label(Serif)" ).GetComponent<UILabel>();
		scoreContentLabel_				= menuPages_[2].transform.Find( "Label(Score)" ).GetComponent<UILabel>();
		scoreContentValuesLabel_		= menuPages_[2].transform.Find( "Label(ScorePT)" ).GetComponent<UILabel>();
		nextStageButton_				= menuPages_[2].transform.Find( "Button(NEXT STAGE)" ).GetComponent<UIButton>();
		stageSelectLeftButtonPanel_		= menuPages_[1].transform.Find( "Button(Left)" ).GetComponent<UIPanel>();
		stageSelectRightButtonPanel_	= menuPages_[1].transform.Find( "Button(Right)" ).GetComponent<UIPanel>();
		stageSelectLeftButton_			= stageSelectLeftButtonPanel_.transform.Find( "Container/Button" ).GetComponent<UIButton>();
		stageSelectRightButton_			= stageSelectRightButtonPanel_.transform.Find( "Container/Button" ).GetComponent<UIButton>();
		// Stages are numbered world by world: stageIndex equals i * StagesPerWorld_ + j. With
		// seven stages per world, the third stage of the second world (i=1, j=2) lands at index 9.
		// The per-stage arrays are indexed by StageType value, so that enum must list stages in
		// the same world-by-world order.
		int stageIndex = 0;

		for ( int i = 0; i < (int)ClawStage.WorldType.WorldTypes; ++i )
		{
			worldTransforms_[i] = menuPages_[1].transform.Find( "World" + ( i + 1 ) );

			for ( int j = 0; j < ClawStage.StagesPerWorld_; ++j )
			{
				stageSelectIcons_[stageIndex] = worldTransforms_[i].Find( "Stage" + ( j + 1 ) ).
				gameObject;

				if ( j == 0 ) //The first stage of each world has no road icon leading to it
				{
					stageSelectRoadIcon_[stageIndex] = null;
				}
				else
				{
					// Road sprites in a world are numbered from 0 for the road into its second
					// stage, so stage j uses "Sprite(j-1)"; Stage3 (j=2) gets Sprite1. The road is
					// stored under the index of the stage it leads to.
					stageSelectRoadIcon_[stageIndex] = worldTransforms_[i].Find( "Sprite" + ( j - 1 ) ).gameObject;
				}

				stageSelectNewIcons_[stageIndex]			= stageSelectIcons_[stageIndex].transform.Find( "Label(NEW)" ).GetComponent<UILabel>();
				stageSelectStageNameLabels_[stageIndex]	= stageSelectIcons_[stageIndex].transform.Find( "Label(Name)" ).GetComponent<UILabel>();

				for ( int k = 0; k < ClawRank.RankCount_; ++k )
				{
					stageSelectRankStars_[stageIndex, k] = stageSelectIcons_[stageIndex].transform.Find( ( k + 1 ) + " Star" ).GetComponent<UISprite>();
				}

				++stageIndex;
			}
		}

		stageSelectRepairKitsLabel_	= menuPages_[1].transform.Find( "RepairKitsLabel" ).GetComponent<UILabel>();
		stageSelectLifeGauge_		= menuPages_[1].transform.Find( " life" ).GetComponent<UISlider>();
		GameObject instantiatedParticleParent;
		// Each effect is instantiated under "Top", wrapped in an AutoHideParticleParent, given an
		// AutoHideParticle on every child system, and left inactive until the unlock sequence
		// turns it on.
		instantiatedParticleParent					= Utility.InstantiateAsChildOf( "Effects/FX_elease", topTransform, true );
		stageUnlockParticleParent_					= instantiatedParticleParent.AddComponent<AutoHideParticleParent>();
		ParticleSystem[] stageUnlockChildParticles	= instantiatedParticleParent.GetComponentsInChildren<ParticleSystem>();
		stageUnlockParticleChild_					= new AutoHideParticle[stageUnlockChildParticles.Length];

		for ( int i = 0; i < stageUnlockChildParticles.Length; ++i )
		{
			stageUnlockParticleChild_[i] = stageUnlockChildParticles[i].gameObject.AddComponent<AutoHideParticle>();
		}

		stageUnlockParticleParent_.AttachChildren( stageUnlockChildParticles );
		stageUnlockParticleParent_.Active_ = false;

		// Same preparation for the world-clear effect used by the ShowingNewWorldEffect step.
		instantiatedParticleParent					= Utility.InstantiateAsChildOf( "Effects/FX_StageClear", topTransform, true );
		worldClearParticleParent_					= instantiatedParticleParent.AddComponent<AutoHideParticleParent>();
		ParticleSystem[] worldClearChildParticles	= instantiatedParticleParent.GetComponentsInChildren<ParticleSystem>();
		worldClearParticleChild_					= new AutoHideParticle[worldClearChildParticles.Length];

		for ( int i = 0; i < worldClearChildParticles.Length; ++i )
		{
			worldClearParticleChild_[i] = worldClearChildParticles[i].gameObject.AddComponent<AutoHideParticle>();
		}

		worldClearParticleParent_.AttachChildren( worldClearChildParticles );
		worldClearParticleParent_.Active_ = false;

		// The options page is menuPages_[4] and the loading page menuPages_[3], matching
		// MenuState.Options and MenuState.LoadingScreen.
		activeLanguageLabel_	= menuPages_[4].transform.Find( "Button(Japanese English)/Label" ).GetComponent<UILabel>();
		activeBGMLabel_			= menuPages_[4].transform.Find( "Button(BGM ON OFF)/Label" ).GetComponent<UILabel>();
		activeSELabel_			= menuPages_[4].transform.Find( "Button(SE ON OFF)/Label" ).GetComponent<UILabel>();
		optionsTwitterButton_	= menuPages_[4].transform.Find( "Button(Twitter)" ).GetComponent<UIButton>();
		loadingGauge_			= menuPages_[3].transform.Find( "Progress Bar" ).GetComponent<UISlider>();

		CurrentMenuStateInstant_ = MenuState.Title;
	}

	/// <summary>
	/// Records the previous state and sets the new one at once, then either swaps pages now or
	/// starts the transition that swaps them later. Requesting the current state again still runs a
	/// full refresh or transition.
	/// </summary>
	protected void ChangeMenuState( MenuState newMenuState, bool instant )
	{
		lastMenuState_		= currentMenuState_;
		currentMenuState_	= newMenuState;

		if ( instant )
		{
			SetActiveMenuPage( currentMenuState_ );
		}
		else
		{
			InitiateSwitchingFace();
		}
	}

	/// <summary>
	/// Applies per-page side effects for currentMenuState_, which must be one of the five page
	/// states because it indexes the page tables. Only ad removal happens here; showing an ad waits
	/// for ShowHideAdOnPageChange after a transition.
	/// </summary>
	protected void RefreshMenuState()
	{
		if ( !MenuPageDisplaysAd_[(int)currentMenuState_] )
		{
			PluginsController.Instance_.RemoveAds();
		}

		deadCharactersGO_.SetActive( MenuPageDisplaysDeadCharacters_[(int)currentMenuState_] );

		switch ( currentMenuState_ )
		{
			case MenuState.Title:			{ RefreshTitleScreen();			break; }
			case MenuState.StageSelect:		{ RefreshStageSelectScreen();	break; }
			case MenuState.StageCleared:	{ RefreshStageClearedScreen();	break; }
			case MenuState.Options:			{ RefreshOptionsScreen();		break; }
			case MenuState.LoadingScreen:	{ RefreshLoadingScreen();		break; }
		}
	}

	/// <summary>
	/// Each loading visit starts from an empty gauge, which UpdateLoadingGauge then fills.
	/// </summary>
	protected void RefreshLoadingScreen()
	{
		LoadingGaugeSliderValue_ = 0f;
	}

	/// <summary>
	/// Activates only the page whose index matches, deactivates the other four, then refreshes that
	/// page.
	/// </summary>
	protected void SetActiveMenuPage( MenuState menuPage )
	{
		int menuPageIndex = (int)menuPage;

		for ( int i = 0; i < (int)MenuState.MenuStates; ++i )
		{
			menuPages_[i].SetActive( i == menuPageIndex );
		}

		RefreshMenuState();
	}

	/// <summary>
	/// Removes ads up front when the target page has none, blocks input, and starts a screen
	/// transition with this object as receiver. Both callbacks are looked up by method name, so
	/// renaming SwitchingPageScreenTransitionCallback or SwitchingPageScreenStartLoadingCallback
	/// breaks the page change. The completion callback is registered after the transition is
	/// started.
	/// </summary>
	protected void InitiateSwitchingFace()
	{
		if ( !MenuPageDisplaysAd_[(int)currentMenuState_] )
		{
			PluginsController.Instance_.RemoveAds();
		}

		IgnoreInput_ = true;
		ScreenTransitionManager.Instance_.InitiateTransition( this, "SwitchingPageScreenTransitionCallback", false, 0f );
		ScreenTransitionManager.Instance_.ReplaceOnCompletionCallback( this, "SwitchingPageScreenStartLoadingCallback", false, 0f );
	}

	/// <summary>
	/// First transition callback: reactivates this object, swaps to the requested page and
	/// refreshes it. It also resets the game manager's completed-loading state, which
	/// UpdateLoadingGauge reads.
	/// </summary>
	protected void SwitchingPageScreenTransitionCallback()
	{
		gameObject.SetActive( true );
		SetActiveMenuPage( currentMenuState_ );
		ClawGameManager.Instance_.ResetCompletedLoadingAsync();
	}

	/// <summary>
	/// Public: decides the ad for the current page. Pages flagged for ads fetch and show the top
	/// ad, except the first title check, which clears firstTitleAdDisplay_ and shows nothing. Pages
	/// without ads remove them.
	/// </summary>
	public void ShowHideAdOnPageChange()
	{
		if (MenuPageDisplaysAd_[(int)currentMenuState_])
		{
			bool displayAd = true;

			if ( (int)MenuState.Title == (int)currentMenuState_ && firstTitleAdDisplay_ )
			{
				displayAd = false;
				firstTitleAdDisplay_ = false;
			}

			if ( displayAd )
			{
				PluginsController.Instance_.FetchAndDisplayTopAd();
			}
		}
		else
		{
			// always remove add by default!
			PluginsController.Instance_.RemoveAds();
		}
	}

	/// <summary>
	/// Completion callback of the page transition: settles ads, unblocks input, then runs per-page
	/// follow-ups. Input is released before the StageSelect branch, whose sequence step blocks it
	/// again.
	/// </summary>
	protected void SwitchingPageScreenStartLoadingCallback()
	{
		ShowHideAdOnPageChange();
		IgnoreInput_ = false;
		switch ( currentMenuState_ )
		{
			case MenuState.LoadingScreen:
			{
				// Loads only when a stage was chosen; activeStage_ is set by
				// StageSelectStageButton or the ActiveStage_ setter.
				if ( ClawStage.StageType.Undefined != activeStage_ )
				{
					BeginLoadingStage();
				}

				break;
			}

			case MenuState.StageSelect:
			{
				// A pending unlock sequence waits in Beginning until this point, so advancing here
				// starts it at ExpandingRoad. Otherwise the login bonus window opens if today's
				// bonus has not been received.
				if ( StageUnlockedSequenceState.Undefined != stageUnlockedSequenceState_ )
				{
					AdvanceStageUnlockedSequenceState();
				}
				else
				{
					bool receivedTodaysLoginBonus = LoginBonus.ReceivedTodaysLoginBonus();

					if ( !receivedTodaysLoginBonus )
					{
						ClawWindowController.Instance_.OpenWindow( ClawWindowController.WindowState.LoginBonus );
					}
				}

				break;
			}
		}
	}

	/// <summary>
	/// World-slide state shared by InitiateSwitchingWorlds and UpdateSwitchingWorlds. A neighbour
	/// left Undefined means there is no world on that side, so nothing slides in from there.
	/// </summary>
	protected ClawStage.WorldType switchingWorldsCentreWorld_	= ClawStage.WorldType.Undefined;
	protected ClawStage.WorldType switchingWorldsLeftWorld_	= ClawStage.WorldType.Undefined;
	protected ClawStage.WorldType switchingWorldsRightWorld_	= ClawStage.WorldType.Undefined;
	protected bool  switchingWorlds_			= false;
	protected float switchingWorldsTimer_		= 0f;
	protected bool  switchingWorldsUp_			= false;
	/// <summary>
	/// Local x offsets where a neighbouring world waits off to the side before sliding to 0.
	/// </summary>
	protected const float WorldRightOffsetX_		= 600f;
	protected const float WorldLeftOffsetX_		= -600f;
	protected UIButton stageSelectLeftButton_ = null;
	protected UIButton stageSelectRightButton_ = null;
	protected UIPanel stageSelectLeftButtonPanel_ = null;
	protected UIPanel stageSelectRightButtonPanel_ = null;
	protected TweenAlpha stageSelectLeftButtonTweenAlpha_ = null;
	protected TweenAlpha stageSelectRightButtonTweenAlpha_ = null;
	protected const float stageSelectLeftRightAlphaFadeDuration_ = 0.25f;

	/// <summary>
	/// The world shown on the map. InitiateSwitchingWorlds and SwitchToDisplayingCurrentWorld set
	/// it; RefreshDisplayedWorld and the world buttons read it.
	/// </summary>
	protected ClawStage.WorldType displayingWorld_;
	/// <summary>
	/// Per-stage lookups built by Setup and indexed by StageType value; stageSelectRoadIcon_ holds
	/// null for the first stage of each world.
	/// </summary>
	protected UISprite[,] stageSelectRankStars_					= new UISprite[(int)ClawStage.StageType.StageTypes, ClawRank.RankCount_];
	protected GameObject[] stageSelectIcons_					= new GameObject[(int)ClawStage.StageType.StageTypes];
	protected GameObject[] stageSelectRoadIcon_					= new GameObject[(int)ClawStage.StageType.StageTypes];
	protected UILabel[] stageSelectNewIcons_					= new UILabel[(int)ClawStage.StageType.StageTypes];
	protected UILabel[] stageSelectStageNameLabels_				= new UILabel[(int)ClawStage.StageType.StageTypes];
	protected Transform[] worldTransforms_						= new Transform[(int)ClawStage.WorldType.WorldTypes];
	protected UILabel stageSelectRepairKitsLabel_				= null;
	protected UISlider stageSelectLifeGauge_					= null;
	/// <summary>
	/// Life gauge animation state for UpdateLifeGaugeContinuous: start value, elapsed seconds and a
	/// one-second duration.
	/// </summary>
	protected bool updatingLifeGaugeContinuous_					= false;
	protected float updatingLifeGaugeContinuousTimer_			= 0f;
	protected const float UpdatingLifeGaugeContinuousDuration_	= 1f;
	protected float oldLifeGaugeValue_							= 0f;
	protected StageUnlockedSequenceState stageUnlockedSequenceState_ = StageUnlockedSequenceState.Undefined;
	protected AutoHideParticle[] stageUnlockParticleChild_		= null;
	protected AutoHideParticleParent stageUnlockParticleParent_	= null;
	protected AutoHideParticle[] worldClearParticleChild_		= null;
	protected AutoHideParticleParent worldClearParticleParent_	= null;
	/// <summary>
	/// Index of the road icon being grown during the unlock wait, or
	/// StageClearUnselectedRoadIconIndex_ (-1) when no road should be scaled.
	/// </summary>
	protected int stageClearActiveRoadIconIndex_				= -1;
	protected TweenScale stageUnlockedIconTweenScale_			= null;
	protected const float StageClearScaleInIconTweenDuration_	= 1f;
	protected const int StageClearUnselectedRoadIconIndex_		= -1;

	/// <summary>
	/// Prepares a slide from centreWorld to its neighbour on the right (up) or left (down). Only
	/// the centre and that neighbour stay visible, placed at 0 and at plus or minus 600.
	/// displayingWorld_ becomes the neighbour at once, so the buttons refreshed at the end of the
	/// slide match the destination. Example: a centre at index 1 going up makes index 2 the right
	/// world at x 600. At the last world going up, or index 0 going down, the neighbour and
	/// displayingWorld_ stay Undefined.
	/// </summary>
	protected void InitiateSwitchingWorlds( ClawStage.WorldType centreWorld, bool switchingWorldsUp )
	{
		switchingWorlds_			= true;
		switchingWorldsTimer_		= 0f;
		switchingWorldsUp_			= switchingWorldsUp;
		switchingWorldsLeftWorld_	= ClawStage.WorldType.Undefined;
		switchingWorldsRightWorld_	= ClawStage.WorldType.Undefined;
		switchingWorldsCentreWorld_	= centreWorld;
		// previousWorldInt stays an int, so a centre at index 0 gives -1 and is rejected by the >=
		// 0 test before any cast.
		ClawStage.WorldType nextWorld = switchingWorldsCentreWorld_ + 1;
		int previousWorldInt = (int)switchingWorldsCentreWorld_ - 1;

		if ( switchingWorldsUp )
		{
			if ( ClawStage.WorldType.WorldTypes != nextWorld )
			{
				switchingWorldsRightWorld_ = nextWorld;
			}

			displayingWorld_ = switchingWorldsRightWorld_;
		}
		else
		{
			if ( previousWorldInt >= 0 )
			{
				switchingWorldsLeftWorld_ = (ClawStage.WorldType)previousWorldInt;
			}

			displayingWorld_ = switchingWorldsLeftWorld_;
		}

		// The centre falls into the last branch and is placed at 0, as are the hidden worlds.
		for ( int i = 0; i < (int)ClawStage.WorldType.WorldTypes; ++i )
		{
			ClawStage.WorldType world = (ClawStage.WorldType)i;
			bool worldVisible = ( world == switchingWorldsCentreWorld_ ) || ( world == switchingWorldsLeftWorld_ ) || ( world == switchingWorldsRightWorld_ );
			worldTransforms_[i].gameObject.SetActive( worldVisible );

			if ( world == switchingWorldsLeftWorld_ )
			{
				Utility.SetLocalTransPosX( worldTransforms_[i], WorldLeftOffsetX_ );
			}
			else if ( world == switchingWorldsRightWorld_ )
			{
				Utility.SetLocalTransPosX( worldTransforms_[i], WorldRightOffsetX_ );
				displayingWorld_ = switchingWorldsRightWorld_;
			}
			else
			{
				Utility.SetLocalTransPosX( worldTransforms_[i], 0f );
			}
		}

		// Input stays blocked until UpdateSwitchingWorlds finishes the slide.
		IgnoreInput_ = true;
	}

	/// <summary>
	/// Advances the slide by real frame time. On the last step the timer is clamped to the
	/// duration, so that frame places every world at its end position (k = 1) before the flag check
	/// below. Example: duration 0.5 s and timer 0.25 s give a raw k of 0.5 before easing. Going up,
	/// the centre moves from 0 toward -600 while the right world moves from 600 toward 0.
	/// </summary>
	protected void UpdateSwitchingWorlds()
	{
		if ( !switchingWorlds_ )
		{
			return;
		}

		switchingWorldsTimer_ += RealTime.deltaTime;

		if ( switchingWorldsTimer_ >= SwitchingWorldsDuration_ )
		{
			switchingWorldsTimer_ = SwitchingWorldsDuration_;
			switchingWorlds_ = false;
		}

		float switchingK = switchingWorldsTimer_ / SwitchingWorldsDuration_;
		switchingK = TweenExt.EaseInOut( switchingK, false );

		if ( switchingWorldsUp_ )
		{
			float centreX = TweenExt.OverrunLerp( 0f, WorldLeftOffsetX_, switchingK );
			Utility.SetLocalTransPosX( worldTransforms_[(int)switchingWorldsCentreWorld_], centreX );

			if ( ClawStage.WorldType.Undefined != switchingWorldsRightWorld_ )
			{
				float rightX = TweenExt.OverrunLerp( WorldRightOffsetX_, 0f, switchingK );
				Utility.SetLocalTransPosX( worldTransforms_[(int)switchingWorldsRightWorld_], rightX );
			}
		}
		else
		{
			float centreX = TweenExt.OverrunLerp( 0f, WorldRightOffsetX_, switchingK );
			Utility.SetLocalTransPosX( worldTransforms_[(int)switchingWorldsCentreWorld_], centreX );

			if ( ClawStage.WorldType.Undefined != switchingWorldsLeftWorld_ )
			{
				float leftX = TweenExt.OverrunLerp( WorldLeftOffsetX_, 0f, switchingK );
				Utility.SetLocalTransPosX( worldTransforms_[(int)switchingWorldsLeftWorld_], leftX );
			}
		}

		// After the slide, RefreshDisplayedWorld shows only displayingWorld_ with every world back
		// at x 0. During an unlock sequence, input stays blocked and the sequence moves on, since
		// this slide was its panning step.
		if ( !switchingWorlds_ )
		{
			RefreshDisplayedWorld( false );

			if ( StageUnlockedSequenceState.Undefined == stageUnlockedSequenceState_ )
			{
				IgnoreInput_ = false;
			}
			else
			{
				AdvanceStageUnlockedSequenceState();
			}
		}
	}

	/// <summary>
	/// Updates the left and right buttons (animated unless instant), then shows only
	/// displayingWorld_ with every world at x 0.
	/// </summary>
	protected void RefreshDisplayedWorld( bool instant )
	{
		RefreshEnabledWorldSelectButtons( instant );

		for ( int i = 0; i < (int)ClawStage.WorldType.WorldTypes; ++i )
		{
			ClawStage.WorldType world = (ClawStage.WorldType)i;
			worldTransforms_[i].gameObject.SetActive( displayingWorld_ == world );
			Utility.SetLocalTransPosX( worldTransforms_[i], 0f );
		}
	}

	/// <summary>
	/// The English logo and body show only for English; any other language shows the Japanese pair.
	/// </summary>
	protected void RefreshTitleScreen()
	{
		ClawGameManager.Language lang = ClawGameManager.Instance_.ActiveLanguage_;
		bool isEnglish = ( ClawGameManager.Language.English == lang );
		titleLogoEn_.SetActive( isEnglish );
		titleLogoJp_.SetActive( !isEnglish );
		titleBodyEn_.SetActive( isEnglish );
		titleBodyJp_.SetActive( !isEnglish );
	}

	/// <summary>
	/// Left is off at W1; right is off at W6 or when the next world is locked. The instant path
	/// stops any running fade so it cannot overwrite the alpha set here. The animated path treats
	/// the button's isEnabled as the previous state and fades only on a change, from 1 to 0 or from
	/// 0 to 1 over 0.25 s.
	/// </summary>
	protected void RefreshEnabledWorldSelectButtons( bool instant )
	{
		bool leftEnabled = ( ClawStage.WorldType.W1 != displayingWorld_ );
		bool rightEnabled = ( ClawStage.WorldType.W6 != displayingWorld_ );
		ClawStage.WorldType nextWorld = displayingWorld_ + 1;

		if ( !ClawStage.WorldIsUnlocked( nextWorld ) )
		{
			rightEnabled = false;
		}

		if ( instant )
		{
			if ( null != stageSelectLeftButtonTweenAlpha_ )
			{
				stageSelectLeftButtonTweenAlpha_.enabled = false;
			}

			if ( null != stageSelectRightButtonTweenAlpha_ )
			{
				stageSelectRightButtonTweenAlpha_.enabled = false;
			}

			if ( leftEnabled )
			{
				stageSelectLeftButton_.isEnabled = true;
				stageSelectLeftButtonPanel_.alpha = 1f;
			}
			else
			{
				stageSelectLeftButton_.isEnabled = false;
				stageSelectLeftButtonPanel_.alpha = 0f;
			}

			if ( rightEnabled )
			{
				stageSelectRightButton_.isEnabled = true;
				stageSelectRightButtonPanel_.alpha = 1f;
			}
			else
			{
				stageSelectRightButton_.isEnabled = false;
				stageSelectRightButtonPanel_.alpha = 0f;
			}
		}
		else
		{
			if ( !leftEnabled && stageSelectLeftButton_.isEnabled )
			{
				stageSelectLeftButton_.isEnabled = false;
				stageSelectLeftButtonPanel_.alpha = 1f;
				stageSelectLeftButtonTweenAlpha_ = TweenAlpha.Begin( stageSelectLeftButtonPanel_.gameObject, stageSelectLeftRightAlphaFadeDuration_, 0f );
			}
			else if ( leftEnabled && !stageSelectLeftButton_.isEnabled )
			{
				stageSelectLeftButton_.isEnabled = true;
				stageSelectLeftButtonPanel_.alpha = 0f;
				stageSelectLeftButtonTweenAlpha_ = TweenAlpha.Begin( stageSelectLeftButtonPanel_.gameObject, stageSelectLeftRightAlphaFadeDuration_, 1f );
			}

			if ( !rightEnabled && stageSelectRightButton_.isEnabled )
			{
				stageSelectRightButton_.isEnabled = false;
				stageSelectRightButtonPanel_.alpha = 1f;
				stageSelectRightButtonTweenAlpha_ = TweenAlpha.Begin( stageSelectRightButtonPanel_.gameObject, stageSelectLeftRightAlphaFadeDuration_, 0f );
			}
			else if ( rightEnabled && !stageSelectRightButton_.isEnabled )
			{
				stageSelectRightButton_.isEnabled = true;
				stageSelectRightButtonPanel_.alpha = 0f;
				stageSelectRightButtonTweenAlpha_ = TweenAlpha.Begin( stageSelectRightButtonPanel_.gameObject, stageSelectLeftRightAlphaFadeDuration_, 1f );
			}
		}
	}

	/// <summary>
	/// Public: rebuilds the whole map from saved data for each stage. Locked stages are hidden.
	/// Unlocked ones show a NEW label while unplayed, their map name, their rank stars and the road
	/// leading to them. The icon's scale is not touched, so a stage shrunk by
	/// BeginStageUnlockedSequence stays small here until the sequence enlarges it.
	/// </summary>
	public void RefreshStageSelectScreen()
	{
		for ( int i = 0; i < (int)ClawStage.StageType.StageTypes; ++i )
		{
			bool stageUnlocked = (bool)ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.UnlockedStage, i );
			stageSelectIcons_[i].SetActive( stageUnlocked );
			if ( stageUnlocked )
			{
				bool stagePlayed = (bool)ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.PlayedStage, i );
				stageSelectNewIcons_[i].gameObject.SetActive( !stagePlayed );

				stageSelectStageNameLabels_[i].text = ClawStage.GetStageDisplayName( (ClawStage.StageType)i, ClawStage.StageDisplayNameType.Map );

				bool stageCleared = (bool)ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.ClearedStage, i );
				int achievedScore = (int)ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.BestScore, i );
				int targetScore = ClawStage.StageTypeData_[i].targetScore_;
				// Stars below the rank are filled: with a rank of 2, stars 0 and 1 get the filled
				// color and the rest the empty one.
				int rankAchieved = ClawRank.DetermineRankFromAchievedScoreAndTargetScore( achievedScore, targetScore, stageCleared );

				for ( int j = 0; j < ClawRank.RankCount_; ++j )
				{
					if ( rankAchieved > j )
					{
						stageSelectRankStars_[i, j].color = FilledStarColorStageSelect_;
					}
					else
					{
						stageSelectRankStars_[i, j].color = EmptyStarColorStageSelect_;
					}
				}
			}
			bool showRoadIcon = false; //Assumption: only road icons leading to unlocked stages cause this

			if ( stageUnlocked )
			{
				showRoadIcon = true;

				// While an unlock sequence is pending, the road into the stage it will reveal
				// stays hidden so the ExpandingRoad step can grow it from zero height.
				if ( ShowingStageClearSequence_ )
				{
					int nextStageTypeCachedInt = (int)nextStageTypeCached_;

					if ( i == nextStageTypeCachedInt )
					{
						showRoadIcon = false;
					}
				}
			}

			if ( null != stageSelectRoadIcon_[i] )
			{
				stageSelectRoadIcon_[i].SetActive( showRoadIcon );
			}
		}

		// Finishes by showing the displayed world instantly, updating the repair kit count and
		// snapping the life gauge to ArmHP_. Any running gauge animation is cancelled, so
		// BeginUpdatingLifeGaugeContinuous must be called after this refresh to animate.
		RefreshDisplayedWorld( true );
		UpdateRepairKitsLabel();
		SetLifeGaugeDirect( ClawGameManager.Instance_.ArmHP_ );
		CancelUpdatingLifeGaugeContinuous();
	}

	public void UpdateRepairKitsLabel()
	{
		// Shows the count with an "x" in front: 3 kits reads "x3".
		stageSelectRepairKitsLabel_.text = "x" + ClawGameManager.Instance_.RepairKitCount_;
	}

	/// <summary>
	/// Public: stores the score breakdown shown by RefreshStageClearedScreen; call before switching
	/// to the StageCleared state.
	/// </summary>
	public void CacheDataForStageClearedScreen( int sinnersCaught, int tastePoints, int orderBonus, int armDamageBonus, int totalScore )
	{
		sinnersCaughtCached_	= sinnersCaught;
		tastePointsCached_		= tastePoints;
		orderBonusCached_		= orderBonus;
		armDamageBonusCached_	= armDamageBonus;
		totalScoreCached_		= totalScore;
	}

	/// <summary>
	/// Public: stores whether this clear unlocked something for the first time, which decides in
	/// RefreshStageClearedScreen whether the unlock sequence starts.
	/// </summary>
	public void CachedFirstTimeUnlockedForStageClearedScreen( bool firstTimeUnlocked )
	{
		firstTimeUnlockedCached_ = firstTimeUnlocked;
	}

	/// <summary>
	/// Fills the cleared page for the game manager's current stage, which must be defined because
	/// it indexes StageTypeData_. The rank comes from the cached total with cleared forced true,
	/// and the stars and remark follow that rank. Two labels list five localized row titles beside
	/// the five cached values, one per line, so the rows line up.
	/// </summary>
	protected void RefreshStageClearedScreen()
	{
		ClawStage.StageType currentStage = ClawGameManager.Instance_.CurrentStage_;
		int currentStageInt = (int)currentStage;
		int targetScore = ClawStage.StageTypeData_[currentStageInt].targetScore_;
		int rankAchieved = ClawRank.DetermineRankFromAchievedScoreAndTargetScore( totalScoreCached_, targetScore, true );

		for ( int i = 0; i < ClawRank.RankCount_; ++i )
		{
			if ( rankAchieved > i )
			{
				clearedRankStars_[i].color = FilledStarColorStageCleared_;
			}
			else
			{
				clearedRankStars_[i].color = EmptyStarColorStageCleared_;
			}
		}

		clearedBossQuoteLabel_.text = ClawRank.ChooseClearRemark( rankAchieved );

		string scoreLine1 = Localization.Get( "StageClear01" );
		string scoreLine2 = Localization.Get( "StageClear02" );
		string scoreLine3 = Localization.Get( "StageClear03" );
		string scoreLine4 = Localization.Get( "StageClear04" );
		string scoreLine5 = Localization.Get( "StageClear05" );
		string sinnersCaughtStr		= sinnersCaughtCached_.ToString();
		string tastePointsStr		= tastePointsCached_.ToString();
		string orderBonusStr		= orderBonusCached_.ToString();
		string armDamageBonusStr	= armDamageBonusCached_.ToString();
		string totalScoreStr		= totalScoreCached_.ToString();
		scoreContentLabel_.text = scoreLine1 + "\n" + scoreLine2 + "\n" + scoreLine3 + "\n" + scoreLine4 + "\n" + scoreLine5 + "\n";
		scoreContentValuesLabel_.text = sinnersCaughtStr + "\n" + tastePointsStr + "\n" + orderBonusStr + "\n" + armDamageBonusStr + "\n" + totalScoreStr + "\n";

		// The next stage is available only when it exists (is not StageTypes) and is already
		// marked unlocked in the save data. nextStageTypeCached_ is stored either way, so after
		// the final stage it holds StageTypes, which OnPressStageClearNextButton rejects.
		ClawStage.StageType nextStage = currentStage + 1;
		bool nextStageAvailable = ( ClawStage.StageType.StageTypes != nextStage );

		if ( nextStageAvailable )
		{
			bool nextStageUnlocked = (bool)ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.UnlockedStage, (int)nextStage );

			if ( !nextStageUnlocked )
			{
				nextStageAvailable = false;
			}
		}

		nextStageButton_.isEnabled = nextStageAvailable;
		nextStageTypeCached_ = nextStage;
		// The map switches now to the current stage's world, so the stage-select page opens on it.
		SwitchToDisplayingCurrentWorld();

		// The unlock sequence starts only for a first-time unlock of an available, non-order next
		// stage. A world-clear effect is queued by recording the stage's world when the stage is
		// marked to unlock a new world or is M6_6. Otherwise clearedWorldTypeCached_ stays
		// Undefined and the sequence ends once the icon appears.
		if ( firstTimeUnlockedCached_ )
		{
			clearedWorldTypeCached_ = ClawStage.WorldType.Undefined;
			bool orderStage = ClawStage.StageTypeData_[currentStageInt].orderStage_;

			if ( nextStageAvailable && !orderStage )
			{
				BeginStageUnlockedSequence();

				if ( ClawStage.StageTypeData_[currentStageInt].clearToUnlockNewWorld_ || ClawStage.StageType.M6_6 == currentStage )
				{
					clearedWorldTypeCached_ = ClawStage.StageTypeData_[currentStageInt].world_;
				}
			}
		}
	}

	/// <summary>
	/// Arms the sequence in Beginning without starting it: the next stage's icon is hidden and
	/// shrunk to the minimal tween scale. The first advance comes when the stage-select page
	/// transition completes.
	/// </summary>
	protected void BeginStageUnlockedSequence()
	{
		stageUnlockedSequenceState_ = StageUnlockedSequenceState.Beginning;
		stageClearActiveRoadIconIndex_ = StageClearUnselectedRoadIconIndex_;
		int nextStageTypeCachedInt = (int)nextStageTypeCached_;

		stageSelectIcons_[nextStageTypeCachedInt].transform.localScale = Defines.TweenMinimalScale_;
		stageSelectIcons_[nextStageTypeCachedInt].SetActive( false );
	}

	/// <summary>
	/// Puts the sequence back to idle and releases input.
	/// </summary>
	protected void EndStageUnlockedSequence()
	{
		IgnoreInput_ = false;
		stageUnlockedSequenceState_ = StageUnlockedSequenceState.Undefined;
	}

	/// <summary>
	/// Steps the unlock sequence by incrementing the enum, so StageUnlockedSequenceState's order is
	/// the step order. Each step either moves on at once or hands the next advance to a timer
	/// (UpdateStageUnlockedWait), a tween or particle callback named by string, or the end of a
	/// world slide. ShowingNewWorldWindow only opens a window and does not advance by itself; this
	/// method is public, so code outside the class can take that step.
	/// </summary>
	public void AdvanceStageUnlockedSequenceState()
	{
		stageUnlockedSequenceState_++;
		int nextStageTypeCachedInt = (int)nextStageTypeCached_;

		switch ( stageUnlockedSequenceState_ )
		{
			// Grows the road into the new stage from zero height over
			// StageClearExpandingRoadDuration_. A first-in-world stage has no road, so this step
			// is skipped by recursing straight into ShowingNewStageEffect.
			case StageUnlockedSequenceState.ExpandingRoad:
			{
				IgnoreInput_ = true;

				if ( null != stageSelectRoadIcon_[nextStageTypeCachedInt] )
				{
					stageSelectRoadIcon_[nextStageTypeCachedInt].SetActive( true );
					stageClearActiveRoadIconIndex_ = nextStageTypeCachedInt;
					Utility.SetScaleY( stageSelectRoadIcon_[stageClearActiveRoadIconIndex_].transform, 0f );

					BeginStageUnlockedWait( StageClearExpandingRoadDuration_ );
				}
				else
				{
					AdvanceStageUnlockedSequenceState();
				}

				break;
			}

			case StageUnlockedSequenceState.ShowingNewStageEffect:
			{
				// Road scaling stops here. The particles move to the icon's world position, and
				// the wait before enlarging begins.
				stageClearActiveRoadIconIndex_ = StageClearUnselectedRoadIconIndex_;
				Vector3 stageUnlockedIconTransPos = stageSelectIcons_[nextStageTypeCachedInt].transform.position;

				Utility.SetTransPosX( stageUnlockParticleParent_.transform, stageUnlockedIconTransPos.x );
				Utility.SetTransPosY( stageUnlockParticleParent_.transform, stageUnlockedIconTransPos.y );
				stageUnlockParticleParent_.Active_ = true;
				BeginStageUnlockedWait( StageClearShowingNewStageEffectWaitUntilEnlargingStageIconDuration_ );

				break;
			}

			case StageUnlockedSequenceState.EnlargingStageIcon:
			{
				// The icon becomes visible at minimal scale and tweens to normal scale; when the
				// tween finishes it calls AdvanceStageUnlockedSequenceState by name on this
				// object.
				stageSelectIcons_[nextStageTypeCachedInt].SetActive( true );
				stageUnlockedIconTweenScale_					= TweenScale.Begin( stageSelectIcons_[nextStageTypeCachedInt], StageClearScaleInIconTweenDuration_, Defines.TweenNormalScale_ );
				stageUnlockedIconTweenScale_.eventReceiver		= gameObject;
				stageUnlockedIconTweenScale_.callWhenFinished	= "AdvanceStageUnlockedSequenceState";
				stageUnlockedIconTweenScale_.method				= UITweener.Method.EaseInOut;

				break;
			}

			case StageUnlockedSequenceState.ShowingNewWorldEffect:
			{
				// No world was cleared, so the sequence ends once the new stage is shown.
				if ( ClawStage.WorldType.Undefined == clearedWorldTypeCached_ )
				{
					EndStageUnlockedSequence(); //Sanity check
				}
				else
				{
					worldClearParticleParent_.Active_ = true;
					worldClearParticleParent_.SetOnCompletionCallback( this, "AdvanceStageUnlockedSequenceState", 0f );
				}

				break;
			}

			case StageUnlockedSequenceState.ShowingNewWorldWindow:
			{
				ClawWindowController.Instance_.OpenWindow( ClawWindowController.WindowState.StageClear );

				break;
			}

			// Ends if the cleared world is the last (cleared index + 1 equals WorldTypes).
			// Otherwise the stage after the one just revealed is hidden and shrunk, and the map
			// slides right by one world. When the slide ends, it calls back here and reaches
			// StageUnlockedSequenceStates.
			case StageUnlockedSequenceState.PanningCameraToNextWorld:
			{
				bool clearedFinalWorld = ( (int)ClawStage.WorldType.WorldTypes == ( (int)clearedWorldTypeCached_ + 1 ) );

				if ( clearedFinalWorld )
				{
					EndStageUnlockedSequence(); //Sanity check
				}
				else
				{
					stageSelectIcons_[nextStageTypeCachedInt + 1].transform.localScale = Defines.TweenMinimalScale_;
					stageSelectIcons_[nextStageTypeCachedInt + 1].SetActive( false );
					InitiateSwitchingWorlds( displayingWorld_, true );
				}

				break;
			}

			// Restarts for that stage: after the reset to Beginning, the immediate advance enters
			// ExpandingRoad, which goes straight on to the new-stage effect if the stage has no
			// road. clearedWorldTypeCached_ is cleared so this second pass ends at
			// ShowingNewWorldEffect.
			case StageUnlockedSequenceState.StageUnlockedSequenceStates:
			{
				//Begin the sequence again for the stage after the one just unlocked:
				nextStageTypeCached_ = nextStageTypeCached_ + 1;
				clearedWorldTypeCached_ = ClawStage.WorldType.Undefined;
				BeginStageUnlockedSequence();
				AdvanceStageUnlockedSequenceState();

				break;
			}
		}
	}

	protected float stageUnlockedWaitTimer_		= 0f;
	protected float stageUnlockedWaitDuration_	= 0f;
	protected bool stageUnlockedWaiting_		= false;

	/// <summary>
	/// Starts a timed wait that UpdateStageUnlockedWait counts in real time and ends with one
	/// AdvanceStageUnlockedSequenceState call.
	/// </summary>
	protected void BeginStageUnlockedWait( float duration )
	{
		stageUnlockedWaitDuration_	= duration;
		stageUnlockedWaitTimer_		= 0f;
		stageUnlockedWaiting_		= true;
	}

	/// <summary>
	/// Runs each frame. It scales the active road icon for this frame first, so the road reaches
	/// full height, then advances the sequence when the timer passes the duration.
	/// </summary>
	protected void UpdateStageUnlockedWait()
	{
		if ( stageUnlockedWaiting_ )
		{
			stageUnlockedWaitTimer_ += RealTime.deltaTime;

			if ( StageClearUnselectedRoadIconIndex_ != stageClearActiveRoadIconIndex_ )
			{
				// Example: duration 0.5 s and timer 0.25 s give 0.5 before smoothing. The clamp
				// keeps the road from going past full height on the last frame.
				float progressK = stageUnlockedWaitTimer_ / stageUnlockedWaitDuration_;
				progressK = Mathf.Clamp( progressK, 0f, 1f );
				progressK = TweenExt.SmoothStep( progressK );
				Utility.SetScaleY( stageSelectRoadIcon_[stageClearActiveRoadIconIndex_].transform, progressK );
			}

			// The test is strictly greater, so a wait always runs past its duration before
			// advancing; the timer runs whether or not a road is being scaled.
			if ( stageUnlockedWaitTimer_ > stageUnlockedWaitDuration_ )
			{
				stageUnlockedWaiting_ = false;
				AdvanceStageUnlockedSequenceState();
			}
		}
	}

	/// <summary>
	/// Leaves displayingWorld_ unchanged when no stage is current.
	/// </summary>
	protected void SwitchToDisplayingCurrentWorld()
	{
		//Set UI's local var with the global:
		ClawStage.StageType currentStage = ClawGameManager.Instance_.CurrentStage_;

		if ( ClawStage.StageType.Undefined != currentStage )
		{
			int currentStageInt = (int)currentStage;
			ClawStage.WorldType currentWorld = ClawStage.StageTypeData_[currentStageInt].world_;
			displayingWorld_ = currentWorld;
			RefreshDisplayedWorld( true );
		}
	}

	/// <summary>
	/// Divides by 100 for the slider, so 75 shows as 0.75.
	/// </summary>
	protected void SetLifeGaugeDirect( float life )
	{
		float lifeValueForGauge = life / 100f;
		stageSelectLifeGauge_.value = lifeValueForGauge;
	}

	/// <summary>
	/// Public: animates the map's life gauge from oldValue to the current ArmHP_ over
	/// UpdatingLifeGaugeContinuousDuration_. Call it after any RefreshStageSelectScreen, because
	/// that refresh cancels it.
	/// </summary>
	public void BeginUpdatingLifeGaugeContinuous( float oldValue )
	{
		oldLifeGaugeValue_ = oldValue;
		updatingLifeGaugeContinuous_ = true;
		updatingLifeGaugeContinuousTimer_ = 0f;
	}

	protected void CancelUpdatingLifeGaugeContinuous()
	{
		updatingLifeGaugeContinuous_ = false;
	}

	/// <summary>
	/// ArmHP_ is read every frame, so a change during the animation is followed. Example: from 40
	/// to 80, k = 0 shows 40 (gauge 0.4) and k = 1 shows 80 (gauge 0.8). The timer is clamped on
	/// the last frame, so the gauge ends exactly on ArmHP_.
	/// </summary>
	protected void UpdateLifeGaugeContinuous()
	{
		if ( !updatingLifeGaugeContinuous_ )
		{
			return;
		}

		updatingLifeGaugeContinuousTimer_ += RealTime.deltaTime;

		if ( updatingLifeGaugeContinuousTimer_ >= UpdatingLifeGaugeContinuousDuration_ )
		{
			updatingLifeGaugeContinuousTimer_ = UpdatingLifeGaugeContinuousDuration_;
			updatingLifeGaugeContinuous_ = false;
		}

		float continuousK = updatingLifeGaugeContinuousTimer_ / UpdatingLifeGaugeContinuousDuration_;
		continuousK = Mathf.Clamp( continuousK, 0f, 1f );
		continuousK = TweenExt.SmoothStep( continuousK );
		float lifeToDisplay = Mathf.Lerp( oldLifeGaugeValue_, ClawGameManager.Instance_.ArmHP_, continuousK );
		SetLifeGaugeDirect( lifeToDisplay );
	}

	/// <summary>
	/// Brings the options page labels and the Twitter menu in line with the saved settings.
	/// </summary>
	protected void RefreshOptionsScreen()
	{
		RefreshLanguageOptionDisplay();
		UpdateBgmOptionDisplay();
		UpdateSeOptionDisplay();
		PluginsController.Instance_.UpdateTwitterMenu();
	}

	protected void RefreshLanguageOptionDisplay()
	{
		activeLanguageLabel_.text = Localization.Get( "LanguageName" );
	}

	/// <summary>
	/// The label reads ON or OFF from the saved music flag.
	/// </summary>
	protected void UpdateBgmOptionDisplay()
	{
		string onOffStr = "OFF";
		bool isMusicOn = (bool)ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.OptionMusicOn, 0 );

		if ( isMusicOn )
		{
			onOffStr = "ON";
		}

		activeBGMLabel_.text = onOffStr;
	}

	protected void UpdateSeOptionDisplay()
	{
		string onOffStr = "OFF";
		bool isSEOn = (bool)ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.OptionSoundEffectsOn, 0 );

		if ( isSEOn )
		{
			onOffStr = "ON";
		}

		activeSELabel_.text = onOffStr;
	}

	/// <summary>
	/// Toggles the saved music flag, flushes it to storage and updates the label. It then starts
	/// the menu music or stops music to match.
	/// </summary>
	protected void OnClickOptionBGM()
	{
		bool isMusicOn = (bool)ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.OptionMusicOn, 0 );
		isMusicOn = !isMusicOn;
		ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.OptionMusicOn, isMusicOn, 0, false );
		ClawSaveManager.Flush();
		UpdateBgmOptionDisplay();

		if ( isMusicOn )
		{
			ClawGameManager.Instance_.PlayBGM( SoundManager.BGMType.Menu );
		}
		else
		{
			ClawGameManager.Instance_.StopBGM();
		}
	}

	/// <summary>
	/// Same toggle for sound effects; the new setting takes effect through the game manager's NGUI
	/// sound volume update.
	/// </summary>
	protected void OnClickOptionSE()
	{
		bool isSEOn = (bool)ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.OptionSoundEffectsOn, 0 );
		isSEOn = !isSEOn;
		ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.OptionSoundEffectsOn, isSEOn, 0, false );
		ClawSaveManager.Flush();
		UpdateSeOptionDisplay();
		ClawGameManager.Instance_.UpdateNGUISoundVolume();
	}

	/// <summary>
	/// Flips between English and Japanese, with any non-English value becoming English. It saves
	/// and flushes the choice, asks the game manager to apply the NGUI language, and redraws the
	/// options page so its language label is fetched again.
	/// </summary>
	protected void OnClickLanguageButton()
	{
		//Get current language for modification:
		ClawGameManager.Language lang = ClawGameManager.Instance_.ActiveLanguage_;
		ClawGameManager.Language newLang = ClawGameManager.Language.English;

		if ( ClawGameManager.Language.English == lang )
		{
			newLang = ClawGameManager.Language.Japanese;
		}
		else
		{
			newLang = ClawGameManager.Language.English;
		}

		ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.Language, (int)newLang, 0, false );
		ClawSaveManager.Flush();

		ClawGameManager.Instance_.SetNGUILanguageBasedOnSystemLanguage();
		RefreshOptionsScreen();
	}

	/// <summary>
	/// Loads activeStage_ through the game manager; reached from the loading page's transition
	/// completion.
	/// </summary>
	protected void BeginLoadingStage()
	{
		ClawGameManager.Instance_.LoadStage( activeStage_, false, false );
	}

	protected ClawStage.StageType activeStage_ = ClawStage.StageType.Undefined;

	/// <summary>
	/// Runs each frame but acts only in the LoadingScreen state, which is set before the loading
	/// page appears. A finished load pins the gauge at 1; otherwise the gauge mirrors the async
	/// operation's progress, and with no operation yet it keeps its value.
	/// </summary>
	protected void UpdateLoadingGauge()
	{
		if ( CurrentMenuState_ != MenuState.LoadingScreen )
		{
			return;
		}

		if ( ClawGameManager.Instance_.CompletedLoadingAsync_ )
		{
			LoadingGaugeSliderValue_ = 1f;
		}
		else
		{
			AsyncOperation loadingAsyncOperation = ClawGameManager.Instance_.LoadingAsyncOperation_;

			if ( null != loadingAsyncOperation )
			{
				LoadingGaugeSliderValue_ = loadingAsyncOperation.progress * 100f / 100f;
			}
		}
	}

	/// <summary>
	/// Requests the stage-select page, then sets the map to the current stage's world right away;
	/// the page refresh after the transition shows that world.
	/// </summary>
	public void OnPressTitleStartButton()
	{
		if ( !IgnoreInput_ )
		{
			CurrentMenuState_ = MenuState.StageSelect;
			SwitchToDisplayingCurrentWorld();
		}
	}

	public void OnPressTitleLeaderboardsButton()
	{
		if ( !IgnoreInput_ )
		{
			PluginsController.Instance_.RequestLeaderboardsDisplay();
		}
	}

	public void OnPressTitleOptionsButton()
	{
		if ( !IgnoreInput_ )
		{
			CurrentMenuState_ = MenuState.Options;
		}
	}

	protected const string HillbillyHotRodURL_ = "http://www.studio.example/en/Hillbilly_top.html";
	protected const string SwanSongURL_ = "http://www.studio.example/jp/SwanSong_top.html";

	/// <summary>
	/// Logs the press even when input is ignored; only opening the URL is gated.
	/// </summary>
	public void OnPressTitleHillbillyHotRodButton()
	{
		Debug.Log ("OnPressTitleHillbillyHotRodButton");
		if ( !IgnoreInput_ ) {
			Application.OpenURL (HillbillyHotRodURL_);
		}
	}

	public void OnPressTitleSwanSongButton()
	{
		Debug.Log ("OnPressTitleSwanSongButton");
		if ( !IgnoreInput_ )
		{
			Application.OpenURL(SwanSongURL_);
		}
	}

	public void OnPressOptionsLanguageButton()
	{
		if ( !IgnoreInput_ )
		{
			OnClickLanguageButton();
		}
	}

	public void OnPressOptionsBGMButton()
	{
		if ( !IgnoreInput_ )
		{
			OnClickOptionBGM();
		}
	}

	public void OnPressOptionsSEButton()
	{
		if ( !IgnoreInput_ )
		{
			OnClickOptionSE();
		}
	}

	public void OnPressOptionsCreditsButton()
	{
		if ( !IgnoreInput_ )
		{
			ClawWindowController.Instance_.OpenWindow( ClawWindowController.WindowState.Credits );
		}
	}

	public void OnPressOptionsCollectionButton()
	{
		if ( !IgnoreInput_ )
		{
		}
	}

	/// <summary>
	/// Marks the tutorial as opened from the menu before opening the how-to-play window.
	/// </summary>
	public void OnPressOptionsTutorialButton()
	{
		if ( !IgnoreInput_ )
		{
			ClawGameManager.Instance_.TutorialPattern_ = ClawGameManager.TutorialPattern.StartedFromMenu;
			ClawWindowController.Instance_.OpenWindow( ClawWindowController.WindowState.HowToPlay );
		}
	}

	public void OnPressOptionsFacebookButton()
	{
		if ( !IgnoreInput_ )
		{
			PluginsController.Instance_.OnClickFacebookButton();
		}
	}

	public void OnPressOptionsTwitterButton()
	{
		if ( !IgnoreInput_ )
		{
			PluginsController.Instance_.AttemptLoginToTwitterIfNotLoggedIn();
		}
	}

	public void OnPressOptionsBackButton()
	{
		if ( !IgnoreInput_ )
		{
			CurrentMenuState_ = MenuState.Title;
		}
	}

	public void OnPressStageClearSelectButton()
	{
		if ( !IgnoreInput_ )
		{
			CurrentMenuState_ = MenuState.StageSelect;
		}
	}

	/// <summary>
	/// Three guards: input, the enabled state set by RefreshStageClearedScreen, and a next stage
	/// that is neither Undefined nor past the end. The press then goes through the same confirm
	/// window as a map stage button.
	/// </summary>
	public void OnPressStageClearNextButton()
	{
		if ( IgnoreInput_ )
		{
			return;
		}

		//Use knowledge from when we cached the button's enabled state:
		if ( !nextStageButton_.isEnabled )
		{
			return;
		}

		//Should be already set, but if buttons are used to advance, the scoreboard could be either, so use cached state as the authority:
		if ( ( ClawStage.StageType.Undefined == nextStageTypeCached_ ) || ClawStage.StageType.StageTypes == nextStageTypeCached_ )
		{
			return; //Technically not possible, as button was disabled at this point
		}

		StageSelectStageButton( nextStageTypeCached_ );
	}

	public void OnPressStageClearTwitterButton()
	{
		if ( !IgnoreInput_ )
		{
			PluginsController.Instance_.TwitterButtonContextSensitiveAction();
		}
	}

	/// <summary>
	/// Builds the share description by interleaving four localized fragments with the last stage's
	/// SNS name, the last score and the share name, in that order. All five strings then go to the
	/// plugin controller.
	/// </summary>
	public void OnPressStageClearFacebookButton()
	{
		if ( !IgnoreInput_ )
		{
			string myStage = ClawStage.GetStageDisplayName( ClawGameManager.Instance_.LastStage_, ClawStage.StageDisplayNameType.SNS );
			string myScore = ClawGameManager.Instance_.LastScore_.ToString();
			string FacebookShareLink = Localization.Get( "FacebookShareLink" );
			string FacebookShareName = Localization.Get( "FacebookShareName" );
			string FacebookSharePicture = Localization.Get( "FacebookSharePicture" );
			string FacebookShareCaption = Localization.Get("FacebookShareCaption");

			string descriptionLine1 = Localization.Get( "FacebookShareDescription1" );
			string descriptionLine2 = Localization.Get( "FacebookShareDescription2" );
			string descriptionLine3 = Localization.Get( "FacebookShareDescription3" );
			string descriptionLine4 = Localization.Get( "FacebookShareDescription4" );

			string FacebookShareDescription = descriptionLine1 + myStage + descriptionLine2 + myScore + descriptionLine3 + FacebookShareName + descriptionLine4;

			PluginsController.Instance_.FacebookButtonContextSensitiveAction( FacebookShareLink, FacebookShareName, FacebookSharePicture, FacebookShareCaption, FacebookShareDescription );
		}
	}

	/// <summary>
	/// The billing pattern is set before the window opens.
	/// </summary>
	public void OnPressStageSelectShopButton()
	{
		if ( !IgnoreInput_ )
		{
			ClawGameManager.Instance_.BillingPattern_ = ClawGameManager.BillingPattern.BuyButton;
			ClawWindowController.Instance_.OpenWindow( ClawWindowController.WindowState.Billing );
		}
	}

	public void OnPressStageSelectBackButton()
	{
		if ( !IgnoreInput_ )
		{
			CurrentMenuState_ = MenuState.Title;
		}
	}

	/// <summary>
	/// Stores the stage in activeStage_ for a later load and tells the window controller which
	/// stage the window is about. It then registers StageSelectConfirmCallback by name on this
	/// object and opens the stage-select confirm window. Loading starts from the loading page,
	/// which LoadActiveStage requests.
	/// </summary>
	protected void StageSelectStageButton( ClawStage.StageType stageType )
	{
		if ( !IgnoreInput_ )
		{
			activeStage_ = stageType;
			ClawGameManager.Instance_.BillingPattern_ = ClawGameManager.BillingPattern.StageSelect;
			ClawWindowController.Instance_.ReferencingStageType_ = stageType;
			ClawWindowController.Instance_.SetConfirmCallbackScript( this, "StageSelectConfirmCallback" );
			ClawWindowController.Instance_.OpenWindow( ClawWindowController.WindowState.StageSelect );
		}
	}

	/// <summary>
	/// Public: requests the loading page; when its transition completes, the stage in activeStage_
	/// is loaded.
	/// </summary>
	public void LoadActiveStage() {
		CurrentMenuState_ = MenuState.LoadingScreen;
	}

	/// <summary>
	/// One handler per map button, each passing its stage to StageSelectStageButton.
	/// </summary>
	public void OnPressStageSelectButton1_1() { StageSelectStageButton( ClawStage.StageType.M1_1 ); }
	public void OnPressStageSelectButton1_2() { StageSelectStageButton( ClawStage.StageType.M1_2 ); }
	public void OnPressStageSelectButton1_3() { StageSelectStageButton( ClawStage.StageType.M1_3 ); }
	public void OnPressStageSelectButton1_4() { StageSelectStageButton( ClawStage.StageType.M1_4 ); }
	public void OnPressStageSelectButton1_5() { StageSelectStageButton( ClawStage.StageType.M1_5 ); }
	public void OnPressStageSelectButton1_6() { StageSelectStageButton( ClawStage.StageType.M1_6 ); }
	public void OnPressStageSelectButton1_7() { StageSelectStageButton( ClawStage.StageType.M1_7 ); }
	public void OnPressStageSelectButton2_1() { StageSelectStageButton( ClawStage.StageType.M2_1 ); }
	public void OnPressStageSelectButton2_2() { StageSelectStageButton( ClawStage.StageType.M2_2 ); }
	public void OnPressStageSelectButton2_3() { StageSelectStageButton( ClawStage.StageType.M2_3 ); }
	public void OnPressStageSelectButton2_4() { StageSelectStageButton( ClawStage.StageType.M2_4 ); }
	public void OnPressStageSelectButton2_5() { StageSelectStageButton( ClawStage.StageType.M2_5 ); }
	public void OnPressStageSelectButton2_6() { StageSelectStageButton( ClawStage.StageType.M2_6 ); }
	public void OnPressStageSelectButton2_7() { StageSelectStageButton( ClawStage.StageType.M2_7 ); }
	public void OnPressStageSelectButton3_1() { StageSelectStageButton( ClawStage.StageType.M3_1 ); }
	public void OnPressStageSelectButton3_2() { StageSelectStageButton( ClawStage.StageType.M3_2 ); }
	public void OnPressStageSelectButton3_3() { StageSelectStageButton( ClawStage.StageType.M3_3 ); }
	public void OnPressStageSelectButton3_4() { StageSelectStageButton( ClawStage.StageType.M3_4 ); }
	public void OnPressStageSelectButton3_5() { StageSelectStageButton( ClawStage.StageType.M3_5 ); }
	public void OnPressStageSelectButton3_6() { StageSelectStageButton( ClawStage.StageType.M3_6 ); }
	public void OnPressStageSelectButton3_7() { StageSelectStageButton( ClawStage.StageType.M3_7 ); }
	public void OnPressStageSelectButton4_1() { StageSelectStageButton( ClawStage.StageType.M4_1 ); }
	public void OnPressStageSelectButton4_2() { StageSelectStageButton( ClawStage.StageType.M4_2 ); }
	public void OnPressStageSelectButton4_3() { StageSelectStageButton( ClawStage.StageType.M4_3 ); }
	public void OnPressStageSelectButton4_4() { StageSelectStageButton( ClawStage.StageType.M4_4 ); }
	public void OnPressStageSelectButton4_5() { StageSelectStageButton( ClawStage.StageType.M4_5 ); }
	public void OnPressStageSelectButton4_6() { StageSelectStageButton( ClawStage.StageType.M4_6 ); }
	public void OnPressStageSelectButton4_7() { StageSelectStageButton( ClawStage.StageType.M4_7 ); }
	public void OnPressStageSelectButton5_1() { StageSelectStageButton( ClawStage.StageType.M5_1 ); }
	public void OnPressStageSelectButton5_2() { StageSelectStageButton( ClawStage.StageType.M5_2 ); }
	public void OnPressStageSelectButton5_3() { StageSelectStageButton( ClawStage.StageType.M5_3 ); }
	public void OnPressStageSelectButton5_4() { StageSelectStageButton( ClawStage.StageType.M5_4 ); }
	public void OnPressStageSelectButton5_5() { StageSelectStageButton( ClawStage.StageType.M5_5 ); }
	public void OnPressStageSelectButton5_6() { StageSelectStageButton( ClawStage.StageType.M5_6 ); }
	public void OnPressStageSelectButton5_7() { StageSelectStageButton( ClawStage.StageType.M5_7 ); }
	public void OnPressStageSelectButton6_1() { StageSelectStageButton( ClawStage.StageType.M6_1 ); }
	public void OnPressStageSelectButton6_2() { StageSelectStageButton( ClawStage.StageType.M6_2 ); }
	public void OnPressStageSelectButton6_3() { StageSelectStageButton( ClawStage.StageType.M6_3 ); }
	public void OnPressStageSelectButton6_4() { StageSelectStageButton( ClawStage.StageType.M6_4 ); }
	public void OnPressStageSelectButton6_5() { StageSelectStageButton( ClawStage.StageType.M6_5 ); }
	public void OnPressStageSelectButton6_6() { StageSelectStageButton( ClawStage.StageType.M6_6 ); }
	public void OnPressStageSelectButton6_7() { StageSelectStageButton( ClawStage.StageType.M6_7 ); }

	/// <summary>
	/// Slides one world left or right from the one shown; RefreshEnabledWorldSelectButtons disables
	/// these buttons at the ends.
	/// </summary>
	public void OnPressStageSelectWorldLeftButton()
	{
		if ( !ignoreInput_ )
		{
			InitiateSwitchingWorlds( displayingWorld_, false );
		}
	}

	public void OnPressStageSelectWorldRightButton()
	{
		if ( !ignoreInput_ )
		{
			InitiateSwitchingWorlds( displayingWorld_, true );
		}
	}

	/// <summary>
	/// The order is the step order that ++ follows in AdvanceStageUnlockedSequenceState.
	/// StageUnlockedSequenceStates is reached after panning and restarts the sequence, and
	/// Undefined, placed after it, means no sequence is running.
	/// </summary>
	protected enum StageUnlockedSequenceState
	{
		Beginning,
		ExpandingRoad,
		ShowingNewStageEffect,
		EnlargingStageIcon,
		ShowingNewWorldEffect,
		ShowingNewWorldWindow,
		PanningCameraToNextWorld,
		StageUnlockedSequenceStates,
		Undefined,
	};

	public enum SwitchingFaceState
	{
		PreSwitchWaiting,
		JawsClosing,
		ClosedWaiting,
		JawsOpening,
		PostSwitchWaiting,
		SwitchingFaceStates,
		Undefined,
	};

	protected enum SwitchingFacePart
	{
		Top,
		Bottom,
		SwitchingFaceParts,
		Undefined,
	};
}
