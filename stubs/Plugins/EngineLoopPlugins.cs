// Stand-in part of the engine driver (UnityEngine.EngineLoop, not a Unity API): at each new play
// session, clears the plug-in stand-ins' state, records, test hooks and event subscribers.
namespace UnityEngine
{
	public static partial class EngineLoop
	{
		static partial void ResetPlugins()
		{
			GoogleIAB.Reset();
			PlayGameServices.Reset();
			FacebookAndroid.Reset();
			FacebookCombo.Reset();
			Prime31.Facebook.Reset();
			TwitterCombo.Reset();
			FlurryAndroid.Reset();
			GoogleMobileAds.Api.BannerView.Reset();
			Partytrack.Reset();
		}
	}
}
