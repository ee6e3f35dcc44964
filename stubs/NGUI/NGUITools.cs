// Replacement for NGUI NGUITools: the UI sound volume setting (kept; nothing plays).

public static class NGUITools
{
	static float mSoundVolume = 1f;

	public static float soundVolume
	{
		get { return mSoundVolume; }
		set { mSoundVolume = value; }
	}

	internal static void ResetSession()
	{
		mSoundVolume = 1f;
	}
}
