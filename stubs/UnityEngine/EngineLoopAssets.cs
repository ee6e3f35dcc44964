// Stand-in part of the engine driver (UnityEngine.EngineLoop, not a Unity API): at each new play
// session, forgets the PlayerPrefs values read (the next session reads the file again), the
// loaded level's name and the scene loads still pending. Loaded prefab templates stay.
namespace UnityEngine
{
	public static partial class EngineLoop
	{
		static partial void ResetAssets()
		{
			PlayerPrefs.ResetSession();
			Application.ResetSession();
		}
	}
}
