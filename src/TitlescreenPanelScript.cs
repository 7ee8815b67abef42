/*
 * Drives the title screen panel: its slide-in bars are registered with the base PanelScript in
 * Start, before base.Start runs. Each frame it sets which buttons show, depending on whether
 * skillzSupport is Exclusive and whether skillzActive is set, and it refreshes a countdown to
 * Christmas. Every button handler does nothing unless the panel is fully open, so presses during
 * slide animations are ignored.
 */
using UnityEngine;
using System;

public class TitlescreenPanelScript : PanelScript
{
    public UIBarSliderScript titleBar;
    public UIBarSliderScript optionsBar;
    public UIBarSliderScript startIconBar;
    public UIBarSliderScript christmasBar;
    public GameObject startGameButton;
    public UI2DSprite titleLogo;
    public UIButton soundButton;
    public UIButton googlePlayButton;
    public UIButton rateButton;
    public UIButton leaderboardButton;
    public UIButton facebookInviteButton;
    public UI2DSprite shopButton;
    public GameObject shopButtonAlert;
    public GameObject timeTillChristmasDisplay;

    UILabel timeTillChristmasString;

    void Awake ()
    {
        // Config images are applied only when the config object exists; the start sprite is
        // replaced only if both the image and a UI2DSprite on the bar are present.
        if (ConfigCommonScript.instance != null)
        {
            SetGameLogo(ConfigCommonScript.instance.gameLogo);
            shopButton.sprite2D = ConfigCommonScript.instance.shopButtonImage;
            if (ConfigCommonScript.instance.startButtonImage && startIconBar.GetComponent<UI2DSprite>())
            {
                startIconBar.GetComponent<UI2DSprite>().sprite2D = ConfigCommonScript.instance.startButtonImage;
            }
        }

        if (timeTillChristmasDisplay)
        {
            timeTillChristmasString = timeTillChristmasDisplay.GetComponentInChildren<UILabel>();
        }
    }

    override public void Start ()
    {
        // Bars are added before base.Start so that the base panel sees them; openOrder sets the
        // order in which they appear, and the optional Christmas bar goes last.
        allBars.Add(titleBar);
        allBars.Add(optionsBar);
        allBars.Add(startIconBar);

        if (christmasBar)
        {
            allBars.Add(christmasBar);
        }

        openOrder.Add(titleBar);
        openOrder.Add(optionsBar);
        openOrder.Add(startIconBar);

        if (christmasBar)
        {
            openOrder.Add(christmasBar);
        }

        googlePlayButton.gameObject.SetActive(true);

        shopButtonAlert.SetActive(ShopPanelScript.instance.CanIAffordToBuySomething());

        UpdateChristmasDisplay();

        base.Start();
    }

    override public void Update ()
    {
        UpdateButtons();
        base.Update();
    }

    void UpdateButtons ()
    {
        // In Exclusive mode the normal play, rate and sound controls show only while skillzActive
        // is false, and the invite button also needs the Facebook controller initialised.
        if (ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.Exclusive)
        {
            startIconBar.gameObject.SetActive(!SkillzWrapperScript.instance.skillzActive);
            startGameButton.SetActive(!SkillzWrapperScript.instance.skillzActive);
            rateButton.gameObject.SetActive(!SkillzWrapperScript.instance.skillzActive);
            soundButton.gameObject.SetActive(!SkillzWrapperScript.instance.skillzActive);
            googlePlayButton.gameObject.SetActive(false);
            leaderboardButton.gameObject.SetActive(false);
            shopButton.gameObject.SetActive(false);
            facebookInviteButton.gameObject.SetActive(FacebookControllerScript.instance.IsInitialised() &&
                !SkillzWrapperScript.instance.skillzActive);
        }
        else
        {
            // The sign-in button's sprite shows whether the player is currently signed in.
            googlePlayButton.normalSprite = SocialControllerScript.instance.authenticated ? "UI_button_googleplay_out" : "UI_button_googleplay_in";
            leaderboardButton.gameObject.SetActive(SocialControllerScript.instance.IsLeaderboardSupported());
            shopButtonAlert.SetActive(ShopPanelScript.instance.CanIAffordToBuySomething ());
            facebookInviteButton.gameObject.SetActive(false);
        }

        // While music is enabled, the sprite named with "_off" is shown.
        soundButton.normalSprite = SaveDataScript.instance.MusicEnabled() ? "UI_button_sound_off" : "UI_button_sound";

        UpdateChristmasDisplay();
    }

    void UpdateChristmasDisplay ()
    {
        if (timeTillChristmasDisplay && timeTillChristmasString)
        {
            TimeSpan timeTillChristmas = GetTimeTillChristmas();

            // Shown only when the config controller exists, supports the countdown and fewer than
            // 24 days remain; the text is refreshed even while hidden.
            timeTillChristmasDisplay.SetActive(DramemexConfigControllerScript.instance != null &&
                DramemexConfigControllerScript.instance.ChristmasCountdownSupport() && timeTillChristmas.Days < 24);
            // Minutes and seconds are padded to two digits but hours are not, for example 3 days,
            // 4 hours, 5 minutes and 7 seconds shows "3 days" and then "4:05:07" on the next line.
            timeTillChristmasString.text = string.Concat(timeTillChristmas.Days, " days\n", timeTillChristmas.Hours, timeTillChristmas.Minutes < 10 ? ":0" : ":", timeTillChristmas.Minutes, timeTillChristmas.Seconds < 10 ? ":0" : ":", timeTillChristmas.Seconds);
        }
    }

    TimeSpan GetTimeTillChristmas ()
    {
        DateTime now = DateTime.Now;
        // The target is midnight at the start of this year's Christmas, in local time.
        DateTime christmas = new DateTime(now.Year, 12, 25);

        // Once that midnight has passed, the target moves to next year, so during Christmas Day
        // itself the count already aims at the following year.
        if (now.CompareTo(christmas) > 0)
        {
            christmas = christmas.AddYears(1);
        }

        return christmas - now;
    }

    public void SetGameLogo (Sprite newGameLogo)
    {
        titleLogo.sprite2D = newGameLogo;
    }

    public void OnSoundButton ()
    {
        if (GetPanelState() != PanelScript.EState.Open)
        {
            return;
        }

        // Music is toggled, and the sound effects setting is then made to follow it, so one button
        // switches both.
        SaveDataScript.instance.SetMusicEnabled(!SaveDataScript.instance.MusicEnabled());

        if (SaveDataScript.instance.MusicEnabled())
        {
            MusicControllerScript.instance.PlayMusic(EMusic.IngameMusic);
        }
        else
        {
            MusicControllerScript.instance.StopMusic();
        }
        SaveDataScript.instance.SetSFXEnabled(SaveDataScript.instance.MusicEnabled());

        SFXControllerScript.instance.PlaySound(ESound.Click);
    }

    public void OnRatePress ()
    {
        if (GetPanelState() != PanelScript.EState.Open)
        {
            return;
        }

        SFXControllerScript.instance.PlaySound(ESound.Click);
        SocialControllerScript.instance.OpenRateApp();
    }

    public void OnLeaderboardPress ()
    {
        if (GetPanelState() != PanelScript.EState.Open)
        {
            return;
        }

        SFXControllerScript.instance.PlaySound(ESound.Click);
        SocialControllerScript.instance.OpenLeaderboards();
    }

    public void OnOpenShopPress ()
    {
        if (GetPanelState() != PanelScript.EState.Open)
        {
            return;
        }

        SFXControllerScript.instance.PlaySound(ESound.Click);
        GameControllerScript.instance.PushState (EGameState.Shop);
    }

    public void OnGooglePlayButton ()
    {
        if (GetPanelState() != PanelScript.EState.Open)
        {
            return;
        }

        SFXControllerScript.instance.PlaySound(ESound.Click);
        // A signed-in player gets a confirmation alert whose two callbacks do the sign-out or just
        // click; a signed-out player is sent straight to sign-in.
        if (SocialControllerScript.instance.authenticated)
        {
            AlertPanelScript.instance.Alert("Google Play", "Are you sure you want to sign out of Google Play, your progress, scores and achievements will not be saved?", OnSignOutConfirm, OnSignOutCancel, "Sign Out", "Cancel");
        }
        else
        {
            SocialControllerScript.instance.GooglePlaySignIn();
        }
    }

    public void OnFacebookInvite ()
    {
        if (GetPanelState() != PanelScript.EState.Open)
        {
            return;
        }

        SFXControllerScript.instance.PlaySound(ESound.Click);
        FacebookControllerScript.instance.FacebookAppInvite();
    }
    
    void OnSignOutConfirm ()
    {
        SFXControllerScript.instance.PlaySound(ESound.Click);
        SocialControllerScript.instance.GooglePlaySignOut();
    }

    void OnSignOutCancel ()
    {
        SFXControllerScript.instance.PlaySound(ESound.Click);
    }

    public void StartGame ()
    {
        if (GetPanelState() != PanelScript.EState.Open)
        {
            return;
        }

        // In Exclusive mode the game is launched through the wrapper with no click sound;
        // otherwise the click plays and the game controller starts a game.
        if (ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.Exclusive)
        {
            SkillzWrapperScript.instance.Launch();
        }
        else
        {
            SFXControllerScript.instance.PlaySound(ESound.Click);
            GameControllerScript.instance.StartGame ();
        }
    }
}
