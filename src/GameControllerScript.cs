using UnityEngine;
using System.Collections.Generic;

public enum EGameState
{
	Title,
	Ingame,
	Continue,
	Shop,
	MoreGames,
	Pause
}

// Runs the game's flow as a stack of EGameState: the top state's panel is open, the others are
// closed. Title at the bottom; a game pushes Ingame, and the continue offer, shop, more games and
// pause go on top of what they were opened from.
public class GameControllerScript : MonoBehaviour
{
	public Camera nguiCamera;
	public GlobalPanelScript globalPanelScript;
	public TitlescreenPanelScript titlescreenPanel;
	public ContinuePanelScript continuePanel;
	public ShopPanelScript shopPanel;
	public DramemexGamesPanelScript dramemexGamesPanel;
	public PanelScript pausePanel;
	// The title screen's more-games button.
	public UI2DSprite dramemexButton;
	// Unscaled seconds of slowed game over before the continue offer or the title screen.
	public float gameOverDelay = 1.0f;

	public static GameControllerScript instance { get; private set; }

	List<EGameState> stack = new List<EGameState>();
	GameSceneBaseScript gameScene;
	bool continueAllowed;
	bool isContinue;
	bool gameOverPending;
	float gameOverTimer;
	float timeScale = 1.0f;
	int gamesSinceAd;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		SaveDataScript.instance.LoadLevelNumber(0);
		PushState(EGameState.Title);

		// The more-games button shows only where the config enables it, with the config's image when
		// one is set.
		dramemexButton.gameObject.SetActive(ConfigCommonScript.instance.enableDramemexButton);
		if(ConfigCommonScript.instance.dramemexButtonOverride)
		{
			dramemexButton.sprite2D = ConfigCommonScript.instance.dramemexButtonOverride;
		}

		// Banners come on once a game has been played, or from the start where the config says so.
		if(ConfigCommonScript.instance.defaultBannerOnFirstPlay)
		{
			AdControllerScript.instance.EnableBannerAds(true);
		}

		if(SaveDataScript.instance.MusicEnabled())
		{
			MusicControllerScript.instance.PlayMusic(EMusic.IngameMusic);
		}
	}

	void Update()
	{
		UpdateState();
	}

	// The loaded level's game scene, found once it has loaded.
	GameSceneBaseScript GameScene()
	{
		if(!gameScene)
		{
			gameScene = FindObjectOfType<GameSceneBaseScript>();
		}
		return gameScene;
	}

	public EGameState GetState()
	{
		return stack.Count > 0 ? stack[stack.Count - 1] : EGameState.Title;
	}

	public void PushState(EGameState newState)
	{
		// Pause is only for a game in play, and only where the config enables it.
		if(newState == EGameState.Pause && (!ConfigCommonScript.instance.enablePauseFunction || GetState() != EGameState.Ingame))
		{
			return;
		}

		if(stack.Count > 0)
		{
			ExitState(GetState());
		}
		stack.Add(newState);
		SetState(newState);
	}

	public void PopState()
	{
		// The title screen at the bottom always stays.
		if(stack.Count <= 1)
		{
			return;
		}

		ExitState(GetState());
		stack.RemoveAt(stack.Count - 1);
		SetState(GetState());
	}

	// Entering a state (pushed, or uncovered by a pop) opens its panel.
	void SetState(EGameState newState)
	{
		PanelScript panel = GetPanel(newState);
		if(panel)
		{
			panel.Open();
		}

		switch(newState)
		{
		case EGameState.Pause:
			Time.timeScale = 0;
			break;
		}
	}

	void UpdateState()
	{
		switch(GetState())
		{
		case EGameState.Ingame:
			// The game scene reported its end through AllowContinue; after the slow-motion delay
			// comes the continue offer or the end of the game.
			if(gameOverPending)
			{
				gameOverTimer -= Time.unscaledDeltaTime;
				if(gameOverTimer <= 0)
				{
					gameOverPending = false;
					if(continueAllowed)
					{
						PushState(EGameState.Continue);
					}
					else
					{
						EndGame();
					}
				}
			}
			break;
		}
	}

	// Leaving a state (popped, or covered by a push) closes its panel.
	void ExitState(EGameState oldState)
	{
		PanelScript panel = GetPanel(oldState);
		if(panel)
		{
			panel.Close();
		}

		switch(oldState)
		{
		case EGameState.Pause:
			Time.timeScale = timeScale;
			break;
		}
	}

	PanelScript GetPanel(EGameState gameState)
	{
		switch(gameState)
		{
		case EGameState.Title:
			return titlescreenPanel;
		case EGameState.Continue:
			return continuePanel;
		case EGameState.Shop:
			return shopPanel;
		case EGameState.MoreGames:
			return dramemexGamesPanel;
		case EGameState.Pause:
			return pausePanel;
		}
		return null;
	}

	public void StartGame()
	{
		if(GetState() != EGameState.Title || !GameScene())
		{
			return;
		}

		isContinue = false;
		continueAllowed = false;
		gameOverPending = false;
		PushState(EGameState.Ingame);
		gameScene.ShopItemActive(SaveDataScript.instance.GetActiveItem());
		// The game scene moves on to Normal by itself once any tutorial is closed.
		gameScene.SetState(GameSceneBaseScript.EState.Start);
	}

	// Called by the game scene as it enters End, with whether this game may still offer a continue.
	public void AllowContinue(bool allow)
	{
		continueAllowed = allow && continuePanel.AnyValidOptions();
		gameOverPending = true;
		gameOverTimer = gameOverDelay;
	}

	public bool IsContinueAllowed()
	{
		return continueAllowed;
	}

	// True from a continue until the next fresh start: the game scene keeps score and grid.
	public bool IsContinue()
	{
		return isContinue;
	}

	public void ContinueGame()
	{
		if(GetState() != EGameState.Continue)
		{
			return;
		}

		isContinue = true;
		PopState();
		// The game scene's Start clears the grid around the paddle and relaunches.
		gameScene.SetState(GameSceneBaseScript.EState.Start);
		continueAllowed = false;
	}

	public void EndGame()
	{
		if(!stack.Contains(EGameState.Ingame))
		{
			return;
		}

		int score = gameScene.Score();
		if(score > SaveDataScript.instance.GetScore())
		{
			SocialControllerScript.instance.SubmitBestScore(score);
		}
		SocialControllerScript.instance.SubmitLatestScore(score, isContinue);

		continueAllowed = false;
		gameOverPending = false;
		// Back to the title screen at the bottom of the stack, closing whatever is on top.
		ExitState(GetState());
		stack.RemoveRange(1, stack.Count - 1);
		SetState(GetState());
		// Intro resets the scene and the grid, which clears its board and idles in IntroIdle.
		gameScene.SetState(GameSceneBaseScript.EState.Intro);

		// Banners come on as a game ends; the ad controller keeps them off for no-ads and where the
		// config turns them off.
		AdControllerScript.instance.EnableBannerAds(true);
		gamesSinceAd++;
		if(gamesSinceAd >= DramemexConfigControllerScript.instance.AdInterval() && AdControllerScript.instance.DisplayInterstitialAd())
		{
			ResetAdIntervalCounters();
		}
	}

	public void ResetAdIntervalCounters()
	{
		gamesSinceAd = 0;
	}

	public void SetTimeScale(float newTimeScale)
	{
		timeScale = newTimeScale;
		if(!IsPaused())
		{
			Time.timeScale = newTimeScale;
		}
	}

	public bool IsPaused()
	{
		return GetState() == EGameState.Pause;
	}

	// Toggles the pause of a game in play (the pause and resume buttons).
	public void OnPausePress()
	{
		if(IsPaused())
		{
			PopState();
		}
		else
		{
			PushState(EGameState.Pause);
		}
	}

	// The title's more-games button: the other games, over the title screen.
	public void OnDramemexButtonPress()
	{
		if(titlescreenPanel.GetPanelState() != PanelScript.EState.Open)
		{
			return;
		}

		SFXControllerScript.instance.PlaySound(ESound.Click);
		PushState(EGameState.MoreGames);
	}

	// The pause panel's quit: the game ends now, with no continue offered.
	public void OnQuitPress()
	{
		if(IsPaused())
		{
			PopState();
			gameScene.GamePrematureEnd();
		}
	}

	// Swipes count only in a game in play, not paused and without the tutorial up.
	public bool IsGameInteractive()
	{
		return GetState() == EGameState.Ingame && GameScene() && gameScene.GetState() == GameSceneBaseScript.EState.Normal && !IsTutorialDisplayed();
	}

	public void DisplayTutorial(Sprite sprite)
	{
		globalPanelScript.ShowTutorial(sprite);
	}

	public bool IsTutorialDisplayed()
	{
		return globalPanelScript.IsTutorialDisplayed();
	}

	public void AwardTokens(int amount, string awardText, bool instantChangeDisplay)
	{
		SaveDataScript.instance.SetTokens(SaveDataScript.instance.GetTokens() + amount);
		SaveDataScript.instance.Save();
		globalPanelScript.tokensDisplay.UpdateValue(SaveDataScript.instance.GetTokens(), awardText, instantChangeDisplay);
	}
}
