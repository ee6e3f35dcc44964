// Stand-in for the Unity engine: coroutine yield instructions (Coroutine, WaitForSeconds on scaled
// time, WaitForEndOfFrame). EngineLoop resumes coroutines; an AsyncOperation resumes its waiter when done.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object waitFor;		// Coroutine, AsyncOperation or another object with isDone
		internal int yieldFrame;		// resumes in a later frame than the one it yielded in
		internal double resumeAt;		// WaitForSeconds: game time
		internal bool endOfFrame;		// WaitForEndOfFrame
		internal bool done;
		internal Coroutine waiter;		// the coroutine yielding this one
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds( float seconds ) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
