// Stand-in for the Prime31 Facebook plug-in (FacebookAndroid, FacebookCombo, FacebookManager,
// Prime31.Facebook). A stand-in: there is no Facebook account. Not logged in, and login fails,
// unless a test called FacebookAndroid.TestLogIn(); then posts and share dialogs are recorded.
// Events and handlers fire at once, inside the call.
using System;
using System.Collections.Generic;
using Prime31;

public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action<P31Error> loginFailedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<P31Error> reauthorizationFailedEvent;

	internal static void RaiseLoginFailed( P31Error error ) { loginFailedEvent?.Invoke( error ); }
	internal static void RaiseReauthorizationSucceeded() { reauthorizationSucceededEvent?.Invoke(); }

	internal static void Reset()
	{
		sessionOpenedEvent = null;
		loginFailedEvent = null;
		reauthorizationSucceededEvent = null;
		reauthorizationFailedEvent = null;
	}
}

public static class FacebookAndroid
{
	internal static bool loggedIn;
	static readonly List<object> permissions = new List<object>();

	// Test hook: the user is logged in from now on (raises no event; the game's own login call then
	// succeeds and grants what it asks).
	public static void TestLogIn()
	{
		loggedIn = true;
	}

	public static void init( bool printDebugLogs )
	{
	}

	public static string getAccessToken()
	{
		return loggedIn ? "stand-in-access-token" : string.Empty;
	}

	public static List<object> getSessionPermissions()
	{
		return new List<object>( permissions );
	}

	public static void loginWithPublishPermissions( string[] permissions )
	{
		if( !loggedIn )
		{
			UnityEngine.Debug.Log( "Facebook stand-in: login failed (no account)" );
			FacebookManager.RaiseLoginFailed( new P31Error( "Login failed (stand-in)" ) );
			return;
		}
		foreach( string permission in permissions )
		{
			if( !FacebookAndroid.permissions.Contains( permission ) )
				FacebookAndroid.permissions.Add( permission );
		}
		FacebookManager.RaiseReauthorizationSucceeded();
	}

	internal static void Reset()
	{
		loggedIn = false;
		permissions.Clear();
		FacebookManager.Reset();
	}
}

public static class FacebookCombo
{
	// Test-readable record: the parameters of each share dialog completed while logged in.
	public static readonly List<Dictionary<string, object>> Shares = new List<Dictionary<string, object>>();

	// Logged in, the share is recorded; otherwise the dialog's login fails.
	public static void showFacebookShareDialog( Dictionary<string, object> parameters )
	{
		if( !FacebookAndroid.loggedIn )
		{
			FacebookManager.RaiseLoginFailed( new P31Error( "Login failed (stand-in)" ) );
			return;
		}
		Shares.Add( new Dictionary<string, object>( parameters ) );
	}

	internal static void Reset()
	{
		Shares.Clear();
	}
}

namespace Prime31
{
	public class Facebook
	{
		static Facebook instanceValue;

		public static Facebook instance
		{
			get
			{
				if( instanceValue == null )
					instanceValue = new Facebook();
				return instanceValue;
			}
		}

		// Test-readable record: each image posted while logged in (message and image bytes).
		public static readonly List<(string message, byte[] image)> Posts = new List<(string, byte[])>();

		public void postImage( byte[] image, string message, Action<string, object> completionHandler )
		{
			if( !FacebookAndroid.loggedIn )
			{
				completionHandler?.Invoke( "Not logged in (stand-in)", null );
				return;
			}
			Posts.Add( (message, image) );
			completionHandler?.Invoke( null, "posted (stand-in)" );
		}

		internal static void Reset()
		{
			Posts.Clear();
		}
	}
}
