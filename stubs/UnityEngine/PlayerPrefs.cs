// Stand-in for the Unity engine: PlayerPrefs. The values live in one file, PlayerPrefs.txt under
// Application.persistentDataPath, read when first needed in a play session; Save writes it (what
// is set and not saved is lost when the next session starts). One value a line:
// <type>\t<key>\t<value>, type i (int), f (float) or s (string); \ tab and line breaks escaped.

using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";

		static Dictionary<string, object> values; // null until read in this session

		// Reading a key of another type gives the default, as in Unity.
		public static int GetInt( string key )
		{
			object v;
			return Values.TryGetValue( key, out v ) && v is int ? (int) v : 0;
		}

		public static float GetFloat( string key )
		{
			object v;
			return Values.TryGetValue( key, out v ) && v is float ? (float) v : 0f;
		}

		public static string GetString( string key )
		{
			object v;
			return Values.TryGetValue( key, out v ) && v is string ? (string) v : "";
		}

		public static void SetInt( string key, int value ) { Values[key] = value; }

		public static void SetFloat( string key, float value ) { Values[key] = value; }

		public static void SetString( string key, string value ) { Values[key] = value ?? ""; }

		public static bool HasKey( string key ) { return Values.ContainsKey( key ); }

		// Without a persistentDataPath (no session started) the values are only kept in memory.
		public static void Save()
		{
			string folder = EngineLoop.PersistentDataPath;
			if( values == null || string.IsNullOrEmpty( folder ) ) { return; }
			var keys = new List<string>( values.Keys );
			keys.Sort( System.StringComparer.Ordinal );
			var sb = new StringBuilder();
			foreach( string key in keys )
			{
				object v = values[key];
				string type = v is int ? "i" : v is float ? "f" : "s";
				string text = v is float ? ( (float) v ).ToString( "R", CultureInfo.InvariantCulture ) : System.Convert.ToString( v, CultureInfo.InvariantCulture );
				sb.Append( type ).Append( '\t' ).Append( Escape( key ) ).Append( '\t' ).Append( Escape( text ) ).Append( '\n' );
			}
			Directory.CreateDirectory( folder );
			File.WriteAllText( Path.Combine( folder, FileName ), sb.ToString() );
		}

		// A new play session reads the file again when first needed.
		internal static void ResetSession()
		{
			values = null;
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if( values == null ) { values = Read(); }
				return values;
			}
		}

		static Dictionary<string, object> Read()
		{
			var read = new Dictionary<string, object>();
			string folder = EngineLoop.PersistentDataPath;
			if( string.IsNullOrEmpty( folder ) ) { return read; }
			string file = Path.Combine( folder, FileName );
			if( !File.Exists( file ) ) { return read; }
			foreach( string line in File.ReadAllLines( file ) )
			{
				string[] parts = line.Split( '\t' );
				if( parts.Length != 3 ) { continue; }
				string key = Unescape( parts[1] ), text = Unescape( parts[2] );
				int i;
				float f;
				if( parts[0] == "i" && int.TryParse( text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i ) ) { read[key] = i; }
				else if( parts[0] == "f" && float.TryParse( text, NumberStyles.Float, CultureInfo.InvariantCulture, out f ) ) { read[key] = f; }
				else if( parts[0] == "s" ) { read[key] = text; }
			}
			return read;
		}

		static string Escape( string s )
		{
			return s.Replace( "\\", "\\\\" ).Replace( "\t", "\\t" ).Replace( "\n", "\\n" ).Replace( "\r", "\\r" );
		}

		static string Unescape( string s )
		{
			var sb = new StringBuilder();
			for( int i = 0; i < s.Length; ++i )
			{
				char c = s[i];
				if( c == '\\' && i + 1 < s.Length )
				{
					char e = s[++i];
					sb.Append( e == 't' ? '\t' : e == 'n' ? '\n' : e == 'r' ? '\r' : e );
					continue;
				}
				sb.Append( c );
			}
			return sb.ToString();
		}
	}
}
