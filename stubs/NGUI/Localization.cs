// Replacement for NGUI Localization: texts by key from the text asset Resources/Localization (CSV: a header line `KEY,English,Japanese`, then `key,english,japanese`; fields may be quoted with "" for a quote), in the selected language.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> mTexts;
	static string[] mLanguages;
	static string mLanguage;
	static int mColumn;

	// The selected language, a column name of the header ("English" or "Japanese"); English at first.
	public static string language
	{
		get
		{
			Load();
			return mLanguage;
		}
		set
		{
			Load();
			int column = System.Array.IndexOf( mLanguages, value );
			if( column < 1 )
			{
				Debug.LogError( "Localization: no language " + value );
				return;
			}
			mLanguage = value;
			mColumn = column;
		}
	}

	// The text for key in the selected language; the key itself when there is none.
	public static string Get( string key )
	{
		Load();
		string[] row;
		if( key != null && mTexts.TryGetValue( key, out row ) && mColumn < row.Length ) return row[mColumn];
		return key;
	}

	static void Load()
	{
		if( mTexts != null ) return;
		mTexts = new Dictionary<string, string[]>();
		mLanguages = new string[0];
		TextAsset asset = Resources.Load( "Localization" ) as TextAsset;
		if( asset == null )
		{
			Debug.LogError( "Localization: no text asset Resources/Localization" );
		}
		else
		{
			List<string[]> rows = ReadCsv( asset.text );
			if( rows.Count > 0 ) mLanguages = rows[0];
			for( int i = 1; i < rows.Count; ++i )
			{
				if( rows[i][0].Length > 0 ) mTexts[rows[i][0]] = rows[i];
			}
		}
		mColumn = 1;
		mLanguage = mLanguages.Length > 1 ? mLanguages[1] : "English";
	}

	// Rows of fields; a quoted field may hold commas, line breaks and "" for a quote. Empty lines are skipped.
	static List<string[]> ReadCsv( string text )
	{
		List<string[]> rows = new List<string[]>();
		List<string> fields = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		text = text.TrimStart( '\uFEFF' );
		for( int i = 0; i <= text.Length; ++i )
		{
			char c = i < text.Length ? text[i] : '\n';
			if( quoted )
			{
				if( c != '"' ) field.Append( c );
				else if( i + 1 < text.Length && text[i + 1] == '"' )
				{
					field.Append( '"' );
					++i;
				}
				else quoted = false;
			}
			else if( c == '"' ) quoted = true;
			else if( c == ',' )
			{
				fields.Add( field.ToString() );
				field.Clear();
			}
			else if( c == '\n' )
			{
				fields.Add( field.ToString() );
				field.Clear();
				if( fields.Count > 1 || fields[0].Length > 0 ) rows.Add( fields.ToArray() );
				fields.Clear();
			}
			else if( c != '\r' ) field.Append( c );
		}
		return rows;
	}

	internal static void ResetSession()
	{
		mTexts = null;
		mLanguages = null;
		mLanguage = null;
		mColumn = 1;
	}
}
