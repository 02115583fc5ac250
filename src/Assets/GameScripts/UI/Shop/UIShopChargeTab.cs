/*
 * Lists Lua and gold goods in a scrolling grid with two tabs. Show builds both id lists from the
 * goods table and creates one item widget per entry of the longer list, so a single widget pool
 * serves either tab. Switching tabs only re-points the widgets at the other list. Clicking a
 * widget opens the main shop's buy dialog, and holding one shows the goods description in a
 * tooltip.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIShopChargeTab : UIBase
{
	public enum TabType
	{
		None,

		Lua,
		Gold,
	}

	public UIMainShopPanel			_UIMainShopPanel;
	public GameObject				_UIShopItemRes;
	public GameObject				_LuaOnTabNode;
	public GameObject				_LuaOffTabNode;
	public GameObject				_GoldOnTabNode;
	public GameObject				_GoldOffTabNode;
	public UIScrollView				_ScrollView;
	public UIGrid					_Grid;
	
	TabType							_tabType;

	List<int>						_luaGoodsList									= new List<int>();
	List<int>						_goldGoodsList									= new List<int>();
	List<UIShopItem>				_uiShopItemList									= new List<UIShopItem>();

	public void Show()
	{
		gameObject.SetActive(true);

		// Every Show starts on the Lua tab.
		_tabType										= TabType.Lua;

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
		Dictionary<int, DTGoods> goodsNamagers									= DataManager.GetDTGoodsList();

		_luaGoodsList.Clear();
		_goldGoodsList.Clear();
		foreach(KeyValuePair<int, DTGoods> pair in goodsNamagers)
		{
			switch(pair.Value.GoodsType)
			{
			case eGoodsType.Lua:
				_luaGoodsList.Add(pair.Value.ID);
				break;

			case eGoodsType.Gold:
				_goldGoodsList.Add(pair.Value.ID);
				break;
			}
		}
		
		// Example: 4 Lua and 6 gold goods create 6 widgets, and the Lua tab hides the last 2.
		int maxGoodsCount												= _luaGoodsList.Count > _goldGoodsList.Count ? _luaGoodsList.Count : _goldGoodsList.Count;

		// Widgets from an earlier Show are destroyed so repeated opens do not stack duplicates.
		for(int ii = 0; ii < _uiShopItemList.Count; ++ii)
		{
			Destroy(_uiShopItemList[ii].gameObject);
		}
		_uiShopItemList.Clear();

		for(int ii = 0; ii < maxGoodsCount; ++ii)
		{
			UIShopItem uiShopItem										= NGUITools.AddChild(_Grid.gameObject, _UIShopItemRes).GetComponent<UIShopItem>();

			// Widgets are named by their 1-based position, two digits wide, so index 0 becomes
			// "01".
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
		case TabType.Lua:
			_LuaOnTabNode.SetActive(true);
			_LuaOffTabNode.SetActive(false);

			_GoldOnTabNode.SetActive(false);
			_GoldOffTabNode.SetActive(true);
			break;

		case TabType.Gold:
			_LuaOnTabNode.SetActive(false);
			_LuaOffTabNode.SetActive(true);

			_GoldOnTabNode.SetActive(true);
			_GoldOffTabNode.SetActive(false);
			break;
		}
	}

	void updateGoodsList()
	{
		User user											= World.Inst.GetUser();

		// _tabType is set only to Lua or Gold before this runs, so a list is always chosen.
		List<int> goodsList									= null;
		switch(_tabType)
		{
		case TabType.Lua:
			goodsList										= _luaGoodsList;
			break;

		case TabType.Gold:
			goodsList										= _goldGoodsList;
			break;
		}

		for(int ii = 0; ii < _uiShopItemList.Count; ++ii)
		{
			// A widget is hidden when it lies past the tab's list, its goods data is missing, or
			// the goods are not in use.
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
		_Grid.repositionNow																	= true;
	}

	public void OnClickLuaTab()
	{
		_tabType												= TabType.Lua;
		updateTab();
		updateGoodsList();
	}

	public void OnClickGoldTab()
	{
		_tabType												= TabType.Gold;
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
			// Matches the widget by its click action, not its root object.
			if( _uiShopItemList[ii]._ClickUIAction == uiAction)
			{
				_UIMainShopPanel._UIShopBuyConfirm.Show(_uiShopItemList[ii].GetGoodsDataID());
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
			// Hold matches the widget's root object and places the tooltip at the widget's
			// position.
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
		UITextTooltip.Hide();
	}
}
