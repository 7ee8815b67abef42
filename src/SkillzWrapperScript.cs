using UnityEngine;
using SkillzSDK;

// Skillz tournaments (put on the Skillz delegate prefab): Launch opens the Skillz portal, a match
// beginning starts a game, and skillzActive holds while the Skillz session runs.
public class SkillzWrapperScript : MonoBehaviour
{
	public static SkillzWrapperScript instance { get; private set; }

	public bool skillzActive
	{
		get { return Api.IsSessionActive; }
	}

	void Awake()
	{
		if (instance != null && instance != this)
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
	}
}
