// Stand-in for the Unity engine: Animator (keeps its int parameters and speed; nothing plays).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// Lists, not a dictionary, so that Instantiate gives each copy its own parameters.
		List<string> intNames = new List<string>();
		List<int> intValues = new List<int>();

		public float speed { get; set; } = 1f;

		public void SetInteger( string name, int value )
		{
			int i = intNames.IndexOf( name );
			if( i < 0 )
			{
				intNames.Add( name );
				intValues.Add( value );
			}
			else
			{
				intValues[ i ] = value;
			}
		}

		// 0 for a parameter never set.
		public int GetInteger( string name )
		{
			int i = intNames.IndexOf( name );
			return i < 0 ? 0 : intValues[ i ];
		}
	}
}
