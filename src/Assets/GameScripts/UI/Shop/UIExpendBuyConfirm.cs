/*
 * Runs the buy dialog for a potion or statue goods, in a quantity from 1 to 10. Show rejects any
 * goods whose rewards are anything other than a single item, then fills the icon, description and
 * count. The increase and decrease handlers change the shared _buyCount and call updateGoodsPrice,
 * which reads the goods record again and redraws the total. Buy checks affordability for _buyCount
 * units, then either sends the purchase request or shows a lack-of-funds message.
 */
using UnityEngine;

public class UIExpendBuyConfirm : UIBase
{
	public UISprite		_GoodsIcon;
	public UILabel		_GoodsBuyCountLabel;
	public UILabel		_GoodsDescLabel;
	public UISprite		_CostTypeIcon;
	public UILabel		_CostTypeLabel;
	public UILabel		_CostValueLabel;
	public UILabel		_CostIOSValueLabel;

	int					_buyCount;
	
	int					_selectedGoodsDataId;

	public void Show(int goodsDataId)
	{
		gameObject.SetActive(true);

		_selectedGoodsDataId	= goodsDataId;
		// The count resets to 1 on every Show, so a quantity picked for earlier goods does not
		// carry over.
		_buyCount				= 1;

		DTGoods goods = DataManager.GetDTGoods(_selectedGoodsDataId);
		


		// Counts unit rewards and card rewards. A card counts only when both its id and
		// RewardCardLevel are positive. Any nonzero total makes the goods invalid for this dialog.
		int rewardCountCheck = 0;
		for(int ii = 0; ii < goods.RewardUnitList.Length; ++ii)
		{
			if(goods.RewardUnitList[ii] <= 0)
				continue;

			rewardCountCheck++;
		}

		for(int ii = 0; ii < goods.RewardCardList.Length; ++ii)
		{
			if(goods.RewardCardList[ii] <= 0 || goods.RewardCardLevel <= 0)
				continue;

			rewardCountCheck++;
		}

		// Example: goods with one unit reward of id 5 give rewardCountCheck 1, so the dialog
		// deactivates and returns before any widget is filled.
		if(0 < rewardCountCheck || 0 < goods.RewardOpenInvenSlot)
		{
			Log.Error(LogModule.Shop, "UIExpendBuyConfirm::Show Error : Invalid Goods:{0}", goodsDataId);
			gameObject.SetActive(false);
			return;
		}



		if(goods.GoodsType != eGoodsType.Potion && goods.GoodsType != eGoodsType.Statue)
		{
			Log.Error(LogModule.Shop, "UIExpendBuyConfirm::Show Error : Invalid Goods2:{0}", goodsDataId);
			gameObject.SetActive(false);
			return;
		}

		if(0 < goods.RewardLua || 0 < goods.RewardGold)
		{
			Log.Error(LogModule.Shop, "UIExpendBuyConfirm::Show Error : Invalid Goods3:{0}", goodsDataId);
			gameObject.SetActive(false);
			return;
		}

		// More than one reward item is rejected, and the entry at index 0 supplies the displayed
		// icon.
		if(1 < goods.RewardItemList.Length)
		{
			Log.Error(LogModule.Shop, "UIExpendBuyConfirm::Show Error : Invalid Goods4:{0}", goodsDataId);
			gameObject.SetActive(false);
			return;
		}

		DTItem itemData = DataManager.GetDTItem(goods.RewardItemList[0]);
		if(null == itemData)
		{
			Log.Error(LogModule.Shop, "UIExpendBuyConfirm::Show Error : Invalid Goods5:{0}", goodsDataId);
			gameObject.SetActive(false);
			return;
		}

		_GoodsIcon.spriteName										= itemData.Icon;
		_GoodsDescLabel.text										= goods.Desc;

		_GoodsBuyCountLabel.text									= _buyCount.ToString();

		updateGoodsPrice();
	}

	/// <summary>
	/// Total is unit cost times _buyCount. KR is checked first, then Lua, then gold. Example:
	/// CostLua 30 with a count of 3 shows "90" next to the Lua icon. The KR branch shows a text
	/// label in place of the icon.
	/// </summary>
	void updateGoodsPrice()
	{
		DTGoods goods												= DataManager.GetDTGoods(_selectedGoodsDataId);

		_CostIOSValueLabel.gameObject.SetActive(false);
		_CostValueLabel.gameObject.SetActive(true);
		if(0 < goods.CostKR)
		{
			_CostTypeIcon.gameObject.SetActive(false);
			_CostTypeLabel.gameObject.SetActive(true);

			_CostTypeLabel.text										= DataManager.GetGameText("txt_Cost_KR");
			_CostValueLabel.text									= (goods.CostKR * _buyCount).ToString();
		}
		else if(0 < goods.CostLua)
		{
			_CostTypeIcon.gameObject.SetActive(true);
			_CostTypeLabel.gameObject.SetActive(false);

			_CostTypeIcon.spriteName								= "icn_lua";
			_CostValueLabel.text									= (goods.CostLua * _buyCount).ToString();
		}
		else
		{
			_CostTypeIcon.gameObject.SetActive(true);
			_CostTypeLabel.gameObject.SetActive(false);

			_CostTypeIcon.spriteName								= "icn_gold";
			_CostValueLabel.text									= (goods.CostGold * _buyCount).ToString();
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnClickBuy()
	{
		User user = World.Inst.GetUser();
		// None lets the purchase go ahead. A gold or Lua shortage opens the lack-of-funds confirm.
		// Any other result returns silently, and the dialog stays open in both of these cases.
		switch(user.CheckBuyGoods(_selectedGoodsDataId, _buyCount))
		{
		case eCheckBuyGoods.None:
			break;
		case eCheckBuyGoods.NotEnoughGold:
		case eCheckBuyGoods.NotEnoughLua:
			SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(
				eConfirmType.Confirm, "txt_lackfund"
			);
			return;
		default:
			return;
		}
		

		// The dialog hides right after the request call with the chosen quantity.
		user.RequestBuyGoods(_selectedGoodsDataId, _buyCount);

		Hide();
	}

	public void OnClickCancel()
	{
		Hide();
	}

	public void OnClickIncreaseGoods()
	{
		// The count is capped at 10. The label and price are redrawn even when the cap stops the
		// increment.
		if(_buyCount < 10)
			_buyCount++;

		_GoodsBuyCountLabel.text									= _buyCount.ToString();

		updateGoodsPrice();
	}

	public void OnClickDecreaseGoods()
	{
		// The count never drops below 1.
		if(1 < _buyCount)
			_buyCount--;
		
		_GoodsBuyCountLabel.text									= _buyCount.ToString();

		updateGoodsPrice();
	}
}
