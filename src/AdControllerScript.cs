using UnityEngine;

/// <summary>
/// Single persistent controller that picks one ad backend and tracks whether a fullscreen or
/// rewarded ad is showing, so ads never overlap.
/// </summary>
public class AdControllerScript : MonoBehaviour {

	public enum EAdSystem{
		None,
		Editor,
		Heyzap,
		AppLovinExclusive
	}
	public enum ERewardType{
		Tokens,
		Continue
	}

	// Static instance
	public static AdControllerScript instance {get; private set;}
	public EAdSystem adSystem { get; private set; }
	
	ReceptivControllerScript receptivAds; // Receptiv ad controller
	
	bool bannerAdsEnabled = false; // should banner ads be displayed
	bool suspendAllAdvertising = false; // Should we display any ads or should they be suspended
	bool fullscreenAdDisplaying = false; // If a fullscreen ad is currently running
	bool incentivisedAdDisplaying = false; // If a incentivised ad is currently running
	bool fetchingIncentivisedAd = false;
	bool fetchingInterstitialAd = false;
	Heyzap.HZBannerShowOptions bannerShowOptions = new Heyzap.HZBannerShowOptions();
	ERewardType rewardType;
	public int rewardForVideoAd = 20;
	
	bool receptivAdPlaying = false;
	bool firstBannerLoaded = false;
	bool showBannerAfterAd = false;
	bool appLovinRewardValid = false;
	public string advertisingId { get; private set;} // Unique ID for tracking ad stats
	public bool trackingEnabled { get; private set; }
	
	// Use this for initialization
	void Awake () {
		
		// Duplicates from reloaded scenes destroy themselves so the first instance and its
		// listeners stay.
		if (instance != null){
			Destroy (gameObject);
			return;
		}
	    instance = this;

		advertisingId = string.Empty;
		trackingEnabled = false;

		// Without the config object the defaults stay: 20 reward and adSystem None.
		if (ConfigCommonScript.instance != null){
			rewardForVideoAd = ConfigCommonScript.instance.rewardForVideoAd;
			adSystem = ConfigCommonScript.instance.adSystem;
		}
		
		DontDestroyOnLoad(gameObject);
	}
	
	void Start(){
		
		// Prevent display ads while testing in the editor
		if (Application.isEditor){
			// In the editor the ad system is forced to Editor, which suspends ads and grants video
			// rewards at once.
			advertisingId = "UnityEditor";
			trackingEnabled = true;
			
			adSystem = EAdSystem.Editor;
		}
		else{
			// Runs async; advertisingId stays empty until the callback, and any error is ignored.
			Application.RequestAdvertisingIdentifierAsync(
				(string advertisingIdIn, bool trackingEnabledIn, string error) =>
				{
					advertisingId = advertisingIdIn;
					trackingEnabled = trackingEnabledIn;
				});
		}
		
		switch (adSystem){
			case EAdSystem.None:
			case EAdSystem.Editor:
				SuspendAllAdvertising(true);
				break;
			case EAdSystem.Heyzap:
				InitialiseHeyzap();
				break;
			case EAdSystem.AppLovinExclusive:
				InitialiseAppLovin();
				break;
		}

		// An ad interval of 0 turns off all fullscreen ads, so nothing is fetched.
		if (DramemexConfigControllerScript.instance.AdInterval() != 0){
			// Prepare interstitial ads
			FetchInterstitialAd();
			
			// Prepare video rewards ads
			if (DramemexConfigControllerScript.instance.VideoAdsEnabled()){
				FetchIncentivisedAd();
			}
		}

	}

	// Setup app lovin
	void InitialiseAppLovin(){
		// Set up SDK
		AppLovin.SetSdkKey(DramemexConfigControllerScript.instance.GetProductString("applovinkey", "YOUR_APPLOVIN_SDK_KEY"));
		SuspendAllAdvertising(SaveDataScript.instance.GetNoAds());
		// Events come back by name to this object, into onAppLovinEventReceived.
		AppLovin.SetUnityAdListener(name);
		AppLovin.InitializeSdk();
	}
	// Setup Heyzap
	void InitialiseHeyzap(){
		
		receptivAds = GetComponent<ReceptivControllerScript>();
		
		// We have to re-initialise as the version of the plugin built into the demo isn't exported in the parse proper code
		AppLovin.SetSdkKey(DramemexConfigControllerScript.instance.GetProductString("applovinkey", "YOUR_APPLOVIN_SDK_KEY"));
		Heyzap.HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);
		
		bannerShowOptions.Position = "bottom";
		// Saved no-ads is applied before the listeners, so suspension is in place first.
		SuspendAllAdvertising(SaveDataScript.instance.GetNoAds());
		CreateHeyzapListeners();
		
		// Disable any extra logs that people don't need
		if (!Debug.isDebugBuild){
			Heyzap.HeyzapAds.HideDebugLogs();
			Heyzap.HeyzapAds.HideThirdPartyDebugLogs();
		}
		
	}
	
	void CreateHeyzapListeners(){
		
		Heyzap.HZInterstitialAd.AdDisplayListener adDisplayListener = delegate (string adState, string adTag){
			if (adState.Equals("show")){
				InterstitialAdStarted();
			}
			if(adState.Equals("hide")){
				InterstitialAdFinished();
			}
			if(adState.Equals("click")){
				FlurryControllerScript.instance.LogEvent("ClickedInterstitialAd");
			}
			if(adState.Equals("failed")){
				InterstitialAdFinished();
			}
			if(adState.Equals("available")){ //this event is fired after the ad is loaded and available to display
				
			}
			if(adState.Equals("fetch_failed")){
				
			}
			if(adState.Equals("audio_starting")){
				AudioListener.pause = true;
			}
			if(adState.Equals("audio_finished")){
				AudioListener.pause = false;
			}
		};
		Heyzap.HZInterstitialAd.SetDisplayListener(adDisplayListener);
		
		Heyzap.HZIncentivizedAd.AdDisplayListener incentLis = delegate (string adState, string adTag){
			if (adState.Equals("show")){
				IncentivisedAdStarted();
				// Showing clears the fetch flag so a later fetch is not blocked.
				fetchingIncentivisedAd = false; // We know an ad is currently showing so we don't need to fetch one
			}
			if(adState.Equals("hide")){
				IncentivisedAdFinished();
				// Marks a fetch as running after hide, so FetchIncentivisedAd returns at once
				// until "available" clears it.
				fetchingIncentivisedAd = true;
			}
			if(adState.Equals("incentivized_result_complete")){
				RewardVideoAd();
			}
			if(adState.Equals("incentivized_result_incomplete")){
				
			}
			if(adState.Equals("click")){
				FlurryControllerScript.instance.LogEvent("ClickedVideoAd");
			}
			if(adState.Equals("failed")){
				FlurryControllerScript.instance.LogEvent("IncentivisedAdFailed");
				IncentivisedAdFinished();
				fetchingIncentivisedAd = false;
				FetchIncentivisedAd();
			}
			if(adState.Equals("available")){
				fetchingIncentivisedAd = false;
			}
			if(adState.Equals("fetch_failed")){
				// Stays true after a failed fetch, which blocks FetchIncentivisedAd until a later
				// "available" or "show" clears it.
				fetchingIncentivisedAd = true;
			}
			if(adState.Equals("audio_starting")){
				AudioListener.pause = true;
			}
			if(adState.Equals("audio_finished")){
				AudioListener.pause = false;
			}
		};
		Heyzap.HZIncentivizedAd.SetDisplayListener(incentLis);
		
		Heyzap.HZBannerAd.AdDisplayListener bannerLis = delegate (string adState, string adTag){
			if (adState == "loaded"){
				if (!firstBannerLoaded){
					// A first banner loaded while ads are blocked is removed and brought back when
					// the next fullscreen ad ends.
					if (suspendAllAdvertising || fullscreenAdDisplaying || incentivisedAdDisplaying || !DramemexConfigControllerScript.instance.BannerAdsEnabled()){
						Heyzap.HZBannerAd.Destroy();//No point in showing a banner over a store
						showBannerAfterAd = true; 
						return; // The first banner still counts as not loaded
					}
				}
				firstBannerLoaded = true;
			}
			if (adState == "error"){
				bannerAdsEnabled = false;
				// Destroys the banner only if none has loaded yet; later errors keep the old one.
				if (!firstBannerLoaded)
					Heyzap.HZBannerAd.Destroy();
			}
			if (adState == "click"){
				FlurryControllerScript.instance.LogEvent("ClickedBannerAd");
			}
		};
		Heyzap.HZBannerAd.SetDisplayListener(bannerLis);
		
	}

	// When app lovin triggers an event
	void onAppLovinEventReceived(string adState){

		if (adState.Equals("DISPLAYEDINTER")){
			AudioListener.pause = true;
		}else if(adState.Equals("HIDDENINTER")){
			AudioListener.pause = false;
			InterstitialAdFinished();
			
			// Automatically prepare for an interstitial video ad
			FetchInterstitialAd();
		}else if(adState.Equals("LOADEDINTER")){			
			fetchingInterstitialAd = false;
		}else if(string.Equals(adState, "LOADINTERFAILED")){			
			fetchingInterstitialAd = false;
		}else if(adState.Equals("REWARDAPPROVED")){
			// The reward is only granted on HIDDENREWARDED, and only if approval came and nothing
			// later cleared it.
			appLovinRewardValid = true;
		}else if(adState.Equals("REWARDREJECTED")){
			appLovinRewardValid = false;
		}else if(adState.Equals("REWARDTIMEOUT")){
			appLovinRewardValid = false;
		}else if(adState.Equals("USERCLOSEDEARLY")){
			appLovinRewardValid = false;
		}else if(adState.Equals("LOADEDREWARDED")){
			fetchingIncentivisedAd = false;
		}else if(adState.Equals("LOADREWARDEDFAILED")){
			fetchingIncentivisedAd = false;
		}else if(adState.Equals("DISPLAYEDREWARDED")){
			AudioListener.pause = true;
		}else if(adState.Equals("HIDDENREWARDED")){
			IncentivisedAdFinished();
			
			// The next ad is fetched before the reward is granted.
			FetchIncentivisedAd();
			
			if (appLovinRewardValid){
				RewardVideoAd();
			}

			AudioListener.pause = false;
		}else if(adState.Equals("VIDEOBEGAN")){
		}else if(adState.Equals("VIDEOSTOPPED")){
		}else if(adState.Equals("CLICKED")){
			FlurryControllerScript.instance.LogEvent("ClickedAppLovinAd");
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	// Reward the player for the video ad they watched
	public void RewardVideoAd(){
		// receptivAdPlaying is set only by DisplayVideoAd, so this reports the last ad started
		// that way.
		if (receptivAdPlaying)
			FlurryControllerScript.instance.LogEventWithParameters("RewardReceptivVideoAd", "Type", rewardType.ToString());
		else
			FlurryControllerScript.instance.LogEventWithParameters("RewardVideoAd", "Type", rewardType.ToString());

		// Handle each reward type
		switch (rewardType){
			case ERewardType.Tokens:
				GameControllerScript.instance.AwardTokens(DramemexConfigControllerScript.instance.VideoReward(), string.Empty, true);
				break;
			case ERewardType.Continue:
				GameControllerScript.instance.ContinueGame();
				break;
		}
	}

	// Toggle whether banner ads are enabled or not
	public void EnableBannerAds(bool enable){

		// Repeat calls with the same value do nothing, so SDK show and hide are not called again.
		if (enable == bannerAdsEnabled)
			return;

		bannerAdsEnabled = enable; // Store value

		// Load banner ad to container
		switch (adSystem){
			case EAdSystem.Heyzap:
				if (enable && !suspendAllAdvertising && DramemexConfigControllerScript.instance.BannerAdsEnabled())
					Heyzap.HZBannerAd.ShowWithOptions(bannerShowOptions);
				else
					Heyzap.HZBannerAd.Hide();
				break;
			case EAdSystem.AppLovinExclusive:
				if (enable && !suspendAllAdvertising && DramemexConfigControllerScript.instance.BannerAdsEnabled())
					AppLovin.ShowAd(-10000f, -50000f);
				else
					AppLovin.HideAd();
				break;
		}

	}
	
	// Suspend all advertising (no advertising can be shown if this is true
	public void SuspendAllAdvertising(bool suspend){
		
		// Unsuspending is refused while the player owns no-ads, so it cannot bring ads back.
		if (!suspend && SaveDataScript.instance.GetNoAds()){
			return;
		}
		
		suspendAllAdvertising = suspend; // Store

		switch (adSystem){
			case EAdSystem.Heyzap:
				if (suspendAllAdvertising){ // Suspend
					if (bannerAdsEnabled) // Hide Banner
						Heyzap.HZBannerAd.Hide();
				}
				else{ // Unsuspend
					if (bannerAdsEnabled && DramemexConfigControllerScript.instance.BannerAdsEnabled()){ // Show Banner
						Heyzap.HZBannerAd.ShowWithOptions(bannerShowOptions);
					}
				}
				break;
			case EAdSystem.AppLovinExclusive:
				if (suspendAllAdvertising){ // Suspend
					if (bannerAdsEnabled) // Hide Banner
						AppLovin.HideAd();
				}
				else{ // Unsuspend
					if (bannerAdsEnabled && DramemexConfigControllerScript.instance.BannerAdsEnabled()){ // Show Banner
						AppLovin.ShowAd(-10000f, -50000f);
					}
				}
				break;
		}

	}

	// Display an interstitial ad
	public bool DisplayInterstitialAd(){

		// Refuses while any fullscreen ad runs, so ads never stack.
		if (suspendAllAdvertising || DramemexConfigControllerScript.instance.AdInterval() == 0 || !DramemexConfigControllerScript.instance.InterstitialAdsEnabled() || fullscreenAdDisplaying || incentivisedAdDisplaying){
			return false;
		}

		switch (adSystem){
			case EAdSystem.Heyzap:
				if (Heyzap.HZInterstitialAd.IsAvailable()){
					FlurryControllerScript.instance.LogEvent("DisplayInterstitialAd");
					// The flags are set before showing so a re-entrant call sees the ad as
					// running.
					InterstitialAdStarted();
					Heyzap.HZInterstitialAd.Show();
					return true;
				}
				break;
			case EAdSystem.AppLovinExclusive:
				if (AppLovin.HasPreloadedInterstitial()){
					FlurryControllerScript.instance.LogEvent("DisplayInterstitialAd");
					InterstitialAdStarted();
					AppLovin.ShowInterstitial();
					return true;
				}
				else{
					FetchInterstitialAd(); // Fetch another one to show later (we know we don't have one because we already checked whether or not it had preloaded)
				}
				break;
		}
		return false;
	}

	// Display a video ad for a reward
	public bool DisplayVideoAd(ERewardType reward){
		// Unlike interstitials, suspendAllAdvertising does not block rewarded videos, so they
		// still work with no-ads.
		if (DramemexConfigControllerScript.instance.AdInterval() == 0 || !DramemexConfigControllerScript.instance.VideoAdsEnabled() || fullscreenAdDisplaying || incentivisedAdDisplaying){
			return false;
		}

		// Stored before showing; callbacks read it when granting the reward.
		rewardType = reward;

		switch (adSystem){
			case EAdSystem.Editor:
				// The editor grants the reward at once without any ad.
				RewardVideoAd();
				return true;
			case EAdSystem.Heyzap:
				// Receptiv is tried first; Heyzap is used only if it has nothing.
				if (receptivAds.IsAvailable()){ 
					FlurryControllerScript.instance.LogEventWithParameters("DisplayVideoAdReceptiv", "Type", rewardType.ToString());
					receptivAdPlaying = true;
					
					// Show for tokens
					IncentivisedAdStarted();
					receptivAds.Show();
					return true;
				}
				else if (Heyzap.HZIncentivizedAd.IsAvailable()){ 
					FlurryControllerScript.instance.LogEventWithParameters("DisplayVideoAd", "Type", rewardType.ToString());
					receptivAdPlaying = false;
					
					// Show for tokens
					IncentivisedAdStarted();
					Heyzap.HZIncentivizedAd.Show();
					return true;
				}
				break;
			case EAdSystem.AppLovinExclusive:
				if (AppLovin.IsIncentInterstitialReady()){ 
					FlurryControllerScript.instance.LogEventWithParameters("DisplayVideoAd", "Type", rewardType.ToString());
					receptivAdPlaying = false;
					
					// Show for tokens
					appLovinRewardValid = false;
					IncentivisedAdStarted();
					AppLovin.ShowRewardedInterstitial();
					return true;
				}
				break;
		}

		return false;
	}
	// Can we show a video ad
	public bool VideoAdReady(){

		if (DramemexConfigControllerScript.instance.AdInterval() == 0 || !DramemexConfigControllerScript.instance.VideoAdsEnabled()){
			return false;
		}

		if (incentivisedAdDisplaying)
			return false;

		switch (adSystem){
			case EAdSystem.Editor:
				return true;
			case EAdSystem.Heyzap:
				// Both providers are checked and fetched, so a miss also starts a new load.
				bool receptivAdsAvailable = receptivAds.IsAvailable();
				if (!receptivAdsAvailable){
					receptivAds.FetchIncentivisedAd();
				}
				bool heyzapAdsAvailable = Heyzap.HZIncentivizedAd.IsAvailable();
				if (!heyzapAdsAvailable){
					FetchIncentivisedAd();
				}
				
				return heyzapAdsAvailable || receptivAdsAvailable;
			case EAdSystem.AppLovinExclusive:
				bool ready = AppLovin.IsIncentInterstitialReady();
				if (!ready){
					FetchIncentivisedAd();
				}
				
				return ready;
		}
		return false;
	}
	// Fetch an incentivised ad
	void FetchIncentivisedAd(){

		// Only one fetch at a time; the flag is cleared by the load or fail events.
		if (fetchingIncentivisedAd)
			return;

		switch (adSystem){
			case EAdSystem.Heyzap:
				fetchingIncentivisedAd = true;
				Heyzap.HZIncentivizedAd.Fetch();
				break;
			case EAdSystem.AppLovinExclusive:
				fetchingIncentivisedAd = true;
				AppLovin.LoadRewardedInterstitial();
				break;
		}
	}
	// Fetch an interstitial ad
	void FetchInterstitialAd(){
		if (fetchingInterstitialAd)
			return;

		// Only AppLovin needs an explicit preload; for Heyzap this does nothing.
		switch (adSystem){
			case EAdSystem.AppLovinExclusive:
				fetchingInterstitialAd = true;
				AppLovin.PreloadInterstitial();
				break;
		}
	}

	// Is a fullscreen ad being displayed
	public bool IsDisplayingFullscreenAd(){
		return fullscreenAdDisplaying;
	}

	// An Interstitial ad was started
	void InterstitialAdStarted(){
		fullscreenAdDisplaying = true;
		incentivisedAdDisplaying = false;
	}
	// An Interstitial ad finished
	void InterstitialAdFinished(){
		fullscreenAdDisplaying = false;
		incentivisedAdDisplaying = false;
		
		// Restores the banner that the first-load handler removed.
		if (showBannerAfterAd){
			// Does nothing if no-ads was bought in the meantime.
			SuspendAllAdvertising(false);
			showBannerAfterAd = false;
		}
	}

	// An Incentivised ad was started
	void IncentivisedAdStarted(){
		fullscreenAdDisplaying = true;
		incentivisedAdDisplaying = true;
	}
	// An Incentivised ad was finished or cancelled
	public void IncentivisedAdFinished(){
		fullscreenAdDisplaying = false;
		incentivisedAdDisplaying = false;
		
		if (showBannerAfterAd){
			SuspendAllAdvertising(false);
			showBannerAfterAd = false;
		}
	}
}
