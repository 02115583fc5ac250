// Stand-in for the app store's billing (Unity IAP / Google Play billing, not rebuilt). The game's own InAppManager
// buys through AppStore.Purchase. Nothing can be paid here: every purchase answers "not paid", unless a test's own
// call to SetPaidForTest made the next purchase of that product answer "paid".
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public static class AppStore
	{
		static readonly Dictionary<string, int> _paidForTest = new Dictionary<string, int>();

		// buys productId: calls onResult(productId, paid) at once
		public static void Purchase(string productId, Action<string, bool> onResult)
		{
			bool paid = false;
			int count;
			if (productId != null && _paidForTest.TryGetValue(productId, out count) && count > 0)
			{
				paid = true;
				if (count == 1)
					_paidForTest.Remove(productId);
				else
					_paidForTest[productId] = count - 1;
			}
			Debug.Log("[AppStore] Purchase " + productId + (paid ? ": paid" : ": not paid"));
			if (onResult != null)
				onResult(productId, paid);
		}

		// one purchase of productId answers paid (only tests call it)
		public static void SetPaidForTest(string productId)
		{
			int count;
			_paidForTest.TryGetValue(productId, out count);
			_paidForTest[productId] = count + 1;
		}
	}
}
