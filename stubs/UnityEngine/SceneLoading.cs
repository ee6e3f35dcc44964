// Stand-in for the Unity engine: scene loading (Application.LoadLevel, LoadLevelAdditiveAsync,
// loadedLevelName) and AsyncOperation. A scene is <scenes folder>/<name>.scene, a layout (see
// LayoutParser.cs) with several roots; loading makes every root live under its own name (no
// "(Clone)"), all of them copied before any wakes, as a scene's objects all exist at Awake.
// Where the file is not there, Unity's "couldn't be loaded" message is logged and nothing loads.

using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static partial class Application
	{
		static string levelName = "";
		internal static int session; // a load requested in an earlier play session never happens
		static readonly Dictionary<string, KeyValuePair<DateTime, List<GameObject>>> scenes = new Dictionary<string, KeyValuePair<DateTime, List<GameObject>>>();

		// The scene last loaded by LoadLevel ("" before any); additive loads leave it.
		public static string loadedLevelName { get { return levelName; } }

		// At once (not at the end of the frame): destroys every object not kept with
		// DontDestroyOnLoad (OnDisable, OnDestroy), then makes the scene's objects (Awake, OnEnable).
		// A scene that is not here destroys nothing.
		public static void LoadLevel( string name )
		{
			List<GameObject> templates = ReadScene( name );
			if( templates == null ) { return; }
			EngineLoop.DestroyForLoad();
			levelName = name;
			MakeLive( templates );
		}

		// The scene's objects arrive two frames later; progress is 0, then 0.5, then 1 with isDone.
		public static AsyncOperation LoadLevelAdditiveAsync( string levelName )
		{
			List<GameObject> templates = ReadScene( levelName );
			return new AsyncOperation( templates == null ? null : (Action) ( () => MakeLive( templates ) ) );
		}

		internal static void ResetSession()
		{
			levelName = "";
			++session;
		}

		// Layout mistakes throw here, at the call, so they are seen at once.
		static List<GameObject> ReadScene( string name )
		{
			string folder = EngineLoop.ScenesFolder;
			string file = string.IsNullOrEmpty( folder ) ? null : Path.Combine( folder, name + ".scene" );
			if( file == null || !File.Exists( file ) )
			{
				Debug.Log( "Level '" + name + "' couldn't be loaded because it is not here ("
					+ ( file == null ? "no scenes folder was given" : "no " + file ) + ")." );
				return null;
			}
			file = Path.GetFullPath( file );
			DateTime written = File.GetLastWriteTimeUtc( file );
			KeyValuePair<DateTime, List<GameObject>> cached;
			if( !scenes.TryGetValue( file, out cached ) || cached.Key != written )
			{
				cached = new KeyValuePair<DateTime, List<GameObject>>( written, LayoutParser.ParseFile( file ) );
				scenes[file] = cached;
			}
			return cached.Value;
		}

		static void MakeLive( List<GameObject> templates )
		{
			var woken = new List<GameObject>();
			foreach( GameObject template in templates )
			{
				bool active = template.activeSelf;
				template.SetActive( false );
				var live = (GameObject) Object.Instantiate( template );
				template.SetActive( active );
				live.name = template.name;
				if( active ) { woken.Add( live ); }
			}
			foreach( GameObject live in woken )
			{
				live.SetActive( true );
			}
		}
	}

	// A load in progress (not a YieldInstruction here, so a coroutine yielding it waits for isDone).
	// The work happens once two frames have begun since the request, when isDone or progress is
	// read (the coroutine waiting on it reads isDone every frame).
	public class AsyncOperation
	{
		readonly Action load;
		readonly int session;
		readonly int requested; // EngineLoop.Frame at the request
		bool done;

		internal AsyncOperation( Action load )
		{
			this.load = load;
			session = Application.session;
			requested = EngineLoop.Frame;
		}

		internal static AsyncOperation Finished()
		{
			var op = new AsyncOperation( null );
			op.done = true;
			return op;
		}

		public bool allowSceneActivation { get; set; } = true;

		public bool isDone
		{
			get
			{
				Advance();
				return done;
			}
		}

		public float progress
		{
			get
			{
				Advance();
				return done ? 1f : FramesPassed() >= 1 ? 0.5f : 0f;
			}
		}

		int FramesPassed()
		{
			return EngineLoop.Frame - requested;
		}

		void Advance()
		{
			if( done || !allowSceneActivation || FramesPassed() < 2 ) { return; }
			done = true;
			if( load != null && session == Application.session ) { load(); }
		}
	}
}
