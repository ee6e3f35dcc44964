// Stand-in for the Unity engine: MonoBehaviour (Invoke by method name on scaled time, coroutines
// started from an IEnumerator or by method name). Its messages are sent by EngineLoop.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		// Calls the parameterless method `methodName` (public or not) after `time` seconds of
		// scaled time, even if the object is inactive by then; not if it is destroyed.
		public void Invoke( string methodName, float time ) { EngineLoop.AddInvoke( this, methodName, time ); }

		public Coroutine StartCoroutine( IEnumerator routine ) { return EngineLoop.StartCoroutine( this, routine, null ); }

		public Coroutine StartCoroutine( string methodName ) { return StartCoroutine( methodName, null ); }

		// The method (public or not) returns an IEnumerator and takes no parameter or one (the value).
		public Coroutine StartCoroutine( string methodName, object value )
		{
			IEnumerator routine = EngineLoop.RoutineByName( this, methodName, value );
			return routine == null ? null : EngineLoop.StartCoroutine( this, routine, methodName );
		}

		// Stops the coroutines started by that method name.
		public void StopCoroutine( string methodName ) { EngineLoop.StopCoroutines( this, methodName, null ); }
		public void StopCoroutine( IEnumerator routine ) { EngineLoop.StopCoroutines( this, null, routine ); }
	}
}
