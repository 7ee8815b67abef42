using UnityEngine;

// The shop panel: tells whether any item not yet owned is affordable with the tokens, and leaves
// back to the state it was opened from.
public class ShopPanelScript : PanelScript
{
	public static ShopPanelScript instance { get; private set; }

	void Awake()
	{
		instance = this;
	}

	// The default item is the player's from the start, so it never counts as something to buy.
	public bool CanIAffordToBuySomething()
	{
		ConfigCommonScript config = ConfigCommonScript.instance;
		int tokens = SaveDataScript.instance.GetTokens();
		for(int i = 0; i < config.ids.Length; i++)
		{
			if(config.ids[i] != config.defaultItem && !SaveDataScript.instance.GetShopPurchaseItem(config.ids[i]) && config.prices[i] <= tokens)
			{
				return true;
			}
		}
		return false;
	}

	public void OnExitShopPress()
	{
		if(GetPanelState() != EState.Open)
		{
			return;
		}

		SFXControllerScript.instance.PlaySound(ESound.Click);
		GameControllerScript.instance.PopState();
	}
}
