// Stand-in for the Unity engine: the asset types TextAsset, Texture and Texture2D. No pixels are
// kept: a texture knows its name and size; a text asset its text.

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal TextAsset() { }

		internal TextAsset( string name, string text )
		{
			this.name = name;
			this.text = text;
		}

		public string text { get; private set; }
	}

	public class Texture : Object
	{
		internal Texture() { }

		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class Texture2D : Texture
	{
		internal Texture2D() { }

		internal Texture2D( int width, int height )
		{
			this.width = width;
			this.height = height;
		}

		// Reads the size from a PNG image's header; anything else leaves the texture as it is and
		// gives false, as Unity does for data it cannot decode.
		internal bool LoadImage( byte[] data )
		{
			byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
			if( data == null || data.Length < 24 ) { return false; }
			for( int i = 0; i < signature.Length; ++i )
			{
				if( data[i] != signature[i] ) { return false; }
			}
			width = ReadInt( data, 16 );
			height = ReadInt( data, 20 );
			return true;
		}

		static int ReadInt( byte[] data, int at )
		{
			return ( data[at] << 24 ) | ( data[at + 1] << 16 ) | ( data[at + 2] << 8 ) | data[at + 3];
		}
	}
}
