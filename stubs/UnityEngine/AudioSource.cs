// Stand-in for the Unity engine: AudioSource (knows its clip and whether it is playing; no sound
// is made). A source that does not loop stops when its clip's length has passed in real time.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool playing;
		float startTime;
		float level = 1f;

		public AudioClip clip { get; set; }

		// Kept within 0..1, as in Unity.
		public float volume
		{
			get { return level; }
			set { level = Mathf.Clamp01( value ); }
		}

		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }

		public bool isPlaying
		{
			get
			{
				if( playing && ( clip == null || ( !loop && Time.realtimeSinceStartup - startTime >= clip.length ) ) )
				{
					playing = false;
				}
				return playing;
			}
		}

		public void Play()
		{
			playing = clip != null;
			startTime = Time.realtimeSinceStartup;
		}

		public void Stop()
		{
			playing = false;
		}
	}
}
