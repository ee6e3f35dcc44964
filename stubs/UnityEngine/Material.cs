// Stand-in for the Unity engine: Material (a blank material: only its colour properties, kept by
// name; "_Color" is there from the start, white, as on Unity's default shader).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		internal Renderer owner; // the renderer this copy was made for by Renderer.material

		internal Material()
		{
			colors[ "_Color" ] = Color.white;
		}

		internal Material( Material source )
		{
			colors = new Dictionary<string, Color>( source.colors );
			name = source.name;
		}

		public Color color
		{
			get { return GetColor( "_Color" ); }
			set { SetColor( "_Color", value ); }
		}

		public bool HasProperty( string propertyName )
		{
			return colors.ContainsKey( propertyName );
		}

		// Black for a property the material does not have.
		public Color GetColor( string propertyName )
		{
			Color c;
			return colors.TryGetValue( propertyName, out c ) ? c : new Color( 0f, 0f, 0f, 0f );
		}

		public void SetColor( string propertyName, Color color )
		{
			colors[ propertyName ] = color;
		}
	}
}
