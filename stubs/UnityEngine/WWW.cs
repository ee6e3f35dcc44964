// Stand-in for the Unity engine: WWW, for the one use the game has: reading a local image
// (file://) into a texture. The read happens at once, so the request is done when made. Where the
// file cannot be read or is no PNG, the texture is an 8x8 blank, as Unity gives a placeholder.

using System;
using System.IO;

namespace UnityEngine
{
	public class WWW
	{
		readonly Texture2D loaded;

		public WWW( string url )
		{
			loaded = new Texture2D( 8, 8 );
			string path = url.StartsWith( "file://", StringComparison.Ordinal ) ? url.Substring( "file://".Length ) : null;
			if( path == null || !File.Exists( path ) ) { return; }
			var image = new Texture2D();
			if( image.LoadImage( File.ReadAllBytes( path ) ) )
			{
				image.name = Path.GetFileNameWithoutExtension( path );
				loaded = image;
			}
		}

		public Texture2D texture { get { return loaded; } }
	}
}
