// Stand-in for the Unity engine: LayerMask (the project's layer table: Unity's built-in layers,
// and any other name gets the next free index from 8 up to 31 when first used).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = new string[32];
		static readonly Dictionary<string, int> indices = new Dictionary<string, int>();

		static LayerMask()
		{
			Assign( "Default", 0 );
			Assign( "TransparentFX", 1 );
			Assign( "Ignore Raycast", 2 );
			Assign( "Water", 4 );
		}

		static void Assign( string name, int layer )
		{
			names[ layer ] = name;
			indices[ name ] = layer;
		}

		// -1 for an empty name or when all 32 layers are taken.
		public static int NameToLayer( string layerName )
		{
			if( string.IsNullOrEmpty( layerName ) )
			{
				return -1;
			}
			int layer;
			if( indices.TryGetValue( layerName, out layer ) )
			{
				return layer;
			}
			for( layer = 8; layer < 32; layer++ )
			{
				if( names[ layer ] == null )
				{
					Assign( layerName, layer );
					return layer;
				}
			}
			return -1;
		}

		// "" for a layer with no name.
		public static string LayerToName( int layer )
		{
			if( layer < 0 || layer > 31 )
			{
				return "";
			}
			return names[ layer ] ?? "";
		}
	}
}
