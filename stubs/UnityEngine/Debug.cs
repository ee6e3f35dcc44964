// Stand-in for the Unity engine: Debug logging, written through EngineLoop.Log.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Each call writes one line through EngineLoop.Write, with a text prefix marking warnings and
	/// errors, unlike Unity, which tags them with a log type.
	/// </summary>
	public static class Debug
	{
		public static void Log( object message ) { EngineLoop.Write( Text( message ) ); }
		public static void LogWarning( object message ) { EngineLoop.Write( "Warning: " + Text( message ) ); }
		public static void LogError( object message ) { EngineLoop.Write( "Error: " + Text( message ) ); }
		public static void LogException( Exception exception ) { EngineLoop.Write( exception.ToString() ); }

		static string Text( object message ) { return message == null ? "Null" : message.ToString(); }
	}
}
