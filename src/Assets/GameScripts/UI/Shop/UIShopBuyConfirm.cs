/*
 * Runs a single-quantity purchase dialog for shop goods and lays out up to five reward icons.
 * Awake binds five child slots under _GoodsHolderNode. Show clears the slots and fills them in a
 * fixed order with one shared counter: units, cards, items, inventory slots, Lua, then gold. It
 * hides the dialog if referenced data is missing or the rewards need more than five slots. The
 * price area shows either a store price string or a Lua or gold amount. Holding a card or unit
 * icon opens its info popup, using the ids stored in that slot.
 */
using UnityEngine;

public class UIShopBuyConfirm : UIBase
{
	public const int MAX_GOODS_ICON_COUNT				= 5;

	/// <summary>
	/// This is a struct, so slots are edited in place through the array index; a copy taken into a
	/// local would not write back.
	/// </summary>
	public struct GoodsHolder
	{
		public GameObject		holder;
		public UISprite			icon;
		public UILabel			countLabel;
		public int				rewardCardDataId;
		public int				rewardUnitDataId;
	}

	public UIMainShopPanel		_UIMainShopPanel;
	public UIAtlas				_SkillCardAtlas;
	public UIAtlas				_ItemAtlas;
	public Transform			_GoodsHolderNode;
	public UILabel				_GoodsDescLabel;

	public UISprite				_CostTypeIcon;
	public UILabel				_CostTypeLabel;
	public UILabel				_CostValueLabel;
	public UILabel				_CostIOSValueLabel;

	int							_selectedGoodsDataId;

	GoodsHolder[]				_goodsHolderList								= new GoodsHolder[MAX_GOODS_ICON_COUNT];

	void Awake()
	{
		for(int ii = 0; ii < MAX_GOODS_ICON_COUNT; ++ii)
		{
			// Child names are 1-based, so slot 0 binds to "Goods1", and its count label is that
			// child's "txt_count".
			_goodsHolderList[ii].holder									= _GoodsHolderNode.FindChild(string.Format("Goods{0}", ii + 1)).gameObject;
			_goodsHolderList[ii].icon									= _goodsHolderList[ii].holder.GetComponent<UISprite>();
			_goodsHolderList[ii].countLabel								= _goodsHolderList[ii].holder.transform.FindChild("txt_count").GetComponent<UILabel>();
			_goodsHolderList[ii].rewardCardDataId						= 0;
			_goodsHolderList[ii].rewardUnitDataId						= 0;
		}
	}

	public void Show(int goodsDataId)
	{
		gameObject.SetActive(true);

		_selectedGoodsDataId											= goodsDataId;
		DTGoods goods													= DataManager.GetDTGoods(_selectedGoodsDataId);

		// Every slot is cleared first, so icons and reward ids from a previous Show cannot stay
		// visible or feed OnHoldGoodsIcon.
		for(int ii = 0; ii < MAX_GOODS_ICON_COUNT; ++ii)
		{
			_goodsHolderList[ii].holder.SetActive(false);
			_goodsHolderList[ii].rewardCardDataId						= 0;
			_goodsHolderList[ii].rewardUnitDataId						= 0;
		}

		// rewardCount is the index of the next free slot, shared by all reward kinds.
		int rewardCount													= 0;
		
		for(int ii = 0; ii < goods.RewardUnitList.Length; ++ii)
		{
			if(goods.RewardUnitList[ii] <= 0)
				continue;

			DTUnit unitData												= DataManager.GetDTUnit(goods.RewardUnitList[ii]);
			if(null == unitData)
			{
				Log.Error(LogModule.Shop, "UIShopBuyConfirm::Show Error : Invalid Goods RewardUnit: Goods:{0} Unit:{1}", _selectedGoodsDataId, goods.RewardUnitList[ii]);
				Hide();
				return;
			}

			// The overflow check runs after the data lookup. Example: 4 units plus 2 cards fill
			// slots 0 to 4, and the second card finds rewardCount 5, logs RewardCount2 and hides
			// the dialog.
			if(MAX_GOODS_ICON_COUNT <= rewardCount)
			{
				Log.Error(LogModule.Shop, "UIShopBuyConfirm::Show Error : Invalid Goods RewardCount1 Goods:{0} RewardCount:{1}", _selectedGoodsDataId, rewardCount);
				Hide();
				return;
			}

			_goodsHolderList[rewardCount].holder.SetActive(true);
			_goodsHolderList[rewardCount].icon.atlas					= _ItemAtlas;
			_goodsHolderList[rewardCount].icon.spriteName				= unitData.Icon;
			// Units always show a count of 1, and their id is kept for the hold popup.
			_goodsHolderList[rewardCount].countLabel.text				= "1";
			_goodsHolderList[rewardCount].rewardUnitDataId				= unitData.ID;


			++rewardCount;
		}

		for(int ii = 0; ii < goods.RewardCardList.Length; ++ii)
		{
			// Card slots appear only when RewardCardLevel is positive, and the label shows that
			// level.
			if(goods.RewardCardList[ii] <= 0 || goods.RewardCardLevel <= 0)
				continue;

			DTSkillCard cardData										= DataManager.GetDTSkillCard(goods.RewardCardList[ii]);
			if(null == cardData)
			{
				Log.Error(LogModule.Shop, "UIShopBuyConfirm::Show Error : Invalid Goods RewardCard: Goods:{0} Card:{1}", _selectedGoodsDataId, goods.RewardCardList[ii]);
				Hide();
				return;
			}

			if(MAX_GOODS_ICON_COUNT <= rewardCount)
			{
				Log.Error(LogModule.Shop, "UIShopBuyConfirm::Show Error : Invalid Goods RewardCount2 Goods:{0} RewardCount:{1}", _selectedGoodsDataId, rewardCount);
				Hide();
				return;
			}

			_goodsHolderList[rewardCount].holder.SetActive(true);
			_goodsHolderList[rewardCount].icon.atlas					= _SkillCardAtlas;
			_goodsHolderList[rewardCount].icon.spriteName				= cardData.CardIcon;
			_goodsHolderList[rewardCount].countLabel.text				= goods.RewardCardLevel.ToString();
			_goodsHolderList[rewardCount].rewardCardDataId				= goods.RewardCardList[ii];


			++rewardCount;
		}

		// Item slots record no id, so holding an item icon opens nothing.
		for(int ii = 0; ii < goods.RewardItemList.Length; ++ii)
		{
			if(goods.RewardItemList[ii] <= 0)
				continue;

			DTItem itemData												= DataManager.GetDTItem(goods.RewardItemList[ii]);
			if(null == itemData)
			{
				Log.Error(LogModule.Shop, "UIShopBuyConfirm::Show Error : Invalid Goods RewardItem: Goods:{0} Item:{1}", _selectedGoodsDataId, goods.RewardItemList[ii]);
				Hide();
				return;
			}

			if(MAX_GOODS_ICON_COUNT <= rewardCount)
			{
				Log.Error(LogModule.Shop, "UIShopBuyConfirm::Show Error : Invalid Goods RewardCount3 Goods:{0} RewardCount:{1}", _selectedGoodsDataId, rewardCount);
				Hide();
				return;
			}

			_goodsHolderList[rewardCount].holder.SetActive(true);
			_goodsHolderList[rewardCount].icon.atlas					= _ItemAtlas;
			_goodsHolderList[rewardCount].icon.spriteName				= itemData.Icon;
			_goodsHolderList[rewardCount].countLabel.text				= "1";
			
			
			++rewardCount;
		}

		// The inventory slot amount is shown as the count on a fixed icon.
		if(0 < goods.RewardOpenInvenSlot)
		{
			if(MAX_GOODS_ICON_COUNT <= rewardCount)
			{
				Log.Error(LogModule.Shop, "UIShopBuyConfirm::Show Error : Invalid Goods RewardCount4 Goods:{0} RewardCount:{1}", _selectedGoodsDataId, rewardCount);
				Hide();
				return;
			}

			_goodsHolderList[rewardCount].holder.SetActive(true);
			_goodsHolderList[rewardCount].icon.atlas					= _ItemAtlas;
			_goodsHolderList[rewardCount].icon.spriteName				= "IC_Inven";
			_goodsHolderList[rewardCount].countLabel.text				= goods.RewardOpenInvenSlot.ToString();
			
			
			++rewardCount;
		}

		if(0 < goods.RewardLua)
		{
			if(MAX_GOODS_ICON_COUNT <= rewardCount)
			{
				Log.Error(LogModule.Shop, "UIShopBuyConfirm::Show Error : Invalid Goods RewardCount5 Goods:{0} RewardCount:{1}", _selectedGoodsDataId, rewardCount);
				Hide();
				return;
			}

			_goodsHolderList[rewardCount].holder.SetActive(true);
			_goodsHolderList[rewardCount].icon.atlas					= _ItemAtlas;
			_goodsHolderList[rewardCount].icon.spriteName				= "IC_Crystal1";
			_goodsHolderList[rewardCount].countLabel.text				= goods.RewardLua.ToString();
			
			
			++rewardCount;
		}

		if(0 < goods.RewardGold)
		{
			if(MAX_GOODS_ICON_COUNT <= rewardCount)
			{
				Log.Error(LogModule.Shop, "UIShopBuyConfirm::Show Error : Invalid Goods RewardCount6 Goods:{0} RewardCount:{1}", _selectedGoodsDataId, rewardCount);
				Hide();
				return;
			}

			_goodsHolderList[rewardCount].holder.SetActive(true);
			_goodsHolderList[rewardCount].icon.atlas					= _ItemAtlas;
			_goodsHolderList[rewardCount].icon.spriteName				= "IC_Gold1";
			_goodsHolderList[rewardCount].countLabel.text				= goods.RewardGold.ToString();
			
			
			++rewardCount;
		}

		// Only one of the two value labels is shown at a time.
		_CostIOSValueLabel.gameObject.SetActive(false);
		_CostValueLabel.gameObject.SetActive(true);
		// With CostKR positive, the icon, type label and numeric value are all hidden, and
		// InAppManager supplies the price string for GoogleID. If every cost is zero, the gold
		// branch shows "0".
		if(0 < goods.CostKR)
		{
			_CostTypeIcon.gameObject.SetActive(false);
			_CostTypeLabel.gameObject.SetActive(false);

			_CostValueLabel.gameObject.SetActive(false);
			_CostIOSValueLabel.gameObject.SetActive(true);
			_CostIOSValueLabel.text									= SBehaviourSingleton<InAppManager>.Inst.GetProductCostString(goods.GoogleID);
		}
		else if(0 < goods.CostLua)
		{
			_CostTypeIcon.gameObject.SetActive(true);
			_CostTypeLabel.gameObject.SetActive(false);

			_CostTypeIcon.spriteName								= "icn_lua";
			_CostValueLabel.text									= goods.CostLua.ToString();
		}
		else
		{
			_CostTypeIcon.gameObject.SetActive(true);
			_CostTypeLabel.gameObject.SetActive(false);

			_CostTypeIcon.spriteName								= "icn_gold";
			_CostValueLabel.text									= goods.CostGold.ToString();
		}

		_GoodsDescLabel.text										= goods.Desc;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnClickBuy()
	{
		User user = World.Inst.GetUser();
		// The quantity is fixed at 1 for both the check and the request.
		switch(user.CheckBuyGoods(_selectedGoodsDataId, 1))
		{
		case eCheckBuyGoods.None:
			break;
		case eCheckBuyGoods.NotEnoughGold:
		case eCheckBuyGoods.NotEnoughLua:
			// Both shortages give the same message and keep the dialog open. Other failing results
			// return without feedback.
			SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(
				eConfirmType.Confirm, "txt_lackfund"
			);
			return;
		default:
			return;
		}
		

		user.RequestBuyGoods(_selectedGoodsDataId, 1);

		Hide();
	}

	public void OnClickCancel()
	{
		Hide();
	}

	/// <summary>
	/// Finds the slot whose holder is the held object. A card id takes priority over a unit id, and
	/// slots with neither id (items, inventory, Lua, gold) open nothing.
	/// </summary>
	public void OnHoldGoodsIcon(UIAction uiAction)
	{
		if(null == uiAction)
			return;

		for(int ii = 0; ii < _goodsHolderList.Length; ++ii)
		{
			if(_goodsHolderList[ii].holder == uiAction.gameObject)
			{
				if(0 < _goodsHolderList[ii].rewardCardDataId)
					SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UICardInfoPopUpPanel>(
						null, _goodsHolderList[ii].rewardCardDataId
					);
				else if(0 < _goodsHolderList[ii].rewardUnitDataId)
					SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UIUnitInfoPopUpPanel>(
						_goodsHolderList[ii].rewardUnitDataId
					);

				break;
			}
		}
	}
}
