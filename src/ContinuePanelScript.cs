/*
 * A panel that lets the player continue a finished run or end it. The player can continue by
 * watching a video ad, directly when ads are removed, or by spending tokens. Open decides which
 * buttons show and sets their texts, looked up by key with fallback text. Each press handler
 * ignores input unless the panel is fully open. After a video press, the video button stays
 * disabled for one second; the countdown uses unscaled time and pauses while a fullscreen ad is
 * showing.
 */
using UnityEngine;


public class ContinuePanelScript : PanelScript
{  
	public UIBarSliderScript continueBar;
	public GameObject videoButton;
	public UISprite videoButtonIcon;
	public GameObject tokenButton;

	public UILabel tokenPriceLabel;
	public UILabel titleText;
	public UILabel subtitleText;
	public UILabel videoContinueText;
	public UILabel tokenContinueText;
	public UILabel startAgainText;

	public float timeTillVideoButtonEnable=0;

	private const float videoButtonDisableTime=1.0f;

	public override void Start()
	{  
		// The bar is added to both lists before base.Start runs, so it is already there when the
		// base panel starts.
		allBars.Add(continueBar);
		openOrder.Add (continueBar);
		
		base.Start();
	}

	public override void Update()
	{
		base.Update();

		// The countdown is held while a fullscreen ad is showing, so the button cannot come back
		// during the ad.
		if(!AdControllerScript.instance.IsDisplayingFullscreenAd())
		{
			if(timeTillVideoButtonEnable>0)
			{
				timeTillVideoButtonEnable-=Time.unscaledDeltaTime;
				if(timeTillVideoButtonEnable<=0)
				{
					videoButton.GetComponent<UIButton>().isEnabled=true;          
				}
			}
		}
	}

	public override void Open()
	{
		// Opening clears any countdown left from a previous press, so the button starts enabled.
		timeTillVideoButtonEnable=0;
		videoButton.GetComponent<UIButton>().isEnabled=true;       
		// Shown when a video ad is ready or ads are removed. With ads removed, the icon becomes a
		// play button and a press continues without an ad.
		videoButton.SetActive(AdControllerScript.instance.VideoAdReady() || SaveDataScript.instance.GetNoAds());
		videoButtonIcon.spriteName=SaveDataScript.instance.GetNoAds()?"UI_button_play":"UI_button_watchvid";
		// Example: with 20 tokens needed, a balance of 20 or more shows the button and 19 hides
		// it.
		tokenButton.SetActive(ConfigCommonScript.instance.enableTokensForContinue && ! (SaveDataScript.instance.GetTokens()<DramemexConfigControllerScript.instance.TokensForContinue()));
		tokenPriceLabel.text=DramemexConfigControllerScript.instance.TokensForContinue().ToString();

		titleText.text=DramemexConfigControllerScript.instance.GetProductString("continuetitletext","GREAT!");
		subtitleText.text=DramemexConfigControllerScript.instance.GetProductString("continuesubtitletext","ADD TO YOUR SCORE?");
		videoContinueText.text=DramemexConfigControllerScript.instance.GetProductString("continuevideotext","KEEP\nPLAYING");
		tokenContinueText.text=DramemexConfigControllerScript.instance.GetProductString("continuetokentext","KEEP\nPLAYING");
		startAgainText.text=DramemexConfigControllerScript.instance.GetProductString("continuestartagaintext","START\nAGAIN");

		base.Open ();
	}

	public void OnVideoPress()
	{
		if(GetPanelState()!=EState.Open)
		{
			return;
		}
		
		SFXControllerScript.instance.PlaySound(ESound.Click,1.0f);

		if(SaveDataScript.instance.GetNoAds())
		{
			GameControllerScript.instance.ContinueGame();
		}
		else
		{
			// The ad interval counters are reset only when DisplayVideoAd reports that the ad
			// started.
			if(AdControllerScript.instance.DisplayVideoAd (AdControllerScript.ERewardType.Continue))
			{
				GameControllerScript.instance.ResetAdIntervalCounters();
			}
		}
		// Disabled whichever branch ran, which blocks repeat presses until the timer in Update
		// enables it again.
		videoButton.GetComponent<UIButton>().isEnabled=false;
		timeTillVideoButtonEnable=videoButtonDisableTime;
	}

	public void OnTokenPress()
	{
		if(GetPanelState()!=EState.Open)
		{
			return;
		}
				
		SFXControllerScript.instance.PlaySound(ESound.Click,1.0f);

		// Rechecked at press time. A player short of tokens is sent to the shop instead, and no
		// tokens are taken.
		if(SaveDataScript.instance.GetTokens() >=DramemexConfigControllerScript.instance.TokensForContinue())
		{
			SaveDataScript.instance.SetTokens(SaveDataScript.instance.GetTokens()-DramemexConfigControllerScript.instance.TokensForContinue());
			SaveDataScript.instance.Save();
			GameControllerScript.instance.ContinueGame();
		}
		else
		{
			GameControllerScript.instance.PushState(EGameState.Shop);
		}
	}

	public void OnEndGame()
	{
		if(GetPanelState()!=EState.Open)
		{
			return;
		}

		// Ending is ignored while a fullscreen ad is showing.
		if(! AdControllerScript.instance.IsDisplayingFullscreenAd())
		{
			SFXControllerScript.instance.PlaySound(ESound.Click,1.0f);

			GameControllerScript.instance.EndGame();
		}
	}

	public bool AnyValidOptions()
	{
		// These are the conditions that make either continue button visible in Open. False means
		// the panel would offer only ending the game.
		return (AdControllerScript.instance.VideoAdReady() || SaveDataScript.instance.GetNoAds() || (ConfigCommonScript.instance.enableTokensForContinue && (! (SaveDataScript.instance.GetTokens()<DramemexConfigControllerScript.instance.TokensForContinue())) ));

	}
		

}
