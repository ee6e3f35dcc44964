// Stand-in for the Unity engine: ParticleSystem (no particles; a playback clock on scaled game
// time: it plays when its object becomes active (playOnAwake) or on Play, and one that does not
// loop stops, with time held at duration, once duration has passed).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool playing;
		float startTime;   // Time.time at playback time 0, while playing
		float stoppedTime; // the clock while not playing

		public float duration { get; private set; } = 1f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;

		public float time
		{
			get
			{
				Advance();
				return playing ? Clock() : stoppedTime;
			}
			set
			{
				startTime = Time.time - value;
				stoppedTime = value;
			}
		}

		public bool isPlaying
		{
			get
			{
				Advance();
				return playing;
			}
		}

		float Clock()
		{
			float t = Time.time - startTime;
			return loop ? t % duration : t;
		}

		// Ends a finished system that does not loop.
		void Advance()
		{
			if( playing && !loop && Time.time - startTime >= duration )
			{
				playing = false;
				stoppedTime = duration;
			}
		}

		public void Play()
		{
			Advance();
			if( !playing )
			{
				playing = true;
				// A stopped or finished system starts again from the beginning.
				startTime = Time.time;
			}
		}

		public void Stop()
		{
			Advance();
			if( playing )
			{
				stoppedTime = Clock();
				playing = false;
			}
		}

		public void Clear()
		{
		}

		public void Clear( bool withChildren )
		{
		}

		// Playing, this system or (active) ones below it.
		public bool IsAlive()
		{
			foreach( ParticleSystem ps in GetComponentsInChildren<ParticleSystem>() )
			{
				if( ps.isPlaying )
				{
					return true;
				}
			}
			return false;
		}

		void OnEnable()
		{
			if( playOnAwake )
			{
				Play();
			}
		}

		void OnDisable()
		{
			Stop();
		}
	}
}
