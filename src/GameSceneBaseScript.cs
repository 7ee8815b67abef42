using UnityEngine;

// Base of a game scene: the state the game controller drives (Start) and reads (End), and the
// score and shop hooks each game fills in.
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

	protected EState state;

	// The base only records the state; a game runs its own entry logic and then stores it.
	public virtual void SetState(EState newState)
	{
		state = newState;
	}

	public EState GetState()
	{
		return state;
	}

	// Ends the game now, as if it was lost.
	public virtual void GamePrematureEnd()
	{
		if(state != EState.End)
		{
			SetState(EState.End);
		}
	}

	public abstract int Score();

	// Applies the shop item (an id of ConfigCommonScript.ids) the player has chosen.
	public abstract void ShopItemActive(string itemID);

	public virtual bool IsGameOver()
	{
		return state == EState.End;
	}
}
