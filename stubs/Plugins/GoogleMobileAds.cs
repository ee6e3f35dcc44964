// Stand-in for the Google Mobile Ads (AdMob) Unity plug-in: BannerView, AdRequest (with Builder),
// AdSize. The rest of GoogleMobileAds is in src/GoogleMobileAds. A stand-in: no ad is loaded and
// no ad event is raised; a banner only keeps whether it is shown and how often an ad was asked for.
// AdPosition lives in the game's assembly (src/GoogleMobileAds/Api), which this one cannot see, so
// the banner takes its position as a System.Enum (the game's AdPosition value, boxed).
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		public static AdSize Banner { get; } = new AdSize();

		AdSize()
		{
		}
	}

	public class AdRequest
	{
		AdRequest()
		{
		}

		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class BannerView
	{
		// Test-readable: every banner created in this session, in order.
		public static readonly List<BannerView> Created = new List<BannerView>();

		public System.Enum Position { get; }
		public bool IsShown { get; private set; }
		public int AdRequests { get; private set; }

		public BannerView( string adUnitId, AdSize adSize, System.Enum position )
		{
			Position = position;
			Created.Add( this );
		}

		public void Show()
		{
			IsShown = true;
		}

		public void Hide()
		{
			IsShown = false;
		}

		public void LoadAd( AdRequest request )
		{
			++AdRequests;
		}

		internal static void Reset()
		{
			Created.Clear();
		}
	}
}
