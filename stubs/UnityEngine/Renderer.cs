// Stand-in for the Unity engine: Renderer and MeshRenderer (draw nothing; hold enabled and the
// material). As in Unity, reading material gives this renderer its own copy of the material it
// was given, so changing it does not change other renderers sharing that material.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material shared;   // the material given (a layout's @name, or one set by code)
		Material instance; // this renderer's own copy, made on first read

		public bool enabled { get; set; } = true;

		public Material material
		{
			get
			{
				// The copy made for another renderer (copied along by Instantiate) does not count.
				if( instance == null || instance.owner != this )
				{
					if( shared == null )
					{
						shared = new Material();
						shared.name = "Default-Material";
					}
					instance = new Material( shared );
					instance.name = shared.name + " (Instance)";
					instance.owner = this;
				}
				return instance;
			}
			set
			{
				shared = value;
				instance = null;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}
}
