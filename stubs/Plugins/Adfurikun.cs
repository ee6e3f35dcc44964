// Stand-in for the Adfurikun ad plug-in (AdfurikunUtility, a MonoBehaviour loaded as the prefab
// Adfurikun/AdfurikunUtility, and AdfurikunBannerAd with its Position). A stand-in: no ad network;
// it keeps whether each banner was asked to be shown and raises nothing.
using UnityEngine;

public class AdfurikunBannerAd
{
	public enum Position
	{
		TOP,
		BOTTOM
	}

	public bool visible;

	// Test-readable: set by AdfurikunUtility.showBannerAd / hideBannerAd.
	public bool Shown { get; internal set; }
}

public class AdfurikunUtility : MonoBehaviour
{
	// One banner per Position, made for each live copy (the prefab's template holds none).
	public AdfurikunBannerAd[] bannerAd;

	void Awake()
	{
		bannerAd = new AdfurikunBannerAd[] { new AdfurikunBannerAd(), new AdfurikunBannerAd() };
	}

	public void showBannerAd( int index )
	{
		bannerAd[index].Shown = true;
	}

	public void hideBannerAd( int index )
	{
		bannerAd[index].Shown = false;
	}
}
