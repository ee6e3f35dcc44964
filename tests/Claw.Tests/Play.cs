// Test helper: a play session booted as the start boots it, and the player's inputs.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

public static class Play
{
	public static string Scenes { get { return Path.Combine( AppContext.BaseDirectory, "Scenes" ); } }

	/// <summary>Every line the session logged (Debug.Log, errors and exceptions).</summary>
	public static List<string> Log = new List<string>();

	/// <summary>A new play session on its own data folder (or on the given one, to restart).</summary>
	public static string Session( string data = null )
	{
		data = data ?? Path.Combine( Path.GetTempPath(), "claw-test-" + Guid.NewGuid().ToString( "N" ) );
		Directory.CreateDirectory( data );
		Log = new List<string>();
		EngineLoop.Log = Log.Add;
		EngineLoop.NewSession( data, Scenes );
		return data;
	}

	/// <summary>Creates what the menu boot scene holds and runs its first frame.</summary>
	public static ClawGameManager Boot()
	{
		GameObject manager = new GameObject( "GameManager" );
		manager.SetActive( false );
		manager.tag = "GameManager";
		ClawGameManager gameManager = manager.AddComponent<ClawGameManager>();
		gameManager.MenuSpecialCase_ = true;
		manager.SetActive( true );
		EngineLoop.Step();
		return gameManager;
	}

	/// <summary>A new session booted on a new save that the given edits changed first, as an earlier run would have.</summary>
	public static ClawGameManager BootOnSave( Action edit )
	{
		Session();
		ClawSaveManager.CreateSaveData();
		edit();
		ClawSaveManager.Flush();
		return Boot();
	}

	public static GameObject Find( string path )
	{
		GameObject found = GameObject.Find( path );
		Assert.True( null != found, "no active object at " + path );
		return found;
	}

	public static void Tap( string path, float thenWait = 0f )
	{
		UICamera.Tap( Find( path ) );
		EngineLoop.Step();
		EngineLoop.Run( thenWait );
	}

	/// <summary>
	/// From the title through stage select (panning to the stage's world) to the stage button,
	/// e.g. "World2/Stage4", and its START, then the given game time.
	/// </summary>
	public static ClawGameMain ToStage( string stage, float thenWait )
	{
		Tap( "GameMenu/Top/1_Title/Button(Start)", 2f );
		for( int world = 1; world < stage[5] - '0'; ++world ) { Tap( "GameMenu/Top/5_Stage/Button(Right)/Container/Button", 1f ); }
		Tap( "GameMenu/Top/5_Stage/" + stage, 0.5f );
		Tap( "GameWindow/Top/2 Stage Select/Button(START)", thenWait );
		return ClawGameMain.Instance_;
	}

	public static string Text( string path ) { return Find( path ).GetComponent<UILabel>().text; }
}
