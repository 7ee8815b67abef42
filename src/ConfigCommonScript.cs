/*
 * Holds the project's inspector settings and starts the shared services. The first instance
 * persists across scenes, caps the frame rate at 60, keeps logging on only in debug builds, and
 * builds the store and social links from the app IDs. It then adds the save, social, purchase, ad,
 * analytics, download and background-load components to its own object. With Skillz support on, it
 * clones the delegate prefab while inactive, sets its game ID and environment, and only then
 * activates it. Start loads the shared scene asynchronously if no game controller exists yet.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class ConfigCommonScript : MonoBehaviour
{
	
	/// <summary>
	/// None skips the Skillz setup in Awake; any other value creates the delegate.
	/// </summary>
	public enum ESkillzSupport
	{
		None,
		Exclusive
	}
	//-----------------------------------------------------------//
	[Header("Skillz")]
	public int skillzGameID;
	public ESkillzSupport skillzSupport;
	public SkillzSDK.Environment skillzEnvironment;
	public GameObject skillzDelegatePrefab;
	public bool defaultBannerOnFirstPlay=false;
	public Sprite dramemexButtonOverride;
	public bool enablePauseFunction=false;
	public Sprite[] backgroundTextures;
    [Header("Lighting")]
	public bool useGameSceneAmbient;   
	public bool enableTokensForContinue;
    //-----------------------------------------------------------//
	[Header("IAP")]
	[Tooltip("First product should be no ads")]
	public Sprite iapNoAdsImage;
	public string androidIABPublicKey;
	public string[] productIDs;
	public bool[] productConsumable;
	public bool[] productRemoveAds;
	public int[] productAwardTokens;
	//-----------------------------------------------------------//
	[Header("Shop")]
	public Sprite shopButtonImage;
	public string[] names;
	public int[] prices;
	public Sprite[] images;
	public string[] ids;
	public string[] linkedToIAP;
	public string defaultItem;
	public bool tickAllUnlockedItems;
	public bool unlockAllItemsWithNoAds;
	
	//-----------------------------------------------------------//
	[Header("Menus")]
	public Sprite gameLogo;
	public Sprite startButtonImage;
	public Font customFont;
	public Font ingameFont;
	public Font continueFont;
	
	//-----------------------------------------------------------//  
	[Header("Audio")]
	public AudioClip titleMusic;
	public AudioClip ingameMusic;
	public AudioClip startupMusic;
	public AudioClip overrideTokenSound;
	//-----------------------------------------------------------//
	[Header("Seasonal")]
	public bool supportChristmasCountdown;
	//-----------------------------------------------------------//
	//GENERAL
	[Header("General")]
	public string iosAppID = string.Empty;
	public string androidBundleID = string.Empty;
	public string facebookAppID = string.Empty;
	
	//-----------------------------------------------------------//
	//FLURRY
	[Header("Flurry")]
	public string iosApplicationKey = string.Empty;
	public string iosApplicationKeyDebug = string.Empty;
	public string androidApplicationKey = string.Empty;
	public string androidApplicationKeyDebug = string.Empty;
	
	//-----------------------------------------------------------//
	//APP STORE STATS//
	[Header("Social")]
	public string iosLeaderboardName = string.Empty;	
	public string androidLeaderboardName = string.Empty;	
	
	public string[] androidAchievementIds = new string[]{"0","0","0","0","0"};


	
	//-----------------------------------------------------------//
	//SHARE
	public string preScoreShareText = string.Empty;
	public string postScoreShareText = string.Empty;
	public string iosShareTitle = string.Empty;	
	public string facebookInviteLink = string.Empty;  

	//-----------------------------------------------------------//
	//DRAMEMEX SPECIFIC STUFF//
	[Header("Dramemex Config")]
	public string iosDramemexID="noads";	
	public string androidDramemexID="noads";	
	public string desktopDramemexID="noads";	

	public bool defaultVideoEnabled=true;
	public int defaultAdInterval=3;

	public bool enableDramemexButton=true;
	
	//-----------------------------------------------------------//
	//AD SYSTEM
	public AdControllerScript.EAdSystem adSystem=AdControllerScript.EAdSystem.Heyzap;
	//-----------------------------------------------------------//
	//BACKGROUND//
	[Header("Backgrounds")]
	public bool enableDefaultBackgrounds=true;



	//-----------------------------------------------------------//
	[Header("Rewards")]
	public int rewardForVideoAd=20; 
	public int defaultTokensForContinue=20;

	//-----------------------------------------------------------//
	//MISC
	public Vector3 scorePositionOverride=Vector3.zero;
	public Vector3 bestPositionOverride=Vector3.zero;

	public float musicVolume=1.0f;


	public static ConfigCommonScript instance{ get; private set; }
	/// <summary>
	/// The link properties have private setters and are assigned only in CustomiseStrings, so they
	/// stay null until this object's Awake has run.
	/// </summary>
	public string iosDramemexGamesLink{ get; private set; }
	public string androidDramemexGamesLink{ get; private set; }

	public string iosShareLink{ get; private set; }
	public string iosRateLink{ get; private set; }

	public string androidShareLink{ get; private set; }
	public string androidRateLink{ get; private set; }

	public string facebookLink{ get; private set; }
	public string twitterLink{ get; private set; }

	public string twitterAppLink{ get; private set; }

	void Awake ()
	{
		// A duplicate destroys itself and returns before adding any components, so each service is
		// created only once.
		if (instance != null) {
			Destroy(this.gameObject);
			return;
		} else {
			instance=this;
		}

		DontDestroyOnLoad(this.gameObject);
        		
		Application.targetFrameRate=60;

		// Logging through the default logger is on in debug builds and off in release builds.
		Debug.logger.logEnabled=Debug.isDebugBuild;
       	
		// The links are built before the components are added, so a component that reads them in
		// its own Awake finds them already set.
		CustomiseStrings();

        // All the service components live on this persistent object and survive scene changes with
        // it.
        gameObject.AddComponent<SaveDataScript>();
		gameObject.AddComponent<FacebookControllerScript>();
		gameObject.AddComponent<IAPControllerScript>();
		gameObject.AddComponent<AdControllerScript>();
		gameObject.AddComponent<MediabrixPlugin>();
		gameObject.AddComponent<ReceptivControllerScript>();
		gameObject.AddComponent<FlurryControllerScript>();
		gameObject.AddComponent<DramemexConfigControllerScript>();
		gameObject.AddComponent<DownloadManagerScript>();
		gameObject.AddComponent<BackgroundLoadManagerScript>();

		//Instantiate skillz prefab
		if(skillzSupport!=ESkillzSupport.None)
		{
			// The clone has to start inactive so that its components do not start before GameID
			// and environment are set. An active prefab is logged and switched off first.
			if(skillzDelegatePrefab.activeSelf)
			{
				if(Debug.isDebugBuild)
				{
					Debug.Log ("Error skillzDelegatePrefab is enabled");
				}

				skillzDelegatePrefab.SetActive(false);
			}

			GameObject skillzInstance=Instantiate(skillzDelegatePrefab);
			skillzInstance.name="SkillzDelegate";

			SkillzSDK.SkillzDelegateInit skillzInit=skillzInstance.GetComponent<SkillzSDK.SkillzDelegateInit>();
		 
			skillzInit.GameID=skillzGameID;
			skillzInit.SkillzEnvironment=skillzEnvironment;
			
			// The delegate is activated last, once its settings are in place.
			skillzInstance.SetActive(true);
		}
	}

	void CustomiseStrings()
	{
		// The iOS links append the app ID and the Android links append the bundle ID. An empty ID
		// leaves only the bare prefix.
		iosShareLink="https://itunes.apple.com/app/id"+iosAppID;
		iosRateLink="itms-apps://itunes.apple.com/app/id"+iosAppID;
		iosDramemexGamesLink="itms-apps://itunes.com/apps/dramemex";

		androidDramemexGamesLink="market://search?q=pub:Dramemex Ltd";

		androidShareLink="https://play.google.com/store/apps/details?id="+androidBundleID;
		androidRateLink="market://details?id="+androidBundleID;
		
		facebookLink="https://www.facebook.com/100000000000001";
		twitterLink="https://www.twitter.com/dramemex";
		twitterAppLink="twitter:///user?screen_name=dramemex";
	}


	void Start ()
	{
		// The shared scene is loaded only when no game controller instance exists.
		if(GameControllerScript.instance==null)
		{
			SceneManager.LoadSceneAsync("CommonScene");
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
