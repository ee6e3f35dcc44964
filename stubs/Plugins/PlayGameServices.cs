// Stand-in for the Prime31 Google Play Game Services plug-in (PlayGameServices, GPGManager).
// A stand-in: there is no Google account. Sign-in fails and isSignedIn is false unless a test
// called PlayGameServices.TestSignIn(); then scores and achievements are recorded in the public
// lists below. Events fire at once, inside the call.
using System;
using System.Collections.Generic;

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action userSignedOutEvent;
	public static event Action<string, bool> unlockAchievementSucceededEvent;
	public static event Action<string, string> unlockAchievementFailedEvent;

	internal static void RaiseAuthenticationSucceeded( string playerId ) { authenticationSucceededEvent?.Invoke( playerId ); }
	internal static void RaiseAuthenticationFailed( string error ) { authenticationFailedEvent?.Invoke( error ); }
	internal static void RaiseUnlockAchievementSucceeded( string achievementId, bool newlyUnlocked ) { unlockAchievementSucceededEvent?.Invoke( achievementId, newlyUnlocked ); }
	internal static void RaiseUnlockAchievementFailed( string achievementId, string error ) { unlockAchievementFailedEvent?.Invoke( achievementId, error ); }

	internal static void Reset()
	{
		authenticationSucceededEvent = null;
		authenticationFailedEvent = null;
		userSignedOutEvent = null;
		unlockAchievementSucceededEvent = null;
		unlockAchievementFailedEvent = null;
	}
}

public static class PlayGameServices
{
	const string PlayerId = "stand-in-player";

	static bool signedIn;

	// Test-readable records.
	public static int AuthenticationAttempts;
	public static int LeaderboardsShown;
	public static readonly List<(string leaderboardId, long score)> SubmittedScores = new List<(string, long)>();
	public static readonly List<string> UnlockedAchievements = new List<string>();

	// Test hook: the player is signed in from now on (raises no event; the game's own authenticate
	// call then succeeds).
	public static void TestSignIn()
	{
		signedIn = true;
	}

	public static void enableDebugLog( bool shouldEnable )
	{
	}

	public static void init( string clientId, bool enableSavedGames, bool requestOfflineAccess, bool forceToken )
	{
	}

	public static void authenticate()
	{
		++AuthenticationAttempts;
		if( signedIn )
		{
			GPGManager.RaiseAuthenticationSucceeded( PlayerId );
		}
		else
		{
			UnityEngine.Debug.Log( "PlayGameServices stand-in: sign-in failed (no account)" );
			GPGManager.RaiseAuthenticationFailed( "Sign-in failed (stand-in)" );
		}
	}

	public static bool isSignedIn()
	{
		return signedIn;
	}

	public static void showLeaderboards()
	{
		if( signedIn )
			++LeaderboardsShown;
	}

	public static void submitScore( string leaderboardId, long score )
	{
		if( signedIn )
			SubmittedScores.Add( (leaderboardId, score) );
	}

	public static void unlockAchievement( string achievementId, bool showsCompletionNotification )
	{
		if( !signedIn )
		{
			GPGManager.RaiseUnlockAchievementFailed( achievementId, "Not signed in (stand-in)" );
			return;
		}
		bool newlyUnlocked = !UnlockedAchievements.Contains( achievementId );
		if( newlyUnlocked )
			UnlockedAchievements.Add( achievementId );
		GPGManager.RaiseUnlockAchievementSucceeded( achievementId, newlyUnlocked );
	}

	internal static void Reset()
	{
		signedIn = false;
		AuthenticationAttempts = 0;
		LeaderboardsShown = 0;
		SubmittedScores.Clear();
		UnlockedAchievements.Clear();
		GPGManager.Reset();
	}
}
