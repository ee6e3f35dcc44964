// Stand-in for the Prime31 Twitter plug-in (TwitterCombo, TwitterManager). A stand-in: there is no
// Twitter account. Not logged in, and the login dialog fails, unless a test called
// TwitterCombo.TestLogIn(name); then posts are recorded. Events fire at once, inside the call.
using System;
using System.Collections.Generic;

public static class TwitterManager
{
	public static event Action<string> loginSucceededEvent;
	public static event Action<string> loginFailedEvent;

	internal static void RaiseLoginSucceeded( string username ) { loginSucceededEvent?.Invoke( username ); }
	internal static void RaiseLoginFailed( string error ) { loginFailedEvent?.Invoke( error ); }

	internal static void Reset()
	{
		loginSucceededEvent = null;
		loginFailedEvent = null;
	}
}

public static class TwitterCombo
{
	static string username;

	// Test-readable records: each status posted while logged in (pathToImage null without image),
	// and how often the game showed the login dialog.
	public static readonly List<(string status, string pathToImage)> Posts = new List<(string, string)>();
	public static int LoginDialogsShown;

	// Test hook: this user is logged in from now on (raises no event; the game's own login dialog
	// then succeeds).
	public static void TestLogIn( string name )
	{
		username = name;
	}

	public static void init( string consumerKey, string consumerSecret )
	{
	}

	public static bool isLoggedIn()
	{
		return username != null;
	}

	public static string loggedInUsername()
	{
		return username ?? string.Empty;
	}

	public static void showLoginDialog()
	{
		++LoginDialogsShown;
		if( username != null )
		{
			TwitterManager.RaiseLoginSucceeded( username );
		}
		else
		{
			UnityEngine.Debug.Log( "Twitter stand-in: login failed (no account)" );
			TwitterManager.RaiseLoginFailed( "Login failed (stand-in)" );
		}
	}

	public static void logout()
	{
		username = null;
	}

	public static void postStatusUpdate( string status, string pathToImage )
	{
		if( username != null )
			Posts.Add( (status, pathToImage) );
	}

	public static void postStatusUpdate( string status )
	{
		postStatusUpdate( status, null );
	}

	internal static void Reset()
	{
		username = null;
		Posts.Clear();
		LoginDialogsShown = 0;
		TwitterManager.Reset();
	}
}
