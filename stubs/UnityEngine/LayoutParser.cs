// Stand-in for the Unity engine: prefab and scene assets. Unity keeps prefabs and scenes as
// serialized assets made in the editor; here each is a plain-text layout file, parsed into
// template GameObjects (Resources.Load gives them, Object.Instantiate copies them).
//
// Layout format
// -------------
// One object a line; children indented two spaces a level under their parent (spaces only).
// Blank lines and lines starting with '#' (after the indentation) are skipped.
//
//   # optional comment
//   Name : Comp1 Comp2(field=value; field2=value) tag=Tag layer=LayerName inactive
//     Child : ...
//     Plain child with no components
//       " name with a leading space" : UISlider
//
// - A prefab file has one root; its name is replaced by the file's base name. A scene file may
//   have several roots.
// - Name: the text before the first " : " (or the whole line when there is none); raw names may
//   hold spaces and parentheses. Quote it "..." when it has leading or trailing spaces or holds
//   " : " (inside quotes \" is a quote and \\ a backslash).
// - After " : ", tokens separated by spaces (spaces inside (...), [...] and "..." do not split):
//     ClassName              adds that component (game classes, NGUI, UnityEngine by class name;
//                            the same class may be added twice)
//     ClassName(f=v; g=w)    adds it and sets its fields or settable properties by name
//     Transform(f=v)         sets values on the object's own Transform (localPosition=(0,1,0),
//                            localEulerAngles=(0,90,0), localScale=(2,2,2), ...); adds nothing
//     tag=X  layer=X         the object's tag; its layer by name (LayerMask.NameToLayer) or number
//     inactive               the object starts inactive (SetActive(false))
// - Fields are found by name on the class and its base classes, public or not; then C# properties
//   with a setter. Values, by the member's type:
//     int/long/float/double  123, -1.5 (invariant culture; a trailing f is allowed)
//     bool                   true / false
//     enum                   member name; flags joined with | (A|B); or a number
//     string                 "quoted" (\" \\ \n escapes) or raw text (no ; ) ] , and no edge spaces)
//     Vector2/Vector3/Color  (x,y) (x,y,z) (r,g,b) (r,g,b,a): any value type with a constructor
//                            taking that many floats (Rect (x,y,w,h) too)
//     Quaternion             (x,y,z) Euler angles in degrees
//     GameObject/Transform   a path from the root of this object's tree: / is the root, /Top/Label
//                            a descendant; a name with edge spaces is written as is (/Top/ life)
//     a Component type       path: the first component on that object of the field's type;
//                            path:ClassName picks that class
//     asset types            @name: a new blank asset of the field's type (AudioClip, Material,
//                            Texture, Texture2D, ...) with that name
//     arrays, List<T>        [v1, v2, ...] (a single value without brackets is a list of one)
//     null                   for any reference type
//   Event wiring: a List<X> whose X has a constructor (MonoBehaviour, string) (NGUI's
//   EventDelegate) takes PATH:ClassName.Method or [PATH:ClassName.Method, ...]; each adds
//   new X(the ClassName component on PATH's object, "Method") to the list already there.
// - Paths only reach objects of the same tree (its root line and what is indented under it), as
//   Instantiate copies one tree at a time. All field values are set after the whole file is read.
// Any mistake throws a FormatException naming the file and line.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	internal static class LayoutParser
	{
		sealed class Node
		{
			public string Name;
			public GameObject Go;
			public Node Parent, Root;
			public int Line;
			public readonly List<Node> Children = new List<Node>();
			public readonly List<Component> Components = new List<Component>();
		}

		sealed class Assignment
		{
			public Node Node;
			public object Target;
			public string Member, Value;
			public int Line;
		}

		const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

		// Reads a layout file into its template roots, in file order.
		internal static List<GameObject> ParseFile( string file )
		{
			return Parse( File.ReadAllText( file ), file );
		}

		internal static List<GameObject> Parse( string text, string file )
		{
			string[] lines = text.Replace( "\r\n", "\n" ).Split( '\n' );
			var roots = new List<Node>();
			var stack = new List<Node>();
			var assignments = new List<Assignment>();
			var inactive = new List<Node>();

			for( int i = 0; i < lines.Length; ++i )
			{
				int lineNo = i + 1;
				string line = lines[i].TrimEnd();
				if( line.Trim().Length == 0 || line.TrimStart().StartsWith( "#" ) ) { continue; }

				int indent = 0;
				while( indent < line.Length && line[indent] == ' ' ) { ++indent; }
				if( line[indent] == '\t' ) { throw Error( file, lineNo, "indentation must be spaces, not tabs" ); }
				if( indent % 2 != 0 ) { throw Error( file, lineNo, "indentation must be two spaces a level (found " + indent + " spaces)" ); }
				int level = indent / 2;
				if( level > stack.Count ) { throw Error( file, lineNo, "indented more than one level below the line above" ); }
				stack.RemoveRange( level, stack.Count - level );

				string name, rest;
				SplitNameLine( line.Substring( indent ), file, lineNo, out name, out rest );

				var node = new Node { Name = name, Line = lineNo, Go = GameObject.CreateTemplate( name ) };
				if( level == 0 )
				{
					node.Root = node;
					roots.Add( node );
				}
				else
				{
					node.Parent = stack[level - 1];
					node.Root = node.Parent.Root;
					node.Parent.Children.Add( node );
					node.Go.transform.parent = node.Parent.Go.transform;
				}
				stack.Add( node );

				foreach( string token in SplitTop( rest, ' ', file, lineNo ) )
				{
					try { ReadToken( token, node, file, lineNo, assignments, inactive ); }
					catch( Exception e ) when( !( e is FormatException ) ) { throw Failed( file, lineNo, token, e ); }
				}
			}

			foreach( Assignment a in assignments )
			{
				try { Assign( a, file ); }
				catch( Exception e ) when( !( e is FormatException ) ) { throw Failed( file, a.Line, a.Member + "=" + a.Value, e ); }
			}
			foreach( Node n in inactive )
			{
				n.Go.SetActive( false );
			}

			var result = new List<GameObject>();
			foreach( Node r in roots ) { result.Add( r.Go ); }
			return result;
		}

		static void SplitNameLine( string s, string file, int line, out string name, out string rest )
		{
			if( s.StartsWith( "\"" ) )
			{
				int end;
				name = ReadQuoted( s, 0, out end, file, line );
				string after = s.Substring( end );
				if( after.Length == 0 || after == " :" ) { rest = ""; return; }
				if( !after.StartsWith( " : " ) ) { throw Error( file, line, "expected \" : \" after the quoted name, found: " + after ); }
				rest = after.Substring( 3 );
				return;
			}
			int colon = s.IndexOf( " : ", StringComparison.Ordinal );
			if( colon < 0 )
			{
				name = s.EndsWith( " :" ) ? s.Substring( 0, s.Length - 2 ) : s;
				rest = "";
				return;
			}
			name = s.Substring( 0, colon );
			rest = s.Substring( colon + 3 );
		}

		// Reads "..." starting at s[start]; end is the index after the closing quote.
		static string ReadQuoted( string s, int start, out int end, string file, int line )
		{
			var sb = new StringBuilder();
			for( int i = start + 1; i < s.Length; ++i )
			{
				char c = s[i];
				if( c == '"' ) { end = i + 1; return sb.ToString(); }
				if( c == '\\' && i + 1 < s.Length )
				{
					char e = s[++i];
					sb.Append( e == 'n' ? '\n' : e == 't' ? '\t' : e );
					continue;
				}
				sb.Append( c );
			}
			throw Error( file, line, "missing closing quote in: " + s );
		}

		// Splits at sep outside quotes, (), [] (empty parts dropped, parts trimmed).
		static List<string> SplitTop( string s, char sep, string file, int line )
		{
			var parts = new List<string>();
			int depth = 0, start = 0;
			bool quoted = false;
			for( int i = 0; i < s.Length; ++i )
			{
				char c = s[i];
				if( quoted )
				{
					if( c == '\\' ) { ++i; }
					else if( c == '"' ) { quoted = false; }
					continue;
				}
				if( c == '"' ) { quoted = true; }
				else if( c == '(' || c == '[' ) { ++depth; }
				else if( c == ')' || c == ']' )
				{
					if( --depth < 0 ) { throw Error( file, line, "unbalanced '" + c + "' in: " + s ); }
				}
				else if( c == sep && depth == 0 )
				{
					AddPart( parts, s.Substring( start, i - start ) );
					start = i + 1;
				}
			}
			if( quoted ) { throw Error( file, line, "missing closing quote in: " + s ); }
			if( depth != 0 ) { throw Error( file, line, "unclosed '(' or '[' in: " + s ); }
			AddPart( parts, s.Substring( start ) );
			return parts;
		}

		static void AddPart( List<string> parts, string part )
		{
			part = part.Trim();
			if( part.Length > 0 ) { parts.Add( part ); }
		}

		static void ReadToken( string token, Node node, string file, int line, List<Assignment> assignments, List<Node> inactive )
		{
			if( token == "inactive" ) { inactive.Add( node ); return; }
			if( token.StartsWith( "tag=" ) )
			{
				string tag = Unquote( token.Substring( 4 ), file, line );
				if( tag.Length == 0 ) { throw Error( file, line, "tag= needs a tag" ); }
				node.Go.tag = tag;
				return;
			}
			if( token.StartsWith( "layer=" ) )
			{
				string layerName = Unquote( token.Substring( 6 ), file, line );
				int layer;
				if( !int.TryParse( layerName, NumberStyles.Integer, CultureInfo.InvariantCulture, out layer ) )
				{
					layer = LayerMask.NameToLayer( layerName );
				}
				if( layer < 0 || layer > 31 ) { throw Error( file, line, "no layer \"" + layerName + "\"" ); }
				node.Go.layer = layer;
				return;
			}

			string className = token, body = null;
			int paren = token.IndexOf( '(' );
			if( paren >= 0 )
			{
				if( !token.EndsWith( ")" ) ) { throw Error( file, line, "component spec must end with ')': " + token ); }
				className = token.Substring( 0, paren );
				body = token.Substring( paren + 1, token.Length - paren - 2 );
			}
			if( className.Length == 0 || className.IndexOfAny( new[] { '=', '"', '[', ']', ')', '/', '@' } ) >= 0 )
			{
				throw Error( file, line, "not a component, tag=, layer= or inactive: " + token );
			}

			Type type = FindComponentType( className );
			if( type == null ) { throw Error( file, line, "no component class named " + className ); }

			Component component;
			if( type == typeof( Transform ) )
			{
				component = node.Go.transform;
			}
			else
			{
				component = node.Go.AddComponent( type );
				node.Components.Add( component );
			}

			if( body == null ) { return; }
			foreach( string part in SplitTop( body, ';', file, line ) )
			{
				int eq = part.IndexOf( '=' );
				if( eq <= 0 ) { throw Error( file, line, "expected field=value in " + className + "(...), found: " + part ); }
				assignments.Add( new Assignment
				{
					Node = node, Target = component, Line = line,
					Member = part.Substring( 0, eq ).Trim(),
					Value = part.Substring( eq + 1 ).Trim(),
				} );
			}
		}

		// Game classes (assembly Claw) and NGUI are in the global namespace, Unity's in UnityEngine.
		static Type FindComponentType( string name )
		{
			Type found;
			if( typeCache.TryGetValue( name, out found ) ) { return found; }
			try { Assembly.Load( "Claw" ); } catch( Exception ) { }
			foreach( Assembly asm in AppDomain.CurrentDomain.GetAssemblies() )
			{
				Type t = asm.GetType( name ) ?? asm.GetType( "UnityEngine." + name );
				if( t != null && typeof( Component ).IsAssignableFrom( t ) )
				{
					found = t;
					if( asm.GetName().Name == "Claw" ) { break; }
				}
			}
			if( found != null ) { typeCache[name] = found; }
			return found;
		}

		static void Assign( Assignment a, string file )
		{
			Type type = a.Target.GetType();
			for( Type t = type; t != null && t != typeof( object ); t = t.BaseType )
			{
				FieldInfo f = t.GetField( a.Member, InstanceMembers );
				if( f != null )
				{
					if( IsEventList( f.FieldType ) )
					{
						var list = (IList) f.GetValue( a.Target );
						if( list == null )
						{
							list = (IList) Activator.CreateInstance( f.FieldType );
							f.SetValue( a.Target, list );
						}
						AddEvents( list, a, file );
						return;
					}
					f.SetValue( a.Target, Convert( a.Value, f.FieldType, a, file ) );
					return;
				}
				PropertyInfo p = t.GetProperty( a.Member, InstanceMembers );
				if( p != null && p.GetIndexParameters().Length == 0 )
				{
					if( IsEventList( p.PropertyType ) && p.GetMethod != null )
					{
						var list = (IList) p.GetValue( a.Target );
						if( list == null && p.SetMethod != null )
						{
							list = (IList) Activator.CreateInstance( p.PropertyType );
							p.SetValue( a.Target, list );
						}
						if( list != null ) { AddEvents( list, a, file ); return; }
					}
					if( p.SetMethod == null ) { throw Error( file, a.Line, type.Name + "." + a.Member + " is a property without a setter" ); }
					p.SetValue( a.Target, Convert( a.Value, p.PropertyType, a, file ) );
					return;
				}
			}
			throw Error( file, a.Line, type.Name + " has no field or property named " + a.Member );
		}

		static bool IsEventList( Type t )
		{
			if( !t.IsGenericType || t.GetGenericTypeDefinition() != typeof( List<> ) ) { return false; }
			Type x = t.GetGenericArguments()[0];
			return x.GetConstructor( new[] { typeof( MonoBehaviour ), typeof( string ) } ) != null;
		}

		// PATH:ClassName.Method, or a [list] of them.
		static void AddEvents( IList list, Assignment a, string file )
		{
			Type x = list.GetType().GetGenericArguments()[0];
			foreach( string item in Items( a.Value, a, file ) )
			{
				string s = Unquote( item, file, a.Line );
				int colon = s.LastIndexOf( ':' );
				int dot = s.LastIndexOf( '.' );
				if( colon < 0 || dot < colon ) { throw Error( file, a.Line, a.Member + ": expected PATH:ClassName.Method, found: " + s ); }
				string method = s.Substring( dot + 1 );
				Component c = ResolveComponent( s.Substring( 0, colon ), s.Substring( colon + 1, dot - colon - 1 ), typeof( MonoBehaviour ), a, file );
				if( c.GetType().GetMethod( method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ) == null )
				{
					throw Error( file, a.Line, c.GetType().Name + " has no method " + method );
				}
				list.Add( Activator.CreateInstance( x, (MonoBehaviour) c, method ) );
			}
		}

		static List<string> Items( string value, Assignment a, string file )
		{
			value = value.Trim();
			if( value.StartsWith( "[" ) )
			{
				if( !value.EndsWith( "]" ) ) { throw Error( file, a.Line, a.Member + ": list must end with ']': " + value ); }
				return SplitTop( value.Substring( 1, value.Length - 2 ), ',', file, a.Line );
			}
			return new List<string> { value };
		}

		static object Convert( string value, Type type, Assignment a, string file )
		{
			value = value.Trim();
			if( value == "null" && !type.IsValueType ) { return null; }
			try
			{
				if( type == typeof( string ) ) { return Unquote( value, file, a.Line ); }
				if( type.IsEnum )
				{
					return Enum.Parse( type, Unquote( value, file, a.Line ).Replace( '|', ',' ) );
				}
				if( type == typeof( bool ) ) { return bool.Parse( value ); }
				if( type == typeof( int ) || type == typeof( long ) || type == typeof( short ) || type == typeof( byte ) || type == typeof( uint ) )
				{
					return System.Convert.ChangeType( long.Parse( value, NumberStyles.Integer, CultureInfo.InvariantCulture ), type, CultureInfo.InvariantCulture );
				}
				if( type == typeof( float ) ) { return (float) ParseFloat( value ); }
				if( type == typeof( double ) ) { return ParseFloat( value ); }
			}
			catch( FormatException ) { throw Error( file, a.Line, a.Member + ": \"" + value + "\" is not a " + type.Name ); }
			catch( ArgumentException ) { throw Error( file, a.Line, a.Member + ": \"" + value + "\" is not a " + type.Name ); }
			catch( OverflowException ) { throw Error( file, a.Line, a.Member + ": \"" + value + "\" is too big for a " + type.Name ); }

			if( type.IsValueType && value.StartsWith( "(" ) && value.EndsWith( ")" ) )
			{
				return Tuple( value, type, a, file );
			}
			if( type.IsArray )
			{
				List<string> items = Items( value, a, file );
				Array array = Array.CreateInstance( type.GetElementType(), items.Count );
				for( int i = 0; i < items.Count; ++i ) { array.SetValue( Convert( items[i], type.GetElementType(), a, file ), i ); }
				return array;
			}
			if( type.IsGenericType && type.GetGenericTypeDefinition() == typeof( List<> ) )
			{
				var list = (IList) Activator.CreateInstance( type );
				foreach( string item in Items( value, a, file ) ) { list.Add( Convert( item, type.GetGenericArguments()[0], a, file ) ); }
				return list;
			}
			if( value.StartsWith( "@" ) && typeof( Object ).IsAssignableFrom( type ) && !typeof( Component ).IsAssignableFrom( type ) && type != typeof( GameObject ) )
			{
				if( type.IsAbstract ) { throw Error( file, a.Line, a.Member + ": cannot make a blank asset of abstract type " + type.Name ); }
				var asset = (Object) Activator.CreateInstance( type, true );
				asset.name = Unquote( value.Substring( 1 ), file, a.Line );
				return asset;
			}
			if( value.StartsWith( "/" ) || value.StartsWith( "\"/" ) )
			{
				string path = Unquote( value, file, a.Line );
				if( type == typeof( GameObject ) || type == typeof( Object ) )
				{
					if( path.IndexOf( ':' ) >= 0 ) { throw Error( file, a.Line, a.Member + ": a GameObject reference takes no :ClassName: " + path ); }
					return FindNode( path, a, file ).Go;
				}
				if( typeof( Component ).IsAssignableFrom( type ) )
				{
					int colon = path.LastIndexOf( ':' );
					if( colon < 0 ) { return ResolveComponent( path, null, type, a, file ); }
					return ResolveComponent( path.Substring( 0, colon ), path.Substring( colon + 1 ), type, a, file );
				}
			}
			throw Error( file, a.Line, a.Member + ": cannot read \"" + value + "\" as a " + type.Name );
		}

		static double ParseFloat( string value )
		{
			if( value.EndsWith( "f" ) || value.EndsWith( "F" ) ) { value = value.Substring( 0, value.Length - 1 ); }
			return double.Parse( value, NumberStyles.Float, CultureInfo.InvariantCulture );
		}

		// (x,y,z): Euler angles for a Quaternion, else a constructor taking that many floats.
		static object Tuple( string value, Type type, Assignment a, string file )
		{
			string[] parts = value.Substring( 1, value.Length - 2 ).Split( ',' );
			var numbers = new object[parts.Length];
			for( int i = 0; i < parts.Length; ++i )
			{
				double d;
				string p = parts[i].Trim();
				if( p.EndsWith( "f" ) ) { p = p.Substring( 0, p.Length - 1 ); }
				if( !double.TryParse( p, NumberStyles.Float, CultureInfo.InvariantCulture, out d ) )
				{
					throw Error( file, a.Line, a.Member + ": \"" + parts[i].Trim() + "\" is not a number in " + value );
				}
				numbers[i] = (float) d;
			}
			if( type == typeof( Quaternion ) )
			{
				if( numbers.Length != 3 ) { throw Error( file, a.Line, a.Member + ": a Quaternion is written as Euler angles (x,y,z)" ); }
				return Quaternion.Euler( (float) numbers[0], (float) numbers[1], (float) numbers[2] );
			}
			var floats = new Type[numbers.Length];
			for( int i = 0; i < floats.Length; ++i ) { floats[i] = typeof( float ); }
			ConstructorInfo ctor = type.GetConstructor( floats );
			if( ctor == null ) { throw Error( file, a.Line, a.Member + ": " + type.Name + " is not made of " + numbers.Length + " numbers: " + value ); }
			return ctor.Invoke( numbers );
		}

		static Node FindNode( string path, Assignment a, string file )
		{
			if( !path.StartsWith( "/" ) ) { throw Error( file, a.Line, a.Member + ": a path starts with /: " + path ); }
			Node node = a.Node.Root;
			if( path.Length == 1 ) { return node; }
			foreach( string part in path.Substring( 1 ).Split( '/' ) )
			{
				Node next = null;
				foreach( Node child in node.Children )
				{
					if( child.Name == part ) { next = child; break; }
				}
				if( next == null )
				{
					throw Error( file, a.Line, a.Member + ": no object \"" + part + "\" under \"" + node.Name + "\" (path " + path + ", from the root on line " + a.Node.Root.Line + ")" );
				}
				node = next;
			}
			return node;
		}

		static Component ResolveComponent( string path, string className, Type fieldType, Assignment a, string file )
		{
			Node node = FindNode( path, a, file );
			Type wanted = fieldType;
			if( className != null )
			{
				wanted = FindComponentType( className );
				if( wanted == null ) { throw Error( file, a.Line, a.Member + ": no component class named " + className ); }
				if( !fieldType.IsAssignableFrom( wanted ) ) { throw Error( file, a.Line, a.Member + ": " + className + " is not a " + fieldType.Name ); }
			}
			if( wanted == typeof( Transform ) || wanted == typeof( Component ) && className == null ) { return node.Go.transform; }
			foreach( Component c in node.Components )
			{
				if( wanted.IsInstanceOfType( c ) ) { return c; }
			}
			throw Error( file, a.Line, a.Member + ": object " + path + " (line " + node.Line + ") has no " + wanted.Name );
		}

		static string Unquote( string s, string file, int line )
		{
			s = s.Trim();
			if( !s.StartsWith( "\"" ) ) { return s; }
			int end;
			string inner = ReadQuoted( s, 0, out end, file, line );
			if( end != s.Length ) { throw Error( file, line, "text after the closing quote: " + s ); }
			return inner;
		}

		static FormatException Error( string file, int line, string message )
		{
			return new FormatException( "Layout " + file + " line " + line + ": " + message );
		}

		// A component's constructor or property setter threw.
		static FormatException Failed( string file, int line, string what, Exception e )
		{
			Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
			return new FormatException( "Layout " + file + " line " + line + ": " + what + " failed: " + inner.GetType().Name + ": " + inner.Message, inner );
		}
	}
}
