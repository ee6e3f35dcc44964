// Stand-in for the Unity engine: physics joints (hold their values; nothing is simulated).
namespace UnityEngine
{
	public class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }
	}

	public class ConfigurableJoint : Joint
	{
		public SoftJointLimit linearLimit { get; set; }
	}

	public class FixedJoint : Joint
	{
	}

	public struct SoftJointLimit
	{
		public float limit { get; set; }
	}
}
