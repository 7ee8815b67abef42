/*
 * Connects the game to Google Play Games through the Prime31 plugin and to outside share, rate and
 * link targets, and keeps one instance alive across scenes. Awake copies ids and links from
 * ConfigCommonScript and loads a binary file of queued scores. Start may try a silent sign-in, and
 * the GPGManager events registered in OnEnable then set the signed-in state, push achievements
 * queued in SaveDataScript and compare the server leaderboard score with the local best.
 * Separately, SubmitLatestScore appends scores to a capped queue, which UpdatePosts sends one at a
 * time as form posts through WebBehaviourScript while not in game. PostCallback removes each
 * confirmed score or starts a retry cool-off, and the queue is written to disk when it changes and
 * when the app pauses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using Prime31;

public class SocialControllerScript : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; any later copy destroys its own GameObject, so all callers reach the
	/// one persistent object.
	/// </summary>
	public static SocialControllerScript instance { get; private set;}

    public string iosLeaderboardName = string.Empty;
    public string androidLeaderboardName = string.Empty;
    /// <summary>
    /// Indexed directly by EAchievement values, so it needs at least EAchievement.Noof (five)
    /// entries.
    /// </summary>
    public string[] androidAchievementIds;

	public string iosDramemexGamesLink = string.Empty;
	public string androidDramemexGamesLink = string.Empty;

    public string iosShareLink = string.Empty;
    public string iosRateLink = string.Empty;
    public string androidShareLink = string.Empty;
    public string androidRateLink = string.Empty;
    public string preScoreShareText = string.Empty;
    public string postScoreShareText = string.Empty;
    /// <summary>
    /// Also used as the Android share intent's EXTRA_SUBJECT.
    /// </summary>
    public string iosShareTitle = string.Empty;
    public string facebookLink = string.Empty;
    public string twitterLink = string.Empty;
    public string twitterAppLink = string.Empty;

	/// <summary>
	/// Stored under Application.persistentDataPath.
	/// </summary>
	private const String scoresForPostingFile = "scoresforpostingv2.dat";
	/// <summary>
	/// When full, the oldest queued scores are dropped to make room.
	/// </summary>
	private const int maxQueuedScores = 100;
	/// <summary>
	/// Seconds of unscaled time to wait after a failed post before UpdatePosts tries again.
	/// </summary>
	private const float postFailRetryTime = 60f;

    /// <summary>
    /// Set true only by the authentication success event, and false by failure or sign-out. It
    /// gates leaderboard and achievement support and direct score submission.
    /// </summary>
    public bool authenticated { get; private set;}

	/// <summary>
	/// Set by OnApplicationPause. OpenTwitterRoutine clears it before opening the app link and
	/// reads it one second later.
	/// </summary>
	private bool hasAppPaused = false;
	/// <summary>
	/// True while OpenTwitterRoutine runs, so OpenFacebook and OpenTwitter ignore taps until the
	/// fallback check ends.
	/// </summary>
	private bool launchingTwitter = false;

	private WebBehaviourScript webBehaviour;
	/// <summary>
	/// Seconds left before another post may start. UpdatePosts counts it down and PostCallback sets
	/// it on failure.
	/// </summary>
	private float postFailCoolOff = 0;

	/// <summary>
	/// FIFO queue in which index 0 is always the next score posted. It is never null once
	/// LoadScoresForPosting has run.
	/// </summary>
	private List<Score> scoresForPosting;
	/// <summary>
	/// Dirty flag. SaveScoresForPosting writes only when it is set and clears it afterwards.
	/// </summary>
	private bool scoresForPostingNeedSaving = false;

    /// <summary>
    /// True only between a user-pressed GooglePlaySignIn and the next authentication result, so
    /// only user-started failures show an alert.
    /// </summary>
    private bool displaySignInError = false;

	//////////////////////////////////////////////////////////////////
	void Awake()
	{
		if(instance != null)
		{
			// A second copy, for example from reloading the scene that holds this object, removes
			// its whole GameObject so the first instance survives.
			Destroy(this.gameObject);
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(this.gameObject); 
			
			// Without a config object, the values set in the inspector remain.
			if(ConfigCommonScript.instance != null)
			{
                iosLeaderboardName = ConfigCommonScript.instance.iosLeaderboardName;
                androidLeaderboardName = ConfigCommonScript.instance.androidLeaderboardName;
                androidAchievementIds = ConfigCommonScript.instance.androidAchievementIds;

				iosDramemexGamesLink = ConfigCommonScript.instance.iosDramemexGamesLink;
				androidDramemexGamesLink = ConfigCommonScript.instance.androidDramemexGamesLink;
                iosShareLink = ConfigCommonScript.instance.iosShareLink;
                iosRateLink = ConfigCommonScript.instance.iosRateLink;
                androidShareLink = ConfigCommonScript.instance.androidShareLink;
                androidRateLink = ConfigCommonScript.instance.androidRateLink;
                preScoreShareText = ConfigCommonScript.instance.preScoreShareText;
                postScoreShareText = ConfigCommonScript.instance.postScoreShareText;
                iosShareTitle = ConfigCommonScript.instance.iosShareTitle;
                facebookLink = ConfigCommonScript.instance.facebookLink;
                twitterLink = ConfigCommonScript.instance.twitterLink;
                twitterAppLink = ConfigCommonScript.instance.twitterAppLink;
			}

			// Added to the same persistent GameObject, so the poster survives scene loads along
			// with this controller.
			webBehaviour = gameObject.AddComponent<WebBehaviourScript>();
			// Must run before Update or SubmitLatestScore, since both use scoresForPosting without
			// a null check.
			LoadScoresForPosting();
		}
	}

	//////////////////////////////////////////////////////////////////
	// Use this for initialization
	void Start()
	{
		Prime31.PlayGameServices.enableDebugLog(Debug.isDebugBuild);

        // auto-login if enabled
        if(SaveDataScript.instance.AutoSignInGooglePlay())
        {
			// The result arrives later through the GPGManager events registered in OnEnable.
			Prime31.PlayGameServices.attemptSilentAuthentication();
        }
	}

	//////////////////////////////////////////////////////////////////
	void OnApplicationPause(bool isInPause)
	{
		if(isInPause)
		{
			hasAppPaused = true;
			// Writes any unsaved queue changes so the queue survives if the process ends while in
			// the background.
			SaveScoresForPosting();
		}
	}

    //////////////////////////////////////////////////////////////////private 
    void OnEnable()
    {
		// Register for the events
		GPGManager.authenticationSucceededEvent += AuthenticationSucceededEvent;
		// Each handler added here is removed in OnDisable, and the two lists must stay paired.
		GPGManager.authenticationFailedEvent += AuthenticationFailedEvent;
		GPGManager.unlockAchievementFailedEvent += UnlockAchievementFailedEvent;
		GPGManager.unlockAchievementSucceededEvent += UnlockAchievementSucceededEvent;
		GPGManager.loadCurrentPlayerLeaderboardScoreSucceededEvent += LoadCurrentPlayerLeaderboardScoreSucceededEvent;
	}

    //////////////////////////////////////////////////////////////////
    void OnDisable()
    {
		// Remove all the event handlers
		GPGManager.authenticationSucceededEvent -= AuthenticationSucceededEvent;
		GPGManager.authenticationFailedEvent -= AuthenticationFailedEvent;
		GPGManager.unlockAchievementFailedEvent -= UnlockAchievementFailedEvent;
		GPGManager.unlockAchievementSucceededEvent -= UnlockAchievementSucceededEvent;
		GPGManager.loadCurrentPlayerLeaderboardScoreSucceededEvent -= LoadCurrentPlayerLeaderboardScoreSucceededEvent;
    }

	//////////////////////////////////////////////////////////////////
	void AuthenticationSucceededEvent( string param )
	{
		if(Debug.isDebugBuild)
		{
        	Debug.Log( "authenticationSucceededEvent: " + param );
		}

        // Once signed in, every achievement still queued locally is sent to the service and cloud
        // save data is loaded.
        authenticated = true;
        UpdateAchievements();
        SaveDataScript.instance.LoadCloudData();

        // have to reset the error status here because it will be true after pressing Google Play signin button
        // but this then blocks. the system silent sign-in
        displaySignInError = false;

		if( !string.IsNullOrEmpty(androidLeaderboardName) )
		{
			// The reply goes to LoadCurrentPlayerLeaderboardScoreSucceededEvent, which uploads the
			// local best only if it is higher.
			PlayGameServices.loadCurrentPlayerLeaderboardScore( androidLeaderboardName, GPGLeaderboardTimeScope.AllTime, true );
		}
	}

	//////////////////////////////////////////////////////////////////
	void AuthenticationFailedEvent( string error )
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log( "authenticationFailedEvent: " + error );
		}

        // The user-facing alert appears only when displaySignInError was set by GooglePlaySignIn.
        // A silent sign-in failure is only logged.
        authenticated = false;

        // only show the error if the login button has pressed
        if(displaySignInError == true)
        {
            AlertPanelScript.instance.Alert("Google Play", "Could not sign-in to Google Play services, please try again later!", null, OnAlertAuthenticationFailed, null, "Ok");
        }

        // Reset so later silent attempts fail quietly.
        displaySignInError = false;
	}
	
	//////////////////////////////////////////////////////////////////
	void OnAlertAuthenticationFailed()
	{
		// nothing to do
	}

	//////////////////////////////////////////////////////////////////
	void UnlockAchievementFailedEvent( string achievementId, string error )
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log( "unlockAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error );
		}
	}
	
	//////////////////////////////////////////////////////////////////
	void UnlockAchievementSucceededEvent( string achievementId, bool newlyUnlocked )
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log( "unlockAchievementSucceededEvent. achievementId: " + achievementId + ", newlyUnlocked: " + newlyUnlocked );
		}

		// Maps the service's achievement id back to its enum value by linear search. CompareTo
		// returning zero counts as a match, and break stops at the first one.
		for(EAchievement achievement = EAchievement.EAchievement1; achievement < EAchievement.Noof; ++achievement)
		{
			if(achievementId.CompareTo(androidAchievementIds[(int)achievement]) == 0)
			{
				// Records the confirmed unlock with flag false (SubmitAchievement passes true) and
				// saves right away.
				SaveDataScript.instance.QueueAchievement(achievement, false);
				SaveDataScript.instance.Save();
				break;
			}
		}
	}
    
    //////////////////////////////////////////////////////////////////
    private void UpdateAchievements()
    {
		// Resends every achievement still queued, so unlocks earned while signed out are delivered
		// at the next sign-in.
		for(EAchievement achievement = EAchievement.EAchievement1; achievement < EAchievement.Noof; ++achievement)
		{
			if(SaveDataScript.instance.IsAchievementQueued(achievement))
			{
				PlayGameServices.unlockAchievement(androidAchievementIds[(int)achievement], true);
			}
        }
    }

	//////////////////////////////////////////////////////////////////
	void SubmitScoreFailedEvent( string id, string error )
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log( "SubmitScoreFailedEvent" );
		}
	}

	//////////////////////////////////////////////////////////////////
	void SubmitScoreSucceededEvent( string id, Dictionary<string,object> extraData )
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log( "SubmitScoreSucceededEvent" );
		}
	}

    //////////////////////////////////////////////////////////////////
    void LoadCurrentPlayerLeaderboardScoreSucceededEvent(GPGScore score)
    {
        int localScore = SaveDataScript.instance.GetScore();
        // A null score (no server entry) or a higher local score triggers a submit. For example,
        // server 120 and local 150 submits, while 150 against 150 does not.
        bool submitScore = (score == null || localScore > score.value);

        if(Debug.isDebugBuild && score != null)
        {
            Debug.Log("Retrieved score: " + score.value + ", local score: " + localScore);
        }

        if(submitScore == true)
        {
			// Only reached after the request in AuthenticationSucceededEvent, which already
			// checked that androidLeaderboardName is non-empty.
			PlayGameServices.submitScore(androidLeaderboardName, localScore, string.Empty);
        }
    }
	
	//////////////////////////////////////////////////////////////////
	public void GooglePlaySignIn()
	{
        if (authenticated == false)
        {
            // Set before authenticate so that a failure from this press shows the alert.
            displaySignInError = true;
            PlayGameServices.authenticate();
            // Auto sign-in is enabled as soon as the user asks, before the result is known, so the
            // next Start tries a silent sign-in.
            SaveDataScript.instance.SetAutoSignInGooglePlay(true);
        }
	}

    //////////////////////////////////////////////////////////////////
    public bool IsShareSupported()
    {
        return true; // All supported devices have facebook
    }
	
	//////////////////////////////////////////////////////////////////
	public void GooglePlaySignOut()
	{
		if(authenticated == true)
		{
			PlayGameServices.signOut();
			authenticated = false;

			// Turning off auto sign-in stops Start from signing the player back in silently.
			SaveDataScript.instance.SetAutoSignInGooglePlay(false);
		}
	}

	//////////////////////////////////////////////////////////////////
	void Update()
	{
		// Posting runs only outside the Ingame state and only when a GameControllerScript exists,
		// so network work and the cool-off countdown pause during play.
		if(GameControllerScript.instance && GameControllerScript.instance.GetState() != EGameState.Ingame)
		{
			UpdatePosts();
		}
	}

	//////////////////////////////////////////////////////////////////
	public void OpenLeaderboards()
	{
		if( !string.IsNullOrEmpty(androidLeaderboardName) )
		{
			PlayGameServices.showLeaderboard(androidLeaderboardName);
		}
	}

	//////////////////////////////////////////////////////////////////
	public void OpenAchievements()
	{
		PlayGameServices.showAchievements();
	}
	
	//////////////////////////////////////////////////////////////////
	public bool IsLeaderboardSupported()
	{
		// Leaderboards and achievements count as available only while signed in.
		return authenticated;
	}

	//////////////////////////////////////////////////////////////////
	public bool IsAchievementsSupported()
	{
		return authenticated;
	}
	
	//////////////////////////////////////////////////////////////////private 
    public bool CanAppBeRated()
    {
        return true; // All supported devices can rate the app.
    }

    //////////////////////////////////////////////////////////////////
    public void SubmitLatestScore(int value, bool usedContinue)
    {
		string dramemexNetworkID = DramemexConfigControllerScript.instance.InfluenceNetworkID();
		string dramemexOfferID = DramemexConfigControllerScript.instance.InfluenceOfferID();
		// Scores are queued only when both ids are configured, and UpdatePosts checks the same
		// condition again before posting.
		if(!String.IsNullOrEmpty(dramemexNetworkID) && !String.IsNullOrEmpty(dramemexOfferID))
		{
			// queue score for posting to dramemex
			if(scoresForPosting.Count + 1 > maxQueuedScores) // +1 for new score to be added
			{
				// Drops the oldest entries from the front. With 100 queued, 100 + 1 - 100 removes
				// one, leaving 99, and the add brings the count back to 100.
				scoresForPosting.RemoveRange(0, scoresForPosting.Count + 1 - maxQueuedScores);
			}
			
			// Sent as the scoreinfo field: 1 when a continue was used, 0 otherwise.
			int type = usedContinue == true ? 1 : 0;
			// Stamped in local time. UpdatePosts formats both this local time and its UTC
			// conversion.
			scoresForPosting.Add(new Score(value, type, DateTime.Now));
			scoresForPostingNeedSaving = true;
			SaveScoresForPosting();
		}

		// Tries to post at once, even during gameplay, unlike the per-frame call in Update.
		UpdatePosts();
    }

	//////////////////////////////////////////////////////////////////
	private void LoadScoresForPosting()
	{
		string path = Application.persistentDataPath + "/" + scoresForPostingFile;
		scoresForPosting = null;
		
		if(File.Exists(path))
		{
			FileStream fs = null;
			
			try
			{
				fs = File.Open(path, FileMode.Open);
				BinaryReader reader = new BinaryReader(fs);
				// File layout is an int32 count, then for each score an int32 value, an int32 type
				// and an int64 from DateTime.ToBinary. This must match SaveScoresForPosting.
				int count = reader.ReadInt32();
				// The capacity is a hint only, and the count read from the file is not capped
				// here.
				List<Score> loaded = new List<Score>(maxQueuedScores);

				for(int i = 0; i < count; ++i)
				{
					int value = reader.ReadInt32();
					int type = reader.ReadInt32();
					DateTime timestamp = DateTime.FromBinary(reader.ReadInt64());
					loaded.Add(new Score(value, type, timestamp));
				}

				// Assigned only after every record is read, so a truncated file yields no partial
				// list.
				scoresForPosting = loaded;
			}
			catch
			{
				if(Debug.isDebugBuild)
				{
					Debug.Log("Failed to Deserialize scoresForPosting");
				}
				
				// Any read error drops the whole file's contents, and the queue starts empty.
				scoresForPosting = null;
			}
			finally
			{
				if(fs != null)
				{
					fs.Close();
				}
			}
			
			if(Debug.isDebugBuild && scoresForPosting != null)
			{
				Debug.Log("Loaded " + scoresForPosting.Count + " scores for posting");
			}
		}
		
		if(scoresForPosting == null)
		{
			scoresForPosting = new List<Score>(maxQueuedScores);
		}
		
		// The freshly loaded list matches disk, so nothing needs saving yet.
		scoresForPostingNeedSaving = false;
	}
	
	//////////////////////////////////////////////////////////////////
	private void SaveScoresForPosting()
	{
		if(scoresForPosting != null && scoresForPostingNeedSaving == true)
		{
			string path = Application.persistentDataPath + "/" + scoresForPostingFile;
			
			// An empty queue deletes the file instead of writing a zero count, so the next load
			// finds no file and starts empty.
			if(scoresForPosting.Count > 0)
			{
				FileStream fs = null;
				
				try
				{
					// File.Create truncates any earlier file, so the file always holds exactly the
					// current queue.
					fs = File.Create(path);
					BinaryWriter writer = new BinaryWriter(fs);
					writer.Write(scoresForPosting.Count);

					foreach(Score score in scoresForPosting)
					{
						writer.Write(score.value);
						writer.Write(score.type);
						writer.Write(score.timestamp.ToBinary());
					}

					// Flushes the writer's buffer before the finally block closes the underlying
					// stream, because the writer itself is never closed.
					writer.Flush();
				}
				catch
				{
					if(Debug.isDebugBuild)
					{
						Debug.Log("Exception saving scores for posting");
					}
				}
				finally
				{
					if(fs != null)
					{
						fs.Close();
					}
				}
				
				if(Debug.isDebugBuild)
				{
					Debug.Log("Saved " + scoresForPosting.Count + " scores for posting");
				}
			}
			else
			{
				try
				{
					if(File.Exists(path))
					{
						File.Delete(path);
					}
				}
				catch
				{
					if(Debug.isDebugBuild)
					{
						Debug.Log("Exception deleting scores for posting");
					}
				}
			}
			
			// Cleared even when the write or delete threw, so the next attempt waits for another
			// change or pause.
			scoresForPostingNeedSaving = false;
		}
	}

	//////////////////////////////////////////////////////////////////
	private void UpdatePosts()
	{
		if(postFailCoolOff > 0)
		{
			// Unscaled time keeps the countdown running when Time.timeScale is zero. It only
			// advances on calls to UpdatePosts.
			postFailCoolOff -= Time.unscaledDeltaTime;
		}
		
		// Only one post is in flight at a time, and only when the queue has items, the cool-off
		// has expired and the remote config is current.
		if(webBehaviour.posting == false && scoresForPosting.Count > 0 && postFailCoolOff <= 0 && DramemexConfigControllerScript.instance.IsConfigFileInDate() == true)
		{
			string networkID = DramemexConfigControllerScript.instance.InfluenceNetworkID();
			string offerID = DramemexConfigControllerScript.instance.InfluenceOfferID();
			
			if(!String.IsNullOrEmpty(networkID) && !String.IsNullOrEmpty(offerID))
			{
				string idfa = AdControllerScript.instance.advertisingId;
				string url = DramemexConfigControllerScript.instance.InfluenceURL();
				// The head stays in the queue until PostCallback confirms it, which keeps posts in
				// FIFO order and lets a failed post be retried.
				Score score = scoresForPosting[0];

				string completedLocal = score.timestamp.ToString(DramemexConfigControllerScript.instance.InfluenceTimeStampFormat());
				DateTime utc = score.timestamp.ToUniversalTime();
				// Both timestamps use the same configured format, one as local time and one
				// converted to UTC.
				string completedUTC = utc.ToString(DramemexConfigControllerScript.instance.InfluenceTimeStampFormat());

				int type = score.type;

				if(Debug.isDebugBuild)
				{
					Debug.Log("Post score, network_id: " + networkID + ", offer_id: " + offerID + ", idfa: " + idfa + ", tracking: " + AdControllerScript.instance.trackingEnabled + ", score: " + score.value + ", completed_local: " + completedLocal + ", completed: " + completedUTC + ", scoreinfo: " + type);
				}

				// If tracking is off or the advertising id or URL is empty, nothing is sent and
				// the score stays queued, so the check repeats on later calls.
				if(AdControllerScript.instance.trackingEnabled == true && !String.IsNullOrEmpty(idfa) && !String.IsNullOrEmpty (url))
				{
					WWWForm form = new WWWForm();
					form.AddField("network_id", networkID);
					form.AddField("offer_id", offerID);
					form.AddField("google_aid", idfa);
					form.AddField("score", score.value.ToString());
					form.AddField("completed_local", completedLocal);
					form.AddField("completed", completedUTC);
					form.AddField("scoreinfo", type);
					// The Score is passed as context so PostCallback knows which entry to remove.
					webBehaviour.Post(url, form, this.PostCallback, score);
				}
			}
			else
			{
				// misconfigured, clear queue
				scoresForPosting.Clear();
				// With ids missing, the queue is emptied and marked dirty, and the file is
				// rewritten at the next pause or SubmitLatestScore.
				scoresForPostingNeedSaving = true;
			}
		}
	}

	//////////////////////////////////////////////////////////////////
	public void PostCallback(System.Object context, bool success)
	{
		// On success the posted score is removed. On failure, postFailCoolOff is set to
		// postFailRetryTime (60 seconds) and the same head score is tried again afterwards.
		if(success)
		{
			Score score = (Score)context;

			// Guards against the score having been trimmed by SubmitLatestScore or cleared by
			// UpdatePosts while the post was in flight.
			if(scoresForPosting.Contains(score))
			{
				scoresForPosting.Remove(score);
				scoresForPostingNeedSaving = true;
				if(Debug.isDebugBuild)
				{
					Debug.Log("Post success score removed");
				}
			}
		}
		else
		{
			// start cool off between posting
			postFailCoolOff = postFailRetryTime;
		}
	}

	//////////////////////////////////////////////////////////////////private
    public void SubmitBestScore(int value)
    {
        // Only submit the highest score per local gamer
		if(authenticated == true && !string.IsNullOrEmpty(androidLeaderboardName))
		{
			// When signed out, nothing is sent now. The stored score is uploaded by
			// LoadCurrentPlayerLeaderboardScoreSucceededEvent after the next sign-in if it beats
			// the server value.
			PlayGameServices.submitScore(androidLeaderboardName, value, string.Empty);
		}
		
		FlurryControllerScript.instance.LogEventWithParameters("Score", "Value", value.ToString());
		// Stored locally whether or not the player is signed in.
		SaveDataScript.instance.SetScore(value);
		SaveDataScript.instance.Save(); // SetScore doesn't save
		
		if(Debug.isDebugBuild)
		{
			Debug.Log("Submit score: " + value);
		}
    }
	
	//////////////////////////////////////////////////////////////////
	public enum EAchievement
	{
		EAchievement1,
		EAchievement2,
		EAchievement3,
		EAchievement4,
		EAchievement5,
		
		/// <summary>
		/// Count sentinel (5), used as the loop bound over achievements and as the minimum length
		/// of androidAchievementIds. It is not a real achievement.
		/// </summary>
		Noof,
	}

	//////////////////////////////////////////////////////////////////
	public void SubmitAchievement(EAchievement achievement)
	{
		// Queued and saved first, so the unlock is kept while signed out and sent by
		// UpdateAchievements after the next authentication.
		SaveDataScript.instance.QueueAchievement(achievement, true);
		SaveDataScript.instance.Save(); // QueueAchievement doesn't save

		if(authenticated)
		{
			UpdateAchievements();
		}
	}

	//////////////////////////////////////////////////////////////////
	public void Share(int score)
	{
		string shareText = preScoreShareText + score.ToString() + postScoreShareText + " " + androidShareLink;
		// Calls the text-only overload, so the intent is sent as text/plain.
		Share(shareText);
	}

	//////////////////////////////////////////////////////////////////
	public void Share(string text, Texture2D image = null)
	{
		FlurryControllerScript.instance.LogEvent("Share");
		
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		// Builds an Android ACTION_SEND intent through JNI wrappers, and the OS shows the chooser
		// of receiving apps.
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

		if(image != null)
		{
			byte[] bytes = image.EncodeToPNG();
			string filepath = System.IO.Path.Combine(Application.temporaryCachePath, "imageToShare.png");
			System.IO.File.WriteAllBytes(filepath, bytes);

			AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + filepath);

			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
			intentObject.Call<AndroidJavaObject>("setType", "image/png");
		}
		else
		{
			intentObject.Call<AndroidJavaObject>("setType", "text/plain");
		}

		// Text and subject are added for both text and image shares.
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), iosShareTitle);

		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		// Started from Unity's current activity, which the intent needs as its launch context.
		currentActivity.Call("startActivity", intentObject);
	}

	//////////////////////////////////////////////////////////////////
	public void OpenFacebook()
	{
	    if(launchingTwitter)
	    {
	        return;
	    }

		Application.OpenURL(facebookLink);
		FlurryControllerScript.instance.LogEvent("FacebookLink");

	}

	//////////////////////////////////////////////////////////////////
	public void OpenTwitter()
	{
	    if(launchingTwitter)
	    {
	        return;
	    }

		// Plays the click sound here, which OpenFacebook does not do.
		SFXControllerScript.instance.PlaySound(ESound.Click, 1f, false, false);

		FlurryControllerScript.instance.LogEvent("TwitterLink");
	    StartCoroutine(OpenTwitterRoutine());
	}

	//////////////////////////////////////////////////////////////////
	private IEnumerator OpenTwitterRoutine()
	{
	    launchingTwitter = true;
	    hasAppPaused = false;
		Application.OpenURL(twitterAppLink);
		// Opening the app link pauses this app if the app is installed. OnApplicationPause then
		// sets hasAppPaused within the one real-time second waited here.
		yield return new WaitForSecondsRealtime(1f);

		// No pause within the second means the app link did not open anything, so the web link is
		// opened instead.
		if(hasAppPaused == true)
		{
			// twitter application would have launched and web link not required
			hasAppPaused = false;
		}
		else
		{
			// Twitter app not installed, use the web link
			Application.OpenURL(twitterLink);
		}

	    // Cleared after either branch, which lets OpenFacebook and OpenTwitter respond again.
	    launchingTwitter = false;
	}

    ///////////////////////////////////////////////////////////////////
    public void OpenRateApp()
    {
        Application.OpenURL(androidRateLink);
		FlurryControllerScript.instance.LogEvent("RateApp");
    }

	//////////////////////////////////////////////////////////////////
	public void OpenDramemexGames()
	{
		Application.OpenURL(androidDramemexGamesLink);
		FlurryControllerScript.instance.LogEvent("MoreGamesLink");
	}

    ///////////////////////////////////////////////////////////////////
    public void LoadScoresIOS()
    {
    }

}
