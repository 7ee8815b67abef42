/*
 * Wraps MediabrixPlugin to load and show one incentivised video ad. It is a single instance kept
 * across scene loads. Initialisation starts only once the config holds both an app ID and a server
 * ID. NewConfigLoaded retries it if the config arrives later. OnStarted marks the controller
 * active and fetches the first ad if the ad interval is nonzero and video ads are enabled. Plugin
 * callbacks track whether an ad is available. Audio is paused from OnAdShown until OnAdClosed.
 */
using UnityEngine;

public class ReceptivControllerScript : MonoBehaviour, MediaBrixAdEvents
{

#region SINGLETON ACCESS

	public static ReceptivControllerScript instance { get; private set; }

	public bool isActive { get; private set; }

	public bool fetchingIncentivisedAd { get; private set; }

	void Awake()
	{
		if( instance != null )
		{
			Destroy( gameObject );
			return;
		}
		instance = this;
		// The object name is fixed here, and the object is kept across scene loads.
		name = "ReceptivControllerScript";

		DontDestroyOnLoad( gameObject );
	}

#endregion // SINGLETON ACCESS
	

	void Start()
	{
		Initialise();
	}
	
	void Update()
	{
	}

	private bool initialising = false;

	void Initialise()
	{
		if( initialising == false &&
			isActive == false &&
			DramemexConfigControllerScript.instance &&
			string.IsNullOrEmpty( DramemexConfigControllerScript.instance.ReceptivAppID() ) == false &&
			string.IsNullOrEmpty( DramemexConfigControllerScript.instance.ReceptivServerID() ) == false )
		{
			// Set before calling Initialize so repeated calls do nothing while the plugin starts
			// up. OnStarted clears it.
			initialising = true;

			MediabrixPlugin.SetVerbose( false );
			MediabrixPlugin.Resume();
			MediabrixPlugin.Initialize( DramemexConfigControllerScript.instance.ReceptivServerID(), DramemexConfigControllerScript.instance.ReceptivAppID(), this );
		}
	}

	public void NewConfigLoaded()
	{
		if( isActive == false && initialising == false )
		{
			Initialise();
		}
	}


	public void FetchIncentivisedAd()
	{
		// The fetching flag prevents overlapping loads. Either OnAdReady or OnAdUnavailable clears
		// it.
		if( isActive == false ||
			fetchingIncentivisedAd == true ||
			string.IsNullOrEmpty( DramemexConfigControllerScript.instance.ReceptivZoneID() ) == true )
		{
			return;
		}

		fetchingIncentivisedAd = true;

		MediabrixPlugin.Load( DramemexConfigControllerScript.instance.ReceptivZoneID() );
	}

	void OnApplicationPause( bool pauseStatus )
	{
		if( pauseStatus == true )
		{
			MediabrixPlugin.Pause();
		}
		else
		{
			MediabrixPlugin.Resume();
		}
	}


	private bool adAvailable = false;

	public bool IsAvailable()
	{
		return adAvailable;
	}

	public void Show()
	{
		// A deferred reward left from an earlier ad is dropped before each show.
		postReward = false;

		MediabrixPlugin.Show( DramemexConfigControllerScript.instance.ReceptivZoneID() );
	}


	////// RECEPTIV CALLBACKS

	public void OnStarted( string status )
	{
		isActive = true;
		initialising = false;
		if( DramemexConfigControllerScript.instance.AdInterval() != 0 && DramemexConfigControllerScript.instance.VideoAdsEnabled() )
		{
			FetchIncentivisedAd();
		}
	}

	public void OnAdReady( string target )
	{
		fetchingIncentivisedAd = false;
		adAvailable = true;
	}
	
	public void OnAdUnavailable( string target )
	{
		fetchingIncentivisedAd = false;
		adAvailable = false;
	}
	
	public void OnAdShown( string target )
	{
		AudioListener.pause = true;
	}
	
	private bool postReward = false;

	public void OnAdRewardConfirmation( string target )
	{
		// If AdControllerScript reports a fullscreen ad on screen, the reward is held back and
		// paid in OnAdClosed instead of now.
		if( AdControllerScript.instance.IsDisplayingFullscreenAd() == true )
		{
			postReward = true;
		}
		else
		{
			AdControllerScript.instance.RewardVideoAd();
			postReward = false;
		}
	}
	
	public void OnAdClicked( string target )
	{
	}
	
	public void OnAdClosed( string target )
	{
		// On close the ad is marked as gone and the next one is requested at once. Any deferred
		// reward is paid only after IncentivisedAdFinished.
		adAvailable = false;
		FetchIncentivisedAd();
		AdControllerScript.instance.IncentivisedAdFinished();

		if( postReward == true )
		{
			AdControllerScript.instance.RewardVideoAd();
			postReward = false;
		}

		AudioListener.pause = false;
	}
}
