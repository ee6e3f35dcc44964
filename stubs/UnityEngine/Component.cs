// Stand-in for the Unity engine: Component (its object, transform, name, component lookups, messages,
// the Unity 4 shortcuts) and Behaviour (enabled).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;
		internal bool awakened, onEnabled;	// Awake done; OnEnable done and no OnDisable since
		EngineLoop.Messages messages;

		// The message methods of this class (reflection, cached per class).
		internal EngineLoop.Messages Messages { get { return messages ??= EngineLoop.Messages.Of( GetType() ); } }

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transformComponent; } }

		internal override string GetName() { return owner?.objectName; }
		internal override void SetName( string value ) { owner.objectName = value; }

		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public Component GetComponent( Type type ) { return owner.GetComponent( type ); }
		public T[] GetComponentsInChildren<T>() where T : Component { return owner.GetComponentsInChildren<T>( false ); }
		public T[] GetComponentsInChildren<T>( bool includeInactive ) where T : Component { return owner.GetComponentsInChildren<T>( includeInactive ); }

		public void SendMessage( string methodName ) { owner.SendMessage( methodName ); }
		public void SendMessage( string methodName, object value ) { owner.SendMessage( methodName, value ); }

		public Camera camera { get { return owner.GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return owner.GetComponent<ParticleSystem>(); } }
		public Renderer renderer { get { return owner.GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return owner.GetComponent<Rigidbody>(); } }
	}

	// A disabled behaviour gets no Start/Update/FixedUpdate/LateUpdate/OnGUI; enabling calls OnEnable.
	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if( enabledFlag == value ) return;
				enabledFlag = value;
				if( this is MonoBehaviour mb ) EngineLoop.EnabledChanged( mb );
			}
		}
	}
}
