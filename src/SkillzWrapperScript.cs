using UnityEngine;
using SkillzSDK;

// Skillz tournaments (put on the Skillz delegate prefab): Launch opens the Skillz portal, a match
// beginning starts a game, its score is reported once the game is back on the title screen, and
// skillzActive holds while the Skillz session runs.
public class SkillzWrapperScript : MonoBehaviour
{
	public static SkillzWrapperScript instance { get; private set; }

	public bool skillzActive
	{
		get { return Api.IsSessionActive; }
	}

	// The running match's game score, -1 when no match game is being watched.
	private int matchScore = -1;

	void Awake()
	{
		// The Skillz delegate's copy wakes first; the common scene's drops out.
		if (instance != null)
		{
			Destroy(this);
			return;
		}
		instance = this;
	}

	void OnEnable()
	{
		Api.OnMatchWillBegin += OnMatchWillBegin;
	}

	void OnDisable()
	{
		Api.OnMatchWillBegin -= OnMatchWillBegin;
	}

	void Update()
	{
		if (matchScore < 0 || !Api.IsMatchInProgress)
		{
			return;
		}
		if (GameControllerScript.instance.GetState() != EGameState.Title)
		{
			matchScore = GameSceneScript.instance.Score();
		}
		else
		{
			Api.ReportScore(matchScore);
			matchScore = -1;
		}
	}

	public void Launch()
	{
		FlurryControllerScript.instance.LogEvent("LaunchSkillz");
		Api.LaunchSkillz();
	}

	void OnMatchWillBegin(Match match)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("SkillzWrapperScript: match began: " + match.Name);
		}
		GameControllerScript.instance.StartGame();
		matchScore = 0;
	}
}
