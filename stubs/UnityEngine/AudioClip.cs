// Stand-in for the Unity engine: AudioClip (a blank clip: a name and a length in seconds, 1 unless
// a layout sets length).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; } = 1f;
	}
}
