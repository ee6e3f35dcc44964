// Stand-in for the Unity engine: Application (device and app services). The data folder is the
// one the host or a test gives the play session; the "device" speaks English and is online;
// opening a web page only logs its address; a screenshot is a blank placeholder image. Scene
// loading is in SceneLoading.cs.

using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public static partial class Application
	{
		public static string persistentDataPath { get { return EngineLoop.PersistentDataPath; } }

		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static void OpenURL( string url )
		{
			Debug.Log( "Application.OpenURL: " + url );
		}

		// Writes a 1x1 grey PNG to persistentDataPath/filename (a relative name, as on a device).
		public static void CaptureScreenshot( string filename )
		{
			string path = Path.Combine( persistentDataPath, filename );
			Directory.CreateDirectory( Path.GetDirectoryName( path ) );
			File.WriteAllBytes( path, BlankPng() );
		}

		static byte[] BlankPng()
		{
			var png = new MemoryStream();
			png.Write( new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8 );
			// 1x1, 8-bit greyscale.
			WriteChunk( png, "IHDR", new byte[] { 0, 0, 0, 1, 0, 0, 0, 1, 8, 0, 0, 0, 0 } );
			var pixels = new MemoryStream();
			using( var z = new ZLibStream( pixels, CompressionLevel.Optimal, true ) )
			{
				z.Write( new byte[] { 0, 128 }, 0, 2 ); // filter none, one grey pixel
			}
			WriteChunk( png, "IDAT", pixels.ToArray() );
			WriteChunk( png, "IEND", new byte[0] );
			return png.ToArray();
		}

		static void WriteChunk( Stream s, string type, byte[] data )
		{
			var body = new byte[4 + data.Length];
			for( int i = 0; i < 4; ++i ) { body[i] = (byte) type[i]; }
			data.CopyTo( body, 4 );
			WriteBigEndian( s, (uint) data.Length );
			s.Write( body, 0, body.Length );
			WriteBigEndian( s, Crc32( body ) );
		}

		static void WriteBigEndian( Stream s, uint v )
		{
			s.Write( new byte[] { (byte) ( v >> 24 ), (byte) ( v >> 16 ), (byte) ( v >> 8 ), (byte) v }, 0, 4 );
		}

		static uint Crc32( byte[] data )
		{
			uint crc = 0xFFFFFFFF;
			foreach( byte b in data )
			{
				crc ^= b;
				for( int k = 0; k < 8; ++k ) { crc = ( crc & 1 ) != 0 ? ( crc >> 1 ) ^ 0xEDB88320 : crc >> 1; }
			}
			return ~crc;
		}
	}
}
