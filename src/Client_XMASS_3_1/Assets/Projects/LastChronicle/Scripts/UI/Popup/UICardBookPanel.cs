/*
 * Lists every card book as a row in a scroll grid, showing each card white if acquired or gray if
 * not, and a reward area that shows whether the book can be completed or already is. Open creates
 * rows from the card book table, fills them from the user's CardBook, then resets the scroll and
 * repositions the grid. Row buttons and card icons report here through their UIAction parents:
 * holding an acquired card opens its info popup, and the complete button requests the reward and
 * refreshes the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICardBookPanel : UIBasePanel
{
	public UIGrid				_Grid;
	public UIScrollView			_ScrollView;
	public GameObject			_UICardBookItem;

	bool						_isCreatedItem = false;
	List<UICardBookItem>		_uiCardBookItemList = new List<UICardBookItem>();

	public override void Open()
	{
		_isCreatedItem = false;
		// Rows are created first, since updateCardBookList only fills rows already in
		// _uiCardBookItemList.
		createCardBookItem ();
		updateCardBookList ();

		// 스크롤뷰 포지션 초기화
		_ScrollView.ResetPosition ();
		_Grid.repositionNow = true;
	}

	public override void Close()
	{
		
	}


	//===========================================================================================
	// Create
	//===========================================================================================	
	void createCardBookItem()
	{
		if (_isCreatedItem == true)
		{
			return;
		}

		Dictionary<int, DTCardBook> dicCardBook = DataManager.GetDTCardBookList();
		int cbIndex = 0;
		foreach(KeyValuePair<int, DTCardBook> kv in dicCardBook)
		{
			cbIndex += 1;
			
			UICardBookItem uiCardBookItem = NGUITools.AddChild (_Grid.gameObject, _UICardBookItem).GetComponent<UICardBookItem>();
			// Rows are named by 1-based position with two digits, e.g. the third book becomes
			// "03".
			uiCardBookItem.gameObject.name = string.Format("{0:D2}", cbIndex);

			// 버튼 드래그
			uiCardBookItem._ClickUIAction.SetParentBase(this);
			uiCardBookItem._ClickUIAction.panel = _ScrollView.panel;

			// 카드 홀드 클릭
			for (int cIndex = 0; cIndex < uiCardBookItem._CardIconList.Length; ++cIndex) 
			{
				uiCardBookItem._CardIconList[cIndex].GetComponent<UIAction>().SetParentBase(this);
				uiCardBookItem._CardIconList[cIndex].GetComponent<UIAction>().panel = _ScrollView.panel;
			}

			// data
			uiCardBookItem._CardBookId = kv.Value.ID;

			_uiCardBookItemList.Add(uiCardBookItem);
		}

		_isCreatedItem = true;
	}

	//===========================================================================================
	// Update
	//===========================================================================================	
	void updateCardBookList()
	{
		User user = World.Inst.GetUser ();
		CardBook cardBook = user.GetCardBook();
			
		for (int i = 0; i < _uiCardBookItemList.Count; ++i)
		{
			// 카드북 데이터 체크
			DTCardBook dtCardBook = DataManager.GetDTCardBook(_uiCardBookItemList[i]._CardBookId);
			// Rows whose book is no longer in the table are hidden, not removed.
			if (dtCardBook == null)
			{
				_uiCardBookItemList[i].gameObject.SetActive(false);
				continue;
			}

			_uiCardBookItemList[i].gameObject.SetActive(true);

			_uiCardBookItemList[i]._NameLabel.text = dtCardBook.Name;
			
			// 카드 정보
			for (int cIndex = 0; cIndex < _uiCardBookItemList[i]._CardIconList.Length; ++cIndex) 
			{
				// A slot past the end of CardList or holding ID 0 is hidden; e.g. a three-card
				// book hides every slot from index 3 on.
				if (dtCardBook.CardList.Length <= cIndex ||
				    dtCardBook.CardList[cIndex] == 0)
				{
					_uiCardBookItemList[i]._CardIconList[cIndex].gameObject.SetActive(false);
					continue;
				}
				
				_uiCardBookItemList[i]._CardIconList[cIndex].gameObject.SetActive(true);

				DTSkillCard dtSkillCard = DataManager.GetDTSkillCard(dtCardBook.CardList[cIndex]);
				_uiCardBookItemList[i]._CardIconList[cIndex].spriteName = dtSkillCard.CardIcon;

				// Acquired cards show white, others gray.
				if (cardBook.IsAcquireCard (dtCardBook.CardList [cIndex]) == true)
				{
					_uiCardBookItemList [i]._CardIconList [cIndex].color = Color.white;
				}
				else
				{
					_uiCardBookItemList[i]._CardIconList[cIndex].color = Color.gray;
				}
			}

			// 보상 정보
			if (cardBook.IsCompletedCardBook(_uiCardBookItemList[i]._CardBookId) == true)
			{
				// Completed books show the finish node in place of the button.
				_uiCardBookItemList[i]._DefaultBtnNode.SetActive(false);
				_uiCardBookItemList[i]._FinishBtnNode.SetActive(true);
			}
			else
			{
				_uiCardBookItemList[i]._DefaultBtnNode.SetActive(true);
				_uiCardBookItemList[i]._FinishBtnNode.SetActive(false);

				// Not yet completable: reward and button are grayed and the collider is disabled
				// so the button takes no clicks; the reward count is shown either way.
				if (cardBook.CheckCompleteCardBook(_uiCardBookItemList[i]._CardBookId) == false)
				{
					_uiCardBookItemList[i]._RewardLuaIcon.color = Color.gray;
					_uiCardBookItemList[i]._RewardLuaCountLabel.color = Color.gray;
					_uiCardBookItemList[i]._RewardLuaCountLabel.text = dtCardBook.RewardLua.ToString();

					_uiCardBookItemList[i]._CompleteBtnIcon.color = Color.gray;
					_uiCardBookItemList[i]._CompleteBtnTextLabel.color = Color.gray;
					_uiCardBookItemList[i]._CompleteBtnCollider.enabled = false;
				}
				else
				{
					_uiCardBookItemList[i]._RewardLuaIcon.color = Color.white;
					_uiCardBookItemList[i]._RewardLuaCountLabel.color = Color.white;
					_uiCardBookItemList[i]._RewardLuaCountLabel.text = dtCardBook.RewardLua.ToString();

					_uiCardBookItemList[i]._CompleteBtnIcon.color = Color.white;
					_uiCardBookItemList[i]._CompleteBtnTextLabel.color = Color.white;
					_uiCardBookItemList[i]._CompleteBtnCollider.enabled = true;
				}
			}
		}
	}

	//===========================================================================================
	// Event
	//===========================================================================================
	public void OnHoldCardIcon(UIAction uiAction)
	{
		if (null == uiAction)
		{
			return;
		}

		User user = World.Inst.GetUser ();
		CardBook cardBook = user.GetCardBook();

		for (int i = 0; i < _uiCardBookItemList.Count; ++i)
		{
			// Finds the row and slot whose icon is the held object; cIndex is the same CardList
			// index updateCardBookList used for that icon.
			for (int cIndex = 0; cIndex < _uiCardBookItemList[i]._CardIconList.Length; ++cIndex) 
			{
				if (_uiCardBookItemList[i]._CardIconList[cIndex].gameObject == uiAction.gameObject)
				{
					DTCardBook dtCardBook = DataManager.GetDTCardBook(_uiCardBookItemList[i]._CardBookId);
					int cardDataID = dtCardBook.CardList[cIndex];
					// Cards not yet acquired open nothing.
					if (cardBook.IsAcquireCard (cardDataID) == false) 
					{
						return;
					}

					// The null owner makes UICardInfoPopUpPanel hide its awake button.
					UIManager.Inst.OpenEventPanel<UICardInfoPopUpPanel>(null, cardDataID);
					return;
				}
			}
		}
	}

	public void OnClickComplete(UIAction uiAction)
	{
		if (null == uiAction)
		{
			return;
		}
		
		User user = World.Inst.GetUser ();
		CardBook cardBook = user.GetCardBook();

		for (int i = 0; i < _uiCardBookItemList.Count; ++i)
		{
			if (_uiCardBookItemList[i]._ClickUIAction == uiAction)
			{
				// Completability is checked again before the request, even though the button was
				// enabled from the same check.
				if (cardBook.CheckCompleteCardBook(_uiCardBookItemList[i]._CardBookId) == false)
				{
					return;
				}

				// After the request, the main panel's user info and all rows are refreshed, then
				// the completion animation and effect play on the finish node.
				cardBook.RequestCompleteCardBook (_uiCardBookItemList[i]._CardBookId);

				GameSceneManager.Inst._UIMainPanel.UpdateUserInfo();

				updateCardBookList();

				_uiCardBookItemList[i]._CompleteAnim.Play();
				EffectManager.Inst.PlayUIEffect(_uiCardBookItemList [i]._LuaAcquireEffect, _uiCardBookItemList [i]._FinishBtnNode.transform);

				break;
			}
		}
	}

	public void OnClickClose()
	{
		UIManager.Inst.ClosePopUpPanel(this);
	}

}
