/*
 * Runs the package shop page with Hero and Card tabs. Show rebuilds the goods lists from the data
 * table, then makes one item slot per row of the longer list. Both tabs reuse the same slots, and
 * UpdateGoodsList fills them from the current tab and hides the rest. Click and hold events from
 * slots are matched back to their item, to open the buy confirm or show a tooltip.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class UIShopPackageTab : UIBase
{
	public enum TabType
	{
		None,
		Hero,
		Card,
	}

	public UIMainShopPanel			_UIMainShopPanel;
	public GameObject				_UIShopItemRes;
	public GameObject				_HeroOnTabNode;
	public GameObject				_HeroOffTabNode;
	public GameObject				_CardOnTabNode;
	public GameObject				_CardOffTabNode;
	public UIScrollView				_ScrollView;
	public UIGrid					_Grid;

	TabType							_tabType;
	List<int>						_heroGoodsList = new List<int>();
	List<int>						_cardGoodsList = new List<int>();
	List<UIShopItem>				_uiShopItemList = new List<UIShopItem>();

	public void Show()
	{
		gameObject.SetActive(true);

		_tabType = TabType.Hero;
		createGoodsList();
		updateTab();
		UpdateGoodsList();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	void createGoodsList()
	{
		Dictionary<int, DTGoods>	dtGoodsList = DataManager.GetDTGoodsList();
		_heroGoodsList.Clear();
		_cardGoodsList.Clear();

		foreach (KeyValuePair<int, DTGoods> pairDTGoods in dtGoodsList)
		{
			// Goods of other types are left out of both lists.
			switch (pairDTGoods.Value.GoodsType)
			{
			case eGoodsType.Character:
				_heroGoodsList.Add(pairDTGoods.Value.ID);
				break;
			case eGoodsType.Card:
				_cardGoodsList.Add(pairDTGoods.Value.ID);
				break;
			}
		}

		// One slot per row of the longer list lets the tabs switch without creating or destroying
		// objects. With 7 hero and 4 card goods, 7 slots are made.
		int itemCount = _heroGoodsList.Count > _cardGoodsList.Count ? _heroGoodsList.Count : _cardGoodsList.Count;

		// Slots from an earlier Show are destroyed first, so repeated calls do not pile up
		// children.
		for (int uiShopItemIndex = 0; uiShopItemIndex < _uiShopItemList.Count; ++uiShopItemIndex)
			Destroy(_uiShopItemList[uiShopItemIndex].gameObject);
		_uiShopItemList.Clear();

		for (int itemIndex = 0; itemIndex < itemCount; ++itemIndex)
		{
			UIShopItem uiShopItem = NGUITools.AddChild(_Grid.gameObject, _UIShopItemRes).GetComponent<UIShopItem>();
			// Two-digit names follow creation order, e.g. index 0 becomes "01" and index 9 becomes
			// "10".
			uiShopItem.gameObject.name = string.Format("{0:D2}", itemIndex + 1);

			// The slot's root UIAction carries hold events. Its _ClickUIAction carries buy clicks
			// and is tied to the scroll panel.
			uiShopItem.GetComponent<UIAction>().SetParentBase(this);
			uiShopItem._ClickUIAction.SetParentBase(this);
			uiShopItem._ClickUIAction.panel = _ScrollView.panel;

			_uiShopItemList.Add(uiShopItem);
		}
	}

	void updateTab()
	{
		switch (_tabType)
		{
		case TabType.Hero:
			_HeroOnTabNode.SetActive(true);
			_HeroOffTabNode.SetActive(false);
			_CardOnTabNode.SetActive(false);
			_CardOffTabNode.SetActive(true);
			break;
		case TabType.Card:
			_HeroOnTabNode.SetActive(false);
			_HeroOffTabNode.SetActive(true);
			_CardOnTabNode.SetActive(true);
			_CardOffTabNode.SetActive(false);
			break;
		}
	}

	public void UpdateGoodsList()
	{
		User user = World.Inst.GetUser();

		List<int> goodsList = null;
		switch (_tabType)
		{
		case TabType.Hero:
			goodsList = _heroGoodsList;
			break;
		case TabType.Card:
			goodsList = _cardGoodsList;
			break;
		}

		for (int itemIndex = 0; itemIndex < _uiShopItemList.Count; ++itemIndex)
		{
			// Slots past the end of the current list, with no data entry, or with goods marked
			// unused are hidden.
			if (goodsList.Count <= itemIndex)
			{
				_uiShopItemList[itemIndex].Hide();
				continue;
			}

			DTGoods dtGoods = DataManager.GetDTGoods(goodsList[itemIndex]);
			if (null == dtGoods)
			{
				_uiShopItemList[itemIndex].Hide();
				continue;
			}

			if (false == dtGoods.Use)
			{
				_uiShopItemList[itemIndex].Hide();
				continue;
			}

			// One-time goods the user has already bought are still listed, but with buying
			// disabled.
			if (true == dtGoods.Once)
			{
				if (true == user.IsBuyRecordedGoods(goodsList[itemIndex]))
				{
					_uiShopItemList[itemIndex].Show(goodsList[itemIndex], false);
				}
				else
				{
					_uiShopItemList[itemIndex].Show(goodsList[itemIndex]);
				}
			}
			else
			{
				_uiShopItemList[itemIndex].Show(goodsList[itemIndex]);
			}
		}

		// The scroll view is reset and the grid repositioned so that hidden slots close up after
		// the list changes.
		_ScrollView.ResetPosition();
		_Grid.repositionNow = true;
	}

	public void OnClickHeroTab()
	{
		_tabType = TabType.Hero;
		updateTab();
		UpdateGoodsList();
	}

	public void OnClickCardTab()
	{
		_tabType = TabType.Card;
		updateTab();
		UpdateGoodsList();
	}

	public void OnClickBuy(UIAction uiAction)
	{
		if (null == uiAction)
			return;

		User user = World.Inst.GetUser();
		for (int uiShopItemIndex = 0; uiShopItemIndex < _uiShopItemList.Count; ++uiShopItemIndex)
		{
			// The click's UIAction is matched against each slot's _ClickUIAction by reference, and
			// only the first match opens the confirm.
			if (_uiShopItemList[uiShopItemIndex]._ClickUIAction == uiAction)
			{
				_UIMainShopPanel._UIShopBuyConfirm.Show(_uiShopItemList[uiShopItemIndex].GetGoodsDataID());
				break;
			}
		}
	}

	public void OnHold(UIAction uiAction)
	{
		for (int uiShopItemIndex = 0; uiShopItemIndex < _uiShopItemList.Count; ++uiShopItemIndex)
		{
			// Holds are matched by the slot's root object, because the root UIAction sends them.
			if (_uiShopItemList[uiShopItemIndex].gameObject == uiAction.gameObject)
			{
				DTGoods dtGoods = DataManager.GetDTGoods(_uiShopItemList[uiShopItemIndex].GetGoodsDataID());
				UITextTooltip.Show(_uiShopItemList[uiShopItemIndex].transform.position, dtGoods.Desc);
				break;
			}
		}
	}

	public void OnHoldOut(UIAction uiAction)
	{
		UITextTooltip.Hide();
	}
}
