using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using Prime31;

// Remote config: downloads the config file at start, reads it from the cache and answers the ad,
// reward, Receptiv and score-posting settings from this game's own product entry, falling back to
// ConfigCommonScript's defaults before a config has arrived or when a key is absent.
public class DramemexConfigControllerScript : MonoBehaviour
{
	private const string configFile = "dramemexconfig.json";
	public float retryTime = 30.0f;
	// A config file older than this (since it was last downloaded) is out of date.
	public float maxConfigAgeHours = 24.0f * 7.0f;

	public static DramemexConfigControllerScript instance { get; private set; }

	public string appID { get; private set; }

	private Dictionary<string, object> products;
	private Dictionary<string, object> ownProduct;
	private DateTime configLastModified;

	void Awake()
	{
		instance = this;
		// The player is an Android device (Application.platform).
		appID = ConfigCommonScript.instance.androidDramemexID;
	}

	void Start()
	{
		// The download and load managers are added after this component, so they exist by now.
		DownloadManagerScript.instance.Download(configFile, OnConfigDownloaded, true, retryTime);
	}

	void OnConfigDownloaded(string file, bool success)
	{
		// A failed download falls back to a copy cached by an earlier session, if there is one.
		if (success || products == null)
		{
			BackgroundLoadManagerScript.instance.LoadFile(file, OnConfigLoaded);
		}
	}

	void OnConfigLoaded(string file, bool success)
	{
		DateTime lastModified;
		WWW www = BackgroundLoadManagerScript.instance.GetFileData(file, out lastModified);
		if (www == null)
		{
			return;
		}

		string json = www.text;
		// Unloaded once read, so the next download is loaded afresh.
		BackgroundLoadManagerScript.instance.UnloadFile(file);

		// An unreadable file keeps what was there before (the defaults, or an earlier config).
		Dictionary<string, object> config = null;
		try
		{
			config = json.dictionaryFromJson();
		}
		catch (Exception)
		{
		}
		if (config == null || !(config.GetValueOrDefault("products") is Dictionary<string, object>))
		{
			Debug.Log("DramemexConfigControllerScript: unreadable config " + file);
			return;
		}
		products = (Dictionary<string, object>)config["products"];
		object own;
		products.TryGetValue(appID, out own);
		ownProduct = own as Dictionary<string, object>;
		configLastModified = lastModified;

		ReceptivControllerScript.instance.NewConfigLoaded();
		if (DramemexGamesPanelScript.instance)
		{
			DramemexGamesPanelScript.instance.PopulateGames(products);
		}
	}

	// Every product by id, or null before a config has arrived.
	public Dictionary<string, object> GetAllProducts()
	{
		return products;
	}

	private T GetSetting<T>(Dictionary<string, object> product, string key, T defaultValue)
	{
		object value;
		if (product == null || !product.TryGetValue(key, out value) || value == null)
		{
			return defaultValue;
		}
		try
		{
			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}
		catch
		{
			return defaultValue;
		}
	}

	public string GetProductString(string key, string defaultValue)
	{
		return GetSetting(ownProduct, key, defaultValue);
	}

	public int AdInterval()
	{
		return GetSetting(ownProduct, "adinterval", ConfigCommonScript.instance.defaultAdInterval);
	}

	public bool VideoAdsEnabled()
	{
		return GetSetting(ownProduct, "videoads", ConfigCommonScript.instance.defaultVideoEnabled);
	}

	public bool BannerAdsEnabled()
	{
		return GetSetting(ownProduct, "bannerads", true);
	}

	public bool InterstitialAdsEnabled()
	{
		return GetSetting(ownProduct, "interstitialads", true);
	}

	public int VideoReward()
	{
		return GetSetting(ownProduct, "videoreward", ConfigCommonScript.instance.rewardForVideoAd);
	}

	public int TokensForContinue()
	{
		return GetSetting(ownProduct, "tokensforcontinue", ConfigCommonScript.instance.defaultTokensForContinue);
	}

	public bool ChristmasCountdownSupport()
	{
		return GetSetting(ownProduct, "christmascountdown", ConfigCommonScript.instance.supportChristmasCountdown);
	}

	public string ReceptivAppID()
	{
		return GetProductString("receptivappid", string.Empty);
	}

	public string ReceptivServerID()
	{
		return GetProductString("receptivserverid", string.Empty);
	}

	public string ReceptivZoneID()
	{
		return GetProductString("receptivzoneid", string.Empty);
	}

	public string InfluenceNetworkID()
	{
		return GetProductString("influencenetworkid", string.Empty);
	}

	public string InfluenceOfferID()
	{
		return GetProductString("influenceofferid", string.Empty);
	}

	public string InfluenceURL()
	{
		return GetProductString("influenceurl", string.Empty);
	}

	public string InfluenceTimeStampFormat()
	{
		return GetProductString("influencetimestampformat", "yyyy-MM-dd HH:mm:ss");
	}

	// True while a config is loaded whose file was written (downloaded) less than maxConfigAgeHours ago.
	public bool IsConfigFileInDate()
	{
		return products != null && (DateTime.Now - configLastModified).TotalHours < maxConfigAgeHours;
	}

	// Marks each other product "installed" when the device can launch its Android package (read back
	// through GetAllProducts).
	public void CheckForInstalled()
	{
		if (products == null)
		{
			return;
		}

		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
		foreach (KeyValuePair<string, object> entry in products)
		{
			Dictionary<string, object> product = entry.Value as Dictionary<string, object>;
			string package = GetSetting(product, "androidpackage", string.Empty);
			if (entry.Key != appID && product != null && package.Length > 0)
			{
				product["installed"] = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", package) != null;
			}
		}
	}

	public void LaunchProduct(Dictionary<string, object> product)
	{
		string link = GetSetting(product, "link", string.Empty);
		if (link.Length > 0)
		{
			Application.OpenURL(link);
		}
	}
}
