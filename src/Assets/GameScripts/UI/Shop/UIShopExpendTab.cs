/*
 * Lists potion and statue goods in a scrolling grid with two tabs. Show builds both id lists from
 * the goods table and creates one item widget per entry of the longer list, and switching tabs
 * only reassigns those widgets. Each refresh hides widgets past the tab's list or for missing or
 * unused goods, and marks bought once-only goods. Clicking a widget opens the main shop's quantity
 * purchase dialog, and holding one shows its description in a tooltip.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIShopExpendTab : UIBase
{
	public enum TabType
	{
		None,

		Potion,
		Statue,
	}

	public UIMainShopPanel			_UIMainShopPanel;
	public GameObject				_UIShopItemRes;
	public GameObject				_PotionOnTabNode;
	public GameObject				_PotionOffTabNode;
	public GameObject				_StatueOnTabNode;
	public GameObject				_StatueOffTabNode;
	public UIScrollView				_ScrollView;
	public UIGrid					_Grid;
	
	TabType							_tabType;

	List<int>						_potionGoodsList									= new List<int>();
	List<int>						_statueGoodsList									= new List<int>();
	List<UIShopItem>				_uiShopItemList										= new List<UIShopItem>();

	public void Show()
	{
		gameObject.SetActive(true);

		// Every Show starts on the potion tab.
		_tabType										= TabType.Potion;

		createGoodsList();
		updateTab();
		updateGoodsList();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	void createGoodsList()
	{
		Dictionary<int, DTGoods> goods												= DataManager.GetDTGoodsList();

		_potionGoodsList.Clear();
		_statueGoodsList.Clear();
		foreach(KeyValuePair<int, DTGoods> pair in goods)
		{
			switch(pair.Value.GoodsType)
			{
			case eGoodsType.Potion:
				_potionGoodsList.Add(pair.Value.ID);
				break;

			case eGoodsType.Statue:
				_statueGoodsList.Add(pair.Value.ID);
				break;
			}
		}

		// Example: 3 potion and 5 statue goods give 5 widgets, and the potion tab hides the last
		// 2.
		int maxGoodsCount												= _potionGoodsList.Count > _statueGoodsList.Count ? _potionGoodsList.Count : _statueGoodsList.Count;

		// Destroys widgets from an earlier Show before creating new ones, so they do not pile up.
		for(int ii = 0; ii < _uiShopItemList.Count; ++ii)
		{
			Destroy(_uiShopItemList[ii].gameObject);
		}
		_uiShopItemList.Clear();

		for(int ii = 0; ii < maxGoodsCount; ++ii)
		{
			UIShopItem uiShopItem										= NGUITools.AddChild(_Grid.gameObject, _UIShopItemRes).GetComponent<UIShopItem>();

			// Names are 1-based and two digits, so index 0 becomes "01".
			uiShopItem.name												= string.Format("{0:D2}", ii + 1);
			uiShopItem.GetComponent<UIAction>().SetParentBase(this);

			uiShopItem._ClickUIAction.SetParentBase(this);
			// The click action's panel is set to the scroll view's panel.
			uiShopItem._ClickUIAction.panel								= _ScrollView.panel;

			_uiShopItemList.Add(uiShopItem);
		}
	}

	void updateTab()
	{
		switch(_tabType)
		{
		case TabType.Potion:
			_PotionOnTabNode.SetActive(true);
			_PotionOffTabNode.SetActive(false);

			_StatueOnTabNode.SetActive(false);
			_StatueOffTabNode.SetActive(true);
			break;

		case TabType.Statue:
			_PotionOnTabNode.SetActive(false);
			_PotionOffTabNode.SetActive(true);

			_StatueOnTabNode.SetActive(true);
			_StatueOffTabNode.SetActive(false);
			break;
		}
	}

	void updateGoodsList()
	{
		User user											= World.Inst.GetUser();

		// Only Potion or Statue is assigned before this runs, so goodsList is always set.
		List<int> goodsList									= null;
		switch(_tabType)
		{
		case TabType.Potion:
			goodsList										= _potionGoodsList;
			break;

		case TabType.Statue:
			goodsList										= _statueGoodsList;
			break;
		}

		for(int ii = 0; ii < _uiShopItemList.Count; ++ii)
		{
			// A widget is hidden past the list's end, for missing goods data, or for goods not in
			// use.
			if(goodsList.Count <= ii)
			{
				_uiShopItemList[ii].Hide();
				continue;
			}

			DTGoods goodsData								= DataManager.GetDTGoods(goodsList[ii]);
			if(null == goodsData)
			{
				_uiShopItemList[ii].Hide();
				continue;
			}

			if(false == goodsData.Use)
			{
				_uiShopItemList[ii].Hide();
				continue;
			}

			// Once-only goods already recorded as bought get false instead of true as the second
			// argument.
			if(true == goodsData.Once && true == user.IsBuyRecordedGoods(goodsList[ii]))
			{
				_uiShopItemList[ii].Show(goodsList[ii], false);
			}
			else
			{
				_uiShopItemList[ii].Show(goodsList[ii], true);
			}
		}

		// Scroll position is reset and the grid repositioned after visibility changes.
		_ScrollView.ResetPosition();
		_Grid.repositionNow																		= true;
	}

	public void OnClickPotionTab()
	{
		_tabType												= TabType.Potion;
		updateTab();
		updateGoodsList();
	}

	public void OnClickStatueTab()
	{
		_tabType												= TabType.Statue;
		updateTab();
		updateGoodsList();
	}

	public void OnClickBuy(UIAction uiAction)
	{
		if(null == uiAction)
			return;

		User user = World.Inst.GetUser();
		for(int ii = 0; ii < _uiShopItemList.Count; ++ii)
		{
			// Matches by the widget's click action. The found goods id goes to the expend dialog,
			// which checks its rewards and may refuse.
			if(_uiShopItemList[ii]._ClickUIAction == uiAction)
			{
				_UIMainShopPanel._UIExpendBuyConfirm.Show(_uiShopItemList[ii].GetGoodsDataID());
				break;
			}
		}

		// User info and the list refresh right after the dialog opens, before any purchase in it.
		SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.UpdateUserInfo();
		updateGoodsList();
	}

	public void OnHold(UIAction uiAction)
	{
		for(int ii = 0; ii < _uiShopItemList.Count; ++ii)
		{
			// Hold matches the widget's root object and shows the goods description at the
			// widget's position.
			if(_uiShopItemList[ii].gameObject == uiAction.gameObject)
			{
				DTGoods goodsData				= DataManager.GetDTGoods(_uiShopItemList[ii].GetGoodsDataID());

				UITextTooltip.Show(_uiShopItemList[ii].transform.position, goodsData.Desc);
				break;
			}
		}
	}

	public void OnHoldOut(UIAction uiAction)
	{
		// Releasing the hold hides the tooltip.
		UITextTooltip.Hide();
	}
}
