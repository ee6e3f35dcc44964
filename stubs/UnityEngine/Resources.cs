// Stand-in for the Unity engine: Resources. Unity loads assets from Assets/**/Resources; here a
// path is a file under the program's Resources/ folder: <path>.prefab is a layout (see
// LayoutParser.cs) giving a template GameObject that Instantiate copies, <path>.txt a TextAsset.

using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		// Templates never change and are never found by the game's searches, so they are kept for
		// the whole program, across play sessions.
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// A layout mistake throws (FormatException naming the file and line), so it is seen at once.
		public static Object Load( string path )
		{
			Object asset;
			if( loaded.TryGetValue( path, out asset ) ) { return asset; }

			string file = Path.Combine( AppContext.BaseDirectory, "Resources", path );
			if( File.Exists( file + ".prefab" ) )
			{
				List<GameObject> roots = LayoutParser.ParseFile( file + ".prefab" );
				if( roots.Count != 1 )
				{
					throw new FormatException( "Layout " + file + ".prefab: a prefab has one root line, found " + roots.Count );
				}
				roots[0].name = Path.GetFileName( path );
				asset = roots[0];
			}
			else if( File.Exists( file + ".txt" ) )
			{
				asset = new TextAsset( Path.GetFileName( path ), File.ReadAllText( file + ".txt" ) );
			}
			else
			{
				return null;
			}
			loaded[path] = asset;
			return asset;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return AsyncOperation.Finished();
		}
	}
}
