// Stand-in for the Unity engine: the enums the game uses for physics, IMGUI text, device
// language and network state (Unity's member values).
namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
	}

	public enum RigidbodyConstraints
	{
		None = 0,
		FreezeRotationX = 16,
		FreezeRotationZ = 64,
		FreezeRotation = 112,
	}

	public enum TextAnchor
	{
		MiddleCenter = 4,
	}

	// English is what Application.systemLanguage reports on this stand-in's "device".
	public enum SystemLanguage
	{
		English = 10,
		Japanese = 22,
	}

	// ReachableViaLocalAreaNetwork is what Application.internetReachability reports here.
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaLocalAreaNetwork = 2,
	}
}
