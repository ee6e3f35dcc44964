/*
 * Connects the game to its platform services: Google Play Games sign-in and leaderboards, Google
 * Play in-app billing, Facebook and Twitter sharing, Flurry, Adfurikun and AdMob banners, and
 * Partytrack payment reporting. Awake keeps a single instance and initialises every SDK, and most
 * later work happens in SDK event callbacks subscribed there. Billing runs as a chain: billing
 * supported, then inventory query, then consuming owned items, then granting repair kits on each
 * consume success. Ad calls go through FetchAndDisplayAd, and the adDisplayAllowed_ flag it shares
 * with RemoveAds decides whether a late Flurry ad may still appear.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class PluginsController : MonoBehaviour
{
	/// <summary>
	/// Equals 2, because Top is 0, Bottom is 1 and AdSpaces is 2. It sizes the AdMob banner array
	/// and bounds every loop over ad spaces.
	/// </summary>
	public const int AdSpaceCount_ = (int)AdSpace.AdSpaces;

	// Debug
	protected const bool DEBUG_SN_WINDOWS_ = false;
	protected const bool DEBUG_FLURRY_TEST_ADS_AND_LOGGING_ = false;

	// GooglePlayGames
	protected const string GooglePlayGamesServicesClientIdiOS_ = "YOUR_GPGS_CLIENT_ID";
	protected const string GooglePlayGamesServicesClientIdAndroid_ = "YOUR_GPGS_CLIENT_ID";
	protected const string GooglePlayGamesServicesStandardURL_ = ".apps.googleusercontent.com";
	/// <summary>
	/// The client id joined to the domain suffix forms the single key passed to
	/// PlayGameServices.init.
	/// </summary>
	protected const string GooglePlayGamesServicesAuthenticationKey_ = GooglePlayGamesServicesClientIdAndroid_ + GooglePlayGamesServicesStandardURL_;

	// IAP (In-App-Purchases)
	// Android Only
	protected const string AndroidGoogleApplicationKey_ = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	protected const bool DebugEnableIABLogging_ = false;

	// Flurry
	protected const string FlurryiOSApplicationKey_ = "YOUR_FLURRY_IOS_API_KEY";
	protected const string FlurryAndroidApplicationKey_ = "YOUR_FLURRY_ANDROID_API_KEY";
	protected const string FlurryiOSBannerAdSpaceName_ = "IxdaFeniOSBannerTopAdSpace";
	protected const string FlurryAndroidBannerAdSpaceName_ = "IxdaFenAndroidBannerTopAdSpace";
	protected const int FlurryBannerAdSize_ = 1000;
	/// <summary>
	/// Passed to FlurryAndroid.onStartSession as its second argument, alongside the test-ads flag.
	/// </summary>
	protected readonly static bool FlurryAndroidInitialiseAds_ = true;

	// SNS
	public const int SNSCommentLengthLimit_ = 110;
	/// <summary>
	/// Bare file name: TakeSNSScreenshot captures under this name, while the posting methods and
	/// PathToSNSImage_ read it from persistentDataPath.
	/// </summary>
	protected readonly static string _SocialNetworkScreenshotFilename = "sns_shot.png";

	// Twitter
	protected readonly static string TwitterConsumerKey_ = "YOUR_TWITTER_CONSUMER_KEY";
	protected readonly static string TwitterConsumerSecret_ = "YOUR_TWITTER_CONSUMER_SECRET";

	// AdMob
	protected const string AdMobAdUnitIdiOS_ = "YOUR_ADMOB_AD_UNIT_ID_IOS";
	protected const string AdMobAdUnitIdAndroid_ = "YOUR_ADMOB_AD_UNIT_ID_ANDROID";

	// PartyAdways
	protected const int PartyAdwaysAppIdAndroid_ = 0;
	protected const string PartyAdwaysAppKeyAndroid_ = "YOUR_PARTYTRACK_APP_KEY_ANDROID";
	/// <summary>
	/// Google reports priceAmountMicros as the price times one million, so dividing by this turns
	/// "990000" into 0.99.
	/// </summary>
	protected const double PriceMicrosNormaliseDivisor_ = 1000000.0f;
	protected const int PartyAdwaysAppIdiOS_ = 0;
	protected const string PartyAdwaysAppKeyiOS_ = "YOUR_PARTYTRACK_APP_KEY_IOS";

	public enum AdSpace
	{
		/// <summary>
		/// Top and Bottom are the real slots, AdSpaces is their count, and Undefined sits past the
		/// count, so loops over real slots never reach it.
		/// </summary>
		Top = 0,
		Bottom,
		AdSpaces,
		Undefined
	};

	protected enum AdSystemType
	{
		Flurry = 0,
		Adfurikun,
		AdMob
	};

	// Access singleton instance through PluginsController.Instance
	protected static PluginsController instance_ = null;
	public static PluginsController Instance_
	{
		get
		{
			return instance_;
		}
	}

	private bool attemptingGPGSSignIn_ = false;
	/// <summary>
	/// Both lists are filled only by AndroidQueryInventorySucceededEvent. Until then they are
	/// unset, so sku lookups must wait for androidProductListReceived_.
	/// </summary>
	protected List<GooglePurchase> androidPurchases_;
	protected List<GoogleSkuInfo> androidSkus_;
	protected bool receivediOSIAPData_ = false;
	protected bool androidBillingSupported_ = false;
	protected bool androidProductListReceived_ = false;
	/// <summary>
	/// Remembered by FlurryFetchAndDisplayAdBanner so the later ad-received event can display the
	/// banner at the position that was asked for.
	/// </summary>
	protected FlurryAdPlacement lastFlurryAdPlacementRequested_ = FlurryAdPlacement.TOP;
	/// <summary>
	/// Set by FetchAndDisplayAd and cleared by RemoveAds. It stops a Flurry ad that arrives after
	/// removal from being shown.
	/// </summary>
	protected bool adDisplayAllowed_ = false;
	private bool hasReadPermissionsCached_ = false;
	private bool hasPublishPermissionCached_ = false;
	private bool hasPublishActionsCached_ = false;
	protected string _postText = string.Empty;
	/// <summary>
	/// Builds the same path the Facebook and Twitter posting methods read the screenshot from.
	/// </summary>
	public string PathToSNSImage_ { get { return Application.persistentDataPath + "/" + _SocialNetworkScreenshotFilename; } }
	/// <summary>
	/// Returns the Android ad space name on every platform.
	/// </summary>
	protected static string FlurryBannerAdSpaceName_ { get { return FlurryAndroidBannerAdSpaceName_; } }

	protected AdfurikunUtility adfurikunUtility_;
	/// <summary>
	/// One banner per real ad space, indexed by the AdSpace value, so Top uses index 0 and Bottom
	/// uses index 1.
	/// </summary>
	protected GoogleMobileAds.Api.BannerView[] adMobBannerView = new GoogleMobileAds.Api.BannerView[AdSpaceCount_];

	// Use this for initialization
	void Awake()
	{
		// A second controller destroys its own GameObject and returns before initialising. This
		// way the SDKs are initialised and their event handlers added only once.
		if (null != instance_)
		{
			Destroy(this.gameObject);
			return;
		}
		else
		{
			instance_ = this;
		}

		InitialiseGPGS();
		InitialiseIAP();
		InitFacebook();
		InitTwitter();
		InitialiseFlurry();
		InitialiseAdfurikun();
		InitialiseAdMob();
		InitialisePartyAdways();
	}

	protected void InitialiseGPGS()
	{
		bool enableSavedGames = true;
		bool requestOfflineAccess = true;
		bool forceToken = true;
		PlayGameServices.enableDebugLog (true);

		// add event handlers
		GPGManager.authenticationFailedEvent += (string failureString) =>
		{
			// Guard against cancel.
			attemptingGPGSSignIn_ = false;
		};
		GPGManager.authenticationSucceededEvent += AuthenticationSucceededEvent;
		GPGManager.userSignedOutEvent += UserSignedOutEvent;
		GPGManager.unlockAchievementFailedEvent += UnlockAchievementFailedEvent;
		GPGManager.unlockAchievementSucceededEvent += UnlockAchievementSucceededEvent;

		// Application Level Authentication Key
		PlayGameServices.init(GooglePlayGamesServicesAuthenticationKey_, enableSavedGames, requestOfflineAccess, forceToken);
	}

	/// <summary>
	/// The flag blocks a second authenticate call while one is pending. Success, failure and
	/// sign-out all clear it.
	/// </summary>
	protected void AttemptGPGSSignIn()
	{
		if (false == attemptingGPGSSignIn_)
		{
			attemptingGPGSSignIn_ = true;
			PlayGameServices.authenticate();
		}
	}

	private void AuthenticationSucceededEvent(string param)
	{
		attemptingGPGSSignIn_ = false;
	}
	
	private void UserSignedOutEvent()
	{
		attemptingGPGSSignIn_ = false;
	}
	
	public void UnlockAchievementFailedEvent(string achievementId, string error)
	{
	}
    
	public void UnlockAchievementSucceededEvent(string achievementId, bool newlyUnlocked)
	{
	}

	public void AttemptToSubmitScoreToLeaderboard(ClawStage.StageType stage, int score)
	{
		// Scores are dropped without retry when the player is not signed in. The stage enum
		// indexes the stage table for its leaderboard id, and the int score is widened to long.
		if (PlayGameServices.isSignedIn())
		{
			string leaderboardId = ClawStage.StageTypeData_[(int)stage].leaderboardId_;
			PlayGameServices.submitScore(leaderboardId, (long)score);
		}
	}

	public void RequestLeaderboardsDisplay()
	{
		// When not signed in, this call only starts sign-in and does not show the leaderboards
		// afterwards, so the player must ask again once authenticated.
		if (!PlayGameServices.isSignedIn())
		{
			AttemptGPGSSignIn();
		}
		else
		{
			PlayGameServices.showLeaderboards();
		}
	}

	#region In-App Billing

	protected void InitialiseIAP()
	{
		// enable logging
		GoogleIAB.enableLogging(DebugEnableIABLogging_);

		// listen for all the billing events before calling init
		GoogleIABManager.billingSupportedEvent += AndroidBillingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += AndroidBillingNotSupportedEvent;

		// pass in your public key from the Android Market
		string publicKey = PluginsController.AndroidGoogleApplicationKey_;
		// Only the supported and not-supported handlers are added here. The inventory handlers are
		// added later, in AndroidBillingSupportedEvent.
		GoogleIAB.init(publicKey);
	}

	protected void GainRepairKitsFromIAPType(ClawShopPurchase.IAPType iapType)
	{
		// The enum value indexes the purchase table, which gives the number of kits this product
		// grants.
		int repairKitsGained = ClawShopPurchase.IAPTypeData_[(int)iapType].repairKitsGained_;
		
		ClawGameManager.Instance_.AddRepairKits(repairKitsGained);
		// Flush out changes to save system
		ClawSaveManager.Flush();
		// Either UI controller may be absent in the current scene, so each refresh runs only when
		// its instance exists.
		if (null != ClawWindowController.Instance_)
		{
			ClawWindowController.Instance_.RefreshBilling();
		}
		if (null != ClawMenuController.Instance_)
		{
			ClawMenuController.Instance_.UpdateRepairKitsLabel();
		}
	}

	// Can pass this back to client so it can update the buttons and prices from the server
	public string[] GetIAPPrices()
	{
		string[] iapPriceArray = null;
		bool productListReceived = false;
		// Prices can only be read once billing is supported and the inventory query has returned
		// the sku list.
		productListReceived = androidBillingSupported_ && androidProductListReceived_;
		iapPriceArray = new string[(int)ClawShopPurchase.IAPType.IAPTypes];
		
		bool foundPriceElementWithEmptyValue = false;
		NetworkReachability networkReachability = Application.internetReachability;
		if (productListReceived && NetworkReachability.NotReachable != networkReachability)
		{
			// Android only, need to get actual values now.
			for (int i = 0; i < ((int)ClawShopPurchase.IAPType.IAPTypes); ++i)
			{
				string elemProductId = ClawShopPurchase.GetProductIdForServiceAndIAPType (ClawShopPurchase.GetActiveIAPServiceType(), (ClawShopPurchase.IAPType)i);
				string elemPrice = string.Empty;
				
				GoogleSkuInfo currentSku = FindGoogleSkuInfoForProductId (elemProductId);
				if (null == currentSku)
				{
					foundPriceElementWithEmptyValue = true;
					continue;
				}
				elemPrice = currentSku.price;
				
				Debug.Log ("currentSku: " + currentSku.ToString());
				
				Debug.Log ("currentSku.price: " + currentSku.price.ToString());
				
				if (string.Empty != elemPrice)
				{
					iapPriceArray[i] = elemPrice;
				}
				else
				{
					foundPriceElementWithEmptyValue = true;
				}
			}
		}


		// The result is all or nothing. For example, if one of three products has no sku or an
		// empty price, the caller gets null rather than a partly filled array, and it also gets
		// null when the device is offline.
		if (!productListReceived || foundPriceElementWithEmptyValue || NetworkReachability.NotReachable == networkReachability)
		{
			iapPriceArray = null;
		}
		
		
		return iapPriceArray;
	}

	public void BuyIAP(int elem)
	{
		string productId = string.Empty;
		// The int is cast straight to IAPType, so callers pass the enum's numeric value.
		productId = ClawShopPurchase.GetProductIdForServiceAndIAPType (ClawShopPurchase.GetActiveIAPServiceType(), (ClawShopPurchase.IAPType)elem);

		// If billing is not ready or the product is not in the sku list, the purchase is not
		// started and no callback follows.
		if (androidBillingSupported_ && androidProductListReceived_)
		{
			GoogleSkuInfo itemInfo = FindGoogleSkuInfoForProductId (productId);
			if (null != itemInfo)
			{
				// The purchase result handlers are added at each purchase request, just before
				// purchaseProduct is called.
				GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += AndroidPurchaseCompleteAwaitingVerificationEvent;
				GoogleIABManager.purchaseSucceededEvent += AndroidPurchaseSucceededEvent;
				GoogleIABManager.purchaseFailedEvent += AndroidPurchaseFailedEvent;

				GoogleIAB.purchaseProduct(productId);
			}
		}
	}

	protected void AndroidPurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
	{
	}
	
	protected void AndroidPurchaseSucceededEvent(GooglePurchase purchase)
	{
		Debug.Log ("purchaseSucceededEvent: " + purchase);

		// A successful purchase is not rewarded here. Kits are granted only when the consume
		// succeeds, in AndroidConsumePurchaseSucceededEvent.
		AndroidConsumePurchase (purchase);
	}

	protected void AndroidPurchaseFailedEvent(string error)
	{
	}

	protected GoogleSkuInfo FindGoogleSkuInfoForProductId(string searchProductId)
	{
		GoogleSkuInfo foundSku = null;
		// Linear search that returns the first sku with a matching product id, or null when none
		// matches. It relies on androidSkus_ having been filled by the inventory query.
		foreach (GoogleSkuInfo currentSku in androidSkus_)
		{
			if (searchProductId == currentSku.productId)
			{
				foundSku = currentSku;
				break;
			}
		}
		
		Debug.Log ("searchSku: " + foundSku);
		
		return foundSku;
	}

	protected void AndroidBillingSupportedEvent()
	{
		Debug.Log("AndroidBillingSupportedEvent fired");
		androidBillingSupported_ = true;

		// start listening only after the service is supported
		GoogleIABManager.queryInventorySucceededEvent += AndroidQueryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += AndroidQueryInventoryFailedEvent;
		
		// these are the items managed by Google Play, make sure they match what you have set up in the
		// Google Play Developer console
		string[] skus = ClawShopPurchase.GetIAPProductIds(ClawShopPurchase.IAPServiceType.Google);
		GoogleIAB.queryInventory(skus);
	}
	
	protected void AndroidBillingNotSupportedEvent(string error)
	{
	}

	protected void AndroidConsumePurchaseFailedEvent(string error)
	{
	}

	protected void AndroidQueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		androidPurchases_ = purchases;
		androidSkus_ = skus;

		Prime31.Utils.logObject (purchases);
		Prime31.Utils.logObject (skus);

		// Set before consuming, so the sku lookup that PartyAdwaysSendPaymentAndroid makes during
		// consume success can find the sku.
		androidProductListReceived_ = true;

		// After getting the list of skus and purchases from Google,
		// consume all existing purchased items.
		GoogleIABManager.consumePurchaseSucceededEvent += AndroidConsumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += AndroidConsumePurchaseFailedEvent;

		if (purchases.Count > 0)
		{
			// Purchases still owned from an earlier session are consumed here, so their kits are
			// granted through the same consume success path.
			foreach (GooglePurchase currentPurchase in purchases)
			{
				AndroidConsumePurchase(currentPurchase);
			}
		}
	}

	protected void AndroidConsumePurchase(GooglePurchase purchase)
	{
		string productId = purchase.productId;
		// Maps the Google product id back to the shop's IAPType. Ids the shop does not know give
		// Undefined.
		var iapType = ClawShopPurchase.GetIAPTypeForServiceAndProductId (ClawShopPurchase.IAPServiceType.Google, productId);
		
		// Discard unrecognised product ids.
		if (iapType != ClawShopPurchase.IAPType.Undefined)
		{
			GoogleIAB.consumeProduct(productId);
		}
	}

	protected void AndroidConsumePurchaseSucceededEvent(GooglePurchase purchase)
	{
		string productId = purchase.productId;
		var iapType = ClawShopPurchase.GetIAPTypeForServiceAndProductId (ClawShopPurchase.IAPServiceType.Google, productId);
		
		// Discard unrecognised product ids.
		if (iapType != ClawShopPurchase.IAPType.Undefined)
		{
			GainRepairKitsFromIAPType(iapType);
			PartyAdwaysSendPaymentAndroid (purchase.productId);
		}
	}
	private void AndroidQueryInventoryFailedEvent(string error)
	{
	}
	#endregion

	#region Facebook
	protected void InitFacebook()
	{
		// init event handlers
		FacebookManager.sessionOpenedEvent += FacebookConditionsUpdate;
		// Both failure events go through the P31Error adapter, so success and failure end in the
		// same FacebookConditionsUpdate call.
		FacebookManager.loginFailedEvent += FacebookConditionsUpdateActionP31Error;
		FacebookManager.reauthorizationSucceededEvent += FacebookConditionsUpdate;
		FacebookManager.reauthorizationFailedEvent += FacebookConditionsUpdateActionP31Error;
		
		FacebookAndroid.init(true);
		
		// Requests the current access token at start-up, right after init.
		FacebookAndroid.getAccessToken();
	}

	public void OnClickFacebookButton()
	{
		// Facebook login is skipped while a Play Games sign-in is in progress.
		if (false == attemptingGPGSSignIn_)
		{
			bool readPermission = FacebookAndroid.getSessionPermissions().Contains("email");
			bool publishPermission = FacebookAndroid.getSessionPermissions().Contains("publish_stream");
			bool publishActions = FacebookAndroid.getSessionPermissions().Contains("publish_actions");
			// Publish login is requested if either of the two publish permissions is missing. The
			// email permission is read but not used to decide.
			if (!publishPermission || !publishActions)
			{
				string[] permissions = {"publish_actions", "publish_stream"};
				FacebookAndroid.loginWithPublishPermissions(permissions);
			}
		}
	}

	public void UpdateFacebookTextMenu()
	{
	}

	protected void UpdateFacebookText(bool hasReadPermissions, bool hasPublishPermission, bool hasPublishActions)
	{
		// Caches the three permission flags before the menu update, so the menu can read them.
		hasReadPermissionsCached_ = hasReadPermissions;
		hasPublishPermissionCached_ = hasPublishPermission;
		hasPublishActionsCached_ = hasPublishActions;
		UpdateFacebookTextMenu();
	}

	protected void FacebookConditionsUpdateActionP31ErrorLoginFailedEvent(Prime31.P31Error error)
	{
		FacebookUpdateButtonLabel();
	}

	protected void FacebookConditionsUpdateActionP31ErrorReauthorizationFailedEvent(Prime31.P31Error error)
	{
		FacebookUpdateButtonLabel();
	}
	
	protected void FacebookConditionsUpdateSessionOpenedEvent()
	{
		FacebookUpdateButtonLabel();
	}

	protected void FacebookConditionsUpdateReauthorizationSucceededEvent()
	{
		FacebookUpdateButtonLabel();
	}

	protected void FacebookConditionsUpdateActionP31Error(Prime31.P31Error error)
	{
		FacebookConditionsUpdate();
	}
	
	protected void FacebookConditionsUpdate()
	{
	}

	public void FacebookUpdateButtonLabel()
	{
		// Each flag is a separate query of the session's permission list, which is then passed on
		// as read, publish and actions.
		bool readPermission = FacebookAndroid.getSessionPermissions().Contains("email");
		bool publishPermission = FacebookAndroid.getSessionPermissions().Contains("publish_stream");
		bool publishActions = FacebookAndroid.getSessionPermissions().Contains("publish_actions");
		
		UpdateFacebookText(readPermission, publishPermission, publishActions);
	}

	private void completionHandler(string error, object result)
	{
		if (error != null)
		{
			Debug.LogError(error);
		}
		else
		{
			Prime31.Utils.logObject(result);
		}
	}

	protected void FacebookPostSNSScreenshotUpdate(string update)
	{
		string imagePath = Application.persistentDataPath + "/" + _SocialNetworkScreenshotFilename;
		// File.ReadAllBytes throws if the screenshot file does not exist, so TakeSNSScreenshot
		// must have written it first.
		byte[] bytes = System.IO.File.ReadAllBytes(imagePath);
		// The result or error comes back through completionHandler, which only logs it.
		Facebook.instance.postImage(bytes, update, completionHandler);
	}

	public void FacebookButtonContextSensitiveAction(string link, string name, string picture, string caption, string description)
	{
		FacebookShare(link, name, picture, caption, description);
	}

	public void PreviewFacebookPost()
	{
		// The mode is set before the window opens, so the check window knows which network's
		// callback to run.
		ClawWindowController.Instance_.SNSCheckMode_ = ClawWindowController.SNSCheckMode.Facebook;
		ClawWindowController.Instance_.OpenWindow(ClawWindowController.WindowState.SNSCheck);
	}

	// If there is text input from the SNS input form
	public void FacebookTextInputCallback()
	{
		// Copies the text from the SNS input form and posts it with the screenshot.
		_postText = ClawWindowController.Instance_.SNSInputText_;
		FacebookPostSNSScreenshotUpdate(_postText);
	}


	public void FacebookShare(string link, string name, string picture, string caption, string description)
	{
		// Each argument is sent under its share dialog key, and null values are passed through
		// unchanged.
		var dict = new Dictionary<string, object>()
		{
			{"link", link},
			{"name", name},
			{"picture", picture},
			{"caption", caption},
			{"description", description}
		};
		
		FacebookCombo.showFacebookShareDialog(dict);
	}
	#endregion

	#region Twitter
	protected void InitTwitter()
	{
		TwitterCombo.init(TwitterConsumerKey_, TwitterConsumerSecret_);
		// Both login success and failure refresh the Twitter options button, so it matches the
		// login state after each attempt.
		TwitterManager.loginSucceededEvent += TwitterLoginSucceeded;
		TwitterManager.loginFailedEvent += TwitterLoginFailed;
	}
	
	private void TwitterLoginSucceeded(string username)
	{
		UpdateTwitterMenu();
	}
	
	private void TwitterLoginFailed(string error)
	{
		UpdateTwitterMenu();
	}

	public void AttemptTwitterLogin()
	{
		TwitterCombo.showLoginDialog();
	}

	public void AttemptTwitterLogout()
	{
		TwitterCombo.logout();
	}

	public void AttemptLoginToTwitterIfNotLoggedIn()
	{
		if (!IsUserLoggedIntoTwitter())
		{
			AttemptTwitterLogin();
		}
	}

	public void UpdateTwitterMenu()
	{
		if (null != ClawMenuController.Instance_)
		{
			// The button is enabled only while logged out, so it works as a login prompt.
			ClawMenuController.Instance_.OptionsTwitterButtonIsEnabled_ = !IsUserLoggedIntoTwitter ();
		}
	}

	public bool IsUserLoggedIntoTwitter()
	{
		return TwitterCombo.isLoggedIn ();
	}
	
	public string UserLoggedInTwitterUsername()
	{
		return TwitterCombo.loggedInUsername ();
	}

	
	// Used to determine where the user is sent everytime the SNS Twitter button is pressed
	public void TwitterButtonContextSensitiveAction()
	{
		// A logged-out user goes to login first. Only a logged-in user reaches the post preview.
		if (!IsUserLoggedIntoTwitter())
		{
			AttemptTwitterLogin();
		}
		else
		{
			PreviewTwitterPost();
		}
	}

	public void PreviewTwitterPost()
	{
		ClawWindowController.Instance_.SNSCheckMode_ = ClawWindowController.SNSCheckMode.Twitter;
		ClawWindowController.Instance_.OpenWindow(ClawWindowController.WindowState.SNSCheck);
	}

	
	// If there is text input from the SNS input form
	public void TwitterTextInputCallback()
	{
		_postText = ClawWindowController.Instance_.SNSInputText_;
		TwitterPostSNSScreenshotUpdate(_postText);
	}

	
	// For posting a SNS optional message witha  screenshot
	public void TwitterPostSNSScreenshotUpdate(string update)
	{
		string imagePath = Application.persistentDataPath + "/" + _SocialNetworkScreenshotFilename;
		
		// Returns without posting or reporting anything when the user is not logged in. The image
		// path is built before this check.
		if (!IsUserLoggedIntoTwitter())
		{
			return;
		}
		
		TwitterCombo.postStatusUpdate (update, imagePath);
	}


	// Only posts a message no image
	public void TwitterPostStatusUpdate(string update)
	{
		if (!IsUserLoggedIntoTwitter())
		{
			return;
		}
		
		TwitterCombo.postStatusUpdate(update);
	}
	#endregion

	public void TakeSNSScreenshot()
	{
		// Writes the capture under the shared file name that the Facebook and Twitter posts read
		// back.
		Application.CaptureScreenshot(_SocialNetworkScreenshotFilename);
	}

	#region Flurry
	protected void InitialiseFlurry()
	{
		// The test ads flag also enables Flurry logging. Event handlers are added right after the
		// session starts.
		FlurryAndroid.onStartSession(FlurryAndroidApplicationKey_, FlurryAndroidInitialiseAds_, DEBUG_FLURRY_TEST_ADS_AND_LOGGING_);

		FlurryAndroidManager.adAvailableForSpaceEvent += FlurryAndroidAdAvailableForSpaceEvent;
		FlurryAndroidManager.adNotAvailableForSpaceEvent += FlurryAndroidAdNotAvailableForSpaceEvent;
		FlurryAndroidManager.onAdClosedEvent += FlurryAndroidOnAdClosedEvent;
		FlurryAndroidManager.spaceDidFailToReceiveAdEvent += FlurryAndroidSpaceDidFailToReceiveAdEvent;
		FlurryAndroidManager.spaceDidReceiveAdEvent += FlurryAndroidSpaceDidReceiveAdEvent;
		FlurryAndroidManager.onAdClickedEvent += FlurryAndroidOnAdClickedEvent;
		FlurryAndroidManager.onAdOpenedEvent += FlurryAndroidOnAdOpenedEvent;
	}
	
	private void FlurryAndroidAdAvailableForSpaceEvent(string adSpace)
	{
	}

	private void FlurryAndroidAdNotAvailableForSpaceEvent(string adSpace)
	{
	}

	private void FlurryAndroidOnAdClosedEvent(string adSpace)
	{
	}

	private void FlurryAndroidSpaceDidFailToReceiveAdEvent(string adSpace)
	{
	}

	private void FlurryAndroidSpaceDidReceiveAdEvent(string adSpace)
	{
		// Fetching and displaying are split. The banner is shown only when it arrives, and only if
		// RemoveAds has not run since the fetch.
		if (adDisplayAllowed_)
		{
			FlurryAndroid.displayAd(FlurryBannerAdSpaceName_, lastFlurryAdPlacementRequested_, FlurryBannerAdSize_);
		}
	}

	private void FlurryAndroidOnAdClickedEvent(string adSpace)
	{
	}

	private void FlurryAndroidOnAdOpenedEvent(string adSpace)
	{
	}

	protected static FlurryAdPlacement ConvertAdSpaceToFlurryAdPlacement(AdSpace adBannerSpace)
	{
		FlurryAdPlacement flurryAdTopOrBottom = FlurryAdPlacement.TOP;
		// Only Top and Bottom are mapped. AdSpaces and Undefined keep the TOP default, while the
		// Adfurikun and AdMob converters default to bottom instead.
		switch (adBannerSpace)
		{
		case AdSpace.Top:
			flurryAdTopOrBottom = FlurryAdPlacement.TOP;
			break;
		case AdSpace.Bottom:
			flurryAdTopOrBottom = FlurryAdPlacement.BOTTOM;
			break;
		}

		return flurryAdTopOrBottom;
	}

	protected void FlurryFetchAndDisplayAdBanner(AdSpace adSpace)
	{
		FlurryAdPlacement adPlacement = ConvertAdSpaceToFlurryAdPlacement(adSpace);

		FlurryAndroid.fetchAdsForSpace(FlurryBannerAdSpaceName_, adPlacement);
		// Stored after the fetch so the received-ad event displays the banner at this placement.
		lastFlurryAdPlacementRequested_ = adPlacement;
	}

	protected void FlurryRemoveAds()
	{
		FlurryAndroid.removeAd(FlurryBannerAdSpaceName_);
	}

	#endregion


	#region Adfurikun
	// Note AdfurikunUtility contains all the available banner states calls
	protected void InitialiseAdfurikun()
	{
		// Loads the prefab from Resources, creates an instance, and keeps its AdfurikunUtility
		// component for later banner calls. It also renames the object, dropping the "(Clone)"
		// suffix Unity adds.
		GameObject utilGameObject = GameObject.Instantiate(Resources.Load("Adfurikun/AdfurikunUtility")) as GameObject;
		adfurikunUtility_ = utilGameObject.GetComponent<AdfurikunUtility>();
		utilGameObject.name = "AdfurikunUtility";
	}

	protected static AdfurikunBannerAd.Position ConvertAdSpaceToAdfurikunBannerPosition(AdSpace adBannerSpace)
	{
		AdfurikunBannerAd.Position adfurikunPosition = AdfurikunBannerAd.Position.BOTTOM;
		switch (adBannerSpace)
		{
		case AdSpace.Top:
			adfurikunPosition = AdfurikunBannerAd.Position.TOP;
			break;
		case AdSpace.Bottom:
			adfurikunPosition = AdfurikunBannerAd.Position.BOTTOM;
			break;
		}

		return adfurikunPosition;
	}


	protected void AdfurikunFetchAndDisplayAdBanner(AdSpace adSpace)
	{
		AdfurikunBannerAd.Position adfurikunPosition = ConvertAdSpaceToAdfurikunBannerPosition(adSpace);

		// The Position enum value is used directly as the index into bannerAd and as the
		// showBannerAd argument.
		int positionInt = (int)adfurikunPosition;
		adfurikunUtility_.bannerAd[positionInt].visible = true;
		adfurikunUtility_.showBannerAd(positionInt);
	}

	protected void AdfurikunRemoveAds()
	{
		int topIndex = (int)AdfurikunBannerAd.Position.TOP;
		int bottomIndex = (int)AdfurikunBannerAd.Position.BOTTOM;
		// Both positions are hidden, whichever one was shown, by clearing the visibility flag and
		// calling hide for each.
		adfurikunUtility_.bannerAd[topIndex].visible = false;
		adfurikunUtility_.bannerAd[bottomIndex].visible = false;

		adfurikunUtility_.hideBannerAd(topIndex);
		adfurikunUtility_.hideBannerAd(bottomIndex);
	}
	#endregion

	
	#region AdMob
	protected void InitialiseAdMob()
	{
		string adUnitID = AdMobAdUnitIdAndroid_;
		
		// Creates both banners at start-up with the Android ad unit and hides them at once, so
		// nothing shows until FetchAndDisplayAd is called.
		for (int adSpace = 0; adSpace < AdSpaceCount_; ++adSpace)
		{
			GoogleMobileAds.Api.AdPosition adPosition = ConvertAdSpaceToAdMobAdPosition((AdSpace)adSpace);
			adMobBannerView [adSpace] = new GoogleMobileAds.Api.BannerView (adUnitID, GoogleMobileAds.Api.AdSize.Banner, adPosition);
			adMobBannerView [adSpace].Hide ();
		}
	}
	
	protected static GoogleMobileAds.Api.AdPosition ConvertAdSpaceToAdMobAdPosition(AdSpace adBannerSpace)
	{
		GoogleMobileAds.Api.AdPosition adMobPosition = GoogleMobileAds.Api.AdPosition.Bottom;
		switch (adBannerSpace)
		{
		case AdSpace.Top:
			adMobPosition = GoogleMobileAds.Api.AdPosition.Top;
			break;
		case AdSpace.Bottom:
			adMobPosition = GoogleMobileAds.Api.AdPosition.Bottom;
			break;
		}
		
		return adMobPosition;
	}
	
	protected void AdMobFetchAndDisplayAdBanner(AdSpace adSpace)
	{
		int adSpaceInt = (int)adSpace;
		for (int iterAdSpace = 0; iterAdSpace < AdSpaceCount_; ++iterAdSpace)
		{
			// Only the requested slot is shown and loads a fresh ad request. The other slot is
			// hidden. For example, Top shows and loads view 0 and hides view 1. AdSpaces or
			// Undefined match no index, so both views are hidden.
			if (adSpaceInt == iterAdSpace)
			{
				adMobBannerView [iterAdSpace].Show ();
				
				GoogleMobileAds.Api.AdRequest adRequest = new GoogleMobileAds.Api.AdRequest.Builder().Build();
				adMobBannerView[iterAdSpace].LoadAd(adRequest);
			}
			else
			{
				adMobBannerView [iterAdSpace].Hide ();
			}
		}
	}
	
	protected void AdMobRemoveAds()
	{
		for (int iterAdSpace = 0; iterAdSpace < AdSpaceCount_; ++iterAdSpace)
		{
			adMobBannerView [iterAdSpace].Hide ();
		}
	}
	#endregion

	protected AdSystemType GetCurrentAdSystemType()
	{
		// Fixed to AdMob, so FetchAndDisplayAd only takes the AdMob branch. The Flurry and
		// Adfurikun banner methods run only when called directly.
		return AdSystemType.AdMob;
	}

	public void FetchAndDisplayAd(AdSpace adSpace)
	{
		switch (GetCurrentAdSystemType())
		{
		case AdSystemType.Flurry:
			FlurryFetchAndDisplayAdBanner(adSpace);
			break;
		case AdSystemType.Adfurikun:
			AdfurikunFetchAndDisplayAdBanner(adSpace);
			break;
		case AdSystemType.AdMob:
			AdMobFetchAndDisplayAdBanner(adSpace);
			break;
		}
		// Set after the dispatch and cleared by RemoveAds. The Flurry received-ad event checks it
		// before displaying.
		adDisplayAllowed_ = true;
	}

	public void FetchAndDisplayTopAd()
	{
		FetchAndDisplayAd(AdSpace.Top);
	}

	public void RemoveAds()
	{
		// The flag is cleared first so a late Flurry ad is not shown. Every ad system is then
		// cleared, not just the active one.
		adDisplayAllowed_ = false;
		FlurryRemoveAds();
		AdfurikunRemoveAds();
		AdMobRemoveAds();
	}


	#region PartyAdways
	protected void InitialisePartyAdways()
	{
		// Uses the Android app id and key.
		Partytrack.start (PartyAdwaysAppIdAndroid_, PartyAdwaysAppKeyAndroid_);
	}

	protected void PartyAdwaysSendPaymentAndroid(string purchaseProductId)
	{
		GoogleSkuInfo sku = FindGoogleSkuInfoForProductId (purchaseProductId);
		// The sku is looked up again to get its title, currency and micro price. For example,
		// "120000000" micros divided by one million reports 120.0.
		double priceDoubleCorrect = double.Parse(sku.priceAmountMicros) / PriceMicrosNormaliseDivisor_;
		
		Debug.Log ("priceDoubleCorrect: " + priceDoubleCorrect.ToString());
		
		// Reports a quantity of 1, matching one consumed purchase.
		Partytrack.sendPayment (sku.title, 1, sku.priceCurrencyCode, priceDoubleCorrect);
	}

	protected void PartyAdwaysSendPaymentiOS(string purchaseProductId)
	{
	}
	#endregion
}
