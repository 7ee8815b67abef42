using UnityEngine;
using System.Collections.Generic;
using Billing;

// In-app purchases: restores the products the store says this player owns, setting each one's
// save flag (no-ads for remove-ads products) and awarding its tokens the first time.
public class IAPControllerScript : MonoBehaviour
{
	public static IAPControllerScript instance { get; private set; }

	void Awake()
	{
		instance = this;
		BillingService.Init(ConfigCommonScript.instance.androidIABPublicKey);
	}

	public void RestorePurchases()
	{
		FlurryControllerScript.instance.LogEvent("RestorePurchases");
		BillingService.RestorePurchases(ConfigCommonScript.instance.productIDs, OnPurchasesRestored);
	}

	void OnPurchasesRestored(List<string> ownedProducts)
	{
		ConfigCommonScript config = ConfigCommonScript.instance;
		foreach (string productID in ownedProducts)
		{
			int index = System.Array.IndexOf(config.productIDs, productID);
			// Product flags are kept by index; index 0 shares its flag with no-ads.
			if (SaveDataScript.instance.GetIAPPurchaseItem(index.ToString()))
			{
				continue;
			}

			if (Debug.isDebugBuild)
			{
				Debug.Log("IAPControllerScript: restored " + productID);
			}
			SaveDataScript.instance.SetIAPPurchaseItem(index.ToString(), true);

			if (index == 0 || config.productRemoveAds[index])
			{
				SaveDataScript.instance.SetNoAds(true);
				AdControllerScript.instance.SuspendAllAdvertising(true);
			}
			if (config.productAwardTokens[index] > 0)
			{
				GameControllerScript.instance.AwardTokens(config.productAwardTokens[index], string.Empty, true);
			}
		}
		SaveDataScript.instance.Save();
	}
}
