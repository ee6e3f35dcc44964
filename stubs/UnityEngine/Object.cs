// Stand-in for the Unity engine: UnityEngine.Object (names, destroyed objects equal to null,
// Destroy at the end of the frame, DontDestroyOnLoad, Instantiate as a deep copy, FindObject(s)OfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable CS0660, CS0661 // == compares liveness; Equals/GetHashCode stay by reference

namespace UnityEngine
{
	public class Object
	{
		internal string objectName;
		internal bool destroyed, destroyQueued;

		public string name
		{
			get { return GetName(); }
			set { SetName( value ); }
		}

		internal virtual string GetName() { return objectName; }
		internal virtual void SetName( string value ) { objectName = value; }

		public override string ToString() { return ( objectName ?? GetName() ) + " (" + GetType().Name + ")"; }

		static bool IsNull( Object o ) { return ReferenceEquals( o, null ) || o.destroyed; }

		public static bool operator ==( Object a, Object b )
		{
			bool an = IsNull( a ), bn = IsNull( b );
			if( an || bn ) return an && bn;
			return ReferenceEquals( a, b );
		}

		public static bool operator !=( Object a, Object b ) { return !( a == b ); }

		public static implicit operator bool( Object o ) { return !IsNull( o ); }

		// Deferred to the end of the frame: a GameObject with its whole hierarchy, a Component alone.
		public static void Destroy( Object obj )
		{
			if( IsNull( obj ) ) return;
			EngineLoop.QueueDestroy( obj );
		}

		public static void DontDestroyOnLoad( Object target )
		{
			if( IsNull( target ) ) return;
			GameObject go = target as GameObject ?? ( target as Component )?.gameObject;
			if( go != null ) go.transform.root.gameObject.persistent = true;
		}

		public static Object FindObjectOfType( Type type )
		{
			Object[] found = FindObjectsOfType( type );
			return found.Length > 0 ? found[0] : null;
		}

		// Active objects only; the array's element type is `type`, so `as FieldEnemyBase[]` works.
		public static Object[] FindObjectsOfType( Type type )
		{
			List<Object> list = new List<Object>();
			foreach( GameObject go in EngineLoop.LiveObjects() )
			{
				if( !go.activeInHierarchy ) continue;
				if( type.IsInstanceOfType( go ) ) list.Add( go );
				foreach( Component c in go.components )
					if( type.IsInstanceOfType( c ) ) list.Add( c );
			}
			Object[] result = (Object[])Array.CreateInstance( type, list.Count );
			for( int i = 0; i < list.Count; ++i ) result[i] = list[i];
			return result;
		}

		// Deep copy of a GameObject's hierarchy (a template or a live object) into a new live root;
		// a Component gives the copy of its object's hierarchy and returns the matching component.
		public static Object Instantiate( Object original )
		{
			if( IsNull( original ) ) throw new ArgumentException( "The thing you want to instantiate is null." );
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if( go == null && comp == null )
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.objectName = original.name + "(Clone)";
				return copy;
			}
			Cloner cloner = new Cloner();
			GameObject clone = cloner.Clone( go ?? comp.gameObject );
			return comp == null ? clone : (Object)cloner.map[comp];
		}

		sealed class Cloner
		{
			internal readonly Dictionary<object, object> map = new Dictionary<object, object>( ReferenceEqualityComparer.Instance );
			readonly List<(Component from, Component to)> pairs = new List<(Component, Component)>();

			internal GameObject Clone( GameObject original )
			{
				GameObject root = Build( original, null );
				Transform from = original.transform, to = root.transform;
				to.localPosition = from.position;
				to.localRotation = from.rotation;
				to.localScale = from.localScale;
				root.objectName = original.name + "(Clone)";
				foreach( (Component a, Component b) in pairs ) CopyFields( a, b );
				EngineLoop.Register( root );
				if( root.activeSelf ) EngineLoop.Activate( root );
				return root;
			}

			GameObject Build( GameObject original, Transform parent )
			{
				GameObject go = new GameObject( original.name, false );
				go.tag = original.tag;
				go.layer = original.layer;
				go.activeFlag = original.activeFlag;
				map[original] = go;
				map[original.transform] = go.transform;
				Transform t = go.transform, o = original.transform;
				t.localPosition = o.localPosition;
				t.localRotation = o.localRotation;
				t.localScale = o.localScale;
				if( parent != null ) t.AttachTo( parent );
				foreach( Component c in original.components )
				{
					if( c is Transform || c.destroyed ) continue;
					Component copy = go.CreateComponent( c.GetType() );
					if( c is Behaviour b ) ( (Behaviour)copy ).enabledFlag = b.enabledFlag;
					map[c] = copy;
					pairs.Add( ( c, copy ) );
				}
				foreach( Transform child in o.children.ToArray() )
					if( !child.gameObject.destroyed ) Build( child.gameObject, t );
				return go;
			}

			// A field holding a delegate or a system object other than an array or List<T> (e.g. a
			// Dictionary) is not copied: as in Unity, which does not serialize those, the copy keeps
			// what its own constructor made, so it shares no such state with the original.
			void CopyFields( Component from, Component to )
			{
				foreach( FieldInfo f in FieldsOf( from.GetType() ) )
				{
					object value = f.GetValue( from );
					if( value is Delegate || value != null && !( value is string ) && !( value is Array ) && !IsList( value.GetType() )
						&& !value.GetType().IsValueType && IsSystem( value.GetType() ) ) continue;
					f.SetValue( to, Copy( value ) );
				}
			}

			static bool IsList( Type type ) { return type.IsGenericType && type.GetGenericTypeDefinition() == typeof( List<> ); }

			static bool IsSystem( Type type )
			{
				return type.Assembly == typeof( object ).Assembly || type.Namespace != null && type.Namespace.StartsWith( "System" );
			}

			// Values as is; arrays and List<T> element-wise; objects of the copied hierarchy remapped;
			// other engine objects kept; plain class instances of the game or the stand-ins copied
			// field by field (so e.g. an NGUI EventDelegate targets the copy); inside those, system
			// objects and delegates are kept as they are.
			object Copy( object value )
			{
				if( value == null || value is string || value is Delegate ) return value;
				Type type = value.GetType();
				if( type.IsValueType ) return value;
				if( value is Object uo ) return map.TryGetValue( uo, out object m ) ? m : uo;
				if( map.TryGetValue( value, out object done ) ) return done;
				if( value is Array array )
				{
					Array copy = (Array)array.Clone();
					map[value] = copy;
					Type et = type.GetElementType();
					if( !et.IsValueType )
					{
						if( array.Rank == 1 )
							for( int i = 0; i < array.Length; ++i ) copy.SetValue( Copy( array.GetValue( i ) ), i );
						else
						{
							int[] index = new int[array.Rank];
							for( int n = 0; n < array.Length; ++n )
							{
								int rest = n;
								for( int d = array.Rank - 1; d >= 0; --d ) { int len = array.GetLength( d ); index[d] = rest % len; rest /= len; }
								copy.SetValue( Copy( array.GetValue( index ) ), index );
							}
						}
					}
					return copy;
				}
				if( IsList( type ) )
				{
					IList list = (IList)Activator.CreateInstance( type );
					map[value] = list;
					foreach( object e in (IList)value ) list.Add( Copy( e ) );
					return list;
				}
				if( IsSystem( type ) ) return value;
				object plain = RuntimeHelpers.GetUninitializedObject( type );
				map[value] = plain;
				for( Type t = type; t != null && t != typeof( object ); t = t.BaseType )
					foreach( FieldInfo f in t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
						f.SetValue( plain, Copy( f.GetValue( value ) ) );
				return plain;
			}
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// Instance fields declared on the classes below Component / Behaviour / MonoBehaviour.
		static FieldInfo[] FieldsOf( Type type )
		{
			if( fieldCache.TryGetValue( type, out FieldInfo[] fields ) ) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for( Type t = type; t != typeof( MonoBehaviour ) && t != typeof( Behaviour ) && t != typeof( Component ) && t != null; t = t.BaseType )
				list.AddRange( t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) );
			return fieldCache[type] = list.ToArray();
		}
	}
}
