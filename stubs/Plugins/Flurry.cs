// Stand-in for the Prime31 Flurry Analytics/Ads plug-in (FlurryAndroid, FlurryAndroidManager,
// FlurryAdPlacement). A stand-in: there is no ad network. It keeps what was asked (session started,
// the ad space fetched, ad shown or removed); a fetch answers spaceDidFailToReceiveAdEvent, so no
// ad and no revenue ever come.
using System;

public enum FlurryAdPlacement
{
	TOP,
	BOTTOM
}

public static class FlurryAndroidManager
{
	public static event Action<string> adAvailableForSpaceEvent;
	public static event Action<string> adNotAvailableForSpaceEvent;
	public static event Action<string> onAdClosedEvent;
	public static event Action<string> spaceDidFailToReceiveAdEvent;
	public static event Action<string> spaceDidReceiveAdEvent;
	public static event Action<string> onAdClickedEvent;
	public static event Action<string> onAdOpenedEvent;

	internal static void RaiseSpaceDidFailToReceiveAd( string adSpace ) { spaceDidFailToReceiveAdEvent?.Invoke( adSpace ); }

	internal static void Reset()
	{
		adAvailableForSpaceEvent = null;
		adNotAvailableForSpaceEvent = null;
		onAdClosedEvent = null;
		spaceDidFailToReceiveAdEvent = null;
		spaceDidReceiveAdEvent = null;
		onAdClickedEvent = null;
		onAdOpenedEvent = null;
	}
}

public static class FlurryAndroid
{
	// Test-readable state.
	public static bool SessionStarted;
	public static string FetchedAdSpace;        // last ad space fetched, null if none
	public static FlurryAdPlacement FetchedAdPlacement;
	public static string DisplayedAdSpace;      // ad space shown, null if none (or removed)

	public static void onStartSession( string apiKey, bool initializeAds, bool enableTestAds )
	{
		SessionStarted = true;
	}

	public static void fetchAdsForSpace( string adSpace, FlurryAdPlacement adSize )
	{
		FetchedAdSpace = adSpace;
		FetchedAdPlacement = adSize;
		FlurryAndroidManager.RaiseSpaceDidFailToReceiveAd( adSpace );
	}

	public static void displayAd( string adSpace, FlurryAdPlacement adSize, long timeout )
	{
		DisplayedAdSpace = adSpace;
	}

	public static void removeAd( string adSpace )
	{
		if( DisplayedAdSpace == adSpace )
			DisplayedAdSpace = null;
	}

	internal static void Reset()
	{
		SessionStarted = false;
		FetchedAdSpace = null;
		FetchedAdPlacement = FlurryAdPlacement.TOP;
		DisplayedAdSpace = null;
		FlurryAndroidManager.Reset();
	}
}
