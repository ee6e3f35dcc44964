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

	public static string Text( string path ) { return Find( path ).GetComponent<UILabel>().text; }
}
