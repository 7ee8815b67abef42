/*
 * Stores progress and settings in PlayerPrefs. Score and shop purchases are also mirrored into a
 * string-to-int dictionary, which is sent to Play Game Services as a JSON snapshot. Save only
 * raises a flag, and Update then writes PlayerPrefs and, when signed in, uploads the snapshot. A
 * loaded snapshot newer than the last one applied is merged key by key, and the higher value wins
 * in either direction. The class also holds IAP flags, sound settings, queued achievements and
 * loading of level scenes. Level scenes are numbered after the common scenes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Prime31;
using System;
using System.Text;

public class SaveDataScript : MonoBehaviour
{
	/// <summary>
	/// Build indices below this count are common scenes, so level n has build index
	/// numberOfCommonScenes + n. With 2, level 0 is index 2.
	/// </summary>
	public int numberOfCommonScenes = 2; // menu,game

	public bool debugOutput;

	#region SINGLETON ACCESS
	
	public static SaveDataScript instance { get; private set; }

	private bool requestSave; // do it in update for iOS
	
	void Awake()
	{
		if( instance != null )
		{
			Destroy( gameObject );
			return;
		}
		
		instance = this;

		requestSave = false;

		DontDestroyOnLoad( gameObject );

		// LoadData reads ConfigCommonScript.instance.ids, so that instance must already exist when
		// this Awake runs.
		LoadData();
	}
	
	#endregion // SINGLETON ACCESS
	
	// Use this for initialization
	void Start()
	{	
	}

	void OnEnable()
	{
		// Subscribing on enable and removing on disable keeps the static events from calling this
		// object while it is disabled.
		GPGManager.loadSnapshotSucceededEvent += LoadSnapshotSucceededEvent;
		GPGManager.loadSnapshotFailedEvent += LoadSnapshotFailedEvent;
		GPGManager.saveSnapshotSucceededEvent += SaveSnapshotSucceededEvent;
		GPGManager.saveSnapshotFailedEvent += SaveSnapshotFailedEvent;
	}

	void OnDisable()
	{
		GPGManager.loadSnapshotSucceededEvent -= LoadSnapshotSucceededEvent;
		GPGManager.loadSnapshotFailedEvent -= LoadSnapshotFailedEvent;
		GPGManager.saveSnapshotSucceededEvent -= SaveSnapshotSucceededEvent;
		GPGManager.saveSnapshotFailedEvent -= SaveSnapshotFailedEvent;
	}

	// Update is called once per frame
	void Update()
	{
		if( requestSave == true )
		{
			// The flag is cleared before saving, so several Save calls in one frame lead to a
			// single save.
			requestSave = false;
			InternalSave();
		}
	}

	public void ResetSaveProgress()
	{
		// This also deletes the "WipeSave" flag and all settings. The emptied dictionary is
		// uploaded afterwards if the player is signed in.
		PlayerPrefs.DeleteAll();

		cloudDictionary.Clear();

		// remove the shapshot from the cloud
		if( SocialControllerScript.instance && SocialControllerScript.instance.authenticated == true )
		{
			PlayGameServices.deleteSnapshot( snapshotName );
		}

		// save to cloud
		InternalSave();
	}

	void LoadData()
	{
		if( PlayerPrefs.GetInt( "WipeSave", 0 ) == 1 )
		{
			ResetSaveProgress();
		}

		// trigger a copy from player prefs into the cloud dictionary
		SyncCloudDictionaryWithPrefs();
	}

	void SyncCloudDictionaryWithPrefs()
	{
		// Update the score first
		SetScore( GetScore() );

		foreach( string id in ConfigCommonScript.instance.ids )
		{
			// Only true items are copied, because the dictionary is only ever raised. Items
			// unlocked through the debug or no-ads rules in GetShopPurchaseItem are written as
			// owned as well.
			bool item = GetShopPurchaseItem( id );
			if( item == true )
			{
				SetShopPurchaseItem( id, item );
			}
		}
	}

	public void LoadCloudData()
	{
		// load the shapshot from the cloud
		if( SocialControllerScript.instance.authenticated == true )
		{
			// The result arrives through LoadSnapshotSucceededEvent or LoadSnapshotFailedEvent.
			PlayGameServices.loadSnapshot( snapshotName );
		}
	}

	public void Save()
	{
		requestSave = true; // we do this because it can break out of the servercontroller loop otherwise if gplay attempts to reconnect, asking for a new URL request
	}

	void InternalSave()
	{
		// save locally for offline purposes, and because it's 2x faster than the cloud
		PlayerPrefs.Save();
		
		// save to cloud
		if( SocialControllerScript.instance && SocialControllerScript.instance.authenticated == true )
		{
			string json = null;
			try
			{
				// If serialisation fails, json stays null and the upload is skipped. PlayerPrefs
				// were already saved above.
				json = JsonExtensions.toJson( cloudDictionary );
			}
			catch
			{
				json = null;
			}
			if( json != null )
			{
				if( Debug.isDebugBuild ) Debug.Log( "Saving snapshot data: " + json );
				
				byte[] snapshotData = Encoding.UTF8.GetBytes( json );
				
				// Conflicting snapshots are resolved by the plugin's LONGEST_PLAYTIME policy.
				PlayGameServices.saveSnapshot( snapshotName, true, snapshotData, "Dramemex Ltd", GPGSnapshotConflictPolicy.LONGEST_PLAYTIME, 0L, -1L );
			}
		}
	}
	
	/// <summary>
	/// Merges each key by keeping the higher value. If the cloud is higher, PlayerPrefs is
	/// overwritten. If local is higher, the dictionary is overwritten. If they are equal, nothing
	/// changes. For example, cloud Score 120 against local 80 writes 120 to prefs. A value that
	/// went down never spreads either way.
	/// </summary>
	private void CloudKeyValueStoreDidChangeEvent( List<object> keys )
	{
		if( Debug.isDebugBuild ) Debug.Log( "keyValueStoreDidChangeEvent.  changed keys: " );
		foreach( object key1 in keys )
		{
			string key = key1.ToString();
			
			// make sure the key is an int
			int cloudValue = 0;
			// A missing key leaves cloudValue at 0.
			cloudDictionary.TryGetValue( key, out cloudValue );

			// get the local value
			int localValue = PlayerPrefs.GetInt( key, 0 );

			// keep the local value if there is no new cloud value
			// else write the new cloud value into prefs
			if( cloudValue > localValue )
			{
				PlayerPrefs.SetInt( key, cloudValue );
				
				if( Debug.isDebugBuild == true && debugOutput == true ) Debug.Log( "[" + key + "] cloud is higher than local " + cloudValue + ">" + localValue );
			}
			// Local is higher than cloud.
			else if( localValue > cloudValue )
			{
				cloudDictionary[key] = localValue;
				
				if( Debug.isDebugBuild == true && debugOutput == true ) Debug.Log( "[" + key + "] local is higher than cloud " + localValue + ">" + cloudValue );
			}
			else
			{
				if( Debug.isDebugBuild == true && debugOutput == true ) Debug.Log( "[" + key + "] same as local " + cloudValue + "=" + localValue );
			}
		}
	}
	
	private const string snapshotName = "cloudsyncdata";
	
	/// <summary>
	/// Only score and shop-purchase keys enter this dictionary. Tokens, IAP flags and settings stay
	/// local.
	/// </summary>
	private Dictionary<string,int> cloudDictionary = new Dictionary<string,int>();
	
	void LoadSnapshotSucceededEvent( GPGSnapshot snapshot )
	{
		if( Debug.isDebugBuild ) Debug.Log( "loadSnapshotSucceededEvent" );
		if( Debug.isDebugBuild ) Utils.logObject( snapshot );
		
		string lastTimeString = PlayerPrefs.GetString( "LastSnapShotTime", "0" );
		double spTime = Convert.ToDouble( lastTimeString );

		// Snapshots not newer than the last applied timestamp are ignored.
		if( snapshot.metadata.lastModifiedTimestamp <= spTime )
		{
			return;
		}

		string json = Encoding.UTF8.GetString( snapshot.snapshotData );

		if( Debug.isDebugBuild  && debugOutput ) Debug.Log( "Loading snapshot data: " + json );
		
		if( !string.IsNullOrEmpty( json ) )
		{
			Dictionary<string, object> dict = null;
			try
			{
				dict = JsonExtensions.dictionaryFromJson( json );
			}
			catch
			{
				dict = null;
			}
			if( dict != null )
			{
				if( Debug.isDebugBuild && debugOutput ) Debug.Log ("Dictionary data: " + dict.Keys.Count);
				
				List<object> list = new List<object>();
				
				foreach( string key in dict.Keys )
				{
					object objData;
					if( dict.TryGetValue( key, out objData ) == true )
					{
						int cloudValue = Convert.ToInt32( objData );
						// Snapshot values replace the dictionary entries first. The merge then
						// puts back any local value that is higher.
						cloudDictionary[key] = cloudValue;
					}
					
					list.Add( key );
				}
				
				if( Debug.isDebugBuild  && debugOutput ) Debug.Log( "Keylist data: " + list.Count );
				
				CloudKeyValueStoreDidChangeEvent( list );
			}
		}

		// The timestamp is recorded even if the data was empty or failed to parse, so that
		// snapshot is not tried again.
		PlayerPrefs.SetString( "LastSnapShotTime", snapshot.metadata.lastModifiedTimestamp.ToString() );
	}
	
	void LoadSnapshotFailedEvent( string error )
	{
		if( Debug.isDebugBuild && debugOutput ) Debug.Log( "loadSnapshotFailedEvent: " + error );
	}
	
	void SaveSnapshotSucceededEvent()
	{
		if( Debug.isDebugBuild && debugOutput ) Debug.Log( "saveSnapshotSucceededEvent" );
	}

	void SaveSnapshotFailedEvent( string error )
	{
		if( Debug.isDebugBuild && debugOutput ) Debug.Log( "saveSnapshotFailedEvent: " + error );
	}

	public void SetScore( int value )
	{
		string key = "Score";
		PlayerPrefs.SetInt( key, value );

		int cloudValue = 0;
		cloudDictionary.TryGetValue( key, out cloudValue );
		// The dictionary only rises. Setting 50 after 80 stores 50 in prefs but leaves 80 in the
		// dictionary.
		if( value > cloudValue )
		{
			cloudDictionary[key] = value;
		}
	}
	
	public int GetScore()
	{
		string key = "Score";
		return PlayerPrefs.GetInt( key, 0 );
	}

	public void SetShopPurchaseItem( string item, bool enable )
	{
		string key = "ShopItem" + item;
		int value = ( enable == true ) ? 1 : 0;
		
		PlayerPrefs.SetInt( key, value );

		int cloudValue = 0;
		cloudDictionary.TryGetValue( key, out cloudValue );
		if( value > cloudValue )
		{
			cloudDictionary[key] = value;
		}
	}
	
	public bool GetShopPurchaseItem( string item )
	{
		// debug hook
		if( PlayerPrefs.GetInt( "UnlockAllItems", 0 ) == 1 )
		{
			return true;
		}

		// When the config enables it, owning no-ads unlocks every shop item.
		if( ConfigCommonScript.instance != null &&
			ConfigCommonScript.instance.unlockAllItemsWithNoAds == true &&
			GetNoAds() == true )
		{
			return true;
		}

		string key = "ShopItem" + item;
		// Any nonzero stored value counts as owned.
		return !( PlayerPrefs.GetInt( key, 0 ) == 0 );
	}
	
	public void SetTokens( int value )
	{
		string key = "Tokens";
		// Tokens are kept only in PlayerPrefs and never reach the cloud dictionary.
		PlayerPrefs.SetInt( key, value );
	}
	
	public int GetTokens()
	{
		// debug hooks
		if( PlayerPrefs.GetInt( "InfiniteTokens", 0 ) == 1 )
		{
			return 999;
		}

		string key = "Tokens";
		return PlayerPrefs.GetInt( key, 0 );
	}

	public void SetActiveItem( string itemID )
	{
		string key = "ActiveItem";
		PlayerPrefs.SetString( key, itemID );
	}

	public string GetActiveItem()
	{
		string key = "ActiveItem";
		string result = PlayerPrefs.GetString( key, null );

		// A missing or empty value falls back to the config's defaultItem.
		if( string.IsNullOrEmpty( result ) )
		{
			result = ConfigCommonScript.instance.defaultItem;
		}
		
		return result;
	}

	public void SetNoAds( bool enable )
	{
		// The no-ads flag uses the IAPItem prefix with product "0", so SetIAPPurchaseItem("0",
		// ...) changes the same flag.
		string key = "IAPItem0";
		int value = ( enable == true ) ? 1 : 0;
		PlayerPrefs.SetInt( key, value );
	}

	public bool GetNoAds()
	{
		string key = "IAPItem0";
		return !( PlayerPrefs.GetInt( key, 0 ) == 0 );
	}

	public void SetIAPPurchaseItem( string product, bool enable )
	{
		string key = "IAPItem" + product;
		int value = ( enable == true ) ? 1 : 0;
		
		PlayerPrefs.SetInt( key, value );
	}

	public bool GetIAPPurchaseItem( string product )
	{
		string key = "IAPItem" + product;
		return !( PlayerPrefs.GetInt( key, 0 ) == 0 );
	}

	public bool AutoSignInGooglePlay()
	{
		// A default of 1 means the option is on until it is explicitly turned off. SFXEnabled and
		// MusicEnabled work the same way.
		return !( PlayerPrefs.GetInt( "AutoSignInGooglePlay", 1 ) == 0 );
	}

	public void SetAutoSignInGooglePlay( bool enable )
	{
		PlayerPrefs.SetInt( "AutoSignInGooglePlay", ( ( enable == true ) ? 1 : 0 ) );
	}

	public void QueueAchievement( SocialControllerScript.EAchievement achievement, bool enable )
	{
		// Each achievement has its own key, built from the enum's integer value.
		PlayerPrefs.SetInt( "QueueAchievement" + ( (int)achievement ), ( ( enable == true ) ? 1 : 0 ) );
	}

	public bool IsAchievementQueued( SocialControllerScript.EAchievement achievement )
	{
		return !( PlayerPrefs.GetInt( "QueueAchievement" + ( (int)achievement ), 0 ) == 0 );
	}

	public bool SFXEnabled()
	{
		return !( PlayerPrefs.GetInt( "SFXEnabled", 1 ) == 0 );
	}

	public void SetSFXEnabled( bool enabled )
	{
		PlayerPrefs.SetInt( "SFXEnabled", ( enabled == true ) ? 1 : 0 );
	}

	public bool MusicEnabled()
	{
		return !( PlayerPrefs.GetInt( "MusicEnabled", 1 ) == 0 );
	}
	
	public void SetMusicEnabled( bool enabled )
	{
		PlayerPrefs.SetInt( "MusicEnabled", ( enabled == true ) ? 1 : 0 );
	}

	public int GetNumberOfLevels()
	{
		// For example, 7 scenes in the build minus 2 common scenes gives 5 levels.
		return SceneManager.sceneCountInBuildSettings - numberOfCommonScenes;
	}

	public void LoadLevelNumber( int number, bool additive = true )
	{
		// make sure there is only ever 1 level
		for( int i = 0; i < GetNumberOfLevels(); i++ )
		{
			UnloadLevelNumber( i );
		}

		// level not found, use the default scene
		if( number >= GetNumberOfLevels() )
		{
			// A number past the last level falls back to level 0. With 5 levels, number 5 loads
			// build index 2.
			number = 0;
		}
		
		if( additive == true )
		{
			SceneManager.LoadSceneAsync( numberOfCommonScenes + number, LoadSceneMode.Additive );
		}
		else
		{
			// A non-additive load replaces every loaded scene, including the common ones.
			SceneManager.LoadSceneAsync( numberOfCommonScenes + number );
		}
	}

	public void UnloadLevelNumber( int number )
	{
		// GetSceneByBuildIndex returns a valid scene only when that scene is loaded, so only
		// loaded levels are unloaded.
		if( SceneManager.GetSceneByBuildIndex( numberOfCommonScenes + number ).IsValid() == true )
		{
			SceneManager.UnloadSceneAsync( numberOfCommonScenes + number );
		}
	}
}
