// Replacement for the EncryptedPlayerPrefs script (PlayerPrefs with encrypted values). A stand-in:
// values are stored plainly through UnityEngine.PlayerPrefs (no encryption is needed to do its
// work); bools are stored as ints 1/0; Flush saves.
using UnityEngine;

public static class EncryptedPlayerPrefs
{
	public enum AllowTampering
	{
		Allow
	}

	public static string GetString( string key, string defaultValue )
	{
		return PlayerPrefs.HasKey( key ) ? PlayerPrefs.GetString( key ) : defaultValue;
	}

	// Reads the value even if it was tampered with; a missing key reads as "".
	public static string GetString( string key, AllowTampering allowTampering )
	{
		return GetString( key, string.Empty );
	}

	public static int GetInt( string key, int defaultValue )
	{
		return PlayerPrefs.HasKey( key ) ? PlayerPrefs.GetInt( key ) : defaultValue;
	}

	public static float GetFloat( string key, float defaultValue )
	{
		return PlayerPrefs.HasKey( key ) ? PlayerPrefs.GetFloat( key ) : defaultValue;
	}

	public static bool GetBool( string key, bool defaultValue )
	{
		return PlayerPrefs.HasKey( key ) ? PlayerPrefs.GetInt( key ) != 0 : defaultValue;
	}

	public static void SetString( string key, string value )
	{
		PlayerPrefs.SetString( key, value );
	}

	public static void SetInt( string key, int value )
	{
		PlayerPrefs.SetInt( key, value );
	}

	public static void SetFloat( string key, float value )
	{
		PlayerPrefs.SetFloat( key, value );
	}

	public static void SetBool( string key, bool value )
	{
		PlayerPrefs.SetInt( key, value ? 1 : 0 );
	}

	public static void Flush()
	{
		PlayerPrefs.Save();
	}
}
