// Stand-in for the Unity engine: the frame loop and message dispatch (UnityEngine.EngineLoop is not
// a Unity API: it is the driver the host and the tests call).
//
// Frame order in Step(): Start for behaviours not yet started; FixedUpdate as often as
// fixedDeltaTime fits in the scaled time; Start again (for objects made in FixedUpdate); Update;
// coroutines (yield null, WaitForSeconds on scaled time, a nested IEnumerator or Coroutine when it
// ends, an AsyncOperation or other object with isDone when done; always a later frame than the
// yield); Invoke timers (scaled time); LateUpdate; OnGUI; WaitForEndOfFrame coroutines; pending
// Destroy; AtEndOfFrame actions (then their Destroys). Messages are found by reflection, public or
// not, on the class and its bases (cached per class); an exception in one is logged through Log
// and the frame goes on. Per-frame messages (Start, Update, FixedUpdate, LateUpdate, OnGUI) go to
// enabled MonoBehaviours on active objects; Awake/OnEnable/OnDisable/OnDestroy go to any component
// class declaring them (so stand-in components such as ParticleSystem can use OnEnable).
//
// Internal API for the other stand-ins:
//   ScenesFolder, PersistentDataPath   set by NewSession.
//   DestroyForLoad()                   Application.LoadLevel: destroys at once (OnDisable, OnDestroy)
//                                      every live root object not kept with DontDestroyOnLoad.
//   AtEndOfFrame( Action )             runs the action at the end of the current Step (after the
//                                      pending Destroys), or of the next Step when called outside one.
//   Write( string )                    one line to Log.
//   LiveObjects()                      the live GameObjects (not templates, not destroyed), in order made.
//   GameObject.CreateTemplate( name )  a template (prefab) object; AddComponent(Type) on it only
//                                      constructs; children: another template with transform.parent set.
//   Hooks: static partial void ResetAssets(), ResetNGUI(), ResetPlugins(), called by NewSession
//                                      (after Time, Input and Random.Reset( 0 )).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class EngineLoop
	{
		public const float FrameTime = 1f / 30f;	// one frame of game time

		public static Action<string> Log = text => Console.WriteLine( text );

		internal static string ScenesFolder, PersistentDataPath;
		internal static int Frame;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(), unstarted = new List<MonoBehaviour>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly List<Action> endOfFrame = new List<Action>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static bool anyDestroyed;

		static partial void ResetNGUI();
		static partial void ResetPlugins();
		static partial void ResetAssets();

		// Forgets every live object (DontDestroyOnLoad ones too; no messages), pending destroys,
		// invokes and coroutines; resets Time, Input and Random; then the other stand-ins' hooks.
		// Loaded prefab templates stay.
		public static void NewSession( string persistentDataPath, string scenesFolder )
		{
			foreach( GameObject go in objects )
			{
				go.destroyed = true;
				foreach( Component c in go.components ) c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			unstarted.Clear();
			doomed.Clear();
			endOfFrame.Clear();
			invokes.Clear();
			coroutines.Clear();
			Frame = 0;
			Time.Reset();
			Input.Reset();
			Random.Reset( 0 );
			GUILayout.Reset();
			PersistentDataPath = persistentDataPath;
			ScenesFolder = scenesFolder;
			ResetAssets();
			ResetNGUI();
			ResetPlugins();
		}

		public static void Step()
		{
			try
			{
				++Frame;
				Input.BeginFrame();
				Time.BeginFrame();
				RunStarts();
				Time.inFixedUpdate = true;
				while( Time.fixedDeltaTime > 0f && Time.fixedTimeNow + Time.fixedDeltaTime <= Time.timeNow + 1e-5 )
				{
					Time.fixedTimeNow += Time.fixedDeltaTime;
					Broadcast( Messages.FixedUpdate );
				}
				Time.inFixedUpdate = false;
				RunStarts();
				Broadcast( Messages.Update );
				ResumeCoroutines( false );
				RunInvokes();
				Broadcast( Messages.LateUpdate );
				Broadcast( Messages.OnGUI );
				ResumeCoroutines( true );
				EndFrame();
			}
			finally
			{
				Time.inFixedUpdate = false;
				Input.EndFrame();
			}
		}

		// Steps frames for that much game time (unscaled).
		public static void Run( float seconds )
		{
			int frames = (int)Math.Ceiling( seconds / FrameTime - 1e-3 );
			for( int i = 0; i < frames; ++i ) Step();
		}

		// Input.GetKeyDown(key) is true during the next Step only.
		public static void PressKey( KeyCode key ) { Input.Press( key ); }

		// The physics engine's OnTriggerEnter on target's behaviours, with other's first Collider.
		public static void Trigger( GameObject target, GameObject other )
		{
			Collider collider = FirstCollider( other );
			if( collider is not null ) DeliverPhysics( target, Messages.OnTriggerEnter, collider );
		}

		// The physics engine's OnCollisionEnter on target's behaviours, with a Collision of other's first Collider.
		public static void Collide( GameObject target, GameObject other )
		{
			Collider collider = FirstCollider( other );
			if( collider is not null ) DeliverPhysics( target, Messages.OnCollisionEnter, new Collision( collider ) );
		}

		static Collider FirstCollider( GameObject other )
		{
			Collider collider = other ? other.GetComponent<Collider>() ?? other.GetComponentInChildren<Collider>() : null;
			if( collider is null ) Write( "Error: no Collider on '" + ( other ? other.name : "null" ) + "' to touch with." );
			return collider;
		}

		// As in Unity, physics messages reach disabled behaviours too (not inactive objects).
		static void DeliverPhysics( GameObject target, int message, object arg )
		{
			if( !target || !target.registered || !target.activeInHierarchy ) return;
			foreach( Component c in target.components.ToArray() )
			{
				MethodInfo m = c.Messages.engine[message];
				if( m != null && c is MonoBehaviour && !c.destroyed ) Call( c, m, new[] { arg } );
			}
		}

		internal static void Write( string text ) { Log?.Invoke( text ); }

		internal static void AtEndOfFrame( Action action ) { endOfFrame.Add( action ); }

		internal static IEnumerable<GameObject> LiveObjects()
		{
			for( int i = 0; i < objects.Count; ++i )
				if( !objects[i].destroyed ) yield return objects[i];
		}

		internal static void DestroyForLoad()
		{
			foreach( GameObject go in LiveObjects().ToArray() )
				if( go.transformComponent.parentTransform is null && !go.persistent ) DestroyObject( go );
		}

		// ---- objects and activation ----

		internal static void Register( GameObject go )
		{
			go.registered = true;
			objects.Add( go );
			foreach( Component c in go.components ) RegisterComponent( c );
			foreach( Transform child in go.transformComponent.children ) Register( child.owner );
		}

		internal static void RegisterComponent( Component c )
		{
			if( c is MonoBehaviour mb )
			{
				behaviours.Add( mb );
				unstarted.Add( mb );
			}
		}

		// go has just become active in the hierarchy: Awake (first time) and OnEnable, parents first.
		internal static void Activate( GameObject go )
		{
			if( go.isTemplate || go.destroyed || !go.registered ) return;
			foreach( Component c in go.components.ToArray() )
			{
				if( !go.activeInHierarchy ) return;
				if( !c.destroyed ) Wake( c );
			}
			foreach( Transform child in go.transformComponent.children.ToArray() )
				if( child.owner.activeFlag && go.activeInHierarchy ) Activate( child.owner );
		}

		internal static void Wake( Component c )
		{
			if( !c.awakened )
			{
				c.awakened = true;
				CallEngine( c, Messages.Awake );
			}
			if( !c.onEnabled && !c.destroyed && c.owner.activeInHierarchy && ( !( c is Behaviour b ) || b.enabledFlag ) )
			{
				c.onEnabled = true;
				CallEngine( c, Messages.OnEnable );
			}
		}

		// go has just become inactive in the hierarchy: OnDisable; its coroutines stop.
		internal static void Deactivate( GameObject go )
		{
			foreach( Component c in go.components.ToArray() )
			{
				Disable( c );
				if( c is MonoBehaviour mb ) StopCoroutines( mb, null, null );
			}
			foreach( Transform child in go.transformComponent.children.ToArray() )
				if( child.owner.activeFlag ) Deactivate( child.owner );
		}

		static void Disable( Component c )
		{
			if( !c.onEnabled ) return;
			c.onEnabled = false;
			CallEngine( c, Messages.OnDisable );
		}

		internal static void EnabledChanged( MonoBehaviour mb )
		{
			if( mb.destroyed || mb.owner.isTemplate || !mb.owner.registered ) return;
			if( !mb.enabledFlag ) Disable( mb );
			else if( mb.owner.activeInHierarchy ) Wake( mb );
		}

		internal static void QueueDestroy( Object obj )
		{
			if( obj.destroyQueued ) return;
			obj.destroyQueued = true;
			doomed.Add( obj );
		}

		static void DestroyNow( Object obj )
		{
			if( obj.destroyed ) return;
			if( obj is GameObject go ) DestroyObject( go );
			else if( obj is Transform ) Write( "Error: Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead." );
			else if( obj is Component c )
			{
				Disable( c );
				if( c.awakened ) CallEngine( c, Messages.OnDestroy );
				c.destroyed = true;
				c.owner.components.Remove( c );
			}
			else obj.destroyed = true;
			anyDestroyed = true;
		}

		// OnDisable for the whole hierarchy, then OnDestroy where Awake ran, then gone.
		static void DestroyObject( GameObject go )
		{
			if( go.destroyed ) return;
			List<GameObject> tree = new List<GameObject>();
			Gather( go, tree );
			foreach( GameObject g in tree )
				foreach( Component c in g.components.ToArray() ) Disable( c );
			foreach( GameObject g in tree )
				foreach( Component c in g.components.ToArray() )
					if( c.awakened && !c.destroyed ) CallEngine( c, Messages.OnDestroy );
			foreach( GameObject g in tree )
			{
				g.destroyed = true;
				foreach( Component c in g.components ) c.destroyed = true;
			}
			go.transformComponent.AttachTo( null );
			anyDestroyed = true;
		}

		static void Gather( GameObject go, List<GameObject> tree )
		{
			tree.Add( go );
			foreach( Transform child in go.transformComponent.children ) Gather( child.owner, tree );
		}

		static void EndFrame()
		{
			ProcessDestroys();
			if( endOfFrame.Count > 0 )
			{
				Action[] actions = endOfFrame.ToArray();
				endOfFrame.Clear();
				foreach( Action action in actions )
				{
					try { action(); }
					catch( Exception e ) { Write( "Exception at the end of the frame: " + e ); }
				}
				ProcessDestroys();
			}
			if( anyDestroyed )
			{
				anyDestroyed = false;
				objects.RemoveAll( g => g.destroyed );
				behaviours.RemoveAll( b => b.destroyed );
				unstarted.RemoveAll( b => b.destroyed );
			}
			coroutines.RemoveAll( c => c.done || c.owner.destroyed );
		}

		static void ProcessDestroys()
		{
			while( doomed.Count > 0 )
			{
				Object[] list = doomed.ToArray();
				doomed.Clear();
				foreach( Object obj in list ) DestroyNow( obj );
			}
		}

		// ---- per-frame messages ----

		static void RunStarts()
		{
			int n = unstarted.Count;
			for( int i = 0; i < n && i < unstarted.Count; ++i )
			{
				MonoBehaviour b = unstarted[i];
				if( b.started || b.destroyed || !b.awakened || !b.enabledFlag || !b.owner.activeInHierarchy ) continue;
				b.started = true;
				CallEngine( b, Messages.Start );
			}
			unstarted.RemoveAll( b => b.started || b.destroyed );
		}

		static void Broadcast( int message )
		{
			int n = behaviours.Count;
			for( int i = 0; i < n && i < behaviours.Count; ++i )
			{
				MonoBehaviour b = behaviours[i];
				MethodInfo m = b.Messages.engine[message];
				if( m == null || !b.started || b.destroyed || !b.enabledFlag || !b.owner.activeInHierarchy ) continue;
				Call( b, m, null );
			}
		}

		static void CallEngine( Component c, int message )
		{
			MethodInfo m = c.Messages.engine[message];
			if( m != null ) Call( c, m, null );
		}

		static object Call( object target, MethodInfo m, object[] args )
		{
			try { return m.Invoke( target, args ); }
			catch( TargetInvocationException e ) { LogException( target, m.Name, e.InnerException ?? e ); }
			catch( Exception e ) { LogException( target, m.Name, e ); }
			return null;
		}

		// The exception's text without the reflection frames of the call.
		static void LogException( object target, string where, Exception e )
		{
			IEnumerable<string> lines = e.ToString().Split( '\n' ).Where( l => !l.Contains( "InvokeStub_" ) && !l.Contains( " System.Reflection." ) );
			Write( "Exception in " + target.GetType().Name + "." + where + ": " + string.Join( "\n", lines ) );
		}

		// SendMessage: every MonoBehaviour on go with a method of that name (no parameter or one).
		internal static void Send( GameObject go, string methodName, object value )
		{
			foreach( Component c in go.components.ToArray() )
			{
				if( !( c is MonoBehaviour ) || c.destroyed ) continue;
				MethodInfo m = c.Messages.Method( methodName, -1 );
				if( m != null ) Call( c, m, m.GetParameters().Length == 1 ? new[] { value } : null );
			}
		}

		// ---- Invoke ----

		sealed class Invocation
		{
			internal MonoBehaviour owner;
			internal string method;
			internal double time;
		}

		internal static void AddInvoke( MonoBehaviour owner, string method, float delay )
		{
			invokes.Add( new Invocation { owner = owner, method = method, time = Time.timeNow + delay } );
		}

		// Due calls in time order (then the order asked); ones asked for meanwhile wait a frame.
		static void RunInvokes()
		{
			if( invokes.Count == 0 ) return;
			double now = Time.timeNow + 1e-6;
			Invocation[] due = invokes.Where( i => i.time <= now ).OrderBy( i => i.time ).ToArray();
			if( due.Length == 0 ) return;
			invokes.RemoveAll( i => i.time <= now );
			foreach( Invocation inv in due )
			{
				if( inv.owner.destroyed ) continue;
				MethodInfo m = inv.owner.Messages.Method( inv.method, 0 );
				if( m == null ) Write( "Error: Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called." );
				else Call( inv.owner, m, null );
			}
		}

		// ---- coroutines ----

		internal static IEnumerator RoutineByName( MonoBehaviour owner, string methodName, object value )
		{
			MethodInfo m = owner.Messages.Method( methodName, -1 );
			if( m == null || !typeof( IEnumerator ).IsAssignableFrom( m.ReturnType ) )
			{
				Write( "Error: Coroutine '" + methodName + "' couldn't be started!" );
				return null;
			}
			return Call( owner, m, m.GetParameters().Length == 1 ? new[] { value } : null ) as IEnumerator;
		}

		// Runs the routine at once up to its first yield.
		internal static Coroutine StartCoroutine( MonoBehaviour owner, IEnumerator routine, string methodName )
		{
			if( routine == null ) return null;
			if( owner.destroyed || owner.owner.isTemplate || !owner.owner.activeInHierarchy )
			{
				Write( "Error: Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!" );
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add( co );
			Advance( co );
			return co;
		}

		internal static void StopCoroutines( MonoBehaviour owner, string methodName, IEnumerator routine )
		{
			foreach( Coroutine co in coroutines )
			{
				if( !ReferenceEquals( co.owner, owner ) ) continue;
				if( methodName == null && routine == null || methodName != null && co.methodName == methodName || routine != null && co.routine == routine )
					co.done = true;
			}
		}

		static void Advance( Coroutine co )
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch( Exception e )
			{
				LogException( co.owner, co.methodName ?? "coroutine", e );
				more = false;
			}
			if( !more || co.done )
			{
				co.done = true;
				// One waiting on this coroutine goes on at once, as in Unity.
				Coroutine waiter = co.waiter;
				if( waiter != null && !waiter.done && waiter.waitFor == co && waiter.yieldFrame < Frame && !waiter.owner.destroyed ) Advance( waiter );
				return;
			}
			object y = co.routine.Current;
			co.yieldFrame = Frame;
			co.waitFor = null;
			co.resumeAt = 0;
			co.endOfFrame = false;
			if( y is WaitForSeconds wait ) co.resumeAt = Time.timeNow + wait.seconds;
			else if( y is WaitForEndOfFrame ) co.endOfFrame = true;
			else if( y is IEnumerator nested )
			{
				Coroutine child = new Coroutine { owner = co.owner, routine = nested };
				coroutines.Add( child );
				Advance( child );
				co.waitFor = child;
				child.waiter = co;
			}
			else if( y is Coroutine started )
			{
				co.waitFor = started;
				started.waiter = co;
			}
			else if( y != null && !( y is YieldInstruction ) ) co.waitFor = y;
		}

		static void ResumeCoroutines( bool atEndOfFrame )
		{
			int n = coroutines.Count;
			for( int i = 0; i < n && i < coroutines.Count; ++i )
			{
				Coroutine co = coroutines[i];
				if( co.done || co.endOfFrame != atEndOfFrame ) continue;
				if( co.owner.destroyed ) co.done = true;
				else if( atEndOfFrame || Ready( co ) ) Advance( co );
			}
		}

		static bool Ready( Coroutine co )
		{
			if( co.yieldFrame >= Frame ) return false;
			object w = co.waitFor;
			if( w == null ) return Time.timeNow + 1e-6 >= co.resumeAt;
			if( w is Coroutine c ) return c.done;
			if( w is AsyncOperation op ) return op.isDone;
			PropertyInfo isDone = w.GetType().GetProperty( "isDone", BindingFlags.Instance | BindingFlags.Public );
			return isDone == null || isDone.PropertyType != typeof( bool ) || (bool)isDone.GetValue( w );
		}

		// ---- reflection cache ----

		internal sealed class Messages
		{
			internal const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, FixedUpdate = 4, LateUpdate = 5, OnGUI = 6,
				OnDisable = 7, OnDestroy = 8, OnTriggerEnter = 9, OnTriggerStay = 10, OnCollisionEnter = 11, OnCollisionStay = 12;
			static readonly string[] names = { "Awake", "OnEnable", "Start", "Update", "FixedUpdate", "LateUpdate", "OnGUI",
				"OnDisable", "OnDestroy", "OnTriggerEnter", "OnTriggerStay", "OnCollisionEnter", "OnCollisionStay" };
			static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();

			readonly Type type;
			readonly Dictionary<(string, int), MethodInfo> byName = new Dictionary<(string, int), MethodInfo>();
			internal readonly MethodInfo[] engine = new MethodInfo[names.Length];

			Messages( Type type )
			{
				this.type = type;
				for( int i = 0; i < names.Length; ++i ) engine[i] = Find( names[i], i >= OnTriggerEnter ? 1 : 0 );
			}

			internal static Messages Of( Type type )
			{
				if( !cache.TryGetValue( type, out Messages m ) ) cache[type] = m = new Messages( type );
				return m;
			}

			// parameters: the exact count, or -1 for none or one.
			internal MethodInfo Method( string name, int parameters )
			{
				if( !byName.TryGetValue( ( name, parameters ), out MethodInfo m ) ) byName[( name, parameters )] = m = Find( name, parameters );
				return m;
			}

			// The most derived declaration (public or not) below the engine's own classes.
			MethodInfo Find( string name, int parameters )
			{
				for( Type t = type; t != null && t != typeof( MonoBehaviour ) && t != typeof( Behaviour ) && t != typeof( Component ) && t != typeof( Object ); t = t.BaseType )
				{
					MethodInfo found = null;
					foreach( MethodInfo m in t.GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
					{
						if( m.Name != name || m.IsGenericMethodDefinition ) continue;
						int n = m.GetParameters().Length;
						if( n == parameters || parameters < 0 && n <= 1 && ( found == null || n == 1 ) ) found = m;
					}
					if( found != null ) return found;
				}
				return null;
			}
		}
	}
}
