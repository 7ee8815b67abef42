using UnityEngine;

// Base of a game scene: the state the game controller drives (Start, Intro) and reads (Normal),
// and the hooks each game fills in.
public abstract class GameSceneBaseScript : MonoBehaviour
{
	public enum EState
	{
		Setup,
		IntroOnStart,
		Intro,
		Start,
		Normal,
		End
	}

	// Kept by the game's SetState.
	protected EState state;

	public abstract void SetState(EState newState);

	public EState GetState()
	{
		return state;
	}

	// Ends the game now, as if it was lost.
	public abstract void GamePrematureEnd();

	public abstract int Score();

	// Applies the shop item (an id of ConfigCommonScript.ids) the player has chosen.
	public abstract void ShopItemActive(string itemID);

	public abstract bool IsGameOver();
}
