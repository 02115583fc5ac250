/*
 * Draws one goods entry in the package shop list and keeps its goods ID for the owning tab. Show
 * fills the icon, name and price, then swaps the buy button for a finished marker when the goods
 * cannot be bought.
 */
using UnityEngine;

public class UIShopItem : MonoBehaviour 
{
	public UISprite		_GoodsIcon;
	public UILabel		_GoodsNameLabel;
	public UISprite		_CostIcon;
	public UILabel		_CostLabel;
	public UILabel		_CostValueLabel;
	public UILabel		_CostIOSValue;
	public GameObject	_BuyBtn;
	public GameObject	_BuyFinishBtn;
	public UIAction		_ClickUIAction;

	int					_goodsDataId;

	public void Show(int goodsDataId, bool canBuy = true)
	{
		gameObject.SetActive(true);
		_goodsDataId = goodsDataId;

		DTGoods dtGoods = DataManager.GetDTGoods(goodsDataId);
		_GoodsIcon.spriteName		= dtGoods.Icon;
		_GoodsNameLabel.text		= dtGoods.Name;

		_CostIOSValue.gameObject.SetActive(false);
		_CostValueLabel.gameObject.SetActive(true);

		// A positive CostKR price is shown as the store's price string, looked up by GoogleID, in
		// place of icon and value. Otherwise a positive Lua cost shows a Lua icon, and anything
		// else, including a Gold cost of 0, shows the Gold cost.
		if (0 < dtGoods.CostKR)
		{
			_CostIcon.gameObject.SetActive(false);
			_CostLabel.gameObject.SetActive(false);
			_CostValueLabel.gameObject.SetActive(false);
			_CostIOSValue.gameObject.SetActive(true);
			_CostIOSValue.text = SBehaviourSingleton<InAppManager>.Inst.GetProductCostString(dtGoods.GoogleID);
		}
		else if (0 < dtGoods.CostLua)
		{
			_CostIcon.gameObject.SetActive(true);
			_CostLabel.gameObject.SetActive(false);
			_CostIcon.spriteName = "icn_lua";
			_CostValueLabel.text = dtGoods.CostLua.ToString();
		}
		else
		{
			_CostIcon.gameObject.SetActive(true);
			_CostLabel.gameObject.SetActive(false);
			_CostIcon.spriteName = "icn_gold";
			_CostValueLabel.text = dtGoods.CostGold.ToString();
		}

		// canBuy false is used for one-time goods already bought. The finished marker replaces the
		// buy button.
		if (true == canBuy)
		{
			_BuyBtn.SetActive(true);
			_BuyFinishBtn.SetActive(false);
		}
		else
		{
			_BuyBtn.SetActive(false);
			_BuyFinishBtn.SetActive(true);
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public int GetGoodsDataID()
	{
		return _goodsDataId;
	}
}
