/*
 * Splits one comma-separated line into fields, and quotes a single value so it survives that
 * split.
 */
using System.Collections;
using System.Text;

public static class CSVLine
{
	private const char DELIMITER = ',';
	private const char ESCAPE = '\\';
	private const char QUOTATION = '"';

	/// <summary>
	/// Commas inside double quotes stay in the field, the quotes themselves are dropped, and a
	/// backslash keeps the next character as is; for example a,"b,c",x\,y gives a, b,c and x,y. An
	/// empty line gives no fields, while a trailing comma gives a final empty field.
	/// </summary>
	public static string[] ReadLine( string line )
	{
		if ( line.Length < 1 )
		{
			return new string[0];
		}

		ArrayList fields = new ArrayList();
		bool escaped = false;
		bool quoted = false;
		StringBuilder field = new StringBuilder();

		for ( int i = 0; i < line.Length; ++i )
		{
			char ch = line[i];
			if ( !escaped )
			{
				if ( !quoted && ch.Equals( DELIMITER ) )
				{
					fields.Add( field.ToString() );
					field = new StringBuilder();
					continue;
				}
				if ( ch.Equals( ESCAPE ) )
				{
					escaped = true;
					continue;
				}
				if ( ch.Equals( QUOTATION ) )
				{
					quoted = !quoted;
					continue;
				}
			}
			field.Append( ch );
			escaped = false;
		}
		fields.Add( field.ToString() );
		return (string[])fields.ToArray( typeof(string) );
	}

	public static string SanitizeCSVField( string text )
	{
		// Backslashes are doubled before quotes are escaped, so the backslashes added for quotes
		// are not doubled again.
		text = text.Replace( ESCAPE.ToString(), ESCAPE.ToString() + ESCAPE.ToString() );
		text = text.Replace( QUOTATION.ToString(), ESCAPE.ToString() + QUOTATION.ToString() );
		return QUOTATION + text + QUOTATION;
	}
}
