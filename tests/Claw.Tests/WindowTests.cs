/*
 * Drives the claw game headlessly through its popup window pages and checks what each one shows
 * and does. Each test boots the game, either on a save prepared by Boot or on a bare session, then
 * taps UI objects by their hierarchy path and steps the engine loop for a set time. It then
 * asserts on page visibility, label text, save values and Time.timeScale. The Jobs region walks
 * each numbered page in play. The Rules region calls the manager's repair-kit and billing methods
 * directly. Every test starts by booting, because the save, window and engine state carry over
 * between taps within a test.
 */
using UnityEngine;
using Xunit;
using Save = ClawSaveManager.SaveableType;
using Pattern = ClawGameManager.BillingPattern;

public class WindowTests
{
	/// <summary>
	/// Prefix for every window page; a page name such as "1 Billing/" and a child name are appended
	/// to it.
	/// </summary>
	const string Win = "GameWindow/Top/";
	const string Stage1 = "GameMenu/Top/5_Stage/World1/Stage1";
	/// <summary>
	/// Seconds to run after any tap that loads a stage, so the in-game score label exists before it
	/// is read.
	/// </summary>
	const float Load = 10.5f;

	// Booted on a save with this arm and kits, stage 1-4 open, today's login bonus taken and the
	// tutorials (and first arm break) seen or not.
	static ClawGameManager Boot( int armHP = 100, int kits = 0, bool seen = true )
	{
		return Play.BootOnSave( () => {
			ClawSaveManager.SetSaveableType( Save.ArmHP, armHP );
			ClawSaveManager.SetSaveableType( Save.RepairKitCount, kits );
			ClawSaveManager.SetSaveableType( Save.ExperiencedForcedTutorial, seen );
			ClawSaveManager.SetSaveableType( Save.ExperiencedFirstArmBreakage, seen );
			// The stage type, cast to int, is the second key of the unlock entry;
			// ToStage("World1/Stage4") in the boss test depends on this.
			ClawSaveManager.SetSaveableType( Save.UnlockedStage, true, (int) ClawStage.StageType.M1_4 );
			// Marking today's bonus as taken keeps the login page (12) from opening over stage
			// select; LoginBonusGivesFiveKitsOncePerDay shows it opening without this.
			LoginBonus.AddTodaysLoginBonusToRecord();
		} );
	}

	static void ToStageSelect()
	{
		// Two seconds covers the move from the title screen to stage select before the next tap.
		Play.Tap( "GameMenu/Top/1_Title/Button(Start)", 2f );
	}

	static void ToStage( string stage = "World1/Stage1" )
	{
		Play.ToStage( stage, Load );
	}

	// Whether the window (or this page of it) is up.
	static bool Shown( string page = null )
	{
		// GameObject.Find returns only active objects, so a page that exists but is deactivated
		// counts as not shown.
		return null != GameObject.Find( null == page ? "GameWindow" : Win + page );
	}

	/// <summary>
	/// The casts assume the save holds these entries as ints.
	/// </summary>
	static int Kits() { return (int) ClawSaveManager.GetSaveableType( Save.RepairKitCount ); }

	static int HP() { return (int) ClawSaveManager.GetSaveableType( Save.ArmHP ); }

	// Ten hits of 10 (debug key F2), then the frames until the page opens and has come in.
	static void BreakArm( string page )
	{
		for( int i = 0; i < 10; ++i )
		{
			EngineLoop.PressKey( KeyCode.F2 );
			EngineLoop.Step();
		}
		// Waits up to 300 frames; a page that never opens fails the assert below instead of
		// hanging the test.
		for( int frame = 0; frame < 300 && !Shown( page ); ++frame )
		{
			EngineLoop.Step();
		}
		Assert.True( Shown( page ) );
		// Half a second lets the page finish coming in before a test taps its buttons.
		EngineLoop.Run( 0.5f );
	}

	#region Jobs

	[Fact]
	public void ShopShowsFivePricedPacksAndCreditsKitsOnlyForAnApprovedPurchase()
	{
		Boot();
		ToStageSelect();
		Play.Tap( "GameMenu/Top/5_Stage/Button(Shop)", 0.5f );
		Assert.Equal( "×5: ¥120", Play.Text( Win + "1 Billing/0_Label" ) );
		Assert.Equal( "×100: ¥1800", Play.Text( Win + "1 Billing/4_Label" ) );
		// Without approval the request for product "5" is recorded but no kits are credited.
		Play.Tap( Win + "1 Billing/Button(BUY0)" );
		Assert.Equal( new[] { "5" }, GoogleIAB.PurchaseRequests );
		Assert.Equal( 0, Kits() );
		GoogleIAB.TestApprovePurchases( true );
		// BUY2 is the 15-kit pack; once approved, the kits land in the save, the product is
		// consumed under the same id, and the stage screen label updates.
		Play.Tap( Win + "1 Billing/Button(BUY2)" );
		Assert.Equal( 15, Kits() );
		Assert.Equal( new[] { "15" }, GoogleIAB.ConsumedProducts );
		Assert.Equal( "x15", Play.Text( "GameMenu/Top/5_Stage/RepairKitsLabel" ) );
		Play.Tap( Win + "1 Billing/Button(Back)", 0.5f );
		Assert.False( Shown() );
	}

	[Fact]
	public void StageConfirmShowsTheStageAndStartLoadsIt()
	{
		Boot();
		// Index 0 is stage 1-1; the label named TargetScoreLabel shows this best score.
		ClawSaveManager.SetSaveableType( Save.BestScore, 512, 0 );
		ToStageSelect();
		Play.Tap( Stage1, 0.5f );
		Assert.Equal( "Stage 1-1", Play.Text( Win + "2 Stage Select/Stage Select" ) );
		Assert.Equal( "Time limit: 60 sec", Play.Text( Win + "2 Stage Select/1_TimeLimitLabel" ) );
		Assert.Equal( "Best score: 512", Play.Text( Win + "2 Stage Select/2_TargetScoreLabel" ) );
		Play.Tap( Win + "2 Stage Select/Button(START)", Load );
		Assert.Equal( "0 / 330", Play.Text( "GameUI/Camera/2Label(Score)" ) );
	}

	[Fact]
	public void PauseResumesOrLeavesForTheMenu()
	{
		Boot();
		ToStage();
		Play.Tap( "GameUI/Camera/StopButton", 0.5f );
		// Pausing stops time entirely, and Resume restores it to 1.
		Assert.Equal( 0f, Time.timeScale );
		Play.Tap( Win + "3 Pause/Button(Resume)", 0.5f );
		Assert.Equal( 1f, Time.timeScale );
		Assert.False( Shown() );
		Play.Tap( "GameUI/Camera/StopButton", 0.5f );
		Play.Tap( Win + "3 Pause/Button(Stage Select)", 3f );
		Play.Find( "GameMenu/Top/5_Stage/Button(Shop)" );
		Play.Tap( Stage1, 0.5f );
		Play.Tap( Win + "2 Stage Select/Button(START)", Load );
		// After leaving for the menu and loading the stage again, the grab button must still have
		// exactly one press handler rather than a second one stacked on the first.
		Assert.Single( Play.Find( "GameUI/Camera/GrabSprite/Button" ).GetComponent<UIEventTrigger>().onPress );
		Play.Tap( "GameUI/Camera/StopButton", 0.5f );
		// Options on the pause page leads back to the title screen.
		Play.Tap( Win + "3 Pause/Button(Options)", 3f );
		Play.Find( "GameMenu/Top/1_Title/Button(Start)" );
	}

	[Fact]
	public void RepairPromptFullyRestoresWithKitsOrStartsUnrepaired()
	{
		Boot( 40, 7 );
		ToStageSelect();
		Play.Tap( Stage1, 0.5f );
		Play.Tap( Win + "2 Stage Select/Button(START)", 1f );
		// 40 HP needs 6 kits to reach 100, so 7 kits leave 1, and the life slider shows 40/100 =
		// 0.4.
		Assert.Equal( "×7", Play.Text( Win + "4 Repair/LabelCount" ) );
		Assert.Equal( "1", Play.Text( Win + "4 Repair/LabelCount(After)" ) );
		Assert.Equal( 0.4f, Play.Find( Win + "4 Repair/ life" ).GetComponent<UISlider>().value, 3 );
		Play.Tap( Win + "4 Repair/Button(YES)", Load );
		Assert.Equal( 100, HP() );
		Assert.Equal( 1, Kits() );
		Assert.Equal( "0 / 330", Play.Text( "GameUI/Camera/2Label(Score)" ) );

		// With 30 HP and no kits the prompt still opens (it fires at 50 HP or below), and NO
		// starts the stage at 30 HP.
		Boot( 30, 0 );
		ToStageSelect();
		Play.Tap( Stage1, 0.5f );
		Play.Tap( Win + "2 Stage Select/Button(START)", 1f );
		Play.Tap( Win + "4 Repair/Button(NO)", Load );
		Assert.Equal( "0 / 330", Play.Text( "GameUI/Camera/2Label(Score)" ) );
		Assert.Equal( 30, ClawGameManager.Instance_.ArmHP_ );
	}

	[Fact]
	public void GameOverCountsDownThenContinuesWithKitsOrQuits()
	{
		Boot( 100, 5 );
		ToStage();
		BreakArm( "5 Game over" );
		// Five kits are offered on the game over page.
		Assert.Equal( "×5", Play.Text( Win + "5 Game over/LabelCount" ) );
		string count = Win + "5 Game over/Countdown/Panel";
		GameObject ten = Play.Find( count + "10/10" );
		Assert.Equal( 1f, ten.transform.localScale.x );
		Assert.Null( GameObject.Find( count + "9/9" ) );
		EngineLoop.Run( 0.4f );
		// After 0.4 s the "10" panel is part way through fading, and digit 9 has not been created
		// yet.
		Assert.InRange( Play.Find( count + "10" ).GetComponent<UIPanel>().alpha, 0.1f, 0.9f );
		EngineLoop.Run( 0.2f );
		Assert.False( ten.activeSelf );
		// By 0.6 s the 10 is hidden and the 9 is still scaling down from a larger size.
		Assert.InRange( Play.Find( count + "9/9" ).transform.localScale.x, 1.5f, 4.5f );
		EngineLoop.Run( 12f );
		// After the countdown reaches 0, the 0 stays at full scale and alpha, and the earlier
		// digits are gone.
		Assert.Equal( 1f, Play.Find( count + "0/0" ).transform.localScale.x );
		Assert.Equal( 1f, Play.Find( count + "0" ).GetComponent<UIPanel>().alpha );
		Assert.Null( GameObject.Find( count + "1/1" ) );

		Play.Tap( Win + "5 Game over/Button(Continue)", 0.5f );
		// Continue spends all five kits at 10 HP each, so 0 + 50 = 50 HP, and it unpauses.
		Assert.Equal( 50, HP() );
		Assert.Equal( 0, Kits() );
		Assert.Equal( 1f, Time.timeScale );
		BreakArm( "5 Game over" );
		// The second break of the same arm offers no kits, and Quit returns to stage select.
		Assert.Equal( "×0", Play.Text( Win + "5 Game over/LabelCount" ) );
		Play.Tap( Win + "5 Game over/Button(Quit)", 3f );
		Play.Find( "GameMenu/Top/5_Stage/Button(Shop)" );
	}

	[Fact]
	public void HowToPlayShowsFourPagesOnceThenResumes()
	{
		// With the tutorial flag unset, entering a stage opens How To Play at page 0.
		Boot( seen: false );
		ToStage();
		Assert.True( Shown( "6 How To Play/Page0" ) );
		for( int page = 1; page < 4; ++page )
		{
			Play.Tap( Win + "6 How To Play/Button(Next)", 0.5f );
			Assert.True( Shown( "6 How To Play/Page" + page ) );
			Assert.False( Shown( "6 How To Play/Page" + ( page - 1 ) ) );
		}
		// Next on the fourth page closes the window, resumes time and records the tutorial as
		// seen.
		Play.Tap( Win + "6 How To Play/Button(Next)", 0.5f );
		Assert.False( Shown() );
		Assert.Equal( 1f, Time.timeScale );
		Assert.True( (bool) ClawSaveManager.GetSaveableType( Save.ExperiencedForcedTutorial ) );
	}

	[Fact]
	public void FailedShowsScoreAndTargetThenRetriesOrLeaves()
	{
		Boot();
		ToStage();
		// Debug key F6 brings up the Failed page within 6 seconds, showing score 0 against the
		// stage target of 330.
		EngineLoop.PressKey( KeyCode.F6 );
		EngineLoop.Run( 6f );
		Assert.Equal( "Your score: 0\nTarget score: 330", Play.Text( Win + "7 Failed/1 P1/Label(Description)" ) );
		// Retry reloads the same stage with the window closed.
		Play.Tap( Win + "7 Failed/Button(Retry)", Load );
		Assert.False( Shown() );
		Assert.Equal( "0 / 330", Play.Text( "GameUI/Camera/2Label(Score)" ) );
		EngineLoop.PressKey( KeyCode.F6 );
		EngineLoop.Run( 6f );
		Play.Tap( Win + "7 Failed/Button(Stage Select)", 3f );
		Play.Find( "GameMenu/Top/5_Stage/Button(Shop)" );
	}

	[Fact]
	public void CreditsOpenFromOptionsAndClose()
	{
		Boot();
		Play.Tap( "GameMenu/Top/1_Title/Button(Options)", 2f );
		Play.Tap( "GameMenu/Top/2_Options/Button(Credits)", 0.5f );
		Play.Tap( Win + "8 Credit/Button(Close)", 0.5f );
		Assert.False( Shown() );
	}

	[Fact]
	public void FirstArmBreakGivesTenKitsThenTheGameOverCountdown()
	{
		Boot( 100, 0, false );
		// Boot with seen false clears both flags; this puts the tutorial flag back so that only
		// the first-arm-break path fires.
		ClawSaveManager.SetSaveableType( Save.ExperiencedForcedTutorial, true );
		ToStage();
		BreakArm( "9 recovery" );
		// The recovery page shows an empty life bar; Continue grants 10 kits, saves the flag and
		// moves on to the game over page, whose countdown starts at 10.
		Assert.Equal( 0f, Play.Find( Win + "9 recovery/ life" ).GetComponent<UISlider>().value );
		Play.Tap( Win + "9 recovery/Button(Continue)", 0.5f );
		Assert.Equal( 10, Kits() );
		Assert.True( (bool) ClawSaveManager.GetSaveableType( Save.ExperiencedFirstArmBreakage ) );
		Assert.Equal( "×10", Play.Text( Win + "5 Game over/LabelCount" ) );
		Play.Find( Win + "5 Game over/Countdown/Panel10/10" );
	}

	[Fact]
	public void BuyPromptLeadsToTheShopAndItsBackToTheStage()
	{
		// 20 HP needs 8 kits but only 3 are owned, so YES on the repair page opens the buy prompt
		// (page 10) instead of repairing.
		Boot( 20, 3 );
		ToStageSelect();
		Play.Tap( Stage1, 0.5f );
		Play.Tap( Win + "2 Stage Select/Button(START)", 1f );
		Play.Tap( Win + "4 Repair/Button(YES)", 1f );
		Play.Tap( Win + "10 Buy/Button(Continue)", 1f );
		Assert.Equal( "×5: ¥120", Play.Text( Win + "1 Billing/0_Label" ) );
		// Back from the shop returns to the stage confirm page it was entered from, with the kit
		// count unchanged.
		Play.Tap( Win + "1 Billing/Button(Back)", 1f );
		Assert.Equal( "Stage 1-1", Play.Text( Win + "2 Stage Select/Stage Select" ) );
		Assert.Equal( 3, Kits() );
	}

	[Fact]
	public void MustBuyAtZeroHPSpendsKitsOrGoesToTheShop()
	{
		// At 0 HP with no kits, START opens the must-buy page (11), which hides the after-count
		// while there is nothing to spend.
		Boot( 0, 0 );
		ToStageSelect();
		Play.Tap( Stage1, 0.5f );
		Play.Tap( Win + "2 Stage Select/Button(START)", 1f );
		Assert.Equal( "×0", Play.Text( Win + "11 Buy/LabelCount" ) );
		Assert.Null( GameObject.Find( Win + "11 Buy/LabelCount(After)" ) );
		Play.Tap( Win + "11 Buy/Button(Continue)", 1f );
		Assert.True( Shown( "1 Billing" ) );
		GoogleIAB.TestApprovePurchases( true );
		Play.Tap( Win + "1 Billing/Button(BUY0)" );
		Play.Tap( Win + "1 Billing/Button(Back)", 1f );
		// After buying 5 kits, START shows 5 going to 0; Continue spends them for 50 HP and loads
		// the stage.
		Play.Tap( Win + "2 Stage Select/Button(START)", 1f );
		Assert.Equal( "×5", Play.Text( Win + "11 Buy/LabelCount" ) );
		Assert.Equal( "0", Play.Text( Win + "11 Buy/LabelCount(After)" ) );
		Play.Tap( Win + "11 Buy/Button(Continue)", Load );
		Assert.Equal( 50, HP() );
		Assert.Equal( 0, Kits() );
		Assert.Equal( "0 / 330", Play.Text( "GameUI/Camera/2Label(Score)" ) );
	}

	[Fact]
	public void LoginBonusGivesFiveKitsOncePerDay()
	{
		// A fresh session has no record of today's bonus, so stage select opens the login page and
		// credits 5 kits.
		string data = Play.Session();
		Play.Boot();
		ToStageSelect();
		Assert.Equal( "Login bonus! You got 5 repair kits.", Play.Text( Win + "12 Login/LabelDetail" ) );
		Assert.Equal( "x5", Play.Text( "GameMenu/Top/5_Stage/RepairKitsLabel" ) );
		Play.Tap( Win + "12 Login/Button(OK)", 0.5f );
		Assert.False( Shown() );

		// Booting again on the session handle from the first run gives no second bonus, and the 5
		// kits remain.
		Play.Session( data );
		Play.Boot();
		ToStageSelect();
		Assert.False( Shown() );
		Assert.Equal( 5, Kits() );
	}

	[Fact]
	public void SNSCheckPostsTheEditedCommentUpToTheLimit()
	{
		Boot();
		ToStage();
		// Debug key F5 ends the stage with score 7777 on a five-star result; the repair present
		// page opens first and must be closed before the score screen's Twitter button is tapped.
		EngineLoop.PressKey( KeyCode.F5 );
		EngineLoop.Run( 8f );
		Play.Tap( Win + "17 Repair Present/Button(OK)", 0.5f );
		TwitterCombo.TestLogIn( "cook" );
		Play.Tap( "GameMenu/Top/4_Score/Button(Twitter)", 0.5f );
		Assert.Equal( "Post to Twitter", Play.Text( Win + "13 twitter Window/Label(Title)" ) );
		Assert.Equal( "Max characters: 110", Play.Text( Win + "13 twitter Window/Label(Limit)" ) );
		UIInput input = Play.Find( Win + "13 twitter Window/Input" ).GetComponent<UIInput>();
		Assert.Equal( "I scored 7777 points on Stage 1-1! http://www.studio.example/claw", input.value );
		UIButton post = Play.Find( Win + "13 twitter Window/Button(YES)" ).GetComponent<UIButton>();
		// 111 characters is one over the limit and disables the post button; exactly 110 enables
		// it.
		input.value = new string( 'a', 111 );
		Assert.False( post.isEnabled );
		input.value = new string( 'a', 110 );
		Assert.True( post.isEnabled );
		Play.Tap( Win + "13 twitter Window/Button(YES)", 0.5f );
		// The posted status is the edited text, and the image is the saved screenshot.
		Assert.Equal( new string( 'a', 110 ), Assert.Single( TwitterCombo.Posts ).status );
		Assert.EndsWith( "/sns_shot.png", TwitterCombo.Posts[0].pathToImage );
		Assert.False( Shown() );
	}

	[Fact]
	public void ConnectionErrorReplacesTheShopWhenBillingIsNotSupported()
	{
		Play.Session();
		// With billing unsupported, the shop button opens the error page (14) instead of the shop.
		// The login page from the fresh session has to be dismissed first.
		GoogleIAB.TestSetBillingSupported( false );
		Play.Boot();
		ToStageSelect();
		Play.Tap( Win + "12 Login/Button(OK)", 0.5f );
		Play.Tap( "GameMenu/Top/5_Stage/Button(Shop)", 0.5f );
		Assert.False( Shown( "1 Billing" ) );
		Play.Tap( Win + "14 error/Button(Back)", 0.5f );
		Assert.False( Shown() );
	}

	[Fact]
	public void WorldClearWindowNamesTheNextWorldAndContinuesTheUnlock()
	{
		Boot();
		// Opening 1-7 and 2-1 and setting the unlock sequence at 1-6 stages the end of world 1.
		// The Q key then reaches the score screen, from which the 12-second run plays the unlock
		// sequence into the world clear page.
		ClawSaveManager.SetSaveableType( Save.UnlockedStage, true, (int) ClawStage.StageType.M1_7 );
		ClawSaveManager.SetSaveableType( Save.UnlockedStage, true, (int) ClawStage.StageType.M2_1 );
		ClawMenuController.Instance_.TestUnlockSequenceStage_ = ClawStage.StageType.M1_6;
		EngineLoop.PressKey( KeyCode.Q );
		EngineLoop.Step();
		Play.Tap( "GameMenu/Top/4_Score/Button(STAGE SELECT)", 12f );
		Assert.Equal( "World 1 cleared! World 2 is now open.\n\nThe stages of world 1 can be replayed any time.", Play.Text( Win + "15 Stage Clear/Label" ) );
		Play.Tap( Win + "15 Stage Clear/Button(OK)", 4f );
		Assert.False( Shown() );
		Play.Find( "GameMenu/Top/5_Stage/World2/Stage1" );
	}

	[Fact]
	public void FirstBossTutorialShowsOnStage1_4AndIsSaved()
	{
		Boot();
		// Stage 1-4 is open because Boot unlocks it; OK on the attack page saves the boss tutorial
		// flag and resumes time.
		ToStage( "World1/Stage4" );
		Assert.Equal( ClawStage.StageType.M1_4, ClawGameManager.Instance_.CurrentStage_ );
		Play.Tap( Win + "16 Obstructive attack/Button(OK)", 0.5f );
		Assert.True( (bool) ClawSaveManager.GetSaveableType( Save.ExperiencedFirstBossTutorial ) );
		Assert.False( Shown() );
		Assert.Equal( 1f, Time.timeScale );
	}

	[Fact]
	public void RepairPresentShowsTheRankFiveBonusAndRetakesTheScreenshot()
	{
		Boot( 100, 5 );
		ToStage();
		EngineLoop.PressKey( KeyCode.F5 );
		EngineLoop.Run( 8f );
		Assert.Equal( "×5", Play.Text( Win + "17 Repair Present/LabelCount" ) );
		// A five-star clear adds 2 kits, so 5 becomes 7 in both the labels and the save.
		Assert.Equal( "7", Play.Text( Win + "17 Repair Present/LabelCount(After)" ) );
		Assert.Equal( "Five stars on Stage 1-1! You get 2 repair kits.", Play.Text( Win + "17 Repair Present/LabelDetail" ) );
		Assert.Equal( 7, Kits() );
		string shot = System.IO.Path.Combine( Application.persistentDataPath, "sns_shot.png" );
		// Deleting the screenshot first proves that OK writes it again.
		System.IO.File.Delete( shot );
		Play.Tap( Win + "17 Repair Present/Button(OK)", 0.5f );
		Assert.False( Shown() );
		Assert.True( System.IO.File.Exists( shot ) );
	}

	#endregion

	#region Rules

	[Theory]
	[InlineData( 45, 20, 6, true, 100, 14 )]
	[InlineData( 95, 1, 1, true, 100, 0 )]
	[InlineData( 0, 4, 4, false, 40, 0 )]
	[InlineData( 100, 3, 0, true, 100, 3 )]
	public void RepairKitsRestoreTenHPEachUpToAFullArm( int hp, int kits, int needed, bool canAfford, int hpAfter, int kitsAfter )
	{
		ClawGameManager manager = Boot( hp, kits );
		Assert.Equal( needed, manager.UsePossibleRepairKitsCount() );
		Assert.Equal( canAfford, manager.CanAffordToFullyRestoreHPWithExistingKits() );
		manager.UsePossibleRepairKits();
		Assert.Equal( hpAfter, manager.ArmHP_ );
		Assert.Equal( kitsAfter, manager.RepairKitCount_ );
		Assert.Equal( kitsAfter, Kits() );
	}

	[Theory]
	[InlineData( 51, 0, false, false )]
	[InlineData( 50, 0, true, false )]
	[InlineData( 1, 0, true, false )]
	[InlineData( 0, 1, true, false )]
	[InlineData( 0, 0, true, true )]
	public void RepairPromptFromHalfHPAndStartRefusedOnlyWithoutHPOrKits( int hp, int kits, bool prompt, bool cannotStart )
	{
		ClawGameManager manager = Boot( hp, kits );
		Assert.Equal( prompt, manager.ShouldFireRepairKitPrompt() );
		Assert.Equal( cannotStart, manager.CannotAffordToBeginStage() );
	}

	[Fact]
	public void RepairKitsAreCappedAt999()
	{
		// 990 + 9 reaches the 999 cap and 990 + 10 would pass it. Only the 5-kit first pack still
		// fits, so the other four shop buttons are disabled.
		ClawGameManager manager = Boot( 100, 990 );
		Assert.True( manager.CanAddRepairKits( 9 ) );
		Assert.False( manager.CanAddRepairKits( 10 ) );
		ToStageSelect();
		Play.Tap( "GameMenu/Top/5_Stage/Button(Shop)", 0.5f );
		Assert.True( Play.Find( Win + "1 Billing/Button(BUY0)" ).GetComponent<UIButton>().isEnabled );
		for( int pack = 1; pack < 5; ++pack )
		{
			Assert.False( Play.Find( Win + "1 Billing/Button(BUY" + pack + ")" ).GetComponent<UIButton>().isEnabled );
		}
		// The tutorial's 10 kits are clamped at 999 instead of being refused.
		manager.AddTutorialRepairKits();
		Assert.Equal( 999, Kits() );
		Assert.False( manager.CanAddRepairKits( 1 ) );
		// A removal is allowed down to exactly 0 kits; 999 - 1000 would go below zero.
		Assert.True( manager.CanAddRepairKits( -999 ) );
		Assert.False( manager.CanAddRepairKits( -1000 ) );
	}

	[Theory]
	[InlineData( Pattern.BuyButton, null )]
	[InlineData( Pattern.StageSelect, "2 Stage Select" )]
	[InlineData( Pattern.MustPayToSelectStage, "2 Stage Select" )]
	[InlineData( Pattern.TimeOver, "7 Failed" )]
	[InlineData( Pattern.ClawDestroyed, "5 Game over" )]
	public void BackFromTheBuyPagesReturnsToWhereBillingWasEntered( Pattern pattern, string page )
	{
		ClawGameManager manager = Boot();
		ToStage();
		// Setting the pause flag and pattern by hand puts the manager in the state the buy prompt
		// expects when it is opened mid-stage.
		manager.Paused_ = true;
		manager.BillingPattern_ = pattern;
		ClawWindowController.Instance_.OpenWindow( ClawWindowController.WindowState.BuyPrompt );
		EngineLoop.Run( 0.5f );
		Play.Tap( Win + "10 Buy/Button(Back)", 1f );
		Assert.Equal( page != null, Shown() );
		if( page != null ) Assert.True( Shown( page ) );
	}

	#endregion
}
