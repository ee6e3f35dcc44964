/*
 * Keeps one manager alive across scene loads that owns the shared system objects, built from
 * Resources prefabs under "System/", and runs the stage lifecycle. Awake builds either a menu-only
 * subset or the full game scene, and a duplicate manager destroys itself. LoadStage and LoadScene
 * deactivate stage objects, unload unused assets and additively load the stage scene through
 * chained coroutines. CloseLoadingScreen then reactivates objects and flags a reinit for the next
 * Update. EndStageCommon records results, saves them and returns to the menu through
 * screen-transition callbacks. Arm HP and repair kit counts are mirrored between fields and
 * ClawSaveManager.
 */
using UnityEngine;
using System;
using System.Collections;

public class ClawGameManager : MonoBehaviour
{
	public static ClawGameManager Instance_
	{
		get
		{
			return instance_;
		}
	}

	/// <summary>
	/// Arm HP is clamped to 0..100 by RecoverHPFromRepairKit and the kit count to 0..999 by
	/// AddRepairKits. Each kit restores 10 HP, so an empty arm needs 10 kits to fill.
	/// </summary>
	public const    int MinArmHP_											= 0;
	public const    int MaxArmHP_											= 100;
	public const    int MaxArmHPForRepairKitPrompt_							= 50;
	public const    int MinRepairKitCount_									= 0;
	public const    int MaxRepairKitCount_									= 999;
	public const    int HPRestoredByRepairKit_								= 10;

	public Language ActiveLanguage_
	{
		get
		{
			// The language is stored as a numeric saveable and cast through int to the enum;
			// SetNGUILanguageBasedOnSystemLanguage reads the same entry.
			return (Language) (int) ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.Language );
		}
	}
	protected static ClawGameManager instance_;

	/// <summary>
	/// When set, Awake builds only the MenuCaseLoads_ objects, and the first LoadScene builds the
	/// rest and clears this flag.
	/// </summary>
	public bool MenuSpecialCase_;

	protected SceneDataController sceneData_;

	protected bool paused_;
	public bool Paused_
	{
		get
		{
			return paused_;
		}
		set
		{
			// Pausing while the menu object is active leaves Time.timeScale at 1, pausing
			// otherwise sets it to 0, and unpausing always sets 1.
			paused_ = value;

			if( paused_ )
			{
				if( MenuUp_ )
				{
					Time.timeScale = 1.0f;
				}
				else
				{
					Time.timeScale = 0.0f;
				}
			}
			else
			{
				Time.timeScale = 1.0f;
			}

			if( null != uiController_ )
			{
				uiController_.EnableButtonsForPauseState( paused_ );
			}

			// A window opens only when gameMain_ exists and is enabled and the menu is not up. A
			// tutorial started during play opens its tutorial window instead of the pause window,
			// and an Undefined tutorial type opens nothing. The pause window also needs
			// GamePlayable_, and the claw is silenced in every case that reaches this block.
			if( paused_ )
			{
				if( null != gameMain_ && gameMain_.enabled && !MenuUp_ )
				{
					if( TutorialPattern_ == TutorialPattern.StartedDuringGame )
					{
						switch( tutorialType_ )
						{
						case TutorialType.BasicRules : ClawWindowController.Instance_.OpenWindow( ClawWindowController.WindowState.HowToPlay ); break;                                       
						case TutorialType.FirstBoss  : ClawWindowController.Instance_.OpenWindow( ClawWindowController.WindowState.FirstBossTutorial ); break;
						}
					}
					else if( gameMain_.GamePlayable_ )
					{
						ClawWindowController.Instance_.OpenWindow( ClawWindowController.WindowState.Pause );
					}

					gameMain_.ClawController_.SilenceClaw();
				}
			}
			else if( null != clawController_ )
			{
				clawController_.OnUnpause();
			}
		}
	}

	/// <summary>
	/// The subset of persistent objects created in the menu-only start; CreateFullGameScene fills
	/// the remaining slots later.
	/// </summary>
	protected static PersistentObjectType[] MenuCaseLoads_= { PersistentObjectType.GameMenu,
															  PersistentObjectType.SoundManager,
															  PersistentObjectType.ScreenTransitionManager,
															  PersistentObjectType.GameWindow,
															  PersistentObjectType.PluginsController };
	/// <summary>
	/// This array is indexed by PersistentObjectType, so its order must match the enum. Each tag is
	/// also the prefab name loaded from "System/&lt;tag&gt;".
	/// </summary>
	protected static string[] PersistentObjectTag_ = new string[]{ Tags.MainCamera,
																   Tags.SoundManager,
																   Tags.ScreenTransitionManager,
																   Tags.GameUI,
																   Tags.Claw, 
																   Tags.Arena,
																   Tags.GameMain,
																   Tags.GameMenu,
																   Tags.GameWindow,
																   Tags.PluginsController };
	/// <summary>
	/// One slot per real object type; a slot stays null until its prefab is instantiated.
	/// </summary>
	protected GameObject[] persistentGameObject_ = new GameObject[(int) PersistentObjectType.PersistentObjectTypes];
	protected enum PersistentObjectType
	{
		MainCamera = 0,
		SoundManager,
		ScreenTransitionManager,
		GameUI,
		Claw,
		Arena,
		GameMain,
		GameMenu,
		GameWindow,
		PluginsController,
		/// <summary>
		/// Count sentinel used for the array size and loop bounds; it and Undefined are not real
		/// objects.
		/// </summary>
		PersistentObjectTypes,
		Undefined,
	};


	protected string currentScene_ = string.Empty;

	/// <summary>
	/// The menu state shown after an Incomplete stage end. EndStageCommon sets it and
	/// StageClearOpenMenuScreenTransitionCallback reads it.
	/// </summary>
	protected ClawMenuController.MenuState menuStateToUseOnIncomplete_ = ClawMenuController.MenuState.Undefined;

	public enum BillingPattern
	{
		BuyButton = 0,
		StageSelect,
		TimeOver,
		ClawDestroyed,

		MustPayToSelectStage,
		BillingPatterns,
		Undefined,
	};
	protected BillingPattern billingPattern_ = BillingPattern.Undefined;
	public BillingPattern BillingPattern_
	{
		get
		{
			return billingPattern_;
		}

		set
		{
			billingPattern_ = value;
		}
	}

	public enum TutorialPattern
	{
		StartedDuringGame = 0,
		StartedFromMenu,
		TutorialPatterns,
		Undefined,
	}
	/// <summary>
	/// StartedDuringGame makes the Paused_ setter open a tutorial window instead of the pause
	/// window.
	/// </summary>
	protected TutorialPattern tutorialPattern_ = TutorialPattern.Undefined;
	public TutorialPattern TutorialPattern_
	{
		get
		{
			return tutorialPattern_;
		}

		set
		{
			tutorialPattern_ = value;
		}
	}
	protected enum TutorialType
	{
		BasicRules = 0,
		FirstBoss,
		TutorialTypes,
		Undefined,
	}

	/// <summary>
	/// Chosen by LaunchInGameTutorial and read by the Paused_ setter.
	/// </summary>
	protected TutorialType tutorialType_ = TutorialType.Undefined;

	/// <summary>
	/// Stays Undefined until Awake matches the scene name against the stage table or LoadStage sets
	/// it.
	/// </summary>
	protected ClawStage.StageType currentStage_ = ClawStage.StageType.Undefined;
	public ClawStage.StageType CurrentStage_
	{
		get
		{
			return currentStage_;
		}
	}

	/// <summary>
	/// Copied from currentStage_ in EndStageCommon; every clear-data save entry is keyed by it.
	/// </summary>
	protected ClawStage.StageType lastStage_ = ClawStage.StageType.Undefined;
	public ClawStage.StageType LastStage_
	{
		get
		{
			return lastStage_;
		}
	}

	public SceneDataController SceneData_
	{
		get
		{
			return sceneData_;
		}
	}

	protected SoundManager soundManager_;

	public  bool MenuUp_
	{
		get
		{
			// Requires the GameMenu slot to be filled, which both Awake branches do before Paused_
			// is first set.
			return persistentGameObject_[(int) PersistentObjectType.GameMenu].activeInHierarchy;
		}
	}

	protected ClawMenuController menuController_;
	public ClawMenuController MenuController_
	{
		get
		{
			return menuController_;
		}
	}

	protected ClawMainCameraController mainCamera_;

	protected GameUIController uiController_;

	protected ClawController clawController_;
	protected ArenaController arenaController_;
	protected ClawGameMain gameMain_;

	protected ScreenTransitionManager screenTransitionManager_;

	protected ClawWindowController windowController_;

	protected bool loadingRestart_;

	protected RegularBobCentralUpdater regularBobCentralUpdater_;

	protected ClawDebug debugManager_;

	protected bool destroyedDebugManager_;

	/// <summary>
	/// Set by CloseLoadingScreen and consumed by UpdateReinitFrame on the next Update, which runs
	/// Reinit once. While it is set, LoadScene rejects new loads.
	/// </summary>
	protected bool reinitFrame_;

	protected int lastScore_;
	public int LastScore_
	{
		get
		{
			return lastScore_;
		}
	}

	/// <summary>
	/// Non-null from the start of LoadSceneAsync until CloseLoadingScreen clears it; LoadScene
	/// refuses to start while it is set.
	/// </summary>
	protected AsyncOperation loadingAsyncOperation_;
	public AsyncOperation LoadingAsyncOperation_
	{
		get
		{
			return loadingAsyncOperation_;
		}
	}

	protected AsyncOperation unloadingAsyncOperation_;

	protected bool completedLoadingAsync_;
	public  bool CompletedLoadingAsync_
	{
		get
		{
			return completedLoadingAsync_;
		}
	}

	protected bool completedUnloadingAsync_;

	protected bool finishTransitionOnLoadCompletion_;

	protected string lastLoadedLevelName_ = string.Empty;

	protected int armHP_;
	public int ArmHP_
	{
		get
		{
			return armHP_;
		}
	}

	protected int repairKitCount_;
	public int RepairKitCount_
	{
		get
		{
			return repairKitCount_;
		}
	}

	private void Awake()
	{
		// The object is marked persistent before the singleton check. A second manager in a later
		// scene then destroys its own object and returns, leaving the first instance and its
		// children untouched.
		DontDestroyOnLoad( gameObject );

		if( null != Instance_ )
		{
			Destroy( gameObject );
			return;
		}
		else
		{
			instance_ = this;
		}

		// Save data is loaded, and created if absent, before anything is built, so HP, kit count,
		// volume and language are ready first.
		LoadPlayerData();
		UpdateNGUISoundVolume();
		SetNGUILanguageBasedOnSystemLanguage();

		if( MenuSpecialCase_ )
		{
			// Only the MenuCaseLoads_ prefabs are instantiated and parented under the manager so
			// they persist with it. The camera, UI, claw, arena and game main slots stay null
			// until LoadScene calls CreateFullGameScene.
			for( int pOTI = 0; pOTI < (int) PersistentObjectType.PersistentObjectTypes; ++pOTI )
			{
				if( Array.Exists( MenuCaseLoads_, element => (int) element == pOTI ) )
				{
					UnityEngine.Object original = Resources.Load( "System/" + PersistentObjectTag_[pOTI] );
					persistentGameObject_[pOTI] = Instantiate( original )	as GameObject;
					persistentGameObject_[pOTI].name						= original.name;
					persistentGameObject_[pOTI].transform.parent			= transform;
				}
			}

			soundManager_						= persistentGameObject_[(int)	PersistentObjectType.SoundManager].GetComponent<SoundManager>();
			screenTransitionManager_			= persistentGameObject_[(int)	PersistentObjectType.ScreenTransitionManager].GetComponent<ScreenTransitionManager>();
			menuController_						= persistentGameObject_[(int)	PersistentObjectType.GameMenu].GetComponent<ClawMenuController>();
			menuController_.Setup();
			windowController_					= persistentGameObject_[(int)	PersistentObjectType.GameWindow].GetComponent<ClawWindowController>();

			CreateNonArrayPersistentGameObjects();

			// gameMain_ is still null at this point, so the setter adjusts time scale and buttons
			// but opens no window.
			Paused_ = true;
			Instance_.PlayBGM( SoundManager.BGMType.Menu );
		}
		else
		{
			// In a stage scene started directly, the loaded scene name is matched against the
			// stage table; with no match currentStage_ stays Undefined.
			currentScene_		= Application.loadedLevelName;

			for( int i = 0; i < (int) ClawStage.StageType.StageTypes; ++i )
			{
				if( ClawStage.StageTypeData_[i].sceneName_ == currentScene_ )
				{
					currentStage_ = (ClawStage.StageType) i;
					break;
				}
			}

			// The full object set must exist before Reinit, which needs the arena, UI and game
			// main. Only after that are the menu and window hidden and told the active stage.
			CreateFullGameScene();
			Reinit();
			menuController_.Setup();
			menuController_.gameObject.SetActive( false );
			menuController_.ActiveStage_ = currentStage_;
			windowController_.gameObject.SetActive( false );
			ClawWindowController.Instance_.ReferencingStageType_ = currentStage_;
		}

		// Update ticks this through RegularBobCentralUpdater.Instance_ using NGUI's
		// RealTime.deltaTime rather than scaled time.
		regularBobCentralUpdater_ = new RegularBobCentralUpdater();
		regularBobCentralUpdater_.Init();
	}

	private void Update()
	{
		// Pressing Q while the menu is up and no stage-clear sequence is playing marks a
		// first-time unlock. It switches currentStage_ to the menu's TestUnlockSequenceStage_ and
		// jumps the menu straight to StageCleared.
		if( Input.GetKeyDown( KeyCode.Q ) )
		{
			if(		Instance_.MenuUp_
				&&	!menuController_.ShowingStageClearSequence_ )
			{
				menuController_.CachedFirstTimeUnlockedForStageClearedScreen( true );
				currentStage_ = menuController_.TestUnlockSequenceStage_;
				menuController_.CurrentMenuStateInstant_ = ClawMenuController.MenuState.StageCleared;
			}
		}

		RegularBobCentralUpdater.Instance_.Update( RealTime.deltaTime );
		// A reinit requested by CloseLoadingScreen runs here, one frame after loading finished and
		// after the updater tick.
		UpdateReinitFrame();
	}

	public void LaunchInGameTutorial()
	{
		tutorialType_ = TutorialType.Undefined;
		bool experiencedForcedTutorial = (bool)ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.ExperiencedForcedTutorial );
		bool experiencedFirstBossTutorial = (bool)ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.ExperiencedFirstBossTutorial );

		// BasicRules wins until the forced tutorial is saved as experienced. Only after that can
		// FirstBoss be picked, and only on BalanceDefines.BossTutorialDisplayStage_. The pattern
		// is set before Paused_ because the setter reads it to choose the tutorial window.
		if( !experiencedForcedTutorial ) { tutorialType_ = TutorialType.BasicRules; }
		else if( !experiencedFirstBossTutorial && currentStage_ == BalanceDefines.BossTutorialDisplayStage_ ) { tutorialType_ = TutorialType.FirstBoss; }

		if( tutorialType_ != TutorialType.Undefined )
		{
			TutorialPattern_	= TutorialPattern.StartedDuringGame;
			Paused_				= true;
		}
	}

	protected void GameManagerObjectsSceneInit()
	{
		arenaController_.SetActiveStageElementsOnLoad( currentStage_ );

		// If no SceneData-tagged object exists, sceneData_ keeps its previous value before Setup
		// is called on it. Setup's return value becomes the game main's maximum enemy count.
		GameObject sceneDataController = GameObject.FindGameObjectWithTag( Tags.SceneData );

		if( null != sceneDataController ) { sceneData_ = sceneDataController.GetComponent<SceneDataController>(); }

		int sceneEnemyCount = sceneData_.Setup( gameMain_, arenaController_ );
		gameMain_.MaxSceneEnemyCount_ = sceneEnemyCount;
		uiController_.gameObject.SetActive( true );
	}       

	protected void CreateFullGameScene()
	{
		// Empty slots are filled from Resources and existing ones are only reparented, so after a
		// menu-only start this adds just the missing objects.
		for( int i = 0; i < (int) PersistentObjectType.PersistentObjectTypes; ++i )
		{
			if( null == persistentGameObject_[i] )
			{
				UnityEngine.Object original = Resources.Load( "System/" + PersistentObjectTag_[i] );
				persistentGameObject_[i]				= Instantiate( original )	as GameObject;
				persistentGameObject_[i].name			= original.name;
				persistentGameObject_[i].transform.parent = transform;
			}
			else
			{
				persistentGameObject_[i].transform.parent = transform;
			}
		}

		mainCamera_				= persistentGameObject_[(int) PersistentObjectType.MainCamera].GetComponent<ClawMainCameraController>();
		soundManager_			= persistentGameObject_[(int) PersistentObjectType.SoundManager].GetComponent<SoundManager>();
		uiController_			= persistentGameObject_[(int) PersistentObjectType.GameUI].GetComponent<GameUIController>();
		// The game UI stays hidden until GameManagerObjectsSceneInit turns it back on.
		uiController_.gameObject.SetActive( false );
		clawController_			= persistentGameObject_[(int) PersistentObjectType.Claw].GetComponent<ClawController>();
		arenaController_		= persistentGameObject_[(int) PersistentObjectType.Arena].GetComponent<ArenaController>();
		gameMain_				= persistentGameObject_[(int) PersistentObjectType.GameMain].GetComponent<ClawGameMain>();
		menuController_			= persistentGameObject_[(int) PersistentObjectType.GameMenu].GetComponent<ClawMenuController>();
		screenTransitionManager_= persistentGameObject_[(int) PersistentObjectType.ScreenTransitionManager].GetComponent<ScreenTransitionManager>();

		// gameMain_.Setup must run after uiController_ is resolved, since it receives it.
		gameMain_.Setup( uiController_ );
		windowController_ = persistentGameObject_[(int) PersistentObjectType.GameWindow].GetComponent<ClawWindowController>();

		CreateNonArrayPersistentGameObjects();
	}

	protected void Reinit()
	{
		// sceneData_ must be resolved before gameMain_.ReinitSetup receives it. The transition
		// then invokes SceneLoadedCloseMenuScreenTransitionCallback by its string name, so that
		// method name must not change.
		GameManagerObjectsSceneInit();
		PluginsController.Instance_.RemoveAds();
		gameMain_.ReinitSetup( sceneData_ );
		screenTransitionManager_.InitiateTransition( this, "SceneLoadedCloseMenuScreenTransitionCallback", false, 0.0f );
	}

	protected void UpdateReinitFrame()
	{
		if( reinitFrame_ )
		{
			Reinit();
			reinitFrame_ = false;
		}
	}

	public void SceneLoadedCloseMenuScreenTransitionCallback()
	{
		// Called by name from the transition started in Reinit; it hides the menu, shows the game
		// UI and re-anchors its panel.
		CloseMenu();
		uiController_.GetComponent<UIPanel>().ResetAnchors();
	}

	public    void DestroyDebugMenu()
	{
		debugManager_.gameObject.SetActive( false );
		Destroy( debugManager_.gameObject );
		debugManager_			= null;
		// This flag stops CreateNonArrayPersistentGameObjects from recreating the debug object on
		// later scene builds.
		destroyedDebugManager_	= true;
	}

	protected void CreateNonArrayPersistentGameObjects()
	{
		// The debug object is created once and parented under the manager, and it is
		// re-initialised with the current controllers each time a scene is built.
		if( ClawDebug.EnableDebugMenu_ && !destroyedDebugManager_ )
		{
			if( null == debugManager_ )
			{
				debugManager_ = new GameObject( "ClawDebug" ).AddComponent<ClawDebug>();
				debugManager_.transform.parent = transform;
			}
			debugManager_.Init( gameMain_, uiController_, menuController_, screenTransitionManager_ );
		}
	}

	public void LoadStage( ClawStage.StageType stage, bool finishTransitionOnLoadCompletion = false, bool restart = false )
	{
		// The stage and its played flag are saved and flushed before LoadScene, which still
		// returns early while another load is pending.
		currentStage_	= stage;
		loadingRestart_	= restart;

		ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.PlayedStage, true, (int)stage );
		ClawSaveManager.Flush();
		LoadScene( ClawStage.StageTypeData_[( int ) stage].sceneName_, finishTransitionOnLoadCompletion );
	}

	protected void LoadScene( string sceneName, bool finishTransitionOnLoadCompletion )
	{
		// A load still under way or waiting for its reinit frame is ignored, so loads never overlap.
		if( reinitFrame_ || null != loadingAsyncOperation_ || ( null != unloadingAsyncOperation_ && !completedUnloadingAsync_ ) ) { return; }

		// Scene data is torn down, and every object outside the retained set is deactivated. The
		// menu, sound, transition, game UI, plugins and claw stay active through the load.
		string levelName = sceneName;
		DestroySceneData();

		for( int i = 0; i < (int) PersistentObjectType.PersistentObjectTypes; ++i )
		{
			if(		i != (int) PersistentObjectType.GameMenu
				&&	i != (int) PersistentObjectType.SoundManager
				&&	i != (int) PersistentObjectType.ScreenTransitionManager
				&&	i != (int) PersistentObjectType.GameUI
				&&	i != (int) PersistentObjectType.PluginsController
				&&	i != (int) PersistentObjectType.Claw
				&&	null != persistentGameObject_[i] )
			{

				persistentGameObject_[i].SetActive( false );
			}
		}

		// On the first stage load after a menu-only start, the missing objects are built here;
		// clearing the flag makes later loads skip this step.
		if( MenuSpecialCase_ )
		{
			CreateFullGameScene();
			MenuSpecialCase_ = false;
		}

		lastLoadedLevelName_ = levelName;
		finishTransitionOnLoadCompletion_ = finishTransitionOnLoadCompletion;
		// The chain is UnloadUnusedAssets, then LoadSceneAsync, then CloseLoadingScreen. Both
		// coroutines are started by string name, so their method names must stay as written.
		StartCoroutine( "UnloadUnusedAssets", levelName );
	}

	public void DestroySceneData()
	{
		// With gameMain_ null, only the scene data object is destroyed. Otherwise pools, effects,
		// the claw (given the stored arm HP) and the camera are reset first.
		if( null != gameMain_ )
		{
			gameMain_.EnemyPoolManager_.Reinit();
			gameMain_.EffectManager_.Reinit();
			gameMain_.ClawController_.Reinit( Instance_.ArmHP_ );
			gameMain_.MainCamera_.Reinit();
		}
		if( null != sceneData_ )
		{
			Destroy( sceneData_.gameObject );
		}
	}

	public void ResetCompletedLoadingAsync()
	{
		// completedLoadingAsync_ stays true after a load until this is called; LoadSceneAsync also
		// clears it at its start.
		completedLoadingAsync_ = false;
	}

	protected IEnumerator LoadSceneAsync( string sceneName )
	{
		completedLoadingAsync_	= false;
		// The additive load keeps the manager's scene and objects. currentScene_ changes only
		// after the load finishes.
		loadingAsyncOperation_	= Application.LoadLevelAdditiveAsync( sceneName );
		loadingAsyncOperation_.allowSceneActivation = true;

		yield				return loadingAsyncOperation_;

		completedLoadingAsync_ = true;
		currentScene_ = sceneName;
		CloseLoadingScreen();
	}

	protected IEnumerator UnloadUnusedAssets( string sceneName )
	{
		completedUnloadingAsync_ = false;
		unloadingAsyncOperation_ = Resources.UnloadUnusedAssets();

		// The asset unload finishes before the scene load begins. completedUnloadingAsync_ then
		// stays true, which satisfies both the LoadScene guard and CloseLoadingScreen.
		yield return unloadingAsyncOperation_;

		completedUnloadingAsync_ = true;
		StartCoroutine( "LoadSceneAsync", sceneName );
	}

	protected void CloseMenu()
	{
		persistentGameObject_[(int)	PersistentObjectType.GameMenu].SetActive( false );
		persistentGameObject_[(int)	PersistentObjectType.GameUI].SetActive( true );
	}

	public void CloseLoadingScreen()
	{
		// Nothing happens until both flags are set. Everything except the menu and window is
		// reactivated. Clearing loadingAsyncOperation_ reopens LoadScene, but reinitFrame_ keeps
		// it blocked until the next Update.
		if( completedLoadingAsync_ && completedUnloadingAsync_ )
		{
			// On stage load, turn off all objects in array. Turn on objects again when loading screen closed.
			for( int i = 0; i < (int) PersistentObjectType.PersistentObjectTypes; ++i )
			{
				if(		i != (int) PersistentObjectType.GameMenu
					&&	i != (int) PersistentObjectType.GameWindow
					&&	null != persistentGameObject_[i] )
				{
					persistentGameObject_[i].SetActive( true );
				}
			}

			reinitFrame_ = true;
			ResetStageClearStatus();
			// Unpausing sets time scale to 1 and calls clawController_.OnUnpause.
			Paused_ = false;
			loadingAsyncOperation_ = null;
			StopBGM();
		}
	}


	public enum StageClearStatus
	{
		Clear = 0,
		Failed,
		Incomplete,
	};
	/// <summary>
	/// Starts as Incomplete and is reset to it after every load.
	/// </summary>
	protected StageClearStatus stageClearStatus_ = StageClearStatus.Incomplete;
	public void ResetStageClearStatus()
	{
		stageClearStatus_ = StageClearStatus.Incomplete;
	}
	public void EndStageCommon( StageClearStatus stageClearStatus, int armHP, int repairKitCount, int sinnersCaught, int tastePoints, int orderBonus, int armDamageBonus, int totalScore, ClawMenuController.MenuState menuStateToUseOnIncomplete = ClawMenuController.MenuState.StageSelect )
	{
		// Failed skips the menu transition entirely. Clear and Incomplete pause the game and start
		// a transition whose midpoint and completion callbacks are given by name. For example, a
		// Clear with totalScore 1200 saves HP and kits, runs
		// SetClearDataUpdateForCurrentStage(1200), submits 1200, then flushes.
		stageClearStatus_			= stageClearStatus;
		menuStateToUseOnIncomplete_ = menuStateToUseOnIncomplete;

		menuController_.CacheDataForStageClearedScreen( sinnersCaught, tastePoints, orderBonus, armDamageBonus, totalScore);
	
		// lastStage_ must be assigned before SetClearDataUpdateForCurrentStage, which keys every
		// save entry by it.
		lastStage_ = currentStage_;
		lastScore_ = totalScore;

		armHP_ = armHP;
		ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.ArmHP, armHP_ );

		repairKitCount_ = repairKitCount;
		ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.RepairKitCount, repairKitCount_ );

		menuController_.CachedFirstTimeUnlockedForStageClearedScreen( false );
		// Reset here so that a non-Clear ending never shows the repair present window.
		stageClearRepairKitBonus_ = false;
		if( StageClearStatus.Clear == stageClearStatus_ )
		{
			SetClearDataUpdateForCurrentStage( totalScore );
			PluginsController.Instance_.AttemptToSubmitScoreToLeaderboard( lastStage_, totalScore );
		}

		ClawSaveManager.Flush();

		if( stageClearStatus != StageClearStatus.Failed )
		{
			Paused_ = true;

			screenTransitionManager_.InitiateTransition( this, "StageClearOpenMenuScreenTransitionCallback", false, 0.0f );
			screenTransitionManager_.ReplaceOnCompletionCallback( this, "StageClearOpenMenuScreenTransitionCompletedCallback", false, 0.0f );
		}
	}

	protected bool SetClearDataUpdateForCurrentStage( int totalScore )
	{
		menuController_.CachedFirstTimeUnlockedForStageClearedScreen( false );
		// A non-order stage unlocks stage+1, and a world-clearing stage also unlocks stage+2, each
		// only if RealStageType accepts it. For example, clearing stage 4 unlocks 5, and also 6
		// when clearToUnlockNewWorld_ is set.
		int stage = (int) lastStage_;

		int targetScore = ClawStage.StageTypeData_[stage].targetScore_;
		bool scoreClearsStage = ClawRank.DetermineIfScoreSufficientToClearStage( totalScore, targetScore );
		if( scoreClearsStage )                                                                            
		{
			ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.ClearedStage,			true, stage );

			if( !ClawStage.StageTypeData_[stage].orderStage_ )
			{
				ClawStage.StageType stageToUnlock = (ClawStage.StageType) (stage + 1);

				if( ClawStage.RealStageType( stageToUnlock ) )
				{
					int iStageToUnlock = (int) stageToUnlock;
					bool wasUnlockedAlready = (bool)ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.UnlockedStage, iStageToUnlock );
					// The first-time flag is true only when stage+1 was still locked before this
					// clear.
					menuController_.CachedFirstTimeUnlockedForStageClearedScreen( !wasUnlockedAlready );
					ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.UnlockedStage,	true, iStageToUnlock );
				}
			}

			if( ClawStage.StageTypeData_[stage].clearToUnlockNewWorld_ )
			{
				ClawStage.StageType worldToUnlock = (ClawStage.StageType) (stage + 2);

				if( ClawStage.RealStageType( worldToUnlock ) )
				{
					ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.UnlockedStage,	true, (int) worldToUnlock);
				}
			}

			if( ClawStage.StageTypeData_[stage].worldClearAchievement_ )
			{
				ClawAchievements.UnlockAchievement( ClawStage.StageTypeData_[stage].world_, true );
			}
		}

		int achievedRankId = ClawRank.DetermineRankFromAchievedScoreAndTargetScore( totalScore, targetScore, scoreClearsStage );
		stageClearRepairKitBonus_ = false;

		// A rank equal to RankCount_ counts as the top rank. The bonus is granted at most once per
		// stage, and is refused when it would push the kit count past 999.
		if( ClawRank.RankCount_ == achievedRankId )
		{
			bool receivedLastRankBonus = (bool)ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.ReceivedTopRankBonusRepairKit, stage );

			// If repair kit limit not yet reached
			if( !receivedLastRankBonus && CanAddRepairKits( BalanceDefines.RepairKitBonusCountForReachingTopRank_ ) )
			{
				AddRepairKits( BalanceDefines.RepairKitBonusCountForReachingTopRank_ );
				ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.ReceivedTopRankBonusRepairKit, true, stage );
				stageClearRepairKitBonus_ = true;
			}
		}

		bool bestScoreUpdated = false;
		int bestScore = (int) ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.BestScore, stage );

		// Only a strictly higher total replaces the best score; an equal score returns false.
		if( totalScore > bestScore )
		{
			bestScoreUpdated = true;
			ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.BestScore,	totalScore, stage );
		}

		return bestScoreUpdated;
	}

	protected void StageClearOpenMenuScreenTransitionCallback()
	{
		// This is the midpoint callback. Paused_ is set after the menu is active, so the setter
		// leaves time scale at 1 and opens no window.
		menuController_.gameObject.SetActive( true );

		if( StageClearStatus.Clear == stageClearStatus_ )
		{
			menuController_.CurrentMenuStateInstant_ = ClawMenuController.MenuState.StageCleared;
		}
		else if( stageClearStatus_ == StageClearStatus.Failed )
		{
			menuController_.CurrentMenuStateInstant_ = ClawMenuController.MenuState.StageSelect;
		}
		else if( stageClearStatus_ == StageClearStatus.Incomplete )
		{
			menuController_.CurrentMenuStateInstant_ = menuStateToUseOnIncomplete_;
		}

		PlayBGM( SoundManager.BGMType.Menu );
		gameMain_.gameObject.SetActive( false );
		uiController_.gameObject.SetActive( false );
		Paused_ = true;
	}

	protected bool stageClearRepairKitBonus_;

	protected void StageClearOpenMenuScreenTransitionCompletedCallback()
	{
		// This is the completion callback. The repair present window appears only if the top-rank
		// bonus was granted in this stage end.
		if( StageClearStatus.Clear == stageClearStatus_ )
		{
			PluginsController.Instance_.TakeSNSScreenshot();
		}

		if( stageClearRepairKitBonus_ )
		{
			ClawWindowController.Instance_.OpenWindow( ClawWindowController.WindowState.RepairPresent );
		}

		menuController_.ShowHideAdOnPageChange();
	}

	protected void EndStageCleanUp()
	{
	}

	protected void LoadPlayerData()
	{
		// Defaults are created when no save exists, then HP and kit count are copied from the
		// save.
		if( !ClawSaveManager.CheckSaveDataExists() )
		{
			ClawSaveManager.CreateSaveData();
		}
		Rollback();
	}

	protected void Rollback()
	{
		armHP_           = (int) ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.ArmHP );
		repairKitCount_  = (int) ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.RepairKitCount );
	}

	public void PlayBGM( SoundManager.BGMType bgmType )
	{
		// The music option is read on each call; when music is off, any playing track is stopped
		// instead.
		bool musicOn = (bool)ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.OptionMusicOn );
		if( musicOn )
		{
			soundManager_.PlayBGM( bgmType, 0.0f );
		}
		else
		{
			soundManager_.StopBGM();
		}
	}

	public void StopBGM()
	{
		soundManager_.StopBGM();
	}

	public void UpdateNGUISoundVolume()
	{
		bool sfxOn = (bool)ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.OptionSoundEffectsOn );
		if( sfxOn )
		{
			NGUITools.soundVolume = 1.0f;
		}
		else
		{
			NGUITools.soundVolume = 0.0f;
		}
	}

	public enum Language { English = 0, Japanese, };
	public void SetNGUILanguageBasedOnSystemLanguage()
	{
		Language language = (Language) (int) ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.Language );
		// Only Japanese selects the Japanese table; any other stored value falls back to English.
		if( language == Language.Japanese ) { Localization.language = "Japanese"; }
		else { Localization.language = "English"; }
	}

	public bool ShouldFireRepairKitPrompt()
	{
		// True at HP 50 or below, including 0.
		return armHP_ <= MaxArmHPForRepairKitPrompt_;
	}

	public bool CannotAffordToBeginStage()
	{
		// True only when arm HP and kit count are both zero.
		return armHP_ == 0 && 0 == repairKitCount_;
	}

	public bool CanAffordToFullyRestoreHPWithExistingKits()
	{
		// This compares against the unrounded kit need. At HP 35 the need is 65/10 = 6.5, so 7
		// kits pass and 6 fail; at HP 100 the need is 0, so any count passes.
		int hpToFillArmStock = MaxArmHP_ - armHP_;
		float kitsToFillArmStockNonClamped = hpToFillArmStock / (float) HPRestoredByRepairKit_;
		return repairKitCount_ >= kitsToFillArmStockNonClamped;
	}

	public bool CanUseRepairKit()
	{
		return repairKitCount_ >= 1;
	}

	public void UseRepairKit()
	{
		// At zero kits CanAddRepairKits(-1) fails and nothing changes. The save is written here
		// but not flushed.
		if( CanAddRepairKits( -1 ) )
		{
			AddRepairKits( -1 );
			ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.RepairKitCount, repairKitCount_ );
		}
	}

	public void UpdateArmHPFromGameMain()
	{
		// The HP from gameMain_ is copied without being saved.
		armHP_ = gameMain_.ArmHP_;
	}

	public void RecoverHPFromRepairKit()
	{
		// For example, 95 + 10 is clamped to 100. The value is saved but not flushed.
		armHP_ += HPRestoredByRepairKit_;
		armHP_ = Mathf.Clamp( armHP_, MinArmHP_, MaxArmHP_ );
		ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.ArmHP, armHP_ );
	}

	public int UsePossibleRepairKitsCount()
	{
		// This counts the kits needed to fill the arm, rounded up and capped at the kits held. At
		// HP 35, ceil(6.5) gives 7; with 4 kits held it returns 4.
		int hpToFillArmStock		= MaxArmHP_ - armHP_;
		float kitsToFillArmStockNonClamped = hpToFillArmStock / (float) HPRestoredByRepairKit_;
		int   kitsToFillArmStockClamped	= Mathf.CeilToInt( kitsToFillArmStockNonClamped );

		int possibleKits = kitsToFillArmStockClamped;
		if( possibleKits > RepairKitCount_ )
		{
			possibleKits = RepairKitCount_;
		}

		return possibleKits;
	}

	public void UsePossibleRepairKits()
	{
		int startingHP = armHP_;

		int kits = UsePossibleRepairKitsCount();

		// Each iteration spends one kit and adds 10 HP, so the last kit may overshoot and be
		// clamped: 35 + 7 × 10 gives 105, stored as 100. The save is flushed once after the loop,
		// then the menu, if present, animates the gauge from startingHP.
		for( int i = 0; i < kits; ++i )
		{
			if( CanUseRepairKit() )
			{
				UseRepairKit();
				RecoverHPFromRepairKit();
			}
		}

		ClawSaveManager.Flush();

		if( null != ClawMenuController.Instance_ )
		{
			ClawMenuController.Instance_.UpdateRepairKitsLabel();
			ClawMenuController.Instance_.BeginUpdatingLifeGaugeContinuous( startingHP );
		}
	}

	protected const int TutorialFreeRepairKits_ = 10;
	/// <summary>
	/// The result is checked against 0..999 without changing state; AddRepairKits clamps
	/// regardless, so this check decides whether to refuse the change.
	/// </summary>
	public bool CanAddRepairKits( int deltaRepairKits )
	{
		if( repairKitCount_ + deltaRepairKits < MinRepairKitCount_ ) { return false; }
		if( repairKitCount_ + deltaRepairKits > MaxRepairKitCount_ ) { return false; }
		return true;
	}

	public void AddRepairKits( int deltaRepairKits )
	{
		// The count is clamped and saved without a flush, and mirrored into gameMain_ when it
		// exists.
		repairKitCount_ += deltaRepairKits;
		repairKitCount_ = Mathf.Clamp( repairKitCount_, MinRepairKitCount_, MaxRepairKitCount_ );
		ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.RepairKitCount, repairKitCount_ );

		if( null != gameMain_ )
		{
			gameMain_.RepairKitCount_ = repairKitCount_;
		}
	}

	public void TogglePause()
	{
		// Goes through the full Paused_ setter, including time scale and window handling.
		Paused_ = !Paused_;
	}

	public    void AddTutorialRepairKits()
	{
		// Adds 10 kits, or fewer if clamping at 999 applies, marks the first arm breakage as
		// experienced and flushes.
		AddRepairKits( TutorialFreeRepairKits_ );
		ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.ExperiencedFirstArmBreakage, true );
		ClawSaveManager.Flush();
	}


}
