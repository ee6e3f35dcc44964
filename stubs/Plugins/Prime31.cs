// Stand-in for the Prime31 plug-in core (Prime31.P31Error, Prime31.Utils, namespace P31.Extensions).
// A stand-in: no native code; it only carries what the game calls.
using System.Collections;
using System.Collections.Generic;

namespace Prime31
{
	// An error a Prime31 plug-in passes to its failure events.
	public class P31Error
	{
		readonly string text;

		internal P31Error( string message )
		{
			text = message;
		}

		public override string ToString()
		{
			return text;
		}
	}

	public static class Utils
	{
		// Logs an object; lists are written element by element.
		public static void logObject( object obj )
		{
			UnityEngine.Debug.Log( Describe( obj ) );
		}

		static string Describe( object obj )
		{
			if( obj == null )
				return "null";
			if( obj is string )
				return (string)obj;
			if( obj is IEnumerable )
			{
				List<string> parts = new List<string>();
				foreach( object item in (IEnumerable)obj )
					parts.Add( Describe( item ) );
				return "[" + string.Join( ", ", parts ) + "]";
			}
			return obj.ToString();
		}
	}
}

namespace P31.Extensions
{
	// The game only imports this namespace (ClawMenuController.cs); nothing in it is called.
	internal static class NamespaceHolder
	{
	}
}
