using System.Collections.Generic;
using UnityEngine.Purchasing;

/// <summary>
/// 인앱 결제 (스토어 구매 후 DTGoods 보상 지급).
/// </summary>
public class InAppManager : SBehaviourSingleton<InAppManager>
{
	// 인앱상품 구매
	public void BuyProductID(string productId)
	{
		Log.Debug(LogModule.Shop, "InAppManager::BuyProductID : ProductID:{0}", productId);

		if (getGoodsByProductID(productId) == null)
		{
			Log.Error(LogModule.Shop, "InAppManager::BuyProductID Error : Invalid ProductID:{0}", productId);
			SSingleton<EventManager>.Inst.ExecUIEventHandler(new UIEvent(UIEventCmd.BuyGoodsFail));
			return;
		}

		AppStore.Purchase(productId, onPurchaseResult);
	}

	// 상품 가격 표시 문자열
	public string GetProductCostString(string productId)
	{
		DTGoods dtGoods = getGoodsByProductID(productId);
		if (dtGoods == null)
		{
			return string.Empty;
		}

		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "₩{0:N0}", dtGoods.CostKR);
	}

	void onPurchaseResult(string productId, bool isPaid)
	{
		Log.Debug(LogModule.Shop, "InAppManager::onPurchaseResult : ProductID:{0} Paid:{1}", productId, isPaid);

		DTGoods dtGoods = getGoodsByProductID(productId);
		if (!isPaid || dtGoods == null)
		{
			SSingleton<EventManager>.Inst.ExecUIEventHandler(new UIEvent(UIEventCmd.BuyGoodsFail));
			// 결제 실패 안내 (상점은 BuyGoodsFail 에 아무것도 하지 않는다)
			SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_buyfail");
			return;
		}

		// 결제 성공 : 상품 지급 (구매 UI 이벤트, 저장 포함)
		World.Inst.GetUser().RequestPushGoodsReward(dtGoods.ID, 1);
	}

	DTGoods getGoodsByProductID(string productId)
	{
		if (string.IsNullOrEmpty(productId) || productId == "0")
		{
			return null;
		}

		foreach (KeyValuePair<int, DTGoods> pair in DataManager.GetDTGoodsList())
		{
			if (pair.Value.GoogleID == productId)
			{
				return pair.Value;
			}
		}
		return null;
	}
}
