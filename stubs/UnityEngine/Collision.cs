// Stand-in for the Unity engine: Collision (what OnCollisionEnter/Stay receive).
namespace UnityEngine
{
	public class Collision
	{
		// The collider hit; gameObject is the object of the Rigidbody it belongs to (the collider's
		// own object, or the nearest parent with a Rigidbody), else the collider's object.
		internal Collision( Collider collider )
		{
			this.collider = collider;
			gameObject = collider.gameObject;
			for( Transform t = collider.transform; t != null; t = t.parent )
			{
				if( t.GetComponent<Rigidbody>() != null )
				{
					gameObject = t.gameObject;
					break;
				}
			}
		}

		public Collider collider { get; private set; }
		public GameObject gameObject { get; private set; }
	}
}
