// Stand-in for the Unity engine: the immediate-mode GUI (GUI, GUISkin, GUIStyle, GUILayout,
// GUILayoutOption) as the debug menus use it. Nothing is drawn; GUILayout.Click lets a test or the
// host press a button by its text.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		static readonly GUISkin defaultSkin = new GUISkin();

		public static GUISkin skin { get { return defaultSkin; } }
	}

	public class GUISkin
	{
		readonly GUIStyle labelStyle = new GUIStyle();

		public GUIStyle label { get { return labelStyle; } }
	}

	public class GUIStyle
	{
		public TextAnchor alignment { get; set; }
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}

	public static class GUILayout
	{
		static readonly List<string> clicks = new List<string>();

		// Not Unity: the next Button call with this text returns true, once.
		public static void Click( string text )
		{
			clicks.Add( text );
		}

		internal static void Reset()
		{
			clicks.Clear();
		}

		public static bool Button( string text, params GUILayoutOption[] options )
		{
			return clicks.Remove( text );
		}

		public static void BeginArea( Rect screenRect )
		{
		}

		public static void EndArea()
		{
		}

		public static void BeginVertical( params GUILayoutOption[] options )
		{
		}

		public static void EndVertical()
		{
		}

		public static GUILayoutOption Width( float width )
		{
			return new GUILayoutOption();
		}

		public static GUILayoutOption Height( float height )
		{
			return new GUILayoutOption();
		}
	}
}
