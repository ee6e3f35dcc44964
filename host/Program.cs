// The start: does the engine's part for the game. It starts a play session, creates what the menu
// boot scene holds (one object "GameManager" with ClawGameManager, MenuSpecialCase_ on) and runs
// frames at 30 a second of game time, reading one command a line from standard input:
//   tap PATH, press PATH, release PATH, key KEYCODE, wait SECONDS, trigger PATH OTHERPATH, show, quit
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static int Main( string[] args )
	{
		string scenes	= null;
		string data		= Path.Combine( Directory.GetCurrentDirectory(), "ClawData" );

		for( int i = 0; i + 1 < args.Length; i += 2 )
		{
			if( args[i] == "--scenes" )		{ scenes = Path.GetFullPath( args[i + 1] ); }
			else if( args[i] == "--data" )	{ data = Path.GetFullPath( args[i + 1] ); }
		}

		Directory.CreateDirectory( data );
		EngineLoop.NewSession( data, scenes );

		GameObject manager = new GameObject( "GameManager" );
		manager.SetActive( false );
		manager.tag = "GameManager";
		manager.AddComponent<ClawGameManager>().MenuSpecialCase_ = true;
		manager.SetActive( true );
		EngineLoop.Step();

		string line;

		while( null != ( line = Console.ReadLine() ) )
		{
			string[] word = line.Trim().Split( ' ', 2, StringSplitOptions.RemoveEmptyEntries );

			if( word.Length == 0 || word[0].StartsWith( "#" ) ) { continue; }

			string rest = word.Length > 1 ? word[1].Trim() : "";

			try
			{
				switch( word[0] )
				{
					case "tap":		UICamera.Tap( Find( rest ) );		EngineLoop.Step();	break;
					case "press":	UICamera.Press( Find( rest ) );		EngineLoop.Step();	break;
					case "release":	UICamera.Release( Find( rest ) );	EngineLoop.Step();	break;
					case "key":		EngineLoop.PressKey( (KeyCode) Enum.Parse( typeof( KeyCode ), rest, true ) );	EngineLoop.Step();	break;
					case "wait":	EngineLoop.Run( float.Parse( rest, CultureInfo.InvariantCulture ) );	break;
					case "trigger":
						string[] paths = rest.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
						EngineLoop.Trigger( Find( paths[0] ), Find( paths[1] ) );
						EngineLoop.Step();
						break;
					case "show":	Show();		break;
					case "quit":	return 0;
					default:		Console.WriteLine( "unknown command: " + word[0] );	break;
				}
			}
			catch( Exception e )
			{
				Console.WriteLine( word[0] + " failed: " + e.Message );
			}
		}

		return 0;
	}

	/// <summary>
	/// The active object whose hierarchy path ends with the given path, e.g.
	/// GameMenu/Top/1_Title/Button(Start); of pooled objects with one name, an active one.
	/// </summary>
	static GameObject Find( string path )
	{
		string[] names = path.Split( '/' );

		foreach( Transform t in UnityEngine.Object.FindObjectsOfType( typeof( Transform ) ) )
		{
			Transform at = t;
			int i = names.Length - 1;

			while( i >= 0 && null != at && at.name == names[i] ) { at = at.parent; --i; }

			if( i < 0 && t.gameObject.activeInHierarchy ) { return t.gameObject; }
		}

		throw new ArgumentException( "no active object at " + path );
	}

	static string PathOf( Transform t )
	{
		return null == t.parent || t.parent.name == "GameManager" ? t.name : PathOf( t.parent ) + "/" + t.name;
	}

	/// <summary>
	/// Prints the screen: each active label, button and slider, in hierarchy order.
	/// </summary>
	static void Show()
	{
		var lines = UnityEngine.Object.FindObjectsOfType( typeof( Component ) ).Cast<Component>()
			.Where( c => c.gameObject.activeInHierarchy && ( c is UILabel || c is UIButton || c is UISlider ) )
			.Select( c => PathOf( c.transform ) + ( c is UILabel label ? "  \"" + label.text + "\""
				: c is UIButton button ? "  [button" + ( button.isEnabled ? "" : ", disabled" ) + "]"
				: "  [slider " + ( (UISlider) c ).value.ToString( "0.00", CultureInfo.InvariantCulture ) + "]" ) )
			.OrderBy( s => s, StringComparer.Ordinal );

		foreach( string s in lines ) { Console.WriteLine( s ); }
	}
}
