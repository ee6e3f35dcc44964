// Stand-in for the Unity engine: Rigidbody (holds the values the game sets and reads; there is no
// physics simulation, so forces move nothing and a body at rest is asleep).
using System.Collections.Generic;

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

		// Test-readable record: every force added, in order.
		public List<Vector3> addedForces = new List<Vector3>();

		// No simulation: the force is only recorded, not applied.
		public void AddForce( Vector3 force )
		{
			addedForces.Add( force );
		}

		public void AddForce( Vector3 force, ForceMode mode )
		{
			addedForces.Add( force );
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
