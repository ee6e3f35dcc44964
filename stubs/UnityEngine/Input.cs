// Stand-in for the Unity engine: Input.GetKeyDown and the KeyCode values the game's debug keys use.
// A key is down for the one Step after EngineLoop.PressKey.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Q = 113,
		W = 119,
		F1 = 282,
		F2 = 283,
		F5 = 286,
		F6 = 287,
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

		public static bool GetKeyDown( KeyCode key ) { return down.Contains( key ); }

		internal static void Press( KeyCode key ) { pressed.Add( key ); }

		internal static void BeginFrame()
		{
			down.Clear();
			down.UnionWith( pressed );
			pressed.Clear();
		}

		internal static void EndFrame() { down.Clear(); }

		internal static void Reset()
		{
			pressed.Clear();
			down.Clear();
		}
	}
}
