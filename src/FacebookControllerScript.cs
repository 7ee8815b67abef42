using UnityEngine;

// Facebook app invites: usable once ConfigCommonScript holds an app id and an invite link.
public class FacebookControllerScript : MonoBehaviour
{
	public static FacebookControllerScript instance { get; private set; }

	void Awake()
	{
		instance = this;
	}

	public bool IsInitialised()
	{
		ConfigCommonScript config = ConfigCommonScript.instance;
		return !string.IsNullOrEmpty(config.facebookAppID) && !string.IsNullOrEmpty(config.facebookInviteLink);
	}

	public void FacebookAppInvite()
	{
		if (!IsInitialised())
		{
			return;
		}
		Application.OpenURL(ConfigCommonScript.instance.facebookInviteLink);
		FlurryControllerScript.instance.LogEvent("FacebookInvite");
	}
}
