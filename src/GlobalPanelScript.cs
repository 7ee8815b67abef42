using UnityEngine;

// Always-present UI over the game: the swipe cursor, the tokens display and the tutorial picture.
public class GlobalPanelScript : MonoBehaviour
{
	public GameObject cursor;
	public ValueAndChangeDisplayScript tokensDisplay;
	public UI2DSprite tutorial;

	void Start()
	{
		ShowCursor(false);
		tutorial.gameObject.SetActive(false);
		tokensDisplay.SetValue(SaveDataScript.instance.GetTokens());
	}

	void Update()
	{
		// Spending (a token continue) shows as a "-n" change; awards have already been shown.
		tokensDisplay.UpdateValue(SaveDataScript.instance.GetTokens());
	}

	public void ShowCursor(bool show)
	{
		cursor.SetActive(show);
	}

	public void SetCursorPosition(Vector3 position)
	{
		cursor.transform.position = position;
	}

	public void ShowTutorial(Sprite sprite)
	{
		tutorial.sprite2D = sprite;
		tutorial.gameObject.SetActive(true);
	}

	// The tutorial's press handler: the picture stays until it is pressed.
	public void OnTutorialPress()
	{
		tutorial.gameObject.SetActive(false);
	}

	public bool IsTutorialDisplayed()
	{
		return tutorial.gameObject.activeSelf;
	}
}
