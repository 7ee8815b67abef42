// Stand-in for the app store's billing service (in-app purchases): a plain stand-in, not any vendor's code.
// Nothing is contacted and nothing is paid for: it answers that the player owns no product, unless a
// test's own host-side call (BillingService.hostSetPurchased) has recorded a purchase.
using System;
using System.Collections.Generic;

namespace Billing
{
	public static class BillingService
	{
		static readonly HashSet<string> purchased = new HashSet<string>();

		public static void Init(string key) { }

		// Answers with the owned products among productIDs (none unless the host set one).
		public static void RestorePurchases(string[] productIDs, Action<List<string>> callback)
		{
			List<string> owned = new List<string>();
			foreach (string id in productIDs ?? new string[0])
			{
				if (purchased.Contains(id)) owned.Add(id);
			}
			if (callback != null) callback(owned);
		}

		// Host side: a test records (or takes back) a purchase of productID.
		public static void hostSetPurchased(string productID, bool isPurchased)
		{
			if (isPurchased) purchased.Add(productID); else purchased.Remove(productID);
		}

		public static void hostReset()
		{
			purchased.Clear();
		}
	}
}
