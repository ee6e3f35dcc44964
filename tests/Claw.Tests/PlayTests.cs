/*
 * Plays the game end to end. Each test boots on a prepared save, taps through the menus to a stage
 * and then drives the claw with d-pad holds, Grab taps, debug keys or direct calls on
 * ClawGameMain. EngineLoop advances game time in seconds between steps. Assertions read scene
 * objects by hierarchy path, HUD labels and sliders, and saved values. Jobs follows flows through
 * the interface, and Rules calls the scoring, rank, clear and spawn logic directly with chosen
 * numbers.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Save = ClawSaveManager.SaveableType;
using Enemy = FieldEnemyBase.EnemyType;
using ClawState = ClawController.ClawMovementState;

public class PlayTests
{
	const string Win = "GameWindow/Top/";
	/// <summary>
	/// {0} takes the direction, e.g. "Left" gives "GameUI/Camera/LeftSprite/Offset/Button".
	/// </summary>
	const string Pad = "GameUI/Camera/{0}Sprite/Offset/Button";
	const string Grab = "GameUI/Camera/GrabSprite/Button";
	const string Score = "GameUI/Camera/2Label(Score)";
	const string Order = "GameUI/Camera/Sprite(order)/";

	// A save with the tutorial seen and today's bonus taken (and edit's changes), then START on the stage's button.
	static ClawGameMain Start( string stage = "World1/Stage1", Action edit = null, float wait = 6f )
	{
		// Edit runs after the tutorial flag and today's bonus are set, so it can override them.
		// BootOnSave flushes before booting.
		Play.BootOnSave( () =>
		{
			ClawSaveManager.SetSaveableType( Save.ExperiencedForcedTutorial, true );
			LoginBonus.AddTodaysLoginBonusToRecord();
			edit?.Invoke();
		} );
		// Waits 6 seconds after START by default. A shorter wait stops while the countdown is
		// still running.
		return Play.ToStage( stage, wait );
	}

	/// <summary>
	/// Movement depends on the game time held. From the start at (0, 3.5, 0), 0.5 s of Left reaches
	/// x = -2.
	/// </summary>
	static void Hold( string direction, float seconds )
	{
		GameObject button = Play.Find( string.Format( Pad, direction ) );
		UICamera.Press( button );
		EngineLoop.Run( seconds );
		UICamera.Release( button );
	}

	static void Key( KeyCode key )
	{
		// One step lets a frame read the key.
		EngineLoop.PressKey( key );
		EngineLoop.Step();
	}

	static FieldEnemyBase EnemyAt( float x, float z )
	{
		// Single throws unless exactly one enemy is within 0.1 on both x and z. Height is ignored.
		return ClawGameMain.Instance_.FieldEnemies_.Single( e => Mathf.Abs( e.transform.position.x - x ) < 0.1f && Mathf.Abs( e.transform.position.z - z ) < 0.1f );
	}

	// From the claw's start over the Ogre at (-2, 2) of stage1_1: lowered, closed on it and raised.
	static FieldEnemyBase GrabOgre()
	{
		// The reference is taken before any move, while the Ogre is still at its spawn point.
		FieldEnemyBase ogre = EnemyAt( -2f, 2f );
		Hold( "Left", 0.5f );
		Hold( "Up", 0.5f );
		// 2.5 s covers lowering, closing and raising back to Idle.
		Play.Tap( Grab, 2.5f );
		return ogre;
	}

	// Carried over the cauldron and dropped into the soup.
	static void DropInCauldron( FieldEnemyBase enemy )
	{
		// Right 0.5 s and Down 1.7 s bring the carried enemy to x 0, z -4.8, over the soup.
		Hold( "Right", 0.5f );
		Hold( "Down", 1.7f );
		Play.Tap( Grab );
		// Contact with the soup is raised directly, and the step after it lets the contact be
		// handled.
		EngineLoop.Trigger( enemy.gameObject, Play.Find( "SceneData/Cauldron/Soup" ) );
		EngineLoop.Step();
	}

	static void BreakArm( ClawController claw )
	{
		// Each stun gets a distinct attack id. One id damages only once, and each stun costs 10,
		// so ten stuns take a full 100-HP arm to 0.
		for( int i = 0; i < 10; ++i )
		{
			claw.ReceiveStun( Vector3.back, 10, i );
		}
	}

	static string Icon( int slot )
	{
		// GameObject.Find sees only active objects, so an empty or hidden slot gives null.
		GameObject icon = GameObject.Find( Order + slot + " Sprite OrderIcon Panel/" + slot + " Sprite(order icon)" );
		return null == icon ? null : icon.GetComponent<UISprite>().spriteName;
	}

	static Enemy Ordered( int slot )
	{
		// The slot's icon name is mapped back to an enemy type. First throws when no type matches,
		// e.g. for an empty slot.
		return Enum.GetValues<Enemy>().First( type => FieldEnemyBase.GetUIIconNameForEnemyType( type ) == Icon( slot ) );
	}

	static bool Marked( int slot, string mark )
	{
		// Mark is "Check" or "Failure". It counts only while its sprite object is active.
		return null != GameObject.Find( Order + slot + " Sprite CheckFailure Panel/" + slot + " Sprite(" + mark + ")" );
	}

	static float Slider( string path ) { return Play.Find( path ).GetComponent<UISlider>().value; }

	/// <summary>
	/// A negative index selects the unindexed read.
	/// </summary>
	static object Saved( Save type, int index = -1 ) { return index < 0 ? ClawSaveManager.GetSaveableType( type ) : ClawSaveManager.GetSaveableType( type, index ); }

	static EnemyIndicatorIcon[] ShownIcons()
	{
		// Inactive icons are filtered out, so cooked enemies' icons no longer count.
		return UnityEngine.Object.FindObjectsOfType( typeof( EnemyIndicatorIcon ) ).Cast<EnemyIndicatorIcon>().Where( i => i.gameObject.activeInHierarchy ).ToArray();
	}

	#region Jobs

	[Fact]
	public void StageCountsDownThenPlays()
	{
		// A 2-second wait stops during the countdown, while GamePlayable_ is still false.
		ClawGameMain main = Start( wait: 2f );
		ClawController claw = main.ClawController_;
		Assert.False( main.GamePlayable_ );
		Hold( "Left", 0.5f );
		Play.Tap( Grab );
		// Input before play starts must leave the claw at its start and Idle, with the timer
		// untouched at 60.
		Assert.Equal( new Vector3( 0f, 3.5f, 0f ), claw.transform.position );
		Assert.Equal( ClawState.Idle, claw.ClawMovementState_ );
		Assert.Equal( 60f, main.CountdownTimer_ );
		Play.Find( "GameUI/Camera/CenterTarget/FX_count3(Clone)" );

		// Once the countdown ends, play begins and the timer starts to fall.
		EngineLoop.Run( 3.5f );
		Assert.True( main.GamePlayable_ );
		Assert.InRange( main.CountdownTimer_, 59.5f, 59.99f );
		Assert.Contains( SoundManager.Instance.GetComponentsInChildren<AudioSource>(), a => a.isPlaying && null != a.clip && a.clip.name == "BGM_Game" );
		Hold( "Left", 0.5f );
		// Only now does Left move the claw.
		Assert.Equal( -2f, claw.transform.position.x, 2 );
		Assert.DoesNotContain( Play.Log, l => l.StartsWith( "Exception" ) );
	}

	[Fact]
	public void DPadMovesTheClawAndGrabLowersGrabsCarriesAndDrops()
	{
		ClawGameMain main = Start();
		ClawController claw = main.ClawController_;
		FieldEnemyBase ogre = EnemyAt( -2f, 2f );
		Hold( "Left", 0.5f );
		Hold( "Up", 0.5f );
		Assert.Equal( new Vector3( -2f, 3.5f, 2f ), claw.transform.position );

		// Half a second after Grab, the claw is still lowering, between heights 1 and 3.
		Play.Tap( Grab, 0.5f );
		Assert.Equal( ClawState.Lowering, claw.ClawMovementState_ );
		Assert.InRange( claw.transform.position.y, 1f, 3f );
		EngineLoop.Run( 2f );
		Assert.Equal( ClawState.Idle, claw.ClawMovementState_ );
		Assert.True( ogre.IsGrabLocked_ );
		// A grab-locked enemy sits exactly at the claw's position while carried.
		Assert.Equal( claw.transform.position, ogre.transform.position );

		Hold( "Right", 0.5f );
		Hold( "Down", 1.7f );
		Assert.Equal( claw.transform.position, ogre.transform.position );
		Assert.Equal( 0f, ogre.transform.position.x, 3 );
		Assert.Equal( -4.8f, ogre.transform.position.z, 2 );
		// Grab while holding releases the enemy.
		Play.Tap( Grab );
		Assert.False( ogre.IsGrabLocked_ );
		Assert.Equal( ClawState.Releasing, claw.ClawMovementState_ );

		Hold( "Down", 1f );
		// Holding Down stops the claw 0.5 short of the bottom wall, and it stays in Moving.
		Assert.Equal( main.FindStageWallLimit( Defines.StageWall.Bottom ) + 0.5f, claw.transform.position.z, 3 );
		Assert.Equal( ClawState.Moving, claw.ClawMovementState_ );
	}

	[Fact]
	public void CookingADroppedEnemyScoresItsTasteAndTheOrderSlot()
	{
		ClawGameMain main = Start();
		// Slot 1 may or may not ask for an Ogre, so the expected score depends on it: 100 taste
		// plus 100 if ordered, else 100 alone.
		bool ordered = Ordered( 1 ) == Enemy.Ogre;
		FieldEnemyBase other = EnemyAt( 2f, 2f );
		FieldEnemyBase ogre = GrabOgre();
		DropInCauldron( ogre );
		Assert.True( ogre.Dying_ );
		Assert.Equal( ( ordered ? 200 : 100 ) + " / 330", Play.Text( Score ) );
		Assert.True( Marked( 1, ordered ? "Check" : "Failure" ) );

		// An enemy that was never dropped does not cook on touching the soup.
		EngineLoop.Trigger( other.gameObject, Play.Find( "SceneData/Cauldron/Soup" ) );
		EngineLoop.Step();
		Assert.False( other.Dying_ );

		// After 6 s the cooked Ogre is deactivated and removed from the field list, and the score
		// is unchanged.
		EngineLoop.Run( 6f );
		Assert.False( ogre.gameObject.activeInHierarchy );
		Assert.DoesNotContain( ogre, main.FieldEnemies_ );
		Assert.Equal( ( ordered ? 200 : 100 ) + " / 330", Play.Text( Score ) );
	}

	[Fact]
	public void ClawStunDamagesTheArmOncePerAttackAndDropsWhatItHolds()
	{
		ClawGameMain main = Start();
		ClawController claw = main.ClawController_;
		FieldEnemyBase ogre = GrabOgre();
		Assert.True( ogre.IsGrabLocked_ );
		// The same attack id twice damages once: 100 becomes 90, and the grab is released.
		claw.ReceiveStun( Vector3.back, 10, 7 );
		claw.ReceiveStun( Vector3.back, 10, 7 );
		EngineLoop.Step();
		Assert.False( ogre.IsGrabLocked_ );
		Assert.Equal( ClawState.Stunned, claw.ClawMovementState_ );
		Assert.True( claw.transform.Find( "DamageEffect" ).GetComponent<ParticleSystem>().isPlaying );
		Assert.Equal( 90, main.ArmHP_ );
		// ArmHP is saved at once, not only at stage end.
		Assert.Equal( 90, (int) Saved( Save.ArmHP ) );
		EngineLoop.Run( 1f );
		// After 1 s the life slider shows 90 / 100 = 0.9.
		Assert.Equal( 0.9f, Slider( "GameUI/Camera/ life" ), 3 );

		// Attack id -1 is expected to hit every time: 90 - 10 - 10 = 70.
		claw.ReceiveMildStun( Vector3.left, 10, -1 );
		claw.ReceiveMildStun( Vector3.left, 10, -1 );
		Assert.Equal( 70, main.ArmHP_ );
		EngineLoop.Run( 1f );
		Assert.Equal( ClawState.Idle, claw.ClawMovementState_ );
		// Stuns do not move the claw from the grab spot.
		Assert.Equal( new Vector3( -2f, 3.5f, 2f ), claw.transform.position );
	}

	[Fact]
	public void ArmBrokenAtZeroFreezesClawAndTimeThenTheFirstBreakOpensTheRepairTutorial()
	{
		ClawGameMain main = Start();
		ClawController claw = main.ClawController_;
		FieldEnemyBase ogre = GrabOgre();
		Assert.True( ogre.IsGrabLocked_ );
		BreakArm( claw );
		float timeLeft = main.CountdownTimer_;
		Assert.False( ogre.IsGrabLocked_ );
		// Ten stuns reach 0 and drop the Ogre.
		Assert.Equal( 0, (int) Saved( Save.ArmHP ) );

		EngineLoop.Run( 2f );
		Hold( "Right", 1f );
		// While broken, the claw ignores the d-pad and the timer stays frozen.
		Assert.Equal( -2f, claw.transform.position.x, 3 );
		Assert.Equal( timeLeft, main.CountdownTimer_ );
		Assert.Null( GameObject.Find( Win + "9 recovery" ) );

		// About 5.5 s after the break, the recovery window opens and timeScale is 0.
		EngineLoop.Run( 3.5f );
		Assert.Equal( 0f, Time.timeScale );
		Play.Find( Win + "9 recovery/Button(Continue)" );
	}

	[Fact]
	public void LaterBreakOpensGameOverAndRepairInGamePlaysOnFromTheSameTime()
	{
		// With the first breakage already seen, the break opens Game over instead of the repair
		// tutorial.
		ClawGameMain main = Start( edit: () =>
		{
			ClawSaveManager.SetSaveableType( Save.ExperiencedFirstArmBreakage, true );
			ClawSaveManager.SetSaveableType( Save.RepairKitCount, 10 );
		} );
		ClawController claw = main.ClawController_;
		BreakArm( claw );
		float timeLeft = main.CountdownTimer_;
		EngineLoop.Run( 6.5f );
		Play.Tap( Win + "5 Game over/Button(Continue)", 0.5f );

		Assert.True( main.GamePlayable_ );
		Assert.Equal( 100, main.ArmHP_ );
		Assert.Equal( 100, (int) Saved( Save.ArmHP ) );
		// Continuing restores 100 HP and leaves no kits from the 10.
		Assert.Equal( 0, (int) Saved( Save.RepairKitCount ) );
		Assert.True( claw.transform.Find( "HealingEffect" ).GetComponent<ParticleSystem>().isPlaying );
		// The timer resumes near the break time: only 0.05–0.5 s is lost across the 6.5 s wait.
		Assert.InRange( timeLeft - main.CountdownTimer_, 0.05f, 0.5f );
		EngineLoop.Run( 1f );
		Assert.Equal( 1f, Slider( "GameUI/Camera/ life" ) );
		Hold( "Right", 0.5f );
		// Broken at x 0, the claw reaches x 2 after 0.5 s of Right, so it moves again.
		Assert.Equal( 2f, claw.transform.position.x, 2 );
	}

	[Theory]
	[InlineData( 329, false )]
	[InlineData( 330, true )]
	public void TimeWarningFlashesThenTimeOverClearsOnlyAtTheTarget( int taste, bool cleared )
	{
		ClawGameMain main = Start();
		// Taste is added directly. 329 falls one short of the 330 target, and 330 meets it.
		main.AddEnemyScore( Enemy.Spring, taste );
		GameObject warning = GameObject.Find( "GameUI/Camera" ).transform.Find( "Panel(Time)" ).gameObject;
		// At 10.5 s left the warning is hidden, and at 9.5 s it is shown.
		EngineLoop.Run( main.CountdownTimer_ - 10.5f );
		Assert.False( warning.activeSelf );
		EngineLoop.Run( 1f );
		Assert.True( warning.activeSelf );
		float alpha = warning.GetComponent<UIPanel>().alpha;
		EngineLoop.Run( 0.5f );
		// A changed alpha after 0.5 s shows the panel flashing.
		Assert.NotEqual( alpha, warning.GetComponent<UIPanel>().alpha );

		// 9.5 s more reaches zero and play stops.
		EngineLoop.Run( 9.5f );
		Assert.False( main.GamePlayable_ );
		EngineLoop.Run( 6f );
		if( cleared )
		{
			// The score page text is compared whole.
			Assert.Equal( "1\n330\n0\n0\n330\n", Play.Text( "GameMenu/Top/4_Score/Label(ScorePT)" ) );
		}
		else
		{
			Assert.Equal( "Your score: 329\nTarget score: 330", Play.Text( Win + "7 Failed/1 P1/Label(Description)" ) );
		}
	}

	[Fact]
	public void ClearOfTheSixthStageSavesRankBestAndUnlocksAndRecordsScoreAndAchievement()
	{
		Start( "World1/Stage6", () =>
		{
			// The save unlocks index 5 so Stage6 can be chosen.
			ClawSaveManager.SetSaveableType( Save.UnlockedStage, true, 5 );
			ClawSaveManager.SetSaveableType( Save.RepairKitCount, 3 );
		} );
		// Signing in makes score and achievement submissions recorded.
		PlayGameServices.TestSignIn();
		// F2 costs 10 HP, then F5 is followed by 8 s for the end screens.
		Key( KeyCode.F2 );
		Key( KeyCode.F5 );
		EngineLoop.Run( 8f );

		Assert.Equal( "0\n0\n0\n-100\n7777\n", Play.Text( "GameMenu/Top/4_Score/Label(ScorePT)" ) );
		Assert.True( (bool) Saved( Save.ClearedStage, 5 ) );
		Assert.True( (bool) Saved( Save.UnlockedStage, 6 ) );
		Assert.True( (bool) Saved( Save.UnlockedStage, 7 ) );
		Assert.Equal( 7777, (int) Saved( Save.BestScore, 5 ) );
		// The F2 damage stays saved after the clear.
		Assert.Equal( 90, (int) Saved( Save.ArmHP ) );
		// The test expects two kits added to the 3.
		Assert.Equal( 5, (int) Saved( Save.RepairKitCount ) );
		Assert.True( (bool) Saved( Save.ReceivedTopRankBonusRepairKit, 5 ) );
		Assert.Equal( new[] { ( "YOUR_LEADERBOARD_ID_1_6", 7777L ) }, PlayGameServices.SubmittedScores );
		Assert.Equal( new[] { "YOUR_ACHIEVEMENT_ID_1" }, PlayGameServices.UnlockedAchievements );
		Play.Find( Win + "17 Repair Present/Button(OK)" );
	}

	[Fact]
	public void PauseFreezesTheStageAndQuittingToTheMenuKeepsTheDamagedArm()
	{
		ClawGameMain main = Start();
		ClawController claw = main.ClawController_;
		GameObject left = Play.Find( string.Format( Pad, "Left" ) );
		// The press is held across the pause.
		UICamera.Press( left );
		EngineLoop.Run( 0.25f );
		Play.Tap( "GameUI/Camera/StopButton", 0.5f );
		float x = claw.transform.position.x;
		float timeLeft = main.CountdownTimer_;
		// While paused the pad is disabled, and neither the claw nor the timer moves.
		Assert.False( left.GetComponent<UIButton>().isEnabled );
		EngineLoop.Run( 1f );
		Assert.Equal( x, claw.transform.position.x );
		Assert.Equal( timeLeft, main.CountdownTimer_ );

		Play.Tap( Win + "3 Pause/Button(Resume)", 0.5f );
		Assert.True( main.CountdownTimer_ < timeLeft );
		// After Resume the timer runs, but the press held before the pause does not move the claw.
		Assert.Equal( x, claw.transform.position.x );
		UICamera.Release( left );

		// F2 takes 10 HP before quitting to stage select.
		Key( KeyCode.F2 );
		Play.Tap( "GameUI/Camera/StopButton", 0.5f );
		Play.Tap( Win + "3 Pause/Button(Stage Select)", 3f );
		Assert.False( main.gameObject.activeInHierarchy );
		Assert.Equal( 90, (int) Saved( Save.ArmHP ) );
		// The stage select screen shows the saved 90 HP.
		Assert.Equal( 0.9f, Slider( "GameMenu/Top/5_Stage/ life" ), 3 );
	}

	[Fact]
	public void HudShowsScoreTimeLifeAndTheOrder()
	{
		// Saved HP 70 shows as 0.7 on the life slider.
		ClawGameMain main = Start( edit: () => ClawSaveManager.SetSaveableType( Save.ArmHP, 70 ) );
		Assert.Equal( "0 / 330", Play.Text( Score ) );
		Assert.Equal( 0.7f, Slider( "GameUI/Camera/ life" ), 3 );
		EngineLoop.Run( 30f );
		// The time gauge is the remaining time over 60.
		Assert.Equal( main.CountdownTimer_ / 60f, Slider( "GameUI/Camera/ScalingContainer/TimeGauge" ), 3 );
		Assert.InRange( main.CountdownTimer_, 29f, 30f );

		// Icons are sorted, so the check ignores which slot holds the different type.
		Assert.Equal( new[] { "ui01_09", "ui01_09", "ui01_13" }, new[] { Icon( 1 ), Icon( 2 ), Icon( 3 ) }.OrderBy( s => s ) );
		Assert.Null( Icon( 4 ) );
		Assert.Null( Icon( 5 ) );
		// An arrow follows slot 2 but not slot 3.
		Assert.NotNull( GameObject.Find( Order + "2 Sprite Arrow Panel/2 Sprite(Arrow)" ) );
		Assert.Null( GameObject.Find( Order + "3 Sprite Arrow Panel/3 Sprite(Arrow)" ) );
		Assert.Equal( 175, Play.Find( "GameUI/Camera/Sprite(order)" ).GetComponent<UISprite>().height );
	}

	[Fact]
	public void DebugKeysSpawnDamageRenewTheOrderAndFail()
	{
		ClawGameMain main = Start();
		// F1 spawns one enemy onto the 3 at start.
		Key( KeyCode.F1 );
		Assert.Equal( 4, main.FieldEnemies_.Count );
		Key( KeyCode.F2 );
		Assert.Equal( 90, main.ArmHP_ );

		Transform slot = Play.Find( Order + "1 Sprite OrderIcon Panel" ).transform;
		float y = slot.localPosition.y;
		// W renews the order. Slot 1 drops more than 100 within 0.5 s and is back 1 s later.
		Key( KeyCode.W );
		EngineLoop.Run( 0.5f );
		Assert.True( slot.localPosition.y < y - 100f );
		EngineLoop.Run( 1f );
		Assert.Equal( y, slot.localPosition.y );

		// F6 fails the stage, and Retry appears after 6 s.
		Key( KeyCode.F6 );
		Assert.False( main.GamePlayable_ );
		EngineLoop.Run( 6f );
		Play.Find( Win + "7 Failed/Button(Retry)" );
	}

	[Fact]
	public void IndicatorIconShowsOverEachEnemyUntilItIsCookedThenGoesBack()
	{
		ClawGameMain main = Start();
		EnemyIndicatorIcon[] icons = ShownIcons();
		Assert.Equal( 3, icons.Length );
		foreach( FieldEnemyBase enemy in main.FieldEnemies_ )
		{
			// Each start enemy has exactly one icon at its position with score "100".
			Assert.Single( icons, i => i.transform.position == enemy.transform.position && i.transform.Find( "Offset/ScoreLabel" ).GetComponent<UILabel>().text == "100" );
		}
		EnemyIndicatorIcon icon = icons.Single( i => i.transform.position == EnemyAt( -2f, 2f ).transform.position );
		Assert.True( icon.transform.Find( "Offset" ).gameObject.activeSelf );

		FieldEnemyBase ogre = GrabOgre();
		Assert.Equal( ogre.transform.position, icon.transform.position );
		// A grabbed enemy's icon follows it, but its Offset child is hidden.
		Assert.False( icon.transform.Find( "Offset" ).gameObject.activeSelf );
		DropInCauldron( ogre );
		EngineLoop.Run( 6f );
		Assert.False( icon.gameObject.activeSelf );
		// After cooking, the icon is inactive and only two remain shown.
		Assert.Equal( 2, ShownIcons().Length );
	}

	#endregion

	#region Rules

	[Fact]
	public void OrderSlotsEarnTheirBonusAndAWrongTypeRuinsTheRestUntilTheOrderRegenerates()
	{
		ClawGameMain main = Start();
		Enemy[] order = { Ordered( 1 ), Ordered( 2 ), Ordered( 3 ) };
		// Order bonuses are 100, 100, then 200 for the third slot. The return value is the bonus
		// alone.
		Assert.Equal( 100, main.AddEnemyScore( order[0], 30 ) );
		Assert.Equal( 100, main.AddEnemyScore( order[1], 30 ) );
		Assert.Equal( 200, main.AddEnemyScore( order[2], 30 ) );
		Assert.True( Marked( 1, "Check" ) && Marked( 2, "Check" ) && Marked( 3, "Check" ) );
		// A full order pays no further bonus. The score is 130 + 130 + 230 + 30 = 520.
		Assert.Equal( 0, main.AddEnemyScore( order[0], 30 ) );
		Assert.Equal( "520 / 330", Play.Text( Score ) );

		// After 1.7 s the marks clear for a new order.
		EngineLoop.Run( 1.7f );
		Assert.False( Marked( 1, "Check" ) );
		// A wrong type pays nothing and marks every slot Failure. A correct type afterward also
		// pays 0, so the score is 520 + 30 + 30 = 580.
		Assert.Equal( 0, main.AddEnemyScore( Enemy.Spring, 30 ) );
		Assert.True( Marked( 1, "Failure" ) && Marked( 2, "Failure" ) && Marked( 3, "Failure" ) );
		Assert.Equal( 0, main.AddEnemyScore( Ordered( 2 ), 30 ) );
		Assert.Equal( "580 / 330", Play.Text( Score ) );
		EngineLoop.Run( 1.7f );
		Assert.False( Marked( 1, "Failure" ) );
		Assert.NotNull( Icon( 3 ) );

		// The displayed score is capped at 9999999.
		main.AddEnemyScore( Enemy.Spring, 10000000 );
		Assert.Equal( "9999999 / 330", Play.Text( Score ) );
		Key( KeyCode.F6 );
		// After F6 fails the stage, no bonus is paid.
		Assert.Equal( 0, main.AddEnemyScore( Ordered( 1 ), 30 ) );
	}

	[Fact]
	public void ArmDamageBonusFallsBy100PerBracketOver0_20_40_60_80()
	{
		ClawGameMain main = Start();
		main.AddEnemyScore( Enemy.Spring, 1000 );
		// Pairs are damage to add and displayed score. From 1000, HP 80 shows 900, HP 79 shows
		// 800, and so on down to HP 19 showing 500.
		int[,] steps = { { 20, 900 }, { 1, 800 }, { 19, 800 }, { 1, 700 }, { 19, 700 }, { 1, 600 }, { 19, 600 }, { 1, 500 } };
		for( int i = 0; i < steps.GetLength( 0 ); ++i )
		{
			main.DamageClaw( steps[i, 0] );
			Assert.Equal( steps[i, 1] + " / 330", Play.Text( Score ) );
		}
		Assert.Equal( 19, main.ArmHP_ );
	}

	[Theory]
	[InlineData( 0, 1000, 0, false )]
	[InlineData( 1, 1000, 1, false )]
	[InlineData( 1799, 1000, 1, false )]
	[InlineData( 1800, 1000, 2, false )]
	[InlineData( 2499, 1000, 2, false )]
	[InlineData( 2500, 1000, 3, true )]
	[InlineData( 3300, 1000, 4, true )]
	[InlineData( 3600, 1000, 5, true )]
	[InlineData( 600, 333, 2, false )]
	[InlineData( 819, 330, 2, false )]
	[InlineData( 820, 330, 3, true )]
	public void RankIsTheHighestTargetMultipleReachedRoundedToTensAndThreeClears( int score, int target, int rank, bool clears )
	{
		// Rows pair boundaries such as 1799/1800, 2499/2500 and 819/820. A row clears exactly when
		// its rank is 3 or more.
		Assert.Equal( rank, ClawRank.DetermineRankFromAchievedScoreAndTargetScore( score, target, false ) );
		Assert.Equal( clears, ClawRank.DetermineIfScoreSufficientToClearStage( score, target ) );
	}

	[Theory]
	[InlineData( "Stage1", 0, 819, 0, false, false, 0, 819 )]
	[InlineData( "Stage1", 0, 820, 900, true, false, 0, 900 )]
	[InlineData( "Stage1", 0, 1190, 0, true, false, 2, 1190 )]
	[InlineData( "Stage6", 5, 1180, 0, true, true, 0, 1180 )]
	public void ClearSavesStageUnlocksWorldAchievementRankFiveKitsAndOnlyAHigherBest( string button, int stage, int score, int best, bool cleared, bool newWorld, int kits, int bestAfter )
	{
		// The stage index is the button number minus one: Stage1 is 0 and Stage6 is 5.
		ClawGameMain main = Start( "World1/" + button, () =>
		{
			ClawSaveManager.SetSaveableType( Save.UnlockedStage, true, 5 );
			ClawSaveManager.SetSaveableType( Save.BestScore, best, stage );
		} );
		PlayGameServices.TestSignIn();
		main.AddEnemyScore( Enemy.Spring, score );
		// Clear is begun directly with the added score, skipping play.
		main.BeginGameCleared();
		EngineLoop.Run( 8f );

		Assert.Equal( cleared, (bool) Saved( Save.ClearedStage, stage ) );
		Assert.Equal( cleared, (bool) Saved( Save.UnlockedStage, stage + 1 ) );
		// Only the Stage6 row also unlocks index 7 and earns one achievement.
		Assert.Equal( newWorld, (bool) Saved( Save.UnlockedStage, stage + 2 ) );
		Assert.Equal( newWorld ? 1 : 0, PlayGameServices.UnlockedAchievements.Count );
		// Only the 1190 row earns kits (2). A best of 900 survives a score of 820, so only a
		// higher score replaces it.
		Assert.Equal( kits, (int) Saved( Save.RepairKitCount ) );
		Assert.Equal( bestAfter, (int) Saved( Save.BestScore, stage ) );
	}

	[Fact]
	public void SpawnChoiceTakesOnlyWeightedTypesWithinTheFieldCapsElseAnOgre()
	{
		ClawGameMain main = Start();
		int[] rates = GameObject.Find( "SceneData" ).GetComponent<SceneDataController>().SpawnRate_;
		Func<Enemy, int> count = type => main.FieldEnemies_.Count( e => e.EnemyType_ == type );
		// With every rate zeroed, only the types set afterward are weighted.
		Array.Clear( rates );
		rates[(int) Enemy.Ogre2] = 1;
		for( int i = 0; i < 3; ++i ) { main.SpawnNewEnemy(); }
		// Three spawns with only Ogre2 weighted give three Ogre2.
		Assert.Equal( 3, count( Enemy.Ogre2 ) );

		rates[(int) Enemy.Ogre2] = 0;
		rates[(int) Enemy.Chubby] = rates[(int) Enemy.Mimic] = rates[(int) Enemy.Decap] = rates[(int) Enemy.ChubbyRoll] = 1;
		for( int i = 0; i < 3; ++i ) { main.SpawnNewEnemy(); }
		// With four types weighted, the field caps give 2 Chubby and 1 Mimic and never Decap or
		// ChubbyRoll.
		Assert.Equal( 2, count( Enemy.Chubby ) );
		Assert.Equal( 1, count( Enemy.Mimic ) );
		// When no weighted type fits, an Ogre spawns instead.
		main.SpawnNewEnemy();
		Assert.Equal( 3, count( Enemy.Ogre ) );
		Assert.Equal( 0, count( Enemy.Decap ) + count( Enemy.ChubbyRoll ) );
		// 3 start enemies + 3 + 3 + 1 = 10.
		Assert.Equal( 10, main.FieldEnemies_.Count );
	}

	#endregion
}
