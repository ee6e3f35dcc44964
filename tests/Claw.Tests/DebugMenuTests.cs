/*
 * Drives the game's debug and test menus through clicks, key presses and engine frames, then
 * checks the save, the scene log and the stage select page that result. Click pairs
 * GUILayout.Click with one EngineLoop.Step, so the immediate-mode GUI code gets a frame to see the
 * click before the next click or assertion. A test boots either through Play.BootOnSave, whose
 * lambda writes the save values that test needs, or through Play.Session alone when no game boot
 * is wanted.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Save = ClawSaveManager.SaveableType;

public class DebugMenuTests
{
	const string Select = "GameMenu/Top/5_Stage/";

	static void Click( string button )
	{
		GUILayout.Click( button );
		EngineLoop.Step();
	}

	// ClawDebug.EnableDebugMenu_ is a const (false), so no test can turn it on: the game creates no debug menu, before or
	// after a stage load; the menu's own buttons are reached on a ClawDebug the test puts in the scene.
	[Fact]
	public void DebugMenuIsOffByItsSwitchAndItsButtonsUnlockEveryStageAndAddKits()
	{
		// Today's login bonus is recorded so no login window covers the stage select page, and the
		// tutorial flag is set so Stage1 starts straight from its START button.
		Play.BootOnSave( () => { LoginBonus.AddTodaysLoginBonusToRecord(); ClawSaveManager.SetSaveableType( Save.ExperiencedForcedTutorial, true ); } );
		Assert.Null( Object.FindObjectOfType( typeof( ClawDebug ) ) );
		Play.Tap( "GameMenu/Top/1_Title/Button(Start)", 2f );
		Play.Tap( Select + "World1/Stage1", 0.5f );
		Play.Tap( "GameWindow/Top/2 Stage Select/Button(START)", 6f );
		Assert.Null( Object.FindObjectOfType( typeof( ClawDebug ) ) );

		// This boot leaves the tutorial flag unset; this part of the test goes no further than the
		// stage select page.
		Play.BootOnSave( LoginBonus.AddTodaysLoginBonusToRecord );
		Play.Tap( "GameMenu/Top/1_Title/Button(Start)", 2f );
		new GameObject( "ClawDebug" ).AddComponent<ClawDebug>();
		Click( "Open Debug" );
		Click( "Unlock All Stages" );
		Click( "Add Repair Kits" );
		// Slots 0 to 41, 42 in all, must each read true after the click.
		Assert.All( Enumerable.Range( 0, 42 ), i => Assert.True( (bool) ClawSaveManager.GetSaveableType( Save.UnlockedStage, i ) ) );
		Play.Find( Select + "World1/Stage7" );
		// Finding Stage7 and an enabled right-hand world button shows the page itself was redrawn
		// from the new unlocks, not only the save.
		Assert.True( Play.Find( Select + "Button(Right)/Container/Button" ).GetComponent<UIButton>().isEnabled );
		// The label shows the saved count with an "x" in front, so both must agree on 11.
		Assert.Equal( 11, (int) ClawSaveManager.GetSaveableType( Save.RepairKitCount ) );
		Assert.Equal( "x11", Play.Text( Select + "RepairKitsLabel" ) );
	}

	[Fact]
	public void TestSceneMenuLoadsTheClickedTestScene()
	{
		Play.Session();
		new GameObject( "TestMenu" ).AddComponent<TestMenuController>();
		Click( "test_kame" );
		// The scene load fails in this setup, so the test checks only that the button was logged
		// and a load of that name was attempted.
		Assert.Contains( "Pressed test_kame", Play.Log );
		Assert.Contains( Play.Log, l => l.StartsWith( "Level 'test_kame' couldn't be loaded" ) );
	}

	[Fact]
	public void KeyQShowsTheTestStageClearedAndReplaysItsUnlockOnlyWhenNoneIsRunning()
	{
		// Only save slot 1 is unlocked; the first Q press must then land on stage M1_1's score
		// page with NEXT STAGE enabled and the clear sequence flagged as showing.
		ClawGameManager manager = Play.BootOnSave( () => ClawSaveManager.SetSaveableType( Save.UnlockedStage, true, 1 ) );
		EngineLoop.PressKey( KeyCode.Q );
		EngineLoop.Step();
		Assert.Equal( ClawStage.StageType.M1_1, manager.CurrentStage_ );
		Assert.True( Play.Find( "GameMenu/Top/4_Score/Button(NEXT STAGE)" ).GetComponent<UIButton>().isEnabled );
		Assert.True( ClawMenuController.Instance_.ShowingStageClearSequence_ );
		Play.Tap( "GameMenu/Top/4_Score/Button(STAGE SELECT)", 1f );
		// This second press comes while the clear sequence from the first may still be running;
		// the page stays on stage select and, 5 seconds on, the sequence has ended with Stage2's
		// icon at full scale.
		EngineLoop.PressKey( KeyCode.Q );
		EngineLoop.Step();
		Play.Find( Select + "World1/Stage1" );
		EngineLoop.Run( 5f );
		Assert.False( ClawMenuController.Instance_.ShowingStageClearSequence_ );
		Assert.Equal( Vector3.one, Play.Find( Select + "World1/Stage2" ).transform.localScale );
	}
}
