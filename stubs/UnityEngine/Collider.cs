// Stand-in for the Unity engine: Collider and BoxCollider (hold their values; no collision
// detection: OnTriggerEnter/OnCollisionEnter come from EngineLoop.Trigger/Collide).
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
	}
}
