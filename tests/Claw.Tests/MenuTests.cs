/*
 * Tests the menus in two groups. Jobs drive whole flows by tapping NGUI buttons found by hierarchy
 * path and running engine time, then check what is shown, the save and the sound. Rules call the
 * game's rule methods directly (login bonus dates, rank thresholds, world unlocks, localized names
 * and remarks) after a minimal boot or session. Bare Play.Find calls serve as checks that a path
 * is present, and Shown as checks that one is absent. The social and leaderboard classes expose
 * counters and Test* methods that the tests read and call.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Save = ClawSaveManager.SaveableType;
using Stage = ClawStage.StageType;
using World = ClawStage.WorldType;

public class MenuTests
{
	const string Title = "GameMenu/Top/1_Title/";
	const string Options = "GameMenu/Top/2_Options/";
	const string Score = "GameMenu/Top/4_Score/";
	const string Select = "GameMenu/Top/5_Stage/";
	const string Win = "GameWindow/Top/";

	/// <summary>
	/// True when GameObject.Find returns an object for the path.
	/// </summary>
	static bool Shown( string path ) { return null != GameObject.Find( path ); }

	static bool Enabled( string path ) { return Play.Find( path ).GetComponent<UIButton>().isEnabled; }

	static bool MenuMusicPlaying()
	{
		// True if any AudioSource under the sound manager is playing the clip named BGM_Menu.
		return SoundManager.Instance.GetComponentsInChildren<AudioSource>().Any( s => s.isPlaying && s.clip.name == "BGM_Menu" );
	}

	static Color[] Stars( string icon )
	{
		// The colours of the icon's "1 Star" to "5 Star" sprites, in order; callers count the
		// white ones as lit.
		return Enumerable.Range( 1, 5 ).Select( i => Play.Find( icon + "/" + i + " Star" ).GetComponent<UISprite>().color ).ToArray();
	}

	// Stage 1-1 loaded from the menu (tutorial seen) and cleared through the game's clear path, forced by F5 while playing.
	static void ClearStage1_1()
	{
		// The login bonus is recorded so no login window appears, and the tutorial flag is set so
		// the stage starts directly; 6 s loads it, F5 forces the clear and 8 s brings up the score
		// page.
		Play.BootOnSave( () => { LoginBonus.AddTodaysLoginBonusToRecord(); ClawSaveManager.SetSaveableType( Save.ExperiencedForcedTutorial, true ); } );
		Play.ToStage( "World1/Stage1", 6f );
		EngineLoop.PressKey( KeyCode.F5 );
		EngineLoop.Run( 8f );
	}

	#region Jobs

	[Fact]
	public void BootShowsTheTitleWithTheSavedLanguageAndSoundSettings()
	{
		// The string kept from the first session is given to the second, so settings saved and
		// flushed in the first boot are there on the second.
		string data = Play.Session();
		Play.Boot();
		Play.Find( Title + "Title" );
		Assert.False( Shown( Title + "Title(JP)" ) );
		Assert.True( MenuMusicPlaying() );
		Assert.DoesNotContain( Play.Log, l => l.StartsWith( "Exception" ) );
		// These saves are made after the first boot has shown the title; Flush writes them before
		// the session is restarted.
		ClawSaveManager.SetSaveableType( Save.Language, (int) ClawGameManager.Language.Japanese );
		ClawSaveManager.SetSaveableType( Save.OptionMusicOn, false );
		ClawSaveManager.SetSaveableType( Save.OptionSoundEffectsOn, false );
		ClawSaveManager.Flush();

		Play.Session( data );
		Play.Boot();
		Play.Find( Title + "Title(JP)" );
		Play.Find( Title + "Sprite(Body_Jp)" );
		Assert.False( Shown( Title + "Title" ) );
		Assert.False( Shown( Title + "Sprite(Body)" ) );
		// The second boot has applied all three: Japanese title and body, Japanese localization,
		// sound volume 0 and no menu music.
		Assert.Equal( "Japanese", Localization.language );
		Assert.Equal( 0f, NGUITools.soundVolume );
		Assert.False( MenuMusicPlaying() );
	}

	[Fact]
	public void TitleStartShowsStageSelectAndOnANewDayTheLoginBonus()
	{
		// Only yesterday is recorded, so today's bonus is due.
		Play.BootOnSave( () => ClawSaveManager.SetSaveableType( Save.TakenFreeRepairKitDates,
			new System.Collections.ArrayList { DateTime.UtcNow.Date.AddDays( -1 ).ToString() } ) );
		Play.Tap( Title + "Button(Start)", 0.2f );
		// 0.2 s after Start the input blocker is up; 1.5 s later it and the Start button are gone
		// and the stage select page is shown.
		Play.Find( "GameMenu/Top/InputBlocker" );
		EngineLoop.Run( 1.5f );
		Assert.False( Shown( Title + "Button(Start)" ) );
		Assert.False( Shown( "GameMenu/Top/InputBlocker" ) );
		Play.Find( Select + "World1/Stage1" );
		Assert.Equal( "Login bonus! You got 5 repair kits.", Play.Text( Win + "12 Login/LabelDetail" ) );
		// The login window gives 5 repair kits, and the saved count is 5.
		Assert.Equal( 5, (int) ClawSaveManager.GetSaveableType( Save.RepairKitCount ) );
	}

	[Fact]
	public void LeaderboardsSignInFirstAndShowOnceSignedIn()
	{
		Play.Session();
		Play.Boot();
		Play.Tap( Title + "Button(Leaderboards)" );
		// The first tap only tries to sign in; after TestSignIn the second shows the leaderboards
		// without a further attempt.
		Assert.Equal( 1, PlayGameServices.AuthenticationAttempts );
		Assert.Equal( 0, PlayGameServices.LeaderboardsShown );
		PlayGameServices.TestSignIn();
		Play.Tap( Title + "Button(Leaderboards)" );
		Assert.Equal( 1, PlayGameServices.AuthenticationAttempts );
		Assert.Equal( 1, PlayGameServices.LeaderboardsShown );
	}

	[Fact]
	public void OptionsToggleMusicSoundAndLanguageSavedAndShown()
	{
		Play.Session();
		Play.Boot();
		Play.Tap( Title + "Button(Options)", 2f );
		Assert.Equal( "ON", Play.Text( Options + "Button(BGM ON OFF)/Label" ) );
		Assert.Equal( "ON", Play.Text( Options + "Button(SE ON OFF)/Label" ) );
		Assert.Equal( "English", Play.Text( Options + "Button(Japanese English)/Label" ) );
		// One tap on each button flips it; the labels, the save (language 1 for Japanese), the
		// music and the sound volume all follow.
		Play.Tap( Options + "Button(BGM ON OFF)" );
		Play.Tap( Options + "Button(SE ON OFF)" );
		Play.Tap( Options + "Button(Japanese English)" );
		Assert.Equal( "OFF", Play.Text( Options + "Button(BGM ON OFF)/Label" ) );
		Assert.Equal( "OFF", Play.Text( Options + "Button(SE ON OFF)/Label" ) );
		Assert.Equal( "日本語", Play.Text( Options + "Button(Japanese English)/Label" ) );
		Assert.False( (bool) ClawSaveManager.GetSaveableType( Save.OptionMusicOn ) );
		Assert.False( (bool) ClawSaveManager.GetSaveableType( Save.OptionSoundEffectsOn ) );
		Assert.Equal( 1, (int) ClawSaveManager.GetSaveableType( Save.Language ) );
		Assert.False( MenuMusicPlaying() );
		Assert.Equal( 0f, NGUITools.soundVolume );
		// Turning music back on starts the menu music again, and the title shown after Back is the
		// Japanese one.
		Play.Tap( Options + "Button(BGM ON OFF)" );
		Assert.Equal( "ON", Play.Text( Options + "Button(BGM ON OFF)/Label" ) );
		Assert.True( MenuMusicPlaying() );
		Play.Tap( Options + "Button(Back)", 2f );
		Play.Find( Title + "Title(JP)" );
	}

	[Fact]
	public void OptionsTutorialShowsFourPagesAndClosesWithoutSaving()
	{
		Play.Session();
		Play.Boot();
		Play.Tap( Title + "Button(Options)", 2f );
		Play.Tap( Options + "Button(Tutorial)", 0.5f );
		// Pages 0 to 2 each go on with Next; Next on Page3 closes the window and leaves the
		// options page.
		for( int page = 0; page < 3; ++page )
		{
			Play.Find( Win + "6 How To Play/Page" + page );
			Play.Tap( Win + "6 How To Play/Button(Next)", 1f );
		}
		Play.Find( Win + "6 How To Play/Page3" );
		Play.Tap( Win + "6 How To Play/Button(Next)", 0.5f );
		Assert.False( Shown( Win + "6 How To Play" ) );
		Play.Find( Options + "Button(Tutorial)" );
		// Viewing the tutorial from the options does not set the forced-tutorial flag.
		Assert.False( (bool) ClawSaveManager.GetSaveableType( Save.ExperiencedForcedTutorial ) );
	}

	[Fact]
	public void OptionsFacebookAndTwitterButtonsLogIn()
	{
		Play.Session();
		Play.Boot();
		Play.Tap( Title + "Button(Options)", 2f );
		Play.Tap( Options + "Button(Twitter)" );
		// The first Twitter tap opens a login dialog and leaves the button enabled.
		Assert.Equal( 1, TwitterCombo.LoginDialogsShown );
		Assert.True( Enabled( Options + "Button(Twitter)" ) );
		TwitterCombo.TestLogIn( "cook" );
		Play.Tap( Options + "Button(Back)", 2f );
		Play.Tap( Title + "Button(Options)", 2f );
		// After TestLogIn, the button is disabled only once the options page is opened again.
		Assert.False( Enabled( Options + "Button(Twitter)" ) );
		Play.Tap( Options + "Button(Facebook)" );
		// Before the Facebook login there are no session permissions; after it, a second tap adds
		// publish_actions.
		Assert.Empty( FacebookAndroid.getSessionPermissions() );
		FacebookAndroid.TestLogIn();
		Play.Tap( Options + "Button(Facebook)" );
		Assert.Contains( "publish_actions", FacebookAndroid.getSessionPermissions() );
	}

	[Fact]
	public void TitleCrossPromotionButtonsOpenTheirPages()
	{
		Play.Session();
		Play.Boot();
		Play.Tap( Title + "Button(HillbillyHotRod)" );
		Play.Tap( Title + "Button(SwanSong)" );
		// The log keeps one Application.OpenURL line per button, in tap order.
		Assert.Equal( new[] { "Application.OpenURL: http://www.studio.example/en/Hillbilly_top.html",
			"Application.OpenURL: http://www.studio.example/jp/SwanSong_top.html" },
			Play.Log.Where( l => l.StartsWith( "Application.OpenURL" ) ) );
	}

	[Fact]
	public void StageSelectWorldButtonsPanBetweenUnlockedWorlds()
	{
		// Unlocking World2's first stage opens World2, and no stage beyond it is unlocked.
		Play.BootOnSave( () => { LoginBonus.AddTodaysLoginBonusToRecord(); ClawSaveManager.SetSaveableType( Save.UnlockedStage, true, (int) Stage.M2_1 ); } );
		Play.Tap( Title + "Button(Start)", 2f );
		// On World1 there is nothing to the left, so Left is disabled.
		Assert.False( Enabled( Select + "Button(Left)/Container/Button" ) );
		Play.Tap( Select + "Button(Right)/Container/Button", 1f );
		Assert.False( Shown( Select + "World1" ) );
		Play.Find( Select + "World2/Stage1" );
		// After the 1 s pan World2 sits at x = 0; Right is now disabled, World3 being locked.
		Assert.Equal( 0f, Play.Find( Select + "World2" ).transform.localPosition.x );
		Assert.True( Enabled( Select + "Button(Left)/Container/Button" ) );
		Assert.False( Enabled( Select + "Button(Right)/Container/Button" ) );
		Play.Tap( Select + "Button(Left)/Container/Button", 1f );
		Play.Find( Select + "World1/Stage1" );
		Assert.False( Shown( Select + "World2" ) );
	}

	[Fact]
	public void StageSelectShowsIconsStarsKitsAndLifeFromTheSave()
	{
		Play.BootOnSave( () =>
		{
			LoginBonus.AddTodaysLoginBonusToRecord();
			ClawSaveManager.SetSaveableType( Save.PlayedStage, true, 0 );
			// A best of 900 lies in the 820 to 1089 band, so three stars show.
			ClawSaveManager.SetSaveableType( Save.BestScore, 900, 0 );
			ClawSaveManager.SetSaveableType( Save.UnlockedStage, true, 1 );
			ClawSaveManager.SetSaveableType( Save.RepairKitCount, 12 );
			ClawSaveManager.SetSaveableType( Save.ArmHP, 40 );
		} );
		Play.Tap( Title + "Button(Start)", 2f );
		Assert.False( Shown( Select + "World1/Stage1/Label(NEW)" ) );
		Assert.Equal( "1-1", Play.Text( Select + "World1/Stage1/Label(Name)" ) );
		Assert.Equal( 3, Stars( Select + "World1/Stage1" ).Count( c => c.Equals( Color.white ) ) );
		// Slot 1 is unlocked but not played, so Stage2 shows NEW and no stars; Sprite0, the road
		// to it, shows, while Stage3 and Sprite1 are hidden.
		Play.Find( Select + "World1/Stage2/Label(NEW)" );
		Assert.Equal( 0, Stars( Select + "World1/Stage2" ).Count( c => c.Equals( Color.white ) ) );
		Play.Find( Select + "World1/Sprite0" );
		Assert.False( Shown( Select + "World1/Stage3" ) );
		Assert.False( Shown( Select + "World1/Sprite1" ) );
		Assert.Equal( "x12", Play.Text( Select + "RepairKitsLabel" ) );
		// An arm HP of 40 shows as 0.4 on the life slider, within 3 decimal places.
		Assert.Equal( 0.4f, Play.Find( Select + " life" ).GetComponent<UISlider>().value, 3 );
		// Today's bonus is recorded, so no login window is up.
		Assert.False( Shown( Win + "12 Login" ) );
	}

	[Fact]
	public void StageClearedPageShowsRankRemarkAndScoreAndOffersNextStageAndSNS()
	{
		ClearStage1_1();
		// The repair present window has to be closed before the score page can be tapped.
		Play.Tap( Win + "17 Repair Present/Button(OK)", 0.5f );
		// All five stars are white, a rank of 5, so the remark must be one of DevilSquee01 to
		// DevilSquee10.
		Assert.All( Enumerable.Range( 1, 5 ), i => Assert.Equal( Color.white, Play.Find( Score + i + " Sprite(Star)" ).GetComponent<UISprite>().color ) );
		Assert.Contains( Play.Text( Score + "Label(Serif)" ), Enumerable.Range( 1, 10 ).Select( i => Localization.Get( "DevilSquee" + i.ToString( "D2" ) ) ) );
		Assert.Equal( "Sinners caught\nTaste points\nOrder bonus\nArm damage bonus\nTotal score\n", Play.Text( Score + "Label(Score)" ) );
		// The score column ends with a total of 7777.
		Assert.EndsWith( "\n7777\n", Play.Text( Score + "Label(ScorePT)" ) );
		Play.Tap( Score + "Button(Twitter)" );
		Assert.Equal( 1, TwitterCombo.LoginDialogsShown );
		FacebookAndroid.TestLogIn();
		Play.Tap( Score + "Button(Facebook)" );
		// Exactly one Facebook share is made, and its description carries the stage name and the
		// score.
		Assert.Equal( "I played Stage 1-1 and scored 7777 points in Claw!", Assert.Single( FacebookCombo.Shares )["description"] );
		Assert.True( Enabled( Score + "Button(NEXT STAGE)" ) );
		Play.Tap( Score + "Button(NEXT STAGE)", 0.5f );
		// NEXT STAGE opens the start window for stage 1-2 rather than starting it.
		Assert.Equal( "Stage 1-2", Play.Text( Win + "2 Stage Select/Stage Select" ) );
		Play.Tap( Win + "2 Stage Select/Button(Close)", 0.5f );
		Play.Tap( Score + "Button(STAGE SELECT)", 1f );
		Play.Find( Select + "World1/Stage1" );
	}

	[Fact]
	public void ClearUnlockSequenceGrowsTheRoadShowsTheEffectThenTheNewStage()
	{
		ClearStage1_1();
		Play.Tap( Win + "17 Repair Present/Button(OK)", 0.5f );
		Play.Tap( Score + "Button(STAGE SELECT)", 1f );
		Transform road = Play.Find( Select + "World1/Sprite0" ).transform;
		Transform icon = Play.Find( Select + "World1/Stage2" ).transform;
		// On return to stage select the road is part grown and the Stage2 icon sits at 0.01, with
		// input blocked.
		Assert.InRange( road.localScale.y, 0.01f, 0.99f );
		Assert.Equal( 0.01f, icon.localScale.x );
		Play.Find( "GameMenu/Top/InputBlocker" );
		// Timeline: at 0.5 s the road is full and the release effect is active, the icon not yet
		// grown; at 3.5 s the icon is growing; at 4.7 s it is full size with NEW, the blocker is
		// gone and the clear sequence is over.
		EngineLoop.Run( 0.5f );
		Assert.Equal( 1f, road.localScale.y );
		Assert.True( Play.Find( "GameMenu/Top/FX_elease(Clone)" ).GetComponent<AutoHideParticleParent>().Active_ );
		Assert.Equal( 0.01f, icon.localScale.x );
		EngineLoop.Run( 3f );
		Assert.InRange( icon.localScale.x, 0.02f, 0.99f );
		EngineLoop.Run( 1.2f );
		Assert.Equal( Vector3.one, icon.localScale );
		Play.Find( Select + "World1/Stage2/Label(NEW)" );
		Assert.False( Shown( "GameMenu/Top/InputBlocker" ) );
		Assert.False( ClawMenuController.Instance_.ShowingStageClearSequence_ );
	}

	[Fact]
	public void LoadingPageFillsItsGaugeThenTheStageShows()
	{
		Play.BootOnSave( () => { LoginBonus.AddTodaysLoginBonusToRecord(); ClawSaveManager.SetSaveableType( Save.ExperiencedForcedTutorial, true ); } );
		Play.Tap( Title + "Button(Start)", 2f );
		Play.Tap( Select + "World1/Stage1", 0.5f );
		Play.Tap( Win + "2 Stage Select/Button(START)" );
		UISlider gauge = null;
		var shown = new System.Collections.Generic.List<float>();
		// The loop stops after 90 frames, or once the gauge has been seen and the menu is gone; a
		// value is added only when it differs from the last one added.
		for( int frame = 0; frame < 90 && ( null == gauge || Shown( "GameMenu/Top" ) ); ++frame )
		{
			if( Shown( "GameMenu/Top/7_Looging/Progress Bar" ) )
			{
				// The slider is looked up once, the first frame its bar shows, then kept.
				gauge = gauge ?? Play.Find( "GameMenu/Top/7_Looging/Progress Bar" ).GetComponent<UISlider>();
				if( 0 == shown.Count || shown[shown.Count - 1] != gauge.value ) { shown.Add( gauge.value ); }
			}
			EngineLoop.Step();
		}
		// The gauge shows 0, 0.5 and 1 in that order, with no other value between.
		Assert.Equal( new[] { 0f, 0.5f, 1f }, shown );
		Assert.False( Shown( "GameMenu/Top" ) );
		Play.Find( "GameUI/Camera/StopButton" );
		Play.Find( "SceneData" );
	}

	#endregion

	#region Rules

	[Fact]
	public void LoginBonusIsDueOnlyWhenTodayIsNotRecorded()
	{
		Play.Session();
		Play.Boot();
		// Yesterday and tomorrow are recorded but today is not, so the bonus is due; recording it
		// adds a third date.
		ClawSaveManager.SetSaveableType( Save.TakenFreeRepairKitDates, new System.Collections.ArrayList
			{ DateTime.UtcNow.Date.AddDays( -1 ).ToString(), DateTime.UtcNow.Date.AddDays( 1 ).ToString() } );
		Assert.False( LoginBonus.ReceivedTodaysLoginBonus() );
		LoginBonus.AddTodaysLoginBonusToRecord();
		Assert.True( LoginBonus.ReceivedTodaysLoginBonus() );
		Assert.Equal( 3, ( (System.Collections.ArrayList) ClawSaveManager.GetSaveableType( Save.TakenFreeRepairKitDates ) ).Count );
	}

	[Theory]
	[InlineData( 0, 0 )]
	[InlineData( 1, 1 )]
	[InlineData( 589, 1 )]
	[InlineData( 590, 2 )]
	[InlineData( 819, 2 )]
	[InlineData( 820, 3 )]
	[InlineData( 1090, 4 )]
	[InlineData( 1189, 4 )]
	[InlineData( 1190, 5 )]
	public void StageIconStarsFollowTheRankThresholdsOfTheSavedBestScore( int bestScore, int stars )
	{
		// The save sets a best score on slot 0 and marks that stage played.
		Play.BootOnSave( () => { ClawSaveManager.SetSaveableType( Save.BestScore, bestScore, 0 ); ClawSaveManager.SetSaveableType( Save.PlayedStage, true, 0 ); } );
		// The menu state is set directly, so the stage select page shows without the title's
		// Start.
		ClawMenuController.Instance_.CurrentMenuStateInstant_ = ClawMenuController.MenuState.StageSelect;
		Assert.Equal( stars, Stars( Select + "World1/Stage1" ).Count( c => c.Equals( Color.white ) ) );
		// The icon count must equal the rank computed against a target of 330: 1 to 589 gives 1,
		// 590 gives 2, 820 gives 3, 1090 gives 4 and 1190 gives 5, while 0 gives 0.
		Assert.Equal( stars, ClawRank.DetermineRankFromAchievedScoreAndTargetScore( bestScore, 330, false ) );
		// A stage counts as cleared from 3 stars up; with a target of 330 that is a best of 820 or
		// more.
		Assert.Equal( stars >= 3, ClawRank.DetermineIfScoreSufficientToClearStage( bestScore, 330 ) );
	}

	[Theory]
	[InlineData( false, false, false )]
	[InlineData( true, false, true )]
	[InlineData( true, true, false )]
	public void StageIconIsHiddenWhileLockedAndNewUntilPlayed( bool unlocked, bool played, bool isNew )
	{
		// Slot 2 is World1's Stage3, and Sprite1 is the road leading to it.
		Play.BootOnSave( () => { ClawSaveManager.SetSaveableType( Save.UnlockedStage, unlocked, 2 ); ClawSaveManager.SetSaveableType( Save.PlayedStage, played, 2 ); } );
		ClawMenuController.Instance_.CurrentMenuStateInstant_ = ClawMenuController.MenuState.StageSelect;
		Assert.Equal( unlocked, Shown( Select + "World1/Stage3" ) );
		Assert.Equal( unlocked, Shown( Select + "World1/Sprite1" ) );
		// A locked stage shows neither icon nor road, an unlocked unplayed one shows NEW, and
		// playing it removes NEW.
		Assert.Equal( isNew, Shown( Select + "World1/Stage3/Label(NEW)" ) );
	}

	[Fact]
	public void WorldIsUnlockedByItsFirstStage()
	{
		// Only M3_1 is set here, yet W1 also reports unlocked.
		Play.BootOnSave( () => ClawSaveManager.SetSaveableType( Save.UnlockedStage, true, (int) Stage.M3_1 ) );
		Assert.True( ClawStage.WorldIsUnlocked( World.W1 ) );
		Assert.False( ClawStage.WorldIsUnlocked( World.W2 ) );
		Assert.True( ClawStage.WorldIsUnlocked( World.W3 ) );
		Assert.False( ClawStage.WorldIsUnlocked( World.W6 ) );
		// WorldTypes and Undefined are not worlds and report locked.
		Assert.False( ClawStage.WorldIsUnlocked( World.WorldTypes ) );
		Assert.False( ClawStage.WorldIsUnlocked( World.Undefined ) );
	}

	[Theory]
	[InlineData( "English", "Stage 1-1", "Order Stage ", "Pathetic! Get out of my kitchen!" )]
	[InlineData( "Japanese", "ステージ1-1", "オーダーステージ", "情けない！厨房から出ていけ！" )]
	public void RemarksAndStageNamesAreLocalized( string language, string stageWindowName, string orderName, string angerRemark01 )
	{
		Play.Session();
		Localization.language = language;
		Assert.Equal( "1-1", ClawStage.GetStageDisplayName( Stage.M1_1, ClawStage.StageDisplayNameType.Map ) );
		Assert.Equal( stageWindowName, ClawStage.GetStageDisplayName( Stage.M1_1, ClawStage.StageDisplayNameType.Window ) );
		Assert.Equal( stageWindowName, ClawStage.GetStageDisplayName( Stage.M1_1, ClawStage.StageDisplayNameType.SNS ) );
		// M3_7 shows only its order name on the map; its SNS name adds "3".
		Assert.Equal( orderName, ClawStage.GetStageDisplayName( Stage.M3_7, ClawStage.StageDisplayNameType.Map ) );
		Assert.Equal( orderName + "3", ClawStage.GetStageDisplayName( Stage.M3_7, ClawStage.StageDisplayNameType.SNS ) );
		// Rank 0 gives no remark at all.
		Assert.Equal( string.Empty, ClawRank.ChooseClearRemark( 0 ) );
		string[] keys = { "DevilAnger", "DevilUnhappy", "DevilAverage", "DevilHappy", "DevilSquee" };
		for( int rank = 1; rank <= 5; ++rank )
		{
			// For each rank the ten keys are its prefix plus 01 to 10; no text may start with
			// "Devil", so each key must give real text.
			string[] remarks = Enumerable.Range( 1, 10 ).Select( i => Localization.Get( keys[rank - 1] + i.ToString( "D2" ) ) ).ToArray();
			Assert.DoesNotContain( remarks, r => r.StartsWith( "Devil" ) );
			// 20 draws per rank must each be one of that rank's ten remarks.
			for( int pick = 0; pick < 20; ++pick )
			{
				Assert.Contains( ClawRank.ChooseClearRemark( rank ), remarks );
			}
		}
		Assert.Equal( angerRemark01, Localization.Get( "DevilAnger01" ) );
	}

	#endregion
}
