/*
 * Runs one game scene as a state machine driven by Unity's per-frame Update, where SetState first
 * lets ExitState undo the old state's effects, then runs the new state's entry actions, and only
 * then records the new state. A round goes from Setup or Intro (reset) to Start (a half-second
 * countdown that waits for any tutorial) to Normal (timer and score) to End. Normal switches to
 * End once something calls SetGameOver, and GamePrematureEnd forces End with no continue offered.
 * Shop item ids choose an index into six texture arrays, which are applied to the background
 * materials prepared in Start.
 */
using UnityEngine;
using System;

public class GameSceneScript : GameSceneBaseScript
{
    /// <summary>
    /// Declaration order matters, since ShopItemActive casts the chosen value to an int and uses it
    /// as the texture-set index (Item1 is 0, Item5 is 4).
    /// </summary>
    public enum EShopItem
    {
        Item1,
        Item2,
        Item3,
        Item4,
        Item5
    }

    public static GameSceneScript instance { get; private set; }
    public EShopItem currentItem { get; private set; }


    [Header ("Gameplay")]
    public GridControllerScript gridController;

    [Header ("Audio")]
    public AudioClip gameOverSound;

    [Header ("Shop")]
    public Material backgroundAlone01Material;
    public Material backgroundAlone02Material;
    public Material backgroundAlone03Material;
    public Material backgroundSurroundMaterial;
    public Material backgroundGridMaterial;
    public Material backgroundWallMaterial;
    public Texture[] alone01Textures;
    public Texture[] alone02Textures;
    public Texture[] alone03Textures;
    public Texture[] surroundTextures;
    public Texture[] gridTextures;
    public Texture[] wallTextures;

    public GameObject backgroundModel;

    public Sprite tutorialSprite;

    public CameraScript gameCamera;    

    /// <summary>
    /// Whether the next End lets the player continue; it is set true by Reset and ResetContinue and
    /// cleared when End is entered, so at most one continue is offered per reset.
    /// </summary>
    bool offerContinue;
    int score;
    float time;
    bool gameOver;
    float countdown;

    [Header ("Pools")]
    [Header ("Common")]
    public int scoreForHard = 100;

    /// <summary>
    /// Background materials returned by CloneAndReplaceSharedMaterials for backgroundModel; all
    /// texture swaps go through these fields, so they must be filled before SetBackgroundTextureSet
    /// runs.
    /// </summary>
    Material myAlone01Material;
    Material myAlone02Material;
    Material myAlone03Material;
    Material mySurroundMaterial;
    Material myGridMaterial;
    Material myWallMaterial;
    /// <summary>
    /// Limits the tutorial to the first fresh start handled by this component.
    /// </summary>
    bool firstPlay = true;


    void Awake ()
    {
        // A second copy destroys its own GameObject and returns before claiming the static
        // instance, so the first copy stays in charge.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
    }

    void Start ()
    {
        // Materials are prepared before entering Setup so that a shop item applied later finds
        // them filled.
        SetupBackgroundMaterials();
        SetState(EState.Setup);
    }

    Vector3 GetPointOnPlaneFromRay(Plane plane, Ray ray)
    {
        float distance;
        Vector3 point = Vector3.zero;
        // If the ray misses the plane, Vector3.zero comes back, so callers can't tell a miss from
        // a hit at the origin.
        if (plane.Raycast (ray, out distance))
        {
            point = ray.GetPoint (distance);
        }
        return point;
    }

    void Update ()
    {
        UpdateState();
    }

    override public void SetState (EState newState)
    {
        // Runs while state still holds the old value, which is how ExitState knows what to undo.
        ExitState(newState);

        switch (newState)
        {
            case EState.Setup:
                // With no config object present, the config scene is loaded in the background, and
                // this scene still resets.
                if (ConfigCommonScript.instance == null)
                {
                    UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("ConfigScene");
                }

                Reset();
            break;
            case EState.IntroOnStart:
            case EState.Intro:
                Reset();
            break;
            case EState.Start:
                // A fresh game zeroes the score; a continued game keeps its score, clears the
                // game-over flag and lets the grid resume.
                if (!GameControllerScript.instance.IsContinue())
                {
                    score = 0;
                    countdown = 0.5f;

                    // Clearing firstPlay before showing the tutorial means later fresh starts skip
                    // it.
                    if (firstPlay && tutorialSprite != null)
                    {
                        firstPlay = false;

                        GameControllerScript.instance.DisplayTutorial(tutorialSprite);
                    }
                }
                else
                {
                    countdown = 0.5f;
                    gameOver = false;
                    gridController.ContinueGame();
                }
            break;
            case EState.Normal:
            break;
            case EState.End:
                gridController.EndGame();

                // The current continue permission is handed over and then cleared, so a later End
                // before a reset offers no continue.
                GameControllerScript.instance.AllowContinue(offerContinue);

                offerContinue = false;
                
                // Slows the game to a tenth of normal speed; ExitState sets it back to 1 when End
                // is left.
                GameControllerScript.instance.SetTimeScale (0.1f);
                SFXControllerScript.instance.PlaySound(gameOverSound);
            break;
        }

        state = newState;
    }

    void UpdateState ()
    {
        switch (state)
        {
            case EState.Setup:
            break;
            case EState.IntroOnStart:
            case EState.Intro:
            break;
            case EState.Start:
                // The countdown is paused while the tutorial is up, so the half second only starts
                // after it closes, and it uses scaled time.
                if (!GameControllerScript.instance.IsTutorialDisplayed())
                {
                    countdown -= Time.deltaTime;
                    if (countdown <= 0)
                    {
                        SetState(EState.Normal);
                    }
                }
            break;
            case EState.Normal:
                time += Time.deltaTime;

                HandleInput();
                
                // The score is derived from the grid, for example a newTileHealth of 5 gives a
                // score of 4.
                score = gridController.newTileHealth - 1;
                // SetGameOver only sets this flag, and the switch to End happens here, on the next
                // Normal frame.
                if (gameOver)
                {
                    SetState(EState.End);
                }
            break;
            case EState.End:
            break;
        }

        UpdateCamera();
    }

    void ExitState (EState nextState)
    {
        switch (state)
        {
            case EState.IntroOnStart:
            break;
            case EState.Normal:
            break;
            case EState.End:
                // Leaving End undoes the slow motion set on entry.
                GameControllerScript.instance.SetTimeScale (1);
            break;
        }
    }

    public void GenerateToken (Vector3 position, string text)
    {
        // The position parameter is not used; each call awards exactly one token, passing the text
        // along.
        GameControllerScript.instance.AwardTokens (1, text, true);
    }
    
    void HandleInput ()
    {
    }
    
    void UpdateCamera ()
    {
    }

    void Reset ()
    {
        // Each reset permits one continue again and clears the timer and game-over flag before
        // resetting camera and grid.
        offerContinue = true;

        time = 0;
        gameOver = false;

        gameCamera.Reset();
        gridController.Reset ();
    }
    
    void SetupBackgroundMaterials ()
    {
        myAlone01Material = GameObjectExtensionScript.CloneAndReplaceSharedMaterials(backgroundModel, backgroundAlone01Material, true);
        myAlone02Material = GameObjectExtensionScript.CloneAndReplaceSharedMaterials(backgroundModel, backgroundAlone02Material, true);
        myAlone03Material = GameObjectExtensionScript.CloneAndReplaceSharedMaterials(backgroundModel, backgroundAlone03Material, true);
        mySurroundMaterial = GameObjectExtensionScript.CloneAndReplaceSharedMaterials(backgroundModel, backgroundSurroundMaterial, true);
        myGridMaterial = GameObjectExtensionScript.CloneAndReplaceSharedMaterials(backgroundModel, backgroundGridMaterial, true);
        myWallMaterial = GameObjectExtensionScript.CloneAndReplaceSharedMaterials(backgroundModel, backgroundWallMaterial, true);
    }

    void SetBackgroundTextureSet (int set)
    {
        // Each array may be shorter than the others; a material whose array has no entry at this
        // index keeps its current texture.
        if (set < alone01Textures.Length)
        {
            myAlone01Material.mainTexture = alone01Textures[set];
        }

        if (set < alone02Textures.Length)
        {
            myAlone02Material.mainTexture = alone02Textures[set];
        }

        if (set < alone03Textures.Length)
        {
            myAlone03Material.mainTexture = alone03Textures[set];
        }

        if (set < surroundTextures.Length)
        {
            mySurroundMaterial.mainTexture = surroundTextures[set];
        }

        if (set < gridTextures.Length)
        {
            myGridMaterial.mainTexture = gridTextures[set];
        }

        if (set < wallTextures.Length)
        {
            myWallMaterial.mainTexture = wallTextures[set];
        }
    }

    public void SetGameOver ()
    {
        gameOver = true;
    }

    override public void GamePrematureEnd ()
    {
        // Ignored once the game has ended, so an End already reached keeps its continue offer;
        // otherwise the offer is cleared before entering End.
        if (state != EState.End)
        {
            offerContinue = false;
            SetState(EState.End);
        }
    }

    override public int Score ()
    {
        return score;
    }

    public float GetGameTime ()
    {
        return time;
    }

    public void ResetContinue ()
    {
        offerContinue = true;
    }

    override public void ShopItemActive (string itemID)
    {
        // A null or empty id counts as the first item; an unknown id leaves currentItem unchanged
        // but still reapplies its texture set, for example "shopitem3" gives Item3 and texture set
        // 2.
        if (string.IsNullOrEmpty(itemID) || itemID.CompareTo("shopitem1") == 0)
        {
            currentItem = EShopItem.Item1;
        }
        else if (itemID.CompareTo("shopitem2") == 0)
        {
            currentItem = EShopItem.Item2;
        }
        else if (itemID.CompareTo("shopitem3") == 0)
        {
            currentItem = EShopItem.Item3;
        }
        else if (itemID.CompareTo("shopitem4") == 0)
        {
            currentItem = EShopItem.Item4;
        }
        else if (itemID.CompareTo("shopitem5") == 0)
        {
            currentItem = EShopItem.Item5;
        }

        SetBackgroundTextureSet ((int)currentItem);
    }

    override public bool IsGameOver ()
    {
        return state == EState.End;
    }

    public float Difficulty ()
    {
        // A step between easy and hard, for example with scoreForHard at 100 a score of 99 gives 0
        // and a score of 100 gives 1.
        return score >= scoreForHard ? 1 : 0;
    }
}
