/*
 * Shows the battle menu's combo tab, building one item per combo id of the current user on the
 * first show only and reusing them later. Each show resets the scroll view and asks the grid to
 * reposition.
 */
using UnityEngine;

public class UIBattleMenuComboTab : UIBase
{
	public UIGrid _Grid;
	public UIScrollView _ScrollView;
	public GameObject _UIComboItem;

	private bool _isCreatedItem;

	public void Show()
	{
		gameObject.SetActive(true);

		if (_isCreatedItem == false)
		{
			// 콤보 아이템 생성
			createComboItem();
		}

		_ScrollView.ResetPosition();
		_Grid.repositionNow = true;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void createComboItem()
	{
		if (_isCreatedItem)
			return;

		World world = World.Inst;
		User user = world.GetUser();
		var comboList = user.GetUseComboList();

		// 정렬
		var sortedComboList = new System.Collections.Generic.List<int>(comboList);
		sortedComboList.Sort();

		int index = 0;
		foreach (int comboId in sortedComboList)
		{
			++index;
			var obj = NGUITools.AddChild(_Grid.gameObject, _UIComboItem);
			var item = obj.GetComponent<UIComboItem>();
			// Two-digit names such as 01 and 02 keep text order the same as creation order for up
			// to 99 items.
			item.name = string.Format("{0:D2}", index);
			item.SetCombo(comboId);
		}

		_isCreatedItem = true;
	}
}
