// Stand-in for the Unity engine: Rigidbody (holds the values the game sets and reads; there is no
// physics simulation, so forces move nothing and a body at rest is asleep).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public float angularDrag { get; set; } = 0.05f;
		public Vector3 centerOfMass { get; set; }
		public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;
		public RigidbodyConstraints constraints { get; set; }

		// No simulation: the force is not applied.
		public void AddForce( Vector3 force )
		{
		}

		public void AddForce( Vector3 force, ForceMode mode )
		{
		}

		public void MoveRotation( Quaternion rot )
		{
			transform.rotation = rot;
		}

		public bool IsSleeping()
		{
			return velocity.magnitude < 0.005f && angularVelocity.magnitude < 0.005f;
		}
	}
}
