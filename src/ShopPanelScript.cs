using UnityEngine;
using System.Collections.Generic;

// The shop panel: one entry per configured item, bought with tokens or chosen once owned, and a video
// for tokens; tells whether any item not yet owned is affordable, and leaves back to the state it was
// opened from.
public class ShopPanelScript : PanelScript
{
	// An entry: a button with the children "Image", "Name", "Price" and "Tick".
	public GameObject itemPrefab;
	public Transform itemRoot;
	public float itemOffsetY = -250.0f;
	public GameObject videoButton;

	public static ShopPanelScript instance { get; private set; }

	List<GameObject> items = new List<GameObject>();

	void Awake()
	{
		instance = this;
	}

	public override void Start()
	{
		// The entries follow the config's order, each named by its item's id.
		ConfigCommonScript config = ConfigCommonScript.instance;
		for(int i = 0; i < config.ids.Length; i++)
		{
			GameObject item = Instantiate(itemPrefab);
			item.name = config.ids[i];
			item.transform.SetParent(itemRoot);
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = new Vector3(0, itemOffsetY * i, 0);
			item.transform.Find("Image").GetComponent<UI2DSprite>().sprite2D = config.images[i];
			item.transform.Find("Name").GetComponent<UILabel>().text = config.names[i];
			item.transform.Find("Price").GetComponent<UILabel>().text = config.prices[i].ToString();

			int index = i;
			item.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate { OnItemPress(index); }));
			items.Add(item);
		}

		base.Start();
	}

	public override void Update()
	{
		// The video for tokens is offered while one is ready.
		if(GetPanelState() != EState.Closed)
		{
			videoButton.SetActive(AdControllerScript.instance.VideoAdReady());
		}
		base.Update();
	}

	public override void Open()
	{
		UpdateItems();
		base.Open();
	}

	// An item not owned shows its price; an owned one shows a tick when it is the active item, or
	// always when the config ticks every unlocked item.
	void UpdateItems()
	{
		ConfigCommonScript config = ConfigCommonScript.instance;
		string activeItem = SaveDataScript.instance.GetActiveItem();
		for(int i = 0; i < items.Count; i++)
		{
			bool owned = IsOwned(config.ids[i]);
			items[i].transform.Find("Price").gameObject.SetActive(!owned);
			items[i].transform.Find("Tick").gameObject.SetActive(owned && (config.tickAllUnlockedItems || config.ids[i] == activeItem));
		}
	}

	// The default item is the player's from the start, so it never counts as something to buy.
	bool IsOwned(string itemID)
	{
		return itemID == ConfigCommonScript.instance.defaultItem || SaveDataScript.instance.GetShopPurchaseItem(itemID);
	}

	public bool CanIAffordToBuySomething()
	{
		ConfigCommonScript config = ConfigCommonScript.instance;
		int tokens = SaveDataScript.instance.GetTokens();
		for(int i = 0; i < config.ids.Length; i++)
		{
			if(!IsOwned(config.ids[i]) && config.prices[i] <= tokens)
			{
				return true;
			}
		}
		return false;
	}

	// An owned item becomes the active one; an item not owned is bought with tokens first, when they
	// cover its price (the tokens display shows the spending), else nothing changes.
	void OnItemPress(int index)
	{
		if(GetPanelState() != EState.Open)
		{
			return;
		}

		SFXControllerScript.instance.PlaySound(ESound.Click);

		ConfigCommonScript config = ConfigCommonScript.instance;
		string itemID = config.ids[index];
		if(!IsOwned(itemID))
		{
			if(SaveDataScript.instance.GetTokens() < config.prices[index])
			{
				return;
			}
			SaveDataScript.instance.SetTokens(SaveDataScript.instance.GetTokens() - config.prices[index]);
			SaveDataScript.instance.SetShopPurchaseItem(itemID, true);
		}
		SaveDataScript.instance.SetActiveItem(itemID);
		SaveDataScript.instance.Save();
		UpdateItems();
	}

	// The video for tokens: its reward is awarded when it has been watched.
	public void OnVideoPress()
	{
		if(GetPanelState() != EState.Open)
		{
			return;
		}

		SFXControllerScript.instance.PlaySound(ESound.Click);
		// Counters reset only when the ad actually starts.
		if(AdControllerScript.instance.DisplayVideoAd(AdControllerScript.ERewardType.Tokens))
		{
			GameControllerScript.instance.ResetAdIntervalCounters();
		}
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
