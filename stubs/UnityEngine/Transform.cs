// Stand-in for the Unity engine: Transform (the hierarchy, Find by path, local values and world
// values computed from the parents' translation, rotation and scale). Every GameObject has one.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal Transform() { }

		// Setting it keeps the world position, rotation and scale, as in Unity; moving the object
		// under an inactive parent (or out of one) disables (or enables) it.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Transform p = value ? value : null;
				if( ReferenceEquals( p, parentTransform ) ) return;
				for( Transform t = p; t is not null; t = t.parentTransform )
					if( ReferenceEquals( t, this ) ) return;
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				GameObject go = owner;
				bool was = go.activeInHierarchy;
				AttachTo( p );
				position = pos;
				rotation = rot;
				Vector3 ps = p is null ? Vector3.one : p.lossyScale;
				localScl = new Vector3( Divide( scale.x, ps.x, localScl.x ), Divide( scale.y, ps.y, localScl.y ), Divide( scale.z, ps.z, localScl.z ) );
				if( go.isTemplate || !go.registered || go.destroyed ) return;
				bool now = go.activeInHierarchy;
				if( was && !now ) EngineLoop.Deactivate( go );
				else if( !was && now ) EngineLoop.Activate( go );
			}
		}

		static float Divide( float a, float b, float fallback ) { return b == 0f ? fallback : a / b; }

		// Parenting without any adjustment or message.
		internal void AttachTo( Transform p )
		{
			parentTransform?.children.Remove( this );
			parentTransform = p;
			p?.children.Add( this );
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while( t.parentTransform is not null ) t = t.parentTransform;
				return t;
			}
		}

		// A child by name, or a descendant by path "a/b/c"; inactive ones included.
		public Transform Find( string name )
		{
			Transform t = this;
			foreach( string part in name.Split( '/' ) )
			{
				Transform found = null;
				foreach( Transform child in t.children )
				{
					if( child.owner.objectName == part ) { found = child; break; }
				}
				if( found is null ) return null;
				t = found;
			}
			return t;
		}

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRot.eulerAngles; }
			set { localRot = Quaternion.Euler( value ); }
		}

		public Vector3 position
		{
			get
			{
				Vector3 p = localPos;
				for( Transform t = parentTransform; t is not null; t = t.parentTransform ) p = t.ToParent( p );
				return p;
			}
			set { localPos = parentTransform is null ? value : parentTransform.FromWorld( value ); }
		}

		public Quaternion rotation
		{
			get
			{
				Quaternion q = localRot;
				for( Transform t = parentTransform; t is not null; t = t.parentTransform ) q = t.localRot * q;
				return q;
			}
			set { localRot = parentTransform is null ? value : Quaternion.Inverse( parentTransform.rotation ) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler( value ); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		internal Vector3 lossyScale
		{
			get
			{
				Vector3 s = localScl;
				for( Transform t = parentTransform; t is not null; t = t.parentTransform )
					s = new Vector3( s.x * t.localScl.x, s.y * t.localScl.y, s.z * t.localScl.z );
				return s;
			}
		}

		// A point in this transform's space to its parent's space.
		Vector3 ToParent( Vector3 p )
		{
			return localRot * new Vector3( p.x * localScl.x, p.y * localScl.y, p.z * localScl.z ) + localPos;
		}

		// A world point to this transform's space.
		Vector3 FromWorld( Vector3 w )
		{
			if( parentTransform is not null ) w = parentTransform.FromWorld( w );
			Vector3 p = Quaternion.Inverse( localRot ) * ( w - localPos );
			return new Vector3( Divide( p.x, localScl.x, 0f ), Divide( p.y, localScl.y, 0f ), Divide( p.z, localScl.z, 0f ) );
		}
	}
}
