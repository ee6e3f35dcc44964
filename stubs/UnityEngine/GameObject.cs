// Stand-in for the Unity engine: GameObject (name, tag, layer, activation, components, messages,
// scene search by name and tag) and SendMessageOptions. Templates (prefabs) are GameObjects
// that never get messages and are never found.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly Transform transformComponent;
		internal bool activeFlag = true;
		internal bool isTemplate;	// a prefab: no messages, never found
		internal bool registered;	// in the live scene (EngineLoop's list)
		internal bool persistent;	// DontDestroyOnLoad
		string tagName = "Untagged";
		int layerIndex;

		public GameObject( string name ) : this( name, false ) { EngineLoop.Register( this ); }

		// Not yet in the scene: a template, or a copy that Instantiate is building.
		internal GameObject( string name, bool template )
		{
			objectName = name;
			isTemplate = template;
			transformComponent = new Transform();
			transformComponent.owner = this;
			components.Add( transformComponent );
		}

		// A template (prefab) object: for children, create another and set its transform.parent.
		internal static GameObject CreateTemplate( string name ) { return new GameObject( name, true ); }

		internal bool IsTemplate { get { return isTemplate; } }

		public Transform transform { get { return transformComponent; } }
		public GameObject gameObject { get { return this; } }

		public string tag
		{
			get { return tagName; }
			set { tagName = value; }
		}

		public int layer
		{
			get { return layerIndex; }
			set { layerIndex = value; }
		}

		public bool activeSelf { get { return activeFlag; } }

		public bool activeInHierarchy
		{
			get
			{
				for( Transform t = transformComponent; t is not null; t = t.parentTransform )
					if( !t.owner.activeFlag ) return false;
				return !destroyed;
			}
		}

		// OnEnable (with Awake the first time) or OnDisable for the hierarchy whose state changes.
		public void SetActive( bool value )
		{
			if( activeFlag == value ) return;
			if( isTemplate || destroyed || !registered ) { activeFlag = value; return; }
			bool was = activeInHierarchy;
			activeFlag = value;
			bool now = activeInHierarchy;
			if( was == now ) return;
			if( now ) EngineLoop.Activate( this );
			else EngineLoop.Deactivate( this );
		}

		public T GetComponent<T>() where T : Component
		{
			foreach( Component c in components )
				if( c is T t ) return t;
			return null;
		}

		public Component GetComponent( Type type )
		{
			foreach( Component c in components )
				if( type.IsInstanceOfType( c ) ) return c;
			return null;
		}

		// This object first, then its children depth first; active objects only.
		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>( false ); }

		public T[] GetComponentsInChildren<T>( bool includeInactive ) where T : Component
		{
			List<T> list = new List<T>();
			if( includeInactive || activeInHierarchy ) Collect( this, includeInactive, list );
			return list.ToArray();
		}

		static void Collect<T>( GameObject go, bool all, List<T> list ) where T : Component
		{
			foreach( Component c in go.components )
				if( c is T t ) list.Add( t );
			foreach( Transform child in go.transformComponent.children )
				if( all || child.owner.activeFlag ) Collect( child.owner, all, list );
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent( typeof( T ) ); }

		// Live and active: Awake and OnEnable at once. On a template: only constructed.
		public Component AddComponent( Type componentType )
		{
			Component c = CreateComponent( componentType );
			if( registered && !isTemplate && !destroyed )
			{
				EngineLoop.RegisterComponent( c );
				if( activeInHierarchy ) EngineLoop.Wake( c );
			}
			return c;
		}

		internal Component CreateComponent( Type componentType )
		{
			Component c = (Component)Activator.CreateInstance( componentType, true );
			c.owner = this;
			components.Add( c );
			return c;
		}

		// To every MonoBehaviour here with that method (public or not); none is fine.
		// A method with one parameter gets the value. Inactive objects get nothing.
		public void SendMessage( string methodName ) { SendMessage( methodName, null, SendMessageOptions.RequireReceiver ); }
		public void SendMessage( string methodName, object value ) { SendMessage( methodName, value, SendMessageOptions.RequireReceiver ); }
		public void SendMessage( string methodName, object value, SendMessageOptions options )
		{
			if( isTemplate || !activeInHierarchy ) return;
			EngineLoop.Send( this, methodName, value );
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		// Active objects only; a name with '/' is a path ("/Root/Child" from a root object).
		public static GameObject Find( string name )
		{
			bool rooted = name.StartsWith( "/" );
			string path = rooted ? name.Substring( 1 ) : name;
			int slash = path.IndexOf( '/' );
			string first = slash < 0 ? path : path.Substring( 0, slash );
			foreach( GameObject go in EngineLoop.LiveObjects() )
			{
				if( go.objectName != first || !go.activeInHierarchy ) continue;
				if( rooted && go.transformComponent.parentTransform is not null ) continue;
				if( slash < 0 ) return go;
				Transform t = go.transformComponent.Find( path.Substring( slash + 1 ) );
				if( t is not null && t.owner.activeInHierarchy ) return t.owner;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag( string tag )
		{
			foreach( GameObject go in EngineLoop.LiveObjects() )
				if( go.tagName == tag && go.activeInHierarchy ) return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag( string tag )
		{
			List<GameObject> list = new List<GameObject>();
			foreach( GameObject go in EngineLoop.LiveObjects() )
				if( go.tagName == tag && go.activeInHierarchy ) list.Add( go );
			return list.ToArray();
		}
	}
}
