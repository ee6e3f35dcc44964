/*
 * Runs one claw stage: Setup builds the level managers and finds the claw, camera and stage walls,
 * then ReinitSetup loads the stage data, resets score and order, and starts a countdown whose UI
 * callback switches the stage to Playing. Each frame, Update drives the timer, the order
 * regeneration and the arm-broken delay according to the stage state, and that state decides which
 * damage and score events count. Enemies are spawned by choosing a type weighted by the scene's
 * spawn rates and pushed toward the current order, then a position from a run path, stand points
 * or random scatter points. Caught enemies add taste points and order bonus to a clamped total,
 * and a timeout or clear reports the results to ClawGameManager.EndStageCommon.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClawGameMain : MonoBehaviour
{
	protected const float LevelDuration_ = 30f;
	/// <summary>
	/// MinScore_ and MaxScore_ bound totalScore_ in RecalculateScore, so a large arm damage penalty
	/// never makes the score negative.
	/// </summary>
	protected const int MinScore_ = 0;
	protected const int MaxScore_ = 9999999;
	/// <summary>
	/// Distance kept from each wall's inner face when random scatter points are drawn.
	/// </summary>
	protected const float ScatterpointLeeway_ = 1.5f;
	/// <summary>
	/// Lowest z a scatter point may take; FindRandomScatterpointsWithinRing raises its lower z
	/// bound to this value.
	/// </summary>
	protected const float ScatterpointProtectFromEnteringCauldronMinZ_ = -2f;
	/// <summary>
	/// Number of random candidate positions tried per spawn when neither a run path nor a stand
	/// point gives a position.
	/// </summary>
	protected const int SpawnPosScatterPointCount_ = 10;
	/// <summary>
	/// Minimum planar distance a stand point or scatter point must keep from the nearest enemy to
	/// be accepted; for scatter points the claw counts as well.
	/// </summary>
	protected const float DisallowScatterpointMinThreshold_ = 3f;
	/// <summary>
	/// Seconds between the arm reaching zero HP and the game over or repair tutorial window
	/// opening.
	/// </summary>
	protected const float FailedHPSequenceDuration_ = 6f;
	/// <summary>
	/// When the field drops to this many enemies or fewer, AlertEnemyDestroyed refills it up to
	/// maxSceneEnemyCount_.
	/// </summary>
	protected const int EnemiesLeftForRespawn_ = 1;
	/// <summary>
	/// Delay in seconds after an order is completed or ruined before a new order is generated and
	/// shown.
	/// </summary>
	protected const float RegenerateOrderWaitDuration_ = 0.5f;
	/// <summary>
	/// Seconds after the start countdown begins before the in-game tutorial launch is requested.
	/// </summary>
	protected const float CountdownToShowTutorialDuration_ = 1.5f;

	// Selfs.
	protected static ClawGameMain instance_ = null;
	/// <summary>
	/// Set only by the first Setup call; later instances do not replace it.
	/// </summary>
	public static ClawGameMain Instance_ { get { return instance_; } }
	/// <summary>
	/// Undefined is the value before ReinitSetup starts the countdown; StageProgressStates is a
	/// count entry and is not assigned here.
	/// </summary>
	protected enum StageProgressState
	{
		Countdown,
		Playing,
		Cleared,
		FailedTime,
		FailedHP,
		StageProgressStates,
		Undefined			
	}
	protected StageProgressState stageProgressState_ = StageProgressState.Undefined;
	protected ClawStage.StageType currentStage_ = ClawStage.StageType.Undefined;
	protected SceneDataController sceneData_;
	protected EffectManager effectManager_;
	public EffectManager EffectManager_ { get { return effectManager_; } }
	protected EnemyPoolManager enemyPoolManager_;
	public EnemyPoolManager EnemyPoolManager_ { get { return enemyPoolManager_; } }
	protected EnemyIndicatorIconPool enemyIndicatorIconPool_;
	public EnemyIndicatorIconPool EnemyIndicatorIconPool_ { get { return enemyIndicatorIconPool_; } }
	protected GameUIController uiController_;
	/// <summary>
	/// Enemies on the field. Spawn type caps, spawn spacing and order generation read it,
	/// PopulateFieldEnemyList rebuilds it from the scene, and AlertEnemyDestroyed removes entries.
	/// </summary>
	protected List<FieldEnemyBase> fieldEnemies_ = new List<FieldEnemyBase>();
	public List<FieldEnemyBase> FieldEnemies_ { get { return fieldEnemies_; } }
	public ClawMainCameraController MainCamera_ { get { return mainCamera_; } }
	protected ClawMainCameraController mainCamera_;
	protected ClawController clawController_;
	public ClawController ClawController_ { get { return clawController_; } }

	// Stage status.
	protected BoxCollider[] stageWalls_ = new BoxCollider[ (int) Defines.StageWall.StageWalls ];
	protected StageProgressState StageProgressState_
	{
		get { return stageProgressState_; }
		set { stageProgressState_ = value; }
	}
	public bool GamePlayable_ { get { return ( StageProgressState.Playing == stageProgressState_ ); } }
	/// <summary>
	/// True in Playing, FailedHP and Cleared; false in Countdown, FailedTime and Undefined.
	/// </summary>
	public bool GameNotPermanentlyLost_
	{
		get
		{
			return (
				stageProgressState_ == StageProgressState.Playing ||
				stageProgressState_ == StageProgressState.FailedHP || // Repair tutorial window could be up, and player could choose retry. Thus this state doesn't mean Game is surely lost.
				StageProgressState.Cleared == stageProgressState_
			);
		}
	}
	/// <summary>
	/// Overwritten from ClawGameManager in PrepareStageData and HealClawInGame, and kept between
	/// MinArmHP_ and MaxArmHP_ by DamageClaw.
	/// </summary>
	protected int armHP_ = ClawGameManager.MaxArmHP_;
	public int ArmHP_ { get { return armHP_; } }
	/// <summary>
	/// Threshold the total score must reach or equal when time runs out to clear the stage.
	/// </summary>
	protected int targetScore_;
	protected float countdownTimer_;
	/// <summary>
	/// Both hold the time limit rounded up, so a limit of 29.2 seconds stores 30.
	/// </summary>
	protected int stageCurrentTime_;
	protected int stageMaxTime_;
	public float CountdownTimer_ { get { return countdownTimer_; } }

	// Consumables.
	protected int repairKitCount_;
	public int RepairKitCount_
	{
		get { return repairKitCount_; }
		set { repairKitCount_ = value; }
	}

	// Progress.
	protected int armReceivedDamage_;		// Damage the Arm has suffered. Used for bonus calculations.
	/// <summary>
	/// Set by InitiateFailedHPSequence and cleared when the delay ends, so the delay's window opens
	/// once.
	/// </summary>
	protected bool showingFailedHPSequence_;
	protected float failedHPSequenceTimer_;
	protected int maxSceneEnemyCount_;
	/// <summary>
	/// Refill target used by AlertEnemyDestroyed; it has no value of its own until something
	/// outside sets it.
	/// </summary>
	public int MaxSceneEnemyCount_ { set { maxSceneEnemyCount_ = value; } }

	// Order.
	protected FieldEnemyBase.EnemyType[] upcomingOrders_ = new FieldEnemyBase.EnemyType[ ClawOrder.MaxOrderLength_ ];
	protected ClawOrder.ClawOrderState[] orderStates_ = new ClawOrder.ClawOrderState[ ClawOrder.MaxOrderLength_ ];
	/// <summary>
	/// orderCounter_ indexes the next expected slot and orderLength_ counts the slots that are not
	/// Undefined; catching continues only while the counter is below the length and the order is
	/// not ruined.
	/// </summary>
	protected int orderCounter_;
	protected int orderLength_;
	protected bool orderRuined_;
	/// <summary>
	/// While true, UpdateRegenerateOrderWaiting counts toward RegenerateOrderWaitDuration_ and then
	/// builds a fresh order.
	/// </summary>
	protected bool regenerateOrderWaiting_;
	protected float regenerateOrderWaitTimer_;   

	// Score Points.
	protected int sinnersCaught_;
	/// <summary>
	/// totalScore_ is tastePoints_ + orderBonus_ + armDamageBonus_, clamped; sinnersCaught_ is only
	/// counted and reported.
	/// </summary>
	protected int tastePoints_;
	protected int orderBonus_;
	protected int armDamageBonus_;
	protected int totalScore_;			// Cached value. Only for RecalculateAndDisplayScore() and LossChecks.

	// Tutorials.
	protected bool countingDownToShowTutorial_;
	protected float countdownToShowTutorialTimer_;


	//////////////
	// TESTING. //
	//////////////

	/* Request shake testing. */
	public float TestShakeForce_ = 100f;
	/// <summary>
	/// These and TestShakeForce_ set the enemy and claw shake forces and the camera shake used by
	/// OrderShakeAttack.
	/// </summary>
	public float TestShakeForceClaw_ = 1000f;
	public float TestCamShakeDuration_ = 0.5f;
	public float TestCamMaxShakeOffset_ = 1.0f;
	public int TestCamMaxShakeIterations_ = 5;


	// ------------------------------------------

	#region Setup.
	public void Setup( GameUIController uiController )
	{
		// Keep the first registered instance.
		if( null == instance_ )
		{
			instance_ = this;
		}
		// Assigned before initialisation because InitialiseBaseObjects places the indicator pool
		// at the UI controller and reads its camera.
		uiController_ = uiController;

		// Now time to initialise.
		InitialiseBaseObjects();
		// Walls are looked up by name after the managers exist; wall limits and spawn positions
		// cannot be computed before this.
		AttachParts();
	}

	void Update()
	{
		// Only Playing advances the timer, the UI time and the order regeneration wait; FailedHP
		// runs only the delay before the window, and other states do nothing here.
		switch( StageProgressState_ )
		{
			case StageProgressState.Playing:
				{
					// Track stage left time.
					UpdateGameTime();
					UpdateUIPerFrame();
					UpdateRegenerateOrderWaiting();
				}
				break;

			case StageProgressState.FailedHP:
				UpdateFailedHPSequence();
				break;
		}

		// Check for tutorial.
		UpdateEnterTutorialCountdown();

		// The tutorial countdown above runs in every state, including the start countdown. The
		// keys below are test shortcuts: F1 spawns an enemy, F2 damages the claw, F5 forces a
		// clear with score 7777, F6 forces a timeout failure, and W regenerates the order at once.
		if( Input.GetKeyDown( KeyCode.F1 ) )
		{
			SpawnNewEnemy();
		}
		else if( Input.GetKeyDown( KeyCode.F2 ) )
		{
			DamageClaw( SpawnPosScatterPointCount_ );
		}
		else if( Input.GetKeyDown( KeyCode.F5 ) )
		{
			// Force score, and check.
			if( GamePlayable_ )
			{
				// Set directly, bypassing RecalculateScore, so EndStageCommon later receives 7777
				// as the total while the score parts keep their values.
				totalScore_ = 7777;
				BeginGameCleared();
			}
		}
		else if( Input.GetKeyDown( KeyCode.F6 ) )
		{
			if( GamePlayable_ )
			{
				BeginGameFailed();
			}
		}
		else if( Input.GetKeyDown( KeyCode.W ) )
		{
			GenerateOrderBasedOnExistingEnemies();
			uiController_.BeginResetOrder( upcomingOrders_ );
		}
	}
	#endregion Setup.

	#region Testing / Deprecated / Code Repeat.

	public void CookEnemy( FieldEnemyBase feb )
	{
	}
	#endregion // Testing / Deprecated / Code Repeat.

	#region Enemies.

	/// <summary>
	/// The Contains check stops one enemy being removed twice, but a repeated call still runs the
	/// respawn logic below.
	/// </summary>
	public void AlertEnemyDestroyed( FieldEnemyBase feb, bool diedFromFalling )
	{
		// Alert that an Enemy was Destroyed, so we can respawn.

		// Shouldn't be called twice for one instance.
		if( FieldEnemies_.Contains( feb ) )
		{
			FieldEnemies_.Remove( feb );
		}

		// If run out of enemies, respawn all.
		if( FieldEnemies_.Count <= EnemiesLeftForRespawn_ )
		{
			// With maxSceneEnemyCount_ 6 and one enemy left, five are spawned; with none left,
			// six. If the count is above the target, the result is negative and nothing spawns.
			int enemiesToSpawn = ( maxSceneEnemyCount_ - FieldEnemies_.Count );
			for( int c = 0; c < enemiesToSpawn; c++ )
			{
				SpawnNewEnemy();
			}
		}
		// Along with in possible cases where 1 enemy always remains, spawn an enemy when another falls.
		else
		{
			// Spawn a new enemy to compensate for a lost enemy.
			if( diedFromFalling )
			{
				// While more than one enemy remains, only deaths from falling are replaced one for
				// one; other deaths leave the field smaller.
				SpawnNewEnemy();
			}
		}
	}
	#endregion Enemies.

	#region Score.

	/// <summary>
	/// Maps accumulated arm damage to a penalty in bands of 20: 1 to 20 gives -100, 21 to 40 gives
	/// -200, and above 80 gives -500. For example, 45 damage falls in the above-40 band and gives
	/// -300.
	/// </summary>
	protected void RecalculateArmDamageBonus()
	{
		// Arm Damage between 0 and 100. See stage design document.
		if( armReceivedDamage_ > 80 )
		{
			armDamageBonus_ = -500;
		}
		else if( armReceivedDamage_ > 60 )
		{
			armDamageBonus_ = -400;
		}
		else if( armReceivedDamage_ > 40 )
		{
			armDamageBonus_ = -300;
		}
		else if( armReceivedDamage_ > 20 )
		{
			armDamageBonus_ = -200;
		}
		else if( armReceivedDamage_ > 0 )
		{
			armDamageBonus_ = -100;
		}
		else
		{
			armDamageBonus_ = 0;	// Perfect!
		}
	}

	protected void RecalculateScore()
	{
		RecalculateArmDamageBonus();
		// For example, taste 1200 + order 300 + damage -200 gives 1300; a sum below zero becomes 0
		// after the clamp.
		totalScore_ = ( tastePoints_ + orderBonus_ + armDamageBonus_ );
		totalScore_ = Mathf.Clamp( totalScore_, MinScore_, MaxScore_ );
	}

	protected void RecalculateAndDisplayScore()
	{
		RecalculateScore();
		// RecalculateScore must run first so the UI receives the refreshed cached total.
		uiController_.UpdateScoreDelayed( totalScore_ );
	}
	#endregion Score.

	/* Scoring. */
	// Returns the order bonus earned by this enemy.
	public int AddEnemyScore( FieldEnemyBase.EnemyType enemyType, int tastePoints )
	{
		// The result is 0 when the caught type is wrong, when no order is active, or when time has
		// run out.
		int usefulPoints = 0;

		// Freeze points once time has run out.
		if( StageProgressState_ != StageProgressState.FailedTime )
		{
			sinnersCaught_++;
			tastePoints_ += tastePoints;
			usefulPoints = UpdateOrderWithEnemyType( enemyType );
			RecalculateAndDisplayScore();
		}
		return usefulPoints;
	}

	#region Arm State.

	/// <summary>
	/// Shakes each field enemy, then the claw, which receives the damage, then the camera; the
	/// force and camera values come from the test fields.
	/// </summary>
	public void OrderShakeAttack( int damage )
	{
		foreach( FieldEnemyBase feb in fieldEnemies_ )
		{
			feb.ReceiveBossAttackShake( TestShakeForce_ );
		}
		clawController_.ReceiveBossAttackShake( TestShakeForceClaw_, damage, -1 );
		mainCamera_.ShakeInitiate( TestCamShakeDuration_, TestCamMaxShakeOffset_, TestCamMaxShakeIterations_ );
	}
	#endregion Arm State.

	#region Setup.

	public void QuitToMenu( ClawMenuController.MenuState menuState )
	{
		// Reports the stage as Incomplete, passing totalScore_ as last cached by a recalculation.
		ClawGameManager.Instance_.EndStageCommon( ClawGameManager.StageClearStatus.Incomplete, armHP_, repairKitCount_, sinnersCaught_, tastePoints_, orderBonus_, armDamageBonus_, totalScore_, menuState );
	}

	#region Setup Steps.
	protected void AttachParts()
	{
		for( int wallCounter = 0; wallCounter < (int) Defines.StageWall.StageWalls; wallCounter++ )
		{
			// Each index must match the name at the same index in StageWallNames_; GameObject.Find
			// returns null for a missing name, which makes GetComponent throw here.
			stageWalls_[ wallCounter ] = GameObject.Find( Defines.StageWallNames_[ wallCounter ] ).GetComponent<BoxCollider>();
		}
	}

	protected void InitialiseBaseObjects()
	{
		// Spawn the sound manager if none exists yet.
		if( null == SoundManager.Instance )
		{
			// A SoundManager is created only when none exists, so one survives across repeated
			// stage setups.
			Instantiate( Resources.Load( "System/SoundManager" ) );
		}

		// Spawn new level managers, and initialise.
		GameObject effectsManagerGo = Utility.InstantiateAsChildOf( "System/EffectManager", transform, true );
		effectManager_ = effectsManagerGo.GetComponent<EffectManager>();

		GameObject enemyPoolManagerGo = Utility.InstantiateAsChildOf( "System/EnemyPoolManager", transform, true );
		enemyPoolManager_ = enemyPoolManagerGo.GetComponent<EnemyPoolManager>();

		// Claw is already placed in the scene.
		clawController_ = GameObject.FindGameObjectWithTag( Tags.Claw ).GetComponent<ClawController>();
		// The claw is set up before its ZoomTarget_ is handed to the camera.
		clawController_.Setup();

        // Camera is already placed in the scene.
		GameObject cam = GameObject.FindGameObjectWithTag( Tags.MainCamera );
		mainCamera_ = cam.GetComponent<ClawMainCameraController>();
        mainCamera_.ZoomTarget_ = clawController_.ZoomTarget_;

		// Enemy Indicator Pool.
		GameObject enemyIndicatorIconPoolGo = Utility.InstantiateAsChildOf( "System/EnemyIndicatorIconPool", transform, true );
		enemyIndicatorIconPoolGo.transform.position = uiController_.transform.position;
		enemyIndicatorIconPool_ = enemyIndicatorIconPoolGo.GetComponent<EnemyIndicatorIconPool>();
		// The pool gets two cameras: the world camera from the camera rig's "Actual Camera" child
		// and the UI camera from the UI controller's "Camera" child.
		enemyIndicatorIconPool_.Setup( cam.transform.Find( "Actual Camera" ).GetComponent<Camera>(), uiController_.transform.Find( "Camera" ).GetComponent<Camera>() );
	}
	#endregion Setup Steps.
	#endregion Setup.

	#region Stage State.

	// Counters.
	protected void UpdateGameTime()
	{
		if( GamePlayable_ )
		{
			countdownTimer_ -= Time.deltaTime;
			// Once the timer passes zero, the score is recalculated and compared with the target;
			// for example, with target 1000 a total of exactly 1000 clears. Both outcomes leave
			// Playing, so this runs once.
			if( countdownTimer_ < 0f )
			{
				// Time Out!
				SoundManager.Instance.PlaySE( SoundManager.SEType.TimeOver, Vector3.zero, false );

				RecalculateAndDisplayScore();
				if( totalScore_ >= targetScore_ )
				{
					BeginGameCleared();
				}
				else
				{
					BeginGameFailed();
				}
			}
		}
	}
	
	public void BeginGameFailed()
	{
		StageProgressState_ = StageProgressState.FailedTime;
		// The UI effect calls back by method name when it finishes, so the string must keep
		// matching FailedEffectOnCompleteCallback.
		uiController_.BeginFailedEffect( this, "FailedEffectOnCompleteCallback" );
	}
	
	public void FailedEffectOnCompleteCallback()
	{
		// The game pauses and the score is stored for the Failed window before the stage result is
		// reported with StageSelect as the menu to return to.
		ClawGameManager.Instance_.Paused_ = true;
		ClawWindowController.Instance_.CachedScoreAchieved_ = totalScore_;
		ClawWindowController.Instance_.OpenWindow( ClawWindowController.WindowState.Failed );

		ClawGameManager.StageClearStatus stageClearStatus = ClawGameManager.StageClearStatus.Failed;
		ClawGameManager.Instance_.EndStageCommon( stageClearStatus, armHP_, repairKitCount_, sinnersCaught_, tastePoints_, orderBonus_, armDamageBonus_, totalScore_, ClawMenuController.MenuState.StageSelect );
	}

	public void BeginGameCleared()
	{
		StageProgressState_ = StageProgressState.Cleared;
		// As with failure, the string must match ClearedEffectOnCompleteCallback, which pauses and
		// reports a Clear result.
		uiController_.BeginClearedEffect( this, "ClearedEffectOnCompleteCallback" );
	}

	public void ClearedEffectOnCompleteCallback()
	{
		ClawGameManager.Instance_.Paused_ = true;
		ClawGameManager.StageClearStatus stageClearStatus = ClawGameManager.StageClearStatus.Clear;
		ClawGameManager.Instance_.EndStageCommon( stageClearStatus, armHP_, repairKitCount_, sinnersCaught_, tastePoints_, orderBonus_, armDamageBonus_, totalScore_, ClawMenuController.MenuState.StageSelect );
	}
	#endregion Stage State.

	#region Update.

	protected void UpdateUIPerFrame()
	{
		uiController_.UpdateRemainingTime( countdownTimer_ );
	}
	#endregion Update.

	#region Position Finders.

	protected void PopulateFieldEnemyList()
	{
		fieldEnemies_.Clear();
		// Discards previous entries and rebuilds from every active FieldEnemyBase that Unity finds
		// in the loaded scenes.
		FieldEnemyBase[] foundEnemies = FindObjectsOfType( typeof( FieldEnemyBase ) ) as FieldEnemyBase[];
		foreach( FieldEnemyBase feb in foundEnemies )
		{
			fieldEnemies_.Add( feb );
		}
	}

	/// <summary>
	/// Returns the inner face of a wall: its centre moved inward by half its local y scale, which
	/// is treated as the wall's thickness. A Top wall at z 10 with y scale 2 gives 9; a Left wall
	/// at x -8 with y scale 2 gives -7. Any other enum value gives 0.
	/// </summary>
	public float FindStageWallLimit( Defines.StageWall stageWall )
	{
		float wallLimit = 0f;
		int iStageWall = (int) stageWall;
		float mod = 0.5f * stageWalls_[ iStageWall ].transform.localScale.y;
		switch( stageWall )
		{
			case Defines.StageWall.Top:
				wallLimit = stageWalls_[ iStageWall ].transform.position.z - mod;
				break;
				
			case Defines.StageWall.Bottom:
				wallLimit = stageWalls_[ iStageWall ].transform.position.z + mod;
				break;
				
			case Defines.StageWall.Left:
				wallLimit = stageWalls_[ iStageWall ].transform.position.x + mod;
				break;
				
			case Defines.StageWall.Right:
				wallLimit = stageWalls_[ iStageWall ].transform.position.x - mod;
				break;
		}
		
		return wallLimit;
	}

	/// <summary>
	/// True when the transform is past the wall's inner face; a positive mod moves the threshold
	/// inward. For example, with a Top limit of 9 and mod 1, any z above 8 counts as out.
	/// </summary>
	public bool TransformRingOutInDirection( Transform compTransform, Defines.StageWall direction, float mod = 0f )
	{
		bool ringedOut = false;
		float wallLimit = FindStageWallLimit( direction );
		switch( direction )
		{
			case Defines.StageWall.Top:
				ringedOut = ( compTransform.position.z > ( wallLimit - mod ) );
				break;
				
			case Defines.StageWall.Bottom:
				ringedOut = ( compTransform.position.z < ( wallLimit + mod ) );
				break;
				
			case Defines.StageWall.Left:
				ringedOut = ( compTransform.position.x < ( wallLimit + mod ) );
				break;
				
			case Defines.StageWall.Right:
				ringedOut = ( compTransform.position.x > ( wallLimit - mod ) );
				break;
		}
		
		return ringedOut;
	}
	
	public bool TransformRingOut( Transform compTransform )
	{
		bool ringedOut = false;
		// Checks all four walls with no margin and stops at the first one crossed.
		for( int dirCt = 0; dirCt < (int) Defines.StageWall.StageWalls; dirCt++ )
		{
			Defines.StageWall curDirection = (Defines.StageWall) dirCt;
			if( TransformRingOutInDirection( compTransform, curDirection ) )
			{
				ringedOut = true;
				break;
			}
		}
		return ringedOut;
	}

    /// <summary>
    /// Returns count points on the x-z plane inside the walls. With Left at -7 and Right at 7, x is
    /// drawn from -5.5 to 5.5.
    /// </summary>
    protected Vector2[] FindRandomScatterpointsWithinRing( int count )
    {
        Vector2[] res = new Vector2[ count ];

        // Choose a random scatter point within the wall limits.
        float xMin = ( FindStageWallLimit( Defines.StageWall.Left ) + ScatterpointLeeway_ );
        float xMax = ( FindStageWallLimit( Defines.StageWall.Right ) - ScatterpointLeeway_ );
        float zMin = ( FindStageWallLimit( Defines.StageWall.Bottom ) + ScatterpointLeeway_ );
        float zMax = ( FindStageWallLimit( Defines.StageWall.Top ) - ScatterpointLeeway_ );

        // Keep clear of the cauldron.
        zMin = Mathf.Clamp( zMin, ScatterpointProtectFromEnteringCauldronMinZ_, zMax );

        for( int ct = 0; ct < count; ct++ )
        {
            float x = UnityEngine.Random.Range( xMin, xMax );
            float z = UnityEngine.Random.Range( zMin, zMax );
            res[ ct ] = new Vector2( x, z );
        }

        return res;
    }

	protected void GenerateOrderData( ClawStage.StageType clawStage, List<FieldEnemyBase.EnemyType> initialEnemyList, List<FieldEnemyBase.EnemyType> potentialEnemyList )
	{
		orderCounter_ = 0;
		orderLength_ = 0;
		orderRuined_ = false;
		// Every slot is reset to Incomplete, and orderLength_ counts the slots that are not
		// Undefined. An order of Ogre, Chubby and then Undefined slots gives length 2.
		upcomingOrders_ = ClawOrder.GenerateOrder( clawStage, initialEnemyList, potentialEnemyList );
		for( int orderCt = 0; orderCt < ClawOrder.MaxOrderLength_; orderCt++ )
		{
			orderStates_[ orderCt ] = ClawOrder.ClawOrderState.Incomplete;
			if( upcomingOrders_[ orderCt ] != FieldEnemyBase.EnemyType.Undefined )
			{
				orderLength_++;
			}
		}
	}

	protected int UpdateOrderWithEnemyType( FieldEnemyBase.EnemyType enemyType )
	{
		int usefulPoints = 0;
		// After a ruin or completion, further catches score no bonus until a new order is
		// generated.
		if( orderCounter_ < orderLength_ && !orderRuined_ )
		{
			// Correct enemy order?
			if( enemyType == upcomingOrders_[ orderCounter_ ] )
			{
				// Yes. Another point to your credit.
				usefulPoints = ClawOrder.OrderBonus_[ orderCounter_ ];
				// The bonus depends on the slot position, read from ClawOrder.OrderBonus_ at the
				// current counter.
				orderBonus_ += usefulPoints;
				uiController_.BeginOrderSuccessFailure( orderCounter_, ClawOrder.ClawOrderState.Success );
				orderStates_[ orderCounter_ ] = ClawOrder.ClawOrderState.Success;
			}
			else
			{
				// No. 0 points.
				// Update remaining orders as wrong.
				for( int c = orderCounter_; c < orderLength_; c++ )
				{
					// A wrong catch marks the current slot and every later slot as failed. For
					// example, with order A, B, C after catching A, catching C fails slots 1 and 2
					// and ruins the order.
					uiController_.BeginOrderSuccessFailure( c, ClawOrder.ClawOrderState.Failure );
					orderStates_[ c ] = ClawOrder.ClawOrderState.Failure;
				}
				orderRuined_ = true;
			}
			
			// The counter advances on both outcomes, so completing or ruining the order starts the
			// regeneration wait.
			orderCounter_++;
			bool completed = ( orderCounter_ >= orderLength_ );
			
			if( completed || orderRuined_ )
			{
				BeginRegenerateOrderWaiting();
			}
		}
		
		return usefulPoints;
	}
	
	protected void CleanOrderData()
	{
		orderCounter_ = 0;
		for( int k = 0; k < ClawOrder.MaxOrderLength_; k++ )
		{
			upcomingOrders_[ k ] = FieldEnemyBase.EnemyType.Undefined;
		}
	}

	protected FieldEnemyBase.EnemyType GetNextOrderEnemyType()
	{
		FieldEnemyBase.EnemyType res = FieldEnemyBase.EnemyType.Undefined;
		// Undefined means there is no active order slot, either because every slot has been
		// handled or because the order is ruined.
		if( orderCounter_ < orderLength_ && !orderRuined_ )
		{
			res = upcomingOrders_[ orderCounter_ ];
		}
		return res;
	}
	
	protected void BeginRegenerateOrderWaiting()
	{
		// Need to wait before displaying order results.
		regenerateOrderWaitTimer_ = 0f;
		// Resetting the timer means a repeated call restarts the full wait.
		regenerateOrderWaiting_ = true;
	}
	
	protected void UpdateRegenerateOrderWaiting()
	{
		if( regenerateOrderWaiting_ )
		{
			// Runs only from the Playing branch of Update, so the wait pauses in any other state.
			regenerateOrderWaitTimer_ += Time.deltaTime;
			if( regenerateOrderWaitTimer_ > RegenerateOrderWaitDuration_ )
			{
				// Regenerate now.
				GenerateOrderBasedOnExistingEnemies();
				uiController_.BeginResetOrder( upcomingOrders_ );
				
				regenerateOrderWaiting_ = false;
			}
		}
	}
	#endregion Update.

	#region Harm.

	public void DamageClaw( int damage )
	{
		// Damage is ignored outside Playing, including during the countdown and after the arm
		// breaks.
		if( GamePlayable_ )
		{
			// Sounds.
			SoundManager.Instance.PlaySE( SoundManager.SEType.ClawDamaged, clawController_.transform.position, false );

			// Health decreases.
			armHP_ -= damage;
			// The full damage counts toward the bonus before HP is clamped. With 5 HP and 10
			// damage, HP becomes 0 while received damage grows by 10.
			armReceivedDamage_ += damage;
			armHP_ = Mathf.Clamp( armHP_, ClawGameManager.MinArmHP_, ClawGameManager.MaxArmHP_ );
			
			// Arm Health updates.
			ClawController_.SetHP( armHP_, true );
			uiController_.UpdateHPDelayed( armHP_ );

			// Arm Damage Bonus recalculated, so score is recalculated and shown.
			RecalculateAndDisplayScore();

			// HP is saved after every hit, not only at stage end.
			ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.ArmHP, armHP_ );
			ClawSaveManager.Flush();

			// Zero HP moves the state to FailedHP, so later damage calls are ignored until
			// HealClawInGame restores Playing.
			if( 0 == armHP_ )
			{
				InitiateFailedHPSequence();
			}
		}
	}
	#endregion Harm.

	#region Healing.

	/// <summary>
	/// Lets ClawGameManager spend repair kits, then copies its kit count and HP back, updates the
	/// claw and UI, saves both values and resumes play. The timer continues from where it stopped,
	/// because UpdateGameTime does not run in FailedHP.
	/// </summary>
	public void HealClawInGame()
	{
		// Fiddle with counts.
		ClawGameManager.Instance_.UsePossibleRepairKits();				// Subtracts possible value if count possitive
		repairKitCount_ = ClawGameManager.Instance_.RepairKitCount_;

		// Fiddle with health.
		armHP_ = ClawGameManager.Instance_.ArmHP_;
		
		// Update display.
		ClawController_.SetHP( armHP_, false );
		uiController_.UpdateHPDelayed( armHP_ );

		// Show healing effect.
		ClawController_.ShowHealingEffect();
		
		// Write health data obtained from ClawGameManager.
		ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.ArmHP, armHP_ );
		ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.RepairKitCount, repairKitCount_ );
		ClawSaveManager.Flush();

		// Play again now.. From exactly this spot.
		ClawGameManager.Instance_.Paused_ = false;
		stageProgressState_ = StageProgressState.Playing;		// Counter reset not necessary.
	}
	#endregion Harm.

	#region Encore.

	public void ReinitSetup( SceneDataController sceneData )
	{
		// Re-initialises all references and setups from here.
		sceneData_ = sceneData;
		// Clears any pending regeneration from a previous run so it cannot replace the fresh
		// order.
		regenerateOrderWaiting_ = false;

		// sceneData_ must be set first because order generation reads its spawn rates; the UI is
		// reinitialised afterwards with the prepared values.
		PrepareStageData();
		uiController_.ReinitialiseUI( this, clawController_, countdownTimer_, totalScore_, targetScore_, fieldEnemies_.Count, armHP_ );
		BeginStartCountdown();

		// Remove Ads.
		PluginsController.Instance_.RemoveAds();

	}
	#endregion Encore.
	
	#region Stage Data Preparation.

	protected void PrepareStageData()
	{
		// Additional Initialisation.
		currentStage_ = ClawGameManager.Instance_.CurrentStage_;
		int ordinalStage = (int) currentStage_;
		// The time limit and target score come from StageTypeData_, indexed by the stage's enum
		// ordinal.
		countdownTimer_ = ClawStage.StageTypeData_[ ordinalStage ].timeLimit_;
		stageCurrentTime_ = stageMaxTime_ = Mathf.CeilToInt( countdownTimer_ );
		armHP_ = ClawGameManager.Instance_.ArmHP_;				// Player carries forward his arms condition (levels don't repair him).
		repairKitCount_ = ClawGameManager.Instance_.RepairKitCount_;
		armReceivedDamage_ = 0;				// Reset damage point counter used for bonus calculations.
		ClawController_.SetHP( armHP_, false );
		totalScore_ = 0;
		armDamageBonus_ = 0;
		orderBonus_ = 0;
		tastePoints_ = 0;
		sinnersCaught_ = 0;
		// With every part at zero and no received damage, this yields a total of 0 and a bonus of
		// 0.
		RecalculateScore();
		targetScore_ = ClawStage.StageTypeData_[ ordinalStage ].targetScore_;
		showingFailedHPSequence_ = false;
		// The enemy list is rebuilt next because the order generation below takes its initial
		// types from the field.
		failedHPSequenceTimer_ = 0f;
		
		// Enemy Store.
		PopulateFieldEnemyList();
		
		// Generate a new order.
		GenerateOrderBasedOnExistingEnemies();
		
		// Publish order.
		uiController_.InitialiseOrderDisplay( upcomingOrders_ );
	}
	
	protected void GenerateOrderBasedOnExistingEnemies()
	{
		// Pop Initial enemy pool with enemies currently in game.
		List<FieldEnemyBase.EnemyType> initialEnemies = new List<FieldEnemyBase.EnemyType>();
		foreach( FieldEnemyBase feb in fieldEnemies_ )
		{
			// Blacklist special enemy requirements.
			if( feb.CanBeAddedToOrderList_ )
			{
				// Adds one entry per eligible enemy, so two Ogres on the field give two Ogre
				// entries.
				initialEnemies.Add( feb.EnemyType_ );
			}
		}
		
		// Pop potential enemy pool with enemies considered spawnable, i.e. spawn rate is not 0.
		List<FieldEnemyBase.EnemyType> potentialEnemies = new List<FieldEnemyBase.EnemyType>();
		
		for( int c = 0; c < (int) FieldEnemyBase.EnemyType.EnemyTypes; c++ )
		{
			// Only types with a positive spawn rate in this scene can appear as potential future
			// order entries.
			if( sceneData_.SpawnRate_[ c ] > 0 )
			{
				FieldEnemyBase.EnemyType ftype = (FieldEnemyBase.EnemyType) c;
				if( !potentialEnemies.Contains( ftype ) )
				{
					potentialEnemies.Add( ftype );
				}
			}
		}
		
		// Generate order data from the enemy sources above.
		GenerateOrderData( currentStage_, initialEnemies, potentialEnemies );
	}
	#endregion Stage Data Preparation.
	
	#region Start Countdown.

	protected void BeginStartCountdown()
	{
		StageProgressState_ = StageProgressState.Countdown;

		// The UI calls EndStartCountdownCallback by name when the count effect ends.
		uiController_.DisplayStartCountEffect( this, "EndStartCountdownCallback" );

		// Schedule launch of ingame tutorial (if at all necessary).
		BeginEnterTutorialCountdown();
	}

	public void EndStartCountdownCallback()
	{
		// Play begins only here, so the timer and damage stay inactive throughout the count
		// effect.
		StageProgressState_ = StageProgressState.Playing;
		ClawGameManager.Instance_.PlayBGM( SoundManager.BGMType.Game );
	}
	#endregion Start Countdown.
	
	#region Start Tutorial.

	protected void BeginEnterTutorialCountdown()
	{
		countingDownToShowTutorial_ = true;
		countdownToShowTutorialTimer_ = 0f;
	}
	
	protected void UpdateEnterTutorialCountdown()
	{
		if( countingDownToShowTutorial_ )
		{
			countdownToShowTutorialTimer_ += Time.deltaTime;
			// One-shot: once 1.5 seconds pass, the launch is requested whatever the stage state is
			// and the flag is cleared.
			if( countdownToShowTutorialTimer_ > CountdownToShowTutorialDuration_ )
			{
				ClawGameManager.Instance_.LaunchInGameTutorial(); // 1st Time Tutorials: Execution starts here.
				countingDownToShowTutorial_ = false;
			}
		}
	}
	#endregion Start Tutorial.

	#region Gameplay.
	
	/* Spawning. */
	protected FieldEnemyBase.EnemyType DetermineEnemyTypeToSpawn( RunPath unusedRunPath )
	{
		// Pick values randomly, weighted by the stage's spawn rates.

		// Pop list.
		List<FieldEnemyBase.EnemyType> populatedOptions = new List<FieldEnemyBase.EnemyType>();
		// Starts from every real enemy type, removes types that hit field caps or need an
		// unavailable run path, draws one by spawn-rate weight, then lets the pending order
		// override the draw.
		foreach( FieldEnemyBase.EnemyType eType in System.Enum.GetValues( typeof( FieldEnemyBase.EnemyType ) ) )
		{
			// Ignore the count entry and undefined.
			if( eType != FieldEnemyBase.EnemyType.EnemyTypes && eType != FieldEnemyBase.EnemyType.Undefined )
			{
				populatedOptions.Add( eType );
			}
		}


		// --- COUNTERS OF SPECIFIC ENEMIES HERE ---
		// Prelim. pop.
		int chubbyCt = 0;
		// Caps: at most one Decap, one of the Mimic family (Mimic and MimicRun together), and two
		// of the Chubby family. For example, one Chubby plus one ChubbyRoll removes both Chubby
		// types.
		int decapCt = 0;
		int mimicCt = 0;
		
		foreach( FieldEnemyBase feb in fieldEnemies_ )
		{
			switch( feb.EnemyType_ )
			{
				case FieldEnemyBase.EnemyType.Mimic:
					mimicCt++;
					break;

				case FieldEnemyBase.EnemyType.MimicRun:
					mimicCt++;
					break;

				case FieldEnemyBase.EnemyType.Chubby:
					chubbyCt++;
					break;

				case FieldEnemyBase.EnemyType.ChubbyRoll:
					chubbyCt++;
					break;

				case FieldEnemyBase.EnemyType.Decap:
					decapCt++;
					break;
			}
		}
		
		if( decapCt >= 1 )
		{
			populatedOptions.Remove( FieldEnemyBase.EnemyType.Decap );
		}
		
		if( chubbyCt >= 2 )
		{
			populatedOptions.Remove( FieldEnemyBase.EnemyType.Chubby );
			populatedOptions.Remove( FieldEnemyBase.EnemyType.ChubbyRoll );
		}
		
		if( mimicCt >= 1 )
		{
			populatedOptions.Remove( FieldEnemyBase.EnemyType.Mimic );
			populatedOptions.Remove( FieldEnemyBase.EnemyType.MimicRun );
		}
		
		// Without a runpath, remove enemies that need one.
		if( null == unusedRunPath )
		{
			// The loop runs over a copy because removing from a List while a foreach walks it
			// throws InvalidOperationException.
			List<FieldEnemyBase.EnemyType> populatedOptionsCopy = new List<FieldEnemyBase.EnemyType>();
			Utility.ShallowCopy( populatedOptions, populatedOptionsCopy );
			foreach( FieldEnemyBase.EnemyType potentialType in populatedOptionsCopy )
			{
				if( FieldEnemyBase.NeedsRunPathDefine_[ (int) potentialType ] )
				{
					// Remove it if tagged as needing runpath define.
					populatedOptions.Remove( potentialType );
				}
			}
		}
		
		
		// --- COMPLETE DETERMINATION OF ENEMY TYPE HERE ---
		// Choose based on weighted setup.
		float sumSpawnRates = 0f;
		// Only the options that remain contribute to the sum.
		foreach( FieldEnemyBase.EnemyType et in populatedOptions )
		{
			sumSpawnRates += sceneData_.SpawnRate_[ (int) et ];
		}
		
		float[] probabilitySplit = new float[ (int) FieldEnemyBase.EnemyType.EnemyTypes ];
		for( int j = 0; j < (int) FieldEnemyBase.EnemyType.EnemyTypes; j++ )
		{
			// For the types that spawn, Determine what %age of the whole does the spawn rate correspond to.
			// Otherwise, set to zero regardless.
			FieldEnemyBase.EnemyType enemyType = (FieldEnemyBase.EnemyType) j;
			if( populatedOptions.Contains( enemyType ) )
			{
				// Each option gets its share of 100. With rates of 3 for Ogre and 1 for Chubby,
				// they get 75 and 25. If every rate is 0, the division yields NaN, no comparison
				// below succeeds, and the fallback to Ogre applies.
				probabilitySplit[ j ] = ( 100f * ( (float) sceneData_.SpawnRate_[ (int) enemyType ] / sumSpawnRates ) );
			}
			else
			{
				probabilitySplit[ j ] = 0f;
			}
		}
		
		
		// Walks the cumulative shares in enum order and picks the first type whose running total
		// reaches the random value; if the value exceeds the final total, the choice stays
		// Undefined.
		float randomPercent = Utility.RandomPercentage();
		FieldEnemyBase.EnemyType choice = FieldEnemyBase.EnemyType.Undefined;
		float percentSample = 0f;

		for( int j = 0; j < (int) FieldEnemyBase.EnemyType.EnemyTypes; j++ )
		{
			percentSample += probabilitySplit[ j ];
			if( randomPercent <= percentSample )
			{
				// Match.
				choice = (FieldEnemyBase.EnemyType) j;
				break;
			}
		}
		
		// Order Modifiers.
		// Remove EnemyTypes already present.
		// Choose next order type from that which is not in list, but is also in the stage.
		// Alter enemy type to spawn accordingly.
		{
			List<FieldEnemyBase> fieldEnemyMutableCopy = new List<FieldEnemyBase>();
			Utility.ShallowCopy( fieldEnemies_, fieldEnemyMutableCopy );
			
			// For each remaining order slot, one field enemy of that type is matched and set
			// aside. The first slot with no match becomes the choice, replacing the weighted draw
			// and ignoring the caps above. For example, with Ogre, Ogre, Decap remaining and one
			// Ogre on the field, the first slot uses that Ogre and the second forces an Ogre
			// spawn.
			if( !orderRuined_ )
			{
				// Calculate number of enemies left in order.
				int enemiesLeftInOrder = ( orderLength_ - orderCounter_ );
				for( int RemovalModifierEnemyCounter = 0; RemovalModifierEnemyCounter < enemiesLeftInOrder; RemovalModifierEnemyCounter++ )
				{
					// Choose future state to check against.
					bool modificationDone = false;
					// The index stays below orderLength_ because the loop runs only over slots not
					// yet handled.
					FieldEnemyBase.EnemyType orderEnemyType = upcomingOrders_[ orderCounter_ + RemovalModifierEnemyCounter ];
					
					if( orderEnemyType != FieldEnemyBase.EnemyType.Undefined )
					{
						// Go down the list removing that enemy.
						bool orderTypeAlreadyPresentOnField = false;
						// Copy.
						List<FieldEnemyBase> mutableFeb = new List<FieldEnemyBase>();
						// The removal goes to mutableFeb while fieldEnemyMutableCopy is being
						// enumerated, and the result then replaces the copy, so each field enemy
						// covers at most one order slot.
						Utility.ShallowCopy( fieldEnemyMutableCopy, mutableFeb );
						
						foreach( FieldEnemyBase feb in fieldEnemyMutableCopy )	// Do not remove elements from this guy ever.
						{
							if( feb.EnemyType_ == orderEnemyType )
							{
								orderTypeAlreadyPresentOnField = true;
								// Remove Item.
								mutableFeb.Remove( feb );
								break;
							}
						}
						// Final copy.
						fieldEnemyMutableCopy = mutableFeb;
						
						if( !orderTypeAlreadyPresentOnField )
						{
							// Exception for runpath gates ( if runpath required, runpath must be obtained. )
							if( null != unusedRunPath || !FieldEnemyBase.NeedsRunPathDefine_[ (int) orderEnemyType ] )
							{
								// Enemy is to be spawned.
								choice = orderEnemyType;
								modificationDone = true;
							}
						}
					}
					
					if( modificationDone )
					{
						break;
					}
				}
			}
		}
		
		// One final fail safe, use ogres.
		if( choice == FieldEnemyBase.EnemyType.Undefined )
		{
			choice = FieldEnemyBase.EnemyType.Ogre;
		}
		
		return choice;
	}
	
	/// <summary>
	/// Tries a random run path waypoint first, then a stand point clear of enemies, then random
	/// scatter points clear of enemies and the claw. All results are flattened to y 0.
	/// </summary>
	public Vector3 DetermineEnemyPositionToSpawn( FieldEnemyBase.EnemyType enemyType, RunPath runpath )
	{
		Vector3 enemyPosAsVec = Vector3.zero;
		
		if( null != runpath )
		{
			Transform t = runpath.FindRandomWaypoint();
			// A run path without a waypoint skips the stand points and goes straight to the
			// scatter points.
			if( null != t )
			{
				enemyPosAsVec = t.position;
				enemyPosAsVec.y = 0f;
				return enemyPosAsVec;
			}
		}
		else
		{
			List<int> possibles = new List<int>();
			// With no field enemies, the nearest distance stays at float.MaxValue, so every stand
			// point qualifies. The claw's position is not checked for stand points.
			for( int j = 0; j < sceneData_.StandPoints_.Length; j++ )
			{
				Vector2 spPosAsPlane = new Vector2( sceneData_.StandPoints_[ j ].transform.position.x, sceneData_.StandPoints_[ j ].transform.position.z );
				float nearestDistance = float.MaxValue;

				foreach( FieldEnemyBase feb in fieldEnemies_ )
				{
					float enemyDist = Vector2.Distance( spPosAsPlane, new Vector2( feb.transform.position.x, feb.transform.position.z ) );
					if( enemyDist < nearestDistance )
					{
						nearestDistance = enemyDist;
					}
				}

				if( nearestDistance > DisallowScatterpointMinThreshold_ )
				{
					possibles.Add( j );
				}
			}
			
			if( possibles.Count > 0 )
			{
				// Pick one of the stand points that are far enough from all enemies.
				int spawnPointOrdinal = UnityEngine.Random.Range( 0, possibles.Count );
				int spawnStandPointOrdinal = possibles[ spawnPointOrdinal ];
				enemyPosAsVec = new Vector3( sceneData_.StandPoints_[ spawnStandPointOrdinal ].transform.position.x, 0f, sceneData_.StandPoints_[ spawnStandPointOrdinal ].transform.position.z );
				return enemyPosAsVec;
			}
		}
		
		// Scatter points are measured against both the enemies and the claw.
		Vector2[] scatters = FindRandomScatterpointsWithinRing( SpawnPosScatterPointCount_ );

		// Sort as per closeness as per distance.
		List<Vector2> possibleSpawnPoints = new List<Vector2>();
		int furthestScatterIndex = -1;
		float furthestScatterDistance = 0f;

		for( int j = 0; j < SpawnPosScatterPointCount_; j++ )
		{
			float nearestDistance = float.MaxValue;
			foreach( FieldEnemyBase feb in fieldEnemies_ )
			{
				float enemyDist = Vector2.Distance( scatters[ j ], new Vector2( feb.transform.position.x, feb.transform.position.z ) );
				if( enemyDist < nearestDistance )
				{
					nearestDistance = enemyDist;
				}
			}

			float playerDist = Vector2.Distance( scatters[ j ], new Vector2( clawController_.transform.position.x, clawController_.transform.position.z ) );
			if( playerDist < nearestDistance )
			{
				nearestDistance = playerDist;
			}

			// The candidate with the largest clearance is kept as a fallback in case no candidate
			// passes the threshold.
			if( nearestDistance > furthestScatterDistance )
			{
				furthestScatterIndex = j;
				furthestScatterDistance = nearestDistance;
			}

			if( nearestDistance > DisallowScatterpointMinThreshold_ )
			{
				possibleSpawnPoints.Add( scatters[ j ] );
			}
		}

		if( possibleSpawnPoints.Count > 0 )
		{
			int spawnPointOrdinal = UnityEngine.Random.Range( 0, possibleSpawnPoints.Count );
			Vector2 spawnPoint = possibleSpawnPoints[ spawnPointOrdinal ];
			enemyPosAsVec = new Vector3( spawnPoint.x, 0f, spawnPoint.y );
		}
		else if( furthestScatterIndex != -1 )
		{
			// Accept furthest anyway.
			enemyPosAsVec = new Vector3( scatters[ furthestScatterIndex ].x, 0f, scatters[ furthestScatterIndex ].y );
		}
		
		return enemyPosAsVec;
	}
	
	public void SpawnNewEnemy()
	{
		// Decide an enemy to spawn as well as a position to place it to.
		// ( Or go by runpath ).
		RunPath pickUpRunPath = sceneData_.FindRandomUnusedRunPath();
		FieldEnemyBase.EnemyType spawnType = DetermineEnemyTypeToSpawn( pickUpRunPath );
		if( false == FieldEnemyBase.NeedsRunPathDefine_[ (int) spawnType ] )
		{
			// Enemy doesn't need the runpath.
			pickUpRunPath = null;
		}
		Vector3 spawnPos = DetermineEnemyPositionToSpawn( spawnType, pickUpRunPath );
		
		FieldEnemyBase feb = EnemyPoolManager_.CheckOutEnemy( spawnType );
		
		// If the pool returns no enemy, nothing is placed.
		if( null != feb )
		{
			feb.transform.position = spawnPos;
			feb.transform.rotation = FieldEnemyBase.DefaultRotation_;
			feb.PlaceOnStage( this, pickUpRunPath, true );
		}
		
	}
	#endregion Gameplay.

	#region Stage Finish.

	protected void InitiateFailedHPSequence()
	{
		// Set State properly.
		StageProgressState_ = StageProgressState.FailedHP;
		showingFailedHPSequence_ = true;
		failedHPSequenceTimer_ = 0f;
	}

	protected void UpdateFailedHPSequence()
	{
		if( showingFailedHPSequence_ )
		{
			failedHPSequenceTimer_ += Time.deltaTime;
			if( failedHPSequenceTimer_ > FailedHPSequenceDuration_ )
			{
				showingFailedHPSequence_ = false;

				// Open modal up as per tutorial state, etc.
				ClawGameManager.Instance_.Paused_ = true;

				// This is the distinguishing bit.
				bool playerExperiencedArmBreakage = (bool) ClawSaveManager.GetSaveableType( ClawSaveManager.SaveableType.ExperiencedFirstArmBreakage );
				// A saved flag chooses the window: players who have broken the arm before get the
				// game over window with its countdown; the others get the repair tutorial, from
				// which HealClawInGame can resume play.
				if( playerExperiencedArmBreakage )
				{
					// Open a generic game over window with countdown.
					ClawWindowController.Instance_.OpenWindow( ClawWindowController.WindowState.GameOver );
					ClawWindowController.Instance_.BeginGameOverCountdown();
				}
				else
				{
					// Open repair tutorial confirmation window.
					ClawWindowController.Instance_.OpenWindow( ClawWindowController.WindowState.RepairTutorial );
				}
			}
		}
	}
	#endregion Stage Finish.
}
